/*
 * Runs the app as a full-screen WebView. On creation the activity shows the web view layout,
 * initializes Xamarin.Essentials and starts a location lookup in the background. It then
 * configures the WebView and loads either a bundled offline page or the remote home page,
 * depending on connectivity. MyWebViewClient keeps navigation inside the view, cancels loads on
 * certificate errors and shows a toast on load errors. MyWebChromeClient answers page geolocation
 * requests by first getting the Android runtime location permission and then asking the user; the
 * back button walks WebView history except on entry pages, where an exit dialog appears.
 */
using System;
using System.Diagnostics;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using DaltaRel;
using Plugin.Connectivity;
using Xamarin.Essentials;

namespace Torrera
{
    /// <summary>
    /// Because the activity handles orientation and screen-size changes itself, rotation does not
    /// recreate it, so the WebView and its loaded page survive.
    /// </summary>
    [Activity(Label = "DaltaRel", MainLauncher = true, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainActivity : Activity
    {
      
       

        public string mGeolocationOrigin;
        public GeolocationPermissions.ICallback mGeolocationCallback;
       
        
        protected override void OnCreate(Bundle bundle)
        {
   
            base.OnCreate(bundle);
            // RequestWindowFeature must come before SetContentView; calling it after the content
            // is set throws.
            RequestWindowFeature(WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.webviewlay);

            WebView webView = FindViewById<WebView>(Resource.Id.mywebview);
            // Platform.Init must run before LocPermission, because the Essentials geolocation and
            // permission calls need the current activity registered.
            Platform.Init(this, bundle);
            // LocPermission is async void, so OnCreate does not wait for it; the WebView setup and
            // page load go ahead while the location lookup is still running.
            LocPermission();
            

            webView.Settings.SetSupportZoom(false);
            webView.Settings.BuiltInZoomControls = false;
            webView.SetWebViewClient(new MyWebViewClient());
            // The chrome client gets this activity as its context because its geolocation prompt
            // builds an AlertDialog, and dialogs need an activity context.
            webView.SetWebChromeClient(new MyWebChromeClient(this));
            webView.Settings.JavaScriptEnabled = true;
            webView.Settings.DomStorageEnabled = true;
            webView.Settings.JavaScriptCanOpenWindowsAutomatically = true;
            webView.Settings.LoadWithOverviewMode = true;
            webView.Settings.UseWideViewPort = false;
            
            webView.Settings.SetAppCacheEnabled(true);
            webView.RefreshPlugins(true);


            // Connectivity is checked only once, at startup. When offline, the bundled asset page
            // is shown, and nothing reloads it when the connection returns.
            if (CrossConnectivity.Current.IsConnected == false)
            {
                webView.SetWebViewClient(new MyWebViewClient());
                webView.LoadUrl("file:///android_asset/nointernet.html");
            }
            else
            {
                try
                {
                    webView.SetWebViewClient(new MyWebViewClient());
                    webView.LoadUrl("http://203.0.113.10:678/home.html");
                }
                catch (Exception)
                {

                }           
            }
        }

        /// <summary>
        /// Passing the result to Essentials lets pending Permissions.RequestAsync and geolocation
        /// awaits complete; without it those awaits would not resume after the system dialog.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

  
        /// <summary>
        /// Uses the cached last-known location first and asks for a fresh medium-accuracy fix, with
        /// a 30-second timeout, only when there is none. Any exception, such as refused permission,
        /// leaves location null, and a null result shows a long toast.
        /// </summary>
        protected async void LocPermission()
        {
            Location location = null;
            try
            {
                location = await Geolocation.GetLastKnownLocationAsync();

                if (location == null)
                {
                    var request = new GeolocationRequest(GeolocationAccuracy.Medium, TimeSpan.FromSeconds(30));
                    location = await Geolocation.GetLocationAsync(request);
                }
            }
            catch (Exception)
            {
                // Permission refused or location turned off: no fix.
            }


           

            if (location == null)
            {
                Android.Widget.Toast.MakeText(ApplicationContext, "NO GPS" , ToastLength.Long).Show();
            }

        }

       
        private void OnWebViewNavigated(object sender, Xamarin.Forms.WebNavigatedEventArgs e)
        {
            switch (e.Result)
            {
                case Xamarin.Forms.WebNavigationResult.Cancel:
                    break;
                case Xamarin.Forms.WebNavigationResult.Timeout:
                    break;
                case Xamarin.Forms.WebNavigationResult.Failure:
                    break;

               
            }
        }
        
        public override void OnBackPressed()
        {
            WebView webView = FindViewById<WebView>(Resource.Id.mywebview);
            string urlStr = webView.Url ?? "";
            // Both sides are uppercased, so the match ignores case. The check IndexOf > 0 needs
            // the marker after the first character, which holds for any full URL: a URL ending in
            // home.html gives a positive index, so the exit dialog appears instead of GoBack.
            if (urlStr.ToUpper().IndexOf("HOME.HTML") > 0 || urlStr.ToUpper().IndexOf("NOINTERNET.HTML") > 0 || urlStr.ToUpper().IndexOf("LOGIN.ASPX") > 0 || urlStr.ToUpper().IndexOf("HOME.ASPX") > 0 || urlStr.ToUpper().IndexOf("LOGIN.HTML") > 0 || urlStr.ToUpper().IndexOf("DASHBOARD.ASPX") > 0)
            {
                AlertDialog alert = new AlertDialog.Builder(this).Create();
                alert.SetTitle("DaltaRel?");
                alert.SetIcon(Android.Resource.Drawable.IcDialogAlert);
                alert.SetMessage("Do you want to exit");
                alert.SetButton("Yes", (s, ev) =>
                {
                    Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
                    Finish();
                });
                // Choosing No only closes the dialog and leaves the page as it is.
                alert.SetButton2("No", (s, ev) => { });
                alert.Show();
            }
            else
                webView.GoBack();

        }

        public class MyWebViewClient : WebViewClient
        {
            /// <summary>
            /// Every URL is loaded into the same view and true is returned, so links keep opening
            /// in the app, even links to other hosts, rather than in an external browser.
            /// </summary>
            public override bool ShouldOverrideUrlLoading(WebView view, string url)
            {
                view.LoadUrl(url);
                return true;
            }
            public override void OnReceivedSslError(WebView view, SslErrorHandler handler, Android.Net.Http.SslError er)
            {

                // Cancelling stops the load whenever a certificate error is reported; no branch
                // lets the load continue.
                handler.Cancel();
            }
            /// <summary>
            /// This overload runs for each failing resource request, including subresources, so a
            /// single page can raise several toasts.
            /// </summary>
            public override void OnReceivedError(WebView view, IWebResourceRequest request, WebResourceError error)
            {
                DisplayError(view, "Destination Server not reachable");
            }

            void DisplayError(WebView view, string description)
            {
                Android.Widget.Toast.MakeText(view.Context, description, ToastLength.Long).Show();
            }
        }

       

        public class MyWebChromeClient : WebChromeClient
        {
            private readonly Context _context;
            public MyWebChromeClient(Context context) { _context = context; }
            /// <summary>
            /// Checks the runtime location permission and requests it if it is missing. If it is
            /// still not granted, the origin is denied with retain false, so the page can prompt
            /// again later. Otherwise a dialog lets the user allow or refuse, and the WebView keeps
            /// either answer for that origin.
            /// </summary>
            public async override void OnGeolocationPermissionsShowPrompt(string origin, GeolocationPermissions.ICallback callback)
            {
                var locStatus = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();
                if (locStatus != PermissionStatus.Granted)
                {
                     locStatus = await Permissions.RequestAsync<Permissions.LocationWhenInUse>();
                }
                if (locStatus != PermissionStatus.Granted)
                {
                    callback.Invoke(origin, false, false);
                    return;
                }


                Android.App.AlertDialog.Builder Builder = new Android.App.AlertDialog.Builder(_context);
                Builder.SetTitle("Location");
                Builder.SetMessage(string.Format("altenia would like to use your current location", origin));
                Builder.SetPositiveButton("Allow", (sender, args) =>
                {
                    callback.Invoke(origin, true, true);
                });
                Builder.SetNegativeButton("Disallow", (sender, args) =>
                {
                    callback.Invoke(origin, false, true);
                });
                var alertDialog = Builder.Create();
                alertDialog.Show();
            }

        }
    
    }

    /// <summary>
    /// A mutable holder for a club code and a numeric id; they stay null and 0 until set.
    /// </summary>
    public class ClsValues
    {
        private string clubCode;
        private int clubId;

        public ClsValues()
        {
        }

        public string ClubCode
        {
            get { return clubCode; }
            set { clubCode = value; }
        }

        public int ClubId
        {
            get { return clubId; }
            set { clubId = value; }
        }
    }

}
