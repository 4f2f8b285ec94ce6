/*
 * Modal error dialog with a caption, a message and optional details text. The static Show creates
 * one instance, shows it, disposes it and returns its result. On load, the form grows by the
 * wrapped message height. The Details button toggles a read-only details box and a save button,
 * and changes the height by 170. The save button writes the details to a text file the user picks.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

namespace Branelor.CMOS.GuiTools
{
    public class DlgError : Form
    {
        private IContainer components;
        private Button buttonOK;
        private Button buttonDetails;
        private Label labelMessage;
        private TextBox textBoxDetails;
        private Button buttonCopy;
        private ToolTip toolTip1;

        public DlgError(string caption, string message, string details = "")
            : base()
        {
            InitializeComponent();
            Text = caption;
            labelMessage.Text = message;
            // With no details, the Details button is hidden, so the details box and the save
            // button cannot be reached.
            if (string.IsNullOrEmpty(details))
                buttonDetails.Visible = false;
            else
                textBoxDetails.Text = details;
        }

        public static DialogResult Show(string caption, string message, string details = "")
        {
            using (var dlg = new DlgError(caption, message, details))
            {
                return dlg.ShowDialog();
            }
        }

        private void OnDlgErrorLoad(object sender, EventArgs e)
        {
            // The label auto-sizes with a 300 px width cap, so a long message wraps and its height
            // grows; adding that height to the form leaves room for every line.
            int heightChange = labelMessage.Height;
            SetMessageBoxHeight(heightChange);

        }

        /// <summary>
        /// Change the height of the message box based on whether there is a second row of text
        /// </summary>
        /// <param name="heightChange"></param>
        private void SetMessageBoxHeight(int heightChange)
        {
            // Heights below 150 are raised to 150; for example, shrinking 300 by 170 gives 150,
            // not 130.
            Height += heightChange;
            if (Height < 150)
            {
                Height = 150;
            }
        }

        private void OnDlgErrorPaint(object sender, PaintEventArgs e)
        {
            e.Graphics.DrawIcon(SystemIcons.Error, 10, 30);
        }

        private void OnButtonOKClick(object sender, EventArgs e)
        {
            Close();
        }

        private void OnButtonDetailsClick(object sender, EventArgs e)
        {
            // Keep our buttons where they are right now
            buttonDetails.Anchor = AnchorStyles.Top;
            buttonOK.Anchor = AnchorStyles.Top;

            // Toggle display of details
            textBoxDetails.Visible = !textBoxDetails.Visible;
            buttonCopy.Visible = !buttonCopy.Visible;
            // The details box keeps its Bottom anchor, so it moves with the bottom edge by the
            // same 170 px while the now top-anchored buttons stay in place.
            SetMessageBoxHeight(textBoxDetails.Visible ? 170 : -170);
        }

        private async void OnButtonCopyClick(object sender, EventArgs e)
        {
            var sfd = new SaveFileDialog();
            sfd.Title = "Select location for error file";
            sfd.Filter = "Text file (*.txt)|*.txt";
            if (sfd.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    // FileMode.Create overwrites an existing file; any open or write failure is
                    // shown in a message box instead of being thrown.
                    using (FileStream file = File.Open(sfd.FileName, FileMode.Create))
                    {
                        using (StreamWriter writer = new StreamWriter(file))
                        {
                            await writer.WriteAsync(textBoxDetails.Text);
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error writing log file: " + ex.Message, "Error writing log file", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the controls with the details box and save button hidden and wires the click,
        /// Load and Paint handlers; the tooltip is added to components, so Dispose releases it.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(DlgError));
            this.buttonOK = new Button();
            this.buttonDetails = new Button();
            this.labelMessage = new Label();
            this.textBoxDetails = new TextBox();
            this.toolTip1 = new ToolTip(this.components);
            this.buttonCopy = new Button();
            this.SuspendLayout();
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.buttonOK.Location = new Point(106, 79);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(75, 23);
            this.buttonOK.TabIndex = 0;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new EventHandler(this.OnButtonOKClick);
            // 
            // buttonDetails
            // 
            this.buttonDetails.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.buttonDetails.Location = new Point(200, 79);
            this.buttonDetails.Name = "buttonDetails";
            this.buttonDetails.Size = new Size(75, 23);
            this.buttonDetails.TabIndex = 1;
            this.buttonDetails.Text = "Details";
            this.toolTip1.SetToolTip(this.buttonDetails, "Show/Hide error details");
            this.buttonDetails.UseVisualStyleBackColor = true;
            this.buttonDetails.Click += new EventHandler(this.OnButtonDetailsClick);
            // 
            // labelMessage
            // 
            this.labelMessage.AutoSize = true;
            this.labelMessage.Font = new Font("Microsoft Sans Serif", 8.25F);
            this.labelMessage.Location = new Point(52, 33);
            this.labelMessage.MaximumSize = new Size(300, 0);
            this.labelMessage.Name = "labelMessage";
            this.labelMessage.Size = new Size(124, 13);
            this.labelMessage.TabIndex = 2;
            this.labelMessage.Text = "Error message goes here";
            // 
            // textBoxDetails
            // 
            this.textBoxDetails.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.textBoxDetails.Location = new Point(12, -40);
            this.textBoxDetails.MaximumSize = new Size(341, 100);
            this.textBoxDetails.Multiline = true;
            this.textBoxDetails.Name = "textBoxDetails";
            this.textBoxDetails.ReadOnly = true;
            this.textBoxDetails.ScrollBars = ScrollBars.Vertical;
            this.textBoxDetails.Size = new Size(341, 100);
            this.textBoxDetails.TabIndex = 3;
            this.textBoxDetails.Visible = false;
            // 
            // buttonCopy
            // 
            this.buttonCopy.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.buttonCopy.Image = Branelor.CMOS.GuiTools.Properties.Resources.CMOS_MEA_Control_save;
            this.buttonCopy.Location = new Point(319, 66);
            this.buttonCopy.Name = "buttonCopy";
            this.buttonCopy.Size = new Size(34, 34);
            this.buttonCopy.TabIndex = 4;
            this.buttonCopy.TextImageRelation = TextImageRelation.ImageAboveText;
            this.toolTip1.SetToolTip(this.buttonCopy, "Save Details to File");
            this.buttonCopy.UseVisualStyleBackColor = true;
            this.buttonCopy.Visible = false;
            this.buttonCopy.Click += new EventHandler(this.OnButtonCopyClick);
            // 
            // DlgError
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.ClientSize = new Size(365, 111);
            this.Controls.Add(this.buttonCopy);
            this.Controls.Add(this.textBoxDetails);
            this.Controls.Add(this.labelMessage);
            this.Controls.Add(this.buttonDetails);
            this.Controls.Add(this.buttonOK);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DlgError";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Caption goes here";
            this.Load += new EventHandler(this.OnDlgErrorLoad);
            this.Paint += new PaintEventHandler(this.OnDlgErrorPaint);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
