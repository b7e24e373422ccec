/*
 * Renders Android views into PNG byte arrays. Capture and CaptureScreenAsync draw the root decor
 * view of the activity stored by SetActivity, so SetActivity must be called before either of them.
 * CaptureScrollViewAsync instead resolves the native view behind a Xamarin.Forms view and paints a
 * background before drawing it. Each path sizes an ARGB_8888 bitmap to the view's current width
 * and height, draws into it through a Canvas, and compresses it to PNG in a MemoryStream. PNG is
 * lossless, so the differing quality arguments do not change the pixels.
 */
using System.IO;
using System.Threading.Tasks;
using Android.App;
using Android.Graphics;
using Android.Views;
using Plugin; 
using Xamarin.Forms.Platform.Android;
namespace bridetix.Droid
{ 
    public class ScreenshotService : IScreenshotService
    {
        /// <summary>
        /// Null until SetActivity runs; both root-view captures dereference it directly.
        /// </summary>
        private Activity _currentActivity;
        public void SetActivity(Activity activity) { _currentActivity = activity; }

        public byte[] Capture()
        {
            View contentView = _currentActivity.Window.DecorView.RootView;
            // Bitmap creation rejects a zero width or height, so the view must already be laid
            // out.
            using (Bitmap bitmap = Bitmap.CreateBitmap(contentView.Width, contentView.Height, Bitmap.Config.Argb8888))
            {
                Canvas canvas = new Canvas(bitmap);
                contentView.Draw(canvas);

                using (MemoryStream ms = new MemoryStream()) 
                {
                    bitmap.Compress(Bitmap.CompressFormat.Png, 90, ms);
                    return ms.ToArray();
                }           
            }
        }

        public async Task<byte[]> CaptureScreenAsync()
        {
            // Contains no await, so it does the whole capture synchronously on the calling thread.
            View contentView = _currentActivity.Window.DecorView.RootView;
            using (Bitmap bitmap = Bitmap.CreateBitmap(contentView.Width, contentView.Height, Bitmap.Config.Argb8888))
            {
                Canvas canvas = new Canvas(bitmap);
                contentView.Draw(canvas);

                using (MemoryStream ms = new MemoryStream())
                {
                    bitmap.Compress(Bitmap.CompressFormat.Png, 90, ms);
                	return ms.ToArray();
                }
            }
        }

        public async Task<byte[]> CaptureScrollViewAsync(Xamarin.Forms.View view)
        {
            // The Forms view needs an Android renderer attached, or there is no native view to
            // draw.
            var viewRenderer = view.GetRenderer();
            View contentView = viewRenderer.View;
            Bitmap bitmap = Bitmap.CreateBitmap(contentView.Width, contentView.Height, Bitmap.Config.Argb8888);
            Canvas canvas = new Canvas(bitmap);
            var drawable = contentView.Background;

            // A fill is drawn first so that areas the view leaves transparent become its
            // background or white instead of transparent pixels.
            if (drawable != null)
            {
                drawable.Draw(canvas);
            }
            else
            { 
                canvas.DrawColor(Android.Graphics.Color.White);
            }

            // Save and Restore keep any transform the view's Draw applies from outliving the call.
            canvas.Save();
            contentView.Draw(canvas);
            canvas.Restore();

            byte[] image;
            using (MemoryStream outputStream = new MemoryStream())
            {
                bitmap.Compress(Bitmap.CompressFormat.Png, 0, outputStream);
                image = outputStream.ToArray();
            }
            bitmap.Dispose();
            return image;
        }
    }
}
