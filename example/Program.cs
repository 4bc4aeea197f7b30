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
string levelUrl = Environment.GetEnvironmentVariable("WALDBRAND_LEVEL_URL");
if (levelUrl != null) Vars.gUrlLevel = Vars.gUrlLevel2 = levelUrl;

var application = new MainApplication(IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer);
application.OnCreate();
Phone.Start(new MainActivity());

string line;
while ((line = Console.ReadLine()) != null && Phone.Do(line)) { }
