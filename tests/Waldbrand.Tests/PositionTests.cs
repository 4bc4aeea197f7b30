/*
 * Position tests. The geo timer sends the GPS position or the own location to the main page. Geo
 * messages are stored only when well-formed and, on the main page, flagged. The worstcase page
 * shows UTM coordinates and rescue points. The emergency call needs "Ja", and route and
 * rescue-point info pages handle their messages.
 */
using System;
using System.Linq;
using Android;
using Android.App;
using Android.Content;
using Plugin.Geolocator;
using Waldbrand.Droid;
using Xunit;

namespace Waldbrand.Tests
{
    public class PositionTests : AppTest
    {
        [Fact]
        public void GeoTimerSendsTheGpsPosition()
        {
            Launch();
            // The arguments are longitude, latitude and accuracy. Accuracy 20.7 reaches setGeo as
            // 20, cut to whole metres.
            Do("gps 13.74 51.05 20.7");
            Func_Droid.checkGeo(null);
            WaitFor(() => Scripts().Contains("setDistancePOI(5000); setGeo(13.74,51.05,20, true);"));
        }

        [Fact]
        public void GeoTimerWithoutPositionBreaksNothing()
        {
            Launch();
            // No GPS position is set, so CrossGeolocator throws GeolocationException.
            Func_Droid.checkGeo(null);
            Do("main_fancy", () => Scripts().Count(s => s.StartsWith("do_fancy(")) >= 3);
            // No position means no setGeo call with the true flag.
            Assert.DoesNotContain(Scripts(), s => s.Contains("true);") && s.Contains("setGeo("));
        }

        [Fact]
        public void MainPageStoresItsGeoMessageOnlyWithFlagAndNamesTheRegionLevel()
        {
            Launch();
            // Gives region 5 level 4 for today, which do_fancy names below.
            Func.updtLevelAsync(Vars.gDB, 2, new Func.Level { ID = "today", region = "WB_SN", region_detail = 5, day = DateTime.Today, updt = DateTime.Today, level = 4, typ = 0 }).Wait();
            Do("geo_13.74_51.05_20_5_Dresden_0_0");
            Do("geo_13.7_51.0_2");
            // Flag 0 and a three-field message both leave geo unstored.
            Assert.Null(Stored("geo"));

            Do("geo_13.74_51.05_20_5_Dresden_0_1", () => Scripts().Any(s => s.Contains("'Dresden'")));
            // The stored value is the first six fields, without the flag.
            Assert.Equal("13.74_51.05_20_5_Dresden_0", Stored("geo").sValue);
            Assert.Contains(Scripts(), s => s.StartsWith("do_fancy(") && s.Contains("'Dresden', '', 4,"));
        }

        [Fact]
        public void OtherPagesStoreGeoMessagesOfSevenFields()
        {
            Launch();
            Do("nav_options");
            // Six fields are too few on other pages; seven are stored.
            Do("geo_13.7_51.0_2_5_Dresden");
            Assert.Null(Stored("geo"));
            Do("geo_13.74_51.05_20_5_Dresden_0", () => Stored("geo") != null);
            Assert.Equal("13.74_51.05_20_5_Dresden_0", Stored("geo").sValue);
        }

        [Fact]
        public void WorstcaseShowsPositionInUtmAndTheRescuePoints()
        {
            Launch();
            Do("geo_13.74_51.05_20_5_Dresden_0_1", () => Stored("geo") != null);
            // Two rescue points separated by CRLF, twelve "|" fields each.
            Do("poi_699|13.74|51.05|1|P1|13.75|51.05|K|G|L|Z|H\r\n800|13.74|51.05|2|P2|13.76|51.05|K|G|L|Z|H");
            Do("nav_worstcase", () => Scripts("ActivityWorstcase").Count(s => s.StartsWith("setWorstcase")) == 2);

            string geo = Scripts("ActivityWorstcase").First(s => s.StartsWith("setWorstcaseGeo("));
            Assert.Contains("Mein aktueller Standort", geo);
            // Rounding and formatting use the current culture, so the expected text matches on any
            // decimal separator.
            Assert.Contains(Math.Round(13.74, 6) + "&deg; / " + Math.Round(51.05, 6) + "&deg;", geo);
            // These are the UTM values of the Dresden reference point; "0,0" groups thousands.
            Assert.Contains("RW " + string.Format("{0:0,0}", 411683.0) + " / HW " + string.Format("{0:0,0}", 5656140.0), geo);
            Assert.Contains("'Genauigkeit 20 Meter'", geo);
            // In this verbatim literal, \r\n stays as backslash escapes, as the script text
            // carries them.
            Assert.Contains(Scripts("ActivityWorstcase"), s => s.StartsWith(@"setWorstcasePOI('699|13.74|51.05|1|P1|13.75|51.05|K|G|L|Z|H\r\n800|"));
        }

        [Fact]
        public void EmergencyCallOnlyAfterYes()
        {
            Launch();
            Do("nav_worstcase");
            int calls = Context.Started.Count;
            Do("phone");
            Assert.Equal("Möchten Sie den Notruf wählen?", AlertDialog.Current.Message);
            Do("button Nein");
            Do("phone");
            Do("button Ja", () => Context.Started.Count > calls);
            // Exactly one new intent is expected, and it dials tel:112.
            Assert.Equal("tel:112", Context.Started.Single(i => Context.Started.IndexOf(i) >= calls).Data.ToString());
            Assert.Equal(Android.Content.Intent.ActionCall, Context.Started.Last().Action);
        }

        [Fact]
        public void NavigationShowsTheRouteAndLeavesByBack()
        {
            Launch();
            Do("nav_worstcase");
            Do("navi_poi_13.74_51.05_13.75_51.06", () => PageName == "ActivityNavi");
            // The message lists longitude then latitude for each point, while the URL lists
            // latitude first.
            Assert.Equal("https://maps.google.com/maps?saddr=51.05,13.74&daddr=51.06,13.75", Phone.CurrentWebView.Url);
            Do("toolbar Back");
            // With no history in the route page, toolbar Back stays, and only back leaves.
            Assert.Equal("ActivityNavi", PageName);
            Do("back", () => PageName == "ActivityWorstcase");
        }

        [Fact]
        public void RescuePointInfoShowsItsNineValuesRejoinsAFirstValueWithUnderscoreAndSkipsShortMessages()
        {
            Launch();
            Do("nav_worstcase");
            Do("navi_info_1_P1_13.75_51.05_K_G_L_Z_H", () => Scripts("ActivityRpInfo").Any(s => s.StartsWith("setRpInfo(")));
            Assert.Contains("setRpInfo('1','P1','13.75','51.05','K','G','L','Z', 'H');", Scripts("ActivityRpInfo"));
            Do("nav_return");

            Do("navi_info_1_A_P1_13.75_51.05_K_G_L_Z_H", () => Scripts("ActivityRpInfo").Any(s => s.StartsWith("setRpInfo(")));
            // With ten fields, the first two rejoin as "1_A".
            Assert.Contains("setRpInfo('1_A','P1','13.75','51.05','K','G','L','Z', 'H');", Scripts("ActivityRpInfo"));
            Do("nav_return", () => PageName == "ActivityWorstcase");

            // The host would crash on a throwing handler: the bridge is called without Phone.Do's catch.
            Phone.CurrentWebView.CallJavascriptInterface("jsBridge", "invokeAction", "navi_info_1_P1_13.75");
            Assert.Equal("ActivityWorstcase", PageName);
        }

        [Fact]
        public void OwnLocationReplacesTheGpsPositionUntilDeleted()
        {
            Launch();
            Do("nav_options");
            Do("nav_location", () => Scripts("ActivityLocation").Contains("setLocation('','');"));
            // Comma decimals are accepted and shown with dots: 13,5 becomes 13.5.
            Do("loc_set_13,5_51,2");
            Do("nav_return");
            Do("nav_location", () => Scripts("ActivityLocation").Contains("setLocation('13.5','51.2');"));

            Do("gps 13.74 51.05 20");
            Func_Droid.checkGeo(null);
            // The own location replaces GPS, with accuracy 0.
            WaitFor(() => Scripts().Contains("setDistancePOI(5000); setGeo(13.5,51.2,0, true);"));

            Do("loc_del");
            Assert.Equal("", Vars.gLocLong + Vars.gLocLat);
        }
    }
}
