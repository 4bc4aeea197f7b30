/*
 * Shows the hybrid web view for Func.GetHTM(9). When the page sends "complete", it fills the page
 * through Func.setRpInfo with the strings given to the constructor. "geo" messages are stored
 * through Func.saveGeoAsync, and "nav_return" pops this page and then calls Func.actualizePage.
 */
using System;
using Xamarin.Forms;

namespace Waldbrand
{
    public class ActivityRpInfo : ContentPage
    {
        private static UrlInfo urlInfo = Func.GetHTM(9);

        /// <summary>
        /// Strings from the constructor, kept until the "complete" message arrives. Passing none
        /// gives an empty array.
        /// </summary>
        private string[] rpinfo;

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
            Uri = urlInfo.url,
            isLocal = urlInfo.isLocal,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand,
            BackgroundColor = Color.White
        };

        public ActivityRpInfo(params string[] rpinfo)
        {
            NavigationPage.SetHasNavigationBar(this, false);

            browser.RegisterAction(data => navigate(data));

            Content = browser;

            this.rpinfo = rpinfo;
        } // ActivityRpInfo

        private void navigate(string data)
        {
            if (data.Equals("complete"))
            {
                // set added text infos
                Func.setRpInfo(rpinfo);
            }

            // This is not an else-if of the check above, but "complete" matches neither branch
            // here, so each message still takes at most one path.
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
                    // Queued on the UI thread, so this runs after navigate has returned.
                    // Func.actualizePage follows only once the pop completes.
                    await Navigation.PopAsync();

                    if (Device.RuntimePlatform == "UWP")
                    {
                        Navigation.RemovePage(this);
                    }

                    Func.actualizePage();
                });
            }
        }

    }
}
