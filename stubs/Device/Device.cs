// Stand-in for the phone: its network, GPS fix and user, the screen (the open dialog and the toasts shown),
// and Android's part in starting the app and handing it the user's events.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net.Http;
using Android.Webkit;
using Xamarin.Essentials;

namespace Stubs
{
    public class Device
    {
        public static Device Current { get; private set; }

        public bool Network = NetworkInterface.GetIsNetworkAvailable();
        public Location Gps;
        public bool AllowsPermissions = true;
        public readonly HashSet<string> Granted = new HashSet<string>();
        public AlertDialog Dialog;
        public readonly List<string> Toasts = new List<string>();
        public (string Origin, bool Allow, bool Retain)? LocationAnswer;
        public bool Ended;
        public string AppFolder { get; private set; }
        public Activity Activity { get; private set; }
        HashSet<string> declared;

        public WebView WebView => Activity.Views.OfType<WebView>().Single();

        // Starts the app as Android does: creates the activity marked MainLauncher and calls its OnCreate.
        public void Start(Assembly app)
        {
            Current = this;
            AppFolder = Path.GetDirectoryName(app.Location);
            XNamespace android = "http://schemas.android.com/apk/res/android";
            declared = XDocument.Load(Path.Combine(AppFolder, "Properties", "AndroidManifest.xml")).Root
                .Elements("uses-permission").Select(e => (string)e.Attribute(android + "name")).ToHashSet();
            var launcher = app.GetTypes().Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            Activity = (Activity)Activator.CreateInstance(launcher);
            Activity.OnCreate(null);
        }

        public void Back() => Activity.OnBackPressed();

        // A link tapped in the page: the WebView loads it unless its client takes it over.
        public void Tap(string url)
        {
            if (!WebView.WebViewClient.ShouldOverrideUrlLoading(WebView, url))
                WebView.LoadUrl(url);
        }

        // The page's certificate is bad; true when the client cancelled the load.
        public bool Ssl()
        {
            var handler = new SslErrorHandler();
            WebView.WebViewClient.OnReceivedSslError(WebView, handler, new SslError());
            return handler.Cancelled;
        }

        // The page asks for the location; the answer the page gets lands in LocationAnswer.
        public void Geo(string origin) => WebView.WebChromeClient?.OnGeolocationPermissionsShowPrompt(origin, new LocationCallback());

        // Presses a button of the open dialog by its text: the dialog closes and the button's handler runs.
        public void Press(string text)
        {
            var dialog = Dialog ?? throw new InvalidOperationException("no dialog is open");
            var button = dialog.Buttons.FirstOrDefault(b => b.Text == text);
            if (button.Handler == null)
                throw new InvalidOperationException("the dialog has no button " + text);
            Dialog = null;
            button.Handler(dialog, new DialogClickEventArgs());
        }

        // The user's answer to a permission request; Android denies one the manifest does not declare.
        internal Permission Answer(string permission)
        {
            if (!AllowsPermissions || !declared.Contains(permission))
                return Permission.Denied;
            Granted.Add(permission);
            return Permission.Granted;
        }

        class LocationCallback : GeolocationPermissions.ICallback
        {
            public void Invoke(string origin, bool allow, bool retain) => Current.LocationAnswer = (origin, allow, retain);
        }
    }
}
