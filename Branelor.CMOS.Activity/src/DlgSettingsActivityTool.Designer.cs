using System.Drawing;

namespace Branelor.CMOS.Activity
{
    partial class DlgSettingsActivityTool
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.ComboBox comboBoxActivity;




        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.NumericUpDown numericUpDownUpdate;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.NumericUpDown numericUpDownAccumulate;
        private System.Windows.Forms.NumericUpDown numericUpDownDetectionDeadTime;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button buttonClose;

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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DlgSettingsActivityTool));
            this.label5 = new System.Windows.Forms.Label();
            this.comboBoxActivity = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.numericUpDownUpdate = new System.Windows.Forms.NumericUpDown();
            this.label7 = new System.Windows.Forms.Label();
            this.numericUpDownAccumulate = new System.Windows.Forms.NumericUpDown();
            this.numericUpDownDetectionDeadTime = new System.Windows.Forms.NumericUpDown();
            this.label3 = new System.Windows.Forms.Label();
            this.buttonClose = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownUpdate)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownAccumulate)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownDetectionDeadTime)).BeginInit();
            this.SuspendLayout();
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(20, 23);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(41, 13);
            this.label5.TabIndex = 12;
            this.label5.Text = "Activity";
            // 
            // comboBoxActivity
            // 
            this.comboBoxActivity.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxActivity.Enabled = false;
            this.comboBoxActivity.FormattingEnabled = true;
            this.comboBoxActivity.Location = new System.Drawing.Point(157, 16);
            this.comboBoxActivity.Name = "comboBoxActivity";
            this.comboBoxActivity.Size = new System.Drawing.Size(104, 21);
            this.comboBoxActivity.TabIndex = 13;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(20, 74);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(85, 13);
            this.label2.TabIndex = 16;
            this.label2.Text = "Accumulate [ms]";

            // 
            // numericUpDownUpdate
            // 
            this.numericUpDownUpdate.BackColor = System.Drawing.SystemColors.Window;
            this.numericUpDownUpdate.Increment = new decimal(new int[] {100, 0, 0, 0});
            this.numericUpDownUpdate.Location = new System.Drawing.Point(157, 43);
            this.numericUpDownUpdate.Maximum = new decimal(new int[] {10000, 0, 0, 0});
            this.numericUpDownUpdate.Minimum = new decimal(new int[] {100, 0, 0, 0});
            this.numericUpDownUpdate.Name = "numericUpDownUpdate";
            this.numericUpDownUpdate.Size = new System.Drawing.Size(104, 20);
            this.numericUpDownUpdate.TabIndex = 18;
            this.numericUpDownUpdate.Value = new decimal(new int[] {100, 0, 0, 0});
            this.numericUpDownUpdate.ValueChanged += new System.EventHandler(this.OnNumericUpDownUpdateValueChanged);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(20, 48);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(64, 13);
            this.label7.TabIndex = 21;
            this.label7.Text = "Update [ms]";
            // 
            // numericUpDownAccumulate
            // 
            this.numericUpDownAccumulate.BackColor = System.Drawing.SystemColors.Window;
            this.numericUpDownAccumulate.Increment = new decimal(new int[] {100, 0, 0, 0});
            this.numericUpDownAccumulate.Location = new System.Drawing.Point(157, 69);
            this.numericUpDownAccumulate.Maximum = new decimal(new int[] {100000, 0, 0, 0});
            this.numericUpDownAccumulate.Minimum = new decimal(new int[] {100, 0, 0, 0});
            this.numericUpDownAccumulate.Name = "numericUpDownAccumulate";
            this.numericUpDownAccumulate.Size = new System.Drawing.Size(104, 20);
            this.numericUpDownAccumulate.TabIndex = 22;
            this.numericUpDownAccumulate.Value = new decimal(new int[] {100, 0, 0, 0});
            this.numericUpDownAccumulate.ValueChanged += new System.EventHandler(this.OnNumericUpDownAccumulateValueChanged);
            // 
            // numericUpDownDetectionDeadTime
            // 
            this.numericUpDownDetectionDeadTime.BackColor = System.Drawing.SystemColors.Window;
            this.numericUpDownDetectionDeadTime.DecimalPlaces = 1;
            this.numericUpDownDetectionDeadTime.Increment = new decimal(new int[] {1, 0, 0, 65536});
            this.numericUpDownDetectionDeadTime.Location = new System.Drawing.Point(157, 94);
            this.numericUpDownDetectionDeadTime.Maximum = new decimal(new int[] {1000, 0, 0, 0});
            this.numericUpDownDetectionDeadTime.Minimum = new decimal(new int[] {1, 0, 0, 65536});
            this.numericUpDownDetectionDeadTime.Name = "numericUpDownDetectionDeadTime";
            this.numericUpDownDetectionDeadTime.Size = new System.Drawing.Size(104, 20);
            this.numericUpDownDetectionDeadTime.TabIndex = 24;
            this.numericUpDownDetectionDeadTime.Value = new decimal(new int[] {10, 0, 0, 0});
            this.numericUpDownDetectionDeadTime.ValueChanged += new System.EventHandler(this.OnNumericUpDownDetectionDeadTimeValueChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(20, 98);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(130, 13);
            this.label3.TabIndex = 23;
            this.label3.Text = "Detection Dead Time [ms]";
            // 
            // buttonClose
            // 
            this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonClose.Location = new System.Drawing.Point(132, 140);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(75, 23);
            this.buttonClose.TabIndex = 11;
            this.buttonClose.Text = "Close";
            this.buttonClose.UseVisualStyleBackColor = true;
            // 
            // DlgSettingsActivityTool
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(338, 177);

            this.Controls.Add(this.numericUpDownDetectionDeadTime);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.numericUpDownAccumulate);
            this.Controls.Add(this.label7);

            this.Controls.Add(this.numericUpDownUpdate);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.comboBoxActivity);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.buttonClose);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DlgSettingsActivityTool";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Activity Tool Settings";
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownUpdate)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownAccumulate)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownDetectionDeadTime)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
