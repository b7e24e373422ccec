/*
 * Reads the app's own package info once at construction and returns its version name and version
 * code as strings.
 */
using Android.Content.PM;

namespace bridetix.Droid
{
    public class VersionAndBuild_Android : IAppVersionAndBuild
    {
        #region IAppVersionAndBuild implementation 
        private PackageInfo _appInfo; 
        public VersionAndBuild_Android()
        {      
            Android.Content.Context context = global::Android.App.Application.Context;
            _appInfo = context.PackageManager.GetPackageInfo(context.PackageName, 0);

        }
        public string GetVersionNumber()
        {
            return _appInfo.VersionName;
        }

        public string GetBuildNumber()
        {
            // The integer version code is converted to text, so code 12 becomes "12".
            return _appInfo.VersionCode.ToString();
        }
        #endregion
    }
}
