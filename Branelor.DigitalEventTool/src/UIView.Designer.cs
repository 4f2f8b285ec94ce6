namespace Branelor.DigitalEventTool
{
    partial class UIView
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.ToolStrip toolStrip;
        private System.Windows.Forms.ToolStripLabel toolStripLabelEventID;
        private System.Windows.Forms.ToolStripComboBox toolStripComboBoxEventID;
        private System.Windows.Forms.ToolStripComboBox toolStripComboBoxCombineMode;
        private System.Windows.Forms.ToolStripButton toolStripButtonCancel;
        private System.Windows.Forms.ToolStripButton toolStripButtonClearAll;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanelBits;
        private System.Windows.Forms.Panel panelPlot;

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
            this.toolStripLabelEventID = new System.Windows.Forms.ToolStripLabel();
            this.toolStripComboBoxEventID = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripComboBoxCombineMode = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripButtonCancel = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonClearAll = new System.Windows.Forms.ToolStripButton();
            this.flowLayoutPanelBits = new System.Windows.Forms.FlowLayoutPanel();
            this.panelPlot = new System.Windows.Forms.Panel();
            this.toolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip
            // 
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripLabelEventID,
            this.toolStripComboBoxEventID,
            this.toolStripComboBoxCombineMode,
            this.toolStripButtonCancel,
            this.toolStripButtonClearAll});
            this.toolStrip.Location = new System.Drawing.Point(0, 0);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.Size = new System.Drawing.Size(560, 25);
            this.toolStrip.TabIndex = 0;
            // 
            // toolStripLabelEventID
            // 
            this.toolStripLabelEventID.Name = "toolStripLabelEventID";
            this.toolStripLabelEventID.Text = "Event ID";
            // 
            // toolStripComboBoxEventID
            // 
            this.toolStripComboBoxEventID.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.toolStripComboBoxEventID.Name = "toolStripComboBoxEventID";
            this.toolStripComboBoxEventID.Size = new System.Drawing.Size(50, 25);
            this.toolStripComboBoxEventID.SelectedIndexChanged += new System.EventHandler(this.OnToolStripComboBoxEventIDSelectedIndexChanged);
            // 
            // toolStripComboBoxCombineMode
            // 
            this.toolStripComboBoxCombineMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.toolStripComboBoxCombineMode.Name = "toolStripComboBoxCombineMode";
            this.toolStripComboBoxCombineMode.Size = new System.Drawing.Size(60, 25);
            this.toolStripComboBoxCombineMode.ToolTipText = "Combine Mode";
            this.toolStripComboBoxCombineMode.SelectedIndexChanged += new System.EventHandler(this.OnToolStripComboBoxCombineModeSelectedIndexChanged);
            // 
            // toolStripButtonCancel
            // 
            this.toolStripButtonCancel.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButtonCancel.Name = "toolStripButtonCancel";
            this.toolStripButtonCancel.Text = "Cancel";
            this.toolStripButtonCancel.ToolTipText = "Remove the selected event";
            this.toolStripButtonCancel.Click += new System.EventHandler(this.OnToolStripButtonCancelClick);
            // 
            // toolStripButtonClearAll
            // 
            this.toolStripButtonClearAll.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButtonClearAll.Name = "toolStripButtonClearAll";
            this.toolStripButtonClearAll.Text = "Clear All";
            this.toolStripButtonClearAll.ToolTipText = "Remove all events";
            this.toolStripButtonClearAll.Click += new System.EventHandler(this.OnToolStripButtonClearAllClick);
            // 
            // flowLayoutPanelBits
            // 
            this.flowLayoutPanelBits.AutoScroll = true;
            this.flowLayoutPanelBits.Dock = System.Windows.Forms.DockStyle.Top;
            this.flowLayoutPanelBits.Location = new System.Drawing.Point(0, 25);
            this.flowLayoutPanelBits.Name = "flowLayoutPanelBits";
            this.flowLayoutPanelBits.Size = new System.Drawing.Size(560, 78);
            this.flowLayoutPanelBits.TabIndex = 1;
            this.flowLayoutPanelBits.WrapContents = false;
            // 
            // panelPlot
            // 
            this.panelPlot.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelPlot.Location = new System.Drawing.Point(0, 85);
            this.panelPlot.Name = "panelPlot";
            this.panelPlot.Size = new System.Drawing.Size(560, 215);
            this.panelPlot.TabIndex = 2;
            // 
            // UIView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelPlot);
            this.Controls.Add(this.flowLayoutPanelBits);
            this.Controls.Add(this.toolStrip);
            this.Name = "UIView";
            this.Size = new System.Drawing.Size(560, 300);
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
