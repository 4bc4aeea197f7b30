/*
 * Shows a full-screen hybrid web view for the page that Func.GetHTM(8) describes, with the
 * navigation bar hidden and padding that follows the orientation. navigate receives the view's
 * string messages. It stores "geo" messages through Func.saveGeoAsync. On "nav_return" it pops the
 * page and then calls Func.actualizePage.
 */
using System;
using Xamarin.Forms;

namespace Waldbrand
{
    public class ActivityLicense : ContentPage
    {
        /// <summary>
        /// Static, so it exists before any instance, which lets the browser field initializer below
        /// read its url and isLocal.
        /// </summary>
        private static UrlInfo urlInfo = Func.GetHTM(8);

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


        public ActivityLicense()
        {
            NavigationPage.SetHasNavigationBar(this, false);

            browser.RegisterAction(data => navigate(data));

            Content = browser;
        } // ActivityLicense

        private void navigate(string data)
        {
            if (data.StartsWith("geo"))
            {
                // save Location
                var data_split = data.Split('_');
                // "geo_a_b_c_d_e_f" splits into seven parts and parts 1 to 6 are passed on.
                // Shorter messages are dropped and any parts beyond the seventh are ignored.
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

                    // Runs only on UWP, where the page is also removed from the navigation stack
                    // once the pop has completed.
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
