// Stand-in for the Android device: the AndroidX.Core and Plugin.CurrentActivity members that the
// head calls. Permissions are those the manifest asks for; the FileProvider maps files by the
// paths resource that the manifest names for its authority.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        /// <summary>
        /// Granted whenever the manifest lists the permission in this stub. On API 23 and later,
        /// Android also needs a runtime grant for dangerous permissions such as GET_ACCOUNTS.
        /// </summary>
        public static Permission CheckSelfPermission(Context context, string permission) =>
            Context.Manifest.Elements("uses-permission").Any(p => (string)p.Attribute(Context.AndroidNs + "name") == permission)
                ? Permission.Granted
                : Permission.Denied;
    }

    public static class FileProvider
    {
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
        {
            var provider = Context.Manifest.Descendants("provider").FirstOrDefault(p =>
                ((string)p.Attribute(Context.AndroidNs + "authorities")).Replace("${applicationId}", context.PackageName) == authority)
                ?? throw new ArgumentException("Couldn't find meta-data for provider with authority " + authority);
            var resource = ((string)provider.Element("meta-data").Attribute(Context.AndroidNs + "resource")).Replace("@xml/", "");
            var paths = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "res", "xml", resource + ".xml")).Root;
            foreach (var path in paths.Elements("external-files-path"))
            {
                var root = Path.Combine(context.GetExternalFilesDir(null).AbsolutePath, (string)path.Attribute("path") ?? "");
                var relative = Path.GetRelativePath(root, file.AbsolutePath);
                if (!relative.StartsWith(".."))
                    return Android.Net.Uri.Parse($"content://{authority}/{(string)path.Attribute("name")}/{relative}");
            }
            throw new ArgumentException("Failed to find configured root that contains " + file.AbsolutePath);
        }
    }
}

namespace AndroidX.Core.App
{
    public static class ActivityCompat
    {
        public static bool ShouldShowRequestPermissionRationale(Activity activity, string permission) => false;

        /// <summary>
        /// Only prints the names in this stub: no dialog appears and no result is delivered.
        /// Android reports the outcome through OnRequestPermissionsResult.
        /// </summary>
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode) =>
            Console.WriteLine($"[requestPermissions] {string.Join(", ", permissions)}");
    }
}

namespace Plugin.CurrentActivity
{
    public static class CrossCurrentActivity
    {
        public static CurrentActivity Current { get; } = new CurrentActivity();
    }

    public class CurrentActivity
    {
        public Activity Activity { get; set; }

        public void Init(Activity activity, Bundle bundle) => Activity = activity;
    }
}
