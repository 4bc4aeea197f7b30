using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SQLite;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;

namespace Waldbrand
{
    // UrlInfo -----------------------------------------------------------

    public class UrlInfo
    {
        /// <summary>
        /// Passed unchanged into HybridWebView.isLocal together with url.
        /// </summary>
        public string url;
        public Boolean isLocal;
    }

    // Vars --------------------------------------------------------------

    public static class Vars
    {
        /// <summary>
        /// Shared connection that the pages hand to saveGeoAsync; it stays null until other code
        /// assigns it.
        /// </summary>
        public static SQLite.SQLiteConnection gDB;
        /// <summary>
        /// Milliseconds: 15 * 60000 = 900000 ms.
        /// </summary>
        public static int gLastStreamingLoadLevelPeriod = 15 * 60000;     //alle 15 Minuten
        public static int gTest1 = 0;
        public static int gTimerGeoPeriod = 30000;             //30 Sekunden
        public static int gTimerGeoProceed = 10000;
        public static int gTimerGeoStart = 10000;
        /// <summary>
        /// 40000 ms, ten seconds longer than gTimerGeoPeriod.
        /// </summary>
        public static int gIsGeoActual = 40000;
        public static int gTimerLevelPeriod = 30000;           //30 Sekunden
        public static int gTimerLevelStart = 0;                //0 minuten
        public static string gPhoneCallWorstcase = "112";
        public static string gAppIcon = "icon.png";
        public static string gAppName = "Waldbrandgefahr Sachsen";
        public static string gVersion = "1.001.034";
        public static string gCompile = "34"; 
        public static string gActivity = null;
        public static int gLevelLoad = 0;
        public static string gLevelString = null;
        public static int gIsBusyLoadLevels = 0;
        /// <summary>
        /// Far in the past, so any gap from now to this value is far beyond the 15-minute period.
        /// </summary>
        public static DateTime gLastStreamingLevelLoad = new DateTime(2000,1,1);
        public static Boolean gIsSleeping = false;
        public static string gPOI = "";
        /// <summary>
        /// The {0}, {1} and {2} placeholders are meant for string.Format.
        /// </summary>
        public static string gUrlLevel = "https://www.level-service.example/scripts/WBAPP.EXE?WBLEV?V={0}?R={1}?D={2}";
        /// <summary>
        /// The second server that GetLevelsAsync switches gUrlLevel to after the first download.
        /// </summary>
        public static string gUrlLevel2 = "https://www.forecast-provider.example/scripts/WBAPP.EXE?WBLEV?V={0}?R={1}?D={2}?G=A" + gCompile;
        
        /// <summary>
        /// Captured once, when Vars is first touched, not on every read. DateTime.Now is already
        /// local, so ToLocalTime leaves it unchanged.
        /// </summary>
        public static DateTime gMainDate = DateTime.Now.ToLocalTime();
        public static string gPOIRadiusStandard = "2";
        public static string gLocLong = "";
        public static string gLocLat = "";
    }

    // Activities --------------------------------------------------------

    public class ActivityImpressum : ContentPage
    {
        /// <summary>
        /// Built from the static urlInfo, which the type initializer sets before any instance field
        /// runs.
        /// </summary>
        public HybridWebView browser = new HybridWebView()
        {
            Uri = urlInfo.url,
            isLocal = urlInfo.isLocal,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand,
            BackgroundColor = Color.White
        };

        /// <summary>
        /// GetHTM runs once per page type, so every instance of this page shows the same address
        /// for the app's lifetime.
        /// </summary>
        private static UrlInfo urlInfo = Func.GetHTM(5);

        public ActivityImpressum()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            // The lambda keeps this page reachable from the web view until the callback is
            // replaced or cleared.
            browser.RegisterAction(data => navigate(data));
            Content = browser;
        }

        void navigate(string data)
        {
            // Expected form is geo_ followed by six fields; shorter messages are ignored, and
            // parts past the seventh are dropped.
            if (data.StartsWith("geo"))
            {
                string[] aCol = data.Split('_');
                if (aCol.Length >= 7)
                {
                    Func.saveGeoAsync(Vars.gDB,aCol[1],aCol[2],aCol[3],aCol[4],aCol[5],aCol[6]);
                }
            }
            else
            {
                if (data.Equals("nav_link"))
                {
                    // Navigation runs on the UI thread because this callback gives no guarantee
                    // which thread it comes from.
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
                            // PopAsync is awaited so the UWP removal and actualizePage run only
                            // after the page has left the stack.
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
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Sizes of zero or below arrive before layout; padding is only set once real sizes are
            // known.
            if (width <= 0 || height <= 0)
            {
                return;
            }

            // Portrait only when strictly taller than wide; a square size gets the landscape
            // padding.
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

    public class App : Xamarin.Forms.Application
    {
        public int start = 17;
        public App()
        {
            // The root page of your application
            var nav = new NavigationPage(new ActivityMain());

            MainPage = nav;
        }

        protected override void OnStart()
        {
            // OnStart and OnResume both clear the flag, since either one can bring the app to the
            // foreground.
            Vars.gIsSleeping = false;
        }

        protected override void OnSleep()
        {
            Vars.gIsSleeping = true;
        }

        protected override void OnResume()
        {
            Vars.gIsSleeping = false;
        }
    }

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

        /// <summary>
        /// Same pattern as the other pages: the address is fetched once per type and shared by all
        /// instances.
        /// </summary>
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
                string[] aCol = data.Split('_');
                if (aCol.Length >= 7)
                {
                    Func.saveGeoAsync(Vars.gDB, aCol[1], aCol[2], aCol[3], aCol[4], aCol[5], aCol[6]);
                }
            }
            else
            {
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
                // nav_link and nav_return are distinct strings, so at most one of these two
                // branches runs.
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
        /// The emergency number is only dialled after the user confirms. If no I_func is registered
        /// on this platform, nothing happens.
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
            // The three calls always run in this order, and the method stops here so no other
            // branch is tested.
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
                // Split yields navi and poi first, then the four coordinates in aCol[2] to
                // aCol[5]; any further parts are ignored.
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
                // Eleven parts means navi, info and nine values without any underscore inside
                // them.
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

            // nav_return has no return, so the flow reaches this check, which cannot match the
            // same string.
            if (data.Equals("phone"))
            {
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
