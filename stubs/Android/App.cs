// Stand-in for Android.App: the application and activity lifecycles, dialogs, notifications,
// pending intents, services and the manifest attributes.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ApplicationAttribute : Attribute
    {
        public bool Debuggable { get; set; }
        public string Label { get; set; }
        public string Theme { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public bool MainLauncher { get; set; }
        public Content.PM.ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ServiceAttribute : Attribute
    {
        public bool Exported { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }

        public string[] Actions { get; }
    }

    public class Application : Context
    {
        internal static readonly List<IActivityLifecycleCallbacks> Callbacks = new List<IActivityLifecycleCallbacks>();

        public Application() { Context = this; }

        /// <summary>
        /// Both arguments are ignored in this stub. In Xamarin.Android this constructor wraps the
        /// given Java handle.
        /// </summary>
        public Application(IntPtr handle, Runtime.JniHandleOwnership transfer) : this() { }

        public static Context Context { get; private set; }

        public virtual void OnCreate() { }

        public virtual void OnTerminate() { }

        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) { lock (Callbacks) Callbacks.Add(callback); }

        public void UnregisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) { lock (Callbacks) Callbacks.Remove(callback); }

        internal static void Each(Action<IActivityLifecycleCallbacks> call)
        {
            IActivityLifecycleCallbacks[] all;
            lock (Callbacks) all = Callbacks.ToArray();
            foreach (var c in all) call(c);
        }

        public interface IActivityLifecycleCallbacks
        {
            void OnActivityCreated(Activity activity, Bundle savedInstanceState);
            void OnActivityDestroyed(Activity activity);
            void OnActivityPaused(Activity activity);
            void OnActivityResumed(Activity activity);
            void OnActivitySaveInstanceState(Activity activity, Bundle outState);
            void OnActivityStarted(Activity activity);
            void OnActivityStopped(Activity activity);
        }
    }

    public class Activity : Context
    {
        public bool IsFinishing { get; private set; }
        public bool IsDestroyed { get; private set; }

        protected virtual void OnCreate(Bundle savedInstanceState) { Application.Each(c => c.OnActivityCreated(this, savedInstanceState)); }
        protected virtual void OnStart() { Application.Each(c => c.OnActivityStarted(this)); }
        protected virtual void OnResume() { Application.Each(c => c.OnActivityResumed(this)); }
        protected virtual void OnPause() { Application.Each(c => c.OnActivityPaused(this)); }
        protected virtual void OnStop() { Application.Each(c => c.OnActivityStopped(this)); }
        protected virtual void OnDestroy() { Application.Each(c => c.OnActivityDestroyed(this)); }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Content.PM.Permission[] grantResults) { }

        public virtual void OnBackPressed() { Finish(); }

        /// <summary>
        /// This stub runs OnPause, OnStop and OnDestroy at once, inside Finish. Android only
        /// schedules the finish and calls them later.
        /// </summary>
        public void Finish()
        {
            if (IsFinishing) return;
            IsFinishing = true;
            Console.WriteLine("[phone] " + GetType().Name + " finishes");
            OnPause();
            OnStop();
            OnDestroy();
            IsDestroyed = true;
        }

        // The host drives the lifecycle, as Android does.
        internal void PerformCreate(Bundle bundle) => OnCreate(bundle);
        internal void PerformStart() => OnStart();
        internal void PerformResume() => OnResume();
        internal void PerformPause() => OnPause();
        internal void PerformStop() => OnStop();
    }

    public class Service : Context { }

    public class AlertDialog : Java.Lang.Object
    {
        /// <summary>The dialog on screen, if any.</summary>
        public static AlertDialog Current { get; private set; }

        readonly List<KeyValuePair<string, EventHandler<DialogClickEventArgs>>> buttons = new List<KeyValuePair<string, EventHandler<DialogClickEventArgs>>>();

        public string Title { get; private set; }
        public string Message { get; private set; }
        public IEnumerable<string> Buttons => buttons.Select(b => b.Key);

        /// <summary>The user taps the button with this text; false when there is none.</summary>
        public static bool Tap(string text)
        {
            AlertDialog dialog = Current;
            int index = dialog == null ? -1 : dialog.buttons.FindIndex(b => b.Key == text);
            if (index < 0)
            {
                Console.WriteLine("[dialog] no button " + text);
                return false;
            }
            Current = null;
            dialog.buttons[index].Value?.Invoke(dialog, new DialogClickEventArgs(index));
            return true;
        }

        public class Builder
        {
            readonly AlertDialog dialog = new AlertDialog();

            public Builder(Context context) { }

            public Builder SetTitle(string title) { dialog.Title = title; return this; }
            public Builder SetMessage(string message) { dialog.Message = message; return this; }
            /// <summary>
            /// SetCancelable and SetIcon are ignored in this stub. Android uses the first to decide
            /// whether back or an outside tap dismisses the dialog, and shows the icon.
            /// </summary>
            public Builder SetCancelable(bool cancelable) { return this; }
            public Builder SetIcon(int iconId) { return this; }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.buttons.Insert(0, new KeyValuePair<string, EventHandler<DialogClickEventArgs>>(text, handler)); return this; }
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.buttons.Add(new KeyValuePair<string, EventHandler<DialogClickEventArgs>>(text, handler)); return this; }

            public AlertDialog Show()
            {
                dialog.buttons.RemoveAll(b => string.IsNullOrEmpty(b.Key));
                Current = dialog;
                Console.WriteLine("[dialog] " + dialog.Title + "\n" + dialog.Message + "\n[dialog] buttons: " + string.Join(" | ", dialog.Buttons));
                return dialog;
            }
        }
    }

    public enum NotificationImportance { Default = 3, High = 4 }

    public class NotificationChannel : Java.Lang.Object
    {
        /// <summary>
        /// The importance is dropped in this stub. Android keeps it on the channel and uses it to
        /// decide how prominently notifications are shown.
        /// </summary>
        public NotificationChannel(string id, string name, NotificationImportance importance) { Id = id; Name = name; }

        public string Id { get; }
        public string Name { get; }
        public string Description { get; set; }
    }

    public class Notification : Java.Lang.Object
    {
        public string ChannelId { get; set; }
        public string Title { get; set; }
        public string Text { get; set; }
        public int SmallIcon { get; set; }
        public PendingIntent ContentIntent { get; set; }
    }

    public class NotificationManager : Java.Lang.Object
    {
        internal static readonly NotificationManager Instance = new NotificationManager();

        /// <summary>What the phone showed, for the host and the tests.</summary>
        public static readonly List<Notification> Posted = new List<Notification>();

        public static NotificationManager FromContext(Context context) => Instance;

        /// <summary>The stand-in shows every notification, whatever its channel.</summary>
        public void CreateNotificationChannel(NotificationChannel channel) { }

        /// <summary>
        /// Each call adds another entry here, even for an id already posted. Android replaces the
        /// notification that has the same id.
        /// </summary>
        public void Notify(int id, Notification notification)
        {
            lock (Posted) Posted.Add(notification);
            Console.WriteLine("[notification " + notification.ChannelId + "] " + notification.Title + ": " + notification.Text);
        }
    }

    [Flags]
    public enum PendingIntentFlags { Immutable = 0x4000000, OneShot = 0x40000000 }

    public class PendingIntent : Java.Lang.Object
    {
        public Intent Intent { get; private set; }
        public PendingIntentFlags Flags { get; private set; }

        /// <summary>
        /// The context and the requestCode are ignored in this stub. Android uses the request code,
        /// together with the intent, to tell pending intents apart.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
            => new PendingIntent { Intent = intent, Flags = flags };
    }
}
