/*
 * Renders the shared HybridWebView as a native Android WebView with JavaScript enabled and
 * connects the two in both directions. When its WebView is created, each renderer registers itself
 * in the Func_Droid static field for the current page, which is how Func_Droid.CallJS finds it to
 * inject script. A JSBridge object is exposed to the page as jsBridge. After the first page load,
 * invokeCSharpAction is injected so page script can call the element's InvokeAction. Every
 * finished load reports "complete" to the element and sets App.start to 3.
 */
using System;
using System.Threading.Tasks;

using Android.Webkit;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;

using static Waldbrand.Func;

[assembly: ExportRenderer(typeof(Waldbrand.HybridWebView), typeof(Waldbrand.Droid.HybridWebViewRenderer))]

namespace Waldbrand.Droid
{
    public class HybridWebViewRenderer : ViewRenderer<HybridWebView, global::Android.Webkit.WebView>
    {
        /// <summary>
        /// Defines invokeCSharpAction in the loaded page; it forwards its argument to the jsBridge
        /// object added in OnElementChanged.
        /// </summary>
        const string JavaScriptFunction = "function invokeCSharpAction(data){jsBridge.invokeAction(data);}";

        private HybridWebViewClient webViewClient;

        /// <summary>
        /// True until the first page load of this renderer finishes. While it is true,
        /// OnElementChanged creates and attaches the WebViewClient, and OnPageFinished injects
        /// JavaScriptFunction.
        /// </summary>
        private bool firstStart = true;

        protected override void OnElementChanged(ElementChangedEventArgs<HybridWebView> e)
        {
            base.OnElementChanged(e);

            if (firstStart)
            {
                webViewClient = new HybridWebViewClient()
                {
                    renderer = this
                };
            }

            // With both elements null there is nothing to attach or detach.
            if (e.NewElement == null && e.OldElement == null)
                return;

            if (Control == null)
            {
                var webView = new global::Android.Webkit.WebView(Forms.Context);
                webView.Settings.JavaScriptEnabled = true;

                SetNativeControl(webView);

                // If the current page matches none of these names, the renderer is not registered,
                // and CallJS cannot reach it.
                if (Func.getCurrentPageName().Equals("ActivityAgb"))
                {
                    Func_Droid.agbRenderer = this;
                }

                if (Func.getCurrentPageName().Equals("ActivityBehaviour"))
                {
                    Func_Droid.behaviourRenderer = this;
                }

                if (Func.getCurrentPageName().Equals("ActivityImpressum"))
                {
                    Func_Droid.impressumRenderer = this;
                }

                if (Func.getCurrentPageName().Equals("ActivityLink"))
                {
                    Func_Droid.linkRenderer = this;
                }

                if (Func.getCurrentPageName().Equals("ActivityMain"))
                {
                    Func_Droid.mainRenderer = this;
                }

                if (Func.getCurrentPageName().Equals("ActivityOptions"))
                {
                    Func_Droid.optionsRenderer = this;
                }

                if (Func.getCurrentPageName().Equals("ActivityWorstcase"))
                {
                    Func_Droid.worstcaseRenderer = this;
                }

                if (Func.getCurrentPageName().Equals("ActivityLegende"))
                {
                    Func_Droid.legendeRenderer = this;
                }

                if (Func.getCurrentPageName().Equals("ActivityLicense"))
                {
                    Func_Droid.licenseRenderer = this;
                }

                if (Func.getCurrentPageName().Equals("ActivityRpInfo"))
                {
                    Func_Droid.rpinfoRenderer = this;
                }

                if (Func.getCurrentPageName().Equals("ActivityLocation"))
                {
                    Func_Droid.locationRenderer = this;
                }

                if (Func.getCurrentPageName().Equals("ActivityNotification"))
                {
                    Func_Droid.notificationRenderer = this;
                }

                if (Func.getCurrentPageName().Equals("ActivityNotConfig"))
                {
                    Func_Droid.notconfigRenderer = this;
                }

                // The client is attached only to a WebView created before the first page load
                // finished.
                if (firstStart)
                {
                    webView.SetWebViewClient(webViewClient);
                }
           }

            if (e.OldElement != null)
            {
                // Detaches the bridge and lets the old element release its handlers before the new
                // element is wired up.
                Control.RemoveJavascriptInterface("jsBridge");
                e.OldElement.Cleanup();
            }
            if (e.NewElement != null)
            {
                // The interface is added before LoadUrl because Android exposes a newly added
                // JavaScript interface to the page only from the next load on.
                Control.AddJavascriptInterface(new JSBridge(this), "jsBridge");
                Control.LoadUrl(Element.Uri);
            }
        }

        public async Task InjectJS(HybridWebViewRenderer renderer, string script)
        {
            // Does nothing until the native control exists. The script is only queued for the main
            // thread, so the returned task completes before it runs, and awaiting it does not wait
            // for the script.
            if (renderer.Control != null)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    renderer.Control.LoadUrl(string.Format("javascript: {0}", script));
                });
            }
        }

        private class HybridWebViewClient : global::Android.Webkit.WebViewClient
        {
            public HybridWebViewRenderer renderer;

            public async override void OnPageFinished(global::Android.Webkit.WebView view, string url)
            {
                base.OnPageFinished(view, url);

                // Later loads in this WebView do not get the function injected again.
                if (renderer.firstStart)
                {
                    await renderer.InjectJS(renderer, HybridWebViewRenderer.JavaScriptFunction);
                }

                // Sent after every finished load, not only the first, after the bridge function
                // has been queued.
                renderer.Element.InvokeAction("complete");

                renderer.firstStart = false;

                ((Waldbrand.App)Xamarin.Forms.Application.Current).start = 3;
            }
        }
    }
}
