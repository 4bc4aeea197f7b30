/*
 * Main Forms activity. OnCreate initializes Xamarin.Forms, checks for Google Play services,
 * creates the notification channel that MyFirebaseMessagingService posts to, and subscribes to the
 * WB_SN push topics. Before loading the shared App it checks the location permission and may show
 * a privacy notice, waiting until that notice's OK is tapped. Whether the notice appears depends
 * on the permission rationale state and on the dialogShowAgain preference;
 * OnRequestPermissionsResult clears that preference once Android no longer offers a rationale.
 */
using System;

using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Content;
using Android.Gms.Common;
using Android.Runtime;

using Xamarin.Forms;

using Plugin.Permissions;

using Firebase.Messaging;

namespace Waldbrand.Droid
{
    [Activity(Label = "Waldbrandgefahr Sachsen", Icon = "@drawable/icon", MainLauncher = false,
              ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)] 

    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        /// <summary>
        /// Shared with MyFirebaseMessagingService, which builds every notification on this channel.
        /// </summary>
        internal static readonly string CHANNEL_ID = "wb_notification_channel";
        /// <summary>
        /// Only the starting value: MyFirebaseMessagingService overwrites it with a random id for
        /// each notification.
        /// </summary>
        internal static int NOTIFICATION_ID = 100;

        /// <summary>
        /// Per activity instance; only the dialogShowAgain preference carries the decision across
        /// launches.
        /// </summary>
        bool showLocationDialog = true;
        bool shouldShowRationale = true;

        //========================================================================

        protected override async void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // Must come before any other Xamarin.Forms use, including Forms.Context elsewhere and
            // LoadApplication below.
            global::Xamarin.Forms.Forms.Init(this, bundle);

            // 
            // Google-Play-Services verfügbar? Für Firebase-Messaging nötig.
            //

            IsPlayServicesAvailable();

            // 
            // Notification-Channel erzeugen (ab Android 26)
            //

            CreateNotificationChannel();

            //
            // Subscribe Push-Service
            // ========================

            FirebaseMessaging.Instance.SubscribeToTopic("WB_SN");

            //
            // Zusatzsubscribe Testtopic bei Vers Typ = t
            // =============================================

            if (Vars.gVersion.Contains('t')) {
                // Any version string containing t also joins WB_SN_Test; any other leaves it, so
                // switching versions clears a stale subscription.
                FirebaseMessaging.Instance.SubscribeToTopic("WB_SN_Test");
            }
            else {
                FirebaseMessaging.Instance.UnsubscribeFromTopic("WB_SN_Test");
            }

            //
            // Location prüfen und eiene Datenschutzerklärung anzeigen
            // =========================================================

            try
            {
                // The notice can appear only when location is not granted; with the grant present,
                // this block does nothing.
                var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Location);

                if (status != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {

                    string textDatenschutz = @"Für die Möglichkeit der Standortanzeige inkl. Anzeige der aktuellen Gefahrenstufe am Standort sowie der Anzeige der Standortkoordinaten und der nächsten Rettungspunkte werden die vom Mobilgerät bereitgestellten Standortdaten verwendet (Location-Manager des Mobilgerätes).
Die APP lässt sich nur installieren, wenn der Verwendung der Standortdaten bei der Installation zugestimmt wird. Danach kann die Verwendung der Standortdaten in der APP jederzeit in den Einstellungen des Mobilgerätes administriert werden (Freischaltung bzw. Sperre der Standortermittlung, Menüpunkt 'Standort' bzw. vergleichbar). Die Navigation zum gewählten Rettungspunkt erfolgt mittels google-maps. Ist keine Internetverbindung verfügbar, steht die Navigation nicht zur Verfügung.
Es werden keine personenbezogenen Daten auf dem Mobilgerät gespeichert oder an den datenbereitstellenden Server übertragen. Der aktuelle/letzte Standort wird auf dem Gerät gespeichert. Er wird nicht an den datenbereitstellenden Server übergeben. Ein Standortverlauf o. ä. wird nicht gespeichert.
Standortdaten werden während des gesamten Zeitraumes, in dem sich die APP im Vordergrund befindet, ermittelt, auch dann, wenn keine direkte Nutzerinteraktion stattfindet. Befindet sich die APP im Hintergrund, ist die Standortermittlung in jedem Fall gestoppt. Die Standortdaten werden benötigt für die 

 - Ermittlung und Anzeige der Gefahrenstufe am Standort

 - Berechnung der UTM-Koordinaten des Standortes

 - Berechnung der Wegdistanzen zu den nächstgelegenen Rettungspunkten

 - Übergabe des Startpunktes an google-maps für die Navigation zum gewählten Rettungspunkt

Grundlage der Arbeit der Musterfirma als technischer Dienstleister des Staatsbetriebes Musterforst bei der Bereitstellung und Bereithaltung der APP 'Waldbrandgefahr Sachsen' sind die Vorschriften der Datenschutzgrundverordnung (DSGVO) in der jeweils aktuellen Fassung.

Die APP 'Waldbrandgefahr Sachsen' kann auch bei deaktivierter Standortermittlung genutzt werden, die o. g. Funktionen, die Standortdaten verwenden, stehen in diesem Fall nicht zur Verfügung.";

                    // A rationale result of true suppresses the notice for this launch. A result
                    // of false shows it if dialogShowAgain is still true, which it is by default
                    // when unset.
                    shouldShowRationale = await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Plugin.Permissions.Abstractions.Permission.Location);

                    if (shouldShowRationale)
                    {
                        showLocationDialog = false;
                    }

                    global::Android.Content.ISharedPreferences prefs = global::Android.Preferences.PreferenceManager.GetDefaultSharedPreferences(this);

                    if (showLocationDialog && prefs.GetBoolean("dialogShowAgain", true)) 
                    {
                        // The empty negative label leaves only OK. OnCreate waits here until OK is
                        // tapped, and only then loads the App.
                        await MessageBox.Show(this, "Waldbrandgefahr Sachsen Datenschutz Standort", textDatenschutz, "OK", "");
                    }
                }
            }
            catch (System.Exception)
            {
            }

            // Runs even if the permission block threw, because any exception there is caught.
            LoadApplication(new App());
        }

        //
        // Standort-Recht durch Nutzer erteilen lassen
        // =============================================

        public async override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // Forwarded to the Permissions plugin first so that its pending permission requests
            // complete.
            global::Plugin.Permissions.PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            // Only request code 25 is handled. If a rationale is still allowed, the notice is
            // re-enabled; otherwise dialogShowAgain is stored as false, and OnCreate never shows
            // the notice again.
            if (requestCode == 25)
            {
                if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Plugin.Permissions.Abstractions.Permission.Location))
                {
                    showLocationDialog = true;
                }
                else
                {
                    showLocationDialog = false;

                    global::Android.Content.ISharedPreferences prefs = global::Android.Preferences.PreferenceManager.GetDefaultSharedPreferences(this);
                    ISharedPreferencesEditor editor = prefs.Edit();

                    editor.PutBoolean("dialogShowAgain", false);
                    // Commit writes synchronously, so the value is saved before the next launch
                    // reads it.
                    editor.Commit();
                }
            }
        }

        //========================================================================

        public bool IsPlayServicesAvailable()
        {
            int resultCode = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(this);

            // Any code other than Success returns false, and if the error is not user-resolvable
            // the activity is also finished. OnCreate does not check the result and carries on.
            if (resultCode != ConnectionResult.Success) {

                if (!GoogleApiAvailability.Instance.IsUserResolvableError(resultCode)) {
                    Finish();
                }

                return false;
            }
            else {
                return true;
            }
        }

        //========================================================================

        void CreateNotificationChannel()
        {
            // Notification channels exist only from API 26 (Android O); older versions post
            // notifications without one.
            if (Android.OS.Build.VERSION.SdkInt < BuildVersionCodes.O) {
                return;
            }

            var notificationChannel = new NotificationChannel(CHANNEL_ID, "FCM Notifications", NotificationImportance.Default)
            {
                Description = "Firebase Cloud Messages appear in this channel"
            };

            var notificationManager = (NotificationManager)GetSystemService(Android.Content.Context.NotificationService);
            notificationManager.CreateNotificationChannel(notificationChannel);
        }
    }
}
