/*
 * Builds in code a plain WebView that shows the URL from Func.GetHTM(page), placed inside a
 * StackLayout. Two toolbar items are added: one shows the app name, and a "Back" one steps back in
 * the web view's own history. navigate pops this page, also removes it on UWP, then calls
 * Func.actualizePage.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace Waldbrand
{
	public partial class ActivityLink2 : ContentPage
    {
        /// <summary>
        /// Static and reassigned by each constructor; only its url is used on this page.
        /// </summary>
        private static UrlInfo urlInfo;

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

        public ActivityLink2(int page)

        {                       

            urlInfo = Func.GetHTM(page);

            WebView browser = new WebView
            {
                Source = new UrlWebViewSource {Url = urlInfo.url}, 
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            ToolbarItems.Add(new ToolbarItem { Text = Vars.gAppName});
            // Goes back inside the web view, not to the previous page; leaving the page is handled
            // by navigate.
            ToolbarItems.Add(new ToolbarItem("Back", Vars.gAppIcon, () => { browser.GoBack(); }));


            var layout = new StackLayout();
            layout.Children.Add(browser);


            Content = layout;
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
