// Stand-in for the Android device: the app's context (its manifest, data folders and the
// activities it starts), permissions, settings and accounts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Content.PM;
using Android.Content.Res;

namespace Android.Content
{
    public class Context
    {
        internal static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";
        // The installed package: the manifest and resources that the head ships beside its code.
        internal static readonly XElement Manifest = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml")).Root;

        /// <summary>Every intent the app has started, in order.</summary>
        public static readonly List<Intent> StartedActivities = new List<Intent>();

        public string PackageName => (string)Manifest.Attribute("package");
        public PackageManager PackageManager { get; } = new PackageManager();
        public ContentResolver ContentResolver { get; } = new ContentResolver();
        public Resources Resources { get; } = new Resources();

        internal string DataDir => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), PackageName);

        /// <summary>
        /// Lives under the host's local application data folder in this stub rather than on
        /// external storage. A null type gives the base folder, as on Android.
        /// </summary>
        public Java.IO.File GetExternalFilesDir(string type)
        {
            var dir = Path.Combine(DataDir, "external", type ?? "");
            Directory.CreateDirectory(dir);
            return new Java.IO.File(dir);
        }

        /// <summary>
        /// No activity is started in this stub: the intent is only recorded and printed. Android
        /// would resolve and launch it, or throw ActivityNotFoundException when nothing matches.
        /// </summary>
        public virtual void StartActivity(Intent intent)
        {
            lock (StartedActivities)
                StartedActivities.Add(intent);
            Console.WriteLine($"[startActivity] {intent}");
        }
    }

    public class ContentResolver
    {
    }

    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 0x1,
        NewDocument = 0x80000,
        NewTask = 0x10000000,
    }

    public class Intent
    {
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ExtraStream = "android.intent.extra.STREAM";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        public Intent(string action) => Action = action;

        public string Action { get; }
        public string Type { get; private set; }
        public Android.Net.Uri Data { get; private set; }
        public ActivityFlags Flags { get; private set; }
        public Dictionary<string, object> Extras { get; } = new Dictionary<string, object>();

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public Intent SetType(string type)
        {
            Type = type;
            return this;
        }

        public Intent SetDataAndType(Android.Net.Uri data, string type)
        {
            Data = data;
            Type = type;
            return this;
        }

        public Intent PutExtra(string name, object value)
        {
            Extras[name] = value;
            return this;
        }

        public static Intent CreateChooser(Intent target, string title) =>
            new Intent(ActionChooser).PutExtra(ExtraIntent, target).PutExtra(ExtraTitle, title);

        public override string ToString() =>
            $"Intent {{ act={Action} typ={Type} dat={Data} flg={Flags} extras={{{string.Join(", ", Extras.Select(e => $"{e.Key}={e.Value}"))}}} }}";
    }
}

namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0,
    }

    public class PackageInfo
    {
        public string VersionName { get; internal set; }
        public int VersionCode { get; internal set; }
    }

    public class PackageManager
    {
        /// <summary>
        /// Any package but the app's own throws ArgumentException in this stub, where Android
        /// throws PackageManager.NameNotFoundException. The flags argument is ignored.
        /// </summary>
        public PackageInfo GetPackageInfo(string packageName, int flags)
        {
            var manifest = Context.Manifest;
            if (packageName != Android.App.Application.Context.PackageName)
                throw new ArgumentException("NameNotFoundException: " + packageName);
            return new PackageInfo
            {
                VersionName = (string)manifest.Attribute(Context.AndroidNs + "versionName"),
                VersionCode = (int)manifest.Attribute(Context.AndroidNs + "versionCode"),
            };
        }
    }
}

namespace Android.Content.Res
{
    public class Resources
    {
        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();
    }
}

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string GetAccounts = "android.permission.GET_ACCOUNTS";
        }
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public static class Secure
        {
            public const string AndroidId = "android_id";

            /// <summary>ANDROID_ID: a random hex number made once for the app on this device, then kept.</summary>
            public static string GetString(Android.Content.ContentResolver resolver, string name)
            {
                if (name != AndroidId)
                    return null;
                var file = Path.Combine(Android.App.Application.Context.DataDir, "android_id");
                if (!File.Exists(file))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(file));
                    File.WriteAllText(file, $"{Random.Shared.NextInt64():x16}");
                }
                return File.ReadAllText(file);
            }
        }
    }
}

namespace Android.Accounts
{
    public class Account
    {
        public Account(string name, string type)
        {
            Name = name;
            Type = type;
        }

        public string Name { get; }
        public string Type { get; }
    }

    /// <summary>The device's accounts, kept in a file beside the app's data.</summary>
    public class AccountManager
    {
        static string AccountsFile => Path.Combine(Android.App.Application.Context.DataDir, "accounts");

        public static AccountManager Get(Android.Content.Context context) => new AccountManager();

        /// <summary>
        /// This stub drops the password and userdata and does not check that the app owns an
        /// authenticator for the account type. Android enforces that check with a
        /// SecurityException.
        /// </summary>
        public bool AddAccountExplicitly(Account account, string password, Android.OS.Bundle userdata)
        {
            if (GetAccountsByType(account.Type).Any(a => a.Name == account.Name))
                return false;
            Directory.CreateDirectory(Path.GetDirectoryName(AccountsFile));
            File.AppendAllLines(AccountsFile, new[] { account.Type + "\t" + account.Name });
            return true;
        }

        public Account[] GetAccountsByType(string type) =>
            (File.Exists(AccountsFile) ? File.ReadAllLines(AccountsFile) : new string[0])
                .Select(line => line.Split('\t'))
                .Where(fields => fields[0] == type)
                .Select(fields => new Account(fields[1], fields[0]))
                .ToArray();
    }
}
