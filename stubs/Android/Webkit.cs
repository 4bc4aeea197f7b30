// Stand-in for Android.Webkit.WebView: shows the app's pages from its Assets folder (a missing
// file shows an error page, as a phone does). It has no script engine: a "javascript:" URL is
// recorded and printed, and the host plays the page's script by calling the exported method of an
// object that the app added with AddJavascriptInterface.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Android.Webkit
{
    [AttributeUsage(AttributeTargets.Method)]
    public class JavascriptInterfaceAttribute : Attribute { }

    public class WebSettings
    {
        public bool JavaScriptEnabled { get; set; }
    }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual void OnPageFinished(WebView view, string url) { }
    }

    public class WebView : Java.Lang.Object
    {
        const string AssetPrefix = "file:///android_asset/";

        readonly Dictionary<string, Java.Lang.Object> interfaces = new Dictionary<string, Java.Lang.Object>();
        readonly List<string> history = new List<string>();
        WebViewClient client;

        public WebView(Content.Context context) { }

        public WebSettings Settings { get; } = new WebSettings();

        /// <summary>The address shown, null before the first load.</summary>
        public string Url { get; private set; }

        /// <summary>The text of the page shown: the page's file, or the phone's error page.</summary>
        public string Page { get; private set; }

        /// <summary>The scripts run in the pages shown, in order.</summary>
        public List<string> Scripts { get; } = new List<string>();

        public void SetWebViewClient(WebViewClient client) { this.client = client; }

        public void AddJavascriptInterface(Java.Lang.Object obj, string name) { lock (interfaces) interfaces[name] = obj; }

        public void RemoveJavascriptInterface(string name) { lock (interfaces) interfaces.Remove(name); }

        public void LoadUrl(string url)
        {
            if (url.StartsWith("javascript:"))
            {
                string script = url.Substring("javascript:".Length).Trim();
                lock (Scripts) Scripts.Add(script);
                Console.WriteLine("[webview " + Path.GetFileName(Url) + "] " + script);
                return;
            }
            lock (history) history.Add(url);
            Show(url);
        }

        public void GoBack()
        {
            string url;
            lock (history)
            {
                if (history.Count < 2) return;
                history.RemoveAt(history.Count - 1);
                url = history[history.Count - 1];
            }
            Show(url);
        }

        void Show(string url)
        {
            Url = url;
            if (url.StartsWith(AssetPrefix))
            {
                string file = Path.Combine(AppContext.BaseDirectory, "Assets", url.Substring(AssetPrefix.Length));
                Page = File.Exists(file) ? File.ReadAllText(file) : "Webpage not available: net::ERR_FILE_NOT_FOUND";
            }
            else
            {
                // No network here: the page of another site is named, not fetched.
                Page = "";
            }
            Console.WriteLine("[webview] shows " + url + (Page.StartsWith("Webpage not available") ? " (" + Page + ")" : ""));
            client?.OnPageFinished(this, url);
        }

        /// <summary>The page's script calls the exported method of an object added to the page.</summary>
        public void CallJavascriptInterface(string objectName, string method, params object[] args)
        {
            Java.Lang.Object target;
            lock (interfaces) interfaces.TryGetValue(objectName, out target);
            MethodInfo exported = target?.GetType().GetMethods()
                .FirstOrDefault(m => m.GetCustomAttribute<Java.Interop.ExportAttribute>()?.Name == method);
            if (exported == null)
            {
                Console.WriteLine("[webview] page script: " + objectName + "." + method + " is not defined");
                return;
            }
            exported.Invoke(target, args);
        }
    }
}
