/*
 * Handles incoming Firebase messages that carry data: each is stored through Func.insNotification
 * and then shown as a system notification that opens MainActivity. Messages that arrive close
 * together are delayed progressively by a shared burst counter. A 90-second timer, started with
 * the first message of a burst, resets that counter to 1. Messages with no data entries are
 * ignored.
 */
using Android.App;
using Firebase.Messaging;
using AndroidX.Core.App;
using System.Collections.Generic;
using Android.Content;

using System;
using System.Threading;

using System.IO;
using System.Timers;

namespace Waldbrand.Droid
{
    [Service(Exported = false)]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]

    public class MyFirebaseMessagingService: FirebaseMessagingService
    {
        // Static, so the count is shared by all instances; the nth message of a burst sleeps n ×
        // 1100 ms.
        static int messageInBurst = 1;
        const string TAG = "MyFirebaseMessagingService";
        // 90000 ms = 90 s window, counted from the first data message, during which messageInBurst
        // keeps growing.
        System.Timers.Timer burstTimer = new System.Timers.Timer(90000);

        public override void OnMessageReceived(RemoteMessage message)
        {
            RemoteMessage.Notification notification = message.GetNotification();

            if (message.Data.Count > 0)
            {
                IDictionary<string, string> data = message.Data;

                // Starts the window only if it is not already running; removing the handler before
                // adding it keeps exactly one handler across restarts.
                if (! burstTimer.Enabled)
                {
                    burstTimer.Elapsed -= BurstTimer_Elapsed;
                    burstTimer.Elapsed += BurstTimer_Elapsed;
                    burstTimer.Start();
                }

                try {
                    // Blocks this thread to stagger work: the first message of a burst waits 1.1
                    // s, the second 2.2 s, the third 3.3 s, and so on until the timer resets the
                    // counter.
                    Thread.Sleep(messageInBurst * 1100);

                    string dbName = "waldbrand.db3";
                    string pathToDatabase = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), dbName);
                    // A new connection is opened and stored in the shared Vars.gDB, replacing
                    // whatever it held.
                    Vars.gDB = new SQLite.SQLiteConnection(pathToDatabase, SQLite.SQLiteOpenFlags.ReadWrite | SQLite.SQLiteOpenFlags.Create | SQLite.SQLiteOpenFlags.FullMutex, true);

                    // All four keys must be present; a missing one throws into the catch, and the
                    // message is not stored.
                    Func.insNotification(Vars.gDB, data["msg_topic"], data["msg_title"], data["msg_message"], DateTime.Now, data["msg_sent"]);
                }
                catch (Exception)
                {
                }

                // Runs even when storing failed; it reads msg_title and msg_message itself.
                SendNotification(notification, data);
                messageInBurst++;
            }
        }

        private void BurstTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Ends the window: the next data message starts a new burst at 1 and restarts the
            // timer.
            messageInBurst = 1;
            burstTimer.Enabled = false;
        }

        private void SendNotification(RemoteMessage.Notification notification, IDictionary<string, string> data)
        {
            var intent = new Intent(this, typeof(MainActivity));
            // SingleTop: a tap reuses MainActivity when it is already on top instead of stacking
            // another instance.
            intent.AddFlags(ActivityFlags.SingleTop);
            PendingIntent pendingIntent = null;

            // Immutable is added from API 23 on. OneShot lets the PendingIntent be sent only once;
            // a request code of its own per notification keeps one tap from using up the others.
            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.M)
            {
                pendingIntent = PendingIntent.GetActivity(this, System.Guid.NewGuid().GetHashCode(), intent, PendingIntentFlags.OneShot | PendingIntentFlags.Immutable);
            }
            else
            {
                pendingIntent = PendingIntent.GetActivity(this, System.Guid.NewGuid().GetHashCode(), intent, PendingIntentFlags.OneShot);
            }

            // BigTextStyle shows the full message when the notification is expanded.
            var notificationBuilder = new NotificationCompat.Builder(this, MainActivity.CHANNEL_ID)
                                    .SetAutoCancel(true)
                                    .SetContentTitle(data["msg_title"])
                                    .SetSmallIcon(Resource.Drawable.bell)
                                    .SetContentText(data["msg_message"])
                                    .SetContentIntent(pendingIntent)
                                    .SetContentInfo(data["msg_title"])
                                    .SetStyle(new NotificationCompat.BigTextStyle().BigText(data["msg_message"]).SetBigContentTitle(data["msg_title"]));

            var notificationManager = NotificationManager.FromContext(this);

            // A random id per notification, so new notifications appear alongside earlier ones
            // instead of replacing them.
            MainActivity.NOTIFICATION_ID = System.Guid.NewGuid().GetHashCode();
            notificationManager.Notify(MainActivity.NOTIFICATION_ID, notificationBuilder.Build());
        }
    }
}
