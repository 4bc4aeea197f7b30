using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Android;
using Android.App;
using Waldbrand;
using Waldbrand.Droid;
using Xunit;
using Page = Xamarin.Forms.Page;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Waldbrand.Tests
{
    /// <summary>
    /// Each test is a fresh install on the stand-in phone: its own data folder, MainApplication,
    /// MainActivity. No timer fires in the middle of a test.
    /// </summary>
    public abstract class AppTest : IDisposable
    {
        protected readonly string Home = Path.Combine(Path.GetTempPath(), "waldbrand-test-" + Guid.NewGuid().ToString("N"));
        protected readonly MainApplication Application;
        protected MainActivity Activity;

        protected AppTest()
        {
            Directory.CreateDirectory(Path.Combine(Home, "Documents"));
            Environment.SetEnvironmentVariable("HOME", Home);
            Vars.gTimerGeoStart = Timeout.Infinite;
            Vars.gTimerLevelStart = Timeout.Infinite;
            Vars.gIsSleeping = false;
            Vars.gIsBusyLoadLevels = 0;
            Vars.gLastStreamingLevelLoad = new DateTime(2000, 1, 1);
            Vars.gLocLong = Vars.gLocLat = "";
            Vars.gPOI = "";
            Android.Net.ConnectivityManager.Online = true;
            ((Plugin.Geolocator.GeolocatorImplementation)Plugin.Geolocator.CrossGeolocator.Current).LastPosition = null;
            Application = new MainApplication(IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer);
            Application.OnCreate();
        }

        /// <summary>Starts MainActivity; answers the location notice if it comes; waits for the main page.</summary>
        protected void Launch()
        {
            Start();
            if (AlertDialog.Current != null)
            {
                AlertDialog.Tap("OK");
            }
            WaitFor(MainPageShown);
        }

        /// <summary>The main page reported "complete" and got its first scripts.</summary>
        protected bool MainPageShown() => Scripts().Contains("centerRegion();") && Scripts().Any(s => s.StartsWith("do_fancy(true"));

        protected void Start()
        {
            Activity = new MainActivity();
            Phone.Start(Activity);
        }

        /// <summary>Plays the host's action, then waits until the condition holds.</summary>
        protected void Do(string action, Func<bool> until = null)
        {
            Phone.Do(action);
            if (until != null) WaitFor(until);
        }

        /// <summary>The scripts the web view of the page of that class on the stack ran.</summary>
        protected List<string> Scripts(string page = "ActivityMain")
        {
            Page shown = Xamarin.Forms.Application.Current?.MainPage?.Navigation.NavigationStack.LastOrDefault(p => p.GetType().Name == page);
            var webView = Activity.WebViewOf(shown);
            if (webView == null) return new List<string>();
            lock (webView.Scripts) return webView.Scripts.ToList();
        }

        protected static string PageName => Func.getCurrentPageName();

        protected static Func.AppSystem Stored(string key) => Func.getAppSystemValue(Vars.gDB, key);

        protected static void WaitFor(Func<bool> condition, int milliseconds = 5000)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.ElapsedMilliseconds < milliseconds, "timed out waiting");
                Thread.Sleep(20);
            }
        }

        public virtual void Dispose()
        {
            // The app's async handlers may still be running: let them end before the next test's app starts.
            var watch = Stopwatch.StartNew();
            do Thread.Sleep(150);
            while ((ThreadPool.PendingWorkItemCount > 0 || Vars.gIsBusyLoadLevels != 0) && watch.ElapsedMilliseconds < 5000);
            if (Xamarin.Forms.Forms.IsInitialized && Xamarin.Forms.DependencyService.Get<I_func>() is Func_Droid func)
            {
                func.geoTimer?.Dispose();
                func.levelTimer?.Dispose();
            }
            Application.OnTerminate();
        }
    }
}
