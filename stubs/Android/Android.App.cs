// Stand-in for the Android device: activities, the application context and the way Android starts
// an activity.
using System;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Name { get; set; }
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
    }

    public class Activity : Context
    {
        public Window Window { get; } = new Window();

        public bool IsFinishing { get; private set; }

        public void FinishAffinity() => IsFinishing = true;

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        internal void PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);
    }

    public static class Application
    {
        public static Context Context { get; } = new Context();
    }

    /// <summary>Starts an activity as Android's launcher does: creates it, then OnCreate.</summary>
    public class Instrumentation
    {
        public virtual void CallActivityOnCreate(Activity activity, Bundle icicle) => activity.PerformCreate(icicle);
    }
}

namespace Android.OS
{
    public class Bundle
    {
    }

    public enum BuildVersionCodes
    {
        M = 23,
        N = 24,
        R = 30,
    }

    public static class Build
    {
        public static string Serial => "unknown";

        public static class VERSION
        {
            /// <summary>
            /// Fixed at R (30) in this stub, whereas on a device it is that device's API level.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.R;
        }
    }

    public static class Environment
    {
        public const string DirectoryDownloads = "Download";
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Android.Util
{
    public static class Log
    {
        /// <summary>
        /// Writes to standard error in this stub and always returns 0, while Android writes to
        /// logcat and returns the bytes written.
        /// </summary>
        public static int Warn(string tag, string msg)
        {
            Console.Error.WriteLine($"W/{tag}: {msg}");
            return 0;
        }
    }

    public class DisplayMetrics
    {
        /// <summary>
        /// Fixed at 1080 by 1920 pixels and density 2.625 in this stub; on a device these come from
        /// the real display.
        /// </summary>
        public int WidthPixels => 1080;
        public int HeightPixels => 1920;
        public float Density => 2.625f;
    }
}

namespace Java.IO
{
    public class File
    {
        public File(string path) => AbsolutePath = System.IO.Path.GetFullPath(path);

        public string AbsolutePath { get; }
    }
}

namespace Android.Net
{
    public class Uri
    {
        readonly string uri;

        Uri(string uri) => this.uri = uri;

        public static Uri Parse(string uriString) => new Uri(uriString);

        public static Uri FromFile(Java.IO.File file) => new Uri("file://" + file.AbsolutePath);

        public override string ToString() => uri;
    }
}
