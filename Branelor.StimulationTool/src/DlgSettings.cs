/*
 * A modal, fixed-size form that hosts the shared SettingsView. The view's change events reach its
 * owner directly, so the form only shows it; it is detached again when the form closes, so
 * disposing the form leaves the shared view alive.
 */
using System;
using System.Windows.Forms;

namespace Branelor.StimulationTool
{
    public class DlgSettings : Form
    {
        public SettingsView View { get; private set; }

        public DlgSettings(SettingsView view) : base()
        {
            View = view;

            InitializeComponent();
            Controls.Add(View);
        }

        protected override void OnClosed(EventArgs e)
        {
            Controls.Remove(View);
            base.OnClosed(e);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // DlgSettings
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(237, 254);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DlgSettings";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Stimulation Settings";
            this.ResumeLayout(false);
        }
    }
}
