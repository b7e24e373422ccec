/*
 * Walks the Android back button through each state the shell can be in. Back pops a pushed page,
 * then closes an open flyout without any alert. From the about page it returns to the main page
 * without logging in again. On the main page it asks before leaving and finishes only when the
 * alert is answered yes. A fresh start without a saved profile then shows the same exit prompt on
 * the register page.
 */
using System.Threading.Tasks;
using bridetix.Views;
using PelriRelAuthServer;
using Xamarin.Forms;
using Xunit;

namespace bridetix.Tests
{
    public class AppShellTests
    {
        [Fact]
        public async Task Back_pops_closes_the_flyout_returns_to_the_main_page_or_asks_to_leave()
        {
            // Counts logins so the check after leaving the about page can show that returning to
            // the main page did not log in a second time.
            var logins = 0;
            using var server = new LicenceServer(auth: request => { logins++; return new AuthReply { Result = true }; });
            var activity = Phone.Start(data => Phone.SaveProfile("owner@example.com", null));
            // Phone.Start resets AlertAnswer to true, so this must come after Start for the first
            // exit prompt to be declined.
            Forms.AlertAnswer = false;
            Phone.UntilLoggedIn();

            await Shell.Current.Navigation.PushAsync(new ContentPage());
            // Two entries: the shell's root page plus the page just pushed.
            Assert.Equal(2, Shell.Current.Navigation.NavigationStack.Count);
            activity.OnBackPressed();
            Phone.Until(() => Shell.Current.Navigation.NavigationStack.Count == 1);

            Shell.Current.FlyoutIsPresented = true;
            activity.OnBackPressed();
            // Checked without polling, so closing the flyout is expected to happen within
            // OnBackPressed itself.
            Assert.False(Shell.Current.FlyoutIsPresented);
            Assert.Empty(Forms.Alerts);

            ((IShellController)Shell.Current).OnFlyoutItemSelected(Shell.Current.Items[2]);
            Phone.Until(() => Shell.Current.CurrentPage is AboutPage);
            activity.OnBackPressed();
            Phone.Until(() => Shell.Current.CurrentPage is MainPage);
            Assert.Equal(1, logins);
            Assert.Empty(Forms.Alerts);

            activity.OnBackPressed();
            Assert.Equal("確定要離開程式？", Phone.LastAlert);
            // The alert was answered no, so the activity must still be running.
            Assert.False(activity.IsFinishing);
            Forms.AlertAnswer = true;
            activity.OnBackPressed();
            Assert.True(activity.IsFinishing);

            // No profile is saved this time, so the app stays on the register page; the server
            // from the start of the test is still running.
            activity = Phone.Start();
            Forms.AlertAnswer = false;
            activity.OnBackPressed();
            Assert.Equal("確定要離開程式？", Phone.LastAlert);
            Assert.Equal("//registerpage", Phone.Route);
            Assert.False(activity.IsFinishing);
            Forms.AlertAnswer = true;
            activity.OnBackPressed();
            Assert.True(activity.IsFinishing);
        }
    }
}
