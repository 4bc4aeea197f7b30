/*
 * Android side of the app's I_func interface, registered with the Xamarin.Forms DependencyService
 * so shared code can reach platform features. It downloads danger-level data over the network and
 * opens sqlite-net connections to the local waldbrand.db3 file. It runs two thread-pool timers
 * that poll location and reload levels. It forwards JavaScript to whichever HybridWebView page is
 * current; the static renderer fields it reads are filled by HybridWebViewRenderer when each
 * page's WebView is created. It also wraps phone calls, toasts, connectivity checks and Firebase
 * topic subscriptions whose names start with WB_SN.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Net;

using Android.Content;
using Android.Net;
using Android.Telephony;
using Android.Widget;

using Firebase.Messaging;          

using Plugin.CurrentActivity;
using Plugin.Permissions;

using SQLite;
using Android.OS;
using Xamarin.Forms;
using App = Xamarin.Forms.Application;

using System.Linq;
using System.Text;

using static Waldbrand.Func;

[assembly: Dependency(typeof(Waldbrand.Droid.Func_Droid))]

namespace Waldbrand.Droid
{
    class Func_Droid: I_func
    {
        /// <summary>
        /// Set by startTimerGeo, and each call replaces both; nothing in this class stops or
        /// disposes the timer.
        /// </summary>
        public static TimerCallback geoTimerDelegate;
        public Timer geoTimer;

        /// <summary>
        /// Set by startTimerLevelLoad, and each call replaces both; nothing in this class stops or
        /// disposes the timer.
        /// </summary>
        public static TimerCallback levelTimerDelegate;
        public Timer levelTimer;

        /// <summary>
        /// One renderer per page, assigned in HybridWebViewRenderer.OnElementChanged from the page
        /// current when that page's native WebView is created. A later renderer for the same page
        /// overwrites the field, and each field stays null until its page has been created once.
        /// </summary>
        public static HybridWebViewRenderer agbRenderer;
        public static HybridWebViewRenderer behaviourRenderer;
        public static HybridWebViewRenderer impressumRenderer;
        public static HybridWebViewRenderer linkRenderer;
        public static HybridWebViewRenderer mainRenderer;
        public static HybridWebViewRenderer optionsRenderer;
        public static HybridWebViewRenderer worstcaseRenderer;
        public static HybridWebViewRenderer legendeRenderer;
        public static HybridWebViewRenderer licenseRenderer;
        public static HybridWebViewRenderer rpinfoRenderer;
        public static HybridWebViewRenderer locationRenderer;
        public static HybridWebViewRenderer notificationRenderer;
        public static HybridWebViewRenderer notconfigRenderer;

        //======================================================================================================================

        //
        // Lade Gefahrenstufen-Daten vom Server
        // ====================================

        public async Task<string> GetLevelsAsync(string regions, DateTime date)
        {
            // Stays null unless the download succeeds, so callers get null both when offline and
            // on any error.
            string levels = null;
            using WebClient webClient = new WebClient();
            // Tags the request with Vars.gCompile and the API level; with gCompile "7" and API
            // level 30 the steps below yield "?G=A7-30".
            string querySuffix = "?G=A" + Vars.gCompile;

            // If reading the API level throws, the suffix keeps only the ?G=A part.
            try {
                querySuffix = querySuffix + "-" + ((int)Android.OS.Build.VERSION.SdkInt).ToString();
            }
            catch (Exception) {}

            // Vars.gUrlLevel plus the suffix is used as a composite format string; its
            // placeholders receive the fixed "1.001.001", the regions argument and the current
            // local date from date2String.
            var uri = new System.Uri(string.Format(Vars.gUrlLevel + querySuffix, "1.001.001", regions, date2String(0, DateTime.Now.ToLocalTime())));
            // Switched before the download is attempted, so every later call formats gUrlLevel2,
            // even when this call is offline or fails.
            Vars.gUrlLevel = Vars.gUrlLevel2;
            // The response body is decoded as UTF-8.
            webClient.Encoding = System.Text.Encoding.UTF8;

            try {
                if (openReachability())
                {
                    // Downloads only with an active network. Any exception leaves levels null.
                    levels = await webClient.DownloadStringTaskAsync(uri);
                }
            }
            catch (Exception) {
            }

            return levels;
        }
        //======================================================================================================================

        //
        // Geb. private Datenbankverbindung zurück
        // =======================================

        public SQLite.SQLiteConnection GetConnection()
        {
            string dbName = "waldbrand.db3";
            // The database file is in the app's MyDocuments folder; MyFirebaseMessagingService
            // opens the same path with the same flags.
            string pathToDatabase = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), dbName);
            // Opens the file read-write, creating it if needed, with FullMutex (serialized)
            // threading. The final true is sqlite-net's storeDateTimeAsTicks, so DateTime columns
            // are written as ticks. Each call returns a new connection that the caller must close.
            return new SQLite.SQLiteConnection(pathToDatabase, SQLite.SQLiteOpenFlags.ReadWrite | SQLite.SQLiteOpenFlags.Create | SQLite.SQLiteOpenFlags.FullMutex, true);
        }

        //
        // Geb. private Datenbankverbindung asynchron zurück
        // ==================================================

        public SQLite.SQLiteAsyncConnection getConnectionAsync()
        {
            string dbName = "waldbrand.db3";
            string pathToDatabase = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), dbName);
            // Same file as GetConnection, but it passes false for storeDateTimeAsTicks where
            // GetConnection passes true.
            return new SQLite.SQLiteAsyncConnection(pathToDatabase, false);
        }

        //======================================================================================================================

        //
        // Liefert Format für Zugriff auf lokale Seiten im Droid-Umfeld
        // ============================================================

        public string getFormat4LocalFilePath()
        {
            return "file:///android_asset/Content/{0}";
        }

        //======================================================================================================================

        // 
        // Timer für Geodaten auslösen
        //

        public void startTimerGeo() {

            // Vars.gTimerGeoStart is the due time before the first call and gTimerGeoPeriod the
            // interval between calls; checkGeo runs on a thread-pool thread.
            geoTimerDelegate = new TimerCallback(checkGeo);
            geoTimer = new Timer(geoTimerDelegate, null, Vars.gTimerGeoStart, Vars.gTimerGeoPeriod);
        }

        public static void checkGeo(Object state) {

            // Skips the location query while Vars.gIsSleeping is set; the timer keeps firing, so
            // work resumes once the flag is cleared.
            if (! Vars.gIsSleeping) {
                getGeo();
            }
        }

        //======================================================================================================================

        // 
        // Timer für Gefahrenstufe auslösen
        //

        public void startTimerLevelLoad() {

            // Same scheme as startTimerGeo, using the level start delay and period.
            levelTimerDelegate = new TimerCallback(checkLevel);
            levelTimer = new Timer(levelTimerDelegate, null, Vars.gTimerLevelStart, Vars.gTimerLevelPeriod);
        }

        public static void checkLevel(Object state) {

            // While the app sleeps the tick does nothing at all, neither the date rollover nor a
            // level load.
            if (Vars.gIsSleeping) {
                return;
            }

            //
            // Wechsel des Datum im Main auslösen
            // ===================================

            DateTime mainDay = Vars.gMainDate.Date;
            DateTime now = DateTime.Now.ToLocalTime();

            // Compares calendar days only: if gMainDate is yesterday at 23:59 and now is 00:05
            // today, the main date moves to now.
            if (DateTime.Compare(mainDay, now.Date) < 0)
            {
                Vars.gMainDate = now;

                // The level string and the details are rebuilt only when the main page is on
                // screen; otherwise only gMainDate changes.
                if (Func.getCurrentPageName().Equals("ActivityMain"))
                {
                    Vars.gLevelString = Func.createLevelString(Func.getDBLevels(Vars.gDB));
                    Func.fillMainDetail(now);
                }
            }

            //
            // Laden der Gefahrenstufen starten
            // ================================================

            AppSystem loadLevelLastUpdt = Func.getAppSystemValue(Vars.gDB, "levelLastUpdt");

            // Without a levelLastUpdt entry the load starts at once (else branch).
            if (loadLevelLastUpdt != null)
            {
                // If getKindOfAwaitingDate(1, true, last update) returns false, a reload starts;
                // if it returns true, the main detail is only redrawn for the stored mainDate, if
                // that entry exists.
                if (!Func.getKindOfAwaitingDate(1, true, loadLevelLastUpdt.dValue))
                {
                    Func.getLevelAsync(Vars.gDB);
                }
                else
                {
                    AppSystem mainDate = Func.getAppSystemValue(Vars.gDB, "mainDate");

                    if (mainDate != null) {
                        Func.fillMainDetail(mainDate.dValue);
                    }
                }
            }
            else {
                Func.getLevelAsync(Vars.gDB);
            }
        }

        //======================================================================================================================

        // 
        // Debugausgaben auf der Konsole
        //

        public void WriteCons(string text) {
            System.Console.WriteLine(text);
        }

        // 
        // JS auf jeweils aktiver Seite anwenden
        //

        public void CallJS(string js) {

            // The outer catch covers only the posting to the main thread. Failures inside the
            // posted lambda, such as a page whose renderer field is still null, are swallowed by
            // the inner catch, and the script is dropped.
            try
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    try
                    {
                        // The current page is read when the lambda runs on the main thread, not
                        // when CallJS is called.
                        if (Func.getCurrentPageName().Equals("ActivityAgb"))
                        {
                            await agbRenderer.InjectJS(agbRenderer, js);
                        }

                        if (Func.getCurrentPageName().Equals("ActivityBehaviour"))
                        {
                            await behaviourRenderer.InjectJS(behaviourRenderer, js);
                        }

                        if (Func.getCurrentPageName().Equals("ActivityImpressum"))
                        {
                            await impressumRenderer.InjectJS(impressumRenderer, js);
                        }

                        if (Func.getCurrentPageName().Equals("ActivityLink"))
                        {
                            await linkRenderer.InjectJS(linkRenderer, js);
                        }

                        if (Func.getCurrentPageName().Equals("ActivityMain"))
                        {
                            await mainRenderer.InjectJS(mainRenderer, js);
                        }

                        if (Func.getCurrentPageName().Equals("ActivityOptions"))
                        {
                            await optionsRenderer.InjectJS(optionsRenderer, js);
                        }

                        if (Func.getCurrentPageName().Equals("ActivityWorstcase"))
                        {
                            await worstcaseRenderer.InjectJS(worstcaseRenderer, js);
                        }

                        if (Func.getCurrentPageName().Equals("ActivityLegende"))
                        {
                            await legendeRenderer.InjectJS(legendeRenderer, js);
                        }

                        if (Func.getCurrentPageName().Equals("ActivityLicense"))
                        {
                            await licenseRenderer.InjectJS(licenseRenderer, js);
                        }

                        if (Func.getCurrentPageName().Equals("ActivityRpInfo"))
                        {
                            await rpinfoRenderer.InjectJS(rpinfoRenderer, js);
                        }

                        if (Func.getCurrentPageName().Equals("ActivityLocation"))
                        {
                            await locationRenderer.InjectJS(locationRenderer, js);
                        }

                        if (Func.getCurrentPageName().Equals("ActivityNotification"))
                        {
                            await notificationRenderer.InjectJS(notificationRenderer, js);
                        }

                        if (Func.getCurrentPageName().Equals("ActivityNotConfig"))
                        {
                            await notconfigRenderer.InjectJS(notconfigRenderer, js);
                        }
                    }
                    catch (Exception)
                    {
                    }
                });
            }
            catch (Exception)
            {}
        }

        // 
        // JS auf einer bestimmten Seite anwenden
        //

        public void CallJSRenderer(string activityName, string js) {

            // Targets the named page whether or not it is on screen. An unknown name matches
            // nothing; a null name or a renderer that was never created throws into the catch, so
            // the script is dropped silently.
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    if (activityName.Equals("ActivityAgb"))
                    {
                        await agbRenderer.InjectJS(agbRenderer, js);
                    }

                    if (activityName.Equals("ActivityBehaviour"))
                    {
                        await behaviourRenderer.InjectJS(behaviourRenderer, js);
                    }

                    if (activityName.Equals("ActivityImpressum"))
                    {
                        await impressumRenderer.InjectJS(impressumRenderer, js);
                    }

                    if (activityName.Equals("ActivityLink"))
                    {
                        await linkRenderer.InjectJS(linkRenderer, js);
                    }

                    if (activityName.Equals("ActivityMain"))
                    {
                        await mainRenderer.InjectJS(mainRenderer, js);
                    }

                    if (activityName.Equals("ActivityOptions"))
                    {
                        await optionsRenderer.InjectJS(optionsRenderer, js);
                    }

                    if (activityName.Equals("ActivityWorstcase"))
                    {
                        await worstcaseRenderer.InjectJS(worstcaseRenderer, js);
                    }

                    if (activityName.Equals("ActivityLegende"))
                    {
                        await legendeRenderer.InjectJS(legendeRenderer, js);
                    }

                    if (activityName.Equals("ActivityLicense"))
                    {
                        await licenseRenderer.InjectJS(licenseRenderer, js);
                    }

                    if (activityName.Equals("ActivityRpInfo"))
                    {
                        await rpinfoRenderer.InjectJS(rpinfoRenderer, js);
                    }

                    if (activityName.Equals("ActivityLocation"))
                    {
                        await locationRenderer.InjectJS(locationRenderer, js);
                    }

                    if (activityName.Equals("ActivityNotification"))
                    {
                        await notificationRenderer.InjectJS(notificationRenderer, js);
                    }

                    if (activityName.Equals("ActivityNotConfig"))
                    {
                        await notconfigRenderer.InjectJS(notconfigRenderer, js);
                    }
                }
                catch (Exception)
                {
                }
            });
        }

        //======================================================================================================================

        // 
        // Prüft, ob Endgerät digital-vernetzt ist.
        //

        public bool openReachability()
        {
            var connectivityManager = (ConnectivityManager)Android.App.Application.Context.GetSystemService(Context.ConnectivityService);
            var activeNetwork = connectivityManager.ActiveNetworkInfo;
            // False when there is no active network or the active one is not connected.
            return activeNetwork != null && activeNetwork.IsConnected;
        }
        //======================================================================================================================

        // 
        // Ruft eine Telefonnummer auf (d. h. Aktivierung des Telefondialoges mit der übergebenen Telefonnummer).
        //

        public bool Dial(string number)
        {
            // Uses the Forms activity context; without one no call is attempted and the method
            // returns false.
            Context context = Xamarin.Forms.Forms.Context;

            if (context == null)
            {
                return false;
            }

            // ActionCall asks Android to place the call to tel:number directly, rather than open
            // the dialer with the number filled in.
            var intent = new Intent(Intent.ActionCall);
            intent.SetData(Android.Net.Uri.Parse("tel:" + number));

            // True means the activity was started, not that the call went through.
            if (IsIntentAvailable(context, intent))
            {
                context.StartActivity(intent);
                return true;
            }

            return false;
        }

        public static bool IsIntentAvailable(Context context, Intent intent)
        {
            var packageManager = context.PackageManager;

            // Union of the services and activities that resolve the intent; a single match is
            // enough.
            var list = packageManager.QueryIntentServices(intent, 0)
                .Union(packageManager.QueryIntentActivities(intent, 0));

            if (list.Any())
                return true;

            // With no resolver, falls back to a telephony check: a device with a phone radio still
            // counts as able to call, and one reporting PhoneType.None does not.
            var manager = TelephonyManager.FromContext(context);
            return manager.PhoneType != PhoneType.None;
        }

        //======================================================================================================================

        // 
        // Zeige Toast im aktuellen Call-Kontext (= in aktueller Activity) an.
        //

        public void doToast(string text, int duration) {
            // A duration of 0 gives ToastLength.Short; any other value, including negatives, gives
            // Long.
            Toast.MakeText(Forms.Context, text, (duration == 0) ? ToastLength.Short : ToastLength.Long).Show();
        }

        //======================================================================================================================

        // 
        // Am FCM-Service anmelden: Region und Level
        //

        public void Subscribe(int region, int level) {
             // The topic is WB_SN followed by the decimal region and level with no separator, so
             // region 12 and level 4 give WB_SN124; Unsubscribe needs the same pair to leave that
             // topic.
             FirebaseMessaging.Instance.SubscribeToTopic("WB_SN" + region.ToString() + level.ToString());
        }

        public void SubscribeStd()
        {
            // Base topic without region or level; MainActivity.OnCreate also subscribes to it, and
            // UnsubscribeAll does not remove it.
            FirebaseMessaging.Instance.SubscribeToTopic("WB_SN");
        }

        // 
        // Vom FCM-Service abmelden: Region
        //

        public void Unsubscribe(int region, int level_old) {
            // level_old must be the level that was passed to Subscribe, or a different topic is
            // left.
            FirebaseMessaging.Instance.UnsubscribeFromTopic("WB_SN" + region.ToString() + level_old.ToString());
        }

        // 
        // Vom FCM-Service abmelden: alle
        //

        public void UnsubscribeAll() {

            // Covers regions 1 to 31 with levels 3, 4 and 5, which is 93 topics. Topics subscribed
            // with any other region or level stay subscribed.
            for (int i = 1; i <= 31; i++) {

                FirebaseMessaging.Instance.UnsubscribeFromTopic("WB_SN" + i.ToString() + "3");
                FirebaseMessaging.Instance.UnsubscribeFromTopic("WB_SN" + i.ToString() + "4");
                FirebaseMessaging.Instance.UnsubscribeFromTopic("WB_SN" + i.ToString() + "5");
            }
       }
    }
}
