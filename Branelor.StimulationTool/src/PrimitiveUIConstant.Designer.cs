using Branelor.StimulationTool.Properties;
using System.ComponentModel;
using System.Windows.Forms;

namespace Branelor.StimulationTool
{
    public partial class PrimitiveUIConstant : UserControl
    {
        private IContainer components = null;

        private System.Windows.Forms.Label labelAmplitude;

        private System.Windows.Forms.Label labelDuration;

        private System.Windows.Forms.NumericUpDown numericUpDownHours;

        private System.Windows.Forms.NumericUpDown numericUpDownAmplitude;

        private System.Windows.Forms.Label label1;

        private System.Windows.Forms.Label label2;

        private System.Windows.Forms.NumericUpDown numericUpDownMinutes;

        private System.Windows.Forms.Label label5;

        private System.Windows.Forms.NumericUpDown numericUpDownSeconds;

        private System.Windows.Forms.Label label6;

        private System.Windows.Forms.NumericUpDown numericUpDownMilliSeconds;

        private System.Windows.Forms.Label label7;

        private System.Windows.Forms.NumericUpDown numericUpDownMicroSeconds;

        private System.Windows.Forms.ToolTip toolTip1;

        private System.Windows.Forms.ToolStrip toolStrip;

        private System.Windows.Forms.ToolStripButton toolStripButtonSaveAsDefault;

        private System.Windows.Forms.ToolStripButton toolStripButtonMarker;

        protected override void Dispose(bool disposing)
        {
            if (disposing && primitive != null)
            {
                primitive.EvtState -= OnPrimitiveEvtState;
            }
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.labelAmplitude = new System.Windows.Forms.Label();
            this.labelDuration = new System.Windows.Forms.Label();
            this.numericUpDownHours = new System.Windows.Forms.NumericUpDown();
            this.numericUpDownAmplitude = new System.Windows.Forms.NumericUpDown();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.numericUpDownMinutes = new System.Windows.Forms.NumericUpDown();
            this.label5 = new System.Windows.Forms.Label();
            this.numericUpDownSeconds = new System.Windows.Forms.NumericUpDown();
            this.label6 = new System.Windows.Forms.Label();
            this.numericUpDownMilliSeconds = new System.Windows.Forms.NumericUpDown();
            this.label7 = new System.Windows.Forms.Label();
            this.numericUpDownMicroSeconds = new System.Windows.Forms.NumericUpDown();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.toolStripButtonSaveAsDefault = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonMarker = new System.Windows.Forms.ToolStripButton();
            ((System.ComponentModel.ISupportInitialize)this.numericUpDownHours).BeginInit();
            ((System.ComponentModel.ISupportInitialize)this.numericUpDownAmplitude).BeginInit();
            ((System.ComponentModel.ISupportInitialize)this.numericUpDownMinutes).BeginInit();
            ((System.ComponentModel.ISupportInitialize)this.numericUpDownSeconds).BeginInit();
            ((System.ComponentModel.ISupportInitialize)this.numericUpDownMilliSeconds).BeginInit();
            ((System.ComponentModel.ISupportInitialize)this.numericUpDownMicroSeconds).BeginInit();
            this.toolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelAmplitude
            // 
            this.labelAmplitude.AutoSize = true;
            this.labelAmplitude.Location = new System.Drawing.Point(15, 67);
            this.labelAmplitude.Name = "labelAmplitude";
            this.labelAmplitude.Size = new System.Drawing.Size(77, 13);
            this.labelAmplitude.TabIndex = 22;
            this.labelAmplitude.Text = "Amplitude [mV]";
            // 
            // labelDuration
            // 
            this.labelDuration.AutoSize = true;
            this.labelDuration.Location = new System.Drawing.Point(15, 37);
            this.labelDuration.Name = "labelDuration";
            this.labelDuration.Size = new System.Drawing.Size(47, 13);
            this.labelDuration.TabIndex = 21;
            this.labelDuration.Text = "Duration";
            // 
            // numericUpDownHours
            // 
            this.numericUpDownHours.Location = new System.Drawing.Point(96, 34);
            this.numericUpDownHours.Name = "numericUpDownHours";
            this.numericUpDownHours.Size = new System.Drawing.Size(41, 20);
            this.numericUpDownHours.TabIndex = 0;
            this.numericUpDownHours.ValueChanged += new System.EventHandler(this.OnDurationValueChanged);
            // 
            // numericUpDownAmplitude
            // 
            this.numericUpDownAmplitude.Location = new System.Drawing.Point(96, 64);
            this.numericUpDownAmplitude.Minimum = new decimal(new int[] { 100, 0, 0, int.MinValue });
            this.numericUpDownAmplitude.Name = "numericUpDownAmplitude";
            this.numericUpDownAmplitude.Size = new System.Drawing.Size(87, 20);
            this.numericUpDownAmplitude.TabIndex = 10;
            this.numericUpDownAmplitude.ValueChanged += new System.EventHandler(this.OnAmplitudeValueChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(110, 17);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(13, 13);
            this.label1.TabIndex = 23;
            this.label1.Text = "h";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(155, 17);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(15, 13);
            this.label2.TabIndex = 25;
            this.label2.Text = "m";
            // 
            // numericUpDownMinutes
            // 
            this.numericUpDownMinutes.Location = new System.Drawing.Point(142, 34);
            this.numericUpDownMinutes.Maximum = new decimal(new int[] { 60, 0, 0, 0 });
            this.numericUpDownMinutes.Name = "numericUpDownMinutes";
            this.numericUpDownMinutes.Size = new System.Drawing.Size(41, 20);
            this.numericUpDownMinutes.TabIndex = 2;
            this.numericUpDownMinutes.ValueChanged += new System.EventHandler(this.OnDurationValueChanged);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(202, 17);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(12, 13);
            this.label5.TabIndex = 27;
            this.label5.Text = "s";
            // 
            // numericUpDownSeconds
            // 
            this.numericUpDownSeconds.Location = new System.Drawing.Point(188, 34);
            this.numericUpDownSeconds.Maximum = new decimal(new int[] { 60, 0, 0, 0 });
            this.numericUpDownSeconds.Name = "numericUpDownSeconds";
            this.numericUpDownSeconds.Size = new System.Drawing.Size(41, 20);
            this.numericUpDownSeconds.TabIndex = 4;
            this.numericUpDownSeconds.ValueChanged += new System.EventHandler(this.OnDurationValueChanged);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(244, 17);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(20, 13);
            this.label6.TabIndex = 29;
            this.label6.Text = "ms";
            // 
            // numericUpDownMilliSeconds
            // 
            this.numericUpDownMilliSeconds.Location = new System.Drawing.Point(234, 34);
            this.numericUpDownMilliSeconds.Maximum = new decimal(new int[] { 1000, 0, 0, 0 });
            this.numericUpDownMilliSeconds.Name = "numericUpDownMilliSeconds";
            this.numericUpDownMilliSeconds.Size = new System.Drawing.Size(41, 20);
            this.numericUpDownMilliSeconds.TabIndex = 6;
            this.numericUpDownMilliSeconds.ValueChanged += new System.EventHandler(this.OnDurationValueChanged);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(291, 17);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(18, 13);
            this.label7.TabIndex = 31;
            this.label7.Text = "µs";
            // 
            // numericUpDownMicroSeconds
            // 
            this.numericUpDownMicroSeconds.Location = new System.Drawing.Point(280, 34);
            this.numericUpDownMicroSeconds.Maximum = new decimal(new int[] { 1000, 0, 0, 0 });
            this.numericUpDownMicroSeconds.Name = "numericUpDownMicroSeconds";
            this.numericUpDownMicroSeconds.Size = new System.Drawing.Size(41, 20);
            this.numericUpDownMicroSeconds.TabIndex = 8;
            this.numericUpDownMicroSeconds.ValueChanged += new System.EventHandler(this.OnDurationValueChanged);
            // 
            // toolStrip
            // 
            this.toolStrip.BackColor = System.Drawing.SystemColors.Control;
            this.toolStrip.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonSaveAsDefault,
            this.toolStripButtonMarker});
            this.toolStrip.Location = new System.Drawing.Point(0, 189);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.Size = new System.Drawing.Size(340, 31);
            this.toolStrip.TabIndex = 53;
            this.toolStrip.Text = "toolStrip";
            // 
            // toolStripButtonSaveAsDefault
            // 
            this.toolStripButtonSaveAsDefault.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonSaveAsDefault.Image = global::Branelor.StimulationTool.Properties.Resources.CMOS_MEA_Control_save;
            this.toolStripButtonSaveAsDefault.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.toolStripButtonSaveAsDefault.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonSaveAsDefault.Name = "toolStripButtonSaveAsDefault";
            this.toolStripButtonSaveAsDefault.Size = new System.Drawing.Size(28, 28);
            this.toolStripButtonSaveAsDefault.Text = "toolStripButton1";
            this.toolStripButtonSaveAsDefault.ToolTipText = "Save primitive as default";
            this.toolStripButtonSaveAsDefault.Click += new System.EventHandler(this.OnToolStripSaveAsDefaultClick);
            // 
            // toolStripButtonMarker
            // 
            this.toolStripButtonMarker.Image = global::Branelor.StimulationTool.Properties.Resources.marker_strikethrough;
            this.toolStripButtonMarker.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.toolStripButtonMarker.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.toolStripButtonMarker.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonMarker.Name = "toolStripButtonMarker";
            this.toolStripButtonMarker.Size = new System.Drawing.Size(28, 28);
            this.toolStripButtonMarker.Tag = "";
            this.toolStripButtonMarker.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.toolStripButtonMarker.ToolTipText = "Set marker signal";
            this.toolStripButtonMarker.Click += new System.EventHandler(this.OnToolBarMarkerClick);
            // 
            // PrimitiveUIConstant
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.toolStrip);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.numericUpDownMicroSeconds);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.numericUpDownMilliSeconds);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.numericUpDownSeconds);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.numericUpDownMinutes);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.labelAmplitude);
            this.Controls.Add(this.labelDuration);
            this.Controls.Add(this.numericUpDownHours);
            this.Controls.Add(this.numericUpDownAmplitude);
            this.Name = "PrimitiveUIConstant";
            this.Size = new System.Drawing.Size(340, 220);
            ((System.ComponentModel.ISupportInitialize)this.numericUpDownHours).EndInit();
            ((System.ComponentModel.ISupportInitialize)this.numericUpDownAmplitude).EndInit();
            ((System.ComponentModel.ISupportInitialize)this.numericUpDownMinutes).EndInit();
            ((System.ComponentModel.ISupportInitialize)this.numericUpDownSeconds).EndInit();
            ((System.ComponentModel.ISupportInitialize)this.numericUpDownMilliSeconds).EndInit();
            ((System.ComponentModel.ISupportInitialize)this.numericUpDownMicroSeconds).EndInit();
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
