// Stand-in for the Android device: bitmaps and canvases drawn with SkiaSharp, and the views of the
// window; a view's Draw draws nothing, as no renderer runs here.
using System;
using System.IO;
using SkiaSharp;

namespace Android.Graphics
{
    public struct Color
    {
        internal SKColor Value;

        public static Color White => new Color { Value = SKColors.White };
    }

    public sealed class Bitmap : IDisposable
    {
        public enum Config
        {
            Argb8888,
        }

        public enum CompressFormat
        {
            Png,
        }

        internal readonly SKBitmap Pixels;

        Bitmap(int width, int height) => Pixels = new SKBitmap(width, height, SKColorType.Rgba8888, SKAlphaType.Premul);

        public static Bitmap CreateBitmap(int width, int height, Config config)
        {
            if (width <= 0 || height <= 0)
                throw new ArgumentException("width and height must be > 0");
            return new Bitmap(width, height);
        }

        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            using (var data = Pixels.Encode(SKEncodedImageFormat.Png, quality))
                data.SaveTo(stream);
            return true;
        }

        public void Dispose() => Pixels.Dispose();
    }

    public class Canvas
    {
        readonly SKCanvas canvas;

        public Canvas(Bitmap bitmap) => canvas = new SKCanvas(bitmap.Pixels);

        public void DrawColor(Color color) => canvas.Clear(color.Value);

        public int Save() => canvas.Save();

        public void Restore() => canvas.Restore();
    }
}

namespace Android.Graphics.Drawables
{
    public abstract class Drawable
    {
        public abstract void Draw(Android.Graphics.Canvas canvas);
    }
}

namespace Android.Views
{
    public class View
    {
        public int Width { get; internal set; }
        public int Height { get; internal set; }
        /// <summary>
        /// Always null in this stub; an Android view returns its background drawable when one is
        /// set.
        /// </summary>
        public Android.Graphics.Drawables.Drawable Background => null;
        public View RootView => this;

        /// <summary>
        /// Draws nothing in this stub, so the canvas keeps only what was drawn on it before. An
        /// Android view renders itself and its children.
        /// </summary>
        public void Draw(Android.Graphics.Canvas canvas)
        {
        }
    }

    public class Window
    {
        public View DecorView { get; } = new View
        {
            Width = Android.App.Application.Context.Resources.DisplayMetrics.WidthPixels,
            Height = Android.App.Application.Context.Resources.DisplayMetrics.HeightPixels,
        };
    }
}
