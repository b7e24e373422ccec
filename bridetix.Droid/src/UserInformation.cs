/*
 * Supplies a Google account name and a device identifier. GetPrimaryemail may start a GET_ACCOUNTS
 * permission request on Android M and later, then immediately reads accounts of type "com.google"
 * in the same call. GetDeviceID and Id share the id field: GetDeviceID stores the build serial and
 * then replaces it with ANDROID_ID, while Id returns any non-blank stored value and otherwise
 * computes one. Both async methods contain no await and complete synchronously.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Android;
using Android.Content;
using Android.Content.PM;
using Android.Provider;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Plugin.CurrentActivity;

namespace bridetix.Droid
{
    public class UserInformation :   IUserInformation
    {
        /// <summary>
        /// Cache for the identifier; a blank value makes Id recompute it.
        /// </summary>
        string id = string.Empty;

        public async Task<string> GetPrimaryemail()
        {
            var activity = CrossCurrentActivity.Current.Activity;
            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.M)
            {
                // A request starts only when the permission is missing and no rationale is
                // expected; RequestPermissions does not wait for the user's answer.
                if (AndroidX.Core.Content.ContextCompat.CheckSelfPermission(activity,
                    Android.Manifest.Permission.GetAccounts) != Permission.Granted &&
                    !ActivityCompat.ShouldShowRequestPermissionRationale(activity,
                    Android.Manifest.Permission.GetAccounts))
                    ActivityCompat.RequestPermissions(activity, new[] { Android.Manifest.Permission.GetAccounts }, 1);
            }

            var accounts = Android.Accounts.AccountManager.Get(activity).GetAccountsByType("com.google");
            // Returns the first Google account, or an empty string when none are visible.
            if (accounts.Length > 0)
                return accounts[0].Name;
            else
                return "";
        }

        public async Task<string> GetDeviceID()
        {

            // Stored first so that if reading ANDROID_ID throws, the serial is still returned.
            id = global::Android.OS.Build.Serial;

            try
            {
                Context context = global::Android.App.Application.Context;
               
                id = Settings.Secure.GetString(context.ContentResolver, Settings.Secure.AndroidId);
            }
            catch (Exception ex) 
            {
                global::Android.Util.Log.Warn("DeviceInfo", "Unable to get id: " + ex.ToString());
            }

            return id;
        }
        public string Id
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(id))
                {
                    return id;
                }

                // might be a device, returns it
                id = global::Android.OS.Build.Serial;
                
                // Blank, "unknown" or "0" serials count as unusable, and only then is ANDROID_ID
                // read.
                if (string.IsNullOrWhiteSpace(id) || id == "unknown" || id == "0")
                {
                    try
                    {
                        Context context = global::Android.App.Application.Context;
 
                        id = Settings.Secure.GetString(context.ContentResolver, Settings.Secure.AndroidId);
                    }
                    catch (Exception ex)
                    {
                        global::Android.Util.Log.Warn("DeviceInfo", "Unable to get id: " + ex.ToString());
                    }
                }
                 

                return id;
            }
        }
    }
}
