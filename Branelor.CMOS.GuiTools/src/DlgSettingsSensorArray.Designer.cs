namespace Branelor.CMOS.GuiTools
{
    partial class DlgSettingsSensorArray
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
            this.labelColorMap = new System.Windows.Forms.Label();
            this.comboBoxColorMap = new System.Windows.Forms.ComboBox();
            this.checkBoxInvertMap = new System.Windows.Forms.CheckBox();
            this.checkBoxAutoMinMax = new System.Windows.Forms.CheckBox();
            this.labelMin = new System.Windows.Forms.Label();
            this.numericUpDownMin = new System.Windows.Forms.NumericUpDown();
            this.labelMax = new System.Windows.Forms.Label();
            this.numericUpDownMax = new System.Windows.Forms.NumericUpDown();
            this.labelInterpolation = new System.Windows.Forms.Label();
            this.comboBoxInterpolation = new System.Windows.Forms.ComboBox();
            this.labelSensorSize = new System.Windows.Forms.Label();
            this.numericUpDownSensorSize = new System.Windows.Forms.NumericUpDown();
            this.buttonClose = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownMin)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownMax)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownSensorSize)).BeginInit();
            this.SuspendLayout();
            // 
            // labelColorMap
            // 
            this.labelColorMap.AutoSize = true;
            this.labelColorMap.Location = new System.Drawing.Point(20, 23);
            this.labelColorMap.Name = "labelColorMap";
            this.labelColorMap.Text = "Color Map";
            // 
            // comboBoxColorMap
            // 
            this.comboBoxColorMap.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxColorMap.FormattingEnabled = true;
            this.comboBoxColorMap.Location = new System.Drawing.Point(150, 20);
            this.comboBoxColorMap.Size = new System.Drawing.Size(150, 21);
            this.comboBoxColorMap.Name = "comboBoxColorMap";
            this.comboBoxColorMap.TabIndex = 1;
            this.comboBoxColorMap.SelectedIndexChanged += new System.EventHandler(this.OnComboBoxColorMapSelectedIndexChanged);
            // 
            // checkBoxInvertMap
            // 
            this.checkBoxInvertMap.AutoSize = true;
            this.checkBoxInvertMap.Location = new System.Drawing.Point(20, 50);
            this.checkBoxInvertMap.Text = "Invert Color Map";
            this.checkBoxInvertMap.UseVisualStyleBackColor = true;
            this.checkBoxInvertMap.Name = "checkBoxInvertMap";
            this.checkBoxInvertMap.TabIndex = 2;
            this.checkBoxInvertMap.CheckedChanged += new System.EventHandler(this.OnCheckBoxInvertMapCheckedChanged);
            // 
            // checkBoxAutoMinMax
            // 
            this.checkBoxAutoMinMax.AutoSize = true;
            this.checkBoxAutoMinMax.Location = new System.Drawing.Point(20, 80);
            this.checkBoxAutoMinMax.Text = "Automatic Range";
            this.checkBoxAutoMinMax.UseVisualStyleBackColor = true;
            this.checkBoxAutoMinMax.Name = "checkBoxAutoMinMax";
            this.checkBoxAutoMinMax.TabIndex = 3;
            this.checkBoxAutoMinMax.CheckedChanged += new System.EventHandler(this.OnCheckBoxAutoMinMaxCheckedChanged);
            // 
            // labelMin
            // 
            this.labelMin.AutoSize = true;
            this.labelMin.Location = new System.Drawing.Point(20, 113);
            this.labelMin.Name = "labelMin";
            this.labelMin.Text = "Minimum";
            // 
            // numericUpDownMin
            // 
            this.numericUpDownMin.Minimum = new decimal(new int[] { 1000000000, 0, 0, -2147483648 });
            this.numericUpDownMin.Maximum = new decimal(new int[] { 1000000000, 0, 0, 0 });
            this.numericUpDownMin.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.numericUpDownMin.Location = new System.Drawing.Point(150, 110);
            this.numericUpDownMin.Size = new System.Drawing.Size(150, 20);
            this.numericUpDownMin.Name = "numericUpDownMin";
            this.numericUpDownMin.TabIndex = 4;
            this.numericUpDownMin.ValueChanged += new System.EventHandler(this.OnNumericUpDownMinValueChanged);
            // 
            // labelMax
            // 
            this.labelMax.AutoSize = true;
            this.labelMax.Location = new System.Drawing.Point(20, 143);
            this.labelMax.Name = "labelMax";
            this.labelMax.Text = "Maximum";
            // 
            // numericUpDownMax
            // 
            this.numericUpDownMax.Minimum = new decimal(new int[] { 1000000000, 0, 0, -2147483648 });
            this.numericUpDownMax.Maximum = new decimal(new int[] { 1000000000, 0, 0, 0 });
            this.numericUpDownMax.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.numericUpDownMax.Location = new System.Drawing.Point(150, 140);
            this.numericUpDownMax.Size = new System.Drawing.Size(150, 20);
            this.numericUpDownMax.Name = "numericUpDownMax";
            this.numericUpDownMax.TabIndex = 5;
            this.numericUpDownMax.ValueChanged += new System.EventHandler(this.OnNumericUpDownMaxValueChanged);
            // 
            // labelInterpolation
            // 
            this.labelInterpolation.AutoSize = true;
            this.labelInterpolation.Location = new System.Drawing.Point(20, 173);
            this.labelInterpolation.Name = "labelInterpolation";
            this.labelInterpolation.Text = "Interpolation";
            // 
            // comboBoxInterpolation
            // 
            this.comboBoxInterpolation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxInterpolation.FormattingEnabled = true;
            this.comboBoxInterpolation.Location = new System.Drawing.Point(150, 170);
            this.comboBoxInterpolation.Size = new System.Drawing.Size(150, 21);
            this.comboBoxInterpolation.Name = "comboBoxInterpolation";
            this.comboBoxInterpolation.TabIndex = 6;
            this.comboBoxInterpolation.SelectedIndexChanged += new System.EventHandler(this.OnComboBoxInterpolationSelectedIndexChanged);
            // 
            // labelSensorSize
            // 
            this.labelSensorSize.AutoSize = true;
            this.labelSensorSize.Location = new System.Drawing.Point(20, 203);
            this.labelSensorSize.Name = "labelSensorSize";
            this.labelSensorSize.Text = "Sensor Size [pixels]";
            // 
            // numericUpDownSensorSize
            // 
            this.numericUpDownSensorSize.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numericUpDownSensorSize.Maximum = new decimal(new int[] { 20, 0, 0, 0 });
            this.numericUpDownSensorSize.Location = new System.Drawing.Point(150, 200);
            this.numericUpDownSensorSize.Size = new System.Drawing.Size(150, 20);
            this.numericUpDownSensorSize.Name = "numericUpDownSensorSize";
            this.numericUpDownSensorSize.TabIndex = 7;
            this.numericUpDownSensorSize.ValueChanged += new System.EventHandler(this.OnNumericUpDownSensorSizeValueChanged);
            // 
            // buttonClose
            // 
            this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonClose.Location = new System.Drawing.Point(125, 235);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(75, 23);
            this.buttonClose.TabIndex = 8;
            this.buttonClose.Text = "Close";
            this.buttonClose.UseVisualStyleBackColor = true;
            // 
            // DlgSettingsSensorArray
            // 
            this.AcceptButton = this.buttonClose;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(325, 275);
            this.Controls.Add(this.labelColorMap);
            this.Controls.Add(this.comboBoxColorMap);
            this.Controls.Add(this.checkBoxInvertMap);
            this.Controls.Add(this.checkBoxAutoMinMax);
            this.Controls.Add(this.labelMin);
            this.Controls.Add(this.numericUpDownMin);
            this.Controls.Add(this.labelMax);
            this.Controls.Add(this.numericUpDownMax);
            this.Controls.Add(this.labelInterpolation);
            this.Controls.Add(this.comboBoxInterpolation);
            this.Controls.Add(this.labelSensorSize);
            this.Controls.Add(this.numericUpDownSensorSize);
            this.Controls.Add(this.buttonClose);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DlgSettingsSensorArray";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Sensor Array Settings";
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownMin)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownMax)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownSensorSize)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label labelColorMap;
        private System.Windows.Forms.ComboBox comboBoxColorMap;
        private System.Windows.Forms.CheckBox checkBoxInvertMap;
        private System.Windows.Forms.CheckBox checkBoxAutoMinMax;
        private System.Windows.Forms.Label labelMin;
        private System.Windows.Forms.NumericUpDown numericUpDownMin;
        private System.Windows.Forms.Label labelMax;
        private System.Windows.Forms.NumericUpDown numericUpDownMax;
        private System.Windows.Forms.Label labelInterpolation;
        private System.Windows.Forms.ComboBox comboBoxInterpolation;
        private System.Windows.Forms.Label labelSensorSize;
        private System.Windows.Forms.NumericUpDown numericUpDownSensorSize;
        private System.Windows.Forms.Button buttonClose;
    }
}
