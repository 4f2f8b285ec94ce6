namespace Branelor.CMOS.GuiTools
{
    partial class DlgSettingsVideoCreator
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DlgSettingsVideoCreator));
            this.buttonClose = new System.Windows.Forms.Button();
            this.labelResolution = new System.Windows.Forms.Label();
            this.comboBoxResolution = new System.Windows.Forms.ComboBox();
            this.comboBoxFrameRate = new System.Windows.Forms.ComboBox();
            this.labelFrameRate = new System.Windows.Forms.Label();
            this.comboBoxCodecFormat = new System.Windows.Forms.ComboBox();
            this.labelCodecFormat = new System.Windows.Forms.Label();
            this.checkBoxIncludeTimestamp = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // buttonClose
            // 
            this.buttonClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonClose.Location = new System.Drawing.Point(136, 135);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(75, 23);
            this.buttonClose.TabIndex = 12;
            this.buttonClose.Text = "Close";
            this.buttonClose.UseVisualStyleBackColor = true;
            // 
            // labelResolution
            // 
            this.labelResolution.AutoSize = true;
            this.labelResolution.Location = new System.Drawing.Point(35, 33);
            this.labelResolution.Name = "labelResolution";
            this.labelResolution.Size = new System.Drawing.Size(57, 13);
            this.labelResolution.TabIndex = 13;
            this.labelResolution.Text = "Resolution";
            // 
            // comboBoxResolution
            // 
            this.comboBoxResolution.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxResolution.FormattingEnabled = true;
            this.comboBoxResolution.Location = new System.Drawing.Point(136, 30);
            this.comboBoxResolution.Name = "comboBoxResolution";
            this.comboBoxResolution.Size = new System.Drawing.Size(121, 21);
            this.comboBoxResolution.TabIndex = 14;
            this.comboBoxResolution.SelectedIndexChanged += new System.EventHandler(this.OnComboBoxResolutionSelectedIndexChanged);
            // 
            // comboBoxFrameRate
            // 
            this.comboBoxFrameRate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxFrameRate.FormattingEnabled = true;
            this.comboBoxFrameRate.Location = new System.Drawing.Point(136, 57);
            this.comboBoxFrameRate.Name = "comboBoxFrameRate";
            this.comboBoxFrameRate.Size = new System.Drawing.Size(121, 21);
            this.comboBoxFrameRate.TabIndex = 16;
            this.comboBoxFrameRate.SelectedIndexChanged += new System.EventHandler(this.OnComboBoxFrameRateSelectedIndexChanged);
            // 
            // labelFrameRate
            // 
            this.labelFrameRate.AutoSize = true;
            this.labelFrameRate.Location = new System.Drawing.Point(35, 60);
            this.labelFrameRate.Name = "labelFrameRate";
            this.labelFrameRate.Size = new System.Drawing.Size(62, 13);
            this.labelFrameRate.TabIndex = 15;
            this.labelFrameRate.Text = "Frame Rate";
            // 
            // comboBoxCodecFormat
            // 
            this.comboBoxCodecFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxCodecFormat.FormattingEnabled = true;
            this.comboBoxCodecFormat.Location = new System.Drawing.Point(136, 110);
            this.comboBoxCodecFormat.Name = "comboBoxCodecFormat";
            this.comboBoxCodecFormat.Size = new System.Drawing.Size(121, 21);
            this.comboBoxCodecFormat.TabIndex = 18;
            this.comboBoxCodecFormat.Visible = false;
            this.comboBoxCodecFormat.SelectedIndexChanged += new System.EventHandler(this.OnComboBoxCodecFormatSelectedIndexChanged);
            // 
            // labelCodecFormat
            // 
            this.labelCodecFormat.AutoSize = true;
            this.labelCodecFormat.Location = new System.Drawing.Point(35, 113);
            this.labelCodecFormat.Name = "labelCodecFormat";
            this.labelCodecFormat.Size = new System.Drawing.Size(82, 13);
            this.labelCodecFormat.TabIndex = 17;
            this.labelCodecFormat.Text = "Codec + Format";
            this.labelCodecFormat.Visible = false;
            // 
            // checkBoxIncludeTimestamp
            // 
            this.checkBoxIncludeTimestamp.AutoSize = true;
            this.checkBoxIncludeTimestamp.Checked = true;
            this.checkBoxIncludeTimestamp.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxIncludeTimestamp.Location = new System.Drawing.Point(35, 87);
            this.checkBoxIncludeTimestamp.Name = "checkBoxIncludeTimestamp";
            this.checkBoxIncludeTimestamp.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.checkBoxIncludeTimestamp.Size = new System.Drawing.Size(115, 17);
            this.checkBoxIncludeTimestamp.TabIndex = 19;
            this.checkBoxIncludeTimestamp.Text = "Include Timestamp";
            this.checkBoxIncludeTimestamp.UseVisualStyleBackColor = true;
            this.checkBoxIncludeTimestamp.CheckedChanged += new System.EventHandler(this.OnCheckBoxIncludeTimestampCheckedChanged);
            // 
            // DlgSettingsVideoCreator
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(319, 170);
            this.Controls.Add(this.checkBoxIncludeTimestamp);
            this.Controls.Add(this.comboBoxCodecFormat);
            this.Controls.Add(this.labelCodecFormat);
            this.Controls.Add(this.comboBoxFrameRate);
            this.Controls.Add(this.labelFrameRate);
            this.Controls.Add(this.comboBoxResolution);
            this.Controls.Add(this.labelResolution);
            this.Controls.Add(this.buttonClose);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DlgSettingsVideoCreator";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Video Recorder Settings";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Button buttonClose;
        private System.Windows.Forms.Label labelResolution;
        private System.Windows.Forms.ComboBox comboBoxResolution;
        private System.Windows.Forms.ComboBox comboBoxFrameRate;
        private System.Windows.Forms.Label labelFrameRate;
        private System.Windows.Forms.ComboBox comboBoxCodecFormat;
        private System.Windows.Forms.Label labelCodecFormat;
        private System.Windows.Forms.CheckBox checkBoxIncludeTimestamp;
    }
}
