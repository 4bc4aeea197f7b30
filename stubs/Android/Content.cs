// Stand-in for Android.Content, Android.OS, Android.Preferences and Android.Resource: contexts,
// intents, the package manager (this phone has a dialer), preferences kept in the app's data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string ConnectivityService = "connectivity";
        public const string NotificationService = "notification";

        /// <summary>The intents the app started, for the host and the tests.</summary>
        public static readonly List<Intent> Started = new List<Intent>();

        public PM.PackageManager PackageManager => PM.PackageManager.Instance;

        public virtual Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case ConnectivityService: return Net.ConnectivityManager.Instance;
                case NotificationService: return App.NotificationManager.Instance;
                default: return null;
            }
        }

        /// <summary>
        /// This stub only records and prints the intent. On Android, ACTION_CALL without the
        /// CALL_PHONE permission throws a SecurityException, and other intents open an activity.
        /// </summary>
        public virtual void StartActivity(Intent intent)
        {
            lock (Started) Started.Add(intent);
            if (intent.Action == Intent.ActionCall && intent.Data != null && intent.Data.Scheme == "tel")
            {
                Console.WriteLine("[phone] calls " + intent.Data.SchemeSpecificPart);
            }
            else
            {
                Console.WriteLine("[phone] starts " + (intent.Action ?? intent.Component?.Name) + " " + intent.Data);
            }
        }
    }

    [Flags]
    public enum ActivityFlags { SingleTop = 0x20000000, NewTask = 0x10000000 }

    public class Intent : Java.Lang.Object
    {
        public const string ActionCall = "android.intent.action.CALL";

        public Intent(string action) { Action = action; }

        public Intent(Context context, Type type) { Component = type; }

        public string Action { get; }
        public Type Component { get; }
        public Net.Uri Data { get; private set; }
        public ActivityFlags Flags { get; private set; }

        public Intent SetData(Net.Uri data) { Data = data; return this; }

        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }

        public int Which { get; }
    }

    public interface ISharedPreferences
    {
        bool GetBoolean(string key, bool defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        bool Commit();
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges { Orientation = 0x80, ScreenSize = 0x400 }

    public enum Permission { Denied = -1, Granted = 0 }

    public class ResolveInfo : Java.Lang.Object
    {
        public string Name { get; set; }
    }

    public class PackageManager : Java.Lang.Object
    {
        internal static readonly PackageManager Instance = new PackageManager();

        /// <summary>
        /// Always empty in this stub, whatever the intent. Android lists the matching services.
        /// </summary>
        public IList<ResolveInfo> QueryIntentServices(Intent intent, int flags) => new List<ResolveInfo>();

        /// <summary>The phone's dialer handles calls to a number.</summary>
        public IList<ResolveInfo> QueryIntentActivities(Intent intent, int flags)
        {
            var list = new List<ResolveInfo>();
            if (intent.Action == Intent.ActionCall && intent.Data?.Scheme == "tel")
            {
                list.Add(new ResolveInfo { Name = "dialer" });
            }
            return list;
        }
    }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object { }

    public enum BuildVersionCodes { M = 23, O = 26, Tiramisu = 33 }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// Fixed at 33 in this stub. Android reports the device's real API level.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Tiramisu;
        }
    }
}

namespace Android.Preferences
{
    /// <summary>Preferences in a file in the app's data folder, so they last from one start to the next.</summary>
    public static class PreferenceManager
    {
        /// <summary>
        /// Each call here builds a new object that rereads the file, so edits not yet committed are
        /// not seen by later calls. Android hands back one shared instance.
        /// </summary>
        public static Content.ISharedPreferences GetDefaultSharedPreferences(Content.Context context) => new SharedPreferences();

        class SharedPreferences : Content.ISharedPreferences, Content.ISharedPreferencesEditor
        {
            static string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "shared_prefs.txt");

            readonly Dictionary<string, string> values = File.Exists(FilePath)
                ? File.ReadAllLines(FilePath).Select(l => l.Split('=', 2)).ToDictionary(p => p[0], p => p[1])
                : new Dictionary<string, string>();

            public bool GetBoolean(string key, bool defValue) => values.TryGetValue(key, out string v) ? bool.Parse(v) : defValue;

            public Content.ISharedPreferencesEditor Edit() => this;

            public Content.ISharedPreferencesEditor PutBoolean(string key, bool value) { values[key] = value.ToString(); return this; }

            public bool Commit()
            {
                File.WriteAllLines(FilePath, values.Select(p => p.Key + "=" + p.Value));
                return true;
            }
        }
    }
}

namespace Android
{
    public static class Resource
    {
        public static class Drawable
        {
            public const int IcDialogAlert = 17301543;
        }
    }
}
