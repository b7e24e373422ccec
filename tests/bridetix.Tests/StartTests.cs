/*
 * A fresh start with nothing saved opens on the register route, and App.DeviceID later becomes the
 * Android id, which PelriRelGann9ID matches.
 */
using Android.Provider;
using bridetix.Views;
using Xamarin.Forms;
using Xunit;

namespace bridetix.Tests
{
    public class StartTests
    {
        [Fact]
        public void Start_shows_the_register_tab_and_the_device_id_arrives()
        {
            var activity = Phone.Start();

            Assert.Equal("//registerpage", Phone.Route);
            Assert.IsType<RegisterPage>(Shell.Current.CurrentPage);
            var androidId = Settings.Secure.GetString(activity.ContentResolver, Settings.Secure.AndroidId);
            // Polled because Start resets DeviceID to empty and the app fills it in only after
            // starting.
            Phone.Until(() => App.DeviceID == androidId);
            Assert.Equal(androidId, App.PelriRelGann9ID);
            Assert.Equal("1.0", App.appVersionNumber);
        }
    }
}
