/*
 * A modal, fixed-size form that hosts a StimulusDefinitionView and closes when that view raises a
 * command: Download closes it with DialogResult.OK, CloseDialog with DialogResult.Cancel. The view
 * can be swapped for another one while the form is reused, and it is detached again when the form
 * closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Branelor.StimulationTool
{
    public class DlgStimulusDefinition : Form
    {
        /// <summary>
        /// Null unless designer-added components exist, which is why Dispose checks it before
        /// disposing.
        /// </summary>
        private System.ComponentModel.IContainer components;

        public int StimulusID { get; private set; }
        public StimulusDefinitionView View { get; private set; }

        public DlgStimulusDefinition(StimulusDefinitionView view, int stimulusID) : base()
        {
            StimulusID = stimulusID;
            Text =  "Define Stimulus " + StimulusID.ToString();

            View = view;
            // Subscribing here lets the view's commands set DialogResult and close this form.
            View.EvtControl += OnViewEvtControl;
            
            InitializeComponent();
            // The view is added after InitializeComponent, and because AutoSize is on, the form
            // grows to fit it.
            Controls.Add(View);
        }
        
        public void SetStimulusDefinitionView(StimulusDefinitionView view, int stimulusID)
        {
            // The old view is unsubscribed and removed first, so its commands can no longer close
            // this dialog.
            View.EvtControl -= OnViewEvtControl;
            Controls.Remove(View);

            StimulusID = stimulusID;
            Text = "Define Stimulus " + StimulusID.ToString();
            
            View = view;
            View.EvtControl += OnViewEvtControl;
            Controls.Add(View);
        }

        private void OnViewEvtControl(StimulusDefinitionView.ControlEventArgs obj)
        {
            if (obj.Command == StimulusDefinitionView.EnDefinitionCommand.Download)
            {
                DialogResult = DialogResult.OK;
                Close();
            }
            else if (obj.Command == StimulusDefinitionView.EnDefinitionCommand.CloseDialog) 
            {
                DialogResult = DialogResult.Cancel;
                Close();
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            // Removing the view before the base close means disposing this form later will not
            // dispose the view along with its child controls.
            View.EvtControl -= OnViewEvtControl;
            Controls.Remove(View);
            base.OnClosed(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // DlgStimulusDefinition
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(488, 304);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DlgStimulusDefinition";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
        }
    }
}
