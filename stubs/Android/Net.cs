// Stand-in for Android.Net, Android.Telephony and Android.Widget: connectivity (online unless the
// host switches it off), a GSM phone, toasts printed.
using System;
using System.Collections.Generic;

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string text;

        Uri(string text) { this.text = text; }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public string Scheme => text.Contains(':') ? text.Substring(0, text.IndexOf(':')) : null;

        public string SchemeSpecificPart => text.Substring(text.IndexOf(':') + 1);

        public override string ToString() => text;
    }

    public class NetworkInfo : Java.Lang.Object
    {
        public bool IsConnected => true;
    }

    public class ConnectivityManager : Java.Lang.Object
    {
        internal static readonly ConnectivityManager Instance = new ConnectivityManager();

        /// <summary>The host switches the phone's network off and on.</summary>
        public static bool Online { get; set; } = true;

        public NetworkInfo ActiveNetworkInfo => Online ? new NetworkInfo() : null;
    }
}

namespace Android.Telephony
{
    public enum PhoneType { None = 0, Gsm = 1 }

    public class TelephonyManager : Java.Lang.Object
    {
        public static TelephonyManager FromContext(Content.Context context) => new TelephonyManager();

        public PhoneType PhoneType => PhoneType.Gsm;
    }
}

namespace Android.Widget
{
    public enum ToastLength { Short = 0, Long = 1 }

    public class Toast : Java.Lang.Object
    {
        /// <summary>The texts the phone showed, for the host and the tests.</summary>
        public static readonly List<string> Shown = new List<string>();

        string text;

        public static Toast MakeText(Content.Context context, string text, ToastLength duration) => new Toast { text = text };

        public void Show()
        {
            lock (Shown) Shown.Add(text);
            Console.WriteLine("[toast] " + text);
        }
    }
}
