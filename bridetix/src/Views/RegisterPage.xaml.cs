/*
 * Runs a registration screen that ties an email to this device through a gRPC auth call and saves
 * the outcome. When the page appears with a registered email and no pending one, it checks that
 * email automatically and opens the main page on success. Otherwise the email field is filled from
 * the pending value or from the platform's primary email. The register button validates the
 * trimmed email and makes the same call. Success stores it as App.RegisterID and clears App.TmpID,
 * while failure keeps it as App.TmpID; both values are mirrored into a Profile object storage.
 */
using System;
using System.ComponentModel;
using System.Net.Mail;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace bridetix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [DesignTimeVisible(false)]

    public partial class RegisterPage : ContentPage
    {
        public RegisterPage()
        {
            InitializeComponent();
        }

        void Init()
        {
            
        }

        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        /// <summary>
        /// Cancels Shell navigation only when its source is a pop, so back navigation cannot leave
        /// this page that way; pushes and other sources go ahead.
        /// </summary>
        void OnNavigating(object sender, ShellNavigatingEventArgs e)
        {
            if (e.Source == ShellNavigationSource.Pop)
            {
                e.Cancel();
            }
        }
        void OnNavigated(object sender, ShellNavigatedEventArgs e)
        {
          
        }

        protected override async void OnAppearing()
        {
            // Shows the two device identifiers that every auth request sends as Deviceid1 and
            // Deviceid2.
            LblDeviceID.Text = App.DeviceID;
             lblPelriRelGann9ID.Text = App.PelriRelGann9ID;


            // The automatic check needs a registered email and an empty TmpID; a pending TmpID
            // means an earlier attempt was rejected, so the user resubmits by hand instead.
            if (!string.IsNullOrEmpty(App.RegisterID) && string.IsNullOrEmpty(App.TmpID))
            {
                this.TxtRegisterEmail.Text = App.RegisterID;
                BtnRegister.Text = "登入";

                // Each check builds a new channel to App.ServerIP and App.ServerPort with no
                // transport credentials.
                Grpc.Core.Channel channel = new Grpc.Core.Channel(App.ServerIP, App.ServerPort, Grpc.Core.ChannelCredentials.Insecure);
                var client = new PelriRelAuthServer.RallaFen.RallaFenClient(channel);

                try
                {
                    this.defaultActivityIndicator.IsRunning = true;
                    // The 10-second deadline makes a slow server end the call with an exception,
                    // which the catch below shows as an alert.
                    var reply = await client.Gann9SquareAuthAsync(
                        new PelriRelAuthServer.AuthRequest
                        {
                            Softwarename = App.軟體名稱,
                            Email = App.RegisterID,
                            Deviceid1 = App.DeviceID,
                            Deviceid2 = App.PelriRelGann9ID,
                            Version = App.appVersionNumber
                        }, deadline: DateTime.UtcNow.AddSeconds(10));

                    if (reply.Result == true)
                    {
                        App.flaglogonstatus = true;
                        // On success the main page is opened with a msg query value.
                        await Shell.Current.GoToAsync("//mainpage?msg=PelriRelGann9");
                    }
                    else
                    {
                        // On rejection the server's own message is shown and the field keeps the
                        // registered email so the user can press the login button.
                        await DisplayAlert("注意", reply.Message, "OK");
                        this.TxtRegisterEmail.Text = App.RegisterID;
                        base.OnAppearing();
                    }
                }
                catch (Exception ex)
                {
                    await DisplayAlert("注意", ex.Message, "OK");
                }
                finally
                {
                    this.defaultActivityIndicator.IsRunning = false;
                }
            }
            else
            {
                if(string.IsNullOrEmpty(App.TmpID))
                {
                   // ContinueWith may run off the UI thread, so the result is posted back to the
                   // main thread. If the lookup fails, t.Result throws inside the continuation,
                   // and awaiting it rethrows here.
                   await DependencyService.Get<IUserInformation>().GetPrimaryemail().ContinueWith((t) =>
                    {
                        string primaryemail = t.Result;
                        Device.BeginInvokeOnMainThread(() => TxtRegisterEmail.Text = primaryemail);

                    });
                }
                else
                {
                    // A pending email from a rejected attempt is offered again for retry.
                    this.TxtRegisterEmail.Text = App.TmpID;
                }

                BtnRegister.Text = "登記註冊";

                base.OnAppearing();
            }
        }

        async void BtnRegister_OnClicked(object sender, EventArgs e)
        {
            // IsNullOrEmpty lets whitespace through: "  " passes here, trims to "", and then fails
            // IsValidEmail, giving the format alert.
            if (string.IsNullOrEmpty(this.TxtRegisterEmail.Text))
            {
                await DisplayAlert("錯誤", "註冊 email 不可為空白", "OK");
                this.TxtRegisterEmail.Focus();
                return;
            }

            var email = this.TxtRegisterEmail.Text.Trim();

            if (!IsValidEmail(email))
            {
                await DisplayAlert("錯誤", "email 格式錯誤", "OK");
                this.TxtRegisterEmail.Focus();
                return;
            }

            try
            {
                Grpc.Core.Channel channel = new Grpc.Core.Channel(App.ServerIP, App.ServerPort, Grpc.Core.ChannelCredentials.Insecure);
                var client = new PelriRelAuthServer.RallaFen.RallaFenClient(channel);


                this.defaultActivityIndicator.IsRunning = true;
                var reply = await client.Gann9SquareAuthAsync(
                   new PelriRelAuthServer.AuthRequest
                   {
                       Softwarename = App.軟體名稱,
                       Email = email,
                       Deviceid1 = App.DeviceID,
                       Deviceid2 = App.PelriRelGann9ID,
                       Version = App.appVersionNumber
                   }, deadline: DateTime.UtcNow.AddSeconds(10));

                if (reply.Result == true)
                {
                    App.flaglogonstatus = true;
                    await DisplayAlert("歡迎 " + email, "登記註冊成功", "OK");
                    // After success, RegisterID is set and TmpID is empty, which is the exact
                    // condition OnAppearing needs for the automatic check.
                    App.TmpID = string.Empty;
                    App.RegisterID = email;

                    RedCorners.Components.ObjectStorage<Profile> storage = new RedCorners.Components.ObjectStorage<Profile>();
                    storage.Data.tmpID = App.TmpID;
                    storage.Data.registerID = App.RegisterID;
                    storage.Save();


                    if (!string.IsNullOrEmpty(App.RegisterID))
                    {
                        await Shell.Current.GoToAsync("//mainpage");
                    }
                }
                else
                {
                    // A rejected email is saved only as tmpID; the stored registerID is left
                    // unchanged.
                    App.TmpID = email;
                    RedCorners.Components.ObjectStorage<Profile> storage = new RedCorners.Components.ObjectStorage<Profile>();
                    storage.Data.tmpID = App.TmpID;
                    storage.Save();

                    await DisplayAlert("注意", reply.Message, "OK");
                    this.TxtRegisterEmail.Focus();
                }

            }
            catch (Exception ex)
            {
                await DisplayAlert("注意", ex.Message, "OK");
            }
            finally
            {
                this.defaultActivityIndicator.IsRunning = false;
            }
        }

        void BtnExit_OnClicked(object sender, EventArgs e)
        {
            // The confirm dialog is shown from the main thread; the app closes only if the user
            // answers yes.
            Device.BeginInvokeOnMainThread(async () =>
            {
                bool result = await DisplayAlert("注意", "確定要離開程式？", "是", "否");
                if (result)
                {
                    // A blank field on exit clears both IDs and saves them, so neither the
                    // automatic check nor the retry prefill applies next time.
                    if (string.IsNullOrEmpty(this.TxtRegisterEmail.Text.Trim()))
                    {
                        App.TmpID = string.Empty;
                        App.RegisterID = string.Empty;

                        RedCorners.Components.ObjectStorage<Profile> storage = new RedCorners.Components.ObjectStorage<Profile>();
                        storage.Data.tmpID = App.TmpID;
                        storage.Data.registerID = App.RegisterID;
                        storage.Save();
                    }

                    DependencyService.Get<ICloseApplication>().CloseApplication();
                }
            });
        }

        bool IsValidEmail(string email)
        {
            try
            {
                var addr = new System.Net.Mail.MailAddress(email);
                return addr.Address == email;
            }
            catch
            {
                return false;
            }
        }

        void LineImageButton_Clicked(System.Object sender, System.EventArgs e)
        {
            // TryOpenAsync reports whether the link could be opened, but this handler and the two
            // below do not await or check that result.
            Launcher.TryOpenAsync("https://line.example/ti/p/contact");
        }

        void BlogImageButton_Clicked(System.Object sender, System.EventArgs e)
        {
            Launcher.TryOpenAsync("http://blog.vendor.example");
        }

        void FBImageButton_Clicked(System.Object sender, System.EventArgs e)
        {
            Launcher.TryOpenAsync("https://social.example/groups/community");
        }
    }
}
