/*
 * Starts the Android side of the app: the activity initialises Xamarin.Essentials, the
 * current-activity plugin and Xamarin.Forms, registers the Android implementations that shared
 * code fetches through DependencyService, then loads the shared App. The activity registers itself
 * as the ICloseApplication singleton, so a close request from shared code ends in FinishAffinity
 * on this activity.
 */
using Android.App;
using Android.OS;
using Plugin.CurrentActivity;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace bridetix.Droid
{
    [Activity(Name = "bridetix.droid.MainActivity", Label = "bridetix", MainLauncher = true)]
    public class MainActivity : FormsAppCompatActivity, ICloseApplication
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            CrossCurrentActivity.Current.Init(this, savedInstanceState);
            Forms.Init(this, savedInstanceState);

            var screenshotService = new ScreenshotService();
            screenshotService.SetActivity(this);
            DependencyService.RegisterSingleton<IScreenshotService>(screenshotService);
            DependencyService.Register<IShareImage, ShareImage>();
            DependencyService.Register<IUserInformation, UserInformation>();
            DependencyService.Register<IAppVersionAndBuild, VersionAndBuild_Android>();
            DependencyService.RegisterSingleton<ICloseApplication>(this);

            // Has to follow the registrations, because App's constructor fetches the version and
            // user-information services straight away.
            LoadApplication(new App());
        }

        // A phone app has no main window to close: finishing its activities leaves the app.
        public void CloseApplication() => FinishAffinity();
    }
}
