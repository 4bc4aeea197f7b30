/*
 * Checks every page: each navigation message must open its page class with the right asset URL and
 * no "net::ERR" text. It also checks each asset page, together with waldbrand.js, for the script
 * functions its page class calls.
 */
using System;
using System.IO;
using System.Linq;
using Android;
using Xunit;

namespace Waldbrand.Tests
{
    public class PagesTests : AppTest
    {
        void Open(string message, string page, string file)
        {
            // Waits for the page class, then checks that the web view loaded the matching file
            // without an error page.
            Do(message, () => PageName == page);
            Assert.Equal("file:///android_asset/Content/Waldbrand/" + file, Phone.CurrentWebView.Url);
            Assert.DoesNotContain("net::ERR", Phone.CurrentWebView.Page);
        }

        void Return(string page)
        {
            Do("nav_return", () => PageName == page);
        }

        [Fact]
        public void EachPageOpensThroughItsMessage()
        {
            Launch();
            Assert.DoesNotContain("net::ERR", Phone.CurrentWebView.Page);

            Open("nav_options", "ActivityOptions", "options.htm");
            foreach (var (message, page, file) in new[] {
                ("nav_agb", "ActivityAgb", "agb.htm"), ("nav_impressum", "ActivityImpressum", "impressum.htm"),
                ("nav_license", "ActivityLicense", "license.htm"), ("nav_location", "ActivityLocation", "location.htm"),
                ("nav_notconfig", "ActivityNotConfig", "notconfig.htm"), ("nav_notification", "ActivityNotification", "notification.htm") })
            {
                Open(message, page, file);
                Return("ActivityOptions");
            }
            Return("ActivityMain");

            Open("nav_worstcase", "ActivityWorstcase", "worstcase.htm");
            // A nav message carrying nine values opens the rescue-point info from the worstcase
            // page.
            Open("navi_info_1_2_3_4_5_6_7_8_9", "ActivityRpInfo", "rpinfo.htm");
            Return("ActivityWorstcase");
            Return("ActivityMain");
            foreach (var (message, page, file) in new[] {
                ("nav_behaviour", "ActivityBehaviour", "behaviour.htm"), ("nav_legende", "ActivityLegende", "legende.htm"),
                ("nav_notification", "ActivityNotification", "notification.htm") })
            {
                Open(message, page, file);
                Return("ActivityMain");
            }
        }

        [Fact]
        public void EachPageDefinesTheFunctionsItsClassCalls()
        {
            foreach (var (file, functions) in new[] {
                ("main.htm", "setCalDays fillLevel initMain do_fancy setDistancePOI setGeo centerRegion fillAFavorite actualizeMainDetail actualizeMain invokeCSCode"),
                ("options.htm", "setOptionAppVersion setOptionDays setOptionPOIRadius setOptionFavorites"),
                ("worstcase.htm", "setWorstcaseGeo setWorstcasePOI"), ("rpinfo.htm", "setRpInfo"), ("location.htm", "setLocation"),
                ("notification.htm", "loadNotification"), ("notconfig.htm", "setNotificationConfigRegions setNotificationConfigValues") })
            {
                string folder = Path.Combine(AppContext.BaseDirectory, "Assets", "Content", "Waldbrand");
                // Joining the page with waldbrand.js lets a function be defined in either file.
                string page = File.ReadAllText(Path.Combine(folder, file)) + File.ReadAllText(Path.Combine(folder, "waldbrand.js"));
                // Only a literal "function name(" counts as a definition.
                Assert.All(functions.Split(' '), f => Assert.Contains("function " + f + "(", page));
            }
        }
    }
}
