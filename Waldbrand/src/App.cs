/*
 * Starts the app with ActivityMain inside a NavigationPage, which the pages' PushAsync and
 * PopAsync calls need, and copies each start, sleep and resume into Vars.gIsSleeping.
 */
using System;
using Xamarin.Forms;

namespace Waldbrand
{
    public class App : Xamarin.Forms.Application
    {
        public int start = 17;
        public App()
        {
            // The root page of your application
            var nav = new NavigationPage(new ActivityMain());

            MainPage = nav;
        }

        protected override void OnStart()
        {
            Vars.gIsSleeping = false;
        }

        protected override void OnSleep()
        {
            Vars.gIsSleeping = true;
        }

        protected override void OnResume()
        {
            Vars.gIsSleeping = false;
        }
    }
}
