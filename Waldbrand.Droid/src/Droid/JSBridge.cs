/*
 * Object exposed to page script as jsBridge: a call to invokeAction from JavaScript passes its
 * string to the renderer's HybridWebView element.
 */
using System;
using Android.Webkit;
using Java.Interop;

namespace Waldbrand.Droid
{
    public class JSBridge : Java.Lang.Object
    {
        /// <summary>
        /// Weak, so the bridge held by the WebView does not keep the renderer alive; once the
        /// renderer is collected, calls are dropped.
        /// </summary>
        readonly WeakReference<HybridWebViewRenderer> hybridWebViewRenderer;

        public JSBridge(HybridWebViewRenderer hybridRenderer)
        {
            hybridWebViewRenderer = new WeakReference<HybridWebViewRenderer>(hybridRenderer);
        }

        [JavascriptInterface]
        [Export("invokeAction")]
        public void InvokeAction(string data)
        {
            HybridWebViewRenderer hybridRenderer;

            if (hybridWebViewRenderer != null && hybridWebViewRenderer.TryGetTarget(out hybridRenderer))
            {
                hybridRenderer.Element.InvokeAction(data);
            }
        }
    }
}
