/*
 * Shared entry point: the constructor reads a Profile through ObjectStorage and copies its
 * register and temporary IDs into static fields. It then fills the version and user-ID statics
 * from platform services before showing the Shell. These statics are process-wide state that other
 * code reads. IAppVersionAndBuild and IUserInformation must already be registered, or
 * DependencyService.Get returns null and the calls here throw.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace bridetix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        public static string DeviceID = string.Empty;
        public static string RegisterID = string.Empty;
        public static string TmpID = string.Empty;
        public static bool flaglogonstatus = false;
        public static string appVersionNumber = string.Empty;
        public static string PelriRelGann9ID = string.Empty;
        public static string 軟體名稱 = "PelriRelGann9";
        // The licence server; this machine unless set otherwise.
        public static string ServerIP = "localhost";
        public static int ServerPort = 50051;

        public App()
        {
            InitializeComponent();

            var storage = new RedCorners.Components.ObjectStorage<Profile>();
            RegisterID = storage.Data.registerID;
            TmpID = storage.Data.tmpID;

            appVersionNumber = DependencyService.Get<IAppVersionAndBuild>().GetVersionNumber();
            PelriRelGann9ID = DependencyService.Get<IUserInformation>().Id;

            MainPage = new AppShell();
        }
    }
}
