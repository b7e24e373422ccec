// The platform part of Xamarin.Essentials for the stand-in device: the platform, its display, and a
// launcher that prints each URI it opens and keeps it in Launcher.Opened.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.OS;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        /// <summary>
        /// Does nothing in this stub; the real Init keeps the activity and tracks its lifecycle for
        /// later Essentials calls.
        /// </summary>
        public static void Init(Activity activity, Bundle bundle)
        {
        }
    }

    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        readonly string name;

        DevicePlatform(string name) => this.name = name;

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");

        public bool Equals(DevicePlatform other) => name == other.name;

        public override bool Equals(object obj) => obj is DevicePlatform other && Equals(other);

        public override int GetHashCode() => name?.GetHashCode() ?? 0;

        public override string ToString() => name;

        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.Equals(right);

        public static bool operator !=(DevicePlatform left, DevicePlatform right) => !left.Equals(right);
    }

    public static class DeviceInfo
    {
        public static DevicePlatform Platform => DevicePlatform.Android;
    }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density)
        {
            Width = width;
            Height = height;
            Density = density;
        }

        public double Width { get; }
        public double Height { get; }
        public double Density { get; }
    }

    public static class DeviceDisplay
    {
        public static DisplayInfo MainDisplayInfo
        {
            get
            {
                var metrics = Application.Context.Resources.DisplayMetrics;
                return new DisplayInfo(metrics.WidthPixels, metrics.HeightPixels, metrics.Density);
            }
        }
    }

    public static class Launcher
    {
        public static readonly List<string> Opened = new List<string>();

        public static Task OpenAsync(string uri)
        {
            lock (Opened)
                Opened.Add(uri);
            Console.WriteLine($"[launcher] {uri}");
            return Task.CompletedTask;
        }

        /// <summary>
        /// Always true in this stub, while the real launcher returns false when no app can open the
        /// URI.
        /// </summary>
        public static async Task<bool> TryOpenAsync(string uri)
        {
            await OpenAsync(uri);
            return true;
        }
    }
}
