namespace Branelor.CMOS.SpikeTool
{
    partial class DlgSettingsSpikeTool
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
            if(disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DlgSettingsSpikeTool));
            this.buttonClose = new System.Windows.Forms.Button();
            this.groupBoxNoiseMeasure = new System.Windows.Forms.GroupBox();
            this.numericUpDownNoiseMeasureRepeat = new System.Windows.Forms.NumericUpDown();
            this.label14 = new System.Windows.Forms.Label();
            this.comboBoxNoiseMeasureTiming = new System.Windows.Forms.ComboBox();
            this.label13 = new System.Windows.Forms.Label();
            this.numericUpDownNoiseMeasureDuration = new System.Windows.Forms.NumericUpDown();
            this.label12 = new System.Windows.Forms.Label();
            this.comboBoxNoiseMeasure = new System.Windows.Forms.ComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this.groupBoxSpikeDetection = new System.Windows.Forms.GroupBox();
            this.numericUpDownThreshold = new System.Windows.Forms.NumericUpDown();
            this.labelThreshold = new System.Windows.Forms.Label();
            this.comboBoxThresholdType = new System.Windows.Forms.ComboBox();
            this.label7 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.numericUpDownDetectionDeadTime = new System.Windows.Forms.NumericUpDown();
            this.groupBoxSpikeCutout = new System.Windows.Forms.GroupBox();
            this.checkBoxExtractWaveform = new System.Windows.Forms.CheckBox();
            this.label8 = new System.Windows.Forms.Label();
            this.comboBoxWaveformAlignment = new System.Windows.Forms.ComboBox();
            this.numericUpDownPreInterval = new System.Windows.Forms.NumericUpDown();
            this.numericUpDownPostInterval = new System.Windows.Forms.NumericUpDown();
            this.label4 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.groupBoxNoiseMeasure.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownNoiseMeasureRepeat)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownNoiseMeasureDuration)).BeginInit();
            this.groupBoxSpikeDetection.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownThreshold)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownDetectionDeadTime)).BeginInit();
            this.groupBoxSpikeCutout.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownPreInterval)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownPostInterval)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonClose
            // 
            this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonClose.Location = new System.Drawing.Point(165, 436);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(75, 23);
            this.buttonClose.TabIndex = 31;
            this.buttonClose.Text = "Close";
            this.buttonClose.UseVisualStyleBackColor = true;
            // 
            // groupBoxNoiseMeasure
            // 
            this.groupBoxNoiseMeasure.Controls.Add(this.numericUpDownNoiseMeasureRepeat);
            this.groupBoxNoiseMeasure.Controls.Add(this.label14);
            this.groupBoxNoiseMeasure.Controls.Add(this.comboBoxNoiseMeasureTiming);
            this.groupBoxNoiseMeasure.Controls.Add(this.label13);
            this.groupBoxNoiseMeasure.Controls.Add(this.numericUpDownNoiseMeasureDuration);
            this.groupBoxNoiseMeasure.Controls.Add(this.label12);
            this.groupBoxNoiseMeasure.Controls.Add(this.comboBoxNoiseMeasure);
            this.groupBoxNoiseMeasure.Controls.Add(this.label5);
            this.groupBoxNoiseMeasure.Location = new System.Drawing.Point(35, 15);
            this.groupBoxNoiseMeasure.Name = "groupBoxNoiseMeasure";
            this.groupBoxNoiseMeasure.Size = new System.Drawing.Size(335, 135);
            this.groupBoxNoiseMeasure.TabIndex = 43;
            this.groupBoxNoiseMeasure.TabStop = false;
            this.groupBoxNoiseMeasure.Text = "Noise Measure";
            // 
            // numericUpDownNoiseMeasureRepeat
            // 
            this.numericUpDownNoiseMeasureRepeat.Location = new System.Drawing.Point(155, 99);
            this.numericUpDownNoiseMeasureRepeat.Maximum = new decimal(new int[] { 3600, 0, 0, 0 });
            this.numericUpDownNoiseMeasureRepeat.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numericUpDownNoiseMeasureRepeat.Name = "numericUpDownNoiseMeasureRepeat";
            this.numericUpDownNoiseMeasureRepeat.Size = new System.Drawing.Size(75, 20);
            this.numericUpDownNoiseMeasureRepeat.TabIndex = 46;
            this.numericUpDownNoiseMeasureRepeat.Value = new decimal(new int[] { 10, 0, 0, 0 });
            this.numericUpDownNoiseMeasureRepeat.ValueChanged += new System.EventHandler(this.OnNumericUpDownNoiseMeasureRepeatValueChanged);
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(18, 101);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(56, 13);
            this.label14.TabIndex = 45;
            this.label14.Text = "Repeat [s]";
            // 
            // comboBoxNoiseMeasureTiming
            // 
            this.comboBoxNoiseMeasureTiming.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxNoiseMeasureTiming.FormattingEnabled = true;
            this.comboBoxNoiseMeasureTiming.Location = new System.Drawing.Point(155, 46);
            this.comboBoxNoiseMeasureTiming.Name = "comboBoxNoiseMeasureTiming";
            this.comboBoxNoiseMeasureTiming.Size = new System.Drawing.Size(151, 21);
            this.comboBoxNoiseMeasureTiming.TabIndex = 44;
            this.comboBoxNoiseMeasureTiming.SelectedIndexChanged += new System.EventHandler(this.OnComboBoxNoiseMeasureTimingSelectedIndexChanged);
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(18, 50);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(38, 13);
            this.label13.TabIndex = 43;
            this.label13.Text = "Timing";
            // 
            // numericUpDownNoiseMeasureDuration
            // 
            this.numericUpDownNoiseMeasureDuration.Increment = new decimal(new int[] { 100, 0, 0, 0 });
            this.numericUpDownNoiseMeasureDuration.Location = new System.Drawing.Point(155, 73);
            this.numericUpDownNoiseMeasureDuration.Maximum = new decimal(new int[] { 1000, 0, 0, 0 });
            this.numericUpDownNoiseMeasureDuration.Minimum = new decimal(new int[] { 100, 0, 0, 0 });
            this.numericUpDownNoiseMeasureDuration.Name = "numericUpDownNoiseMeasureDuration";
            this.numericUpDownNoiseMeasureDuration.Size = new System.Drawing.Size(75, 20);
            this.numericUpDownNoiseMeasureDuration.TabIndex = 42;
            this.numericUpDownNoiseMeasureDuration.Value = new decimal(new int[] { 100, 0, 0, 0 });
            this.numericUpDownNoiseMeasureDuration.ValueChanged += new System.EventHandler(this.OnNumericUpDownNoiseMeasureDuration);
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(18, 75);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(69, 13);
            this.label12.TabIndex = 40;
            this.label12.Text = "Duration [ms]";
            // 
            // comboBoxNoiseMeasure
            // 
            this.comboBoxNoiseMeasure.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxNoiseMeasure.FormattingEnabled = true;
            this.comboBoxNoiseMeasure.Location = new System.Drawing.Point(155, 19);
            this.comboBoxNoiseMeasure.Name = "comboBoxNoiseMeasure";
            this.comboBoxNoiseMeasure.Size = new System.Drawing.Size(151, 21);
            this.comboBoxNoiseMeasure.TabIndex = 32;
            this.comboBoxNoiseMeasure.SelectedIndexChanged += new System.EventHandler(this.OnComboBoxNoiseMeasureSelectedIndexChanged);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(18, 23);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(78, 13);
            this.label5.TabIndex = 31;
            this.label5.Text = "Noise Measure";
            // 
            // groupBoxSpikeDetection
            // 
            this.groupBoxSpikeDetection.Controls.Add(this.numericUpDownThreshold);
            this.groupBoxSpikeDetection.Controls.Add(this.labelThreshold);
            this.groupBoxSpikeDetection.Controls.Add(this.comboBoxThresholdType);
            this.groupBoxSpikeDetection.Controls.Add(this.label7);
            this.groupBoxSpikeDetection.Controls.Add(this.label3);
            this.groupBoxSpikeDetection.Controls.Add(this.numericUpDownDetectionDeadTime);
            this.groupBoxSpikeDetection.Location = new System.Drawing.Point(35, 156);
            this.groupBoxSpikeDetection.Name = "groupBoxSpikeDetection";
            this.groupBoxSpikeDetection.Size = new System.Drawing.Size(335, 108);
            this.groupBoxSpikeDetection.TabIndex = 41;
            this.groupBoxSpikeDetection.TabStop = false;
            this.groupBoxSpikeDetection.Text = "Detection";
            // 
            // numericUpDownThreshold
            // 
            this.numericUpDownThreshold.BackColor = System.Drawing.SystemColors.Window;
            this.numericUpDownThreshold.DecimalPlaces = 1;
            this.numericUpDownThreshold.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
            this.numericUpDownThreshold.Location = new System.Drawing.Point(155, 48);
            this.numericUpDownThreshold.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numericUpDownThreshold.Name = "numericUpDownThreshold";
            this.numericUpDownThreshold.Size = new System.Drawing.Size(151, 20);
            this.numericUpDownThreshold.TabIndex = 27;
            this.numericUpDownThreshold.Value = new decimal(new int[] { 1, 0, 0, 0 });
            this.numericUpDownThreshold.ValueChanged += new System.EventHandler(this.OnNumericUpDownThresholdValueChanged);
            // 
            // labelThreshold
            // 
            this.labelThreshold.AutoSize = true;
            this.labelThreshold.Location = new System.Drawing.Point(18, 24);
            this.labelThreshold.Name = "labelThreshold";
            this.labelThreshold.Size = new System.Drawing.Size(81, 13);
            this.labelThreshold.TabIndex = 25;
            this.labelThreshold.Text = "Threshold Type";
            // 
            // comboBoxThresholdType
            // 
            this.comboBoxThresholdType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxThresholdType.FormattingEnabled = true;
            this.comboBoxThresholdType.Location = new System.Drawing.Point(155, 22);
            this.comboBoxThresholdType.Name = "comboBoxThresholdType";
            this.comboBoxThresholdType.Size = new System.Drawing.Size(151, 21);
            this.comboBoxThresholdType.TabIndex = 26;
            this.comboBoxThresholdType.SelectedIndexChanged += new System.EventHandler(this.OnComboBoxThresholdTypeSelectedIndexChanged);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(18, 50);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(54, 13);
            this.label7.TabIndex = 28;
            this.label7.Text = "Threshold";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(18, 76);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(130, 13);
            this.label3.TabIndex = 29;
            this.label3.Text = "Detection Dead Time [ms]";
            // 
            // numericUpDownDetectionDeadTime
            // 
            this.numericUpDownDetectionDeadTime.BackColor = System.Drawing.SystemColors.Window;
            this.numericUpDownDetectionDeadTime.DecimalPlaces = 1;
            this.numericUpDownDetectionDeadTime.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
            this.numericUpDownDetectionDeadTime.Location = new System.Drawing.Point(155, 73);
            this.numericUpDownDetectionDeadTime.Minimum = new decimal(new int[] { 1, 0, 0, 65536 });
            this.numericUpDownDetectionDeadTime.Name = "numericUpDownDetectionDeadTime";
            this.numericUpDownDetectionDeadTime.Size = new System.Drawing.Size(151, 20);
            this.numericUpDownDetectionDeadTime.TabIndex = 30;
            this.numericUpDownDetectionDeadTime.Value = new decimal(new int[] { 5, 0, 0, 0 });
            this.numericUpDownDetectionDeadTime.ValueChanged += new System.EventHandler(this.OnNumericUpDownDetectionDeadTimeValueChanged);
            // 
            // groupBoxSpikeCutout
            // 
            this.groupBoxSpikeCutout.Controls.Add(this.checkBoxExtractWaveform);
            this.groupBoxSpikeCutout.Controls.Add(this.label8);
            this.groupBoxSpikeCutout.Controls.Add(this.comboBoxWaveformAlignment);
            this.groupBoxSpikeCutout.Controls.Add(this.numericUpDownPreInterval);
            this.groupBoxSpikeCutout.Controls.Add(this.numericUpDownPostInterval);
            this.groupBoxSpikeCutout.Controls.Add(this.label4);
            this.groupBoxSpikeCutout.Controls.Add(this.label1);
            this.groupBoxSpikeCutout.Controls.Add(this.label2);
            this.groupBoxSpikeCutout.Location = new System.Drawing.Point(35, 270);
            this.groupBoxSpikeCutout.Name = "groupBoxSpikeCutout";
            this.groupBoxSpikeCutout.Size = new System.Drawing.Size(335, 135);
            this.groupBoxSpikeCutout.TabIndex = 42;
            this.groupBoxSpikeCutout.TabStop = false;
            this.groupBoxSpikeCutout.Text = "Spike Cutout";
            // 
            // checkBoxExtractWaveform
            // 
            this.checkBoxExtractWaveform.AutoSize = true;
            this.checkBoxExtractWaveform.Location = new System.Drawing.Point(155, 24);
            this.checkBoxExtractWaveform.Margin = new System.Windows.Forms.Padding(2);
            this.checkBoxExtractWaveform.Name = "checkBoxExtractWaveform";
            this.checkBoxExtractWaveform.Size = new System.Drawing.Size(15, 14);
            this.checkBoxExtractWaveform.TabIndex = 39;
            this.checkBoxExtractWaveform.UseVisualStyleBackColor = true;
            this.checkBoxExtractWaveform.CheckedChanged += new System.EventHandler(this.OnCheckBoxExtractWaveform);
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(18, 25);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(92, 13);
            this.label8.TabIndex = 38;
            this.label8.Text = "Extract Waveform";
            // 
            // comboBoxWaveformAlignment
            // 
            this.comboBoxWaveformAlignment.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxWaveformAlignment.FormattingEnabled = true;
            this.comboBoxWaveformAlignment.Location = new System.Drawing.Point(155, 47);
            this.comboBoxWaveformAlignment.Name = "comboBoxWaveformAlignment";
            this.comboBoxWaveformAlignment.Size = new System.Drawing.Size(151, 21);
            this.comboBoxWaveformAlignment.TabIndex = 37;
            this.comboBoxWaveformAlignment.SelectedIndexChanged += new System.EventHandler(this.OnComboBoxWaveformAlignmentSelectedIndexChanged);
            // 
            // numericUpDownPreInterval
            // 
            this.numericUpDownPreInterval.BackColor = System.Drawing.SystemColors.Window;
            this.numericUpDownPreInterval.DecimalPlaces = 1;
            this.numericUpDownPreInterval.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
            this.numericUpDownPreInterval.Location = new System.Drawing.Point(155, 74);
            this.numericUpDownPreInterval.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numericUpDownPreInterval.Name = "numericUpDownPreInterval";
            this.numericUpDownPreInterval.Size = new System.Drawing.Size(151, 20);
            this.numericUpDownPreInterval.TabIndex = 32;
            this.numericUpDownPreInterval.Value = new decimal(new int[] { 1, 0, 0, 0 });
            this.numericUpDownPreInterval.ValueChanged += new System.EventHandler(this.OnNumericUpDownPreIntervalValueChanged);
            // 
            // numericUpDownPostInterval
            // 
            this.numericUpDownPostInterval.BackColor = System.Drawing.SystemColors.Window;
            this.numericUpDownPostInterval.DecimalPlaces = 1;
            this.numericUpDownPostInterval.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
            this.numericUpDownPostInterval.Location = new System.Drawing.Point(155, 99);
            this.numericUpDownPostInterval.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numericUpDownPostInterval.Name = "numericUpDownPostInterval";
            this.numericUpDownPostInterval.Size = new System.Drawing.Size(151, 20);
            this.numericUpDownPostInterval.TabIndex = 33;
            this.numericUpDownPostInterval.Value = new decimal(new int[] { 1, 0, 0, 0 });
            this.numericUpDownPostInterval.ValueChanged += new System.EventHandler(this.OnNumericUpDownPostIntervalValueChanged);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(18, 50);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(105, 13);
            this.label4.TabIndex = 36;
            this.label4.Text = "Waveform Alignment";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(18, 76);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(83, 13);
            this.label1.TabIndex = 34;
            this.label1.Text = "Pre Interval [ms]";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(18, 100);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(88, 13);
            this.label2.TabIndex = 35;
            this.label2.Text = "Post Interval [ms]";
            // 
            // DlgSettingsSpikeTool
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(404, 473);
            this.Controls.Add(this.groupBoxNoiseMeasure);
            this.Controls.Add(this.groupBoxSpikeDetection);
            this.Controls.Add(this.groupBoxSpikeCutout);
            this.Controls.Add(this.buttonClose);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DlgSettingsSpikeTool";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Spike Tool Settings";
            this.groupBoxNoiseMeasure.ResumeLayout(false);
            this.groupBoxNoiseMeasure.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownNoiseMeasureRepeat)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownNoiseMeasureDuration)).EndInit();
            this.groupBoxSpikeDetection.ResumeLayout(false);
            this.groupBoxSpikeDetection.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownThreshold)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownDetectionDeadTime)).EndInit();
            this.groupBoxSpikeCutout.ResumeLayout(false);
            this.groupBoxSpikeCutout.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownPreInterval)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownPostInterval)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button buttonClose;
        private System.Windows.Forms.GroupBox groupBoxNoiseMeasure;
        private System.Windows.Forms.NumericUpDown numericUpDownNoiseMeasureRepeat;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.ComboBox comboBoxNoiseMeasureTiming;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.NumericUpDown numericUpDownNoiseMeasureDuration;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.ComboBox comboBoxNoiseMeasure;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.GroupBox groupBoxSpikeDetection;
        private System.Windows.Forms.NumericUpDown numericUpDownThreshold;
        private System.Windows.Forms.Label labelThreshold;
        private System.Windows.Forms.ComboBox comboBoxThresholdType;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.NumericUpDown numericUpDownDetectionDeadTime;
        private System.Windows.Forms.GroupBox groupBoxSpikeCutout;
        private System.Windows.Forms.CheckBox checkBoxExtractWaveform;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.ComboBox comboBoxWaveformAlignment;
        private System.Windows.Forms.NumericUpDown numericUpDownPreInterval;
        private System.Windows.Forms.NumericUpDown numericUpDownPostInterval;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
    }
}
