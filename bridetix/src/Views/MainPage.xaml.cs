/*
 * Draws a square number spiral on a SkiaSharp canvas and highlights cells taken from a gRPC reply.
 * The paint handler builds a matrix with side 2·圈數+1, numbered 1..n² clockwise outward from the
 * center. It shades every third ring, colors cells matching the line points, 確認點 and 轉折點, and then
 * draws the grid, diagonals, center cross and each number. The calculate button validates the ring
 * count and 轉折點 and sends them with a high/low flag. It stores the reply's values and colors in
 * fields, then invalidates the canvas so the paint handler redraws from them. The share button
 * captures the scroll view's content as an image and hands it to a platform share service.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.NetworkInformation;

using PelriRelAuthServer;

using grpc=global::Grpc.Core;

using SkiaSharp;
using SkiaSharp.Views.Forms;

using Xamarin.Essentials;
using Xamarin.Forms;


namespace bridetix.Views
{
    [DesignTimeVisible(false)]
    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// Both are set to the side length in the paint handler and are used there as loop bounds.
        /// </summary>
        private int cols;
        private int rows;

        /// <summary>
        /// Sizes the canvas as a square that fits the smaller screen dimension, and makes the
        /// scroll view 5 units taller than it.
        /// </summary>
        protected override async void OnAppearing()
        {
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                // On Android the display info is in physical pixels, so dividing by Density gives
                // layout units; e.g. 1080×2340 at density 3 gives a 360-unit square.
                var mainDisplayInfo = DeviceDisplay.MainDisplayInfo;
                var gridsize = Math.Min(mainDisplayInfo.Width, mainDisplayInfo.Height);

                CanvasView.HeightRequest = gridsize / mainDisplayInfo.Density;
                CanvasView.WidthRequest = gridsize /mainDisplayInfo.Density;
                scv.HeightRequest = gridsize / mainDisplayInfo.Density  + 5;
            }
            else
            {
                // Other platforms use the page's own size, which is already in layout units.
                var screenwidth = this.Width;
                var screenheight = this.Height;
                var gridsize = Math.Min(screenwidth, screenheight);
                CanvasView.HeightRequest = gridsize;
                CanvasView.WidthRequest = gridsize ;
                scv.HeightRequest = gridsize + 5;
            }
            txtResult.Text = $"歡迎使用 PelriRel 甘氏矩陣大數推算{Environment.NewLine}祝您操作順利，獲利滿滿";
        }
        /// <summary>
        /// Cell values returned as line points; the list is empty until a successful reply, so
        /// linedataColor is not used before then.
        /// </summary>
        private List<int> linedataList = new List<int>();
        /// <summary>
        /// 確認點 and 轉折點 start at 0, a value the spiral never holds because it is numbered from 1, so
        /// no cell is painted with the still-null basedataColor before the first reply.
        /// </summary>
        private int 確認點 = 0;
        private int 轉折點 = 0;
        /// <summary>
        /// 圈數 rings around the center give a side of 2·圈數+1; nbOfMatrix starts at 19 to match the
        /// default of 9 and is recomputed from 圈數 on each paint and button press.
        /// </summary>
        public int 圈數 = 9;    //default
        public int nbOfMatrix = 19;
        /// <summary>
        /// Chosen per reply: the high position pairs a green line color with a lavender base color,
        /// and the low position swaps them.
        /// </summary>
        SKPaint linedataColor;
        SKPaint basedataColor;
        SKPaint blackFillPaint = new SKPaint { Style = SKPaintStyle.Fill, Color = SKColors.Black };
        SKPaint whiteFillPaint = new SKPaint { Style = SKPaintStyle.Fill, Color = SKColors.White };
        SKPaint bgFillPaint = new SKPaint { Style = SKPaintStyle.Fill, Color = SKColors.LightYellow };
        SKPaint greenFillPaint = new SKPaint { Style = SKPaintStyle.Fill, Color = SKColors.PaleGreen};
        SKPaint linedatahiFillPaint = new SKPaint { Style = SKPaintStyle.Fill, Color = new SKColor(0, 250, 154) };
        SKPaint linedataloFillPaint = new SKPaint { Style = SKPaintStyle.Fill, Color =  new SKColor(216, 190, 216) };
        SKPaint basedatahiFillPaint = new SKPaint { Style = SKPaintStyle.Fill, Color = new SKColor(216, 190, 216) };
        SKPaint basedataloFillPaint = new SKPaint { Style = SKPaintStyle.Fill, Color = new SKColor(0, 250, 154) };
        SKPaint checkdataFillPaint = new SKPaint { Style = SKPaintStyle.Fill, Color = SKColors.Magenta }; //checkpoint
        private  SKPaint whiteStrokePaint = new SKPaint { Style = SKPaintStyle.Stroke, Color = SKColors.White, StrokeWidth = 1, StrokeCap = SKStrokeCap.Round, IsAntialias = true, };
        private  SKPaint blueStrokePaint = new SKPaint { Style = SKPaintStyle.Stroke, Color = SKColors.Blue, StrokeWidth = 1, StrokeCap = SKStrokeCap.Round, IsAntialias = true, };
        private  SKPaint blackStrokePaint = new SKPaint { Style = SKPaintStyle.Stroke, Color = SKColors.Black, StrokeWidth = 1, StrokeCap = SKStrokeCap.Round, IsAntialias = true, };
        private  SKPaint greenStrokePaint = new SKPaint { Style = SKPaintStyle.Stroke, Color = SKColors.LightGreen, StrokeWidth = 3, StrokeCap = SKStrokeCap.Round, IsAntialias = true, };
        private  SKPaint redStrokePaint = new SKPaint { Style = SKPaintStyle.Stroke, Color = SKColors.Red, StrokeWidth = 3, StrokeCap = SKStrokeCap.Round, IsAntialias = true, };
        public enum enum高低
        {
            高 = 0,
            低 = 1
        }


        private float cellSize;
        SKPaint textPaint = new SKPaint
        {
            StrokeWidth = 3,
            Color = SKColors.Blue
        };

        public MainPage()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Classifies cell (row y, column x) by the triangle that the two diagonals cut it into: 0
        /// is the center, 6 the main diagonal and 7 the anti-diagonal, then 1 left, 2 top, 3 right
        /// and 4 bottom, with rows growing downward.
        /// </summary>
        public int 取得Gann象限(int y, int x)
        {
            int i中心 = nbOfMatrix / 2;
            if (x == i中心 && y == i中心)
            {
                return 0;
            }
            else if (x == y)
            {
                return 6;
            }
            else if (x == nbOfMatrix - y - 1)
            {
                return 7;
            }
            else
            {
                // Tests the cell's midpoint against both diagonals: r > 0 means x > y, and l < 0
                // means x + y > nbOfMatrix - 1. E.g. with 19, x=18 and y=9 give r=9 and l=-9, so
                // the result is 3.
                float x0 = x + 0.5f;
                float y0 = y + 0.5f;
                //y=x
                float r = x0 + 0.0f - y0;
                //y=-x+19
                float l = x0 * -1 + nbOfMatrix - y0;
                if (0 == l || 0 == r)
                {
                    return 0;
                }
                else if (l < 0)
                {
                    if (r < 0)
                    {
                        return 4;
                    }
                    else
                        return 3; //SE
                }
                else if (r < 0)
                {
                    return 1; //NW
                }
                else
                    return 2;
            }
        }

        /// <summary>
        /// Center index for an odd side, the same value as nbOfMatrix/2.
        /// </summary>
        private int GetCenter()
        {
            return (nbOfMatrix - 1) / 2;
        }
        /// <summary>
        /// Returns the ring a cell lies on, counted outward from the center. In the left and right
        /// triangles the horizontal offset is larger, in the top and bottom triangles the vertical
        /// one, and on the diagonals they are equal, so the result equals max(dx, dy). E.g. side
        /// 19, row 2, column 5: top triangle, dy=7 and dx=4, so 7.
        /// </summary>
        private int CalcDistance(int nRow, int nCol)
        {
            int dx;
            int dy;
            int xCenter = GetCenter();
            int quadrant = 5;//default
            int retDistance = 0;

            int x = nCol;
            int y = nRow;

            if (x == xCenter && y == xCenter)
            {
                retDistance = 0;
                return retDistance;
            }

            dx = (x < xCenter) ? xCenter - x : (x - xCenter);
            dy = (y < xCenter) ? xCenter - y : (y - xCenter);

            quadrant = 取得Gann象限(nRow, nCol);
            switch (quadrant)
            {
                case 1:
                case 3:
                    retDistance = dx;
                    break;
                case 2:
                case 4:
                    retDistance = dy;
                    break;
                case 5:
                    break;
                case 6:
                case 7:
                    retDistance = dx;
                    break;
            }
            return retDistance;
        }
        /// <summary>
        /// Paints in layers, so later fills cover earlier ones: ring shading, line points, 確認點,
        /// 轉折點, then grid lines, diagonals, the center cross and the numbers on top.
        /// </summary>
        private void CanvasView_OnPaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {
            SKSurface surface = e.Surface;
            SKCanvas canvas = surface.Canvas;


            var width = 0;
            var height = 0;

            int viewMinDimension;
            // Android sizes from the surface's pixel size; other platforms use the page size and
            // also re-apply the size requests on every paint.
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                width = e.Info.Width;
                height = e.Info.Height;

                viewMinDimension = Math.Min(width, height);
            }
            else
            {
                var screenwidth = this.Width;
                var screenheight = this.Height;
                viewMinDimension = (int)Math.Min(screenwidth, screenheight);
                CanvasView.HeightRequest = viewMinDimension;
                CanvasView.WidthRequest = viewMinDimension;
                scv.HeightRequest = viewMinDimension + 5;
            }
            // The 2-unit margins leave gridSize = min - 4; e.g. 1080 pixels with 圈數 9 gives
            // 1076/19 ≈ 56.6 per cell.
            var marginX = 2;
            var marginY = 2;
            float gridSize = viewMinDimension - marginX - marginY;
            // Recomputes the side from 圈數 on every paint, so a ring count set by the button is
            // drawn even if no new reply arrived.
            cols = rows = nbOfMatrix = 2 * 圈數 + 1;
            cellSize = gridSize / rows; //將正方形邊分成n等份
            canvas.Scale(1f);
            canvas.Clear(SKColors.White);

            // In these loops col selects the vertical position and row the horizontal one,
            // matching the matrix's [vertical, horizontal] indexing; rectangles put row on x and
            // col on y.
            var intMatrix = BuildArrayL(2 * 圈數 + 1, 1);
            for (var col = 0; col < cols; col++)
            {
                for (var row = 0; row < rows; row++)
                {
                    var distance = this.CalcDistance(row, col);
                    // Shades rings 0, 3, 6 and so on; ring distance is symmetric, so passing (row,
                    // col) gives the same ring either way.
                    if (distance % 3 == 0)
                    {
                        var rc1 = SKRect.Create(marginX + cellSize * row, marginY + cellSize * col, cellSize, cellSize);
                        canvas.DrawRect(rc1, bgFillPaint);
                    }
                }
            }
            //線段數
            foreach (var linenum in linedataList)
            {
                // Each listed number is searched over the whole grid; numbers outside 1..n² match
                // nothing.
                for (var col = 0; col < cols; col++)
                {
                    for (var row = 0; row < rows; row++)
                    {
                        var val = intMatrix[col, row];
                        if (val == linenum)
                        {
                            var rc1 = SKRect.Create(marginX + cellSize * row, marginY + cellSize * col, cellSize, cellSize);
                            canvas.DrawRect(rc1, linedataColor);
                        }
                    }
                }
            }
            //檢查數
            bool boolfind =false;
            // Spiral values are unique, so the search stops at the first match and paints at most
            // one cell.
            for (var col = 0; col < cols; col++)
            {
                for (var row = 0; row < rows; row++)
                {
                    var val = intMatrix[col, row];
                    if (val == 確認點)
                    {
                        var rc3 = SKRect.Create(marginX + cellSize * row, marginY + cellSize * col, cellSize, cellSize);
                        canvas.DrawRect(rc3, checkdataFillPaint);
                        boolfind = true;
                        break;
                    }
                }
                if (boolfind)
                { 
                    break;
                }
            }
            
            //轉折點
            boolfind = false;
            // Painted after 確認點, so 轉折點's color wins if both name the same cell.
            for (var col = 0; col < cols; col++)
            {
                for (var row = 0; row < rows; row++)
                {
                    
                    var val = intMatrix[col, row];
                    if (val == 轉折點)
                    {
                        var rc1 = SKRect.Create(marginX + cellSize * row, marginY + cellSize * col, cellSize, cellSize);
                        canvas.DrawRect(rc1, basedataColor);
                        boolfind = true;
                        break;
                    }
                }
                if (boolfind)
                {
                    break;
                }
            }

            // Draws n+1 lines in each direction, which includes the outer border.
            for (var col = 0; col <= rows; col++)
            {
                canvas.DrawLine(marginX, (marginY + cellSize * col), marginX + cellSize * rows, marginY + cellSize * col, blackStrokePaint);
                canvas.DrawLine((marginX + cellSize * col), marginY, marginX + cellSize * col, marginY + cellSize * rows, blackStrokePaint);
            }
            // With an odd side, both diagonals and the red cross pass through the middle of the
            // center cell.
            canvas.DrawLine(marginX, marginY, marginX + gridSize, marginY + gridSize, greenStrokePaint);
            canvas.DrawLine(marginX + gridSize, marginY, marginX , marginY + gridSize, greenStrokePaint);

            canvas.DrawLine(marginX, marginY + gridSize / 2, marginX + gridSize, marginY + gridSize / 2, redStrokePaint);//Horiozntal
            canvas.DrawLine(marginX + gridSize / 2, marginY, marginX + gridSize / 2, marginY + gridSize, redStrokePaint);//Verticle

            // Scales the text so that "1234" spans 95% of a cell; measured width is proportional
            // to the current TextSize, so the result depends only on cellSize and not on earlier
            // paints.
            float textWidth = textPaint.MeasureText("1234");
            textPaint.TextSize = 0.95f * cellSize * textPaint.TextSize / textWidth;
            for (var col = 0; col < cols; col++)
            {
                for (var row = 0; row < rows; row++)
                {
                    var strval = intMatrix[col, row].ToString();
                    var textBounds = new SKRect();
                    textPaint.MeasureText(strval, ref textBounds);

                    // Bounds are relative to the baseline origin, so subtracting their midpoint
                    // puts the glyphs' visual center at the cell's center.
                    float xText = marginX + cellSize * row + cellSize / 2 - textBounds.MidX;
                    float yText = marginY + cellSize * col + cellSize / 2 - textBounds.MidY;

                    canvas.DrawText(strval, xText, yText, textPaint);
                }
            }
        }

        /// <summary>
        /// Fills an intSize square with startnum, startnum+interval and so on, spiralling outward
        /// from the center by moving left, up, right and down on screen with legs of length 1, 1,
        /// 2, 2, 3, 3 and so on. For size 3, drawn as rows: 3 4 5 / 2 1 6 / 9 8 7. Callers pass odd
        /// sizes.
        /// </summary>
        private int[,] BuildArrayL(int intSize, int startnum, int interval = 1)
        {
            int[,] intMatrix = new int[intSize, intSize];

            var intRowCenter = intSize / 2;
            // The column index starts one before the center because the first step moves it onto
            // the center cell, which receives startnum.
            var intColumCenter = intSize / 2 - 1;
            var boolRun = true;
            var interator = 0;
            var addnum = 0;


            while (boolRun == true)
            {
                for (int i = 0; i <= interator; i++)
                {
                    intColumCenter = intColumCenter + 1;//follow the lengthbsa
                    intMatrix[intColumCenter, intRowCenter] = addnum + startnum;
                    addnum = addnum + interval;
                }
                // On the first pass addnum equals interval because only the center has been
                // written, so the length is not raised and the next two legs have length 1.
                if (addnum != interval)
                {
                    interator = interator + 1;
                }
                // Once the length reaches intSize-1, it is stepped back so the final leg covers
                // the bottom row's remaining cells up to the bottom-left corner, and the loop ends
                // there.
                if (interator == intSize - 1)
                {
                    interator = interator - 1;
                    boolRun = false;
                }
                for (int i = 0; i <= interator; i++)
                {
                    intRowCenter = intRowCenter - 1;//follow the lengthbsa
                    intMatrix[intColumCenter, intRowCenter] = addnum + startnum;
                    addnum = addnum + interval;
                }
                if (boolRun == false) { break; }
                for (int i = 0; i <= interator; i++)
                {
                    intColumCenter = intColumCenter - 1;//follow the lengthbsa
                    intMatrix[intColumCenter, intRowCenter] = addnum + startnum;
                    addnum = addnum + interval;
                }
                // Together with the raise after the first leg, this lengthens the legs every two
                // turns.
                if (interator % 2 == 0)
                {
                    interator++;
                }
                for (int i = 0; i <= interator; i++)
                {
                    intRowCenter = intRowCenter + 1;//follow the lengthbsa
                    intMatrix[intColumCenter, intRowCenter] = addnum + startnum;
                    addnum = addnum + interval;
                }
            }
            return intMatrix;
        }

        /// <summary>
        /// TryParse rejects empty, non-integer or out-of-range text without throwing, and the Parse
        /// calls after it use the same default rules, so they will not throw.
        /// </summary>
        internal static bool IsNumeric(string strNum)
        {
            int value;
            return int.TryParse(strNum, out value);
        }

        /// <summary>
        /// Each validation failure shows an alert and returns before any network call.
        /// </summary>
        private async void btn推算_OnClicked(object sender, EventArgs e)
        {
            try
            {
                Keydata keydata = new Keydata();

                if (IsNumeric(txt圈數.Text) == false)
                {
                    await this.DisplayAlert("錯誤", "圈數需為大於 5 小於 50 的數字", "OK");
                    return;
                }
                // Accepts 6 through 50 inclusive.
                var tmp圈數 = Int32.Parse(txt圈數.Text);
                if (tmp圈數 <= 5 || tmp圈數 > 50)
                {
                    await this.DisplayAlert("錯誤", "圈數需為大於 5 小於 50 的數字", "OK");
                    return;
                }
                // 圈數 and nbOfMatrix change before the call, so a failed call still leaves the new
                // size for the next repaint, with highlights from the previous reply.
                圈數 = tmp圈數;
                nbOfMatrix = 2 * 圈數 + 1;
                // n² is the largest spiral value; e.g. 圈數 9 gives 19² = 361, so 轉折點 must be
                // between 1 and 361.
                int maxnum = (int)Math.Pow(nbOfMatrix,2);

                if (IsNumeric(txt轉折點.Text) == false)
                {
                    await this.DisplayAlert("錯誤", $"轉折點需為大於 0 小於 {maxnum} 的數字", "OK");
                    return;
                }
                var tmp轉折點 = Int32.Parse(txt轉折點.Text);
                if (tmp轉折點 < 1 || tmp轉折點 > maxnum)
                {
                    await this.DisplayAlert("錯誤", $"轉折點需為大於 0 小於 {maxnum} 的數字", "OK");
                    return;
                }
                keydata.Data = tmp轉折點;
                // Opens a new channel for each click and closes it once the reply arrives.
                grpc.Channel channel = new grpc.Channel(App.ServerIP, App.ServerPort, grpc.ChannelCredentials.Insecure);
                var client = new ECAuth.ECAuthClient(channel);
                // With the toggle on, the high position is sent, and it also selects the color
                // pair below.
                keydata.Position = ToggleButton高低.IsOn ? Keydata.Types.HiLowpositionType.Hi : Keydata.Types.HiLowpositionType.Lo;

                // Sends 圈數 rather than the side length; if no reply comes within 10 seconds, the
                // call throws and the catch below handles it.
                var reply = await client.BigScaleAsync(
                      new BigScaleRequest() { Softwarename = App.軟體名稱, Email = App.RegisterID, Deviceid1 = App.DeviceID, Numofmatrix = 圈數, Keydata = keydata },
                      new grpc::CallOptions(deadline: System.DateTime.UtcNow.AddSeconds(10)));
                await channel.ShutdownAsync();


                // A false result leaves the page unchanged and its message is not shown.
                if (reply.Result == true)
                {
                    txtResult.Text = reply.Message + Environment.NewLine;
                    linedataList = reply.Linepoints.ToList();
                    linedataColor = (keydata.Position == Keydata.Types.HiLowpositionType.Hi) ? linedatahiFillPaint : linedataloFillPaint;
                    basedataColor = (keydata.Position == Keydata.Types.HiLowpositionType.Hi) ? basedatahiFillPaint : basedataloFillPaint;
                    轉折點 = reply.Basevalue;
                    確認點 = reply.Checkvalue;
                    // The repaint reads the fields set just above, so the invalidation must come
                    // after them.
                    this.CanvasView.InvalidateSurface();
                }

            }
            catch (Exception ex)
            {
                // Parse, RPC and deadline failures all end here and are shown in the result box.
                txtResult.Text =  ex.Message + Environment.NewLine;
            }
        }
        /// <summary>
        /// Captures scv's content as image bytes through a platform service and shares them; a null
        /// capture shares nothing, and any error is logged and shown in an alert.
        /// </summary>
        async void shareClicked(object sender, EventArgs e)
        {
            try
            {
                byte[] bitmapData = await DependencyService.Get<IScreenshotService>().CaptureScrollViewAsync(scv.Content);

                if (bitmapData != null)
                {
                    await DependencyService.Get<IShareImage>().Share(bitmapData);
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                await DisplayAlert("Error", ex.Message, "OK");
            }
        }
    }
}
