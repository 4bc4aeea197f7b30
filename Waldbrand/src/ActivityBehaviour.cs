/*
 * Hosts the page from Func.GetHTM(3) in a full-screen HybridWebView and reacts to the strings it
 * sends. A "geo_" string records a location, "nav_return" leaves the page and "nav_worstcase"
 * opens ActivityWorstcase. Anything else is ignored. Page changes are queued onto the UI thread,
 * and the padding tracks the orientation.
 */
using System;
using Xamarin.Forms;

namespace Waldbrand
{
    public class ActivityBehaviour : ContentPage
    {
        public HybridWebView browser = new HybridWebView()
        {
            Uri = urlInfo.url,
            isLocal = urlInfo.isLocal,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand,
            BackgroundColor = Color.White
        };

        private static UrlInfo urlInfo = Func.GetHTM(3);

        public ActivityBehaviour()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            browser.RegisterAction(data => navigate(data));
            Content = browser;
        }

        void navigate(string data)
        {
            if (data.StartsWith("geo"))
            {
                // Part 0 is the tag. "geo_a_b_c_d_e_f" splits into 7 parts, the minimum, and parts
                // 1 to 6 are saved.
                string[] aCol = data.Split('_');
                if (aCol.Length >= 7)
                {
                    Func.saveGeoAsync(Vars.gDB, aCol[1], aCol[2], aCol[3], aCol[4], aCol[5], aCol[6]);
                }
            }
            else
            {
                // The pop is awaited, so the UWP removal of this page and Func.actualizePage both
                // run only after the pop has finished.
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
                else
                {
                    if (data.Equals("nav_worstcase"))
                    {
                        // The push is queued onto the UI thread, because Xamarin.Forms expects
                        // changes to the page stack to happen there.
                        Device.BeginInvokeOnMainThread((() =>
                        {
                            //Nur einmalig pro Seite im Stack
                            if (Func.isNotInNavigationStack("ActivityWorstcase"))
                            {
                                Navigation.PushAsync(new ActivityWorstcase());
                            }
                        }));
                    }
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

            // A width below the height counts as portrait: 360 by 640 gives
            // getThicknessMain(true), while a square or wider area gives false. Zero or negative
            // sizes were already skipped above.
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
