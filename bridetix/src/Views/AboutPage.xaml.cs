/*
 * Fills labels from static App values whenever the page appears and handles three buttons:
 * resetting registration by saving cleared IDs to Profile storage before routing to the register
 * page, opening an external form, and sharing a message through a platform share service.
 */
using System;
using System.ComponentModel;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace bridetix.Views
{
    [DesignTimeVisible(false)]
    public partial class AboutPage : ContentPage
    {
        public AboutPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            // Values are reread on every appearance, so changes made elsewhere show when the user
            // returns.
            LblVersion.Text = App.appVersionNumber;
            lblDeviceID.Text = App.DeviceID;
            lblPelriRelGann9ID.Text = App.PelriRelGann9ID;
            lblRegister.Text = App.RegisterID;
            base.OnAppearing();
        }

        private async void BtnReset_OnClicked(object sender, EventArgs e)
        {
            // The previous register ID is kept in TmpID; an empty ID clears TmpID as well.
            if (!string.IsNullOrEmpty(App.RegisterID))
            {
                App.TmpID = App.RegisterID;
            }
            else
            {
                App.TmpID = string.Empty;
            } 
            App.RegisterID = string.Empty;
            var storage = new RedCorners.Components.ObjectStorage<Profile>();
            storage.Data.tmpID = App.TmpID;
            storage.Data.registerID = App.RegisterID;
            // Saving happens before navigation, so the cleared state is stored first.
            storage.Save();
            await Shell.Current.GoToAsync("//registerpage");
        }

        private void Btn填寫問題表單_OnClicked(object sender, EventArgs e)
        {
            Launcher.TryOpenAsync("https://forms.gle/example");
        }

        private async void BtnShareToFriend_OnClicked(object sender, EventArgs e)
        {
            try
            {
                var message =
                    $@"PelriRel甘氏矩陣大數推算! 超好用的!!!{Environment.NewLine}這是依據台灣甘氏矩陣圖研究會所出版的 ""甘氏矩陣圖-新價格推算"" 一書所描述的大數推算準則來開發出的工具{Environment.NewLine}方便用來推算甘氏矩陣的大數推算{Environment.NewLine}快速準確的幫你做基數轉換推算{Environment.NewLine}並可用來確認波段高低點及預測大波段目標{Environment.NewLine}{Environment.NewLine}我幾乎每天都在用， 推薦你一起用喔~{Environment.NewLine}https://share.example/app";
                // Any exception from the share call is caught below and shown in an alert.
                await DependencyService.Get<IShareImage>().ShareToFriend(message);
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception);
                await this.DisplayAlert("Error",exception.Message , "OK");
            }
        }
    }
}
