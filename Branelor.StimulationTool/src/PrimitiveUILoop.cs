/*
 * A Windows Forms panel that binds one numeric box to the Cycles count of a loop marker. The
 * constructor loads the marker's value, each later change by the user is written back, and the
 * toolbar button raises EvtSetDefault with that same marker.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Branelor.StimulationTool.Properties;

namespace Branelor.StimulationTool
{
    public class PrimitiveUILoop : UserControl
    {
        public delegate void SetDefaultEventHandler(PrimitiveBaseCore primitive);

        /// <summary>Occurs when user clicks the 'Set as default' button.</summary>
        public event SetDefaultEventHandler EvtSetDefault;

        /// <summary>
        /// The marker is edited in place, so whoever holds it sees each new cycle count at once.
        /// </summary>
        PrimitiveLoopMarker primitive;
        /// <summary>
        /// Flags indicating, that the UI is initializing.
        /// If true - time consuming actions (e.g. computations) can be omitted.
        /// </summary>
        bool initializing;

        private IContainer components;
        private ToolStrip toolStrip;
        private ToolStripButton toolStripButtonSaveAsDefault;
        private Label labelCycles;
        private NumericUpDown numericUpDownCycles;

        public PrimitiveUILoop(PrimitiveLoopMarker primitive)
        {
            // This is set first so that ValueChanged events raised during setup are not written
            // back to the marker.
            this.initializing = true;
            this.InitializeComponent();

            this.primitive = primitive;

            // The box only accepts 1 to 10000, so a Cycles value outside that range makes this
            // assignment throw.
            this.numericUpDownCycles.Value = primitive.Cycles;

            this.initializing = false;
        }

        public void SetColorScheme(Color panelBackColor, Color toolbarBackColor)
        {
            this.BackColor = panelBackColor;
            this.toolStrip.BackColor = toolbarBackColor;
        }

        internal void UpdateInputControlValues()
        {
            decimal value = this.numericUpDownCycles.Value;
        }

        void OnCyclesValueChanged(object sender, EventArgs e)
        {
            if (this.initializing)
                return;

            // The box shows no decimal places, so the cast keeps the whole count.
            this.primitive.Cycles = (int)this.numericUpDownCycles.Value;
        }

        void OnToolStripButtonSaveAsDefaultClick(object sender, EventArgs e)
        {
            // With no subscriber, the click does nothing.
            if (this.EvtSetDefault != null)
                this.EvtSetDefault(this.primitive);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
                this.components.Dispose();

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.toolStrip = new ToolStrip();
            this.toolStripButtonSaveAsDefault = new ToolStripButton();
            this.labelCycles = new Label();
            this.numericUpDownCycles = new NumericUpDown();
            this.toolStrip.SuspendLayout();
            ((ISupportInitialize)this.numericUpDownCycles).BeginInit();
            this.SuspendLayout();
            // 
            // toolStrip
            // 
            this.toolStrip.BackColor = SystemColors.Control;
            this.toolStrip.Dock = DockStyle.Bottom;
            this.toolStrip.GripStyle = ToolStripGripStyle.Hidden;
            this.toolStrip.Items.AddRange(new ToolStripItem[] {
            this.toolStripButtonSaveAsDefault});
            this.toolStrip.Location = new Point(0, 189);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.Size = new Size(340, 31);
            this.toolStrip.TabIndex = 54;
            this.toolStrip.Text = "toolStrip";
            // 
            // toolStripButtonSaveAsDefault
            // 
            this.toolStripButtonSaveAsDefault.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButtonSaveAsDefault.Image = Resources.CMOS_MEA_Control_save;
            this.toolStripButtonSaveAsDefault.ImageScaling = ToolStripItemImageScaling.None;
            this.toolStripButtonSaveAsDefault.ImageTransparentColor = Color.Magenta;
            this.toolStripButtonSaveAsDefault.Name = "toolStripButtonSaveAsDefault";
            this.toolStripButtonSaveAsDefault.Size = new Size(28, 28);
            this.toolStripButtonSaveAsDefault.Text = "toolStripButton1";
            this.toolStripButtonSaveAsDefault.ToolTipText = "Save primitive as default";
            this.toolStripButtonSaveAsDefault.Click += new EventHandler(this.OnToolStripButtonSaveAsDefaultClick);
            // 
            // labelCycles
            // 
            this.labelCycles.AutoSize = true;
            this.labelCycles.Location = new Point(20, 40);
            this.labelCycles.Name = "labelCycles";
            this.labelCycles.Size = new Size(38, 13);
            this.labelCycles.TabIndex = 57;
            this.labelCycles.Text = "Cycles";
            // 
            // numericUpDownCycles
            // 
            this.numericUpDownCycles.Location = new Point(105, 37);
            this.numericUpDownCycles.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.numericUpDownCycles.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDownCycles.Name = "numericUpDownCycles";
            this.numericUpDownCycles.Size = new Size(65, 20);
            this.numericUpDownCycles.TabIndex = 55;
            this.numericUpDownCycles.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDownCycles.ValueChanged += new EventHandler(this.OnCyclesValueChanged);
            // 
            // PrimitiveUILoop
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.labelCycles);
            this.Controls.Add(this.numericUpDownCycles);
            this.Controls.Add(this.toolStrip);
            this.Name = "PrimitiveUILoop";
            this.Size = new Size(340, 220);
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            ((ISupportInitialize)this.numericUpDownCycles).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
