using Android.Views;
using Stubs;
using Torrera;
using Xamarin.Essentials;
using Xunit;

namespace DaltaRel.Tests
{
    // Each test starts MainActivity on the stand-in device, as Android would, and acts as the phone's user.
    public class MainActivityTests
    {
        const string Home = "http://203.0.113.10:678/home.html";

        static Device Start(bool network = true, bool gps = true, bool allowsPermissions = true)
        {
            var device = new Device { Network = network, Gps = gps ? new Location(41.39, 2.17) : null, AllowsPermissions = allowsPermissions };
            device.Start(typeof(MainActivity).Assembly);
            return device;
        }

        [Fact]
        public void StartOnlineSetsUpTheWebViewAndLoadsTheHomePage()
        {
            var device = Start();
            var settings = device.WebView.Settings;

            Assert.Contains(WindowFeatures.NoTitle, device.Activity.Features);
            Assert.False(settings.SupportZoom() || settings.BuiltInZoomControls || settings.UseWideViewPort);
            Assert.True(settings.JavaScriptEnabled && settings.DomStorageEnabled && settings.JavaScriptCanOpenWindowsAutomatically);
            Assert.True(settings.LoadWithOverviewMode && settings.AppCacheEnabled);
            Assert.IsType<MainActivity.MyWebViewClient>(device.WebView.WebViewClient);
            Assert.IsType<MainActivity.MyWebChromeClient>(device.WebView.WebChromeClient);
            Assert.Equal(Home, device.WebView.Url);
            Assert.Empty(device.Toasts);
        }

        [Fact]
        public void StartOfflineShowsTheBundledPage()
        {
            var device = Start(network: false);

            // With no network the app loads the bundled asset instead, and Page holds that file's
            // text as read from the app's Assets folder.
            Assert.Equal("file:///android_asset/nointernet.html", device.WebView.Url);
            Assert.Contains("No internet connection", device.WebView.Page);
            Assert.Empty(device.Toasts);
        }

        [Fact]
        public void TappedLinkLoadsInTheWebView()
        {
            var device = Start();

            device.Tap("http://203.0.113.10:678/news.aspx");

            Assert.Equal("http://203.0.113.10:678/news.aspx", device.WebView.Url);
        }

        [Fact]
        public void BackOnAStartPageAsksToExitAndElsewhereGoesBack()
        {
            var device = Start();
            device.Back();
            Assert.Equal(("DaltaRel?", "Do you want to exit", Android.Resource.Drawable.IcDialogAlert), (device.Dialog.Title, device.Dialog.Message, device.Dialog.Icon));
            Assert.Equal(new[] { "Yes", "No" }, device.Dialog.Buttons.ConvertAll(b => b.Text));
            // Press clears the dialog before the handler runs, so a null dialog and an app that
            // has not ended show that No only closed it.
            device.Press("No");
            Assert.Null(device.Dialog);
            Assert.False(device.Ended);

            device.Tap("http://203.0.113.10:678/news.aspx");
            // The news page is not a start page, so Back returns the WebView to Home and asks
            // nothing.
            device.Back();
            Assert.Null(device.Dialog);
            Assert.Equal(Home, device.WebView.Url);

            device.Tap("http://203.0.113.10:678/Login.aspx");
            // Login also asks to exit; Press throws when no dialog is open, so Yes ending the app
            // also proves the dialog came up.
            device.Back();
            device.Press("Yes");
            Assert.True(device.Ended);
        }

        [Fact]
        public void PageThatFailsToLoadTellsTheUser()
        {
            var device = Start();
            // The network drops after the home page has loaded, so loading the tapped http URL
            // reports an error to the app's client, whose toast the test expects.
            device.Network = false;

            device.Tap("http://203.0.113.10:678/news.aspx");

            Assert.Equal(new[] { "Destination Server not reachable" }, device.Toasts);
        }

        [Fact]
        public void BadCertificateCancelsTheLoad()
        {
            Assert.True(Start().Ssl());
        }

        [Fact]
        public void PageAskingForTheLocationGetsTheUsersAnswerOnceThePermissionIsGranted()
        {
            var device = Start();
            device.Geo("http://203.0.113.10:678");
            Assert.Equal(("Location", "altenia would like to use your current location"), (device.Dialog.Title, device.Dialog.Message));
            device.Press("Allow");
            Assert.Equal(("http://203.0.113.10:678", true, true), device.LocationAnswer);

            device.Geo("http://203.0.113.10:678");
            device.Press("Disallow");
            Assert.Equal(("http://203.0.113.10:678", false, true), device.LocationAnswer);

            // A device that refuses permissions shows no dialog, and the page is told no without
            // the answer being retained.
            var refused = Start(allowsPermissions: false);
            refused.Geo("http://203.0.113.10:678");
            Assert.Null(refused.Dialog);
            Assert.Equal(("http://203.0.113.10:678", false, false), refused.LocationAnswer);
        }

        [Fact]
        public void StartWithoutAGpsFixSaysSo()
        {
            Assert.Equal(new[] { "NO GPS" }, Start(gps: false).Toasts);
            Assert.Empty(Start(gps: true).Toasts);
        }
    }
}
