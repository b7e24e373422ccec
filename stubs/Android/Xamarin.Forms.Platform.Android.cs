// Stand-in for the Xamarin.Forms Android platform on the stand-in device. Forms.Init installs the
// platform services and shows every alert (printed, kept in Forms.Alerts, answered with
// Forms.AlertAnswer); LoadApplication does the renderer's part that Forms core lacks: it creates the
// Shell's current page with the first frame after the start (on another thread) and after
// every navigation, and lays it out at the display size, so pages appear and views have sizes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static readonly List<AlertArguments> Alerts = new List<AlertArguments>();
        public static bool AlertAnswer = true;

        public static bool IsInitialized { get; private set; }

        public static void Init(global::Android.Content.Context activity, global::Android.OS.Bundle bundle)
        {
            if (IsInitialized)
                return;
            IsInitialized = true;
            Device.PlatformServices = new PlatformServices();
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            MessagingCenter.Subscribe<Page, AlertArguments>(Alerts, "Xamarin.SendAlert", (page, alert) =>
            {
                lock (Alerts)
                    Alerts.Add(alert);
                Console.WriteLine($"[alert] {alert.Title}: {alert.Message} [{alert.Accept}/{alert.Cancel}]");
                alert.SetResult(AlertAnswer);
            });
        }

        class SystemResourcesProvider : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        class PlatformServices : IPlatformServices
        {
            static readonly double[] NamedSizes = { 14, 10, 14, 17, 22, 16, 96, 24, 16, 12 };

            public bool IsInvokeRequired => false;
            public OSAppTheme RequestedTheme => OSAppTheme.Light;
            public string RuntimePlatform => Device.Android;

            // The stand-in has no message loop: the caller's thread is the main thread.
            public void BeginInvokeOnMainThread(Action action) => action();

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => NamedSizes[(int)size];

            public Color GetNamedColor(string name) => Color.Default;

            /// <summary>
            /// Ticks on a thread-pool thread in this stub, not on the UI thread as on Android, so
            /// the callback can run alongside other work.
            /// </summary>
            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Timer timer = null;
                timer = new Timer(_ =>
                {
                    if (!callback())
                        timer.Dispose();
                }, null, interval, interval);
            }

            public void QuitApplication()
            {
            }

            // Text views take about 0.6 em a character on one line; other views a 40 dp square.
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
            {
                var text = (view as Label)?.Text ?? (view as Button)?.Text ?? (view as Entry)?.Text ?? (view as Entry)?.Placeholder;
                var size = new Size(text == null ? 40 : text.Length * 8.4 + 16, 40);
                return new SizeRequest(new Size(Math.Min(size.Width, widthConstraint), Math.Min(size.Height, heightConstraint)));
            }

            /// <summary>
            /// In this stub, the ticker, hashing, streams, isolated storage and URI opening all
            /// throw NotSupportedException. The Android platform implements each of these.
            /// </summary>
            public Ticker CreateTicker() => throw new NotSupportedException();

            public string GetHash(string input) => throw new NotSupportedException();

            public string GetMD5Hash(string input) => throw new NotSupportedException();

            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();

            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

            public void OpenUriAction(Uri uri) => throw new NotSupportedException();
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        /// <summary>
        /// Only Shell main pages work in this stub, because any other MainPage throws
        /// InvalidCastException in the cast below. The Android platform shows any page.
        /// </summary>
        protected void LoadApplication(Application application)
        {
            var shell = (Shell)application.MainPage;
            shell.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(Shell.CurrentState))
                    ShowCurrentPage(shell);
            };
            // As on Android, the first page comes with the first frame, a vsync (16 ms) after OnCreate.
            new Thread(() =>
            {
                Thread.Sleep(16);
                ShowCurrentPage(shell);
            }).Start();
        }

        /// <summary>
        /// The result of SendBackButtonPressed is ignored in this stub. On Android, an unhandled
        /// back press falls through to the activity's default and finishes it.
        /// </summary>
        public void OnBackPressed() => Application.Current.MainPage.SendBackButtonPressed();

        static void ShowCurrentPage(Shell shell)
        {
            var page = ((IShellContentController)shell.CurrentItem.CurrentItem.CurrentItem).GetOrCreateContent();
            shell.IsPlatformEnabled = true;
            Enable(page);
            var metrics = global::Android.App.Application.Context.Resources.DisplayMetrics;
            page.Layout(new Rectangle(0, 0, metrics.WidthPixels / metrics.Density, metrics.HeightPixels / metrics.Density));
        }

        static void Enable(Element element)
        {
            if (element is VisualElement visual)
                visual.IsPlatformEnabled = true;
            foreach (var child in ((IElementController)element).LogicalChildren)
                Enable(child);
        }
    }

    public interface IVisualElementRenderer
    {
        global::Android.Views.View View { get; }
    }

    public static class Platform
    {
        /// <summary>
        /// Makes a fresh renderer on each call in this stub, holding a bare view sized from the
        /// element. Android returns the one renderer attached to the element.
        /// </summary>
        public static IVisualElementRenderer GetRenderer(this VisualElement bindable) =>
            bindable.IsPlatformEnabled ? new Renderer(bindable) : null;

        class Renderer : IVisualElementRenderer
        {
            public Renderer(VisualElement element)
            {
                var density = global::Android.App.Application.Context.Resources.DisplayMetrics.Density;
                View = new global::Android.Views.View { Width = (int)(element.Width * density), Height = (int)(element.Height * density) };
            }

            public global::Android.Views.View View { get; }
        }
    }
}
