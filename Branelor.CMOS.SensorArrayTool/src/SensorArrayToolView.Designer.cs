namespace Branelor.CMOS.SensorArrayTool
{
    partial class SensorArrayToolView
    {
        private System.ComponentModel.IContainer components = null;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SensorArrayToolView));
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.toolStripDropDownButtonTools = new System.Windows.Forms.ToolStripDropDownButton();
            this.toolStripSeparatorCalibration = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButtonCalibrateSensors = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparatorSensorSelection = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButtonDownloadSelectedSensors = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonFetchSpikeCount = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonFetchFieldPotential = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparatorSensorReset = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButtonSensorReset = new System.Windows.Forms.ToolStripButton();
            this.toolStripNumericUpDownSensorResetDuration = new Branelor.FormsTools.ToolStripNumericUpDown();
            this.toolStripLabelResetDuration = new System.Windows.Forms.ToolStripLabel();
            this.toolStripCheckBoxRepeatSensorReset = new Branelor.FormsTools.ToolStripCheckBox();
            this.toolStripNumericUpDownRepeatSensorResetInterval = new Branelor.FormsTools.ToolStripNumericUpDown();
            this.toolStripLabelResetIntervalUnit = new System.Windows.Forms.ToolStripLabel();
            this.toolStripCheckBoxResetFilterOff = new Branelor.FormsTools.ToolStripCheckBox();
            this.panel = new System.Windows.Forms.Panel();
            this.toolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip
            // 
            this.toolStrip.BackColor = System.Drawing.SystemColors.Control;
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripDropDownButtonTools,
            this.toolStripSeparatorCalibration,
            this.toolStripButtonCalibrateSensors,
            this.toolStripSeparatorSensorSelection,
            this.toolStripButtonDownloadSelectedSensors,
            this.toolStripButtonFetchSpikeCount,
            this.toolStripButtonFetchFieldPotential,
            this.toolStripSeparatorSensorReset,
            this.toolStripButtonSensorReset,
            this.toolStripNumericUpDownSensorResetDuration,
            this.toolStripLabelResetDuration,
            this.toolStripCheckBoxRepeatSensorReset,
            this.toolStripNumericUpDownRepeatSensorResetInterval,
            this.toolStripLabelResetIntervalUnit,
            this.toolStripCheckBoxResetFilterOff});
            this.toolStrip.Location = new System.Drawing.Point(0, 0);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.Size = new System.Drawing.Size(768, 31);
            this.toolStrip.TabIndex = 0;
            this.toolStrip.Text = "toolStrip1";
            // 
            // toolStripDropDownButtonTools
            // 
            this.toolStripDropDownButtonTools.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripDropDownButtonTools.Image = ((System.Drawing.Image)(resources.GetObject("toolStripDropDownButtonTools.Image")));
            this.toolStripDropDownButtonTools.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.toolStripDropDownButtonTools.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripDropDownButtonTools.Name = "toolStripDropDownButtonTools";
            this.toolStripDropDownButtonTools.Size = new System.Drawing.Size(29, 28);
            this.toolStripDropDownButtonTools.Text = "toolStripDropDownButton1";
            this.toolStripDropDownButtonTools.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.OnToolStripDropDownButtonToolsClick);
            // 
            // toolStripSeparatorCalibration
            // 
            this.toolStripSeparatorCalibration.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.toolStripSeparatorCalibration.Name = "toolStripSeparatorCalibration";
            this.toolStripSeparatorCalibration.Size = new System.Drawing.Size(6, 31);
            // 
            // toolStripButtonCalibrateSensors
            // 
            this.toolStripButtonCalibrateSensors.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonCalibrateSensors.Image = global::Branelor.CMOS.SensorArrayTool.Properties.Resources.CMOS_MEA_Control_calibrate;
            this.toolStripButtonCalibrateSensors.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.toolStripButtonCalibrateSensors.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonCalibrateSensors.Name = "toolStripButtonCalibrateSensors";
            this.toolStripButtonCalibrateSensors.Size = new System.Drawing.Size(28, 28);
            this.toolStripButtonCalibrateSensors.Text = "toolStripButton1";
            this.toolStripButtonCalibrateSensors.ToolTipText = "Calibrate Sensors";
            this.toolStripButtonCalibrateSensors.Click += new System.EventHandler(this.OnToolStripButtonCalibrateSensorsClick);
            // 
            // toolStripSeparatorSensorSelection
            // 
            this.toolStripSeparatorSensorSelection.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.toolStripSeparatorSensorSelection.Name = "toolStripSeparatorSensorSelection";
            this.toolStripSeparatorSensorSelection.Size = new System.Drawing.Size(6, 31);
            // 
            // toolStripButtonDownloadSelectedSensors
            // 
            this.toolStripButtonDownloadSelectedSensors.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonDownloadSelectedSensors.Image = global::Branelor.CMOS.SensorArrayTool.Properties.Resources.CMOS_MEA_Control_sensor_download_selected_24;
            this.toolStripButtonDownloadSelectedSensors.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.toolStripButtonDownloadSelectedSensors.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonDownloadSelectedSensors.Name = "toolStripButtonDownloadSelectedSensors";
            this.toolStripButtonDownloadSelectedSensors.Size = new System.Drawing.Size(28, 28);
            this.toolStripButtonDownloadSelectedSensors.Text = "toolStripButton1";
            this.toolStripButtonDownloadSelectedSensors.ToolTipText = "Download Selected Sensors to Data Acquisition";
            this.toolStripButtonDownloadSelectedSensors.Click += new System.EventHandler(this.OnToolStripButtonDownloadSelectedSensorsClick);
            // 
            // toolStripButtonFetchSpikeCount
            // 
            this.toolStripButtonFetchSpikeCount.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonFetchSpikeCount.Image = global::Branelor.CMOS.SensorArrayTool.Properties.Resources.CMOS_MEA_Control_get_spikes;
            this.toolStripButtonFetchSpikeCount.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.toolStripButtonFetchSpikeCount.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonFetchSpikeCount.Name = "toolStripButtonFetchSpikeCount";
            this.toolStripButtonFetchSpikeCount.Size = new System.Drawing.Size(28, 28);
            this.toolStripButtonFetchSpikeCount.Text = "toolStripButton1";
            this.toolStripButtonFetchSpikeCount.ToolTipText = "Fetch Spike Count from Spike Tool";
            this.toolStripButtonFetchSpikeCount.Click += new System.EventHandler(this.OnToolStripButtonFetchSpikeCountClick);
            // 
            // toolStripButtonFetchFieldPotential
            // 
            this.toolStripButtonFetchFieldPotential.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonFetchFieldPotential.Image = global::Branelor.CMOS.SensorArrayTool.Properties.Resources.CMOS_MEA_Control_field_potentials;
            this.toolStripButtonFetchFieldPotential.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.toolStripButtonFetchFieldPotential.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonFetchFieldPotential.Name = "toolStripButtonFetchFieldPotential";
            this.toolStripButtonFetchFieldPotential.Size = new System.Drawing.Size(28, 28);
            this.toolStripButtonFetchFieldPotential.Text = "toolStripButton1";
            this.toolStripButtonFetchFieldPotential.ToolTipText = "Fetch Activity from Activity Tool";
            this.toolStripButtonFetchFieldPotential.Click += new System.EventHandler(this.OnToolStripButtonFetchFieldPotentialClick);
            // 
            // toolStripSeparatorSensorReset
            // 
            this.toolStripSeparatorSensorReset.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.toolStripSeparatorSensorReset.Name = "toolStripSeparatorSensorReset";
            this.toolStripSeparatorSensorReset.Size = new System.Drawing.Size(6, 31);
            // 
            // toolStripButtonSensorReset
            // 
            this.toolStripButtonSensorReset.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonSensorReset.Image = global::Branelor.CMOS.SensorArrayTool.Properties.Resources.CMOS_MEA_Control_play_24;
            this.toolStripButtonSensorReset.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.toolStripButtonSensorReset.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonSensorReset.Name = "toolStripButtonSensorReset";
            this.toolStripButtonSensorReset.Size = new System.Drawing.Size(28, 28);
            this.toolStripButtonSensorReset.Text = "toolStripButton1";
            this.toolStripButtonSensorReset.ToolTipText = "Reset Sensors";
            this.toolStripButtonSensorReset.Click += new System.EventHandler(this.OnToolStripButtonSensorResetClick);
            // 
            // toolStripNumericUpDownSensorResetDuration
            // 
            this.toolStripNumericUpDownSensorResetDuration.AutoSize = false;
            this.toolStripNumericUpDownSensorResetDuration.DecimalPlaces = 3;
            this.toolStripNumericUpDownSensorResetDuration.Increment = new decimal(new int[] {
            4,
            0,
            0,
            131072});
            this.toolStripNumericUpDownSensorResetDuration.Margin = new System.Windows.Forms.Padding(6, 1, 0, 2);
            this.toolStripNumericUpDownSensorResetDuration.Maximum = new decimal(new int[] {
            4,
            0,
            0,
            0});
            this.toolStripNumericUpDownSensorResetDuration.Minimum = new decimal(new int[] {
            12,
            0,
            0,
            131072});
            this.toolStripNumericUpDownSensorResetDuration.Name = "toolStripNumericUpDownSensorResetDuration";
            this.toolStripNumericUpDownSensorResetDuration.Size = new System.Drawing.Size(60, 20);
            this.toolStripNumericUpDownSensorResetDuration.Text = "0,200";
            this.toolStripNumericUpDownSensorResetDuration.Value = new decimal(new int[] {
            200,
            0,
            0,
            196608});
            this.toolStripNumericUpDownSensorResetDuration.ValueChanged += new System.EventHandler(this.OnToolStripNumericUpDownSensorResetDurationValueChanged);
            // 
            // toolStripLabelResetDuration
            // 
            this.toolStripLabelResetDuration.Name = "toolStripLabelResetDuration";
            this.toolStripLabelResetDuration.Size = new System.Drawing.Size(23, 28);
            this.toolStripLabelResetDuration.Text = "ms";
            // 
            // toolStripCheckBoxRepeatSensorReset
            // 
            this.toolStripCheckBoxRepeatSensorReset.Checked = false;
            this.toolStripCheckBoxRepeatSensorReset.Margin = new System.Windows.Forms.Padding(6, 1, 0, 2);
            this.toolStripCheckBoxRepeatSensorReset.Name = "toolStripCheckBoxRepeatSensorReset";
            this.toolStripCheckBoxRepeatSensorReset.Size = new System.Drawing.Size(62, 28);
            this.toolStripCheckBoxRepeatSensorReset.Text = "Repeat";
            this.toolStripCheckBoxRepeatSensorReset.ToolTipText = "Repeat sensor reset";
            this.toolStripCheckBoxRepeatSensorReset.CheckedChanged += new System.EventHandler(this.OnToolStripCheckBoxRepeatSensorResetCheckedChanged);
            // 
            // toolStripNumericUpDownRepeatSensorResetInterval
            // 
            this.toolStripNumericUpDownRepeatSensorResetInterval.AutoSize = false;
            this.toolStripNumericUpDownRepeatSensorResetInterval.DecimalPlaces = 1;
            this.toolStripNumericUpDownRepeatSensorResetInterval.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.toolStripNumericUpDownRepeatSensorResetInterval.Maximum = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.toolStripNumericUpDownRepeatSensorResetInterval.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.toolStripNumericUpDownRepeatSensorResetInterval.Name = "toolStripNumericUpDownRepeatSensorResetInterval";
            this.toolStripNumericUpDownRepeatSensorResetInterval.Size = new System.Drawing.Size(50, 20);
            this.toolStripNumericUpDownRepeatSensorResetInterval.Text = "0,1";
            this.toolStripNumericUpDownRepeatSensorResetInterval.Value = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.toolStripNumericUpDownRepeatSensorResetInterval.ValueChanged += new System.EventHandler(this.OnToolStripNumericUpDownRepeatSensorResetIntervalValueChanged);
            // 
            // toolStripLabelResetIntervalUnit
            // 
            this.toolStripLabelResetIntervalUnit.Name = "toolStripLabelResetIntervalUnit";
            this.toolStripLabelResetIntervalUnit.Size = new System.Drawing.Size(12, 28);
            this.toolStripLabelResetIntervalUnit.Text = "s";
            // 
            // toolStripCheckBoxResetFilterOff
            // 
            this.toolStripCheckBoxResetFilterOff.Checked = false;
            this.toolStripCheckBoxResetFilterOff.Margin = new System.Windows.Forms.Padding(6, 1, 0, 2);
            this.toolStripCheckBoxResetFilterOff.Name = "toolStripCheckBoxResetFilterOff";
            this.toolStripCheckBoxResetFilterOff.Size = new System.Drawing.Size(135, 28);
            this.toolStripCheckBoxResetFilterOff.Text = "Artefact Suppression";
            this.toolStripCheckBoxResetFilterOff.CheckedChanged += new System.EventHandler(this.OnToolStripCheckBoxResetfilterOffCheckedChanged);
            // 
            // panel
            // 
            this.panel.BackColor = System.Drawing.SystemColors.Control;
            this.panel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel.Location = new System.Drawing.Point(0, 31);
            this.panel.Name = "panel";
            this.panel.Size = new System.Drawing.Size(768, 413);
            this.panel.TabIndex = 1;
            // 
            // SensorArrayToolView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel);
            this.Controls.Add(this.toolStrip);
            this.Name = "SensorArrayToolView";
            this.Size = new System.Drawing.Size(768, 444);
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.ToolStrip toolStrip;
        private System.Windows.Forms.Panel panel;
        private System.Windows.Forms.ToolStripDropDownButton toolStripDropDownButtonTools;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparatorCalibration;
        private System.Windows.Forms.ToolStripButton toolStripButtonDownloadSelectedSensors;
        private System.Windows.Forms.ToolStripButton toolStripButtonCalibrateSensors;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparatorSensorSelection;
        private System.Windows.Forms.ToolStripButton toolStripButtonFetchSpikeCount;
        private System.Windows.Forms.ToolStripButton toolStripButtonFetchFieldPotential;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparatorSensorReset;
        private System.Windows.Forms.ToolStripButton toolStripButtonSensorReset;
        private System.Windows.Forms.ToolStripLabel toolStripLabelResetDuration;
        private System.Windows.Forms.ToolStripLabel toolStripLabelResetIntervalUnit;
        private Branelor.FormsTools.ToolStripCheckBox toolStripCheckBoxRepeatSensorReset;
        private Branelor.FormsTools.ToolStripCheckBox toolStripCheckBoxResetFilterOff;
        private Branelor.FormsTools.ToolStripNumericUpDown toolStripNumericUpDownSensorResetDuration;
        private Branelor.FormsTools.ToolStripNumericUpDown toolStripNumericUpDownRepeatSensorResetInterval;
    }
}
