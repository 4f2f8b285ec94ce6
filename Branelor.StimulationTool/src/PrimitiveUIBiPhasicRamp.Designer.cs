namespace Branelor.StimulationTool
{
    partial class PrimitiveUIBiPhasicRamp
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
            this.numericUpDownDurationRamp2 = new System.Windows.Forms.NumericUpDown();
            this.numericUpDownDurationPause = new System.Windows.Forms.NumericUpDown();
            this.numericUpDownDurationRamp1 = new System.Windows.Forms.NumericUpDown();
            this.numericUpDownCycles = new System.Windows.Forms.NumericUpDown();
            this.numericUpDownISI = new System.Windows.Forms.NumericUpDown();
            this.labelCycles = new System.Windows.Forms.Label();
            this.labelISI = new System.Windows.Forms.Label();
            this.labelDuration = new System.Windows.Forms.Label();
            this.labelAmplitude = new System.Windows.Forms.Label();
            this.numericUpDownDeltaDurationPause = new System.Windows.Forms.NumericUpDown();
            this.numericUpDownDeltaDurationRamp1 = new System.Windows.Forms.NumericUpDown();
            this.numericUpDownDeltaDurationRamp2 = new System.Windows.Forms.NumericUpDown();
            this.labelDurationCycleMod = new System.Windows.Forms.Label();
            this.numericUpDownDeltaAmplitude = new System.Windows.Forms.NumericUpDown();
            this.labelAmplitudeCycleMod = new System.Windows.Forms.Label();
            this.panelCyclesUI = new System.Windows.Forms.Panel();
            this.numericUpDownAmplitude = new System.Windows.Forms.NumericUpDown();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.toolStripButtonSaveAsDefault = new System.Windows.Forms.ToolStripButton();
            this.buttonOpenCloseCyclesUI = new System.Windows.Forms.Button();
            this.toolStripButtonMarker = new System.Windows.Forms.ToolStripButton();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownDurationRamp2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownDurationPause)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownDurationRamp1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownCycles)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownISI)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownDeltaDurationPause)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownDeltaDurationRamp1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownDeltaDurationRamp2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownDeltaAmplitude)).BeginInit();
            this.panelCyclesUI.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownAmplitude)).BeginInit();
            this.toolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // numericUpDownDurationRamp2
            // 
            this.numericUpDownDurationRamp2.Location = new System.Drawing.Point(247, 37);
            this.numericUpDownDurationRamp2.Maximum = new decimal(new int[] {
            1000000,
            0,
            0,
            0});
            this.numericUpDownDurationRamp2.Name = "numericUpDownDurationRamp2";
            this.numericUpDownDurationRamp2.Size = new System.Drawing.Size(65, 20);
            this.numericUpDownDurationRamp2.TabIndex = 6;
            this.numericUpDownDurationRamp2.ValueChanged += new System.EventHandler(this.OnDurationRamp2ValueChanged);
            // 
            // numericUpDownDurationPause
            // 
            this.numericUpDownDurationPause.Location = new System.Drawing.Point(176, 37);
            this.numericUpDownDurationPause.Maximum = new decimal(new int[] {
            1000000,
            0,
            0,
            0});
            this.numericUpDownDurationPause.Name = "numericUpDownDurationPause";
            this.numericUpDownDurationPause.Size = new System.Drawing.Size(65, 20);
            this.numericUpDownDurationPause.TabIndex = 4;
            this.numericUpDownDurationPause.ValueChanged += new System.EventHandler(this.OnDurationPauseValueChanged);
            // 
            // numericUpDownDurationRamp1
            // 
            this.numericUpDownDurationRamp1.Location = new System.Drawing.Point(105, 37);
            this.numericUpDownDurationRamp1.Maximum = new decimal(new int[] {
            1000000,
            0,
            0,
            0});
            this.numericUpDownDurationRamp1.Name = "numericUpDownDurationRamp1";
            this.numericUpDownDurationRamp1.Size = new System.Drawing.Size(65, 20);
            this.numericUpDownDurationRamp1.TabIndex = 2;
            this.numericUpDownDurationRamp1.ValueChanged += new System.EventHandler(this.OnDurationRamp1ValueChanged);
            // 
            // numericUpDownCycles
            // 
            this.numericUpDownCycles.Location = new System.Drawing.Point(105, 70);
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
            this.numericUpDownCycles.TabIndex = 8;
            this.numericUpDownCycles.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDownCycles.ValueChanged += new System.EventHandler(this.OnCyclesValueChanged);
            // 
            // numericUpDownISI
            // 
            this.numericUpDownISI.Location = new System.Drawing.Point(105, 96);
            this.numericUpDownISI.Maximum = new decimal(new int[] {
            2000000,
            0,
            0,
            0});
            this.numericUpDownISI.Name = "numericUpDownISI";
            this.numericUpDownISI.Size = new System.Drawing.Size(65, 20);
            this.numericUpDownISI.TabIndex = 12;
            this.numericUpDownISI.ValueChanged += new System.EventHandler(this.OnISIValueChanged);
            // 
            // labelCycles
            // 
            this.labelCycles.AutoSize = true;
            this.labelCycles.Location = new System.Drawing.Point(20, 74);
            this.labelCycles.Name = "labelCycles";
            this.labelCycles.Size = new System.Drawing.Size(38, 13);
            this.labelCycles.TabIndex = 14;
            this.labelCycles.Text = "Cycles";
            // 
            // labelISI
            // 
            this.labelISI.AutoSize = true;
            this.labelISI.Location = new System.Drawing.Point(20, 99);
            this.labelISI.Name = "labelISI";
            this.labelISI.Size = new System.Drawing.Size(42, 13);
            this.labelISI.TabIndex = 15;
            this.labelISI.Text = "ISI [ms]";
            // 
            // labelDuration
            // 
            this.labelDuration.AutoSize = true;
            this.labelDuration.Location = new System.Drawing.Point(20, 40);
            this.labelDuration.Name = "labelDuration";
            this.labelDuration.Size = new System.Drawing.Size(67, 13);
            this.labelDuration.TabIndex = 16;
            this.labelDuration.Text = "Duration [µs]";
            // 
            // labelAmplitude
            // 
            this.labelAmplitude.AutoSize = true;
            this.labelAmplitude.Location = new System.Drawing.Point(20, 14);
            this.labelAmplitude.Name = "labelAmplitude";
            this.labelAmplitude.Size = new System.Drawing.Size(77, 13);
            this.labelAmplitude.TabIndex = 17;
            this.labelAmplitude.Text = "Amplitude [mV]";
            // 
            // numericUpDownDeltaDurationPause
            // 
            this.numericUpDownDeltaDurationPause.Location = new System.Drawing.Point(176, 38);
            this.numericUpDownDeltaDurationPause.Maximum = new decimal(new int[] {
            1000000,
            0,
            0,
            0});
            this.numericUpDownDeltaDurationPause.Name = "numericUpDownDeltaDurationPause";
            this.numericUpDownDeltaDurationPause.Size = new System.Drawing.Size(65, 20);
            this.numericUpDownDeltaDurationPause.TabIndex = 18;
            this.numericUpDownDeltaDurationPause.ValueChanged += new System.EventHandler(this.OnDeltaDurationPauseValueChanged);
            // 
            // numericUpDownDeltaDurationRamp1
            // 
            this.numericUpDownDeltaDurationRamp1.Location = new System.Drawing.Point(105, 38);
            this.numericUpDownDeltaDurationRamp1.Maximum = new decimal(new int[] {
            1000000,
            0,
            0,
            0});
            this.numericUpDownDeltaDurationRamp1.Name = "numericUpDownDeltaDurationRamp1";
            this.numericUpDownDeltaDurationRamp1.Size = new System.Drawing.Size(65, 20);
            this.numericUpDownDeltaDurationRamp1.TabIndex = 16;
            this.numericUpDownDeltaDurationRamp1.ValueChanged += new System.EventHandler(this.OnDeltaDurationRamp1ValueChanged);
            // 
            // numericUpDownDeltaDurationRamp2
            // 
            this.numericUpDownDeltaDurationRamp2.Location = new System.Drawing.Point(247, 38);
            this.numericUpDownDeltaDurationRamp2.Maximum = new decimal(new int[] {
            1000000,
            0,
            0,
            0});
            this.numericUpDownDeltaDurationRamp2.Name = "numericUpDownDeltaDurationRamp2";
            this.numericUpDownDeltaDurationRamp2.Size = new System.Drawing.Size(65, 20);
            this.numericUpDownDeltaDurationRamp2.TabIndex = 20;
            this.numericUpDownDeltaDurationRamp2.ValueChanged += new System.EventHandler(this.OnDeltaDurationRamp2ValueChanged);
            // 
            // labelDurationCycleMod
            // 
            this.labelDurationCycleMod.AutoSize = true;
            this.labelDurationCycleMod.Location = new System.Drawing.Point(20, 41);
            this.labelDurationCycleMod.Name = "labelDurationCycleMod";
            this.labelDurationCycleMod.Size = new System.Drawing.Size(67, 13);
            this.labelDurationCycleMod.TabIndex = 23;
            this.labelDurationCycleMod.Text = "Duration [µs]";
            // 
            // numericUpDownDeltaAmplitude
            // 
            this.numericUpDownDeltaAmplitude.Location = new System.Drawing.Point(176, 12);
            this.numericUpDownDeltaAmplitude.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.numericUpDownDeltaAmplitude.Minimum = new decimal(new int[] {
            10000,
            0,
            0,
            -2147483648});
            this.numericUpDownDeltaAmplitude.Name = "numericUpDownDeltaAmplitude";
            this.numericUpDownDeltaAmplitude.Size = new System.Drawing.Size(65, 20);
            this.numericUpDownDeltaAmplitude.TabIndex = 14;
            this.numericUpDownDeltaAmplitude.ValueChanged += new System.EventHandler(this.OnDeltaAmplitudeValueChanged);
            // 
            // labelAmplitudeCycleMod
            // 
            this.labelAmplitudeCycleMod.AutoSize = true;
            this.labelAmplitudeCycleMod.Location = new System.Drawing.Point(20, 16);
            this.labelAmplitudeCycleMod.Name = "labelAmplitudeCycleMod";
            this.labelAmplitudeCycleMod.Size = new System.Drawing.Size(77, 13);
            this.labelAmplitudeCycleMod.TabIndex = 24;
            this.labelAmplitudeCycleMod.Text = "Amplitude [mV]";
            // 
            // panelCyclesUI
            // 
            this.panelCyclesUI.BackColor = System.Drawing.Color.PaleTurquoise;
            this.panelCyclesUI.Controls.Add(this.labelAmplitudeCycleMod);
            this.panelCyclesUI.Controls.Add(this.numericUpDownDeltaAmplitude);
            this.panelCyclesUI.Controls.Add(this.labelDurationCycleMod);
            this.panelCyclesUI.Controls.Add(this.numericUpDownDeltaDurationRamp2);
            this.panelCyclesUI.Controls.Add(this.numericUpDownDeltaDurationRamp1);
            this.panelCyclesUI.Controls.Add(this.numericUpDownDeltaDurationPause);
            this.panelCyclesUI.Location = new System.Drawing.Point(0, 122);
            this.panelCyclesUI.Name = "panelCyclesUI";
            this.panelCyclesUI.Size = new System.Drawing.Size(340, 67);
            this.panelCyclesUI.TabIndex = 18;
            // 
            // numericUpDownAmplitude
            // 
            this.numericUpDownAmplitude.Location = new System.Drawing.Point(176, 11);
            this.numericUpDownAmplitude.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.numericUpDownAmplitude.Minimum = new decimal(new int[] {
            10000,
            0,
            0,
            -2147483648});
            this.numericUpDownAmplitude.Name = "numericUpDownAmplitude";
            this.numericUpDownAmplitude.Size = new System.Drawing.Size(65, 20);
            this.numericUpDownAmplitude.TabIndex = 0;
            this.numericUpDownAmplitude.ValueChanged += new System.EventHandler(this.OnAmplitudeValueChanged);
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
            this.toolStrip.TabIndex = 52;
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
            // buttonOpenCloseCyclesUI
            // 
            this.buttonOpenCloseCyclesUI.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.buttonOpenCloseCyclesUI.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonOpenCloseCyclesUI.Image = global::Branelor.StimulationTool.Properties.Resources.open_close;
            this.buttonOpenCloseCyclesUI.Location = new System.Drawing.Point(176, 69);
            this.buttonOpenCloseCyclesUI.Name = "buttonOpenCloseCyclesUI";
            this.buttonOpenCloseCyclesUI.Size = new System.Drawing.Size(28, 22);
            this.buttonOpenCloseCyclesUI.TabIndex = 10;
            this.toolTip1.SetToolTip(this.buttonOpenCloseCyclesUI, "Open/Close advanced settings");
            this.buttonOpenCloseCyclesUI.UseVisualStyleBackColor = true;
            this.buttonOpenCloseCyclesUI.Click += new System.EventHandler(this.OnButtonOpenCloseCyclesUIClick);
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
            // PrimitiveUIBiPhasicRamp
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.toolStrip);
            this.Controls.Add(this.buttonOpenCloseCyclesUI);
            this.Controls.Add(this.panelCyclesUI);
            this.Controls.Add(this.labelAmplitude);
            this.Controls.Add(this.labelDuration);
            this.Controls.Add(this.labelISI);
            this.Controls.Add(this.labelCycles);
            this.Controls.Add(this.numericUpDownISI);
            this.Controls.Add(this.numericUpDownCycles);
            this.Controls.Add(this.numericUpDownDurationRamp1);
            this.Controls.Add(this.numericUpDownDurationPause);
            this.Controls.Add(this.numericUpDownDurationRamp2);
            this.Controls.Add(this.numericUpDownAmplitude);
            this.Name = "PrimitiveUIBiPhasicRamp";
            this.Size = new System.Drawing.Size(340, 220);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownDurationRamp2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownDurationPause)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownDurationRamp1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownCycles)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownISI)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownDeltaDurationPause)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownDeltaDurationRamp1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownDeltaDurationRamp2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownDeltaAmplitude)).EndInit();
            this.panelCyclesUI.ResumeLayout(false);
            this.panelCyclesUI.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownAmplitude)).EndInit();
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.NumericUpDown numericUpDownDurationRamp2;
        private System.Windows.Forms.NumericUpDown numericUpDownDurationPause;
        private System.Windows.Forms.NumericUpDown numericUpDownDurationRamp1;
        private System.Windows.Forms.NumericUpDown numericUpDownCycles;
        private System.Windows.Forms.NumericUpDown numericUpDownISI;
        private System.Windows.Forms.Label labelCycles;
        private System.Windows.Forms.Label labelISI;
        private System.Windows.Forms.Label labelDuration;
        private System.Windows.Forms.Label labelAmplitude;
        private System.Windows.Forms.NumericUpDown numericUpDownDeltaDurationPause;
        private System.Windows.Forms.NumericUpDown numericUpDownDeltaDurationRamp1;
        private System.Windows.Forms.NumericUpDown numericUpDownDeltaDurationRamp2;
        private System.Windows.Forms.Label labelDurationCycleMod;
        private System.Windows.Forms.NumericUpDown numericUpDownDeltaAmplitude;
        private System.Windows.Forms.Label labelAmplitudeCycleMod;
        private System.Windows.Forms.Panel panelCyclesUI;
        private System.Windows.Forms.Button buttonOpenCloseCyclesUI;
        private System.Windows.Forms.NumericUpDown numericUpDownAmplitude;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.ToolStrip toolStrip;
        private System.Windows.Forms.ToolStripButton toolStripButtonSaveAsDefault;
        private System.Windows.Forms.ToolStripButton toolStripButtonMarker;
    }
}
