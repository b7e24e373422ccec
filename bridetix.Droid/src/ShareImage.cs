/*
 * Hands images or text to other apps through the Android share chooser. Both image overloads write
 * their bytes to one fixed file in the app-specific external Downloads folder: the string overload
 * downloads the bytes from the URL first, the byte overload takes them as given. Each then wraps
 * the file in a URI, attaches it to an ACTION_SEND intent and starts a chooser from the
 * application context. ShareToFriend sends plain text the same way without a file. All work runs
 * synchronously and the returned Task is already complete; any failure is printed and rethrown.
 */
using System;
using Android;
using Android.App;
using Android.Content;
using Android.OS;
using IO = Java.IO;
using System.IO;
using Android.Net;
using Android.Util;
using AndroidX.Core.Content;

namespace bridetix.Droid
{
    public class ShareImage : Activity, IShareImage
    {
        public System.Threading.Tasks.Task  Share(string url)
        {
            try
            { 
                Context context = global::Android.App.Application.Context;
                var dir = global::Android.OS.Environment.DirectoryDownloads;
                // The name is fixed, so each share overwrites the previous file.
                string myFilePath = global::System.IO.Path.Combine(context.GetExternalFilesDir(dir).AbsolutePath, "tempfile.jpg");

                global::System.IO.File.WriteAllBytes(myFilePath, GetBytes(url));
  
                var imageIntent = new Intent(Intent.ActionSend);
                Android.Net.Uri uri;
                IO.File imageFilePath = new IO.File(myFilePath);
                if (Build.VERSION.SdkInt < BuildVersionCodes.N)
                {
                    uri = Android.Net.Uri.FromFile(imageFilePath);
                }else
                {
                    // GetUriForFile throws unless a provider with this authority, the package name
                    // plus ".fileprovider", covers this path.
                    uri = FileProvider.GetUriForFile(context, context.PackageName + ".fileprovider", imageFilePath);
                } 
                // The application context is not an activity, so starting an activity from it
                // requires NewTask.
                imageIntent.AddFlags(ActivityFlags.NewTask);
                // Without the read grant the receiving app cannot open the content URI.
                imageIntent.AddFlags(ActivityFlags.GrantReadUriPermission);

                imageIntent.SetDataAndType(uri, @"image/*");
                imageIntent.PutExtra(Intent.ExtraStream, uri);
                var chooserIntent = Intent.CreateChooser(imageIntent, "選擇分享方式");
                // SetFlags replaces any flags on the chooser, so NewTask and the read grant are
                // set here again for the chooser itself.
                chooserIntent.SetFlags(ActivityFlags.NewDocument | ActivityFlags.GrantReadUriPermission | ActivityFlags.NewTask);
                context.StartActivity(chooserIntent);
            }
            catch (global::System.Exception ex)
            {
                Console.WriteLine(ex);
                // The new exception keeps only the message; the original type and stack trace are
                // visible only in the console output.
                throw new global::System.Exception(ex.Message);
            }
            // FromResult gives an already finished task, since the share was started synchronously
            // above.
            return System.Threading.Tasks.Task.FromResult(0);
        } 

        /// <summary>
        /// Same flow as the URL overload, except the bytes arrive from the caller.
        /// </summary>
        public System.Threading.Tasks.Task Share(byte[] bitmapData)
        {
            try
            {
                Context context = global::Android.App.Application.Context;
                var dir = global::Android.OS.Environment.DirectoryDownloads;
                string myFilePath = global::System.IO.Path.Combine(context.GetExternalFilesDir(dir).AbsolutePath, "tempfile.jpg");

                global::System.IO.File.WriteAllBytes(myFilePath, bitmapData);

                var imageIntent = new Intent(Intent.ActionSend);
                Android.Net.Uri uri;
                IO.File imageFilePath = new IO.File(myFilePath);
                if (Build.VERSION.SdkInt < BuildVersionCodes.N)
                {
                    uri = Android.Net.Uri.FromFile(imageFilePath);
                }
                else
                {
                    uri = FileProvider.GetUriForFile(context, context.PackageName + ".fileprovider", imageFilePath);
                }
                imageIntent.AddFlags(ActivityFlags.NewTask);
                imageIntent.AddFlags(ActivityFlags.GrantReadUriPermission);

                imageIntent.SetDataAndType(uri, @"image/*");
                imageIntent.PutExtra(Intent.ExtraStream, uri);
                var chooserIntent = Intent.CreateChooser(imageIntent, "選擇分享方式");
                chooserIntent.SetFlags(ActivityFlags.NewDocument | ActivityFlags.GrantReadUriPermission | ActivityFlags.NewTask);
                context.StartActivity(chooserIntent);
            }
            catch (global::System.Exception ex)
            {
                Console.WriteLine(ex);
                throw new global::System.Exception(ex.Message);
            }
            return System.Threading.Tasks.Task.FromResult(0);
        }

        /// <summary>
        /// WebClient.DownloadData blocks until the whole body arrives; network errors throw and are
        /// caught by the calling Share.
        /// </summary>
        public static byte[] GetBytes(string url) 
        {
            using (var webClient = new global::System.Net.WebClient()) 
            {
                return   webClient.DownloadData(url);
            }

        }

        /// <summary>
        /// No file or URI is involved; the message goes in as EXTRA_TEXT with a fixed subject.
        /// </summary>
        public System.Threading.Tasks.Task ShareToFriend(string message)
        {

            try
            {
                Context context = global::Android.App.Application.Context;
                var shareIntent = new Intent(Intent.ActionSend);
                shareIntent.AddFlags(ActivityFlags.NewTask);
                shareIntent.SetType("text/plain");
                shareIntent.AddFlags(ActivityFlags.NewDocument);
                shareIntent.PutExtra(Intent.ExtraSubject, "Cool");
                shareIntent.PutExtra(Intent.ExtraText, message);
                var chooserIntent = Intent.CreateChooser(shareIntent, "選擇分享方式");
                chooserIntent.SetFlags(ActivityFlags.NewDocument | ActivityFlags.GrantReadUriPermission | ActivityFlags.NewTask);
                context.StartActivity(chooserIntent);
            }
            catch (global::System.Exception ex)
            {
                Console.WriteLine(ex);
                throw new global::System.Exception(ex.Message);
            }
            return System.Threading.Tasks.Task.FromResult(0);
        }
    }
}
