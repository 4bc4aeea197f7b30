// The start, the host's part: gives the app its own data folder (the first argument, else
// ./phone-data), points both level addresses at the server that WALDBRAND_LEVEL_URL names, starts it on the
// stand-in phone and plays one action a line from standard input.
using System;
using System.IO;
using Android;
using Waldbrand;
using Waldbrand.Droid;

string home = Path.GetFullPath(args.Length > 0 ? args[0] : "phone-data");
Directory.CreateDirectory(Path.Combine(home, "Documents"));
Environment.SetEnvironmentVariable("HOME", home);
Vars.gUrlLevel = Environment.GetEnvironmentVariable("WALDBRAND_LEVEL_URL") ?? Vars.gUrlLevel;
Vars.gUrlLevel2 = Environment.GetEnvironmentVariable("WALDBRAND_LEVEL_URL") ?? Vars.gUrlLevel2;

var application = new MainApplication(IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer);
application.OnCreate();
Phone.Start(new MainActivity());

string line;
while ((line = Console.ReadLine()) != null && Phone.Do(line)) { }
