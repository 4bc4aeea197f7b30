/*
 * Shows the hybrid web view for Func.GetHTM(10) and handles location messages from it, keeping the
 * strings passed to the constructor for later. navigate checks messages in a fixed order. "geo"
 * messages go to Func.saveGeoAsync and "nav_return" pops the page. "complete" hands the kept
 * strings to Func.setLocation. "loc_set_" messages pass two values to Func.saveLocation, and
 * "loc_del" calls Func.delLocation.
 */
using System;
using Xamarin.Forms;

namespace Waldbrand
{
    public class ActivityLocation : ContentPage
    {
        private static UrlInfo urlInfo = Func.GetHTM(10);
        /// <summary>
        /// Strings given to the constructor, held until the web page sends "complete".
        /// </summary>
        private string[] loc;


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


        /// <summary>
        /// Any number of strings may be passed, including none, which yields an empty array.
        /// </summary>
        public ActivityLocation(params string[] loc)
        {
            NavigationPage.SetHasNavigationBar(this, false);

            browser.RegisterAction(data => navigate(data));

            Content = browser;

            this.loc = loc;
        } // ActivityLocation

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
                // Runs on every "complete" message, so the strings are pushed to the page again
                // each time it arrives.
                Func.setLocation(loc);
            }
            else if (data.StartsWith("loc_set_"))
            {
                var data_split = data.Split('_');
                // "loc_set_X_Y" splits into loc, set, X and Y, so parts 2 and 3 are the values.
                // Fewer than four parts are ignored and extra parts are dropped.
                if (data_split.Length >= 4)
                {
                    Func.saveLocation(data_split[2], data_split[3]);
                }
            }
            else if (data.StartsWith("loc_del"))
            {
                Func.delLocation();
            }
        }

    }
}
