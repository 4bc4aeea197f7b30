// Stand-in for Plugin.Permissions and Plugin.CurrentActivity. Location is not granted until the
// user grants it; the user's answer comes through the activity's OnRequestPermissionsResult. Android
// shows a rationale after one denial, and stops asking after a second one. As on a phone, the
// answers belong to the app's installation: they are kept in its data folder.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions.Abstractions
{
    public enum Permission { Unknown, Location }

    public enum PermissionStatus { Denied, Disabled, Granted, Restricted, Unknown }
}

namespace Plugin.Permissions
{
    public class PermissionsImplementation
    {
        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();

        static string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "permissions.txt");

        /// <summary>Location's status and how often the user denied it.</summary>
        static (PermissionStatus status, int denials) Load()
        {
            if (!File.Exists(FilePath)) return (PermissionStatus.Denied, 0);
            string[] kept = File.ReadAllText(FilePath).Split(' ');
            return (Enum.Parse<PermissionStatus>(kept[0]), int.Parse(kept[1]));
        }

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission) => Task.FromResult(Load().status);

        public Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission)
        {
            var (status, denials) = Load();
            return Task.FromResult(status != PermissionStatus.Granted && denials == 1);
        }

        public void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
            var (status, denials) = Load();
            if (grantResults.Any(r => r == Android.Content.PM.Permission.Granted))
            {
                status = PermissionStatus.Granted;
            }
            else
            {
                status = PermissionStatus.Denied;
                denials++;
            }
            File.WriteAllText(FilePath, status + " " + denials);
        }
    }

    public static class CrossPermissions
    {
        public static PermissionsImplementation Current => PermissionsImplementation.Current;
    }
}

namespace Plugin.CurrentActivity
{
    public class CurrentActivityImplementation
    {
        public Android.App.Activity Activity { get; set; }
    }

    public static class CrossCurrentActivity
    {
        public static CurrentActivityImplementation Current { get; } = new CurrentActivityImplementation();
    }
}
