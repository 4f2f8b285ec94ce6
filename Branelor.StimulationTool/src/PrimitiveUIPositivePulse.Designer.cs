namespace Branelor.StimulationTool
{
    partial class PrimitiveUIPositivePulse
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (primitive != null))
            {
                primitive.EvtState -= OnPrimitiveEvtState;
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.numericUpDownDeltaAmplitudePulse1 = new System.Windows.Forms.NumericUpDown();
            this.labelDurationCycleMod = new System.Windows.Forms.Label();
            this.labelAmplitudeCycleMod = new System.Windows.Forms.Label();
            this.numericUpDownDeltaDurationPulse1 = new System.Windows.Forms.NumericUpDown();
            this.panelCyclesUI = new System.Windows.Forms.Panel();
            this.groupBoxDeltaDuration = new System.Windows.Forms.GroupBox();
            this.radioButtonReduce = new System.Windows.Forms.RadioButton();
            this.numericUpDownDeltaDurationPulse1MilliSec = new System.Windows.Forms.NumericUpDown();
            this.radioButtonStretch = new System.Windows.Forms.RadioButton();
            this.numericUpDownAmplitudePulse1 = new System.Windows.Forms.NumericUpDown();
            this.labelAmplitude = new System.Windows.Forms.Label();
            this.labelDuration = new System.Windows.Forms.Label();
            this.labelISI = new System.Windows.Forms.Label();
            this.labelCycles = new System.Windows.Forms.Label();
            this.numericUpDownISI = new System.Windows.Forms.NumericUpDown();
            this.numericUpDownCycles = new System.Windows.Forms.NumericUpDown();
            this.numericUpDownDurationPulse1 = new System.Windows.Forms.NumericUpDown();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.buttonOpenCloseCyclesUI = new System.Windows.Forms.Button();
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.toolStripButtonSaveAsDefault = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonMarker = new System.Windows.Forms.ToolStripButton();
            this.numericUpDownDurationPulse1MilliSec = new System.Windows.Forms.NumericUpDown();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.numericUpDownDurationPulse1Sec = new System.Windows.Forms.NumericUpDown();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.numericUpDownDeltaDurationPulse1Sec = new System.Windows.Forms.NumericUpDown();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownDeltaAmplitudePulse1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownDeltaDurationPulse1)).BeginInit();
            this.panelCyclesUI.SuspendLayout();
            this.groupBoxDeltaDuration.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownDeltaDurationPulse1MilliSec)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownAmplitudePulse1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownISI)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownCycles)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownDurationPulse1)).BeginInit();
            this.toolStrip.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownDurationPulse1MilliSec)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownDurationPulse1Sec)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownDeltaDurationPulse1Sec)).BeginInit();
            this.SuspendLayout();
            // 
            // numericUpDownDeltaAmplitudePulse1
            // 
            this.numericUpDownDeltaAmplitudePulse1.Location = new System.Drawing.Point(105, 2);
            this.numericUpDownDeltaAmplitudePulse1.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.numericUpDownDeltaAmplitudePulse1.Minimum = new decimal(new int[] {
            10000,
            0,
            0,
            -2147483648});
            this.numericUpDownDeltaAmplitudePulse1.Name = "numericUpDownDeltaAmplitudePulse1";
            this.numericUpDownDeltaAmplitudePulse1.Size = new System.Drawing.Size(65, 20);
            this.numericUpDownDeltaAmplitudePulse1.TabIndex = 0;
            this.numericUpDownDeltaAmplitudePulse1.ValueChanged += new System.EventHandler(this.OnDeltaAmplitudePulse1ValueChanged);
            // 
            // labelDurationCycleMod
            // 
            this.labelDurationCycleMod.AutoSize = true;
            this.labelDurationCycleMod.Location = new System.Drawing.Point(16, 34);
            this.labelDurationCycleMod.Name = "labelDurationCycleMod";
            this.labelDurationCycleMod.Size = new System.Drawing.Size(50, 13);
            this.labelDurationCycleMod.TabIndex = 23;
            this.labelDurationCycleMod.Text = "Duration:";
            // 
            // labelAmplitudeCycleMod
            // 
            this.labelAmplitudeCycleMod.AutoSize = true;
            this.labelAmplitudeCycleMod.Location = new System.Drawing.Point(20, 6);
            this.labelAmplitudeCycleMod.Name = "labelAmplitudeCycleMod";
            this.labelAmplitudeCycleMod.Size = new System.Drawing.Size(77, 13);
            this.labelAmplitudeCycleMod.TabIndex = 24;
            this.labelAmplitudeCycleMod.Text = "Amplitude [mV]";
            // 
            // numericUpDownDeltaDurationPulse1
            // 
            this.numericUpDownDeltaDurationPulse1.Location = new System.Drawing.Point(248, 31);
            this.numericUpDownDeltaDurationPulse1.Maximum = new decimal(new int[] {
            1000000,
            0,
            0,
            0});
            this.numericUpDownDeltaDurationPulse1.Name = "numericUpDownDeltaDurationPulse1";
            this.numericUpDownDeltaDurationPulse1.Size = new System.Drawing.Size(52, 20);
            this.numericUpDownDeltaDurationPulse1.TabIndex = 4;
            this.numericUpDownDeltaDurationPulse1.ValueChanged += new System.EventHandler(this.OnDeltaDurationPulse1ValueChanged);
            // 
            // panelCyclesUI
            // 
            this.panelCyclesUI.BackColor = System.Drawing.Color.PaleTurquoise;
            this.panelCyclesUI.Controls.Add(this.groupBoxDeltaDuration);
            this.panelCyclesUI.Controls.Add(this.labelAmplitudeCycleMod);
            this.panelCyclesUI.Controls.Add(this.numericUpDownDeltaAmplitudePulse1);
            this.panelCyclesUI.Location = new System.Drawing.Point(0, 105);
            this.panelCyclesUI.Name = "panelCyclesUI";
            this.panelCyclesUI.Size = new System.Drawing.Size(340, 83);
            this.panelCyclesUI.TabIndex = 46;
            // 
            // groupBoxDeltaDuration
            // 
            this.groupBoxDeltaDuration.BackColor = System.Drawing.Color.Transparent;
            this.groupBoxDeltaDuration.Controls.Add(this.label6);
            this.groupBoxDeltaDuration.Controls.Add(this.numericUpDownDeltaDurationPulse1Sec);
            this.groupBoxDeltaDuration.Controls.Add(this.label5);
            this.groupBoxDeltaDuration.Controls.Add(this.label4);
            this.groupBoxDeltaDuration.Controls.Add(this.radioButtonReduce);
            this.groupBoxDeltaDuration.Controls.Add(this.numericUpDownDeltaDurationPulse1MilliSec);
            this.groupBoxDeltaDuration.Controls.Add(this.labelDurationCycleMod);
            this.groupBoxDeltaDuration.Controls.Add(this.radioButtonStretch);
            this.groupBoxDeltaDuration.Controls.Add(this.numericUpDownDeltaDurationPulse1);
            this.groupBoxDeltaDuration.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.groupBoxDeltaDuration.Location = new System.Drawing.Point(15, 24);
            this.groupBoxDeltaDuration.Margin = new System.Windows.Forms.Padding(1);
            this.groupBoxDeltaDuration.Name = "groupBoxDeltaDuration";
            this.groupBoxDeltaDuration.Padding = new System.Windows.Forms.Padding(2);
            this.groupBoxDeltaDuration.Size = new System.Drawing.Size(321, 53);
            this.groupBoxDeltaDuration.TabIndex = 56;
            this.groupBoxDeltaDuration.TabStop = false;
            this.groupBoxDeltaDuration.Text = "Duration Difference";
            // 
            // radioButtonReduce
            // 
            this.radioButtonReduce.AutoSize = true;
            this.radioButtonReduce.Location = new System.Drawing.Point(94, 11);
            this.radioButtonReduce.Name = "radioButtonReduce";
            this.radioButtonReduce.Size = new System.Drawing.Size(63, 17);
            this.radioButtonReduce.TabIndex = 1;
            this.radioButtonReduce.TabStop = true;
            this.radioButtonReduce.Text = "Reduce";
            this.radioButtonReduce.UseVisualStyleBackColor = true;
            // 
            // numericUpDownDeltaDurationPulse1MilliSec
            // 
            this.numericUpDownDeltaDurationPulse1MilliSec.Location = new System.Drawing.Point(166, 31);
            this.numericUpDownDeltaDurationPulse1MilliSec.Maximum = new decimal(new int[] {
            1000000,
            0,
            0,
            0});
            this.numericUpDownDeltaDurationPulse1MilliSec.Name = "numericUpDownDeltaDurationPulse1MilliSec";
            this.numericUpDownDeltaDurationPulse1MilliSec.Size = new System.Drawing.Size(52, 20);
            this.numericUpDownDeltaDurationPulse1MilliSec.TabIndex = 3;
            this.numericUpDownDeltaDurationPulse1MilliSec.ValueChanged += new System.EventHandler(this.OnDeltaDurationPulse1MilliSecValueChanged);
            // 
            // radioButtonStretch
            // 
            this.radioButtonStretch.AutoSize = true;
            this.radioButtonStretch.Location = new System.Drawing.Point(19, 11);
            this.radioButtonStretch.Name = "radioButtonStretch";
            this.radioButtonStretch.Size = new System.Drawing.Size(59, 17);
            this.radioButtonStretch.TabIndex = 0;
            this.radioButtonStretch.TabStop = true;
            this.radioButtonStretch.Text = "Stretch";
            this.radioButtonStretch.UseVisualStyleBackColor = true;
            this.radioButtonStretch.CheckedChanged += new System.EventHandler(this.OnRadioButtonStretchCheckedChanged);
            // 
            // numericUpDownAmplitudePulse1
            // 
            this.numericUpDownAmplitudePulse1.Location = new System.Drawing.Point(105, 3);
            this.numericUpDownAmplitudePulse1.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.numericUpDownAmplitudePulse1.Minimum = new decimal(new int[] {
            10000,
            0,
            0,
            -2147483648});
            this.numericUpDownAmplitudePulse1.Name = "numericUpDownAmplitudePulse1";
            this.numericUpDownAmplitudePulse1.Size = new System.Drawing.Size(65, 20);
            this.numericUpDownAmplitudePulse1.TabIndex = 0;
            this.numericUpDownAmplitudePulse1.ValueChanged += new System.EventHandler(this.OnAmplitudePulse1ValueChanged);
            // 
            // labelAmplitude
            // 
            this.labelAmplitude.AutoSize = true;
            this.labelAmplitude.Location = new System.Drawing.Point(20, 6);
            this.labelAmplitude.Name = "labelAmplitude";
            this.labelAmplitude.Size = new System.Drawing.Size(77, 13);
            this.labelAmplitude.TabIndex = 45;
            this.labelAmplitude.Text = "Amplitude [mV]";
            // 
            // labelDuration
            // 
            this.labelDuration.AutoSize = true;
            this.labelDuration.Location = new System.Drawing.Point(20, 29);
            this.labelDuration.Name = "labelDuration";
            this.labelDuration.Size = new System.Drawing.Size(50, 13);
            this.labelDuration.TabIndex = 44;
            this.labelDuration.Text = "Duration:";
            // 
            // labelISI
            // 
            this.labelISI.AutoSize = true;
            this.labelISI.Location = new System.Drawing.Point(20, 84);
            this.labelISI.Name = "labelISI";
            this.labelISI.Size = new System.Drawing.Size(42, 13);
            this.labelISI.TabIndex = 43;
            this.labelISI.Text = "ISI [ms]";
            // 
            // labelCycles
            // 
            this.labelCycles.AutoSize = true;
            this.labelCycles.Location = new System.Drawing.Point(20, 59);
            this.labelCycles.Name = "labelCycles";
            this.labelCycles.Size = new System.Drawing.Size(38, 13);
            this.labelCycles.TabIndex = 42;
            this.labelCycles.Text = "Cycles";
            // 
            // numericUpDownISI
            // 
            this.numericUpDownISI.Location = new System.Drawing.Point(105, 81);
            this.numericUpDownISI.Maximum = new decimal(new int[] {
            2000000,
            0,
            0,
            0});
            this.numericUpDownISI.Name = "numericUpDownISI";
            this.numericUpDownISI.Size = new System.Drawing.Size(65, 20);
            this.numericUpDownISI.TabIndex = 5;
            this.numericUpDownISI.ValueChanged += new System.EventHandler(this.OnISIValueChanged);
            // 
            // numericUpDownCycles
            // 
            this.numericUpDownCycles.Location = new System.Drawing.Point(105, 55);
            this.numericUpDownCycles.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.numericUpDownCycles.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDownCycles.Name = "numericUpDownCycles";
            this.numericUpDownCycles.Size = new System.Drawing.Size(65, 20);
            this.numericUpDownCycles.TabIndex = 4;
            this.numericUpDownCycles.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDownCycles.ValueChanged += new System.EventHandler(this.OnCyclesValueChanged);
            // 
            // numericUpDownDurationPulse1
            // 
            this.numericUpDownDurationPulse1.Location = new System.Drawing.Point(263, 27);
            this.numericUpDownDurationPulse1.Maximum = new decimal(new int[] {
            1000000,
            0,
            0,
            0});
            this.numericUpDownDurationPulse1.Name = "numericUpDownDurationPulse1";
            this.numericUpDownDurationPulse1.Size = new System.Drawing.Size(52, 20);
            this.numericUpDownDurationPulse1.TabIndex = 3;
            this.numericUpDownDurationPulse1.ValueChanged += new System.EventHandler(this.OnDurationPulse1ValueChanged);
            this.numericUpDownDurationPulse1.Validating += new System.ComponentModel.CancelEventHandler(this.numericUpDownDurationPulse1_Validating);
            // 
            // buttonOpenCloseCyclesUI
            // 
            this.buttonOpenCloseCyclesUI.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.buttonOpenCloseCyclesUI.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonOpenCloseCyclesUI.Image = global::Branelor.StimulationTool.Properties.Resources.open_close;
            this.buttonOpenCloseCyclesUI.Location = new System.Drawing.Point(176, 54);
            this.buttonOpenCloseCyclesUI.Name = "buttonOpenCloseCyclesUI";
            this.buttonOpenCloseCyclesUI.Size = new System.Drawing.Size(28, 22);
            this.buttonOpenCloseCyclesUI.TabIndex = 12;
            this.toolTip1.SetToolTip(this.buttonOpenCloseCyclesUI, "Open/Close advanced settings");
            this.buttonOpenCloseCyclesUI.UseVisualStyleBackColor = true;
            this.buttonOpenCloseCyclesUI.Click += new System.EventHandler(this.OnButtonOpenCloseCyclesUIClick);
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
            this.toolStrip.TabIndex = 50;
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
            this.toolStripButtonSaveAsDefault.Text = "toolStripButtonMarker";
            this.toolStripButtonSaveAsDefault.ToolTipText = "Save primitive as default";
            this.toolStripButtonSaveAsDefault.Click += new System.EventHandler(this.OnToolBarSaveAsDefaultClick);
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
            // numericUpDownDurationPulse1MilliSec
            // 
            this.numericUpDownDurationPulse1MilliSec.Location = new System.Drawing.Point(181, 27);
            this.numericUpDownDurationPulse1MilliSec.Maximum = new decimal(new int[] {
            1000000,
            0,
            0,
            0});
            this.numericUpDownDurationPulse1MilliSec.Name = "numericUpDownDurationPulse1MilliSec";
            this.numericUpDownDurationPulse1MilliSec.Size = new System.Drawing.Size(52, 20);
            this.numericUpDownDurationPulse1MilliSec.TabIndex = 2;
            this.numericUpDownDurationPulse1MilliSec.ValueChanged += new System.EventHandler(this.OnDurationPulse1MilliSecValueChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(318, 30);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(18, 13);
            this.label1.TabIndex = 52;
            this.label1.Text = "µs";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(236, 30);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(20, 13);
            this.label2.TabIndex = 53;
            this.label2.Text = "ms";
            // 
            // numericUpDownDurationPulse1Sec
            // 
            this.numericUpDownDurationPulse1Sec.Location = new System.Drawing.Point(105, 27);
            this.numericUpDownDurationPulse1Sec.Maximum = new decimal(new int[] {
            1000000,
            0,
            0,
            0});
            this.numericUpDownDurationPulse1Sec.Name = "numericUpDownDurationPulse1Sec";
            this.numericUpDownDurationPulse1Sec.Size = new System.Drawing.Size(52, 20);
            this.numericUpDownDurationPulse1Sec.TabIndex = 1;
            this.numericUpDownDurationPulse1Sec.ValueChanged += new System.EventHandler(this.OnDurationPulse1SecValueChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(160, 30);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(12, 13);
            this.label3.TabIndex = 55;
            this.label3.Text = "s";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(221, 34);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(20, 13);
            this.label4.TabIndex = 58;
            this.label4.Text = "ms";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(303, 34);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(18, 13);
            this.label5.TabIndex = 59;
            this.label5.Text = "µs";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(145, 34);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(12, 13);
            this.label6.TabIndex = 61;
            this.label6.Text = "s";
            // 
            // numericUpDownDeltaDurationPulse1Sec
            // 
            this.numericUpDownDeltaDurationPulse1Sec.Location = new System.Drawing.Point(90, 31);
            this.numericUpDownDeltaDurationPulse1Sec.Maximum = new decimal(new int[] {
            1000000,
            0,
            0,
            0});
            this.numericUpDownDeltaDurationPulse1Sec.Name = "numericUpDownDeltaDurationPulse1Sec";
            this.numericUpDownDeltaDurationPulse1Sec.Size = new System.Drawing.Size(52, 20);
            this.numericUpDownDeltaDurationPulse1Sec.TabIndex = 2;
            this.numericUpDownDeltaDurationPulse1Sec.ValueChanged += new System.EventHandler(this.OnDeltaDurationPulse1SecValueChanged);
            // 
            // PrimitiveUIPositivePulse
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label3);
            this.Controls.Add(this.numericUpDownDurationPulse1Sec);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.numericUpDownDurationPulse1MilliSec);
            this.Controls.Add(this.toolStrip);
            this.Controls.Add(this.buttonOpenCloseCyclesUI);
            this.Controls.Add(this.panelCyclesUI);
            this.Controls.Add(this.numericUpDownAmplitudePulse1);
            this.Controls.Add(this.labelAmplitude);
            this.Controls.Add(this.labelDuration);
            this.Controls.Add(this.labelISI);
            this.Controls.Add(this.labelCycles);
            this.Controls.Add(this.numericUpDownISI);
            this.Controls.Add(this.numericUpDownCycles);
            this.Controls.Add(this.numericUpDownDurationPulse1);
            this.Name = "PrimitiveUIPositivePulse";
            this.Size = new System.Drawing.Size(340, 220);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownDeltaAmplitudePulse1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownDeltaDurationPulse1)).EndInit();
            this.panelCyclesUI.ResumeLayout(false);
            this.panelCyclesUI.PerformLayout();
            this.groupBoxDeltaDuration.ResumeLayout(false);
            this.groupBoxDeltaDuration.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownDeltaDurationPulse1MilliSec)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownAmplitudePulse1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownISI)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownCycles)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownDurationPulse1)).EndInit();
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownDurationPulse1MilliSec)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownDurationPulse1Sec)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownDeltaDurationPulse1Sec)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button buttonOpenCloseCyclesUI;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.NumericUpDown numericUpDownDeltaAmplitudePulse1;
        private System.Windows.Forms.Label labelDurationCycleMod;
        private System.Windows.Forms.Label labelAmplitudeCycleMod;
        private System.Windows.Forms.NumericUpDown numericUpDownDeltaDurationPulse1;
        private System.Windows.Forms.Panel panelCyclesUI;
        private System.Windows.Forms.NumericUpDown numericUpDownAmplitudePulse1;
        private System.Windows.Forms.Label labelAmplitude;
        private System.Windows.Forms.Label labelDuration;
        private System.Windows.Forms.Label labelISI;
        private System.Windows.Forms.Label labelCycles;
        private System.Windows.Forms.NumericUpDown numericUpDownISI;
        private System.Windows.Forms.NumericUpDown numericUpDownCycles;
        private System.Windows.Forms.NumericUpDown numericUpDownDurationPulse1;
        private System.Windows.Forms.ToolStrip toolStrip;
        private System.Windows.Forms.ToolStripButton toolStripButtonSaveAsDefault;
        private System.Windows.Forms.ToolStripButton toolStripButtonMarker;
        private System.Windows.Forms.NumericUpDown numericUpDownDurationPulse1MilliSec;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.NumericUpDown numericUpDownDurationPulse1Sec;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.NumericUpDown numericUpDownDeltaDurationPulse1MilliSec;
        private System.Windows.Forms.GroupBox groupBoxDeltaDuration;
        private System.Windows.Forms.RadioButton radioButtonReduce;
        private System.Windows.Forms.RadioButton radioButtonStretch;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.NumericUpDown numericUpDownDeltaDurationPulse1Sec;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label4;
    }
}
