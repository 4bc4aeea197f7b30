/*
 * Shows, with the navigation bar hidden, a web view declared in the page markup, whose address
 * comes from Func.GetHTM for the page number passed in. navigate pops the page and then calls
 * Func.actualizePage.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace Waldbrand
{
	public partial class ActivityLink : ContentPage
    {
        /// <summary>
        /// Static and reassigned by each constructor, so it holds the info of the most recently
        /// created ActivityLink.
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

        public ActivityLink(int page)
		{ 
		    // Must run first, because it builds the markup elements, including browser, that the
		    // next lines configure.
		    InitializeComponent();

            urlInfo = Func.GetHTM(page);

            browser.Uri = urlInfo.url;
            browser.isLocal = urlInfo.isLocal;

            NavigationPage.SetHasNavigationBar(this, false);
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
