/*
 * Hosts the page from Func.GetHTM(2) and dispatches the strings it sends back. "complete" calls
 * three Func methods in a fixed order. "navi_poi_" and "navi_info_" open ActivityNavi or
 * ActivityRpInfo with values cut from the string. "nav_return" goes back, and "phone" asks in an
 * alert before dialing Vars.gPhoneCallWorstcase. The tests match distinct strings, so at most one
 * acts per string.
 */
using System;
using Xamarin.Forms;

namespace Waldbrand
{
    public class ActivityWorstcase : ContentPage
    {
        public HybridWebView browser = new HybridWebView()
        {
            Uri = urlInfo.url,
            isLocal = urlInfo.isLocal,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand,
            BackgroundColor = Color.White
        };

        private static UrlInfo urlInfo = Func.GetHTM(2);

        public ActivityWorstcase()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            browser.RegisterAction(data => navigate(data));
            Content = browser;
        }

        /// <summary>
        /// Only the "Ja" answer leads on. The dialer comes from DependencyService, so if no I_func
        /// is registered the request simply ends. Being async void, this method cannot be awaited
        /// by its caller.
        /// </summary>
        async void callAsync()
        {
            if (await DisplayAlert("", "Möchten Sie den Notruf wählen?", "Ja", "Nein"))
            {
                I_func I_func = DependencyService.Get<I_func>();
                if (I_func != null)
                {
                    I_func.Dial(Vars.gPhoneCallWorstcase);
                }

            }
        }

        void navigate(string data)
        {
            if (data.Equals("complete"))
            {
                Func.setOldGeo();
                Func.showWorstCaseGeo();
                Func.showWorstCasePOI();
                return;
            }

            if (data.StartsWith("navi_poi_"))
            {
                //navi_poi_48.031283_12.976453_48.026478_12.961241
                string[] aCol = data.Split('_');
                // The example above splits into 6 parts: "navi", "poi", then four values aCol[2]
                // to aCol[5], which are passed on as unparsed strings. A shorter string opens
                // nothing but still returns.
                if (aCol.Length >= 6)
                {
                    Device.BeginInvokeOnMainThread((() =>
                    {
                        //Nur einmalig pro Seite im Stack
                        if (Func.isNotInNavigationStack("ActivityNavi"))
                        {
                            Navigation.PushAsync(new ActivityNavi(aCol[2], aCol[3], aCol[4], aCol[5]));
                        }
                    }));
                }
                return;
            }

            if (data.StartsWith("navi_info_"))
            {
                string[] aCol = data.Split('_');
                // Exactly 11 parts means "navi", "info" and nine values aCol[2] to aCol[10]. With
                // 13 or more parts, the branch below passes only up to aCol[11], so the later
                // parts are lost.
                if (aCol.Length == 11)
                {
                    Device.BeginInvokeOnMainThread((() =>
                    {
                            //Nur einmalig pro Seite im Stack
                            if (Func.isNotInNavigationStack("ActivityRpInfo"))
                            {
                            Navigation.PushAsync(new ActivityRpInfo(new string[] { aCol[2], aCol[3], aCol[4], aCol[5], aCol[6], aCol[7], aCol[8], aCol[9], aCol[10]}));
                        }
                    }));
                }
                else if (aCol.Length >= 12)
                {
                    //zusammengehörigkeit Textdaten mit _
                    Device.BeginInvokeOnMainThread((() =>
                    {
                        //Nur einmalig pro Seite im Stack
                        if (Func.isNotInNavigationStack("ActivityRpInfo"))
                        {
                            // Twelve or more parts are taken to mean the first text value held one
                            // underscore. Its two pieces are rejoined so the page still gets nine
                            // values. Example: 12 parts gives aCol[2]+"_"+aCol[3], then aCol[4] to
                            // aCol[11]. Fewer parts open no page.
                            Navigation.PushAsync(new ActivityRpInfo(new string[] { aCol[2]+"_"+aCol[3], aCol[4], aCol[5], aCol[6], aCol[7], aCol[8], aCol[9], aCol[10], aCol[11]}));
                        }
                    }));
                }

                return;
            }

            if (data.Equals("nav_return"))
            {
                // The pop is awaited, so the UWP removal and Func.actualizePage follow only after
                // this page has left the stack.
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

            if (data.Equals("phone"))
            {
                // Not awaited, so navigate returns while the alert is still open.
                callAsync();
                return;
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            if (width <= 0 || height <= 0)
            {
                return;
            }

            // A width below the height counts as portrait: 360 by 640 gives true, while a square
            // or wider area gives false.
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
