namespace CMOS_MEA_Control
{
  partial class ViewLog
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

    #region Component Designer generated code

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.toolStrip = new System.Windows.Forms.ToolStrip();
      this.toolStripButtonSave = new System.Windows.Forms.ToolStripButton();
      this.toolStripButtonClear = new System.Windows.Forms.ToolStripButton();
      this.textBoxLog = new System.Windows.Forms.TextBox();
      this.toolStrip.SuspendLayout();
      this.SuspendLayout();
      // 
      // toolStrip
      // 
      this.toolStrip.BackColor = System.Drawing.SystemColors.Control;
      this.toolStrip.CanOverflow = false;
      this.toolStrip.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
      this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonSave,
            this.toolStripButtonClear});
      this.toolStrip.Location = new System.Drawing.Point(0, 248);
      this.toolStrip.Name = "toolStrip";
      this.toolStrip.Size = new System.Drawing.Size(186, 31);
      this.toolStrip.TabIndex = 0;
      this.toolStrip.Text = "toolStrip1";
      // 
      // toolStripButtonSave
      // 
      this.toolStripButtonSave.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
      this.toolStripButtonSave.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.toolStripButtonSave.Image = global::CMOS_MEA_Control.Properties.Resources.CMOS_MEA_Control_save;
      this.toolStripButtonSave.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
      this.toolStripButtonSave.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.toolStripButtonSave.Name = "toolStripButtonSave";
      this.toolStripButtonSave.Size = new System.Drawing.Size(28, 28);
      this.toolStripButtonSave.Text = "Save";
      this.toolStripButtonSave.Click += new System.EventHandler(this.OnToolStripButtonSave);
      // 
      // toolStripButtonClear
      // 
      this.toolStripButtonClear.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.toolStripButtonClear.Image = global::CMOS_MEA_Control.Properties.Resources.CMOS_MEA_Control_trash;
      this.toolStripButtonClear.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
      this.toolStripButtonClear.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.toolStripButtonClear.Name = "toolStripButtonClear";
      this.toolStripButtonClear.Size = new System.Drawing.Size(28, 28);
      this.toolStripButtonClear.Text = "Clear";
      this.toolStripButtonClear.Click += new System.EventHandler(this.OnToolStripButtonClear);
      // 
      // textBoxLog
      // 
      this.textBoxLog.Dock = System.Windows.Forms.DockStyle.Fill;
      this.textBoxLog.Location = new System.Drawing.Point(0, 0);
      this.textBoxLog.Multiline = true;
      this.textBoxLog.Name = "textBoxLog";
      this.textBoxLog.Size = new System.Drawing.Size(186, 248);
      this.textBoxLog.TabIndex = 1;
      // 
      // ViewLog
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.textBoxLog);
      this.Controls.Add(this.toolStrip);
      this.Name = "ViewLog";
      this.Size = new System.Drawing.Size(186, 279);
      this.toolStrip.ResumeLayout(false);
      this.toolStrip.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion

    private System.Windows.Forms.ToolStrip toolStrip;
    private System.Windows.Forms.ToolStripButton toolStripButtonSave;
    private System.Windows.Forms.ToolStripButton toolStripButtonClear;
    private System.Windows.Forms.TextBox textBoxLog;
  }
}
