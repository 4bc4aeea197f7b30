/*
 * Receives lifecycle callbacks for every activity in the process. Create, start and resume events
 * update CrossCurrentActivity, and destroying MainActivity closes the shared database connection.
 * Registration happens in OnCreate and is undone in OnTerminate.
 */
using System;

using Android.App;
using Android.Runtime;

using Plugin.CurrentActivity;

namespace Waldbrand.Droid
{
    [Application(Debuggable = false, Label = "Waldbrandgefahr Sachsen", Theme = "@style/AppThemeTranslucent")]
    public class MainApplication : Application, Application.IActivityLifecycleCallbacks
    {
        /// <summary>
        /// JNI constructor required when Android creates the Application instance.
        /// </summary>
        public MainApplication(IntPtr handle, JniHandleOwnership transfer)
          :base(handle, transfer)
        {}

        //========================================================================

        public override void OnCreate()
        {
            base.OnCreate();
            // Keeps CrossCurrentActivity pointed at the activity most recently created, started or
            // resumed.
            RegisterActivityLifecycleCallbacks(this);
        }

        //========================================================================

        public override void OnTerminate()
        {
            base.OnTerminate();
            // Android calls OnTerminate only in emulated process environments, so on a device the
            // callbacks stay registered for the whole process lifetime.
            UnregisterActivityLifecycleCallbacks(this);
        }

        //========================================================================

        public void OnActivityCreated(Activity activity, Android.OS.Bundle savedInstanceState)
        {
            CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivityDestroyed(Activity activity)
        {
            // Only destroying MainActivity closes the shared gDB connection. The messaging service
            // opens its own for each message.
            if (activity is MainActivity) {

                // Closes whichever connection was last stored in Vars.gDB.
                // MyFirebaseMessagingService may have replaced that connection after startup.
                Vars.gDB.Close();
                System.Diagnostics.Process.GetCurrentProcess().CloseMainWindow();
            }
        }

        /// <summary>
        /// Pausing or stopping leaves CrossCurrentActivity unchanged, so it still points at the
        /// last activity while the app is in the background.
        /// </summary>
        public void OnActivityPaused(Activity activity){}

        public void OnActivityResumed(Activity activity)
        {
            CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivitySaveInstanceState(Activity activity, Android.OS.Bundle outState){}

        public void OnActivityStarted(Activity activity)
        {
            // Started and resumed events both set the current activity, so returning to an
            // existing activity updates it too.
            CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivityStopped(Activity activity){}
    }
}
