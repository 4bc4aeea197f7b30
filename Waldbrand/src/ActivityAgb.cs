/*
 * Shows one HTML page full screen in a HybridWebView with no navigation bar and turns the strings
 * the page sends back into actions: saving a location, opening the link page, or going back. The
 * address comes once per type from Func.GetHTM(4). The callback is registered in the constructor,
 * navigation runs on the UI thread, and the padding follows the orientation on each size change.
 */
using System;
using Xamarin.Forms;

namespace Waldbrand
{
    public class ActivityAgb : ContentPage
    {
        public HybridWebView browser = new HybridWebView()
        {
            Uri = urlInfo.url,
            isLocal = urlInfo.isLocal,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand,
            BackgroundColor = Color.White
        };

        /// <summary>
        /// Static, so Func.GetHTM(4) runs once, when the type is first used. Static fields are set
        /// before any instance initializer runs, which is why the browser initializer above can
        /// already read url and isLocal.
        /// </summary>
        private static UrlInfo urlInfo = Func.GetHTM(4);

        public ActivityAgb()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            browser.RegisterAction(data => navigate(data));
            Content = browser;
        }

        void navigate(string data)
        {
            if (data.StartsWith("geo"))
            {
                string[] aCol = data.Split('_');
                // Part 0 is the "geo" tag itself and parts 1 to 6 are passed on. So
                // "geo_a_b_c_d_e_f", with its 7 parts, is saved, and any shorter string is dropped
                // without notice.
                if (aCol.Length >= 7)
                {
                    Func.saveGeoAsync(Vars.gDB, aCol[1], aCol[2], aCol[3], aCol[4], aCol[5], aCol[6]);
                }
            }
            else
            {
                if (data.Equals("nav_link"))
                {
                    Device.BeginInvokeOnMainThread((() =>
                    {
                        //Nur einmalig pro Seite im Stack
                        if (Func.isNotInNavigationStack("ActivityLink2"))
                        {
                            Navigation.PushAsync(new ActivityLink2(100));
                        }
                    }));
                }
                if (data.Equals("nav_return"))
                {
                    Device.BeginInvokeOnMainThread((async () =>
                    {
                        await this.Navigation.PopAsync();
                        if (Device.RuntimePlatform == Device.UWP)
                        {
                            this.Navigation.RemovePage(this);
                        }
                        Func.actualizePage();
                    }));
                }
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            if (width <= 0 || height <= 0)
            {
                return;
            }

            if (width < height)
            {
                Padding = Func.getThicknessMain(true);
            }
            else
            {
                Padding = Func.getThicknessMain(false);
            }
        }
    }
}
