/*
 * Puts a CheckBox on a ToolStrip as an item of its own. Checked reads and writes the hosted
 * CheckBox directly. The host subscribes to the box's CheckedChanged when the control is attached
 * and unsubscribes when it is detached, and it forwards each change through its own
 * CheckedChanged.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Branelor.FormsTools
{
    /// <summary>
    /// A CheckBox hosted in a ToolStrip. Checked passes through to the hosted control, and its
    /// CheckedChanged is raised by this item.
    /// </summary>
    public class ToolStripCheckBox : ToolStripControlHost
    {
        public event EventHandler CheckedChanged;

        /// <summary>
        /// The transparent background lets the strip's background show through.
        /// </summary>
        public ToolStripCheckBox()
            : base(new CheckBox { BackColor = Color.Transparent })
        {
        }

        private CheckBox CheckBoxControl
        {
            get { return (CheckBox)Control; }
        }

        public bool Checked
        {
            get { return CheckBoxControl.Checked; }
            set { CheckBoxControl.Checked = value; }
        }

        protected override void OnSubscribeControlEvents(Control control)
        {
            base.OnSubscribeControlEvents(control);
            ((CheckBox)control).CheckedChanged += OnControlCheckedChanged;
        }

        protected override void OnUnsubscribeControlEvents(Control control)
        {
            base.OnUnsubscribeControlEvents(control);
            ((CheckBox)control).CheckedChanged -= OnControlCheckedChanged;
        }

        private void OnControlCheckedChanged(object sender, EventArgs e)
        {
            // The sender is this item, not the hosted CheckBox.
            CheckedChanged?.Invoke(this, e);
        }
    }
}
