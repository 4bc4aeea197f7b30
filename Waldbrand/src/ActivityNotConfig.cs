/*
 * Shows the hybrid web view for Func.GetHTM(12) and relays its notification-setting messages to
 * Func. "geo" and "nav_return" are handled as on the other pages. "complete" fills the page with
 * regions and then values. "updNotificationConfigValue_" passes two integers to
 * Func.updNotificationConfigValue, and "unsubscribe_" passes two integers to Func.Unsubscribe.
 */
using System;
using System.Diagnostics.Contracts;
using Xamarin.Forms;

namespace Waldbrand
{
    public class ActivityNotConfig : ContentPage
    {
        /// <summary>
        /// Static, so it exists before any instance, which lets the browser field initializer read
        /// it.
        /// </summary>
        private static UrlInfo urlInfo = Func.GetHTM(12);

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height); //must be called
            if (width <= 0 || height <= 0)
            {
                return;
            }
            if (width < height)
            {//Portrait
                Padding = Func.getThicknessMain(true);
            }
            else
            {//landscape
                Padding = Func.getThicknessMain(false);
            }
        }

        public HybridWebView browser = new HybridWebView
        {
            Uri = urlInfo.url, isLocal = urlInfo.isLocal, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand,
            BackgroundColor = Color.White
        };


        public ActivityNotConfig()
        {
            NavigationPage.SetHasNavigationBar(this, false);

            browser.RegisterAction(data => navigate(data));

            Content = browser;
        }

        private void navigate(string data)
        {
            if (data.StartsWith("geo"))
            {
                // save Location
                var data_split = data.Split('_');
                if (data_split.Length >= 7)
                {
                    Func.saveGeoAsync(Vars.gDB, data_split[1], data_split[2], data_split[3], data_split[4], data_split[5], data_split[6]);
                }
            }
            else if (data.Equals("nav_return"))
            {
                // back navigation
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // BeginInvokeOnMainThread only queues this work on the UI thread, so the pop
                    // happens after navigate has returned. Func.actualizePage is called only after
                    // the pop completes.
                    await Navigation.PopAsync();

                    if (Device.RuntimePlatform == "UWP")
                    {
                        Navigation.RemovePage(this);
                    }

                    Func.actualizePage();
                });
            }
            else if (data.Equals("complete"))
            {
                // update notconfig page with regions and values
                Func.setNotificationConfigRegions();
                Func.setNotificationConfigValues();
            }
            else if (data.StartsWith("updNotificationConfigValue_"))
            {
                var data_split = data.Split('_');
                // "updNotificationConfigValue_3_1" splits into exactly three parts, giving 3 and
                // 1. Any other count, such as one caused by an extra underscore, is ignored.
                if (data_split.Length == 3)
                {
                    // Convert.ToInt32 throws FormatException for non-numeric parts and
                    // OverflowException for values outside the int range; nothing here catches
                    // either.
                    Func.updNotificationConfigValue(Convert.ToInt32(data_split[1]), Convert.ToInt32(data_split[2]));
                }
            }
            else if (data.StartsWith("unsubscribe_"))
            {
                var data_split = data.Split('_');
                // The same three-part rule applies: "unsubscribe_A_B" passes A and B as integers.
                if (data_split.Length == 3)
                {
                    Func.Unsubscribe(Convert.ToInt32(data_split[1]), Convert.ToInt32(data_split[2]));
                }
            }
        }

    }
}
