// Stand-in for the phone and its user: starts the activity, as Android does, and plays the host's
// actions on it (taps, the back button, the position, the answer to the location request, pushes,
// the network, home and resume). Everything else is a message the shown page's script sends.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using Android.App;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Android
{
    public static class Phone
    {
        public static Activity Activity { get; private set; }

        /// <summary>The page on screen and its native web view.</summary>
        public static Page CurrentPage => (Activity as FormsAppCompatActivity)?.CurrentPage;
        public static Webkit.WebView CurrentWebView => (Activity as FormsAppCompatActivity)?.CurrentWebView;

        public static void Start(Activity activity)
        {
            Activity = activity;
            activity.PerformCreate(null);
            activity.PerformStart();
            activity.PerformResume();
        }

        /// <summary>Gives the app's async handlers a moment to end, as a user's next tap would.</summary>
        static void Settle()
        {
            var watch = System.Diagnostics.Stopwatch.StartNew();
            do Thread.Sleep(50);
            while (ThreadPool.PendingWorkItemCount > 0 && watch.ElapsedMilliseconds < 2000);
        }

        /// <summary>Plays one action; false for "quit" and once the activity has ended.</summary>
        public static bool Do(string line)
        {
            line = line.Trim();
            string[] parts = line.Split(' ', 2);
            string arg = parts.Length > 1 ? parts[1] : "";
            try
            {
                switch (parts[0])
                {
                    case "":
                        break;
                    case "quit":
                        return false;
                    case "back":
                        Activity.OnBackPressed();
                        break;
                    case "button":
                        AlertDialog.Tap(arg);
                        break;
                    case "toolbar":
                        ToolbarItem item = CurrentPage?.ToolbarItems.FirstOrDefault(t => t.Text == arg);
                        if (item == null) Console.WriteLine("[phone] no toolbar item " + arg);
                        else ((IMenuItemController)item).Activate();
                        break;
                    case "gps":
                        double[] v = arg.Split(' ').Select(x => double.Parse(x, CultureInfo.InvariantCulture)).ToArray();
                        ((GeolocatorImplementation)CrossGeolocator.Current).LastPosition = new Position { Longitude = v[0], Latitude = v[1], Accuracy = v[2] };
                        break;
                    case "grant":
                    case "deny":
                        Activity.OnRequestPermissionsResult(25, new[] { "android.permission.ACCESS_FINE_LOCATION" },
                            new[] { parts[0] == "grant" ? Content.PM.Permission.Granted : Content.PM.Permission.Denied });
                        break;
                    case "push":
                        string[] topic = arg.Split(' ', 2);
                        string[] msg = topic[1].Split('|');
                        var data = new Dictionary<string, string> { ["msg_topic"] = topic[0], ["msg_title"] = msg[0], ["msg_message"] = msg[1], ["msg_sent"] = msg[2] };
                        if (!Firebase.Messaging.FirebaseMessaging.Instance.Send(topic[0], data))
                            Console.WriteLine("[phone] not subscribed to " + topic[0]);
                        break;
                    case "offline":
                    case "online":
                        Net.ConnectivityManager.Online = parts[0] == "online";
                        break;
                    case "home":
                        Activity.PerformPause();
                        Activity.PerformStop();
                        break;
                    case "resume":
                        // Android calls onRestart before onStart when a stopped activity comes
                        // back; this stub goes straight to start and resume.
                        Activity.PerformStart();
                        Activity.PerformResume();
                        break;
                    case "wait":
                        Thread.Sleep(TimeSpan.FromSeconds(double.Parse(arg, CultureInfo.InvariantCulture)));
                        break;
                    default:
                        Webkit.WebView webView = CurrentWebView;
                        if (webView == null) Console.WriteLine("[phone] no page shown");
                        else webView.CallJavascriptInterface("jsBridge", "invokeAction", line);
                        break;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("[phone] " + line + ": " + (e.InnerException ?? e).Message);
            }
            Settle();
            return !Activity.IsDestroyed;
        }
    }
}
