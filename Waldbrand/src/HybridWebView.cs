/*
 * A Xamarin.Forms view with a bindable Uri string, a bindable isLocal flag and one string
 * callback. RegisterAction stores the callback, InvokeAction passes a string to it, and Cleanup
 * drops it so that later calls do nothing.
 */
using System;
using Xamarin.Forms;

namespace Waldbrand
{
    public class HybridWebView : View
    {
        public static readonly BindableProperty UriProperty = BindableProperty.Create(
            propertyName: "Uri",
            returnType: typeof(string),
            declaringType: typeof(HybridWebView),
            defaultValue: default(string));
        public static readonly BindableProperty isLocalProperty = BindableProperty.Create(
propertyName: "isLocal",
returnType: typeof(bool),
declaringType: typeof(HybridWebView),
defaultValue: default(bool));
        /// <summary>
        /// Holds a single callback, so registering again replaces the previous one.
        /// </summary>
        Action<string> action;

        public string Uri
        {
            get { return (string)GetValue(UriProperty); }
            set { SetValue(UriProperty, value); }
        }

        public bool isLocal
        {
            get { return (bool)GetValue(isLocalProperty); }
            set { SetValue(isLocalProperty, value); }
        }
        public void RegisterAction(Action<string> callback)
        {
            action = callback;
        }
        public void Cleanup()
        {
            action = null;
        }
        public void InvokeAction(string data)
        {
            // Calls made before registration, after Cleanup or with null data are silently
            // ignored.
            if (action == null || data == null)
            {
                return;
            }
            action.Invoke(data);
        }


    }
}
