// Stand-in for the Java bridge of Mono.Android: Java.Lang.Object and the Export attribute.
using System;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public Object() { }

        public Object(IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer) { }

        public void Dispose() { }
    }
}

namespace Java.Interop
{
    /// <summary>Names the method under which page script sees it.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class ExportAttribute : Attribute
    {
        public ExportAttribute(string name) { Name = name; }

        public string Name { get; }
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2 }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public class GeneratedEnumAttribute : Attribute { }

    /// <summary>Android's build fixes resource ids at run time; the stand-in's ids are constants.</summary>
    public static class ResourceIdManager
    {
        public static void UpdateIdValues() { }
    }
}

namespace Android.Util
{
    public static class Log
    {
        /// <summary>What the app logged, for the host and the tests.</summary>
        public static readonly System.Collections.Generic.List<string> Lines = new System.Collections.Generic.List<string>();

        public static int Debug(string tag, string msg)
        {
            string line = "D/" + tag + ": " + msg;
            lock (Lines) Lines.Add(line);
            Console.WriteLine("[log] " + line);
            return 0;
        }
    }
}
