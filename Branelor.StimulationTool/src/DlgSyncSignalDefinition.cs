/*
 * A modal form that edits the marker (sync) signal of one primitive: on or off, once or repeated
 * in every cycle, its offset from the cycle start and its duration, both in microseconds. The
 * limits come from the primitive: the duration is at least the minimum marker duration and offset
 * plus duration fit into the shortest cycle. OK writes the values and lets the primitive clamp
 * them; Cancel leaves the primitive unchanged.
 */
using System;
using System.Windows.Forms;

namespace Branelor.StimulationTool
{
    public class DlgSyncSignalDefinition : Form
    {
        /// <summary>
        /// Edited in place, and only by the OK handler; the constructor only reads from it to fill
        /// the controls.
        /// </summary>
        private readonly PrimitiveBase primitive;

        private CheckBox checkBoxMarkerSignal;
        private CheckBox checkBoxMarkerSignalRepeat;
        private Label labelOffset;
        private NumericUpDown numericUpDownOffset;
        private Label labelDuration;
        private NumericUpDown numericUpDownDuration;
        private Button buttonOK;
        private Button buttonCancel;

        public DlgSyncSignalDefinition(PrimitiveBase primitive) : base()
        {
            this.primitive = primitive;
            // Must run before the limits below are set, because it creates the controls those
            // lines touch.
            InitializeComponent();

            long maxDurationOffsetSum = primitive.GetMarkerMaxDurationOffsetSum();
            numericUpDownOffset.Maximum = primitive.GetMarkerOffsetMaximum();
            // Math.Max keeps the step at least 1 when the minimum on/off time is 0, so the arrows
            // still change the value.
            numericUpDownOffset.Increment = Math.Max(1, primitive.GetMarkerMinOnOffTime());
            numericUpDownDuration.Minimum = primitive.MinimumMarkerSignalDuration;
            // Math.Max keeps Maximum no smaller than Minimum: with a minimum duration of 100 and a
            // sum limit of 40, the only value left is 100. The offset box keeps its default
            // Minimum of 0.
            numericUpDownDuration.Maximum = Math.Max(primitive.MinimumMarkerSignalDuration, maxDurationOffsetSum);
            numericUpDownDuration.Increment = Math.Max(1, primitive.GetMarkerMinOnOffTime());

            checkBoxMarkerSignal.Checked = primitive.MarkerSignal;
            checkBoxMarkerSignalRepeat.Checked = primitive.MarkerSignalRepeat;
            // Setting NumericUpDown.Value outside Minimum..Maximum throws, so the stored values
            // are clamped first. An offset of 5000 with a maximum of 3000 shows as 3000, and OK
            // writes back 3000.
            numericUpDownOffset.Value = Math.Min(numericUpDownOffset.Maximum, Math.Max(numericUpDownOffset.Minimum, primitive.MarkerSignalOffset));
            numericUpDownDuration.Value = Math.Min(numericUpDownDuration.Maximum, Math.Max(numericUpDownDuration.Minimum, primitive.MarkerSignalDuration));
            // Needed because CheckedChanged fires only on a change: when MarkerSignal is false the
            // box stays unchecked, no event fires, and the other controls would stay enabled.
            UpdateEnabled();
        }

        private void UpdateEnabled()
        {
            checkBoxMarkerSignalRepeat.Enabled = checkBoxMarkerSignal.Checked;
            numericUpDownOffset.Enabled = checkBoxMarkerSignal.Checked;
            numericUpDownDuration.Enabled = checkBoxMarkerSignal.Checked;
        }

        private void OnCheckBoxMarkerSignalCheckedChanged(object sender, EventArgs e)
        {
            UpdateEnabled();
        }

        /// <summary>
        /// All four values are written even when the marker is off, so offset and duration are
        /// kept. AdjustMarkerSignalDuration runs only once every value has been written.
        /// </summary>
        private void OnButtonOKClick(object sender, EventArgs e)
        {
            primitive.MarkerSignalRepeat = checkBoxMarkerSignalRepeat.Checked;
            primitive.MarkerSignalOffset = (long)numericUpDownOffset.Value;
            primitive.MarkerSignalDuration = (long)numericUpDownDuration.Value;
            primitive.MarkerSignal = checkBoxMarkerSignal.Checked;
            primitive.AdjustMarkerSignalDuration();
            DialogResult = DialogResult.OK;
            Close();
        }

        private void OnButtonCancelClick(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// AcceptButton and CancelButton make Enter and Escape run the OK and Cancel click
        /// handlers.
        /// </summary>
        private void InitializeComponent()
        {
            this.checkBoxMarkerSignal = new System.Windows.Forms.CheckBox();
            this.checkBoxMarkerSignalRepeat = new System.Windows.Forms.CheckBox();
            this.labelOffset = new System.Windows.Forms.Label();
            this.numericUpDownOffset = new System.Windows.Forms.NumericUpDown();
            this.labelDuration = new System.Windows.Forms.Label();
            this.numericUpDownDuration = new System.Windows.Forms.NumericUpDown();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)this.numericUpDownOffset).BeginInit();
            ((System.ComponentModel.ISupportInitialize)this.numericUpDownDuration).BeginInit();
            this.SuspendLayout();
            // 
            // checkBoxMarkerSignal
            // 
            this.checkBoxMarkerSignal.AutoSize = true;
            this.checkBoxMarkerSignal.Location = new System.Drawing.Point(15, 15);
            this.checkBoxMarkerSignal.Name = "checkBoxMarkerSignal";
            this.checkBoxMarkerSignal.Size = new System.Drawing.Size(120, 17);
            this.checkBoxMarkerSignal.TabIndex = 0;
            this.checkBoxMarkerSignal.Text = "Marker signal";
            this.checkBoxMarkerSignal.CheckedChanged += new System.EventHandler(this.OnCheckBoxMarkerSignalCheckedChanged);
            // 
            // checkBoxMarkerSignalRepeat
            // 
            this.checkBoxMarkerSignalRepeat.AutoSize = true;
            this.checkBoxMarkerSignalRepeat.Location = new System.Drawing.Point(15, 40);
            this.checkBoxMarkerSignalRepeat.Name = "checkBoxMarkerSignalRepeat";
            this.checkBoxMarkerSignalRepeat.Size = new System.Drawing.Size(160, 17);
            this.checkBoxMarkerSignalRepeat.TabIndex = 1;
            this.checkBoxMarkerSignalRepeat.Text = "Repeat in every cycle";
            // 
            // labelOffset
            // 
            this.labelOffset.AutoSize = true;
            this.labelOffset.Location = new System.Drawing.Point(15, 70);
            this.labelOffset.Name = "labelOffset";
            this.labelOffset.Size = new System.Drawing.Size(60, 13);
            this.labelOffset.TabIndex = 2;
            this.labelOffset.Text = "Offset [µs]";
            // 
            // numericUpDownOffset
            // 
            this.numericUpDownOffset.Location = new System.Drawing.Point(110, 68);
            this.numericUpDownOffset.Name = "numericUpDownOffset";
            this.numericUpDownOffset.Size = new System.Drawing.Size(90, 20);
            this.numericUpDownOffset.TabIndex = 3;
            // 
            // labelDuration
            // 
            this.labelDuration.AutoSize = true;
            this.labelDuration.Location = new System.Drawing.Point(15, 98);
            this.labelDuration.Name = "labelDuration";
            this.labelDuration.Size = new System.Drawing.Size(70, 13);
            this.labelDuration.TabIndex = 4;
            this.labelDuration.Text = "Duration [µs]";
            // 
            // numericUpDownDuration
            // 
            this.numericUpDownDuration.Location = new System.Drawing.Point(110, 96);
            this.numericUpDownDuration.Name = "numericUpDownDuration";
            this.numericUpDownDuration.Size = new System.Drawing.Size(90, 20);
            this.numericUpDownDuration.TabIndex = 5;
            // 
            // buttonOK
            // 
            this.buttonOK.Location = new System.Drawing.Point(44, 132);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 6;
            this.buttonOK.Text = "OK";
            this.buttonOK.Click += new System.EventHandler(this.OnButtonOKClick);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new System.Drawing.Point(125, 132);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 7;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.Click += new System.EventHandler(this.OnButtonCancelClick);
            // 
            // DlgSyncSignalDefinition
            // 
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(216, 168);
            this.Controls.Add(this.checkBoxMarkerSignal);
            this.Controls.Add(this.checkBoxMarkerSignalRepeat);
            this.Controls.Add(this.labelOffset);
            this.Controls.Add(this.numericUpDownOffset);
            this.Controls.Add(this.labelDuration);
            this.Controls.Add(this.numericUpDownDuration);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DlgSyncSignalDefinition";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Marker Signal";
            ((System.ComponentModel.ISupportInitialize)this.numericUpDownOffset).EndInit();
            ((System.ComponentModel.ISupportInitialize)this.numericUpDownDuration).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
