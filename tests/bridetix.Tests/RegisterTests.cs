/*
 * Covers the register page. It checks what the page fills in, the automatic login from a saved
 * registration, and a refusal of that login. It also checks email validation before any server
 * call, and what is saved after an accepted or refused registration. Last come exiting with an
 * empty email and the URLs that the links and buttons open. Saved reads the profile afresh on each
 * access, so it shows what is stored now.
 */
using System.Linq;
using bridetix.Views;
using Android.Accounts;
using PelriRelAuthServer;
using RedCorners.Components;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace bridetix.Tests
{
    public class RegisterTests
    {
        static Profile Saved => new ObjectStorage<Profile>().Data;

        // Starts the app and waits, as a person would, until the page has filled in the email.
        static Android.App.Activity StartUnregistered(System.Action<string> beforeStart = null)
        {
            var activity = Phone.Start(beforeStart);
            Phone.Until(() => Email != null);
            return activity;
        }

        static string Email
        {
            get => Phone.Find<Entry>("TxtRegisterEmail").Text;
            set => Phone.Find<Entry>("TxtRegisterEmail").Text = value;
        }

        [Fact]
        public void Unregistered_the_page_shows_the_ids_and_the_google_account_or_the_saved_tmp_id()
        {
            // The Google account is added before the activity exists so the page can find it when
            // it fills in the email.
            StartUnregistered(data => AccountManager.Get(Android.App.Application.Context).AddAccountExplicitly(new Account("owner@gmail.com", "com.google"), null, null));
            Assert.Equal("owner@gmail.com", Email);
            Assert.Equal(App.PelriRelGann9ID, Phone.Find<Label>("lblPelriRelGann9ID").Text);
            Assert.Equal(App.DeviceID, Phone.Find<Label>("LblDeviceID").Text);
            Assert.Equal("登記註冊", Phone.Find<Button>("BtnRegister").Text);

            // A second Start within the test gets a new data folder holding only this saved
            // temporary id.
            StartUnregistered(data => Phone.SaveProfile(null, "earlier@example.com"));
            Assert.Equal("earlier@example.com", Email);
        }

        [Fact]
        public void A_saved_registration_logs_in_by_itself()
        {
            AuthRequest sent = null;
            // Keeps the request so the fields the app sent can be checked.
            using var server = new LicenceServer(auth: request => { sent = request; return new AuthReply { Result = true }; });
            Phone.Start(data => Phone.SaveProfile("owner@example.com", null));

            Phone.Until(() => Shell.Current.CurrentPage is MainPage);
            Assert.Equal("//mainpage", Phone.Route);
            Assert.True(App.flaglogonstatus);
            Assert.Equal("owner@example.com", sent.Email);
            Assert.Equal(App.PelriRelGann9ID, sent.Deviceid2);
            Assert.Equal("1.0", sent.Version);
            Assert.Equal("PelriRelGann9", sent.Softwarename);
        }

        [Fact]
        public void A_saved_registration_that_the_server_refuses_shows_its_message()
        {
            // The server refuses, so the app must stay on the register page and show the server's
            // message.
            using var server = new LicenceServer(auth: request => new AuthReply { Result = false, Message = "not licensed" });
            Phone.Start(data => Phone.SaveProfile("owner@example.com", null));

            Phone.Until(() => Forms.Alerts.Count > 0);
            Assert.Equal("not licensed", Phone.LastAlert);
            Assert.False(App.flaglogonstatus);
            Assert.Equal("//registerpage", Phone.Route);
        }

        [Fact]
        public void Register_refuses_an_empty_or_malformed_email_before_asking_the_server()
        {
            StartUnregistered();
            // No server runs in this test, so seeing the validation alerts proves the checks
            // happen before any call.
            Email = "";
            Phone.Click("BtnRegister");
            Assert.Equal("註冊 email 不可為空白", Phone.LastAlert);

            Email = "owner@";
            Phone.Click("BtnRegister");
            Assert.Equal("email 格式錯誤", Phone.LastAlert);
        }

        [Fact]
        public void An_accepted_registration_is_saved_and_opens_the_main_page()
        {
            // Only the exact address is accepted, so success with the padded input shows the email
            // was trimmed before sending.
            using var server = new LicenceServer(auth: request => new AuthReply { Result = request.Email == "new@example.com" });
            StartUnregistered();
            Email = " new@example.com ";
            Phone.Click("BtnRegister");

            Phone.Until(() => Shell.Current.CurrentPage is MainPage);
            Assert.Equal("//mainpage", Phone.Route);
            // Exactly one alert, the welcome, whose title carries the email.
            Assert.Equal("歡迎 new@example.com", Forms.Alerts.Single().Title);
            Assert.Equal("new@example.com", Saved.registerID);
            Assert.True(App.flaglogonstatus);
        }

        [Fact]
        public void A_refused_registration_keeps_the_email_as_tmp_id_and_shows_the_message()
        {
            using var server = new LicenceServer(auth: request => new AuthReply { Result = false, Message = "not licensed" });
            StartUnregistered();
            Email = "new@example.com";
            Phone.Click("BtnRegister");

            Phone.Until(() => Forms.Alerts.Count > 0);
            Assert.Equal("not licensed", Phone.LastAlert);
            // On refusal the email is kept as the temporary id and no registration id is written.
            Assert.Equal("new@example.com", Saved.tmpID);
            Assert.Null(Saved.registerID);
            Assert.Equal("//registerpage", Phone.Route);
        }

        [Fact]
        public void Exit_after_confirming_leaves_the_app_and_with_an_empty_email_clears_the_saved_ids()
        {
            // Start leaves AlertAnswer true, so the exit prompt is confirmed and the activity
            // finishes.
            var activity = StartUnregistered(data => Phone.SaveProfile(null, "earlier@example.com"));
            Email = "";
            Phone.Click("BtnExit");

            Assert.Equal("確定要離開程式？", Phone.LastAlert);
            // With the email empty, the saved temporary id and App.TmpID are both expected to
            // become empty strings.
            Assert.Equal("", Saved.tmpID);
            Assert.Equal("", App.TmpID);
            Assert.True(activity.IsFinishing);
        }

        [Fact]
        public void The_form_labels_and_the_community_buttons_open_their_urls()
        {
            Phone.Start();
            // No server or login is needed; every link label and then every image button on the
            // register page is tapped.
            foreach (var link in Phone.All<HyperlinkLabel>())
                ((TapGestureRecognizer)link.GestureRecognizers.Single()).SendTapped(link);
            foreach (var button in Phone.All<ImageButton>())
                ((IButtonController)button).SendClicked();

            // The order follows the two loops: all link labels first, then all image buttons, each
            // in tree order.
            Assert.Equal(new[] { "https://forms.example/purchase", "https://forms.example/support", "https://line.example/ti/p/contact", "http://blog.vendor.example", "https://social.example/groups/community" }, Launcher.Opened);
        }
    }
}
