/*
 * Process-wide settings and state held as mutable static fields. They include the database
 * connection, timer periods in milliseconds, version text, the addresses and bookkeeping for level
 * downloads, and the last known location as strings. Every page and service reads and writes the
 * same values.
 */
using System;

namespace Waldbrand
{
    public static class Vars
    {
        public static SQLite.SQLiteConnection gDB;
        public static int gLastStreamingLoadLevelPeriod = 15 * 60000;     //alle 15 Minuten
        public static int gTestLevels = 0;
        public static int gTimerGeoPeriod = 30000;             //30 Sekunden
        public static int gTimerGeoProceed = 10000;
        public static int gTimerGeoStart = 10000;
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
        public static DateTime gLastStreamingLevelLoad = new DateTime(2000,1,1);
        public static Boolean gIsSleeping = false;
        public static string gPOI = "";
        /// <summary>
        /// Holds the placeholders {0} to {2}, which must be filled in before the address is
        /// requested.
        /// </summary>
        public static string gUrlLevel = "https://www.level-service.example/scripts/WBAPP.EXE?WBLEV?V={0}?R={1}?D={2}";
        /// <summary>
        /// The second server that GetLevelsAsync switches gUrlLevel to after the first download.
        /// </summary>
        public static string gUrlLevel2 = "https://www.forecast-provider.example/scripts/WBAPP.EXE?WBLEV?V={0}?R={1}?D={2}?G=A" + gCompile;
        
        /// <summary>
        /// Captured once, when Vars is first used, and not refreshed afterwards.
        /// </summary>
        public static DateTime gMainDate = DateTime.Now.ToLocalTime();
        public static string gPOIRadiusStandard = "2";
        public static string gLocLong = "";
        public static string gLocLat = "";
    }
}
