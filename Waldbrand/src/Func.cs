/*
 * Static helpers that link the pages' web views to a SQLite store and the device location. Display
 * methods read rows from the AppSystem key/value table and the Level table, build JavaScript
 * calls, and hand them to the platform I_func service, which runs them in the current web view or
 * in a named page's web view. getLevelAsync downloads level rows, replaces the Level table and
 * leaves a text copy in Vars.gLevelString, which fillMainDetail sends once and then clears.
 * updateDB must have run on Vars.gDB before any query. Several display methods first check the top
 * page of the navigation stack and skip their web view call while another page is shown.
 */
using System.Linq;
using Xamarin.Forms;
using SQLite;
using System;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Waldbrand
{
 //---------------Type: all functions
 public static class Func
  {
   //---------------Actualize eventually open page ActivityMain
   public static void actualizePage()
    {
     // Refreshes only when the main page is on top. getCurrentPageName and getCurrentPage both
     // read the last stack entry, so the cast to ActivityMain holds. Pages call this after popping
     // themselves, so coming back to the main page updates it.
     if (Func.getCurrentPageName().Equals("ActivityMain")) //aktuelle Seite ist die Hauptseite
      {
       ((ActivityMain)Func.getCurrentPage()).actualize();
      }
    }
   //---------------End of actualizePage

   //---------------Begin of date2String
   public static String date2String(int what, DateTime date)
    {
     // The what code picks the format. Single-digit parts are padded to two digits, so hour 9
     // gives "09", and the year is not padded. Code 1 includes seconds and code 2 drops them. Code
     // 3 puts a dot between hour and minute and appends "Uhr". Any other code, such as the 0 used
     // by fillMainDetail, gives the date only.
     switch(what)
      {
       case 1:
        return date.Day.ToString().PadLeft(2, '0') + "." + date.Month.ToString().PadLeft(2, '0') + "." + date.Year.ToString() + " " + date.Hour.ToString().PadLeft(2, '0') + ":" + date.Minute.ToString().PadLeft(2, '0') + ":" + date.Second.ToString().PadLeft(2, '0');
       case 2:
        return date.Day.ToString().PadLeft(2, '0') + "." + date.Month.ToString().PadLeft(2, '0') + "." + date.Year.ToString() + " " + date.Hour.ToString().PadLeft(2, '0') + ":" + date.Minute.ToString().PadLeft(2, '0');
       case 3:
        return date.Day.ToString().PadLeft(2, '0') + "." + date.Month.ToString().PadLeft(2, '0') + "." + date.Year.ToString() + " " + date.Hour.ToString().PadLeft(2, '0') + "." + date.Minute.ToString().PadLeft(2, '0') + " " + "Uhr";
       default:
        return date.Day.ToString().PadLeft(2, '0') + "." + date.Month.ToString().PadLeft(2, '0') + "." + date.Year.ToString();
      }
    }
   //---------------End of date2String

   //---------------Begin of getCurrentPage
   public static Page getCurrentPage()
    {
     // The last entry of NavigationStack is the page on top. Last throws on an empty stack, so at
     // least one page must be on it; the App constructor provides one through its NavigationPage
     // root.
     return Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.Last<Page>();
    }
   //---------------End of getCurrentPage

   //---------------Begin of getCurrentPageName
   public static String getCurrentPageName()
    {
     // Returns the short class name without namespace, which is the form every page-name string in
     // this class and in the pages is compared against.
     return Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.Last<Page>().GetType().Name;
    }
   //---------------End of getCurrentPageName

   //---------------Begin of isNotInNavigationStack
   public static Boolean isNotInNavigationStack(String pageName)
    {
     // Scans the whole stack, not only the top, so a page anywhere below still counts as present
     // and is not pushed again. An empty stack returns true. The match uses the short type name,
     // so the string passed must equal the class name exactly.
     if(Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.Count > 0)
      {
       for(int i = 0; i < Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.Count; i++)
        {
         if(Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack[i].GetType().Name.Equals(pageName))
          {
           return false;
          }
        }
      }
     return true;
    }
   //---------------End of isNotInNavigationStack

   //---------------Begin of GetHTM
   public static UrlInfo GetHTM(int what)
    {
     // Each local case inserts its file name into the platform's format string from
     // getFormat4LocalFilePath, which must contain a {0} placeholder. Codes 100 and 101 give
     // remote addresses with isLocal false. Every code without a case, including the 0 used by
     // ActivityMain, falls through to the main page.
     UrlInfo theResult = new UrlInfo();

     switch(what)
      {
       case 1:
        theResult.url = String.Format(DependencyService.Get<I_func>().getFormat4LocalFilePath(), "Waldbrand/options.htm"); //das ist die Seite für den Options-Menü-Eintrag
        theResult.isLocal = true;
        break;
       case 2:
        theResult.url = String.Format(DependencyService.Get<I_func>().getFormat4LocalFilePath(), "Waldbrand/worstcase.htm"); //das ist die Seite für den WorstCase-Eintrag
        theResult.isLocal = true;
        break;
       case 3:
        theResult.url = String.Format(DependencyService.Get<I_func>().getFormat4LocalFilePath(), "Waldbrand/behaviour.htm"); //das ist die Seite für den Verhaltenshinweise-Menü-Eintrag
        theResult.isLocal = true;
        break;
       case 4:
        theResult.url = String.Format(DependencyService.Get<I_func>().getFormat4LocalFilePath(), "Waldbrand/agb.htm"); //das ist die Seite für den AGB-Menü-Eintrag
        theResult.isLocal = true;
        break;
       case 5:
        theResult.url = String.Format(DependencyService.Get<I_func>().getFormat4LocalFilePath(), "Waldbrand/impressum.htm"); //das ist die Seite für den Impressum-Menü-Eintrag
        theResult.isLocal = true;
        break;
       case 6:
        theResult.url = String.Format(DependencyService.Get<I_func>().getFormat4LocalFilePath(), "Waldbrand/weblink.htm"); //das ist die Seite für den Weblinks-Menü-Eintrag
        theResult.isLocal = true;
        break;
       case 7:
        theResult.url = String.Format(DependencyService.Get<I_func>().getFormat4LocalFilePath(), "Waldbrand/legende.htm"); //das ist die Seite für den Icon-Ring-Menü-Eintrag
        theResult.isLocal = true;
        break;
       case 8:
        theResult.url = String.Format(DependencyService.Get<I_func>().getFormat4LocalFilePath(), "Waldbrand/license.htm"); //das ist die Seite für den Lizenzbedingungen-Menü-Eintrag
        theResult.isLocal = true;
        break;
       case 9:
        theResult.url = String.Format(DependencyService.Get<I_func>().getFormat4LocalFilePath(), "Waldbrand/rpinfo.htm"); //das ist die Seite für den Rp-Menü-Eintrag
        theResult.isLocal = true;
        break;
       case 10:
        theResult.url = String.Format(DependencyService.Get<I_func>().getFormat4LocalFilePath(), "Waldbrand/location.htm"); //das ist die Seite für den Location-Menü-Eintrag
        theResult.isLocal = true;
        break;
       case 11:
        theResult.url = String.Format(DependencyService.Get<I_func>().getFormat4LocalFilePath(), "Waldbrand/notification.htm"); //das ist die Seite für den Notification-Menü-Eintrag
        theResult.isLocal = true;
        break;
       case 12:
        theResult.url = String.Format(DependencyService.Get<I_func>().getFormat4LocalFilePath(), "Waldbrand/notconfig.htm"); //das ist die Seite für den NotificationConfig-Menü-Eintrag
        theResult.isLocal = true;
        break;

       // Remote addresses are used as they are, without the local path format.
       case 100: //Forstbehörde
        theResult.url = "http://www.forestry-agency.example";
        theResult.isLocal = false;
        break;
       case 101: //Hersteller
        theResult.url = "https://www.app-vendor.example/vendor.htm";
        theResult.isLocal = false;
        break;
       default:
        theResult.url = String.Format(DependencyService.Get<I_func>().getFormat4LocalFilePath(), "Waldbrand/main.htm"); //das ist die Mainseite für alle Plattformen
        theResult.isLocal = true;
        break;
      }

     return theResult;
    }
   //---------------End of GetHTM

   //---------------Begin of getThicknessMain
   public static Thickness getThicknessMain(Boolean isPortrait)
    {
     // Only iOS in portrait gets a 20-unit top inset; every other platform and orientation gets
     // zero padding. The single & evaluates both operands but gives the same result as && here.
     if(Device.RuntimePlatform == Device.iOS & isPortrait == true)
      {
       return new Thickness(0, 20, 0, 0);
      }
     else
      {
       return new Thickness(0, 0, 0, 0);
      }
    }
   //---------------End of getThicknessMain

   //---------------Begin of showMainFancyAsync
   public static async void showMainFancyAsync(int showNew) //int what: 0 = normal; 1 = neu wegen korrekter Region; 2 = nach Rücknavigation
    {
     // Works in two stages. When the main page is on top and shows its main view, or when showNew
     // is 2, doFancyAgain is set to "no" and the display is built. When another page is on top and
     // showNew is not 0, doFancyAgain is set to "yes" so that actualize or a later nav_main
     // message redraws the main page. In every other case the method returns without storing
     // anything.
     if((Func.getCurrentPageName().Equals("ActivityMain") && ((ActivityMain)Func.getCurrentPage()).main == true) || showNew == 2) //nach Navigationsstart muss......
      {
       await updtAppSystemAsync(Vars.gDB, 2, new AppSystem { key = "doFancyAgain", sValue = "no" }); //einmalige Aktualisierung vorbereiten
      }
     else
      {
       if(Func.getCurrentPageName().Equals("ActivityMain") == false && showNew != 0) //nach Rücknavigation.....
        {
         await updtAppSystemAsync(Vars.gDB, 2, new AppSystem { key = "doFancyAgain", sValue = "yes" }); //Aktualisierung wieder ermöglichen
        }
       return;
      }

     // A stored position later than now minus Vars.gIsGeoActual milliseconds counts as current.
     // The comparison is strict, so a position exactly at the boundary is shown as old, with its
     // age and time.
     DateTime rangeGeo = DateTime.Now.ToLocalTime().AddMilliseconds(-Vars.gIsGeoActual);
     DateTime now = DateTime.Now.ToLocalTime();
     // showNew 0 sends false to do_fancy; showNew 1 or 2 sends true.
     String increaseStatus = showNew == 0 ? "false" : "true";
     // The result of openReachability is used here: do_fancy gets 1 when it returns true and 0
     // otherwise.
     String isReachable = DependencyService.Get<I_func>().openReachability() == true ? "1" : "0";

     // These defaults go to the web view unchanged when no position is stored and no level data is
     // stored.
     String rp0Text = "Bisher keine vollständigen Daten verfügbar";
     String leveldetailText0 = "";
     String leveldetailText1 = "";
     String part2level = "-1";

     String part2geoText0 = "noch keine aktuellen Standortdaten...";
     String part2geoText1 = "noch keine aktuellen Waldbrandgefahrenstufen...";

     AppSystem geo = getAppSystemValue(Vars.gDB, "geo");
     if(geo != null)
      {
       rp0Text = DateTime.Compare(geo.dValue, rangeGeo) > 0 ? "<span style=\"font-weight: bold; color: rgb(0,0,0);\">Sie befinden sich aktuell in der Region</span>" :
                                                              "letzte bekannte Position in Sachsen von <span style=\"font-weight: bold; color: rgb(255,0,0);\">" + Func.getTimePassedText(now, geo.dValue) + "</span> (" + Func.date2String(1, geo.dValue) + ")";
       if(DateTime.Compare(geo.dValue, rangeGeo) > 0)
        {
         part2geoText0 = "";
        }
       // The geo text is lon_lat_radius_regionNumber_regionName_degrees, as written by
       // saveGeoAsync. Index 4 is therefore the region name, and index 3 below is the region
       // number used to pick Level rows.
       leveldetailText0 = geo.sValue.Split('_')[4];

       int region4level = Convert.ToInt32(geo.sValue.Split('_')[3]);
       List<Level> levelsfromDB = getDBLevels(Vars.gDB);
       if(levelsfromDB != null)
        {
         if(levelsfromDB.Count > 0)
          {
           // part2level stays -1 when the Level table is empty or cannot be read. It becomes 0
           // when rows exist but none matches this region and today. Otherwise it holds the
           // matching row's level.
           part2level = "0"; //0 bedeutet gar keine Daten
          }
         foreach(Level level in levelsfromDB)
          {
           // The day comparison uses calendar dates only. The break keeps the first match, and
           // getDBLevels returns rows ordered by region number and then day.
           if(level.region_detail == region4level && level.day.Date == now.Date)
            {
             part2level = level.level.ToString();
             break;
            }
          }
        }
      }

     AppSystem levelLastUpdt = getAppSystemValue(Vars.gDB, "levelLastUpdt");
     if(levelLastUpdt != null)
      {
       // With accountPeriod true, the last update counts as current in two cases: it falls after
       // the latest 05:30, or the streaming period after the last download has not yet run out.
       // Only then is the missing-levels note cleared.
       if(getKindOfAwaitingDate(0, true, levelLastUpdt.dValue) == true)
        {
         if(!part2level.Equals("-1"))
          {
           leveldetailText1 = "aktuelle Gefahrenstufe";
          }
         part2geoText1 = "";
        }
       else
        {
         if(!part2level.Equals("-1"))
          {
           leveldetailText1 = "letzte bekannte Gefahrenstufe";
          }
        }
      }

     // The top page is checked again because the awaited store above lets the method resume later,
     // possibly after another page was pushed.
     if(Func.getCurrentPageName().Equals("ActivityMain")) //Hauptseite muss gerade angezeigt werden
      {
       if(((ActivityMain)Func.getCurrentPage()).main == true || showNew == 2)
        {
         // do_fancy takes, in order: increase flag, region text, region name, level label, level
         // number, geo note, level note and reachability. part2level and isReachable go in
         // unquoted, as numbers.
         DependencyService.Get<I_func>().CallJS("do_fancy(" + increaseStatus + ", '" + rp0Text + "', '" + leveldetailText0 + "', '" + leveldetailText1 + "', " + part2level + ", '" + part2geoText0 + "', '" + part2geoText1 + "', " + isReachable + ");");
        }
      }
    }
   //---------------End of showMainFancyAsync

   //---------------Begin of showWorstCaseGeo
   public static void showWorstCaseGeo()
    {
     // Returns at once unless the worst-case page is on top, so nothing is sent while it is
     // hidden.
     if(!Func.getCurrentPageName().Equals("ActivityWorstcase")) //Worstcase-Seite muss gerade angezeigt werden
      {
       return;
      }

     DateTime rangeGeo = DateTime.Now.ToLocalTime().AddMilliseconds(-Vars.gIsGeoActual);
     String part2rp0Text = "noch kein Standort ermittelt";
     String part2utmsysText = "";
     String part2posactText = "";

     AppSystem geo = getAppSystemValue(Vars.gDB, "geo");
     if(geo != null)
      {
       part2rp0Text = DateTime.Compare(geo.dValue, rangeGeo) > 0 ? "<span style=\"font-weight: bold; color: rgb(0,0,0);\">Mein aktueller Standort</span>" :
                                                                   "Mein letzter bekannter Standort in Sachsen von <span style=\"font-weight: bold; color: rgb(255,0,0);\">" + Func.getTimePassedText(DateTime.Now.ToLocalTime(), geo.dValue) + "</span> (" + Func.date2String(1, geo.dValue) + ")";
       // Indexes 0 and 1 of the stored geo text are longitude and latitude. They are parsed with
       // the invariant culture because they are written with '.' as decimal separator.
       String ggl0_geo = geo.sValue.Split('_')[0];
       String ggb0_geo = geo.sValue.Split('_')[1];

       LongLatToUtm lluTo = new LongLatToUtm();
       Double northing, easting;
       Double longInDbl = Double.Parse(ggl0_geo, CultureInfo.InvariantCulture);
       Double latInDbl = Double.Parse(ggb0_geo, CultureInfo.InvariantCulture);
       Double zone; String letter;
       // ToUTM fills easting and northing from the parsed degrees. The label names zone 33U for
       // every position.
       lluTo.ToUTM(longInDbl, latInDbl, out easting, out northing, out zone, out letter);
       // Degrees are rounded to six places. Easting and northing are rounded to whole units and
       // shown with the current culture's group separator through the 0,0 format, so 412345.6
       // becomes 412,346 or 412.346 depending on culture.
       part2utmsysText = "<strong>Geografische Koordinaten</strong><br>" + Math.Round(longInDbl, 6).ToString() + "&deg; / " + Math.Round(latInDbl, 6).ToString() + "&deg;" +
                         "<br><strong>UTM-Zone 33U</strong><br>RW " + String.Format("{0:0,0}", Math.Round(easting, 0)) +
                         " / HW " + String.Format("{0:0,0}", Math.Round(northing, 0));
       // Index 2 is the accuracy field that saveGeoAsync stores.
       part2posactText = "Genauigkeit " + geo.sValue.Split('_')[2] + " Meter";
      }

     // With no stored position, the first text keeps its default and the other two are sent as
     // empty strings.
     DependencyService.Get<I_func>().CallJS("setWorstcaseGeo('" + part2rp0Text + "', '" + part2utmsysText + "', '" + part2posactText + "');");
    }
   //---------------End of showWorstCaseGeo

   //---------------Begin of showWorstCasePOI
   public static void showWorstCasePOI()
    {
     if(!Func.getCurrentPageName().Equals("ActivityWorstcase")) //Worstcase-Seite muss gerade angezeigt werden
      {
       return;
      }

     // Vars.gPOI is placed between single quotes as it is. ActivityMain replaces CR LF with the
     // escaped text form before storing it.
     DependencyService.Get<I_func>().CallJS("setWorstcasePOI('" + Vars.gPOI + "');");
    }
   //---------------End of showWorstCasePOI

   //---------------Begin of createLevelString
   public static String createLevelString(List<Level> levels)
    {
     // Returns null, not an empty string, when there are no levels. fillMainDetail and
     // getLevelAsync treat null as nothing to send.
     if(levels == null || levels.Count == 0)
      {
       return null;
      }
     // Starts as null. In C#, concatenating null with a string yields the string, so the first row
     // needs no special case.
     String resultString = null;

     for(int i = 0; i < levels.Count; i++)
      {
       // Each level becomes six fields, each followed by '|': region, region number, day as
       // dd.MM.yyyy, update time as dd.MM.yyyy HH:mm:ss, level and typ. A null region number,
       // level or typ prints as an empty field.
       resultString = resultString + levels[i].region + "|" + levels[i].region_detail.ToString() + "|" + levels[i].day.ToString("dd.MM.yyyy") + "|" +
                      levels[i].updt.ToString("dd.MM.yyyy HH:mm:ss") + "|" + levels[i].level.ToString() + "|" + levels[i].typ.ToString() + "|";
       if(i < levels.Count - 1)
        {
         // Rows are joined by the four characters backslash r backslash n, not by a real line
         // break. This lets the whole string sit inside the single-quoted literal of
         // fillLevel('...'), where JavaScript reads it as CR LF. No separator follows the last
         // row.
         resultString = resultString + "\\r\\n";
        }
      }
     return(resultString);
    }
   //---------------End of createLevelString

   //---------------Begin of fillMainDetail
   public static void fillMainDetail(DateTime date)
    {
     // Favourites are sent even when empty, but nothing at all is sent while Vars.gLevelString is
     // null.
     AppSystem favs = getAppSystemValue(Vars.gDB, "favorites");
     String XFavs = favs != null ? favs.sValue : "";
     if(Vars.gLevelString != null)
      {
       AppSystem calDays = getAppSystemValue(Vars.gDB, "calenderDays");
       // Uses the same rule as the options page: a missing entry or "7" gives 7, and any other
       // stored value gives 4.
       String XCalDays = calDays == null || calDays.sValue.Equals("7") == true ? "7" : "4";
       // A single script sets the calendar days, then loads the level rows, then initialises the
       // main view with the favourites and the date formatted by date2String code 0, which is the
       // date only.
       DependencyService.Get<I_func>().CallJSRenderer("ActivityMain", "setCalDays(" + XCalDays +"); fillLevel('" + Vars.gLevelString + "'); initMain(" + "'" + Func.date2String(0, date) + "'" + ", '" + XFavs + "');");
       // Clearing the string makes each built level string reach the web view only once. Later
       // calls send nothing until createLevelString runs again.
       Vars.gLevelString = null;
      }
    }
   //---------------End of fillMainDetail

   //---------------Begin of getGeo
   public static async System.Threading.Tasks.Task getGeo()
    {
     // Only GeolocationException is caught. Any other exception ends the returned task, which the
     // main page does not await.
     try
      {
       // When doFancyAgain is "yes", the immediate refresh is skipped and left to the redraw that
       // flag requests.
       AppSystem what = getAppSystemValue(Vars.gDB, "doFancyAgain");
       if(what == null || what.sValue.Equals("yes") == false)
        {
         Func.showMainFancyAsync(0); //und das vorhandene CSS ein wenig auffrischen
        }

       Func.showWorstCaseGeo(); //und die WorstCase-Geo-Positionen eventually auffrischen

       IGeolocator locator = CrossGeolocator.Current;
       // The Geolocator plugin takes DesiredAccuracy in meters.
       locator.DesiredAccuracy = 100;

       //--------------Status: treibe aktuellen GPS-Stand Information beim DOM zurück
       setOldGeo();

       //--------------Position besorgen
       Position position = await locator.GetPositionAsync(timeout: Vars.gTimerGeoProceed);

       //--------------Position in Ausgabe umsetzen        
       NumberFormatInfo provider = new NumberFormatInfo();
       // A '.' decimal separator and no grouping make the numbers valid JavaScript literals
       // whatever the device culture.
       provider.NumberDecimalSeparator = ".";
       provider.NumberGroupSeparator = "";
       String longitude, latitude, accuracy, heading;
       // A manual location from saveLocation takes priority over the fix, but only when both
       // strings are non-empty; delLocation empties them to switch back to GPS. The fix is awaited
       // before this check, so if it throws, neither branch runs.
       if(Vars.gLocLong.Equals("") == false && Vars.gLocLat.Equals("") == false)
        {
         latitude = Vars.gLocLat;
         longitude = Vars.gLocLong;
         // The manual branch sends 0 as the third setGeo argument, where the GPS branch sends the
         // accuracy in whole meters.
         heading = "0";
         DependencyService.Get<I_func>().CallJSRenderer("ActivityMain", "setDistancePOI(" + getPOIDistance() + "); setGeo(" + longitude + "," + latitude + "," + heading + ", true); ");
        }
       else
        {
         latitude = position.Latitude.ToString(provider);
         longitude = position.Longitude.ToString(provider);
         // The cast to Int32 drops the fraction, so an accuracy of 12.8 is sent as 12.
         accuracy = ((Int32)position.Accuracy).ToString(provider);
         // The last setGeo argument, true, marks a fresh position; setOldGeo sends false for the
         // stored one.
         DependencyService.Get<I_func>().CallJSRenderer("ActivityMain", "setDistancePOI(" + getPOIDistance() + "); setGeo(" + longitude + "," + latitude + "," + accuracy + ", true); ");
        }
      }
     catch(Plugin.Geolocator.Abstractions.GeolocationException)
      {
      }   
    }
   //---------------End of getGeo

   //---------------Begin of setOldGeo
   public static void setOldGeo()
    {
     // Sends the last stored position to the main page's web view so it shows before a new fix
     // arrives. Nothing is sent when no geo row is stored.
     AppSystem geo = getAppSystemValue(Vars.gDB, "geo");
     if(geo != null)
      {
       String[] bufStr = geo.sValue.Split('_');
       DependencyService.Get<I_func>().CallJSRenderer("ActivityMain", "setDistancePOI(" + getPOIDistance() + "); setGeo(" + bufStr[0] + "," + bufStr[1] + "," + bufStr[2] + ", false); ");
      }
    }
   //---------------End of setOldGeo

   //---------------Begin of setRpInfo
   public static void setRpInfo(params String[] rpinfo)
    {
     // Needs at least nine strings; each one is put in single quotes in the setRpInfo call on the
     // ActivityRpInfo web view.
     DependencyService.Get<I_func>().CallJSRenderer("ActivityRpInfo", "setRpInfo('" + rpinfo[0] + "','" + rpinfo[1] + "','" + rpinfo[2] + "','" + rpinfo[3] + "','" + rpinfo[4] + "','" + rpinfo[5] + "','" + rpinfo[6] + "','" + rpinfo[7] + "', '" + rpinfo[8] + "');");
    }
   //---------------End of setRpInfo

   //---------------Begin of setLocation
   public static void setLocation(params String[] loc)
    {
     // Needs two strings, which are sent quoted as the two arguments of setLocation on the
     // ActivityLocation web view.
     DependencyService.Get<I_func>().CallJSRenderer("ActivityLocation", "setLocation('" + loc[0] + "','" + loc[1] + "');");
    }
   //---------------End of setLocation

   //---------------Begin of setNotificationConfigRegions
   public static void setNotificationConfigRegions()
    {
     DependencyService.Get<I_func>().CallJSRenderer("ActivityNotConfig", "setNotificationConfigRegions();");
    }
   //---------------End of setNotificationConfigRegions

   //---------------Begin of setNotificationConfigValues
   public static void setNotificationConfigValues()
    {
     // Reads one Region row per region in region_detail order. The call below indexes values 0 to
     // 30, so it relies on the 31 rows that updateDB seeds.
     List<Region> notconfig = Func.getNotConfig(Vars.gDB);
     List<int> values = new List<int>();
     for(int i = 0; i < notconfig.Count; i++)
      {
       // Stored levels 0, 3, 4 and 5 map to 5, 35, 65 and 95, and any other value, such as 1 or 2,
       // maps to 0. For example, a row with level 4 adds 65.
       switch(notconfig[i].level_notification)
        {
         case 0:
          values.Add(5);
          break;
         case 3:
          values.Add(35);
          break;
         case 4:
          values.Add(65);
          break;
         case 5:
          values.Add(95);
          break;
         default:
          values.Add(0);
          break;
        }
      }
     DependencyService.Get<I_func>().CallJSRenderer("ActivityNotConfig", "setNotificationConfigValues(" + values[0].ToString() + ","+ values[1].ToString() + "," + values[2].ToString() + "," +
                                                   values[3].ToString() + "," + values[4].ToString() + "," + values[5].ToString() + "," + values[6].ToString() + "," + values[7].ToString() + "," +
                                                   values[8].ToString() + "," + values[9].ToString() + "," + values[10].ToString() + "," + values[11].ToString() + "," + values[12].ToString() + "," +
                                                   values[13].ToString() + "," + values[14].ToString() + "," + values[15].ToString() + "," + values[16].ToString() + "," + values[17].ToString() + "," +
                                                   values[18].ToString() + "," + values[19].ToString() + "," + values[20].ToString() + "," + values[21].ToString() + "," + values[22].ToString() + "," +
                                                   values[23].ToString() + "," + values[24].ToString() + "," + values[25].ToString() + "," + values[26].ToString() + "," + values[27].ToString() + "," +
                                                   values[28].ToString() + "," + values[29].ToString() + "," + values[30].ToString() + ");");
    }
   //---------------End of setNotificationConfigValues

   //---------------Begin of Subscribe
   public static void Subscribe(int region, int level) //Hilfsrufer; zu aller erst muss gespeichert sein
    {
     DependencyService.Get<I_func>().Subscribe(region, level);
    }
   //---------------End of Subscribe

   //---------------Begin of SubscribeStd
   public static void SubscribeStd() //Hilfsrufer; zu aller erst muss gespeichert sein; Standard am Ende der App-Funktionalität
    {
     DependencyService.Get<I_func>().SubscribeStd();
    }
   //---------------End of SubscribeStd

   //---------------Begin of Unsubscribe
   public static void Unsubscribe(int region, int level_old) //Hilfsrufer; zu aller erst muss gespeichert sein
    {
     DependencyService.Get<I_func>().Unsubscribe(region, level_old);
    }
   //---------------End of Unsubscribe

   //---------------Begin of LoadNotifications
   public static void LoadNotifications()
    {
     // getNotificationMaxId returns -1 only when its query fails. Ids are then walked from the
     // highest down to 1, so the newest notifications load first.
     int max = Func.getNotificationMaxId(Vars.gDB);
     if(max == -1)
      {
       return;
      }
     for(int i = max; i >= 1; i--)
      {
       // Ids that were deleted, or whose time is before the start of last year, come back null and
       // are skipped.
       Notif notification = Func.getNotification(Vars.gDB, i);
       if(notification != null)
        {
         // Every text field goes through jsString because it sits inside single quotes in the
         // script; the id is sent unquoted.
         DependencyService.Get<I_func>().CallJSRenderer("ActivityNotification", "loadNotification(" + notification.Id.ToString() + "," + "'" + jsString(notification.notification_topic) + "'" + "," + "'" + jsString(notification.notification_title) + "'" + "," +
                                                        "'" + jsString(notification.notification_message) + "'" + "," + "'" + jsString(notification.notification_DT.ToString()) + "'" + "," + "'" + jsString(notification.notification_DT_sent) + "'" + ");");
        }
      }
    }
   //---------------End of LoadNotifications

   //---------------Begin of jsString
   private static String jsString(String value)
    {
     // Null becomes an empty string so the quoted argument stays well formed.
     if(value == null)
      {
       return "";
      }
     // Each input character is handled once, so a backslash added by one case is never escaped a
     // second time.
     StringBuilder sb = new StringBuilder(value.Length);
     foreach(char c in value)
      {
       switch(c)
        {
         case '\\': sb.Append("\\\\"); break;
         case '\'': sb.Append("\\'"); break;
         case '"': sb.Append("\\\""); break;
         case '\r': sb.Append("\\r"); break;
         case '\n': sb.Append("\\n"); break;
         case '\t': sb.Append("\\t"); break;
         case '<': sb.Append("\\u003c"); break;
         case '>': sb.Append("\\u003e"); break;
         case '&': sb.Append("\\u0026"); break;
         // U+2028 and U+2029 end a line inside older JavaScript string literals, so they are
         // escaped as well.
         case '\u2028': sb.Append("\\u2028"); break;
         case '\u2029': sb.Append("\\u2029"); break;
         default:
          if(c < ' ')
           {
            sb.Append("\\u").Append(((int)c).ToString("x4"));
           }
          else
           {
            sb.Append(c);
           }
          break;
        }
      }
     return sb.ToString();
    }
   //---------------End of jsString

   //---------------Begin of getPOIDistance
   private static String getPOIDistance()
    {
     // The stored radius is a code: "0" to "3" map to 500, 1000, 5000 and 10000. A missing entry
     // falls back to Vars.gPOIRadiusStandard, and any value that matches no case gives the default
     // 5000.
     String outPr = "5000";
     AppSystem pr = getAppSystemValue(Vars.gDB, "POI_radius");
     String radius = pr == null ? Vars.gPOIRadiusStandard : pr.sValue;
     switch(radius)
      {
       case "0":
        outPr = "500";
        break;
       case "1":
        outPr = "1000";
        break;
       case "2":
        outPr = "5000";
        break;
       case "3":
        outPr = "10000";
        break;
      }
     return outPr;
    }
   //---------------End of getPOIDistance

   //---------------Begin of getKindOfAwaitingDate
   public static Boolean getKindOfAwaitingDate(int what, Boolean accountPeriod, DateTime date)
    {
     Boolean result = false;

     // Both reference times are built from today's calendar day at 05:30 and 13:00; the yesterday
     // values are one day earlier.
     DateTime now = DateTime.Now.ToLocalTime();
     DateTime yesterday0530 = new DateTime(now.Year, now.Month, now.Day, 5, 30, 0); //gestern 05:30 Uhr
     yesterday0530 = yesterday0530.AddDays(-1);
     DateTime today0530 = new DateTime(now.Year, now.Month, now.Day, 5, 30, 0); //heute 05:30 Uhr
     DateTime yesterday1300 = new DateTime(now.Year, now.Month, now.Day, 13, 0, 0); //gestern 13:00 Uhr
     yesterday1300 = yesterday1300.AddDays(-1);
     DateTime today1300 = new DateTime(now.Year, now.Month, now.Day, 13, 0, 0); //heute 13:00 Uhr

     // Base rule: before 05:30 today, the date must be at or after 05:30 yesterday; from 05:30
     // today on, it must be at or after 05:30 today. For example, at 04:00 a date of yesterday
     // 06:00 gives true, while at 07:00 the same date gives false. Codes 0 and 1 use only this
     // rule.
     if((DateTime.Compare(yesterday0530, now) <= 0 && DateTime.Compare(today0530, now) > 0 && DateTime.Compare(yesterday0530, date) <= 0) ||
        (DateTime.Compare(today0530, now) <= 0 && DateTime.Compare(today0530, date) <= 0))
      {
       result = true;
      }
     if(what == 999 && result == true)
      {
       // Code 999 can turn a true result false. Before 05:30, a date before 13:00 yesterday fails;
       // after 13:00 today, a date before 13:00 today fails. For example, a date of today 06:00
       // becomes false at 14:00 but stays true at 12:00.
       if((DateTime.Compare(yesterday0530, now) <= 0 && DateTime.Compare(today0530, date) > 0 && DateTime.Compare(yesterday1300, date) > 0) ||
          (DateTime.Compare(today0530, now) <= 0 && DateTime.Compare(today1300, now) <= 0 && DateTime.Compare(today1300, date) > 0))
        {
         result = false;
        }
      }

     if(accountPeriod == true && result == false)
      {
       // The last download time is copied without its fraction of a second, then
       // Vars.gLastStreamingLoadLevelPeriod milliseconds are added. Until that moment passes, a
       // false result is changed to true.
       DateTime lastLoadPeriodEnd = new DateTime(Vars.gLastStreamingLevelLoad.Year, Vars.gLastStreamingLevelLoad.Month, Vars.gLastStreamingLevelLoad.Day, Vars.gLastStreamingLevelLoad.Hour, Vars.gLastStreamingLevelLoad.Minute, Vars.gLastStreamingLevelLoad.Second);
       lastLoadPeriodEnd = lastLoadPeriodEnd.AddMilliseconds(Vars.gLastStreamingLoadLevelPeriod);
       if(DateTime.Compare(now, lastLoadPeriodEnd) <= 0)
        {
         result = true;
        }
      }

     return result;
    }
   //---------------End of getKindOfAwaitingDate

   //---------------Begin of saveGeoAsync
   public static async System.Threading.Tasks.Task saveGeoAsync(SQLiteConnection db, String lon, String lat, String radius, String region_ID, String region_name, String degrees)
    {
     // The previous position's region number is read before it is overwritten. -1 stands for no
     // earlier position, so the first save counts as a region change unless region_ID is "-1".
     int bufRegion_ID = -1;
     AppSystem bufGeo = getAppSystemValue(Vars.gDB, "geo");
     if(bufGeo != null)
      {
       bufRegion_ID = Convert.ToInt32(bufGeo.sValue.Split('_')[3]);
      }
     DateTime now = DateTime.Now.ToLocalTime();
     // Stored as one '_'-joined text, with the save time in dValue. showMainFancyAsync,
     // showWorstCaseGeo and setOldGeo read fields by position, so the field order here must stay
     // as it is.
     await updtAppSystemAsync(db, 2, new AppSystem { key = "geo", sValue = lon + "_" + lat + "_" + radius + "_" + region_ID + "_" + region_name + "_" + degrees, dValue = now });
     AppSystem doFancyAgain = getAppSystemValue(Vars.gDB, "doFancyAgain");
     // region_ID must be integer text, since Convert.ToInt32 parses it. A new region requests a
     // full redraw with 1. The same region only refreshes with 0, and not at all while
     // doFancyAgain is "yes".
     if(bufRegion_ID != Convert.ToInt32(region_ID))
      {
       Func.showMainFancyAsync(1);
      }
     else
      {
       if(doFancyAgain == null || doFancyAgain.sValue.Equals("yes") == false)
        {
         Func.showMainFancyAsync(0); //und das vorhandene CSS auch auffrischen
        }
      }
    }
   //---------------End of saveGeoAsync

   //---------------Begin of saveLocation
   public static void saveLocation(String lon, String lat)
    {
     // Commas become dots so the values can go unquoted into setGeo as JavaScript numbers; for
     // example, "13,73" becomes "13.73".
     Vars.gLocLong = lon.Replace(",",".");
     Vars.gLocLat = lat.Replace(",", ".");
    }
   //---------------End of saveLocation

   //---------------Begin of delLocation
   public static void delLocation()
    {
     // Empty strings make getGeo use the GPS fix again.
     Vars.gLocLong = "";
     Vars.gLocLat = "";
    }
   //---------------End of delLocation

   //---------------Begin of updNotificationConfigValue
   public static async System.Threading.Tasks.Task updNotificationConfigValue(int region_detail, int level_notification)
    {
     // The new level is stored first. Subscribe runs only for a non-zero level; level 0 is stored
     // without any Unsubscribe call here.
     await Func.updtNotConfig(Vars.gDB, region_detail, level_notification);
     if(level_notification != 0)
      {
       Func.Subscribe(region_detail, level_notification); //ebenfalls annoncieren
      }
    }
   //---------------End of updNotificationConfigValue

   //---------------Begin of delNotification
   public static async System.Threading.Tasks.Task delNotification(int id)
    {
     // Calls the two-parameter overload with the shared connection; the call resolves to that
     // overload by its parameter count.
     await Func.delNotification(Vars.gDB, id);
    }
   //---------------End of delNotification

   //---------------Begin of getTimePassedText
   public static String getTimePassedText(DateTime d1, DateTime d2)
    {
     // Computes d1 minus d2. Each unit is the floored total, and the largest unit above zero wins.
     // Months count as 30 days and years as 365. For example, 90 minutes gives hours 1 and the
     // text "vor &uuml;ber einer Stunde", and 40 days gives "vor &uuml;ber einem Monat".
     TimeSpan span = d1 - d2;
     double mSecsInBetween = span.TotalMilliseconds;
     double years = Math.Floor(mSecsInBetween / 1000 / 60 / 60 / 24 / 365);
     double months = Math.Floor(mSecsInBetween / 1000 / 60 / 60 / 24 / 30);
     double weeks = Math.Floor(mSecsInBetween / 1000 / 60 / 60 / 24 / 7);
     double days = Math.Floor(mSecsInBetween / 1000 / 60 / 60 / 24);
     double hours = Math.Floor(mSecsInBetween / 1000 / 60 / 60);
     double minutes = Math.Floor(mSecsInBetween / 1000 / 60);
     double seconds = Math.Floor(mSecsInBetween / 1000);
     String result = "vor &uuml;ber ";
     if(years > 0)
      {
       result = result + (years == 1 ? "einem Jahr" : years.ToString() + " Jahren");
      }
     else if(months > 0)
      {
       result = result + (months == 1 ? "einem Monat" : months.ToString() + " Monaten");
      }
     else if(weeks > 0)
      {
       result = result + (weeks == 1 ? "einer Woche" : weeks.ToString() + " Wochen");
      }
     else if(days > 0)
      {
       result = result + (days == 1 ? "einem Tag" : days.ToString() + " Tagen");
      }
     else if(hours > 0)
      {
       result = result + (hours == 1 ? "einer Stunde" : hours.ToString() + " Stunden");
      }
     else if(minutes > 0)
      {
       result = result + (minutes == 1 ? "einer Minute" : minutes.ToString() + " Minuten");
      }
     else if(seconds > 0)
      {
       // Below one minute the "über" wording is dropped, so 45 seconds gives "vor 45 Sekunden".
       // Under one second, or when d2 is later than d1, only "vor &uuml;ber " is returned.
       result = seconds == 1 ? "vor einer Sekunde" : "vor " + seconds.ToString() + " Sekunden";
      }
     return result;
    }
   //---------------End of getTimePassedText

   //---------------Begin of TableExists
   public static Boolean TableExists(SQLiteConnection db, String name)
    {
     // GetTableInfo lists the table's columns; an empty list means the table does not exist.
     return db.GetTableInfo(name).Any();
    }
   //---------------End of TableExists

   //---------------Begin of updateDB
   public static void updateDB(SQLiteConnection db)
    {
     // Creates each missing table and leaves existing tables and their rows alone, so it can run
     // on every start. Any exception ends the checks silently, and tables not yet checked are not
     // created.
     try
      {      
       if(!TableExists(db, "level"))
        {
         db.CreateTable<Level>();
        }
       if(!TableExists(db, "AppSystem"))
        {
         db.CreateTable<AppSystem>();
        }
       if(!TableExists(db, "Region"))
        {
         db.CreateTable<Region>();
         // A new Region table gets 31 rows, one per region number, each with notification level 0.
         // setNotificationConfigValues relies on that count.
         for(int i = 1; i <= 31; i++)
          {
          Region reg = new Region();
           reg.region_detail = i;
           reg.level_notification = 0;
           db.InsertOrReplace(reg);
          }
        }
       if(!TableExists(db, "Notif"))
        {
         db.CreateTable<Notif>();
         // When the notification table has to be created, all push subscriptions are dropped as
         // well.
         DependencyService.Get<I_func>().UnsubscribeAll();
        }   
      }
     catch(Exception)
      {
      }
    }
   //---------------End of updateDB

   //---------------Begin of getLevelAsync
   public static async System.Threading.Tasks.Task getLevelAsync(SQLiteConnection db)
    {
     // Vars.gIsBusyLoadLevels guards against re-entry: a call made while a load is running returns
     // at once.
     if(Vars.gIsBusyLoadLevels != 0) //es läuft bereits eine Prozedur
      {
       return;
      }
     try
      {
       Vars.gIsBusyLoadLevels = 1; //wir sind beschäftigt
       // Cleared so that no stale level string is sent while the table is being replaced.
       Vars.gLevelString = null;
       DateTime? bufMainDate = null;

       DateTime now; String content;
       // When Vars.gTestLevels is not 0, the download is skipped and a fixed text with a fixed
       // current time is used instead.
       if(Vars.gTestLevels == 0) //ok so
        {
         now = DateTime.Now.ToLocalTime();
         // Each row of the text reads region|regionNumber|day|updateTime|level|..., and is parsed
         // below.
         content = await DependencyService.Get<I_func>().GetLevelsAsync("WB_SN", now); //1. Durchlauf holt die jeweils aktuellen Level-Daten
        }
       else //ist immer für Testzwecke
        {
         now = new DateTime(2017, 01, 13, 13, 57, 11);
         content = "WB_SN|1|10.01.2017|10.01.2017 06:00:00|1|0|\n" +
                   "WB_SN|1|11.01.2017|11.01.2017 06:00:00|1|0|\n" +
                   "WB_SN|1|12.01.2017|12.01.2017 06:00:00|1|0|\n" +
                   "WB_SN|1|13.01.2017|13.01.2017 06:00:00|1|0|\n" +
                   "WB_SN|1|14.01.2017|13.01.2017 13:30:00|1|1|\n" +
                   "WB_SN|1|15.01.2017|13.01.2017 13:30:00|1|1|\n" +
                   "WB_SN|1|16.01.2017|13.01.2017 13:30:00|2|1|\n" +
                   "WB_SN|2|10.01.2017|10.01.2017 06:00:00|1|0|\n" +
                   "WB_SN|2|11.01.2017|11.01.2017 06:00:00|1|0|\n" +
                   "WB_SN|2|12.01.2017|12.01.2017 06:00:00|1|0|\n" +
                   "WB_SN|2|13.01.2017|13.01.2017 06:00:00|1|0|\n" +
                   "WB_SN|2|14.01.2017|13.01.2017 13:30:00|1|1|\n" +
                   "WB_SN|2|15.01.2017|13.01.2017 13:30:00|2|1|\n" +
                   "WB_SN|2|16.01.2017|13.01.2017 13:30:00|1|1|\n" +
                   "WB_SN|3|10.01.2017|10.01.2017 06:00:00|2|0|\n" +
                   "WB_SN|3|11.01.2017|11.01.2017 06:00:00|2|0|\n" +
                   "WB_SN|3|12.01.2017|12.01.2017 06:00:00|2|0|\n" +
                   "WB_SN|3|13.01.2017|13.01.2017 06:00:00|2|0|\n" +
                   "WB_SN|3|14.01.2017|13.01.2017 13:30:00|2|1|\n" +
                   "WB_SN|3|15.01.2017|13.01.2017 13:30:00|1|1|\n" +
                   "WB_SN|3|16.01.2017|13.01.2017 13:30:00|1|1|\n" +
                   "WB_SN|4|10.01.2017|10.01.2017 06:00:00|1|0|\n" +
                   "WB_SN|4|11.01.2017|11.01.2017 06:00:00|1|0|\n" +
                   "WB_SN|4|12.01.2017|12.01.2017 06:00:00|1|0|\n" +
                   "WB_SN|4|13.01.2017|13.01.2017 06:00:00|1|0|\n" +
                   "WB_SN|4|14.01.2017|13.01.2017 13:30:00|1|1|\n" +
                   "WB_SN|4|15.01.2017|13.01.2017 13:30:00|1|1|\n" +
                   "WB_SN|4|16.01.2017|13.01.2017 13:30:00|1|1|\n" +
                   "WB_SN|5|10.01.2017|10.01.2017 06:00:00|1|0|\n" +
                   "WB_SN|5|11.01.2017|11.01.2017 06:00:00|1|0|\n" +
                   "WB_SN|5|12.01.2017|12.01.2017 06:00:00|1|0|\n" +
                   "WB_SN|5|13.01.2017|13.01.2017 06:00:00|1|0|\n" +
                   "WB_SN|5|14.01.2017|13.01.2017 13:30:00|1|1|\n" +
                   "WB_SN|5|15.01.2017|13.01.2017 13:30:00|1|1|\n" +
                   "WB_SN|5|16.01.2017|13.01.2017 13:30:00|1|1|\n" +
                   "WB_SN|6|10.01.2017|10.01.2017 06:00:00|2|0|\n" +
                   "WB_SN|6|11.01.2017|11.01.2017 06:00:00|2|0|\n" +
                   "WB_SN|6|12.01.2017|12.01.2017 06:00:00|2|0|\n" +
                   "WB_SN|6|13.01.2017|13.01.2017 06:00:00|2|0|\n" +
                   "WB_SN|6|14.01.2017|13.01.2017 13:30:00|2|1|\n" +
                   "WB_SN|6|15.01.2017|13.01.2017 13:30:00|2|1|\n" +
                   "WB_SN|6|16.01.2017|13.01.2017 13:30:00|3|1|\n" +
                   "WB_SN|7|10.01.2017|10.01.2017 06:00:00|1|0|\n" +
                   "WB_SN|7|11.01.2017|11.01.2017 06:00:00|1|0|\n" +
                   "WB_SN|7|12.01.2017|12.01.2017 06:00:00|1|0|\n" +
                   "WB_SN|7|13.01.2017|13.01.2017 06:00:00|1|0|\n" +
                   "WB_SN|7|14.01.2017|13.01.2017 13:30:00|1|1|\n" +
                   "WB_SN|7|15.01.2017|13.01.2017 13:30:00|2|1|\n" +
                   "WB_SN|7|16.01.2017|13.01.2017 13:30:00|3|1|\n" +
                   "WB_SN|8|10.01.2017|10.01.2017 06:00:00|1|0|\n" +
                   "WB_SN|8|11.01.2017|11.01.2017 06:00:00|1|0|\n" +
                   "WB_SN|8|12.01.2017|12.01.2017 06:00:00|1|0|\n" +
                   "WB_SN|8|13.01.2017|13.01.2017 06:00:00|1|0|\n" +
                   "WB_SN|8|14.01.2017|13.01.2017 13:30:00|1|1|\n" +
                   "WB_SN|8|15.01.2017|13.01.2017 13:30:00|2|1|\n" +
                   "WB_SN|8|16.01.2017|13.01.2017 13:30:00|2|1|\n" +
                   "WB_SN|9|10.01.2017|10.01.2017 06:00:00|1|0|\n" +
                   "WB_SN|9|11.01.2017|11.01.2017 06:00:00|1|0|\n" +
                   "WB_SN|9|12.01.2017|12.01.2017 06:00:00|1|0|\n" +
                   "WB_SN|9|13.01.2017|13.01.2017 06:00:00|1|0|\n" +
                   "WB_SN|9|14.01.2017|13.01.2017 13:30:00|1|1|\n" +
                   "WB_SN|9|15.01.2017|13.01.2017 13:30:00|2|1|\n" +
                   "WB_SN|9|16.01.2017|13.01.2017 13:30:00|1|1|\n" +
                   "WB_SN|10|10.01.2017|10.01.2017 06:00:00|2|0|\n" +
                   "WB_SN|10|11.01.2017|11.01.2017 06:00:00|2|0|\n" +
                   "WB_SN|10|12.01.2017|12.01.2017 06:00:00|2|0|\n" +
                   "WB_SN|10|13.01.2017|13.01.2017 06:00:00|2|0|\n" +
                   "WB_SN|10|14.01.2017|13.01.2017 13:30:00|2|1|\n" +
                   "WB_SN|10|15.01.2017|13.01.2017 13:30:00|2|1|\n" +
                   "WB_SN|10|16.01.2017|13.01.2017 13:30:00|3|1|\n" +
                   "WB_SN|11|10.01.2017|10.01.2017 06:00:00|2|0|\n" +
                   "WB_SN|11|11.01.2017|11.01.2017 06:00:00|2|0|\n" +
                   "WB_SN|11|12.01.2017|12.01.2017 06:00:00|2|0|\n" +
                   "WB_SN|11|13.01.2017|13.01.2017 06:00:00|2|0|\n" +
                   "WB_SN|11|14.01.2017|13.01.2017 13:30:00|2|1|\n" +
                   "WB_SN|11|15.01.2017|13.01.2017 13:30:00|3|1|\n" +
                   "WB_SN|11|16.01.2017|13.01.2017 13:30:00|3|1|\n" +
                   "WB_SN|12|10.01.2017|10.01.2017 06:00:00|3|0|\n" +
                   "WB_SN|12|11.01.2017|11.01.2017 06:00:00|3|0|\n" +
                   "WB_SN|12|12.01.2017|12.01.2017 06:00:00|3|0|\n" +
                   "WB_SN|12|13.01.2017|13.01.2017 06:00:00|3|0|\n" +
                   "WB_SN|12|14.01.2017|13.01.2017 13:30:00|3|1|\n" +
                   "WB_SN|12|15.01.2017|13.01.2017 13:30:00|4|1|\n" +
                   "WB_SN|12|16.01.2017|13.01.2017 13:30:00|4|1|\n" +
                   "WB_SN|13|10.01.2017|10.01.2017 06:00:00|2|0|\n" +
                   "WB_SN|13|11.01.2017|11.01.2017 06:00:00|2|0|\n" +
                   "WB_SN|13|12.01.2017|12.01.2017 06:00:00|2|0|\n" +
                   "WB_SN|13|13.01.2017|13.01.2017 06:00:00|2|0|\n" +
                   "WB_SN|13|14.01.2017|13.01.2017 13:30:00|2|1|\n" +
                   "WB_SN|13|15.01.2017|13.01.2017 13:30:00|3|1|\n" +
                   "WB_SN|13|16.01.2017|13.01.2017 13:30:00|4|1|\n" +
                   "WB_SN|14|10.01.2017|10.01.2017 06:00:00|3|0|\n" +
                   "WB_SN|14|11.01.2017|11.01.2017 06:00:00|3|0|\n" +
                   "WB_SN|14|12.01.2017|12.01.2017 06:00:00|3|0|\n" +
                   "WB_SN|14|13.01.2017|13.01.2017 06:00:00|3|0|\n" +
                   "WB_SN|14|14.01.2017|13.01.2017 13:30:00|3|1|\n" +
                   "WB_SN|14|15.01.2017|13.01.2017 13:30:00|3|1|\n" +
                   "WB_SN|14|16.01.2017|13.01.2017 13:30:00|3|1|\n" +
                   "WB_SN|15|10.01.2017|10.01.2017 06:00:00|2|0|\n" +
                   "WB_SN|15|11.01.2017|11.01.2017 06:00:00|2|0|\n" +
                   "WB_SN|15|12.01.2017|12.01.2017 06:00:00|2|0|\n" +
                   "WB_SN|15|13.01.2017|13.01.2017 06:00:00|2|0|\n" +
                   "WB_SN|15|14.01.2017|13.01.2017 13:30:00|2|1|\n" +
                   "WB_SN|15|15.01.2017|13.01.2017 13:30:00|3|1|\n" +
                   "WB_SN|15|16.01.2017|13.01.2017 13:30:00|3|1|\n" +
                   "WB_SN|16|10.01.2017|10.01.2017 06:00:00|2|0|\n" +
                   "WB_SN|16|11.01.2017|11.01.2017 06:00:00|2|0|\n" +
                   "WB_SN|16|12.01.2017|12.01.2017 06:00:00|2|0|\n" +
                   "WB_SN|16|13.01.2017|13.01.2017 06:00:00|2|0|\n" +
                   "WB_SN|16|14.01.2017|13.01.2017 13:30:00|2|1|\n" +
                   "WB_SN|16|15.01.2017|13.01.2017 13:30:00|2|1|\n" +
                   "WB_SN|16|16.01.2017|13.01.2017 13:30:00|3|1|\n" +
                   "WB_SN|17|10.01.2017|10.01.2017 06:00:00|1|0|\n" +
                   "WB_SN|17|11.01.2017|11.01.2017 06:00:00|1|0|\n" +
                   "WB_SN|17|12.01.2017|12.01.2017 06:00:00|1|0|\n" +
                   "WB_SN|17|13.01.2017|13.01.2017 06:00:00|1|0|\n" +
                   "WB_SN|17|14.01.2017|13.01.2017 13:30:00|1|1|\n" +
                   "WB_SN|17|15.01.2017|13.01.2017 13:30:00|2|1|\n" +
                   "WB_SN|17|16.01.2017|13.01.2017 13:30:00|3|1|\n" +
                   "WB_SN|18|10.01.2017|10.01.2017 06:00:00|2|0|\n" +
                   "WB_SN|18|11.01.2017|11.01.2017 06:00:00|2|0|\n" +
                   "WB_SN|18|12.01.2017|12.01.2017 06:00:00|2|0|\n" +
                   "WB_SN|18|13.01.2017|13.01.2017 06:00:00|2|0|\n" +
                   "WB_SN|18|14.01.2017|13.01.2017 13:30:00|2|1|\n" +
                   "WB_SN|18|15.01.2017|13.01.2017 13:30:00|3|1|\n" +
                   "WB_SN|18|16.01.2017|13.01.2017 13:30:00|4|1|\n" +
                   "WB_SN|19|10.01.2017|10.01.2017 06:00:00|2|0|\n" +
                   "WB_SN|19|11.01.2017|11.01.2017 06:00:00|2|0|\n" +
                   "WB_SN|19|12.01.2017|12.01.2017 06:00:00|2|0|\n" +
                   "WB_SN|19|13.01.2017|13.01.2017 06:00:00|2|0|\n" +
                   "WB_SN|19|14.01.2017|13.01.2017 13:30:00|2|1|\n" +
                   "WB_SN|19|15.01.2017|13.01.2017 13:30:00|3|1|\n" +
                   "WB_SN|19|16.01.2017|13.01.2017 13:30:00|4|1|\n" +
                   "WB_SN|20|10.01.2017|10.01.2017 06:00:00|2|0|\n" +
                   "WB_SN|20|11.01.2017|11.01.2017 06:00:00|2|0|\n" +
                   "WB_SN|20|12.01.2017|12.01.2017 06:00:00|2|0|\n" +
                   "WB_SN|20|13.01.2017|13.01.2017 06:00:00|2|0|\n" +
                   "WB_SN|20|14.01.2017|13.01.2017 13:30:00|2|1|\n" +
                   "WB_SN|20|15.01.2017|13.01.2017 13:30:00|2|1|\n" +
                   "WB_SN|20|16.01.2017|13.01.2017 13:30:00|3|1|\n" +
                   "WB_SN|21|10.01.2017|10.01.2017 06:00:00|2|0|\n" +
                   "WB_SN|21|11.01.2017|11.01.2017 06:00:00|2|0|\n" +
                   "WB_SN|21|12.01.2017|12.01.2017 06:00:00|2|0|\n" +
                   "WB_SN|21|13.01.2017|13.01.2017 06:00:00|2|0|\n" +
                   "WB_SN|21|14.01.2017|13.01.2017 13:30:00|2|1|\n" +
                   "WB_SN|21|15.01.2017|13.01.2017 13:30:00|2|1|\n" +
                   "WB_SN|21|16.01.2017|13.01.2017 13:30:00|2|1|\n" +
                   "WB_SN|22|10.01.2017|10.01.2017 06:00:00|2|0|\n" +
                   "WB_SN|22|11.01.2017|11.01.2017 06:00:00|2|0|\n" +
                   "WB_SN|22|12.01.2017|12.01.2017 06:00:00|2|0|\n" +
                   "WB_SN|22|13.01.2017|13.01.2017 06:00:00|2|0|\n" +
                   "WB_SN|22|14.01.2017|13.01.2017 13:30:00|2|1|\n" +
                   "WB_SN|22|15.01.2017|13.01.2017 13:30:00|2|1|\n" +
                   "WB_SN|22|16.01.2017|13.01.2017 13:30:00|3|1|\n" +
                   "WB_SN|23|10.01.2017|10.01.2017 06:00:00|1|0|\n" +
                   "WB_SN|23|11.01.2017|11.01.2017 06:00:00|1|0|\n" +
                   "WB_SN|23|12.01.2017|12.01.2017 06:00:00|1|0|\n" +
                   "WB_SN|23|13.01.2017|13.01.2017 06:00:00|1|0|\n" +
                   "WB_SN|23|14.01.2017|13.01.2017 13:30:00|1|1|\n" +
                   "WB_SN|23|15.01.2017|13.01.2017 13:30:00|2|1|\n" +
                   "WB_SN|23|16.01.2017|13.01.2017 13:30:00|2|1|\n" +
                   "WB_SN|24|10.01.2017|10.01.2017 06:00:00|1|0|\n" +
                   "WB_SN|24|11.01.2017|11.01.2017 06:00:00|1|0|\n" +
                   "WB_SN|24|12.01.2017|12.01.2017 06:00:00|1|0|\n" +
                   "WB_SN|24|13.01.2017|13.01.2017 06:00:00|1|0|\n" +
                   "WB_SN|24|14.01.2017|13.01.2017 13:30:00|1|1|\n" +
                   "WB_SN|24|15.01.2017|13.01.2017 13:30:00|2|1|\n" +
                   "WB_SN|24|16.01.2017|13.01.2017 13:30:00|2|1|\n" +
                   "WB_SN|25|10.01.2017|10.01.2017 06:00:00|2|0|\n" +
                   "WB_SN|25|11.01.2017|11.01.2017 06:00:00|2|0|\n" +
                   "WB_SN|25|12.01.2017|12.01.2017 06:00:00|2|0|\n" +
                   "WB_SN|25|13.01.2017|13.01.2017 06:00:00|2|0|\n" +
                   "WB_SN|25|14.01.2017|13.01.2017 13:30:00|2|1|\n" +
                   "WB_SN|25|15.01.2017|13.01.2017 13:30:00|2|1|\n" +
                   "WB_SN|25|16.01.2017|13.01.2017 13:30:00|3|1|\n" +
                   "WB_SN|26|10.01.2017|10.01.2017 06:00:00|2|0|\n" +
                   "WB_SN|26|11.01.2017|11.01.2017 06:00:00|2|0|\n" +
                   "WB_SN|26|12.01.2017|12.01.2017 06:00:00|2|0|\n" +
                   "WB_SN|26|13.01.2017|13.01.2017 06:00:00|2|0|\n" +
                   "WB_SN|26|14.01.2017|13.01.2017 13:30:00|2|1|\n" +
                   "WB_SN|26|15.01.2017|13.01.2017 13:30:00|2|1|\n" +
                   "WB_SN|26|16.01.2017|13.01.2017 13:30:00|2|1|\n" +
                   "WB_SN|27|10.01.2017|10.01.2017 06:00:00|2|0|\n" +
                   "WB_SN|27|11.01.2017|11.01.2017 06:00:00|2|0|\n" +
                   "WB_SN|27|12.01.2017|12.01.2017 06:00:00|2|0|\n" +
                   "WB_SN|27|13.01.2017|13.01.2017 06:00:00|2|0|\n" +
                   "WB_SN|27|14.01.2017|13.01.2017 13:30:00|2|1|\n" +
                   "WB_SN|27|15.01.2017|13.01.2017 13:30:00|1|1|\n" +
                   "WB_SN|27|16.01.2017|13.01.2017 13:30:00|1|1|\n" +
                   "WB_SN|28|10.01.2017|10.01.2017 06:00:00|2|0|\n" +
                   "WB_SN|28|11.01.2017|11.01.2017 06:00:00|2|0|\n" +
                   "WB_SN|28|12.01.2017|12.01.2017 06:00:00|2|0|\n" +
                   "WB_SN|28|13.01.2017|13.01.2017 06:00:00|2|0|\n" +
                   "WB_SN|28|14.01.2017|13.01.2017 13:30:00|2|1|\n" +
                   "WB_SN|28|15.01.2017|13.01.2017 13:30:00|1|1|\n" +
                   "WB_SN|28|16.01.2017|13.01.2017 13:30:00|1|1|\n" +
                   "WB_SN|29|10.01.2017|10.01.2017 06:00:00|1|0|\n" +
                   "WB_SN|29|11.01.2017|11.01.2017 06:00:00|1|0|\n" +
                   "WB_SN|29|12.01.2017|12.01.2017 06:00:00|1|0|\n" +
                   "WB_SN|29|13.01.2017|13.01.2017 06:00:00|1|0|\n" +
                   "WB_SN|29|14.01.2017|13.01.2017 13:30:00|1|1|\n" +
                   "WB_SN|29|15.01.2017|13.01.2017 13:30:00|1|1|\n" +
                   "WB_SN|29|16.01.2017|13.01.2017 13:30:00|1|1|\n" +
                   "WB_SN|30|10.01.2017|10.01.2017 06:00:00|2|0|\n" +
                   "WB_SN|30|11.01.2017|11.01.2017 06:00:00|2|0|\n" +
                   "WB_SN|30|12.01.2017|12.01.2017 06:00:00|2|0|\n" +
                   "WB_SN|30|13.01.2017|13.01.2017 06:00:00|2|0|\n" +
                   "WB_SN|30|14.01.2017|13.01.2017 13:30:00|2|1|\n" +
                   "WB_SN|30|15.01.2017|13.01.2017 13:30:00|2|1|\\r\\n" +
                   "WB_SN|30|16.01.2017|13.01.2017 13:30:00|1|1|\\r\\n" +
                   "WB_SN|31|10.01.2017|10.01.2017 06:00:00|2|0|\\r\\n" +
                   "WB_SN|31|11.01.2017|11.01.2017 06:00:00|2|0|\\r\\n" +
                   "WB_SN|31|12.01.2017|12.01.2017 06:00:00|2|0|\\r\\n" +
                   "WB_SN|31|13.01.2017|13.01.2017 06:00:00|2|0|\\r\\n" +
                   "WB_SN|31|14.01.2017|13.01.2017 13:30:00|2|1|\\r\\n" +
                   "WB_SN|31|15.01.2017|13.01.2017 13:30:00|1|1|\\r\\n" +
                   "WB_SN|31|16.01.2017|13.01.2017 13:30:00|1|1|";
        }
       String[] rows = new string[0];
       Boolean firstLoop = true;
       Boolean goOn = false;
       // 1 asks showMainFancyAsync for a full redraw; 0 asks only for a refresh.
       int mustShowFancy = 1; //default ermöglicht die Darstellung immer
       AppSystem cLevelLastUpdt = getAppSystemValue(Vars.gDB, "levelLastUpdt");
       // Switches to refresh-only when the stored last update is judged current by code 0 and not
       // by code 1, both checked without the streaming period.
       if(cLevelLastUpdt != null && getKindOfAwaitingDate(0, false, cLevelLastUpdt.dValue) == true && getKindOfAwaitingDate(1, false, cLevelLastUpdt.dValue) == false)
        {
         mustShowFancy = 0; //das vorhandene CSS nur ein wenig auffrischen
        }
       if(content != null)
        {
         // Rows are split on Environment.NewLine, the platform's line break. A row with fewer than
         // five '|' fields is skipped.
         rows = content.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
        }
       foreach (string row in rows)
        {
         var aCol = row.Split('|');
         if(aCol.Length >= 5)
          {
           try
            {
             if(firstLoop)
              {
               // All stored levels are deleted once, just before the first row with five or more
               // fields, so a response with no such row keeps the old table. The deletion happens
               // even if that first row then fails to parse.
               await delOldLevelsAsync(db, 0, now); //vorhandene Levels vor dem ersten neuen Eintrag löschen
               firstLoop = false;
              }
             // Day and update time are parsed with fixed formats and the invariant culture. A row
             // that fails to parse is skipped by the catch below.
             DateTime day = DateTime.ParseExact(aCol[2].Trim(), "dd.MM.yyyy", CultureInfo.InvariantCulture);
             DateTime updt = DateTime.ParseExact(aCol[3].Trim(), "dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture);
             // ID gets a new Guid text of 36 characters, which fits MaxLength(36). typ is 1 when
             // the day's date is after the update's date and 0 otherwise; a row for day 16 updated
             // on day 13 gets 1, and a row for day 13 updated on day 13 gets 0.
             Level level = new Level { ID = Guid.NewGuid().ToString(),
                                       region = aCol[0].Trim(),
                                       region_detail = Int32.Parse(aCol[1].Trim()),
                                       day = day,
                                       updt = updt,
                                       level = Int32.Parse(aCol[4].Trim()),
                                       typ = day.Date > updt.Date ? 1 : 0
                                     };
             await updtLevelAsync(db, 2, level);
             // bufMainDate ends up holding the latest update time among the stored rows.
             if(bufMainDate == null || DateTime.Compare(level.updt, (DateTime)bufMainDate) > 0)
              {
               bufMainDate = level.updt;
              }
             // goOn records that at least one row was stored, which also guarantees bufMainDate is
             // set before the cast below.
             goOn = true;
            }
           catch(Exception)
            {
            }
          }
        }
       if(content != null)
        {
         // Set whenever a text arrived, even if no row parsed; the accountPeriod check in
         // getKindOfAwaitingDate counts from this time.
         Vars.gLastStreamingLevelLoad = now;
        }

       // Built from the table, not from the download, so it holds whatever rows are stored now.
       Vars.gLevelString = Func.createLevelString(Func.getDBLevels(db));
       if(goOn && Vars.gLevelString != null)
        {
         Func.fillMainDetail(now);
         // If the newest update time equals the stored levelLastUpdt, nothing new arrived and the
         // display is only refreshed.
         if(cLevelLastUpdt != null && DateTime.Compare(cLevelLastUpdt.dValue, (DateTime)bufMainDate) == 0)
          {
           mustShowFancy = 0; //das vorhandene CSS nur ein wenig auffrischen
          }
         // mainDate keeps the time of this load for the fallback branch below. levelLastUpdt keeps
         // the newest update time for the next comparison and for the map_actualize check.
         await updtAppSystemAsync(db, 2, new AppSystem { key = "mainDate", sValue = "", dValue = now });
         if(bufMainDate != null)
          {
           await updtAppSystemAsync(db, 2, new AppSystem { key = "levelLastUpdt", sValue = "", dValue = (DateTime)bufMainDate });
          }
         Func.showMainFancyAsync(mustShowFancy);
        }
       else
        {
         // When nothing new was stored, any rows still in the table are sent with the last stored
         // mainDate. fillMainDetail sends nothing if the table is empty.
         AppSystem mainDate = getAppSystemValue(Vars.gDB, "mainDate");
         if(mainDate != null)
          {
           Func.fillMainDetail(mainDate.dValue);
          }
        }
      }
     catch(Exception)
      {
      }
     // Runs after the try/catch, so the guard is cleared after success and after any caught error.
     Vars.gIsBusyLoadLevels = 0; //wir sind wieder frei
    }
   //---------------End of getLevelAsync

   //---------------Begin of updtLevelAsync
   public static async System.Threading.Tasks.Task updtLevelAsync(SQLiteConnection db, int what, Level level)
    {
     // The blocking SQLite call runs on a thread-pool thread through Task.Run. InsertOrReplace
     // matches on ID, and each row carries a new Guid, so every call adds a row.
     await System.Threading.Tasks.Task.Run(() =>
      {
         db.InsertOrReplace(level);
      });
    }
   //---------------End of updtLevelAsync

   //---------------Begin of delOldLevelsAsync
   public static async System.Threading.Tasks.Task delOldLevelsAsync(SQLiteConnection db, int what, DateTime date)
    {
     await System.Threading.Tasks.Task.Run(() =>
      {
       //Comment:
       //Es sollten hier eigentlich nur veraltete Informationen gelöscht werden...
       db.DeleteAll<Level>();  //...was hier nicht erfolgt, da die restlichen Einträge in NOCH nicht wieder zur Darstellung kommen
      });                      //und somit die AOD (alte Orginal-Daten) verlieren!
    }
   //---------------End of delOldLevelsAsync

   //---------------Begin of getDBLevels
   public static List<Level> getDBLevels(SQLiteConnection db)
    {
     List<Level> AR;
     try
      {
       // Orders rows by region number and then day; createLevelString keeps this order in the text
       // it builds.
       AR = db.Query<Level>("select * from level order by region_detail, day");
      }
     catch(Exception)
      {
       return null;
      }
     // An empty table returns null, the same as a failed query, so callers only need to test for
     // null.
     if(AR.Count != 0)
      {
       return AR;
      }
     return null;
    }
   //---------------End of getDBLevels

   //-------------------------------------------------AppSystem----------------------------------------
   //---------------Begin of updtAppSystemAsync
   public static async System.Threading.Tasks.Task updtAppSystemAsync(SQLiteConnection db, int what, AppSystem pair)
    {
     await System.Threading.Tasks.Task.Run(() =>
      {
       // Codes 1 and 2 both insert or replace by key, so each key has at most one row. Code 3
       // deletes by key, and any other code does nothing.
       switch(what)
        {
         case 1: //insert
          db.InsertOrReplace(pair);
          break;
         case 2: //replace
          db.InsertOrReplace(pair);
          break;
         case 3: //delete
          db.Delete(pair);
          break;
         default:
          break;
        }
      });
    }
   //---------------End of updtAppSystemAsync

   //---------------Begin of getAppSystemValue
   public static AppSystem getAppSystemValue(SQLiteConnection db, String key) //NOT Async!
    {
     List<AppSystem> Pairs;
     try
      {
       // Runs synchronously on the calling thread, unlike the writes, with the key passed as a
       // parameter. Returns null both when the key is absent and when the query fails.
       Pairs = db.Query<AppSystem>("select * from AppSystem where key = ? ", key);
      }
     catch(Exception)
      {
       return null;
      }
     if(Pairs.Count == 0)
      {
       return null;
      }
     // key is the primary key, so at most one row can match.
     return Pairs[0];
    }
   //---------------End of getAppSystemValue

   //---------------Begin of browseAppSystem
   public static void browseAppSystem(SQLiteConnection db)
    {
     // Writes every key with both its values to the console through WriteCons; an empty table
     // writes nothing.
     List<AppSystem> Pairs = db.Query<AppSystem>("select * from AppSystem order by key");
     if(Pairs.Count != 0)
      {
       DependencyService.Get<I_func>().WriteCons("Table AppSystem Begin********************************************************");
       for(int i = 0; i < Pairs.Count; i++)
        {
         DependencyService.Get<I_func>().WriteCons("-----------------");
         DependencyService.Get<I_func>().WriteCons("key | " + Pairs[i].key);
         DependencyService.Get<I_func>().WriteCons("sValue | " + Pairs[i].sValue);
         DependencyService.Get<I_func>().WriteCons("dValue | " + Pairs[i].dValue.ToString());
        }
       DependencyService.Get<I_func>().WriteCons("Table AppSystem End**********************************************************");
      }
    }
  //---------------End of browseAppSystem
  //-------------------------------------------------AppSystem----------------------------------------

  //-------------------------------------------------Region------------------------------------------
  //---------------Begin of getNotConfig
  public static List<Region> getNotConfig(SQLiteConnection db)
   {
    List<Region> AR;
    try
     {
      // Reads only region_detail and level_notification. Returns null on error or when the table
      // is empty.
      AR = db.Query<Region>("select region_detail, level_notification from region order by region_detail");
     }
    catch(Exception)
     {
      return null;
     }
    if(AR.Count != 0)
     {
      return AR;
     }
    return null;
   }
  //---------------End of getNotConfig
  //-------------------------------------------------Region------------------------------------------

  //-------------------------------------------------Notif-------------------------------------------
  //---------------Begin of getNotification
  public static Notif getNotification(SQLiteConnection db, int id)
   {
    // Only notifications dated from 1 January of last year onward are returned; older ones count
    // as absent.
    DateTime yearMin1 = new DateTime(DateTime.Now.Year - 1, 1, 1);
    List<Notif> AR;
    try
     {
      AR = db.Query<Notif>("select id, notification_topic, notification_title, notification_message, notification_DT, notification_DT_sent from notif where notification_DT >= ? and rowid = ?", yearMin1, id);
     }
    catch(Exception)
     {
      return null;
     }
    if(AR.Count != 0)
     {
      return AR[0];
     }
    return null;
   }
  //---------------End of getNotification

  //---------------Begin of getNotificationMaxId
  public static int getNotificationMaxId(SQLiteConnection db)
   {
    DateTime yearMin1 = new DateTime(DateTime.Now.Year - 1, 1, 1);
    int AR;
    try
     {
      // Finds the highest rowid among those notifications; LoadNotifications counts down from it.
      AR = db.ExecuteScalar<Int32>("select max(rowid) from notif where notification_DT >= ?", yearMin1);
     }
    catch(Exception)
     {
      return -1;
     }
    return AR;
  }
  //---------------End of getNotificationMaxId

  //---------------Begin of updtNotConfig
  public static async System.Threading.Tasks.Task updtNotConfig(SQLiteConnection db, int region_detail, int level_notification)
   {
    // Writes the row by its region_detail key, replacing the seeded row for that region.
    await System.Threading.Tasks.Task.Run(() =>
     {
      Region reg = new Region();
      reg.region_detail = region_detail;
      reg.level_notification = level_notification;
      db.InsertOrReplace(reg);
     });
    }
  //---------------End of updtNotConfig

  //---------------Begin of insNotification
  public static async System.Threading.Tasks.Task insNotification(SQLiteConnection db, String topic, String title, String message, DateTime dt, String dt_sent)
   {
    await System.Threading.Tasks.Task.Run(() =>
     {
      Notif notif = new Notif();
      notif.notification_topic = topic;
      notif.notification_title = title;
      notif.notification_message = message;
      notif.notification_DT = dt;
      notif.notification_DT_sent = dt_sent;
      db.Insert(notif);
     });
   }
  //---------------End of insNotification
 
  //---------------Begin of delNotification
  public static async System.Threading.Tasks.Task delNotification(SQLiteConnection db, int id)
   {
    await System.Threading.Tasks.Task.Run(() =>
     {
      // Delete uses only the primary key, so a Notif with just Id set is enough to remove the row.
      Notif notif = new Notif();
      notif.Id = id;
      db.Delete(notif);
     });
   }
  //---------------End of delNotification
  //-------------------------------------------------Notif-------------------------------------------


  //---------------Begin of TableExistsDb
  public static Boolean TableExistsDb(SQLiteConnection db, String name)
   {
    int result;
    try
     {
      // Queries sqlite_master directly. Returns false both when the table is missing and when the
      // query fails.
      result = db.ExecuteScalar<Int32>("select count(*) from sqlite_master where type = 'table' and name = ?", name);
     }
    catch(Exception)
     {
      return false;
     }
    return result > 0;
   }
  //---------------End of TableExistsDb

  //---------------Type Level/table
  public class Level
   {
    /// <summary>
    /// 36 characters fits the Guid text that getLevelAsync stores.
    /// </summary>
    [PrimaryKey, Column("ID"), MaxLength(36)]
    public String ID { get; set; }
    public String region { get; set; }
    public int? region_detail { get; set; }
    public DateTime day { get; set; }
    public DateTime updt { get; set; }
    public int? level { get; set; }
    public int? typ { get; set; }
    public DateTime FirstUpdtAt { get; set; }
    public DateTime LastUpdtAt { get; set; }
   }
  //---------------End of Type Level/table

  //---------------Type AppSystem/table
  public class AppSystem
   {
    /// <summary>
    /// key is the primary key, giving one row per setting, such as geo, doFancyAgain,
    /// levelLastUpdt, mainDate, favorites, calenderDays and POI_radius. sValue holds text and
    /// dValue holds a time.
    /// </summary>
    [PrimaryKey, Column("key")]
    public String key { get; set; }
    public String sValue { get; set; }
    public DateTime dValue { get; set; }
   }
  //---------------End of Type AppSystem/table

  //---------------Type Region/table
  public class Region
   {
    /// <summary>
    /// One row per region number, 1 to 31 as seeded by updateDB.
    /// </summary>
    [PrimaryKey, Column("region_detail")]
    public int region_detail { get; set; }
    public int level_notification { get; set; }
   }
  //---------------End of Type Region/table

  //---------------Type Notif/table
  public class Notif
   {
    /// <summary>
    /// The primary key that delNotification deletes by and that LoadNotifications passes to
    /// loadNotification.
    /// </summary>
    [PrimaryKey, Column("Id")]
    public int? Id { get; set; }
    public String notification_topic { get; set; }
    public String notification_title { get; set; }
    public String notification_message { get; set; }
    public DateTime notification_DT { get; set; }
    public String notification_DT_sent { get; set; }
   }
  //---------------End of Type Notif/table
 }
 //---------------End of all functions
}
