/*
 * Runs the about page once from start to finish. It logs in with a saved registration against a
 * local server that accepts every login, then opens the third flyout item. It checks the version
 * and id labels, then the share intent, then the form link. Last, it checks that reset returns to
 * the register page with the email moved from the registration into the temporary id.
 */
using System.Linq;
using Android.Content;
using bridetix.Views;
using PelriRelAuthServer;
using RedCorners.Components;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace bridetix.Tests
{
    public class AboutPageTests
    {
        [Fact]
        public void About_shows_the_ids_shares_opens_the_form_and_resets_the_registration()
        {
            using var server = new LicenceServer(auth: request => new AuthReply { Result = true });
            Phone.Start(data => Phone.SaveProfile("owner@example.com", null));
            Phone.UntilLoggedIn();
            ((IShellController)Shell.Current).OnFlyoutItemSelected(Shell.Current.Items[2]);
            // Polls rather than asserting at once, because the page switch is waited for, and
            // Phone.Until throws after 15 seconds if it never happens.
            Phone.Until(() => Shell.Current.CurrentPage is AboutPage);

            Assert.Equal("1.0", Phone.Find<Label>("LblVersion").Text);
            Assert.Equal(App.DeviceID, Phone.Find<Label>("lblDeviceID").Text);
            Assert.Equal(App.PelriRelGann9ID, Phone.Find<Label>("lblPelriRelGann9ID").Text);
            Assert.Equal("owner@example.com", Phone.Find<Label>("lblRegister").Text);

            Phone.Click("BtnShareToFriend");
            // Phone.Start cleared StartedActivities, so Single expects exactly one started
            // activity from the share click: a chooser whose ExtraIntent holds the text intent.
            var share = (Intent)Context.StartedActivities.Single().Extras[Intent.ExtraIntent];
            Assert.Equal("text/plain", share.Type);
            Assert.StartsWith("PelriRel甘氏矩陣大數推算!", (string)share.Extras[Intent.ExtraText]);

            Phone.Click("Btn填寫問題表單");
            // Launcher.Opened was also cleared by Start, so only the form click may have opened a
            // URL.
            Assert.Equal("https://forms.gle/example", Launcher.Opened.Single());

            Phone.Click("BtnReset");
            Phone.Until(() => Shell.Current.CurrentPage is RegisterPage);
            // A new ObjectStorage reads the profile as now saved, so the check sees what the reset
            // wrote rather than a copy held by the page.
            var saved = new ObjectStorage<Profile>().Data;
            Assert.Equal("owner@example.com", saved.tmpID);
            Assert.Equal("", saved.registerID);
            Assert.Equal("owner@example.com", Phone.Find<Entry>("TxtRegisterEmail").Text);
        }
    }
}
