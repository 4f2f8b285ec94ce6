namespace Branelor.CMOS.Device
{
  partial class DlgSetDeviceFilter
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

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DlgSetDeviceFilter));
      this.labelLowPass = new System.Windows.Forms.Label();
      this.label2 = new System.Windows.Forms.Label();
      this.labelFamily = new System.Windows.Forms.Label();
      this.labelOrder = new System.Windows.Forms.Label();
      this.labelCutOffFrequency = new System.Windows.Forms.Label();
      this.buttonClose = new System.Windows.Forms.Button();
      this.comboBoxLowPassFamily = new System.Windows.Forms.ComboBox();
      this.comboBoxLowPassOrder = new System.Windows.Forms.ComboBox();
      this.comboBoxLowPassCutoffFrequency = new System.Windows.Forms.ComboBox();
      this.comboBoxHighPassFamily = new System.Windows.Forms.ComboBox();
      this.comboBoxHighPassOrder = new System.Windows.Forms.ComboBox();
      this.comboBoxHighPassCutoffFrequency = new System.Windows.Forms.ComboBox();
      this.buttonSetPermanent = new System.Windows.Forms.Button();
      this.SuspendLayout();
      // 
      // labelLowPass
      // 
      this.labelLowPass.AutoSize = true;
      this.labelLowPass.Location = new System.Drawing.Point(42, 97);
      this.labelLowPass.Name = "labelLowPass";
      this.labelLowPass.Size = new System.Drawing.Size(53, 13);
      this.labelLowPass.TabIndex = 0;
      this.labelLowPass.Text = "Low Pass";
      // 
      // label2
      // 
      this.label2.AutoSize = true;
      this.label2.Location = new System.Drawing.Point(42, 67);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(55, 13);
      this.label2.TabIndex = 1;
      this.label2.Text = "High Pass";
      // 
      // labelFamily
      // 
      this.labelFamily.AutoSize = true;
      this.labelFamily.Location = new System.Drawing.Point(145, 34);
      this.labelFamily.Name = "labelFamily";
      this.labelFamily.Size = new System.Drawing.Size(36, 13);
      this.labelFamily.TabIndex = 2;
      this.labelFamily.Text = "Family";
      // 
      // labelOrder
      // 
      this.labelOrder.AutoSize = true;
      this.labelOrder.Location = new System.Drawing.Point(241, 34);
      this.labelOrder.Name = "labelOrder";
      this.labelOrder.Size = new System.Drawing.Size(33, 13);
      this.labelOrder.TabIndex = 3;
      this.labelOrder.Text = "Order";
      // 
      // labelCutOffFrequency
      // 
      this.labelCutOffFrequency.AutoSize = true;
      this.labelCutOffFrequency.Location = new System.Drawing.Point(307, 34);
      this.labelCutOffFrequency.Name = "labelCutOffFrequency";
      this.labelCutOffFrequency.Size = new System.Drawing.Size(88, 13);
      this.labelCutOffFrequency.TabIndex = 4;
      this.labelCutOffFrequency.Text = "Cutoff Frequency";
      // 
      // buttonClose
      // 
      this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.buttonClose.Location = new System.Drawing.Point(119, 152);
      this.buttonClose.Name = "buttonClose";
      this.buttonClose.Size = new System.Drawing.Size(100, 23);
      this.buttonClose.TabIndex = 5;
      this.buttonClose.Text = "Close";
      this.buttonClose.UseVisualStyleBackColor = true;
      this.buttonClose.Click += new System.EventHandler(this.OnButtonCloseClick);
      // 
      // comboBoxLowPassFamily
      // 
      this.comboBoxLowPassFamily.FormattingEnabled = true;
      this.comboBoxLowPassFamily.Location = new System.Drawing.Point(119, 93);
      this.comboBoxLowPassFamily.Name = "comboBoxLowPassFamily";
      this.comboBoxLowPassFamily.Size = new System.Drawing.Size(88, 21);
      this.comboBoxLowPassFamily.TabIndex = 6;
      this.comboBoxLowPassFamily.SelectedIndexChanged += new System.EventHandler(this.OnLowPassChanged);
      // 
      // comboBoxLowPassOrder
      // 
      this.comboBoxLowPassOrder.FormattingEnabled = true;
      this.comboBoxLowPassOrder.Location = new System.Drawing.Point(213, 93);
      this.comboBoxLowPassOrder.Name = "comboBoxLowPassOrder";
      this.comboBoxLowPassOrder.Size = new System.Drawing.Size(88, 21);
      this.comboBoxLowPassOrder.TabIndex = 7;
      this.comboBoxLowPassOrder.SelectedIndexChanged += new System.EventHandler(this.OnLowPassChanged);
      // 
      // comboBoxLowPassCutoffFrequency
      // 
      this.comboBoxLowPassCutoffFrequency.FormattingEnabled = true;
      this.comboBoxLowPassCutoffFrequency.Location = new System.Drawing.Point(307, 93);
      this.comboBoxLowPassCutoffFrequency.Name = "comboBoxLowPassCutoffFrequency";
      this.comboBoxLowPassCutoffFrequency.Size = new System.Drawing.Size(88, 21);
      this.comboBoxLowPassCutoffFrequency.TabIndex = 8;
      this.comboBoxLowPassCutoffFrequency.SelectedIndexChanged += new System.EventHandler(this.OnLowPassChanged);
      // 
      // comboBoxHighPassFamily
      // 
      this.comboBoxHighPassFamily.FormattingEnabled = true;
      this.comboBoxHighPassFamily.Location = new System.Drawing.Point(119, 63);
      this.comboBoxHighPassFamily.Name = "comboBoxHighPassFamily";
      this.comboBoxHighPassFamily.Size = new System.Drawing.Size(88, 21);
      this.comboBoxHighPassFamily.TabIndex = 9;
      this.comboBoxHighPassFamily.SelectedIndexChanged += new System.EventHandler(this.OnHighPassChanged);
      // 
      // comboBoxHighPassOrder
      // 
      this.comboBoxHighPassOrder.FormattingEnabled = true;
      this.comboBoxHighPassOrder.Location = new System.Drawing.Point(213, 63);
      this.comboBoxHighPassOrder.Name = "comboBoxHighPassOrder";
      this.comboBoxHighPassOrder.Size = new System.Drawing.Size(88, 21);
      this.comboBoxHighPassOrder.TabIndex = 10;
      this.comboBoxHighPassOrder.SelectedIndexChanged += new System.EventHandler(this.OnHighPassChanged);
      // 
      // comboBoxHighPassCutoffFrequency
      // 
      this.comboBoxHighPassCutoffFrequency.FormattingEnabled = true;
      this.comboBoxHighPassCutoffFrequency.Location = new System.Drawing.Point(307, 63);
      this.comboBoxHighPassCutoffFrequency.Name = "comboBoxHighPassCutoffFrequency";
      this.comboBoxHighPassCutoffFrequency.Size = new System.Drawing.Size(88, 21);
      this.comboBoxHighPassCutoffFrequency.TabIndex = 11;
      this.comboBoxHighPassCutoffFrequency.SelectedIndexChanged += new System.EventHandler(this.OnHighPassChanged);
      // 
      // buttonSetPermanent
      // 
      this.buttonSetPermanent.Location = new System.Drawing.Point(225, 152);
      this.buttonSetPermanent.Name = "buttonSetPermanent";
      this.buttonSetPermanent.Size = new System.Drawing.Size(100, 23);
      this.buttonSetPermanent.TabIndex = 12;
      this.buttonSetPermanent.Text = "Set Permanent";
      this.buttonSetPermanent.UseVisualStyleBackColor = true;
      this.buttonSetPermanent.Click += new System.EventHandler(this.OnButtonSetPermanentClick);
      // 
      // DlgSetDeviceFilter
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(442, 183);
      this.Controls.Add(this.buttonSetPermanent);
      this.Controls.Add(this.comboBoxHighPassCutoffFrequency);
      this.Controls.Add(this.comboBoxHighPassOrder);
      this.Controls.Add(this.comboBoxHighPassFamily);
      this.Controls.Add(this.comboBoxLowPassCutoffFrequency);
      this.Controls.Add(this.comboBoxLowPassOrder);
      this.Controls.Add(this.comboBoxLowPassFamily);
      this.Controls.Add(this.buttonClose);
      this.Controls.Add(this.labelCutOffFrequency);
      this.Controls.Add(this.labelOrder);
      this.Controls.Add(this.labelFamily);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.labelLowPass);
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "DlgSetDeviceFilter";
      this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
      this.Text = "Set Device Filter";
      this.TopMost = true;
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    #endregion

    private System.Windows.Forms.Label labelLowPass;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.Label labelFamily;
    private System.Windows.Forms.Label labelOrder;
    private System.Windows.Forms.Label labelCutOffFrequency;
    private System.Windows.Forms.Button buttonClose;
    private System.Windows.Forms.ComboBox comboBoxLowPassFamily;
    private System.Windows.Forms.ComboBox comboBoxLowPassOrder;
    private System.Windows.Forms.ComboBox comboBoxLowPassCutoffFrequency;
    private System.Windows.Forms.ComboBox comboBoxHighPassFamily;
    private System.Windows.Forms.ComboBox comboBoxHighPassOrder;
    private System.Windows.Forms.ComboBox comboBoxHighPassCutoffFrequency;
    private System.Windows.Forms.Button buttonSetPermanent;
  }
}
