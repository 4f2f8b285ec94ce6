/*
 * Records a video by composing each incoming sensor-array bitmap into a fixed-size white frame and
 * passing it to an external writer. Prepare stores the file name, Start applies the settings and
 * opens the writer, Add writes frames only while recording, and Stop returns to Idle. Each frame
 * holds the bitmap scaled by a whole-number factor. It may also hold a colour legend on its right
 * and a timestamp strip along the bottom. The scale factor and positions allow for both, so
 * SetLegend affects layout only after the next settings update, and settings resets are ignored
 * during recording.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using BranelorVideoCreator;
using Color = System.Drawing.Color;

namespace Branelor.CMOS.GuiTools{
  public class VideoCreator{
    public Branelor.CMOS.GuiTools.SettingsVideoCreator Settings{
      get { return settings; }
    }

    /// <summary>
    /// Lock object that keeps the writer settings and scale-factor update from overlapping.
    /// </summary>
    private object updateSettings = new object();

    public enum enState{
      Idle,
      Prepared,
      Recording,
    }
    public enState State { get; private set; }

    /// <summary>
    /// Whole-number magnification of each bitmap pixel, worked out for a fixed 65×65 grid.
    /// </summary>
    private int scaleFactor = 1;
    private const int columnCount = 65;
    private const int rowCount = 65;
    /// <summary>
    /// Height in pixels of the bottom strip kept free for the timestamp.
    /// </summary>
    private const int timeStampHeight = 30;

    private BranelorVideoCreator.VideoCreator writer;
    private SettingsVideoCreator settings;
    private string fileName = "";
    private Bitmap legendBitmap;
    private bool hasLegend;

    public VideoCreator(){
      settings = new SettingsVideoCreator("SettingsVideoControl");
      settings.EvtReset += OnSettingsReset;
      writer = new BranelorVideoCreator.VideoCreator(false);
      State = enState.Idle;
    }

    private void OnSettingsReset(object sender, SettingsVideoCreator.SettingsEventArgs e){
      // Ignored while recording, so the output format and layout stay the same for the whole file.
      if (State != enState.Recording){
        UpdateFromSettings();
      }
    }

    private void UpdateFromSettings(){
      lock (updateSettings){
        UpdateVideoCreatorSettings();
        UpdateScaleFactor();
      }
    }

    private void UpdateScaleFactor(){
      int frameWidthWithoutLegend = settings.FrameSize.Width;
      if (hasLegend){ frameWidthWithoutLegend -= legendBitmap.Width; }
      // Integer division. For an 800×600 frame with a 50-pixel legend and the timestamp shown:
      // (800−50)/65 = 11 and (600−30)/65 = 8, so the scale is 8. Frames under 65 pixels give 0.
      int columnWidth = frameWidthWithoutLegend / columnCount;

      int frameHeigthWithoutTimestamp = settings.FrameSize.Height;
      if (settings.ShowTimestamp){ frameHeigthWithoutTimestamp -= timeStampHeight; }
      int rowHeight = frameHeigthWithoutTimestamp / rowCount;

      scaleFactor = Math.Min(columnWidth, rowHeight);
    }

    private void UpdateVideoCreatorSettings(){
      writer.Settings.Format = settings.Format;
      writer.Settings.Codec = settings.Codec;
      writer.Settings.InputFrameRate = settings.InputFrameRate;
      writer.Settings.InputFrameRateDenom = 1;
      writer.Settings.OutputFrameRate = settings.OutputFrameRate;
      writer.Settings.OutputSize = settings.FrameSize;
    }

    public void SetLegend(string labelMin, string labelMax, List<Color> colorPalette){
      hasLegend = true;
      ColorMapLegend colorMapLegend = new ColorMapLegend();
      colorMapLegend.Create(colorPalette);
      colorMapLegend.LabelMin = labelMin;
      colorMapLegend.LabelMax = labelMax;
      // The legend is rendered as an opaque bitmap once and reused for every frame.
      colorMapLegend.BackColor = Color.White; // transparency is not supported by video creator
      colorMapLegend.Width = 50;
      // 70% of the frame height at the time of the call, e.g. 600 gives 420; a later frame size
      // change does not resize it.
      colorMapLegend.Height = (int)(settings.FrameSize.Height * 0.7);
      colorMapLegend.Refresh();

      legendBitmap?.Dispose();
      legendBitmap = new Bitmap(colorMapLegend.Width, colorMapLegend.Height);
      colorMapLegend.DrawToBitmap(legendBitmap, new Rectangle(0, 0, colorMapLegend.Width, colorMapLegend.Height));
      colorMapLegend.Dispose();
    }

    /// <summary>
    /// Ignored while recording, so the current file name cannot be replaced mid-recording.
    /// </summary>
    public void Prepare(string file){
      if (State != enState.Recording){
        fileName = file;
        State = enState.Prepared;
      }
    }

    public void Start(){
      // The settings are applied here so the scale factor accounts for the current legend and
      // timestamp option before the first frame.
      UpdateFromSettings();
      writer.Initialize(fileName);
      writer.Start();
      State = enState.Recording;
    }

    public void Add(Bitmap bm, long timeStamp){
      if (State == enState.Recording){
        // A fresh frame for each call, disposed once writer.Add returns.
        using (Bitmap bitmap = new Bitmap(settings.FrameSize.Width, settings.FrameSize.Height)){
          using (Graphics g = Graphics.FromImage(bitmap)){
            using (SolidBrush brush = new SolidBrush(Color.White)){
              g.FillRectangle(brush, 0, 0, settings.FrameSize.Width, settings.FrameSize.Height);
            }
            Point p = GetBitmapPosition(bm.Width, bm.Height);
            DrawBitmap(g, bm, p);
            if (hasLegend){ DrawLegend(g, p.X, scaleFactor * bm.Width); }
            if (settings.ShowTimestamp){ DrawTimestamp(g, timeStamp, p.X, scaleFactor * bm.Width); }
          }
          writer.Add(bitmap);
        }
      }
    }
    /// <summary>
    /// Centres the image, legend and timestamp as one block. With frame width 800, scale 8 and a
    /// 65-pixel bitmap: (800−520)/2 = 140, minus 25 for the legend, gives 115. The block then spans
    /// 115..685, and (800−570)/2 = 115.
    /// </summary>
    private Point GetBitmapPosition(int bitmapWidth, int bitmapHeight){
      int left = (settings.FrameSize.Width - scaleFactor * bitmapWidth) / 2;
      int top = (settings.FrameSize.Height - scaleFactor * bitmapHeight) / 2;

      if (hasLegend){ left -= legendBitmap.Width / 2; }
      if(settings.ShowTimestamp){ top -= timeStampHeight / 2; }

      return new Point(left, top);
    }

    private void DrawBitmap(Graphics g, Bitmap bm, Point location){
      // Nearest neighbour with a half-pixel offset makes each sensor a sharp scale×scale square,
      // with no blending or half-pixel shift at the edges.
      g.InterpolationMode = InterpolationMode.NearestNeighbor;
      g.PixelOffsetMode = PixelOffsetMode.Half;
      g.DrawImage(bm, new Rectangle(location.X, location.Y, scaleFactor * bm.Width, scaleFactor * bm.Height));
    }

    private void DrawLegend(Graphics g, int bitmapLeft, int bitmapWidth){
      int left = bitmapLeft + bitmapWidth;
      // Centred vertically and raised by the same half-strip as the image, so both line up.
      int top = (settings.FrameSize.Height - legendBitmap.Height) / 2;
      if (settings.ShowTimestamp){ top -= timeStampHeight / 2; }

      g.DrawImage(legendBitmap, new Rectangle(left, top, legendBitmap.Width, legendBitmap.Height));
    }

    private void DrawTimestamp(Graphics g, long timeStamp, int bitmapLeft, int bitmapWidth){
      string timeStampText = TimestampToString(timeStamp);
      var font = new Font(FontFamily.GenericSansSerif, 12.0f, FontStyle.Bold);
      g.TextRenderingHint = TextRenderingHint.AntiAlias;
      SizeF textSize = g.MeasureString(timeStampText, font);

      float left = bitmapLeft + (bitmapWidth - textSize.Width) / 2.0f;
      // Centres the text inside the bottom strip. For frame height 600 and text height 20: 600 −
      // 25 = 575, so the text spans 575..595 within the strip 570..600.
      float top = settings.FrameSize.Height - (timeStampHeight + textSize.Height) / 2.0f;

      using (SolidBrush brush = new SolidBrush(Color.Black)){
        g.DrawString(timeStampText, font, brush, new PointF(left, top));
      }
      font.Dispose();
    }

    /// <summary>
    /// Treats the value as microseconds, e.g. −1234567 gives seconds 1, milliseconds 234 and
    /// microseconds 567. That yields "-1:234:567   [s:ms:µs]"; seconds are not zero-padded.
    /// </summary>
    private static string TimestampToString(long timeStamp){
      bool timeStampIsNegative = (timeStamp < 0);
      timeStamp = Math.Abs(timeStamp);
      int s = (int)(timeStamp * 1e-6);
      timeStamp -= s * 1000000L;
      int ms = (int)(timeStamp * 0.001);
      timeStamp -= ms * 1000L;
      var str = $"{s}:{ms.ToString("000")}:{timeStamp.ToString("000")}   [s:ms:µs]";
      if (timeStampIsNegative){
        str = "-" + str;
      }
      return str;
    }

    public void Stop(){
      // The state is reset first, so Add calls that arrive from now on are skipped and no frames
      // reach the stopping writer.
      State = enState.Idle;
      writer.Stop();
    }
  }
}
