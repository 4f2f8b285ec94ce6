namespace Branelor.CMOS.Device
{
  partial class UIDevice
  {
    private System.ComponentModel.IContainer components = null;

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.labelAcquisitionTimeStamp = new System.Windows.Forms.Label();
      this.buttonCMOS = new System.Windows.Forms.Button();
      this.buttonDataAcquisition = new System.Windows.Forms.Button();
      this.labelCMOSSerialNumber = new System.Windows.Forms.Label();
      this.labelCMOSName = new System.Windows.Forms.Label();
      this.labelDataAcquisitionName = new System.Windows.Forms.Label();
      this.toolStrip = new System.Windows.Forms.ToolStrip();
      this.toolStripButtonSettings = new System.Windows.Forms.ToolStripButton();
      this.panel2 = new System.Windows.Forms.Panel();
      this.buttonStartStop = new System.Windows.Forms.Button();
      this.toolStrip.SuspendLayout();
      this.panel2.SuspendLayout();
      this.SuspendLayout();
      // 
      // labelAcquisitionTimeStamp
      // 
      this.labelAcquisitionTimeStamp.AutoSize = true;
      this.labelAcquisitionTimeStamp.Location = new System.Drawing.Point(72, 195);
      this.labelAcquisitionTimeStamp.Name = "labelAcquisitionTimeStamp";
      this.labelAcquisitionTimeStamp.Size = new System.Drawing.Size(84, 13);
      this.labelAcquisitionTimeStamp.TabIndex = 23;
      this.labelAcquisitionTimeStamp.Text = "Acquisition Time";
      // 
      // buttonCMOS
      // 
      this.buttonCMOS.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
      this.buttonCMOS.Location = new System.Drawing.Point(27, 94);
      this.buttonCMOS.Name = "buttonCMOS";
      this.buttonCMOS.Size = new System.Drawing.Size(52, 52);
      this.buttonCMOS.TabIndex = 22;
      this.buttonCMOS.UseVisualStyleBackColor = true;
      this.buttonCMOS.Click += new System.EventHandler(this.OnButtonCMOSClick);
      // 
      // buttonDataAcquisition
      // 
      this.buttonDataAcquisition.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
      this.buttonDataAcquisition.Location = new System.Drawing.Point(27, 27);
      this.buttonDataAcquisition.Name = "buttonDataAcquisition";
      this.buttonDataAcquisition.Size = new System.Drawing.Size(52, 52);
      this.buttonDataAcquisition.TabIndex = 21;
      this.buttonDataAcquisition.UseVisualStyleBackColor = true;
      this.buttonDataAcquisition.Click += new System.EventHandler(this.OnButtonDataAcquisitionClick);
      // 
      // labelCMOSSerialNumber
      // 
      this.labelCMOSSerialNumber.AutoSize = true;
      this.labelCMOSSerialNumber.Location = new System.Drawing.Point(111, 112);
      this.labelCMOSSerialNumber.Name = "labelCMOSSerialNumber";
      this.labelCMOSSerialNumber.Size = new System.Drawing.Size(18, 13);
      this.labelCMOSSerialNumber.TabIndex = 19;
      this.labelCMOSSerialNumber.Text = "ID";
      // 
      // labelCMOSName
      // 
      this.labelCMOSName.AutoSize = true;
      this.labelCMOSName.Location = new System.Drawing.Point(111, 94);
      this.labelCMOSName.Name = "labelCMOSName";
      this.labelCMOSName.Size = new System.Drawing.Size(53, 13);
      this.labelCMOSName.TabIndex = 18;
      this.labelCMOSName.Text = "Unknown";
      // 
      // labelDataAcquisitionName
      // 
      this.labelDataAcquisitionName.AutoSize = true;
      this.labelDataAcquisitionName.Location = new System.Drawing.Point(111, 39);
      this.labelDataAcquisitionName.Name = "labelDataAcquisitionName";
      this.labelDataAcquisitionName.Size = new System.Drawing.Size(81, 13);
      this.labelDataAcquisitionName.TabIndex = 17;
      this.labelDataAcquisitionName.Text = "DataAcquisition";
      // 
      // toolStrip
      // 
      this.toolStrip.BackColor = System.Drawing.SystemColors.Control;
      this.toolStrip.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
      this.toolStripButtonSettings});
      this.toolStrip.Location = new System.Drawing.Point(0, 293);
      this.toolStrip.Name = "toolStrip";
      this.toolStrip.Size = new System.Drawing.Size(266, 31);
      this.toolStrip.TabIndex = 25;
      this.toolStrip.Text = "toolStrip";
      // 
      // toolStripButtonSettings
      // 
      this.toolStripButtonSettings.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.toolStripButtonSettings.Image = global::Branelor.CMOS.Device.Properties.Resources.CMOS_MEA_Control_settings;
      this.toolStripButtonSettings.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
      this.toolStripButtonSettings.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.toolStripButtonSettings.Name = "toolStripButtonSettings";
      this.toolStripButtonSettings.Size = new System.Drawing.Size(28, 28);
      this.toolStripButtonSettings.Text = "Settings";
      this.toolStripButtonSettings.Click += new System.EventHandler(this.OnToolStripButtonSettingsClick);
      // 
      // panel2
      // 
      this.panel2.Controls.Add(this.buttonDataAcquisition);
      this.panel2.Controls.Add(this.buttonCMOS);
      this.panel2.Controls.Add(this.labelAcquisitionTimeStamp);
      this.panel2.Controls.Add(this.buttonStartStop);
      this.panel2.Controls.Add(this.labelDataAcquisitionName);
      this.panel2.Controls.Add(this.labelCMOSSerialNumber);
      this.panel2.Controls.Add(this.labelCMOSName);
      this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
      this.panel2.Location = new System.Drawing.Point(0, 0);
      this.panel2.Name = "panel2";
      this.panel2.Size = new System.Drawing.Size(266, 293);
      this.panel2.TabIndex = 26;
      // 
      // buttonStartStop
      // 
      this.buttonStartStop.BackColor = System.Drawing.Color.White;
      this.buttonStartStop.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
      this.buttonStartStop.ForeColor = System.Drawing.SystemColors.Control;
      this.buttonStartStop.Location = new System.Drawing.Point(27, 183);
      this.buttonStartStop.Name = "buttonStartStop";
      this.buttonStartStop.Size = new System.Drawing.Size(36, 36);
      this.buttonStartStop.TabIndex = 20;
      this.buttonStartStop.UseVisualStyleBackColor = false;
      this.buttonStartStop.Click += new System.EventHandler(this.OnButtonStartStopClick);
      // 
      // UIDevice
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.panel2);
      this.Controls.Add(this.toolStrip);
      this.Name = "UIDevice";
      this.Size = new System.Drawing.Size(266, 324);
      this.toolStrip.ResumeLayout(false);
      this.toolStrip.PerformLayout();
      this.panel2.ResumeLayout(false);
      this.panel2.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    private System.Windows.Forms.Label labelAcquisitionTimeStamp;
    private System.Windows.Forms.Button buttonCMOS;
    private System.Windows.Forms.Button buttonDataAcquisition;
    private System.Windows.Forms.Label labelCMOSSerialNumber;
    private System.Windows.Forms.Label labelCMOSName;
    private System.Windows.Forms.Label labelDataAcquisitionName;
    private System.Windows.Forms.ToolStrip toolStrip;
    private System.Windows.Forms.Panel panel2;
    private System.Windows.Forms.Button buttonStartStop;
    private System.Windows.Forms.ToolStripButton toolStripButtonSettings;
  }
}
