/*
 * Shows the page from Func.GetHTM(5) full screen and maps the strings it sends to actions: saving
 * a location, opening ActivityLink2 with 100 or 101 depending on which link was chosen, or going
 * back. Each new page is pushed on the UI thread, and the layout padding follows the orientation.
 */
using System;
using Xamarin.Forms;

namespace Waldbrand
{
    public class ActivityImpressum : ContentPage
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
        /// Static, so Func.GetHTM(5) runs once per type. Static fields are set before any instance
        /// is built, so the browser initializer can read this one.
        /// </summary>
        private static UrlInfo urlInfo = Func.GetHTM(5);

        public ActivityImpressum()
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
                // Seven parts are needed: the "geo" tag plus six values. "geo_a_b_c_d_e_f" is
                // saved, and anything shorter is ignored.
                if (aCol.Length >= 7)
                {
                    Func.saveGeoAsync(Vars.gDB,aCol[1],aCol[2],aCol[3],aCol[4],aCol[5],aCol[6]);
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
                else
                {
                    // Both links test for the same page name, "ActivityLink2". While either one is
                    // on the stack, neither link pushes another, even when the other number was
                    // asked for.
                    if (data.Equals("nav_link2"))
                    {
                        Device.BeginInvokeOnMainThread((() =>
                        {
                            //Nur einmalig pro Seite im Stack
                            if (Func.isNotInNavigationStack("ActivityLink2"))
                            {
                                Navigation.PushAsync(new ActivityLink2(101));
                            }
                        }));
                    }
                    else
                    {
                        if (data.Equals("nav_return"))
                        {
                            Device.BeginInvokeOnMainThread((async () =>
                            {
                                // The pop is awaited first, so the UWP removal and
                                // Func.actualizePage happen only once this page has left the
                                // stack.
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
