namespace Branelor.TChart.FastLine
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;

    using Branelor.FormsTools;
    using Branelor.TChart.FastLine.Properties;

    using Steema.TeeChart;

    public partial class FastLine
    {

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        private ToolStrip toolStripFastLine;
        internal ToolStripButton toolStripButtonYZoomIn;
        internal ToolStripButton toolStripButtonYZoomOut;
        private ToolStripButton toolStripButtonAdjustSignal;
        private ToolStripButton toolStripButtonStartStop;
        private ToolStripSeparator toolStripSeparatorXSpan;
        internal ToolStripNumericUpDown toolStripNumericUpDownPre;
        internal ToolStripNumericUpDown toolStripNumericUpDownPost;
        internal ToolStripNumericUpDown toolStripNumericUpDownXSpan;
        private ToolStripLabel toolStripLabelXSpanUnit;
        private ToolStripLabel toolStripLabelPre;
        private ToolStripLabel toolStripLabelPost;
        private ToolStripLabel toolStripLabelPreUnit;
        private ToolStripLabel toolStripLabelPostUnit;
        private ToolStripSeparator toolStripSeparatorStartStop;
        private ToolStripSeparator toolStripSeparatorPrePost;
        private ToolStripButton toolStripButtonExport;

        #region Component Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.toolStripFastLine = new System.Windows.Forms.ToolStrip();
            this.toolStripButtonAdjustSignal = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonYZoomIn = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonYZoomOut = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparatorXSpan = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripNumericUpDownXSpan = new Branelor.FormsTools.ToolStripNumericUpDown();
            this.toolStripLabelXSpanUnit = new System.Windows.Forms.ToolStripLabel();
            this.toolStripSeparatorPrePost = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripLabelPre = new System.Windows.Forms.ToolStripLabel();
            this.toolStripNumericUpDownPre = new Branelor.FormsTools.ToolStripNumericUpDown();
            this.toolStripLabelPreUnit = new System.Windows.Forms.ToolStripLabel();
            this.toolStripLabelPost = new System.Windows.Forms.ToolStripLabel();
            this.toolStripNumericUpDownPost = new Branelor.FormsTools.ToolStripNumericUpDown();
            this.toolStripLabelPostUnit = new System.Windows.Forms.ToolStripLabel();
            this.toolStripSeparatorStartStop = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButtonStartStop = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonExport = new System.Windows.Forms.ToolStripButton();
            this.tChart = new TChartWithMutex();
            this.toolStripFastLine.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStripFastLine
            // 
            this.toolStripFastLine.BackColor = System.Drawing.SystemColors.Control;
            this.toolStripFastLine.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.toolStripFastLine.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonAdjustSignal,
            this.toolStripButtonYZoomIn,
            this.toolStripButtonYZoomOut,
            this.toolStripSeparatorXSpan,
            this.toolStripNumericUpDownXSpan,
            this.toolStripLabelXSpanUnit,
            this.toolStripSeparatorPrePost,
            this.toolStripLabelPre,
            this.toolStripNumericUpDownPre,
            this.toolStripLabelPreUnit,
            this.toolStripLabelPost,
            this.toolStripNumericUpDownPost,
            this.toolStripLabelPostUnit,
            this.toolStripSeparatorStartStop,
            this.toolStripButtonStartStop,
            this.toolStripButtonExport});
            this.toolStripFastLine.Location = new System.Drawing.Point(0, 263);
            this.toolStripFastLine.Name = "toolStripFastLine";
            this.toolStripFastLine.Size = new System.Drawing.Size(521, 31);
            this.toolStripFastLine.TabIndex = 1;
            this.toolStripFastLine.Text = "toolStrip1";
            // 
            // toolStripButtonAdjustSignal
            // 
            this.toolStripButtonAdjustSignal.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonAdjustSignal.Image = global::Branelor.TChart.FastLine.Properties.Resources.AdjustSignal;
            this.toolStripButtonAdjustSignal.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.toolStripButtonAdjustSignal.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonAdjustSignal.Name = "toolStripButtonAdjustSignal";
            this.toolStripButtonAdjustSignal.Size = new System.Drawing.Size(28, 28);
            this.toolStripButtonAdjustSignal.Text = "toolStripButton1";
            this.toolStripButtonAdjustSignal.ToolTipText = "Adjust Signal";
            this.toolStripButtonAdjustSignal.Click += new System.EventHandler(this.OnToolStripButtonAdjustSignalClick);
            // 
            // toolStripButtonYZoomIn
            // 
            this.toolStripButtonYZoomIn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonYZoomIn.Image = global::Branelor.TChart.FastLine.Properties.Resources.ZoomIn;
            this.toolStripButtonYZoomIn.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.toolStripButtonYZoomIn.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonYZoomIn.Name = "toolStripButtonYZoomIn";
            this.toolStripButtonYZoomIn.Size = new System.Drawing.Size(28, 28);
            this.toolStripButtonYZoomIn.Text = "toolStripButton1";
            this.toolStripButtonYZoomIn.ToolTipText = "Zoom In";
            this.toolStripButtonYZoomIn.Click += new System.EventHandler(this.OnToolStripButtonYZoomIn);
            // 
            // toolStripButtonYZoomOut
            // 
            this.toolStripButtonYZoomOut.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonYZoomOut.Image = global::Branelor.TChart.FastLine.Properties.Resources.ZoomOut;
            this.toolStripButtonYZoomOut.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.toolStripButtonYZoomOut.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonYZoomOut.Name = "toolStripButtonYZoomOut";
            this.toolStripButtonYZoomOut.Size = new System.Drawing.Size(28, 28);
            this.toolStripButtonYZoomOut.Text = "toolStripButton1";
            this.toolStripButtonYZoomOut.ToolTipText = "Zoom Out";
            this.toolStripButtonYZoomOut.Click += new System.EventHandler(this.OnToolStripButtonYZoomOut);
            // 
            // toolStripSeparatorXSpan
            // 
            this.toolStripSeparatorXSpan.Name = "toolStripSeparatorXSpan";
            this.toolStripSeparatorXSpan.Size = new System.Drawing.Size(6, 31);
            // 
            // toolStripNumericUpDownXSpan
            // 
            this.toolStripNumericUpDownXSpan.DecimalPlaces = 0;
            this.toolStripNumericUpDownXSpan.Increment = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.toolStripNumericUpDownXSpan.Maximum = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.toolStripNumericUpDownXSpan.Minimum = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.toolStripNumericUpDownXSpan.Name = "toolStripNumericUpDownXSpan";
            this.toolStripNumericUpDownXSpan.Size = new System.Drawing.Size(41, 28);
            this.toolStripNumericUpDownXSpan.Text = "1";
            this.toolStripNumericUpDownXSpan.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.toolStripNumericUpDownXSpan.ValueChanged += new System.EventHandler(this.OnToolStripNumericUpDownXAxesValueChanged);
            // 
            // toolStripLabelXSpanUnit
            // 
            this.toolStripLabelXSpanUnit.Name = "toolStripLabelXSpanUnit";
            this.toolStripLabelXSpanUnit.Size = new System.Drawing.Size(12, 28);
            this.toolStripLabelXSpanUnit.Text = "s";
            // 
            // toolStripSeparatorPrePost
            // 
            this.toolStripSeparatorPrePost.Name = "toolStripSeparatorPrePost";
            this.toolStripSeparatorPrePost.Size = new System.Drawing.Size(6, 31);
            // 
            // toolStripLabelPre
            // 
            this.toolStripLabelPre.Name = "toolStripLabelPre";
            this.toolStripLabelPre.Size = new System.Drawing.Size(27, 28);
            this.toolStripLabelPre.Text = "Pre:";
            // 
            // toolStripNumericUpDownPre
            // 
            this.toolStripNumericUpDownPre.DecimalPlaces = 0;
            this.toolStripNumericUpDownPre.Increment = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.toolStripNumericUpDownPre.Maximum = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.toolStripNumericUpDownPre.Minimum = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.toolStripNumericUpDownPre.Name = "toolStripNumericUpDownPre";
            this.toolStripNumericUpDownPre.Size = new System.Drawing.Size(41, 28);
            this.toolStripNumericUpDownPre.Text = "1";
            this.toolStripNumericUpDownPre.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.toolStripNumericUpDownPre.ValueChanged += new System.EventHandler(this.OnToolStripNumericUpDownXAxesValueChanged);
            // 
            // toolStripLabelPreUnit
            // 
            this.toolStripLabelPreUnit.Name = "toolStripLabelPreUnit";
            this.toolStripLabelPreUnit.Size = new System.Drawing.Size(23, 28);
            this.toolStripLabelPreUnit.Text = "ms";
            // 
            // toolStripLabelPost
            // 
            this.toolStripLabelPost.Name = "toolStripLabelPost";
            this.toolStripLabelPost.Size = new System.Drawing.Size(36, 28);
            this.toolStripLabelPost.Text = " Post:";
            // 
            // toolStripNumericUpDownPost
            // 
            this.toolStripNumericUpDownPost.DecimalPlaces = 0;
            this.toolStripNumericUpDownPost.Increment = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.toolStripNumericUpDownPost.Maximum = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.toolStripNumericUpDownPost.Minimum = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.toolStripNumericUpDownPost.Name = "toolStripNumericUpDownPost";
            this.toolStripNumericUpDownPost.Size = new System.Drawing.Size(41, 28);
            this.toolStripNumericUpDownPost.Text = "1";
            this.toolStripNumericUpDownPost.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.toolStripNumericUpDownPost.ValueChanged += new System.EventHandler(this.OnToolStripNumericUpDownXAxesValueChanged);
            // 
            // toolStripLabelPostUnit
            // 
            this.toolStripLabelPostUnit.Name = "toolStripLabelPostUnit";
            this.toolStripLabelPostUnit.Size = new System.Drawing.Size(23, 28);
            this.toolStripLabelPostUnit.Text = "ms";
            // 
            // toolStripSeparatorStartStop
            // 
            this.toolStripSeparatorStartStop.Name = "toolStripSeparatorStartStop";
            this.toolStripSeparatorStartStop.Size = new System.Drawing.Size(6, 31);
            // 
            // toolStripButtonStartStop
            // 
            this.toolStripButtonStartStop.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonStartStop.Image = global::Branelor.TChart.FastLine.Properties.Resources.Stop;
            this.toolStripButtonStartStop.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.toolStripButtonStartStop.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonStartStop.Name = "toolStripButtonStartStop";
            this.toolStripButtonStartStop.Size = new System.Drawing.Size(28, 28);
            this.toolStripButtonStartStop.Text = "toolStripButton1";
            this.toolStripButtonStartStop.ToolTipText = "Start/Stop";
            this.toolStripButtonStartStop.Click += new System.EventHandler(this.OnToolStripButtonStartStopClick);
            // 
            // toolStripButtonExport
            // 
            this.toolStripButtonExport.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonExport.Image = global::Branelor.TChart.FastLine.Properties.Resources.Export;
            this.toolStripButtonExport.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.toolStripButtonExport.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonExport.Name = "toolStripButtonExport";
            this.toolStripButtonExport.Size = new System.Drawing.Size(28, 28);
            this.toolStripButtonExport.Text = "toolStripButton1";
            this.toolStripButtonExport.ToolTipText = "Export";
            this.toolStripButtonExport.Click += new System.EventHandler(this.OnToolStripButtonExportClick);
            // 
            // tChart
            // 
            this.tChart.Aspect.Orthogonal = false;
            this.tChart.Aspect.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            this.tChart.Aspect.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
            this.tChart.Aspect.View3D = false;
            this.tChart.Axes.Automatic = true;
            this.tChart.Axes.Bottom.AxisPen.Color = System.Drawing.Color.FromArgb(0, 0, 0);
            this.tChart.Axes.Bottom.Grid.Color = System.Drawing.Color.FromArgb(128, 128, 128);
            this.tChart.Axes.Bottom.Grid.Style = System.Drawing.Drawing2D.DashStyle.Dot;
            this.tChart.Axes.Bottom.Grid.Visible = true;
            this.tChart.Axes.Bottom.Labels.Font.Name = "Arial";
            this.tChart.Axes.Bottom.Ticks.Length = 2;
            this.tChart.Axes.Bottom.TicksInner.Color = System.Drawing.Color.FromArgb(0, 0, 0);
            this.tChart.Axes.Bottom.TicksInner.Visible = true;
            this.tChart.Axes.Bottom.Title.Font.Name = "Arial";
            this.tChart.Axes.Depth.Automatic = false;
            this.tChart.Axes.Depth.AutomaticMaximum = false;
            this.tChart.Axes.Depth.AutomaticMinimum = false;
            this.tChart.Axes.Depth.AxisPen.Color = System.Drawing.Color.FromArgb(0, 0, 0);
            this.tChart.Axes.Depth.Grid.Color = System.Drawing.Color.FromArgb(128, 128, 128);
            this.tChart.Axes.Depth.Grid.Style = System.Drawing.Drawing2D.DashStyle.Dot;
            this.tChart.Axes.Depth.Labels.Font.Name = "Arial";
            this.tChart.Axes.Depth.Maximum = 0.5;
            this.tChart.Axes.Depth.Minimum = -0.5;
            this.tChart.Axes.Depth.Ticks.Length = 2;
            this.tChart.Axes.Depth.TicksInner.Color = System.Drawing.Color.FromArgb(0, 0, 0);
            this.tChart.Axes.Depth.TicksInner.Visible = true;
            this.tChart.Axes.Depth.Title.Font.Name = "Arial";
            this.tChart.Axes.DepthTop.Automatic = false;
            this.tChart.Axes.DepthTop.AutomaticMaximum = false;
            this.tChart.Axes.DepthTop.AutomaticMinimum = false;
            this.tChart.Axes.DepthTop.AxisPen.Color = System.Drawing.Color.FromArgb(0, 0, 0);
            this.tChart.Axes.DepthTop.Grid.Color = System.Drawing.Color.FromArgb(128, 128, 128);
            this.tChart.Axes.DepthTop.Grid.Style = System.Drawing.Drawing2D.DashStyle.Dot;
            this.tChart.Axes.DepthTop.Labels.Font.Name = "Arial";
            this.tChart.Axes.DepthTop.Maximum = 0.5;
            this.tChart.Axes.DepthTop.Minimum = -0.5;
            this.tChart.Axes.DepthTop.Ticks.Length = 2;
            this.tChart.Axes.DepthTop.TicksInner.Color = System.Drawing.Color.FromArgb(0, 0, 0);
            this.tChart.Axes.DepthTop.TicksInner.Visible = true;
            this.tChart.Axes.DepthTop.Title.Font.Name = "Arial";
            this.tChart.Axes.Left.AxisPen.Color = System.Drawing.Color.FromArgb(0, 0, 0);
            this.tChart.Axes.Left.AxisPen.Visible = true;
            this.tChart.Axes.Left.Grid.Color = System.Drawing.Color.FromArgb(128, 128, 128);
            this.tChart.Axes.Left.Grid.Style = System.Drawing.Drawing2D.DashStyle.Dot;
            this.tChart.Axes.Left.Labels.Font.Name = "Arial";
            this.tChart.Axes.Left.MinorTicks.Visible = true;
            this.tChart.Axes.Left.Ticks.Length = 2;
            this.tChart.Axes.Left.TicksInner.Color = System.Drawing.Color.FromArgb(0, 0, 0);
            this.tChart.Axes.Left.TicksInner.Visible = true;
            this.tChart.Axes.Left.Title.Font.Name = "Arial";
            this.tChart.Axes.Right.AxisPen.Color = System.Drawing.Color.FromArgb(0, 0, 0);
            this.tChart.Axes.Right.AxisPen.Visible = true;
            this.tChart.Axes.Right.Grid.Color = System.Drawing.Color.FromArgb(128, 128, 128);
            this.tChart.Axes.Right.Grid.Style = System.Drawing.Drawing2D.DashStyle.Dot;
            this.tChart.Axes.Right.Labels.Font.Name = "Arial";
            this.tChart.Axes.Right.Ticks.Length = 2;
            this.tChart.Axes.Right.TicksInner.Color = System.Drawing.Color.FromArgb(0, 0, 0);
            this.tChart.Axes.Right.TicksInner.Visible = true;
            this.tChart.Axes.Right.Title.Font.Name = "Arial";
            this.tChart.Axes.Top.AxisPen.Color = System.Drawing.Color.FromArgb(0, 0, 0);
            this.tChart.Axes.Top.Grid.Color = System.Drawing.Color.FromArgb(128, 128, 128);
            this.tChart.Axes.Top.Grid.Style = System.Drawing.Drawing2D.DashStyle.Dot;
            this.tChart.Axes.Top.Labels.Font.Name = "Arial";
            this.tChart.Axes.Top.Ticks.Length = 2;
            this.tChart.Axes.Top.TicksInner.Color = System.Drawing.Color.FromArgb(0, 0, 0);
            this.tChart.Axes.Top.TicksInner.Visible = true;
            this.tChart.Axes.Top.Title.Font.Name = "Arial";
            this.tChart.CurrentTheme = Steema.TeeChart.ThemeType.Blue;
            this.tChart.Cursor = System.Windows.Forms.Cursors.Default;
            this.tChart.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tChart.Header.Brush.Gradient.EndColor = System.Drawing.Color.FromArgb(255, 255, 0);
            this.tChart.Header.Brush.Gradient.MiddleColor = System.Drawing.Color.FromArgb(0, 0, 0, 0);
            this.tChart.Header.Brush.Gradient.SigmaFocus = 0F;
            this.tChart.Header.Brush.Gradient.SigmaScale = 0F;
            this.tChart.Header.Brush.Gradient.StartColor = System.Drawing.Color.FromArgb(255, 255, 255);
            this.tChart.Header.Font.Brush.Color = System.Drawing.Color.FromArgb(0, 0, 255);
            this.tChart.Header.Pen.Visible = false;
            this.tChart.Header.Shadow.Height = 0;
            this.tChart.Header.Shadow.Width = 0;
            this.tChart.Legend.Brush.Gradient.EndColor = System.Drawing.Color.FromArgb(255, 255, 0);
            this.tChart.Legend.Brush.Gradient.MiddleColor = System.Drawing.Color.FromArgb(0, 0, 0, 0);
            this.tChart.Legend.Brush.Gradient.SigmaFocus = 0F;
            this.tChart.Legend.Brush.Gradient.SigmaScale = 0F;
            this.tChart.Legend.Brush.Gradient.StartColor = System.Drawing.Color.FromArgb(255, 255, 255);
            this.tChart.Legend.Font.Name = "Arial";
            this.tChart.Legend.Pen.Visible = true;
            this.tChart.Legend.Shadow.Visible = false;
            this.tChart.Legend.Visible = false;
            this.tChart.Location = new System.Drawing.Point(0, 0);
            this.tChart.Name = "tChart";
            this.tChart.PaintRemoveMutex = null;
            this.tChart.Panel.Brush.Gradient.EndColor = System.Drawing.Color.FromArgb(255, 255, 0);
            this.tChart.Panel.Brush.Gradient.MiddleColor = System.Drawing.Color.FromArgb(0, 0, 0, 0);
            this.tChart.Panel.Brush.Gradient.SigmaFocus = 0F;
            this.tChart.Panel.Brush.Gradient.SigmaScale = 0F;
            this.tChart.Panel.Brush.Gradient.StartColor = System.Drawing.Color.FromArgb(255, 255, 255);
            this.tChart.Panel.Brush.Gradient.UseMiddle = false;
            this.tChart.Panel.Brush.Gradient.Visible = false;
            this.tChart.Panel.Shadow.Height = 0;
            this.tChart.Panel.Shadow.Width = 0;
            this.tChart.Size = new System.Drawing.Size(521, 263);
            this.tChart.TabIndex = 0;
            this.tChart.Walls.Back.Brush.Color = System.Drawing.Color.FromArgb(255, 255, 255);
            this.tChart.Walls.Back.Brush.Gradient.EndColor = System.Drawing.Color.FromArgb(255, 255, 0);
            this.tChart.Walls.Back.Brush.Gradient.MiddleColor = System.Drawing.Color.FromArgb(0, 0, 0, 0);
            this.tChart.Walls.Back.Brush.Gradient.SigmaFocus = 0F;
            this.tChart.Walls.Back.Brush.Gradient.SigmaScale = 0F;
            this.tChart.Walls.Back.Brush.Gradient.StartColor = System.Drawing.Color.FromArgb(255, 255, 255);
            this.tChart.Walls.Back.Brush.Gradient.Visible = false;
            this.tChart.Walls.Back.Pen.Visible = false;
            this.tChart.Walls.Bottom.Brush.Gradient.EndColor = System.Drawing.Color.FromArgb(255, 255, 0);
            this.tChart.Walls.Bottom.Brush.Gradient.MiddleColor = System.Drawing.Color.FromArgb(0, 0, 0, 0);
            this.tChart.Walls.Bottom.Brush.Gradient.SigmaFocus = 0F;
            this.tChart.Walls.Bottom.Brush.Gradient.SigmaScale = 0F;
            this.tChart.Walls.Bottom.Brush.Gradient.StartColor = System.Drawing.Color.FromArgb(255, 255, 255);
            this.tChart.Walls.Bottom.Visible = false;
            this.tChart.Walls.Left.Brush.Gradient.EndColor = System.Drawing.Color.FromArgb(255, 255, 0);
            this.tChart.Walls.Left.Brush.Gradient.MiddleColor = System.Drawing.Color.FromArgb(0, 0, 0, 0);
            this.tChart.Walls.Left.Brush.Gradient.SigmaFocus = 0F;
            this.tChart.Walls.Left.Brush.Gradient.SigmaScale = 0F;
            this.tChart.Walls.Left.Brush.Gradient.StartColor = System.Drawing.Color.FromArgb(255, 255, 255);
            this.tChart.Walls.Left.Visible = false;
            this.tChart.Walls.Right.Brush.Color = System.Drawing.Color.FromArgb(192, 192, 192);
            this.tChart.Walls.Right.Brush.Gradient.EndColor = System.Drawing.Color.FromArgb(255, 255, 0);
            this.tChart.Walls.Right.Brush.Gradient.MiddleColor = System.Drawing.Color.FromArgb(0, 0, 0, 0);
            this.tChart.Walls.Right.Brush.Gradient.SigmaFocus = 0F;
            this.tChart.Walls.Right.Brush.Gradient.SigmaScale = 0F;
            this.tChart.Walls.Right.Brush.Gradient.StartColor = System.Drawing.Color.FromArgb(255, 255, 255);
            // 
            // FastLine
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tChart);
            this.Controls.Add(this.toolStripFastLine);
            this.Name = "FastLine";
            this.Size = new System.Drawing.Size(521, 294);
            this.Load += new System.EventHandler(this.OnFormLoad);
            this.SizeChanged += new System.EventHandler(this.OnSizeChanged);
            this.toolStripFastLine.ResumeLayout(false);
            this.toolStripFastLine.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private delegate void DelegateStart();
        private delegate void DelegateSetNuDValue(NumericUpDown nud, decimal value);
        private delegate void DelegateRefresh();
        private delegate void DelegateXSpan(long span);
        private delegate void DelegateSetYAxisMinMax(double min, double max);
        private delegate void DelegateSetXAxisMinimum(long timeStamp);
        private delegate void DelegateAddData(int traceID, long timeStamp, int[] data);
        private delegate void DelegateAddDataDict(long timeStamp, Dictionary<int, int[]> data);
        private delegate void DelegateAddDataConverted(int traceID, long timeStamp, long[] data);
        private delegate void DelegateAddDataConvertedDouble(int traceID, long timeStamp, double[] data);
        private delegate void DelegateAddDataDictConverted(long timeStamp, Dictionary<int, long[]> data);
        private delegate double DelegateScaleData<in T>(int id, T data) where T : IConvertible;
        private delegate void DelegateRemoveAll();
        #endregion
    }
}
