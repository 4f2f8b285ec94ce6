namespace Branelor.CMOS.SpikeTool
{
    partial class SpikeToolArrayView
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
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SpikeToolArrayView));
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.toolStripDropDownButtonThresholdTypes = new System.Windows.Forms.ToolStripDropDownButton();
            this.toolStripLabelThreshold = new System.Windows.Forms.ToolStripLabel();
            this.toolStripNumericUpDownSpikeThreshold = new Branelor.FormsTools.ToolStripNumericUpDown();
            this.toolStripLabelStdDev = new System.Windows.Forms.ToolStripLabel();
            this.toolStripButtonUpdateStdDevMeasure = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparatorSettings = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripCheckBoxDisplayOffsetCorrection = new Branelor.FormsTools.ToolStripCheckBox();
            this.toolStripButtonDisplayOffsetCorrectionReset = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButtonSettings = new System.Windows.Forms.ToolStripButton();
            this.panel = new System.Windows.Forms.Panel();
            this.toolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip
            // 
            this.toolStrip.BackColor = System.Drawing.SystemColors.Control;
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripDropDownButtonThresholdTypes,
            this.toolStripLabelThreshold,
            this.toolStripNumericUpDownSpikeThreshold,
            this.toolStripLabelStdDev,
            this.toolStripButtonUpdateStdDevMeasure,
            this.toolStripSeparatorSettings,
            this.toolStripCheckBoxDisplayOffsetCorrection,
            this.toolStripButtonDisplayOffsetCorrectionReset,
            this.toolStripSeparator1,
            this.toolStripButtonSettings});
            this.toolStrip.Location = new System.Drawing.Point(0, 0);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.Size = new System.Drawing.Size(528, 31);
            this.toolStrip.TabIndex = 0;
            this.toolStrip.Text = "toolStrip1";
            // 
            // toolStripDropDownButtonThresholdTypes
            // 
            this.toolStripDropDownButtonThresholdTypes.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripDropDownButtonThresholdTypes.Image = ((System.Drawing.Image)(resources.GetObject("toolStripDropDownButtonThresholdTypes.Image")));
            this.toolStripDropDownButtonThresholdTypes.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.toolStripDropDownButtonThresholdTypes.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripDropDownButtonThresholdTypes.Name = "toolStripDropDownButtonThresholdTypes";
            this.toolStripDropDownButtonThresholdTypes.Size = new System.Drawing.Size(29, 28);
            this.toolStripDropDownButtonThresholdTypes.Text = "Type of Threshlod";
            this.toolStripDropDownButtonThresholdTypes.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.OnToolStripDropDownButtonThresholdTypesDropDownItemClicked);
            // 
            // toolStripLabelThreshold
            // 
            this.toolStripLabelThreshold.Name = "toolStripLabelThreshold";
            this.toolStripLabelThreshold.Size = new System.Drawing.Size(59, 28);
            this.toolStripLabelThreshold.Text = "Threshold";
            // 
            // toolStripNumericUpDownSpikeThreshold
            // 
            this.toolStripNumericUpDownSpikeThreshold.DecimalPlaces = 0;
            this.toolStripNumericUpDownSpikeThreshold.Increment = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.toolStripNumericUpDownSpikeThreshold.Margin = new System.Windows.Forms.Padding(5, 1, 0, 2);
            this.toolStripNumericUpDownSpikeThreshold.Maximum = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.toolStripNumericUpDownSpikeThreshold.Minimum = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.toolStripNumericUpDownSpikeThreshold.Name = "toolStripNumericUpDownSpikeThreshold";
            this.toolStripNumericUpDownSpikeThreshold.Size = new System.Drawing.Size(41, 28);
            this.toolStripNumericUpDownSpikeThreshold.Text = "1";
            this.toolStripNumericUpDownSpikeThreshold.ToolTipText = "Signal StdDev Factor to define Threshold";
            this.toolStripNumericUpDownSpikeThreshold.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // toolStripLabelStdDev
            // 
            this.toolStripLabelStdDev.Name = "toolStripLabelStdDev";
            this.toolStripLabelStdDev.Size = new System.Drawing.Size(44, 28);
            this.toolStripLabelStdDev.Text = "StdDev";
            this.toolStripLabelStdDev.TextImageRelation = System.Windows.Forms.TextImageRelation.TextBeforeImage;
            this.toolStripLabelStdDev.ToolTipText = "StdDev";
            // 
            // toolStripButtonUpdateStdDevMeasure
            // 
            this.toolStripButtonUpdateStdDevMeasure.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonUpdateStdDevMeasure.Image = global::Branelor.CMOS.SpikeTool.Properties.Resources.CMOS_MEA_Control_meassure_std_dev;
            this.toolStripButtonUpdateStdDevMeasure.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.toolStripButtonUpdateStdDevMeasure.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonUpdateStdDevMeasure.Margin = new System.Windows.Forms.Padding(5, 1, 0, 2);
            this.toolStripButtonUpdateStdDevMeasure.Name = "toolStripButtonUpdateStdDevMeasure";
            this.toolStripButtonUpdateStdDevMeasure.Size = new System.Drawing.Size(28, 28);
            this.toolStripButtonUpdateStdDevMeasure.Text = "Update StdDev Measure";
            this.toolStripButtonUpdateStdDevMeasure.Click += new System.EventHandler(this.OnToolStripButtonUpdateStdDevMeasureClick);
            // 
            // toolStripSeparatorSettings
            // 
            this.toolStripSeparatorSettings.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.toolStripSeparatorSettings.Name = "toolStripSeparatorSettings";
            this.toolStripSeparatorSettings.Size = new System.Drawing.Size(6, 31);
            // 
            // toolStripCheckBoxDisplayOffsetCorrection
            // 
            this.toolStripCheckBoxDisplayOffsetCorrection.Checked = false;
            this.toolStripCheckBoxDisplayOffsetCorrection.Name = "toolStripCheckBoxDisplayOffsetCorrection";
            this.toolStripCheckBoxDisplayOffsetCorrection.Size = new System.Drawing.Size(117, 28);
            this.toolStripCheckBoxDisplayOffsetCorrection.Text = "Offset Correction";
            this.toolStripCheckBoxDisplayOffsetCorrection.ToolTipText = "Display Offset Correction";
            this.toolStripCheckBoxDisplayOffsetCorrection.Click += new System.EventHandler(this.OnToolStripCheckBoxDisplayOffsetCorrectionClick);
            // 
            // toolStripButtonDisplayOffsetCorrectionReset
            // 
            this.toolStripButtonDisplayOffsetCorrectionReset.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonDisplayOffsetCorrectionReset.Image = global::Branelor.CMOS.SpikeTool.Properties.Resources.CMOS_MEA_Control_offset_reset;
            this.toolStripButtonDisplayOffsetCorrectionReset.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.toolStripButtonDisplayOffsetCorrectionReset.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonDisplayOffsetCorrectionReset.Name = "toolStripButtonDisplayOffsetCorrectionReset";
            this.toolStripButtonDisplayOffsetCorrectionReset.Size = new System.Drawing.Size(28, 28);
            this.toolStripButtonDisplayOffsetCorrectionReset.Text = "toolStripButton1";
            this.toolStripButtonDisplayOffsetCorrectionReset.ToolTipText = "Reset Offsets";
            this.toolStripButtonDisplayOffsetCorrectionReset.Click += new System.EventHandler(this.OnToolStripButtonDisplayOffsetCorrectionReset);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 31);
            // 
            // toolStripButtonSettings
            // 
            this.toolStripButtonSettings.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonSettings.Image = global::Branelor.CMOS.SpikeTool.Properties.Resources.CMOS_MEA_Control_settings;
            this.toolStripButtonSettings.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.toolStripButtonSettings.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonSettings.Name = "toolStripButtonSettings";
            this.toolStripButtonSettings.Size = new System.Drawing.Size(28, 28);
            this.toolStripButtonSettings.Text = "Edit detection settings";
            this.toolStripButtonSettings.ToolTipText = "Open Settings Dialog";
            this.toolStripButtonSettings.Click += new System.EventHandler(this.OnToolStripButtonSettingsClick);
            // 
            // panel
            // 
            this.panel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel.Location = new System.Drawing.Point(0, 31);
            this.panel.Name = "panel";
            this.panel.Size = new System.Drawing.Size(528, 414);
            this.panel.TabIndex = 1;
            // 
            // SpikeToolArrayView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel);
            this.Controls.Add(this.toolStrip);
            this.Name = "SpikeToolArrayView";
            this.Size = new System.Drawing.Size(528, 445);
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ToolStrip toolStrip;
        private System.Windows.Forms.Panel panel;
        private System.Windows.Forms.ToolStripButton toolStripButtonSettings;
        private System.Windows.Forms.ToolStripDropDownButton toolStripDropDownButtonThresholdTypes;
        private Branelor.FormsTools.ToolStripNumericUpDown toolStripNumericUpDownSpikeThreshold;
        private System.Windows.Forms.ToolStripButton toolStripButtonUpdateStdDevMeasure;
        private System.Windows.Forms.ToolStripLabel toolStripLabelThreshold;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparatorSettings;
        private System.Windows.Forms.ToolStripLabel toolStripLabelStdDev;
        private Branelor.FormsTools.ToolStripCheckBox toolStripCheckBoxDisplayOffsetCorrection;
        private System.Windows.Forms.ToolStripButton toolStripButtonDisplayOffsetCorrectionReset;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
    }
}
