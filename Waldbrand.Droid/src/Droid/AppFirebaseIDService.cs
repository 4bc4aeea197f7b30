/*
 * Handles Firebase Cloud Messaging token refreshes: each new registration token is logged at debug
 * level under the AppFirebaseIDService tag, then passed to SendRegistrationToServer.
 */
using Android.App;
using Android.Util;
using Firebase.Messaging;

namespace Waldbrand.Droid
{
    [Service(Exported = false)]
    [IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]

    public class AppFirebaseIDService: FirebaseMessagingService
    {
        const string TAG = "AppFirebaseIDService";

        void SendRegistrationToServer(string token)
        {
        }

        public override void OnNewToken(string s)
        {
            base.OnNewToken(s);
            Log.Debug(TAG, "Refreshed token: " + s);
            SendRegistrationToServer(s);
        }
    }
}
