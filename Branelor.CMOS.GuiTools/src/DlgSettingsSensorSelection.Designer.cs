namespace Branelor.CMOS.GuiTools
{
    partial class DlgSettingsSensorSelection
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DlgSettingsSensorSelection));
            this.numericUpDownUnitExtractionSmoothing = new System.Windows.Forms.NumericUpDown();
            this.label9 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.numericUpDownUnitExtractionMinimumSpikes = new System.Windows.Forms.NumericUpDown();
            this.label6 = new System.Windows.Forms.Label();
            this.comboBoxUnitExtractionMethod = new System.Windows.Forms.ComboBox();
            this.buttonClose = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownUnitExtractionSmoothing)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownUnitExtractionMinimumSpikes)).BeginInit();
            this.SuspendLayout();
            // 
            // numericUpDownUnitExtractionSmoothing
            // 
            this.numericUpDownUnitExtractionSmoothing.BackColor = System.Drawing.SystemColors.Window;
            this.numericUpDownUnitExtractionSmoothing.DecimalPlaces = 1;
            this.numericUpDownUnitExtractionSmoothing.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.numericUpDownUnitExtractionSmoothing.Location = new System.Drawing.Point(193, 87);
            this.numericUpDownUnitExtractionSmoothing.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDownUnitExtractionSmoothing.Name = "numericUpDownUnitExtractionSmoothing";
            this.numericUpDownUnitExtractionSmoothing.Size = new System.Drawing.Size(151, 20);
            this.numericUpDownUnitExtractionSmoothing.TabIndex = 45;
            this.numericUpDownUnitExtractionSmoothing.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDownUnitExtractionSmoothing.ValueChanged += new System.EventHandler(this.OnNumericUpDownUnitExtractionSmoothingValueChanged);
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(56, 89);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(93, 13);
            this.label9.TabIndex = 46;
            this.label9.Text = "Smoothing [Sensor]";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(56, 115);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(83, 13);
            this.label10.TabIndex = 47;
            this.label10.Text = "Minimum Spikes";
            // 
            // numericUpDownUnitExtractionMinimumSpikes
            // 
            this.numericUpDownUnitExtractionMinimumSpikes.BackColor = System.Drawing.SystemColors.Window;
            this.numericUpDownUnitExtractionMinimumSpikes.Location = new System.Drawing.Point(193, 112);
            this.numericUpDownUnitExtractionMinimumSpikes.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.numericUpDownUnitExtractionMinimumSpikes.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDownUnitExtractionMinimumSpikes.Name = "numericUpDownUnitExtractionMinimumSpikes";
            this.numericUpDownUnitExtractionMinimumSpikes.Size = new System.Drawing.Size(151, 20);
            this.numericUpDownUnitExtractionMinimumSpikes.TabIndex = 48;
            this.numericUpDownUnitExtractionMinimumSpikes.Value = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this.numericUpDownUnitExtractionMinimumSpikes.ValueChanged += new System.EventHandler(this.OnNumericUpDownUnitExtractionMinimumSpikesValueChanged);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(56, 45);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(93, 13);
            this.label6.TabIndex = 42;
            this.label6.Text = "Extraction Method";
            // 
            // comboBoxUnitExtractionMethod
            // 
            this.comboBoxUnitExtractionMethod.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxUnitExtractionMethod.FormattingEnabled = true;
            this.comboBoxUnitExtractionMethod.Location = new System.Drawing.Point(193, 41);
            this.comboBoxUnitExtractionMethod.Name = "comboBoxUnitExtractionMethod";
            this.comboBoxUnitExtractionMethod.Size = new System.Drawing.Size(151, 21);
            this.comboBoxUnitExtractionMethod.TabIndex = 43;
            this.comboBoxUnitExtractionMethod.SelectedIndexChanged += new System.EventHandler(this.OnComboBoxUnitExtractionMethodSelectedIndexChanged);
            // 
            // buttonClose
            // 
            this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonClose.Location = new System.Drawing.Point(165, 186);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(75, 23);
            this.buttonClose.TabIndex = 50;
            this.buttonClose.Text = "Close";
            this.buttonClose.UseVisualStyleBackColor = true;
            // 
            // DlgSettingsSensorSelection
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(404, 221);
            this.Controls.Add(this.buttonClose);
            this.Controls.Add(this.numericUpDownUnitExtractionSmoothing);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.label10);
            this.Controls.Add(this.numericUpDownUnitExtractionMinimumSpikes);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.comboBoxUnitExtractionMethod);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DlgSettingsSensorSelection";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Sensor Selection Settings";
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownUnitExtractionSmoothing)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownUnitExtractionMinimumSpikes)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.NumericUpDown numericUpDownUnitExtractionSmoothing;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.NumericUpDown numericUpDownUnitExtractionMinimumSpikes;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.ComboBox comboBoxUnitExtractionMethod;
        private System.Windows.Forms.Button buttonClose;
    }
}
