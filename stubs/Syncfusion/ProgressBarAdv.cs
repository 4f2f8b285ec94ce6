// Stand-in for Syncfusion's ProgressBarAdv (Syncfusion.Windows.Forms.Tools), which can't be had here.
// A plain control that draws Value between Minimum and Maximum as a bar with its percentage;
// the appearance properties are stored and otherwise ignored.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms.Tools
{
  public enum ProgressBarBackgroundStyles { WindowsXP }
  public enum ProgressBarStyles { Button }
  public enum ProgressBarTextStyles { Percentage }

  public class ProgressBarAdv : Control, ISupportInitialize
  {
    int value;
    int maximum = 100;

    public ProgressBarAdv()
    {
      DoubleBuffered = true;
    }

    public int Minimum { get; set; }
    public int Maximum { get { return maximum; } set { maximum = value; Invalidate(); } }
    public int Value { get { return value; } set { this.value = value; Invalidate(); } }
    public int Step { get; set; }

    public Color BackGradientEndColor { get; set; }
    public Color BackGradientStartColor { get; set; }
    public ProgressBarBackgroundStyles BackgroundStyle { get; set; }
    public Color[] BackMultipleColors { get; set; }
    public bool BackSegments { get; set; }
    public BorderStyle BorderStyle { get; set; }
    public string CustomText { get; set; }
    public bool CustomWaitingRender { get; set; }
    public Image ForegroundImage { get; set; }
    public bool ForeSegments { get; set; }
    public Color GradientEndColor { get; set; }
    public Color GradientStartColor { get; set; }
    public Color[] MultipleColors { get; set; }
    public ProgressBarStyles ProgressStyle { get; set; }
    public int SegmentWidth { get; set; }
    public ProgressBarTextStyles TextStyle { get; set; }
    public bool ThemesEnabled { get; set; }
    public int WaitingGradientWidth { get; set; }

    public void BeginInit()
    {
    }

    public void EndInit()
    {
    }

    /// <summary>
    /// Only a flat bar with its percentage is drawn. ProgressStyle, TextStyle, CustomText, the
    /// gradient, segment and image settings and ThemesEnabled change nothing here, unlike
    /// Syncfusion's control, which draws with them.
    /// </summary>
    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
      double range = Math.Max(1, Maximum - Minimum);
      double share = Math.Min(1.0, Math.Max(0.0, (Value - Minimum) / range));
      e.Graphics.FillRectangle(Brushes.LightGray, ClientRectangle);
      e.Graphics.FillRectangle(Brushes.YellowGreen, 0, 0, (int)(Width * share), Height);
      e.Graphics.DrawRectangle(Pens.Gray, 0, 0, Width - 1, Height - 1);
      TextRenderer.DrawText(e.Graphics, (int)(share * 100) + " %", Font, ClientRectangle, ForeColor,
        TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
    }
  }
}
