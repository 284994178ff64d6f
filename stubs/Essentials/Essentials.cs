// Stand-in for Xamarin.Essentials' Android side, which the served package does not run off Android: Platform,
// Permissions asked through the activity, and Geolocation from the device's GPS fix.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Stubs;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        internal static Activity Activity;
        internal static readonly Dictionary<int, TaskCompletionSource<PermissionStatus>> Requests = new Dictionary<int, TaskCompletionSource<PermissionStatus>>();

        public static void Init(Activity activity, Bundle bundle) => Activity = activity;

        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            if (Requests.Remove(requestCode, out var request))
                request.SetResult(grantResults.All(r => r == Permission.Granted) ? PermissionStatus.Granted : PermissionStatus.Denied);
        }
    }

    public enum PermissionStatus
    {
        Denied = 1,
        Granted = 3
    }

    public static class Permissions
    {
        static int requestCode;

        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new()
        {
            var granted = new TPermission().RequiredPermissions.All(p => Platform.Activity.CheckSelfPermission(p) == Permission.Granted);
            return Task.FromResult(granted ? PermissionStatus.Granted : PermissionStatus.Denied);
        }

        // Completes only when the activity hands Android's answer to Platform.OnRequestPermissionsResult.
        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new()
        {
            var request = new TaskCompletionSource<PermissionStatus>();
            Platform.Requests[++requestCode] = request;
            Platform.Activity.RequestPermissions(new TPermission().RequiredPermissions, requestCode);
            return request.Task;
        }

        public abstract class BasePermission
        {
            internal abstract string[] RequiredPermissions { get; }
        }

        public class LocationWhenInUse : BasePermission
        {
            internal override string[] RequiredPermissions => new[] { "android.permission.ACCESS_COARSE_LOCATION", "android.permission.ACCESS_FINE_LOCATION" };
        }
    }

    public class Location
    {
        public double Latitude { get; }
        public double Longitude { get; }

        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }
    }

    public enum GeolocationAccuracy
    {
        Medium = 3
    }

    public class GeolocationRequest
    {
        public GeolocationRequest(GeolocationAccuracy accuracy, TimeSpan timeout)
        {
        }
    }

    public static class Geolocation
    {
        /// <summary>
        /// Neither call checks the location permission, unlike Xamarin.Essentials, which throws
        /// PermissionException without it; the request's accuracy and timeout are ignored, and the
        /// device's fix comes back at once, null when it has none.
        /// </summary>
        public static Task<Location> GetLastKnownLocationAsync() => Task.FromResult(Device.Current.Gps);

        public static Task<Location> GetLocationAsync(GeolocationRequest request) => Task.FromResult(Device.Current.Gps);
    }
}
