/*
 * Puts a NumericUpDown on a ToolStrip as an item of its own. Its properties read and write the
 * hosted control directly. The host subscribes to the control's ValueChanged when it is attached
 * and unsubscribes when it is detached, forwarding each change with this item as the sender.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Branelor.FormsTools
{
    /// <summary>
    /// A NumericUpDown hosted in a ToolStrip. Value, limits, step and decimal places pass through to
    /// the hosted control, and its ValueChanged is raised by this item.
    /// </summary>
    public class ToolStripNumericUpDown : ToolStripControlHost
    {
        public event EventHandler ValueChanged;

        public ToolStripNumericUpDown()
            : base(new NumericUpDown())
        {
        }

        /// <summary>
        /// The hosted control is exposed so that settings not wrapped here can be reached.
        /// </summary>
        public NumericUpDown NumericUpDownControl
        {
            get { return (NumericUpDown)Control; }
        }

        public decimal Value
        {
            get { return NumericUpDownControl.Value; }
            // NumericUpDown throws for a value outside Minimum to Maximum, so set the limits
            // before the value.
            set { NumericUpDownControl.Value = value; }
        }

        public decimal Minimum
        {
            get { return NumericUpDownControl.Minimum; }
            set { NumericUpDownControl.Minimum = value; }
        }

        public decimal Maximum
        {
            get { return NumericUpDownControl.Maximum; }
            set { NumericUpDownControl.Maximum = value; }
        }

        public decimal Increment
        {
            get { return NumericUpDownControl.Increment; }
            set { NumericUpDownControl.Increment = value; }
        }

        public int DecimalPlaces
        {
            get { return NumericUpDownControl.DecimalPlaces; }
            set { NumericUpDownControl.DecimalPlaces = value; }
        }

        /// <summary>
        /// Returns the item's current size rather than the control's own preferred size. The width
        /// set by the owner therefore stays as it is in the strip layout.
        /// </summary>
        public override Size GetPreferredSize(Size constrainingSize)
        {
            return Size;
        }

        protected override void OnSubscribeControlEvents(Control control)
        {
            base.OnSubscribeControlEvents(control);
            ((NumericUpDown)control).ValueChanged += OnControlValueChanged;
        }

        protected override void OnUnsubscribeControlEvents(Control control)
        {
            base.OnUnsubscribeControlEvents(control);
            ((NumericUpDown)control).ValueChanged -= OnControlValueChanged;
        }

        private void OnControlValueChanged(object sender, EventArgs e)
        {
            ValueChanged?.Invoke(this, e);
        }
    }
}
