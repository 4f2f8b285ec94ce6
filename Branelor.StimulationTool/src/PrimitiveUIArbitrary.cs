/*
 * Binds one PrimitiveArbitrary to a small panel: the import button loads its waveform from a
 * "time,value" text file through ImportPrototype, and spin boxes edit the amplitude change in
 * percent, the cycles, the ISI in milliseconds and the per-cycle amplitude change in percent. The
 * primitive's EvtState event refreshes the waveform summary and the marker image.
 */
using Branelor.StimulationTool.Properties;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Branelor.StimulationTool
{
    public class PrimitiveUIArbitrary : UserControl
    {
        public delegate void SetDefaultEventHandler(PrimitiveBaseCore primitive);

        /// <summary>
        /// Raised with the edited primitive when the save button is clicked.
        /// </summary>
        public event SetDefaultEventHandler EvtSetDefault;

        /// <summary>
        /// Subscribed to in the constructor and unsubscribed in Dispose; each ValueChanged handler
        /// writes straight into this object.
        /// </summary>
        private PrimitiveArbitrary primitive;

        /// <summary>
        /// True while the constructor fills the boxes, so the ValueChanged handlers do not write
        /// those values back into the primitive.
        /// </summary>
        private bool initializing;

        private System.ComponentModel.IContainer components = null;
        private Label labelPrototype;
        private Label labelAmplitude;
        private NumericUpDown numericUpDownAmplitude;
        private Label labelCycles;
        private NumericUpDown numericUpDownCycles;
        private Label labelISI;
        private NumericUpDown numericUpDownISI;
        private Label labelDeltaAmplitude;
        private NumericUpDown numericUpDownDeltaAmplitude;
        private ToolStrip toolStrip;
        private ToolStripButton toolStripButtonSaveAsDefault;
        private ToolStripButton toolStripButtonMarker;
        private ToolStripButton toolStripButtonImport;

        public PrimitiveUIArbitrary(PrimitiveArbitrary primitive, enOutputMode outputMode, enStimulatorProtocol stimulatorProtocol)
        {
            initializing = true;
            this.primitive = primitive;
            // Removed again in Dispose, so the primitive keeps no reference to a disposed panel.
            primitive.EvtState += OnPrimitiveEvtState;
            InitializeComponent();

            // Assigning a Value outside the spin box's Minimum..Maximum throws
            // ArgumentOutOfRangeException, so Amplitude and DeltaAmplitude must already lie within
            // the ranges set in InitializeComponent.
            numericUpDownAmplitude.Value = primitive.Amplitude;
            // The spin box's Minimum is 1, so a stored Cycles of 0 shows as 1 while the primitive
            // keeps 0 until the box changes. The Enabled lines below still test primitive.Cycles,
            // so they see 0 in that case.
            numericUpDownCycles.Value = Math.Max(1, primitive.Cycles);
            // ISI is stored in microseconds and shown in milliseconds: 2500 becomes 2.5.
            numericUpDownISI.Value = (decimal)(primitive.ISI * 1e-3);
            numericUpDownDeltaAmplitude.Value = primitive.DeltaAmplitude;
            numericUpDownISI.Enabled = primitive.Cycles > 1;
            numericUpDownDeltaAmplitude.Enabled = primitive.Cycles > 1;
            UpdatePrototypeLabel();
            SetToolStripButtonMarkerImage();
            // Also called after each cycles change and after each import the user confirms.
            primitive.AdjustMarkerSignalDuration();

            initializing = false;
        }

        public void SetColorScheme(Color panelBackColor, Color toolbarBackColor)
        {
            BackColor = panelBackColor;
            toolStrip.BackColor = toolbarBackColor;
        }

        /// <summary>
        /// Keeps the label and marker image in step with any change to the primitive that raises
        /// EvtState, whoever made it.
        /// </summary>
        private void OnPrimitiveEvtState(PrimitiveBaseCore.StateEventArgs obj)
        {
            UpdatePrototypeLabel();
            SetToolStripButtonMarkerImage();
        }

        /// <summary>
        /// Gives text such as "250 points, 5000 µs per cycle"; the duration is the one
        /// DurationOfCycle returns for cycle 0.
        /// </summary>
        private void UpdatePrototypeLabel()
        {
            if (primitive.Prototype.Count == 0)
            {
                labelPrototype.Text = "No waveform loaded";
            }
            else
            {
                labelPrototype.Text = string.Format("{0} points, {1} µs per cycle", primitive.Prototype.Count, primitive.DurationOfCycle(0));
            }
        }

        private void OnAmplitudeValueChanged(object sender, EventArgs e)
        {
            if (!initializing)
            {
                primitive.Amplitude = (int)numericUpDownAmplitude.Value;
            }
        }

        private void OnCyclesValueChanged(object sender, EventArgs e)
        {
            if (!initializing)
            {
                primitive.Cycles = (int)numericUpDownCycles.Value;
                numericUpDownISI.Enabled = primitive.Cycles > 1;
                numericUpDownDeltaAmplitude.Enabled = primitive.Cycles > 1;
                primitive.AdjustMarkerSignalDuration();
            }
        }

        private void OnISIValueChanged(object sender, EventArgs e)
        {
            if (!initializing)
            {
                // Milliseconds back to microseconds. The cast drops any fraction, so 1.5 ms gives
                // 1500 and 0.0004 ms gives 0.
                primitive.ISI = (long)(numericUpDownISI.Value * 1000);
            }
        }

        private void OnDeltaAmplitudeValueChanged(object sender, EventArgs e)
        {
            if (!initializing)
            {
                primitive.DeltaAmplitude = (int)numericUpDownDeltaAmplitude.Value;
            }
        }

        private void OnToolStripImportClick(object sender, EventArgs e)
        {
            // If the user cancels the file dialog, the primitive is left as it is.
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "Waveform files (*.csv;*.txt)|*.csv;*.txt|All files (*.*)|*.*";
            ofd.Title = "Import arbitrary waveform [time, value]";
            if (ofd.ShowDialog() == DialogResult.OK)
            {
                // ImportPrototype reads the chosen file; the label and marker image are refreshed
                // only if the primitive then raises EvtState.
                primitive.ImportPrototype(ofd.FileName);
                primitive.AdjustMarkerSignalDuration();
            }
        }

        private void OnToolStripSaveAsDefaultClick(object sender, EventArgs e)
        {
            // With no subscriber, the click does nothing.
            if (EvtSetDefault != null)
            {
                EvtSetDefault(primitive);
            }
        }

        private void OnToolBarMarkerClick(object sender, EventArgs e)
        {
            // The primitive opens the dialog itself. This button's image is refreshed through
            // OnPrimitiveEvtState, not here.
            primitive.ShowDlgSyncSignalDefinition();
        }

        private void SetToolStripButtonMarkerImage()
        {
            if (primitive.MarkerSignal)
            {
                toolStripButtonMarker.Image = Resources.marker_check;
            }
            else
            {
                toolStripButtonMarker.Image = Resources.marker_strikethrough;
            }
        }

        /// <summary>
        /// Only the side effect of the Value getters matters; the values themselves are discarded.
        /// Because initializing is false after construction, the ValueChanged handlers these reads
        /// trigger write into the primitive.
        /// </summary>
        internal void UpdateInputControlValues()
        {
            // Reading NumericUpDown.Value parses text the user typed but has not committed, so
            // pending edits raise ValueChanged and reach the primitive.
            _ = numericUpDownAmplitude.Value;
            _ = numericUpDownCycles.Value;
            _ = numericUpDownISI.Value;
            _ = numericUpDownDeltaAmplitude.Value;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unsubscribing first stops later EvtState events from reaching this panel's
                // disposed controls.
                primitive.EvtState -= OnPrimitiveEvtState;
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The save and import buttons show only their images. The constructor replaces the marker
        /// button's starting image to match MarkerSignal.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelPrototype = new System.Windows.Forms.Label();
            this.labelAmplitude = new System.Windows.Forms.Label();
            this.numericUpDownAmplitude = new System.Windows.Forms.NumericUpDown();
            this.labelCycles = new System.Windows.Forms.Label();
            this.numericUpDownCycles = new System.Windows.Forms.NumericUpDown();
            this.labelISI = new System.Windows.Forms.Label();
            this.numericUpDownISI = new System.Windows.Forms.NumericUpDown();
            this.labelDeltaAmplitude = new System.Windows.Forms.Label();
            this.numericUpDownDeltaAmplitude = new System.Windows.Forms.NumericUpDown();
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.toolStripButtonSaveAsDefault = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonMarker = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonImport = new System.Windows.Forms.ToolStripButton();
            ((System.ComponentModel.ISupportInitialize)this.numericUpDownAmplitude).BeginInit();
            ((System.ComponentModel.ISupportInitialize)this.numericUpDownCycles).BeginInit();
            ((System.ComponentModel.ISupportInitialize)this.numericUpDownISI).BeginInit();
            ((System.ComponentModel.ISupportInitialize)this.numericUpDownDeltaAmplitude).BeginInit();
            this.toolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelPrototype
            // 
            this.labelPrototype.AutoSize = true;
            this.labelPrototype.Location = new System.Drawing.Point(15, 15);
            this.labelPrototype.Name = "labelPrototype";
            this.labelPrototype.Size = new System.Drawing.Size(110, 13);
            this.labelPrototype.TabIndex = 0;
            // 
            // labelAmplitude
            // 
            this.labelAmplitude.AutoSize = true;
            this.labelAmplitude.Location = new System.Drawing.Point(15, 45);
            this.labelAmplitude.Name = "labelAmplitude";
            this.labelAmplitude.Size = new System.Drawing.Size(77, 13);
            this.labelAmplitude.TabIndex = 1;
            this.labelAmplitude.Text = "Amplitude [%]";
            // 
            // numericUpDownAmplitude
            // 
            this.numericUpDownAmplitude.Location = new System.Drawing.Point(140, 43);
            this.numericUpDownAmplitude.Maximum = new decimal(new int[] { 1000, 0, 0, 0 });
            this.numericUpDownAmplitude.Minimum = new decimal(new int[] { 100, 0, 0, int.MinValue });
            this.numericUpDownAmplitude.Name = "numericUpDownAmplitude";
            this.numericUpDownAmplitude.Size = new System.Drawing.Size(87, 20);
            this.numericUpDownAmplitude.TabIndex = 2;
            this.numericUpDownAmplitude.ValueChanged += new System.EventHandler(this.OnAmplitudeValueChanged);
            // 
            // labelCycles
            // 
            this.labelCycles.AutoSize = true;
            this.labelCycles.Location = new System.Drawing.Point(15, 73);
            this.labelCycles.Name = "labelCycles";
            this.labelCycles.Size = new System.Drawing.Size(38, 13);
            this.labelCycles.TabIndex = 3;
            this.labelCycles.Text = "Cycles";
            // 
            // numericUpDownCycles
            // 
            this.numericUpDownCycles.Location = new System.Drawing.Point(140, 71);
            this.numericUpDownCycles.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
            this.numericUpDownCycles.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numericUpDownCycles.Name = "numericUpDownCycles";
            this.numericUpDownCycles.Size = new System.Drawing.Size(87, 20);
            this.numericUpDownCycles.TabIndex = 4;
            this.numericUpDownCycles.Value = new decimal(new int[] { 1, 0, 0, 0 });
            this.numericUpDownCycles.ValueChanged += new System.EventHandler(this.OnCyclesValueChanged);
            // 
            // labelISI
            // 
            this.labelISI.AutoSize = true;
            this.labelISI.Location = new System.Drawing.Point(15, 101);
            this.labelISI.Name = "labelISI";
            this.labelISI.Size = new System.Drawing.Size(45, 13);
            this.labelISI.TabIndex = 5;
            this.labelISI.Text = "ISI [ms]";
            // 
            // numericUpDownISI
            // 
            this.numericUpDownISI.Location = new System.Drawing.Point(140, 99);
            this.numericUpDownISI.Maximum = new decimal(new int[] { 1000000, 0, 0, 0 });
            this.numericUpDownISI.Name = "numericUpDownISI";
            this.numericUpDownISI.Size = new System.Drawing.Size(87, 20);
            this.numericUpDownISI.TabIndex = 6;
            this.numericUpDownISI.ValueChanged += new System.EventHandler(this.OnISIValueChanged);
            // 
            // labelDeltaAmplitude
            // 
            this.labelDeltaAmplitude.AutoSize = true;
            this.labelDeltaAmplitude.Location = new System.Drawing.Point(15, 129);
            this.labelDeltaAmplitude.Name = "labelDeltaAmplitude";
            this.labelDeltaAmplitude.Size = new System.Drawing.Size(110, 13);
            this.labelDeltaAmplitude.TabIndex = 7;
            this.labelDeltaAmplitude.Text = "Δ Amplitude / cycle [%]";
            // 
            // numericUpDownDeltaAmplitude
            // 
            this.numericUpDownDeltaAmplitude.Location = new System.Drawing.Point(140, 127);
            this.numericUpDownDeltaAmplitude.Maximum = new decimal(new int[] { 1000, 0, 0, 0 });
            this.numericUpDownDeltaAmplitude.Minimum = new decimal(new int[] { 100, 0, 0, int.MinValue });
            this.numericUpDownDeltaAmplitude.Name = "numericUpDownDeltaAmplitude";
            this.numericUpDownDeltaAmplitude.Size = new System.Drawing.Size(87, 20);
            this.numericUpDownDeltaAmplitude.TabIndex = 8;
            this.numericUpDownDeltaAmplitude.ValueChanged += new System.EventHandler(this.OnDeltaAmplitudeValueChanged);
            // 
            // toolStrip
            // 
            this.toolStrip.BackColor = System.Drawing.SystemColors.Control;
            this.toolStrip.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonSaveAsDefault,
            this.toolStripButtonMarker,
            this.toolStripButtonImport});
            this.toolStrip.Location = new System.Drawing.Point(0, 189);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.Size = new System.Drawing.Size(340, 31);
            this.toolStrip.TabIndex = 9;
            this.toolStrip.Text = "toolStrip";
            // 
            // toolStripButtonSaveAsDefault
            // 
            this.toolStripButtonSaveAsDefault.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonSaveAsDefault.Image = global::Branelor.StimulationTool.Properties.Resources.CMOS_MEA_Control_save;
            this.toolStripButtonSaveAsDefault.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.toolStripButtonSaveAsDefault.Name = "toolStripButtonSaveAsDefault";
            this.toolStripButtonSaveAsDefault.Size = new System.Drawing.Size(28, 28);
            this.toolStripButtonSaveAsDefault.ToolTipText = "Save primitive as default";
            this.toolStripButtonSaveAsDefault.Click += new System.EventHandler(this.OnToolStripSaveAsDefaultClick);
            // 
            // toolStripButtonMarker
            // 
            this.toolStripButtonMarker.Image = global::Branelor.StimulationTool.Properties.Resources.marker_strikethrough;
            this.toolStripButtonMarker.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.toolStripButtonMarker.Name = "toolStripButtonMarker";
            this.toolStripButtonMarker.Size = new System.Drawing.Size(28, 28);
            this.toolStripButtonMarker.ToolTipText = "Set marker signal";
            this.toolStripButtonMarker.Click += new System.EventHandler(this.OnToolBarMarkerClick);
            // 
            // toolStripButtonImport
            // 
            this.toolStripButtonImport.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonImport.Image = global::Branelor.StimulationTool.Properties.Resources.CMOS_MEA_Control_load;
            this.toolStripButtonImport.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.toolStripButtonImport.Name = "toolStripButtonImport";
            this.toolStripButtonImport.Size = new System.Drawing.Size(28, 28);
            this.toolStripButtonImport.ToolTipText = "Import waveform [time, value]";
            this.toolStripButtonImport.Click += new System.EventHandler(this.OnToolStripImportClick);
            // 
            // PrimitiveUIArbitrary
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.toolStrip);
            this.Controls.Add(this.labelPrototype);
            this.Controls.Add(this.labelAmplitude);
            this.Controls.Add(this.numericUpDownAmplitude);
            this.Controls.Add(this.labelCycles);
            this.Controls.Add(this.numericUpDownCycles);
            this.Controls.Add(this.labelISI);
            this.Controls.Add(this.numericUpDownISI);
            this.Controls.Add(this.labelDeltaAmplitude);
            this.Controls.Add(this.numericUpDownDeltaAmplitude);
            this.Name = "PrimitiveUIArbitrary";
            this.Size = new System.Drawing.Size(340, 220);
            ((System.ComponentModel.ISupportInitialize)this.numericUpDownAmplitude).EndInit();
            ((System.ComponentModel.ISupportInitialize)this.numericUpDownCycles).EndInit();
            ((System.ComponentModel.ISupportInitialize)this.numericUpDownISI).EndInit();
            ((System.ComponentModel.ISupportInitialize)this.numericUpDownDeltaAmplitude).EndInit();
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
