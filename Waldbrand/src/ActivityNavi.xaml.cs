/*
 * Opens a Google Maps route from one coordinate pair to another in a plain WebView. The toolbar
 * has an item showing the app name and a "Back" item that steps back in the web view's history.
 * navigate pops the page, also removes it on UWP, and then calls Func.actualizePage.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace Waldbrand
{
    public partial class ActivityNavi : ContentPage
    {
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

        public ActivityNavi(string lon1, string lat1, string lon2, string lat2)

        {
            // Each address is written latitude first even though the parameters come longitude
            // first: lon1 7.1 and lat1 50.2 give saddr=50.2,7.1.
            var browser = new WebView
            {

                Source = new UrlWebViewSource { Url = "https://maps.google.com/maps?saddr=" + lat1 + "," + lon1 + "&daddr=" + lat2 + "," + lon2 },
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            ToolbarItems.Add(new ToolbarItem { Text = Vars.gAppName });
            ToolbarItems.Add(new ToolbarItem("Back", Vars.gAppIcon, () => { browser.GoBack(); }));

            Content = browser;
        }

        public void navigate(object sender, EventArgs args)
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
    }
}
