/*
 * Covers the main page's calculation form and its matrix canvas after logging in through a saved
 * registration. It checks the range alerts on input and the request sent to BigScale. It also
 * checks the cells coloured from the reply, the error text when no server answers, the painted
 * spiral layout and the screenshot share. OpenMainPage hooks PaintSurface so every repaint lands
 * in painted. Cell then samples one cell of that bitmap by grid position.
 */
using System.IO;
using System.Linq;
using Android.Content;
using bridetix.Droid;
using bridetix.Views;
using PelriRelAuthServer;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xunit;

namespace bridetix.Tests
{
    public class MainPageTests
    {
        /// <summary>
        /// Colours the answered-calculation test expects on the cell of the returned line point
        /// (Hi) and of the base value (Lo).
        /// </summary>
        static readonly SKColor Hi = new SKColor(0, 250, 154), Lo = new SKColor(216, 190, 216);

        /// <summary>
        /// Tests set this to null before an action so that Until(painted != null) waits for the
        /// next repaint.
        /// </summary>
        SKBitmap painted;

        static AuthReply Accept(AuthRequest request) => new AuthReply { Result = true };

        // Logs in with a saved registration (the test's server accepts it), which opens the main page; every repaint of the matrix is kept.
        MainActivity OpenMainPage()
        {
            var activity = Phone.Start(data => Phone.SaveProfile("owner@example.com", null));
            Phone.UntilLoggedIn();
            // Each repaint replaces painted with a bitmap taken from a snapshot of the surface.
            Phone.Find<SKCanvasView>("CanvasView").PaintSurface += (sender, e) => painted = SKBitmap.FromImage(e.Surface.Snapshot());
            return activity;
        }

        /// <summary>
        /// Sets both fields, then clicks the one button labelled 推算; Single throws if there is not
        /// exactly one such button.
        /// </summary>
        static void Enter(string rings, string turningPoint)
        {
            Phone.Find<CustomEntry>("txt圈數").Text = rings;
            Phone.Find<CustomEntry>("txt轉折點").Text = turningPoint;
            ((IButtonController)Phone.All<Button>().Single(button => button.Text == "推算")).SendClicked();
        }

        static string Result => Phone.Find<Label>("txtResult").Text;

        // The colour in the top middle of a cell of the n x n matrix: clear of its number and of the lines.
        static SKColor Cell(SKBitmap bitmap, int n, int x, int y)
        {
            // Keeps a 2-pixel margin on each side. For a 1080-pixel bitmap and n = 19, size = 1076
            // / 19 ≈ 56.6, so cell (8, 8) is sampled at about (483, 458).
            var size = (bitmap.Width - 4f) / n;
            return bitmap.GetPixel((int)(2 + size * x + size / 2), (int)(2 + size * y + 3));
        }

        [Fact]
        public void Calculate_accepts_6_to_50_rings_and_a_turning_point_inside_the_matrix()
        {
            using var server = new LicenceServer(auth: Accept);
            OpenMainPage();
            // 5 and 51 lie just outside the 6 to 50 range and "x" is not a number; all three must
            // give the same alert.
            foreach (var rings in new[] { "5", "51", "x" })
            {
                Enter(rings, "1");
                Assert.Equal("圈數需為大於 5 小於 50 的數字", Phone.LastAlert);
            }
            // 0 and 170 are expected to fall outside the allowed turning points for 6 rings.
            foreach (var turningPoint in new[] { "0", "170" })
            {
                Enter("6", turningPoint);
                Assert.Equal("轉折點需為大於 0 小於 169 的數字", Phone.LastAlert);
            }
        }

        [Fact]
        public void An_answered_calculation_shows_the_message_and_colours_its_cells()
        {
            BigScaleRequest sent = null;
            // Records the request and answers with line point 3, base value 5 and check value 7.
            using var server = new LicenceServer(auth: Accept, bigScale: request =>
            {
                sent = request;
                return new BigScaleReply { Result = true, Message = "大數", Linepoints = { 3 }, Basevalue = 5, Checkvalue = 7 };
            });
            OpenMainPage();
            var toggle = Phone.Find<Xamlly.XamllyControls.Switch>("ToggleButton高低");
            ((TapGestureRecognizer)toggle.GestureRecognizers.Single()).SendTapped(toggle);
            // Cleared here so the wait below is met only by the repaint that follows the reply.
            painted = null;
            Enter("9", "100");

            Phone.Until(() => painted != null);
            // The message is followed by a newline in the result label.
            Assert.Equal("大數\n", Result);
            Assert.Equal(9, sent.Numofmatrix);
            Assert.Equal(100, sent.Keydata.Data);
            Assert.Equal(Keydata.Types.HiLowpositionType.Hi, sent.Keydata.Position);
            // In the spiral, 3 stands at (8, 8), 5 at (10, 8) and 7 at (10, 10).
            Assert.Equal(Hi, Cell(painted, 19, 8, 8));
            // The canvas is sampled as a 19 x 19 grid for 9 rings.
            Assert.Equal(Lo, Cell(painted, 19, 10, 8));
            Assert.Equal(SKColors.Magenta, Cell(painted, 19, 10, 10));
        }

        [Fact]
        public void A_calculation_without_a_server_shows_the_error()
        {
            // The using block ends after login, so the server is gone before Enter and the call
            // fails with gRPC status Unavailable.
            using (var server = new LicenceServer(auth: Accept))
                OpenMainPage();
            Enter("9", "100");

            Phone.Until(() => Result.Contains("StatusCode=\"Unavailable\""));
        }

        [Fact]
        public void On_appearing_the_matrix_fills_the_screen_width_and_paints_the_spiral()
        {
            using var server = new LicenceServer(auth: Accept);
            OpenMainPage();
            var canvas = Phone.Find<SKCanvasView>("CanvasView");
            // The canvas width is expected to equal 1080 pixels divided by a 2.625 density factor,
            // compared to one decimal place.
            Assert.Equal(1080 / 2.625, canvas.Width, 1);
            canvas.InvalidateSurface();

            var size = (painted.Width - 4f) / 19;
            Assert.Equal(SKColors.LightYellow, Cell(painted, 19, 12, 10));   // ring 3 is shaded
            Assert.Equal(SKColors.White, Cell(painted, 19, 11, 10));         // ring 2 is not
            // On the main diagonal, since x equals y; mirroring x to Width - 1 - p gives the point
            // on the other diagonal.
            var p = (int)(2 + size * 4.85f);
            Assert.Equal(SKColors.LightGreen, painted.GetPixel(p, p));                              // diagonal
            Assert.Equal(SKColors.LightGreen, painted.GetPixel(painted.Width - 1 - p, p));          // other diagonal
            // Two pixels into column 3 at half the matrix height, which lies on the centre line.
            Assert.Equal(SKColors.Red, painted.GetPixel((int)(2 + size * 3 + 2), (int)(2 + size * 19 / 2)));  // centre line
            // At the left edge on the border between rows 10 and 11, so a grid line is expected,
            // with red below 200.
            Assert.True(painted.GetPixel(2, (int)(2 + size * 10.5f)).Red < 200);                    // grid
            // Counts bluish pixels inside cell (11, 10); more than five means a number was drawn
            // there.
            var numberPixels = Enumerable.Range(0, (int)size).SelectMany(dx => Enumerable.Range(0, (int)size),
                (dx, dy) => painted.GetPixel((int)(2 + size * 11) + dx, (int)(2 + size * 10) + dy)).Count(c => c.Blue > 200 && c.Red < 100);
            Assert.True(numberPixels > 5);
        }

        [Fact]
        public void Share_writes_the_screenshot_png_and_opens_the_chooser_with_its_provider_uri()
        {
            using var server = new LicenceServer(auth: Accept);
            var activity = OpenMainPage();
            ((IMenuItemController)Shell.Current.CurrentPage.ToolbarItems.Single()).Activate();

            var chooser = Context.StartedActivities.Single();
            Assert.Equal(Intent.ActionChooser, chooser.Action);
            var share = (Intent)chooser.Extras[Intent.ExtraIntent];
            Assert.Equal(Intent.ActionSend, share.Action);
            Assert.Equal("image/*", share.Type);
            // The content URI from the file provider for tempfile.jpg in the download folder.
            Assert.Equal("content://com.companyname.bridetix.fileprovider/download/tempfile.jpg", share.Data.ToString());
            Assert.Same(share.Data, share.Extras[Intent.ExtraStream]);
            var file = Path.Combine(activity.GetExternalFilesDir(Android.OS.Environment.DirectoryDownloads).AbsolutePath, "tempfile.jpg");
            using var png = SKBitmap.Decode(file);
            var content = Phone.Find<ScrollView>("scv").Content;
            // The image is the whole scroll content scaled by 2.625, not just the part shown on
            // screen.
            Assert.Equal((int)(content.Width * 2.625), png.Width);
            Assert.Equal((int)(content.Height * 2.625), png.Height);
        }
    }
}
