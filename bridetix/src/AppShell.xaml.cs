/*
 * Hosts the app's Shell and decides what the hardware back button does. The constructor builds the
 * XAML-defined layout, then fetches a device ID from the platform's IUserInformation service and
 * stores it in App.DeviceID when the task finishes. OnBackButtonPressed tries its cases in order:
 * default back handling when the navigation stack holds any non-null entry, closing an open
 * flyout, a quit prompt on the register route before a register ID exists, a jump to //mainpage
 * for a logged-in user with no temporary ID, and otherwise the same quit prompt.
 */
using bridetix.Views;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Runtime.CompilerServices;
using System.Linq;

namespace bridetix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppShell : Xamarin.Forms.Shell
    {
        public AppShell()
        {
            InitializeComponent();
            // The ID is set in a task continuation, so App.DeviceID stays unset until that task
            // completes; the constructor does not wait for it.
            DependencyService.Get<IUserInformation>().GetDeviceID().ContinueWith(t => { App.DeviceID = t.Result; });
        }

         private void OnNavigating(object sender, ShellNavigatingEventArgs e)
        {
        }
        protected override bool OnBackButtonPressed()
        {
            // The first matching branch wins, so an open flyout is closed only when no page is
            // stacked, and the later checks run only when the flyout is shut.
            if (Application.Current.MainPage.GetType() == typeof(AppShell) &&
            Shell.Current.Navigation.NavigationStack.Where(x => x != null).Any()) //攔截有頁面在
            {
                return base.OnBackButtonPressed(); //有頁面堆疊可返回
            }
            else if (Shell.Current.FlyoutIsPresented)
            {
                Shell.Current.FlyoutIsPresented = false;
                return true;
            }
            else if (Application.Current.MainPage.GetType() == typeof(AppShell) &&
                      Shell.Current.CurrentItem.Route == "registerpage" && string.IsNullOrEmpty(App.RegisterID))
            {
                // Returning true consumes the back press at once; the alert runs later on the main
                // thread, and only a yes answer closes the app.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    var result = await DisplayAlert("注意", "確定要離開程式？", "是", "否");
                    if (result)
                    {
                        DependencyService.Get<ICloseApplication>().CloseApplication();
                    }
                });
                return true;
            }
            else if (Application.Current.MainPage.GetType() == typeof(AppShell) &&
                      Shell.Current.CurrentItem.Route != "mainpage" && !string.IsNullOrEmpty(App.RegisterID)
                      && string.IsNullOrEmpty(App.TmpID) && App.flaglogonstatus)
            {
                // Gotopage is async void, so navigation starts here but is not awaited before true
                // is returned.
                Gotopage("//mainpage");
                Shell.Current.FlyoutIsPresented = false;
                return true;
            }
            else
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    var result = await DisplayAlert("注意", "確定要離開程式？", "是", "否");
                    if (result)
                    {
                        DependencyService.Get<ICloseApplication>().CloseApplication();
                    }
                });
                return true;
            }
        }
       
        private async void Gotopage(string pagename)
        {
            await Shell.Current.GoToAsync(pagename);
        }
    }
}
