// Stand-in for Firebase Cloud Messaging, Google Play services and AndroidX NotificationCompat. The
// device's topics are kept here; a message sent to a subscribed topic reaches the app's messaging
// service, as the real service would deliver it.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;

namespace Firebase.Messaging
{
    public class RemoteMessage : Java.Lang.Object
    {
        public RemoteMessage(IDictionary<string, string> data) { Data = data; }

        public IDictionary<string, string> Data { get; }

        /// <summary>A data message carries no notification part.</summary>
        public Notification GetNotification() => null;

        public class Notification : Java.Lang.Object { }
    }

    public class FirebaseMessagingService : Service
    {
        public virtual void OnMessageReceived(RemoteMessage message) { }

        public virtual void OnNewToken(string token) { }
    }

    public class FirebaseMessaging : Java.Lang.Object
    {
        public static FirebaseMessaging Instance { get; } = new FirebaseMessaging();

        readonly HashSet<string> topics = new HashSet<string>();
        string token;

        /// <summary>The topics this device is subscribed to.</summary>
        public IReadOnlyCollection<string> Topics { get { lock (topics) return topics.ToList(); } }

        /// <summary>The registration token, issued on first use.</summary>
        public string Token { get { FirstUse(); return token; } }

        public void SubscribeToTopic(string topic)
        {
            FirstUse();
            // The topic is added at once; Firebase instead returns a Task that completes after the
            // server confirms the subscription.
            lock (topics) topics.Add(topic);
        }

        public void UnsubscribeFromTopic(string topic)
        {
            FirstUse();
            lock (topics) topics.Remove(topic);
        }

        /// <summary>A message sent to a topic: it reaches the app only while that topic is subscribed.</summary>
        public bool Send(string topic, IDictionary<string, string> data)
        {
            FirstUse();
            lock (topics)
            {
                if (!topics.Contains(topic)) return false;
            }
            // Delivery is synchronous on the sender's thread, whereas Firebase calls the service
            // later on a background thread.
            Service("com.google.firebase.MESSAGING_EVENT")?.OnMessageReceived(new RemoteMessage(data));
            return true;
        }

        void FirstUse()
        {
            lock (topics)
            {
                if (token != null) return;
                token = Guid.NewGuid().ToString("N");
            }
            Service("com.google.firebase.INSTANCE_ID_EVENT")?.OnNewToken(token);
        }

        readonly Dictionary<string, FirebaseMessagingService> services = new Dictionary<string, FirebaseMessagingService>();

        /// <summary>The app's service whose intent filter names the action, made once.</summary>
        FirebaseMessagingService Service(string action)
        {
            lock (services)
            {
                if (!services.TryGetValue(action, out FirebaseMessagingService service))
                {
                    Type type = AppDomain.CurrentDomain.GetAssemblies()
                        .SelectMany(a => { try { return a.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException) { return new Type[0]; } })
                        .FirstOrDefault(t => typeof(FirebaseMessagingService).IsAssignableFrom(t) && t.GetCustomAttributes(typeof(IntentFilterAttribute), false)
                            .Cast<IntentFilterAttribute>().Any(f => f.Actions.Contains(action)));
                    services[action] = service = type == null ? null : (FirebaseMessagingService)Activator.CreateInstance(type);
                }
                return service;
            }
        }
    }
}

namespace Android.Gms.Common
{
    public static class ConnectionResult
    {
        public const int Success = 0;
    }

    /// <summary>Play services are available on this phone.</summary>
    public class GoogleApiAvailability : Java.Lang.Object
    {
        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();

        /// <summary>
        /// This is a fixed success, unlike the real check, which reports missing or outdated Play
        /// services.
        /// </summary>
        public int IsGooglePlayServicesAvailable(Android.Content.Context context) => ConnectionResult.Success;

        /// <summary>
        /// Always false, whereas the real method is true for errors a user can fix, such as
        /// outdated Play services.
        /// </summary>
        public bool IsUserResolvableError(int errorCode) => false;
    }
}

namespace AndroidX.Core.App
{
    public class NotificationCompat
    {
        public abstract class Style : Java.Lang.Object { }

        public class BigTextStyle : Style
        {
            public string Text { get; private set; }
            public string Title { get; private set; }

            public BigTextStyle BigText(string text) { Text = text; return this; }
            public BigTextStyle SetBigContentTitle(string title) { Title = title; return this; }
        }

        public class Builder : Java.Lang.Object
        {
            readonly Notification notification = new Notification();

            public Builder(Android.Content.Context context, string channelId) { notification.ChannelId = channelId; }

            /// <summary>
            /// This setter, SetContentInfo and SetStyle store nothing, unlike NotificationCompat,
            /// so the built notification lacks them.
            /// </summary>
            public Builder SetAutoCancel(bool autoCancel) => this;
            public Builder SetContentTitle(string title) { notification.Title = title; return this; }
            public Builder SetSmallIcon(int icon) { notification.SmallIcon = icon; return this; }
            public Builder SetContentText(string text) { notification.Text = text; return this; }
            public Builder SetContentIntent(PendingIntent intent) { notification.ContentIntent = intent; return this; }
            public Builder SetContentInfo(string info) => this;
            public Builder SetStyle(Style style) => this;

            public Notification Build() => notification;
        }
    }
}
