namespace Branelor.CMOS.FileIO
{
    partial class UIStreamRecordingMode
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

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

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.panel2 = new System.Windows.Forms.Panel();
            this.checkBoxEnableRecording = new System.Windows.Forms.CheckBox();
            this.pictureBoxRecordOn = new System.Windows.Forms.PictureBox();
            this.labelStream = new System.Windows.Forms.Label();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxRecordOn)).BeginInit();
            this.SuspendLayout();
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.checkBoxEnableRecording);
            this.panel2.Controls.Add(this.pictureBoxRecordOn);
            this.panel2.Controls.Add(this.labelStream);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(277, 26);
            this.panel2.TabIndex = 63;
            // 
            // checkBoxEnableRecording
            // 
            this.checkBoxEnableRecording.AutoSize = true;
            this.checkBoxEnableRecording.Location = new System.Drawing.Point(107, 6);
            this.checkBoxEnableRecording.Name = "checkBoxEnableRecording";
            this.checkBoxEnableRecording.Size = new System.Drawing.Size(15, 14);
            this.checkBoxEnableRecording.TabIndex = 50;
            this.checkBoxEnableRecording.UseVisualStyleBackColor = true;
            this.checkBoxEnableRecording.CheckedChanged += new System.EventHandler(this.OnCheckBoxEnableRecordingCheckedChanged);
            // 
            // pictureBoxRecordOn
            // 
            this.pictureBoxRecordOn.BackgroundImage = global::Branelor.CMOS.FileIO.Properties.Resources.CMOS_MEA_Control_record_rec;
            this.pictureBoxRecordOn.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.pictureBoxRecordOn.Location = new System.Drawing.Point(128, 2);
            this.pictureBoxRecordOn.Name = "pictureBoxRecordOn";
            this.pictureBoxRecordOn.Size = new System.Drawing.Size(22, 22);
            this.pictureBoxRecordOn.TabIndex = 48;
            this.pictureBoxRecordOn.TabStop = false;
            this.pictureBoxRecordOn.Visible = false;
            // 
            // labelStream
            // 
            this.labelStream.AutoSize = true;
            this.labelStream.Location = new System.Drawing.Point(3, 6);
            this.labelStream.Name = "labelStream";
            this.labelStream.Size = new System.Drawing.Size(40, 13);
            this.labelStream.TabIndex = 41;
            this.labelStream.Text = "Stream";
            // 
            // UIStreamRecordingMode
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.panel2);
            this.Name = "UIStreamRecordingMode";
            this.Size = new System.Drawing.Size(277, 26);
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxRecordOn)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Label labelStream;
        private System.Windows.Forms.PictureBox pictureBoxRecordOn;
        private System.Windows.Forms.CheckBox checkBoxEnableRecording;


    }
}
