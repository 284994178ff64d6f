// Stand-in for Mono.Android's Android.Webkit and Android.Net.Http: a WebView that keeps its settings, clients,
// URL and back history, reads file:///android_asset/ pages from the app's Assets and makes no http request.
using System.Collections.Generic;
using System.IO;
using Android.Content;
using Android.Net.Http;
using Android.Views;
using Stubs;

namespace Android.Webkit
{
    public class WebView : View
    {
        const string AssetPrefix = "file:///android_asset/";
        readonly List<string> history = new List<string>();

        public WebSettings Settings { get; } = new WebSettings();
        public WebViewClient WebViewClient { get; private set; } = new WebViewClient();
        public WebChromeClient WebChromeClient { get; private set; }
        public string Url { get; private set; }
        // The text of the asset page shown; an http page is never fetched.
        public string Page { get; private set; }

        public WebView(Context context) : base(context)
        {
        }

        public void SetWebViewClient(WebViewClient client) => WebViewClient = client;

        public void SetWebChromeClient(WebChromeClient client) => WebChromeClient = client;

        public void RefreshPlugins(bool reloadOpenPages)
        {
        }

        public void LoadUrl(string url)
        {
            if (Url != null)
                history.Add(Url);
            Url = url;
            var asset = url.StartsWith(AssetPrefix) ? Path.Combine(Device.Current.AppFolder, "Assets", url.Substring(AssetPrefix.Length)) : null;
            Page = asset != null && File.Exists(asset) ? File.ReadAllText(asset) : null;
            // The error callback gets null for both the request and the error, which Android fills
            // in; a missing asset, or an http URL while the device is offline, are the only
            // failures here.
            if (asset != null ? Page == null : !Device.Current.Network)
                WebViewClient.OnReceivedError(this, null, null);
        }

        public void GoBack()
        {
            if (history.Count == 0)
                return;
            // Only the URL steps back: Page keeps the text of the page being left, while Android
            // would show the earlier page again.
            Url = history[history.Count - 1];
            history.RemoveAt(history.Count - 1);
        }
    }

    public class WebSettings
    {
        bool supportZoom = true;

        public bool BuiltInZoomControls { get; set; }
        public bool JavaScriptEnabled { get; set; }
        public bool DomStorageEnabled { get; set; }
        public bool JavaScriptCanOpenWindowsAutomatically { get; set; }
        public bool LoadWithOverviewMode { get; set; }
        public bool UseWideViewPort { get; set; }
        public bool AppCacheEnabled { get; private set; }

        public void SetSupportZoom(bool support) => supportZoom = support;

        public bool SupportZoom() => supportZoom;

        public void SetAppCacheEnabled(bool flag) => AppCacheEnabled = flag;
    }

    public class WebViewClient
    {
        public virtual bool ShouldOverrideUrlLoading(WebView view, string url) => false;

        public virtual void OnReceivedSslError(WebView view, SslErrorHandler handler, SslError error) => handler.Cancel();

        public virtual void OnReceivedError(WebView view, IWebResourceRequest request, WebResourceError error)
        {
        }
    }

    public class WebChromeClient
    {
        public virtual void OnGeolocationPermissionsShowPrompt(string origin, GeolocationPermissions.ICallback callback)
        {
        }
    }

    public class GeolocationPermissions
    {
        public interface ICallback
        {
            void Invoke(string origin, bool allow, bool retain);
        }
    }

    public class SslErrorHandler
    {
        public bool Cancelled { get; private set; }

        public void Cancel() => Cancelled = true;
    }

    public interface IWebResourceRequest
    {
    }

    public class WebResourceError
    {
    }
}

namespace Android.Net.Http
{
    public class SslError
    {
    }
}
