using System;
using System.Windows.Forms;
using Branelor.FormsTools;

namespace Branelor.CMOS.GuiTools {
    partial class SensorArrayView {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.toolStripLabelCurrentElectrodePosition = new System.Windows.Forms.ToolStripLabel();
            this.toolStripSeparatorSelectSensor = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButtonSelectCompleteSensorArray = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonSelectSensorRemove = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparatorSelectSensorAutomatic = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButtonSelectSensorAutomatic = new System.Windows.Forms.ToolStripButton();
            this.toolStripLabelMinSpikes = new System.Windows.Forms.ToolStripLabel();
            this.toolStripNumericUpDownSensorSelectionThreshold = new Branelor.FormsTools.ToolStripNumericUpDown();
            this.toolStripComboBoxSensorAutoSelectionRoiSize = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripButtonSelectSensorAutomaticSettings = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparatorRoi = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripLabelROICursor = new System.Windows.Forms.ToolStripLabel();
            this.toolStripButtonSetROICursor = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparatorActivity = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripLabelThreshold = new System.Windows.Forms.ToolStripLabel();
            this.toolStripNumericUpDownThreshold = new Branelor.FormsTools.ToolStripNumericUpDown();
            this.toolStripSeparatorColorMapMinMax = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripLabelRange = new System.Windows.Forms.ToolStripLabel();
            this.toolStripNumericUpDownRange = new Branelor.FormsTools.ToolStripNumericUpDown();
            this.toolStripLabelColorMapScaleUnit = new System.Windows.Forms.ToolStripLabel();
            this.toolStripSeparatorOpenSettingsDialog = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButtonSaveImage = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonSettings = new System.Windows.Forms.ToolStripButton();
            this.panel = new System.Windows.Forms.Panel();
            this.toolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip
            // 
            this.toolStrip.BackColor = System.Drawing.SystemColors.Control;
            this.toolStrip.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripLabelCurrentElectrodePosition,
            this.toolStripSeparatorSelectSensor,
            this.toolStripButtonSelectCompleteSensorArray,
            this.toolStripButtonSelectSensorRemove,
            this.toolStripSeparatorSelectSensorAutomatic,
            this.toolStripButtonSelectSensorAutomatic,
            this.toolStripLabelMinSpikes,
            this.toolStripNumericUpDownSensorSelectionThreshold,
            this.toolStripComboBoxSensorAutoSelectionRoiSize,
            this.toolStripButtonSelectSensorAutomaticSettings,
            this.toolStripSeparatorRoi,
            this.toolStripLabelROICursor,
            this.toolStripButtonSetROICursor,
            this.toolStripSeparatorActivity,
            this.toolStripLabelThreshold,
            this.toolStripNumericUpDownThreshold,
            this.toolStripSeparatorColorMapMinMax,
            this.toolStripLabelRange,
            this.toolStripNumericUpDownRange,
            this.toolStripLabelColorMapScaleUnit,
            this.toolStripSeparatorOpenSettingsDialog,
            this.toolStripButtonSaveImage,
            this.toolStripButtonSettings});
            this.toolStrip.Location = new System.Drawing.Point(0, 423);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.Size = new System.Drawing.Size(1249, 35);
            this.toolStrip.TabIndex = 0;
            this.toolStrip.Text = "toolStrip";
            // 
            // toolStripLabelCurrentElectrodePosition
            // 
            this.toolStripLabelCurrentElectrodePosition.AutoSize = false;
            this.toolStripLabelCurrentElectrodePosition.AutoToolTip = true;
            this.toolStripLabelCurrentElectrodePosition.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.toolStripLabelCurrentElectrodePosition.Name = "toolStripLabelCurrentElectrodePosition";
            this.toolStripLabelCurrentElectrodePosition.Size = new System.Drawing.Size(60, 22);
            this.toolStripLabelCurrentElectrodePosition.Text = "---";
            this.toolStripLabelCurrentElectrodePosition.ToolTipText = "Sensor at Mouse Position";
            // 
            // toolStripSeparatorSelectSensor
            // 
            this.toolStripSeparatorSelectSensor.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.toolStripSeparatorSelectSensor.Name = "toolStripSeparatorSelectSensor";
            this.toolStripSeparatorSelectSensor.Size = new System.Drawing.Size(6, 35);
            // 
            // toolStripButtonSelectCompleteSensorArray
            // 
            this.toolStripButtonSelectCompleteSensorArray.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonSelectCompleteSensorArray.Image = global::Branelor.CMOS.GuiTools.Properties.Resources.CMOS_MEA_Control_select_all_sensors_24;
            this.toolStripButtonSelectCompleteSensorArray.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.toolStripButtonSelectCompleteSensorArray.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonSelectCompleteSensorArray.Name = "toolStripButtonSelectCompleteSensorArray";
            this.toolStripButtonSelectCompleteSensorArray.Size = new System.Drawing.Size(28, 32);
            this.toolStripButtonSelectCompleteSensorArray.Text = "toolStripButton1";
            this.toolStripButtonSelectCompleteSensorArray.ToolTipText = "Select complete Sensor Array";
            this.toolStripButtonSelectCompleteSensorArray.Click += new System.EventHandler(this.OnToolStripButtonSelectCompleteSensorArrayClick);
            // 
            // toolStripButtonSelectSensorRemove
            // 
            this.toolStripButtonSelectSensorRemove.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonSelectSensorRemove.Image = global::Branelor.CMOS.GuiTools.Properties.Resources.CMOS_MEA_Control_sensor_deselect_24;
            this.toolStripButtonSelectSensorRemove.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.toolStripButtonSelectSensorRemove.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonSelectSensorRemove.Name = "toolStripButtonSelectSensorRemove";
            this.toolStripButtonSelectSensorRemove.Size = new System.Drawing.Size(28, 32);
            this.toolStripButtonSelectSensorRemove.Text = "toolStripButton1";
            this.toolStripButtonSelectSensorRemove.ToolTipText = "Remove selected Sensors";
            this.toolStripButtonSelectSensorRemove.Click += new System.EventHandler(this.OnToolStripButtonSelectSensorsRemoveClick);
            // 
            // toolStripSeparatorSelectSensorAutomatic
            // 
            this.toolStripSeparatorSelectSensorAutomatic.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.toolStripSeparatorSelectSensorAutomatic.Name = "toolStripSeparatorSelectSensorAutomatic";
            this.toolStripSeparatorSelectSensorAutomatic.Size = new System.Drawing.Size(6, 35);
            // 
            // toolStripButtonSelectSensorAutomatic
            // 
            this.toolStripButtonSelectSensorAutomatic.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonSelectSensorAutomatic.Image = global::Branelor.CMOS.GuiTools.Properties.Resources.CMOS_MEA_Control_senso_auto_select_24;
            this.toolStripButtonSelectSensorAutomatic.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.toolStripButtonSelectSensorAutomatic.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonSelectSensorAutomatic.Name = "toolStripButtonSelectSensorAutomatic";
            this.toolStripButtonSelectSensorAutomatic.Size = new System.Drawing.Size(28, 32);
            this.toolStripButtonSelectSensorAutomatic.Text = "toolStripButton1";
            this.toolStripButtonSelectSensorAutomatic.ToolTipText = "Automatic Sensor Selection";
            this.toolStripButtonSelectSensorAutomatic.Click += new System.EventHandler(this.OnToolStripButtonSelectSensorsAutomaticClick);
            // 
            // toolStripLabelMinSpikes
            // 
            this.toolStripLabelMinSpikes.Name = "toolStripLabelMinSpikes";
            this.toolStripLabelMinSpikes.Size = new System.Drawing.Size(64, 32);
            this.toolStripLabelMinSpikes.Text = "Min Spikes";
            // 
            // toolStripNumericUpDownSensorSelectionThreshold
            // 
            this.toolStripNumericUpDownSensorSelectionThreshold.AutoSize = false;
            this.toolStripNumericUpDownSensorSelectionThreshold.DecimalPlaces = 0;
            this.toolStripNumericUpDownSensorSelectionThreshold.Increment = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.toolStripNumericUpDownSensorSelectionThreshold.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.toolStripNumericUpDownSensorSelectionThreshold.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.toolStripNumericUpDownSensorSelectionThreshold.Name = "toolStripNumericUpDownSensorSelectionThreshold";
            this.toolStripNumericUpDownSensorSelectionThreshold.Size = new System.Drawing.Size(50, 32);
            this.toolStripNumericUpDownSensorSelectionThreshold.Text = "1";
            this.toolStripNumericUpDownSensorSelectionThreshold.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.toolStripNumericUpDownSensorSelectionThreshold.ValueChanged += new System.EventHandler(this.OnToolStripNumericUpDownSensorSelectionThresholdValueChanged);
            // 
            // toolStripComboBoxSensorAutoSelectionRoiSize
            // 
            this.toolStripComboBoxSensorAutoSelectionRoiSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.toolStripComboBoxSensorAutoSelectionRoiSize.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.toolStripComboBoxSensorAutoSelectionRoiSize.Margin = new System.Windows.Forms.Padding(6, 0, 1, 0);
            this.toolStripComboBoxSensorAutoSelectionRoiSize.Name = "toolStripComboBoxSensorAutoSelectionRoiSize";
            this.toolStripComboBoxSensorAutoSelectionRoiSize.Size = new System.Drawing.Size(80, 35);
            this.toolStripComboBoxSensorAutoSelectionRoiSize.SelectedIndexChanged += new System.EventHandler(this.OnToolStripComboBoxSensorAutoSelectionRoiSizeChanged);
            // 
            // toolStripButtonSelectSensorAutomaticSettings
            // 
            this.toolStripButtonSelectSensorAutomaticSettings.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonSelectSensorAutomaticSettings.Image = global::Branelor.CMOS.GuiTools.Properties.Resources.CMOS_MEA_Control_settings;
            this.toolStripButtonSelectSensorAutomaticSettings.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.toolStripButtonSelectSensorAutomaticSettings.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonSelectSensorAutomaticSettings.Name = "toolStripButtonSelectSensorAutomaticSettings";
            this.toolStripButtonSelectSensorAutomaticSettings.Size = new System.Drawing.Size(28, 32);
            this.toolStripButtonSelectSensorAutomaticSettings.Text = "toolStripButton1";
            this.toolStripButtonSelectSensorAutomaticSettings.ToolTipText = "Open Sensor Selection Settings";
            this.toolStripButtonSelectSensorAutomaticSettings.Click += new System.EventHandler(this.OnToolStripButtonSelectSensorAutomaticSettingsClick);
            // 
            // toolStripSeparatorRoi
            // 
            this.toolStripSeparatorRoi.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.toolStripSeparatorRoi.Name = "toolStripSeparatorRoi";
            this.toolStripSeparatorRoi.Size = new System.Drawing.Size(6, 35);
            // 
            // toolStripLabelROICursor
            // 
            this.toolStripLabelROICursor.Name = "toolStripLabelROICursor";
            this.toolStripLabelROICursor.Size = new System.Drawing.Size(29, 32);
            this.toolStripLabelROICursor.Text = "ROI ";
            this.toolStripLabelROICursor.ToolTipText = "Region of Interest";
            // 
            // toolStripButtonSetROICursor
            // 
            this.toolStripButtonSetROICursor.AutoSize = false;
            this.toolStripButtonSetROICursor.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonSetROICursor.Image = global::Branelor.CMOS.GuiTools.Properties.Resources.CMOS_MEA_Control_roi_settings;
            this.toolStripButtonSetROICursor.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.toolStripButtonSetROICursor.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonSetROICursor.Name = "toolStripButtonSetROICursor";
            this.toolStripButtonSetROICursor.Size = new System.Drawing.Size(32, 32);
            this.toolStripButtonSetROICursor.Text = "toolStripButton1";
            this.toolStripButtonSetROICursor.ToolTipText = "Set selected ROI Cursor";
            this.toolStripButtonSetROICursor.Click += new System.EventHandler(this.OnToolStripButtonSetROICursorClick);
            // 
            // toolStripSeparatorActivity
            // 
            this.toolStripSeparatorActivity.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.toolStripSeparatorActivity.Name = "toolStripSeparatorActivity";
            this.toolStripSeparatorActivity.Size = new System.Drawing.Size(6, 35);
            // 
            // toolStripLabelThreshold
            // 
            this.toolStripLabelThreshold.Name = "toolStripLabelThreshold";
            this.toolStripLabelThreshold.Size = new System.Drawing.Size(60, 32);
            this.toolStripLabelThreshold.Text = "Threshold";
            // 
            // toolStripNumericUpDownThreshold
            // 
            this.toolStripNumericUpDownThreshold.DecimalPlaces = 0;
            this.toolStripNumericUpDownThreshold.Increment = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.toolStripNumericUpDownThreshold.Margin = new System.Windows.Forms.Padding(5, 1, 0, 2);
            this.toolStripNumericUpDownThreshold.Maximum = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.toolStripNumericUpDownThreshold.Minimum = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.toolStripNumericUpDownThreshold.Name = "toolStripNumericUpDownThreshold";
            this.toolStripNumericUpDownThreshold.Size = new System.Drawing.Size(41, 32);
            this.toolStripNumericUpDownThreshold.Text = "1";
            this.toolStripNumericUpDownThreshold.ToolTipText = "Signal StdDev Factor to define Threshold";
            this.toolStripNumericUpDownThreshold.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // toolStripSeparatorColorMapMinMax
            // 
            this.toolStripSeparatorColorMapMinMax.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.toolStripSeparatorColorMapMinMax.Name = "toolStripSeparatorColorMapMinMax";
            this.toolStripSeparatorColorMapMinMax.Size = new System.Drawing.Size(6, 35);
            // 
            // toolStripLabelRange
            // 
            this.toolStripLabelRange.Name = "toolStripLabelRange";
            this.toolStripLabelRange.Size = new System.Drawing.Size(40, 32);
            this.toolStripLabelRange.Text = "Range";
            // 
            // toolStripNumericUpDownRange
            // 
            this.toolStripNumericUpDownRange.AutoSize = false;
            this.toolStripNumericUpDownRange.DecimalPlaces = 0;
            this.toolStripNumericUpDownRange.Increment = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.toolStripNumericUpDownRange.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
            this.toolStripNumericUpDownRange.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            131072});
            this.toolStripNumericUpDownRange.Name = "toolStripNumericUpDownRange";
            this.toolStripNumericUpDownRange.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.toolStripNumericUpDownRange.Size = new System.Drawing.Size(60, 20);
            this.toolStripNumericUpDownRange.Text = "0";
            this.toolStripNumericUpDownRange.ToolTipText = "Set Color Map Min/Max Values [µV]";
            this.toolStripNumericUpDownRange.Value = new decimal(new int[] {
            1,
            0,
            0,
            131072});
            // 
            // toolStripLabelColorMapScaleUnit
            // 
            this.toolStripLabelColorMapScaleUnit.Name = "toolStripLabelColorMapScaleUnit";
            this.toolStripLabelColorMapScaleUnit.Size = new System.Drawing.Size(21, 32);
            this.toolStripLabelColorMapScaleUnit.Text = "µV";
            // 
            // toolStripSeparatorOpenSettingsDialog
            // 
            this.toolStripSeparatorOpenSettingsDialog.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.toolStripSeparatorOpenSettingsDialog.Name = "toolStripSeparatorOpenSettingsDialog";
            this.toolStripSeparatorOpenSettingsDialog.Size = new System.Drawing.Size(6, 35);
            // 
            // toolStripButtonSaveImage
            // 
            this.toolStripButtonSaveImage.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonSaveImage.Image = global::Branelor.CMOS.GuiTools.Properties.Resources.CMOS_MEA_Control_save;
            this.toolStripButtonSaveImage.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.toolStripButtonSaveImage.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonSaveImage.Name = "toolStripButtonSaveImage";
            this.toolStripButtonSaveImage.Size = new System.Drawing.Size(28, 32);
            this.toolStripButtonSaveImage.Text = "Save Image";
            this.toolStripButtonSaveImage.Click += new System.EventHandler(this.OnToolStripButtonSaveImageClick);
            // 
            // toolStripButtonSettings
            // 
            this.toolStripButtonSettings.AutoSize = false;
            this.toolStripButtonSettings.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonSettings.Image = global::Branelor.CMOS.GuiTools.Properties.Resources.CMOS_MEA_Control_settings;
            this.toolStripButtonSettings.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.toolStripButtonSettings.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonSettings.Name = "toolStripButtonSettings";
            this.toolStripButtonSettings.Size = new System.Drawing.Size(32, 32);
            this.toolStripButtonSettings.Text = "Stimulator Settings";
            this.toolStripButtonSettings.ToolTipText = "Open Settings Dialog";
            this.toolStripButtonSettings.Click += new System.EventHandler(this.OnToolStripButtonSettingsClick);
            // 
            // panel
            // 
            this.panel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel.Location = new System.Drawing.Point(0, 0);
            this.panel.Name = "panel";
            this.panel.Size = new System.Drawing.Size(1249, 423);
            this.panel.TabIndex = 1;
            // 
            // SensorArrayView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel);
            this.Controls.Add(this.toolStrip);
            this.DoubleBuffered = true;
            this.Name = "SensorArrayView";
            this.Size = new System.Drawing.Size(1249, 458);
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        
        private ToolStrip toolStrip;
        private ToolStripButton toolStripButtonSettings;
        private ToolStripButton toolStripButtonSetROICursor;
        private ToolStripNumericUpDown toolStripNumericUpDownThreshold;
        private ToolStripLabel toolStripLabelCurrentElectrodePosition;
        private ToolStripSeparator toolStripSeparatorActivity;
        private ToolStripNumericUpDown toolStripNumericUpDownRange;
        private ToolStripLabel toolStripLabelColorMapScaleUnit;
        private ToolStripSeparator toolStripSeparatorColorMapMinMax;
        private ToolStripLabel toolStripLabelThreshold;
        private ToolStripSeparator toolStripSeparatorRoi;
        private ToolStripLabel toolStripLabelROICursor;
        private Panel panel;
        private ToolStripSeparator toolStripSeparatorOpenSettingsDialog;
        private ToolStripLabel toolStripLabelRange;
        private ToolStripSeparator toolStripSeparatorSelectSensor;
        private ToolStripButton toolStripButtonSelectSensorAutomatic;
        private ToolStripButton toolStripButtonSelectSensorRemove;
        private ToolStripComboBox toolStripComboBoxSensorAutoSelectionRoiSize;
        private ToolStripButton toolStripButtonSelectCompleteSensorArray;
        private ToolStripSeparator toolStripSeparatorSelectSensorAutomatic;
        private ToolStripLabel toolStripLabelMinSpikes;
        private ToolStripNumericUpDown toolStripNumericUpDownSensorSelectionThreshold;
        private ToolStripButton toolStripButtonSelectSensorAutomaticSettings;
        private ToolStripButton toolStripButtonSaveImage;
    }
}
