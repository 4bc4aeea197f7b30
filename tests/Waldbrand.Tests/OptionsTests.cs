/*
 * Tests of the options page and navigation: defaults and stored settings, their effect on
 * main-page scripts, and the main-page refresh on return. Also covered: single instances of
 * information pages, link pages and their web history, back handling per page, and timers skipping
 * work while the app sleeps.
 */
using System;
using System.Linq;
using Android;
using Android.Widget;
using Plugin.Geolocator;
using Waldbrand.Droid;
using Xunit;

namespace Waldbrand.Tests
{
    public class OptionsTests : AppTest
    {
        [Fact]
        public void OptionsPageShowsVersionAndStoredSettings()
        {
            Launch();
            // Fresh-install defaults are 7 days, radius 2 and no favorites.
            Do("nav_options", () => Scripts("ActivityOptions").Contains("setOptionDays(7); setOptionPOIRadius(2); setOptionFavorites('')"));
            Assert.Contains("setOptionAppVersion('1.001.034');", Scripts("ActivityOptions"));
            Do("option_days_4");
            Do("option_poi_radius_1");
            // The three keys are stored asynchronously, so the test waits for all of them.
            Do("option_favorite_save_Dresden", () => Stored("favorites") != null && Stored("POI_radius") != null && Stored("calenderDays") != null);
            Do("nav_return");

            Do("nav_options", () => Scripts("ActivityOptions").Contains("setOptionDays(4); setOptionPOIRadius(1); setOptionFavorites('Dresden')"));
        }

        [Fact]
        public void SettingsAreStoredAndSentToTheMainPage()
        {
            Launch();
            // With trailing flag 1 the main page stores the geo value, which setOldGeo below
            // needs.
            Do("geo_13.74_51.05_20_5_Dresden_0_1", () => Stored("geo") != null);
            Do("nav_options");
            Do("option_days_4", () => Stored("calenderDays")?.sValue == "4");
            Assert.Contains("setCalDays(4); actualizeMainDetail();", Scripts());
            Do("option_days_7", () => Stored("calenderDays").sValue == "7");
            Assert.Contains("setCalDays(7); actualizeMainDetail();", Scripts());
            Do("option_favorite_save_Dresden", () => Stored("favorites")?.sValue == "Dresden");
            Assert.Contains("fillAFavorite('Dresden'); actualizeMainDetail();", Scripts());

            // Radius 0, 1, 3 and 2 map to 500, 1000, 10000 and 5000 metres. Ending on 2 leaves the
            // default.
            foreach (var (radius, metres) in new[] { ("0", "500"), ("1", "1000"), ("3", "10000"), ("2", "5000") })
            {
                Do("option_poi_radius_" + radius, () => Stored("POI_radius")?.sValue == radius);
                // Called directly; its first script carries the distance for the stored radius.
                Func.setOldGeo();
                Assert.StartsWith("setDistancePOI(" + metres + ");", Scripts().Last());
            }

            Do("nav_return");
            // The favorite message also works from the main page after returning.
            Do("option_favorite_save_Leipzig", () => Stored("favorites").sValue == "Leipzig");
        }

        [Fact]
        public void ReturnPopsThePageAndRefreshesTheMainPage()
        {
            Launch();
            Do("nav_options");
            // A seven-field geo message on the options page sets doFancyAgain to "yes".
            Do("geo_13.74_51.05_20_5_Dresden_0", () => Stored("doFancyAgain")?.sValue == "yes");
            int fancy = Scripts().Count(s => s.StartsWith("do_fancy("));

            // Returning then runs one more do_fancy, which carries Dresden.
            Do("nav_return", () => Scripts().Count(s => s.StartsWith("do_fancy(")) > fancy);
            Assert.Equal("ActivityMain", PageName);
            Assert.Contains("'Dresden'", Scripts().Last(s => s.StartsWith("do_fancy(")));
        }

        [Fact]
        public void InformationPagesOpenOnceAndLinksShowTheirSites()
        {
            Launch();
            Do("nav_behaviour");
            Do("nav_worstcase");
            Do("nav_return");
            Do("nav_behaviour");
            // Asking for ActivityBehaviour again while it is on the stack pushes no second one, so
            // two returns reach the main page.
            Assert.Single(Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack, p => p is ActivityBehaviour);
            Do("nav_return");
            Do("nav_return", () => PageName == "ActivityMain");

            Do("nav_options");
            Do("nav_agb");
            Do("nav_link", () => PageName == "ActivityLink2");
            Assert.Equal("http://www.forestry-agency.example", Phone.CurrentWebView.Url);
            // Back leaves the link page and nav_return leaves agb, so nav_impressum opens from the
            // options page.
            Do("back");
            Do("nav_return");
            Do("nav_impressum");
            Do("nav_link2", () => PageName == "ActivityLink2");
            Assert.Equal("https://www.app-vendor.example/vendor.htm", Phone.CurrentWebView.Url);

            // Loading another URL imitates following a link on the site.
            Phone.CurrentWebView.LoadUrl("https://www.app-vendor.example/other.htm"); // a link on the site
            // Toolbar Back steps back in the web view's history instead of leaving the page.
            Do("toolbar Back");
            Assert.Equal("https://www.app-vendor.example/vendor.htm", Phone.CurrentWebView.Url);
        }

        [Fact]
        public void BackOnTheMainPageWarnsThenEndsTheAppAndClosesTheDatabase()
        {
            Launch();
            Do("back");
            // The first back only warns, and the activity keeps running.
            Assert.Equal("Drücken Sie erneut <RETURN>, um die App zu beenden.", Toast.Shown.Last());
            Assert.False(Activity.IsFinishing);

            Do("back");
            Assert.True(Activity.IsDestroyed);
            // After the second back the database is closed, so any query throws.
            Assert.ThrowsAny<Exception>(() => Vars.gDB.ExecuteScalar<int>("select 1"));
        }

        [Fact]
        public void BackInTheDetailViewReturnsToTheMapAndElsewherePopsThePage()
        {
            Launch();
            Do("nav_detail");
            Do("back");
            // In the detail view, back runs a script that returns the map to 'main' instead of
            // popping the page.
            Assert.Equal("actualizeMain('main'); invokeCSCode('nav_main');", Scripts().Last());
            Assert.False(Activity.IsFinishing);
            Do("nav_main");

            Do("nav_options");
            Do("back", () => PageName == "ActivityMain");
            Assert.False(Activity.IsFinishing);
        }

        [Fact]
        public void TimersSkipTheirWorkWhileTheAppSleeps()
        {
            Launch();
            Do("gps 13.74 51.05 20");
            // Home puts the app to sleep.
            Do("home");
            Assert.True(Vars.gIsSleeping);
            Func_Droid.checkGeo(null);
            // The do_fancy run gives a later script to wait on before checking that no setGeo
            // came.
            Do("main_fancy", () => Scripts().Last().StartsWith("do_fancy("));
            Assert.DoesNotContain(Scripts(), s => s.Contains("setGeo(13.74,51.05,20, true)"));

            Do("resume");
            Assert.False(Vars.gIsSleeping);
            Func_Droid.checkGeo(null);
            // After resume, the same tick sends the position: radius 2 gives 5000 metres, and the
            // accuracy is 20 whole metres.
            WaitFor(() => Scripts().Contains("setDistancePOI(5000); setGeo(13.74,51.05,20, true);"));
        }
    }
}
