/*
 * Shows a stream's label with a checkbox that switches its recording between Off and Continuous,
 * plus a record icon showing whether recording is active. Each checkbox change, whether made by
 * the user or through SetRecordMode, raises EvtRecordMode with the control's Stream Guid and the
 * resulting mode. SetRecordState may be called from any thread, because it moves to the UI thread
 * before toggling the icon.
 */
using System;
using System.Windows.Forms;

namespace Branelor.CMOS.FileIO
{
    public partial class UIStreamRecordingMode : UserControl
    {


        public event Action<StateEventArgs> EvtRecordMode;

        public Guid                                         Stream { get; set; }
        public string                                       Label { get { return this.labelStream.Text; } set { this.labelStream.Text = value; } }
        /// <summary>
        /// Starts as Off; neither SetRecordMode nor the checkbox handler writes it.
        /// </summary>
        public SettingsRecorder.enRecordMode                RecordMode { get; set; } = SettingsRecorder.enRecordMode.Off;

        public UIStreamRecordingMode()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Setting Checked to a different value raises CheckedChanged, which fires EvtRecordMode.
        /// Any mode other than Off or Continuous leaves the checkbox as it is.
        /// </summary>
        public void SetRecordMode(SettingsRecorder.enRecordMode mode)
        {
            switch (mode)
            {
                case SettingsRecorder.enRecordMode.Off:
                    this.checkBoxEnableRecording.Checked = false;
                    break;
                case SettingsRecorder.enRecordMode.Continuous:
                    this.checkBoxEnableRecording.Checked = true;
                    break;
            }
        }

        private delegate void DelegateSetRecordState(bool on);

        public void SetRecordState(bool on)
        {
            if (InvokeRequired)
            {
                // BeginInvoke queues the call on the UI thread and returns without waiting.
                BeginInvoke(new DelegateSetRecordState(SetRecordState), on);
            }
            else
            {
                this.pictureBoxRecordOn.Visible = on;
            }
        }


        private void OnComboBoxRecordModeSelectedIndexChanged(object sender, EventArgs e)
        {
            var cb = (sender as ComboBox);
            // Enum.Parse throws if the item's text is not an enum member name.
            var mode = (SettingsRecorder.enRecordMode)Enum.Parse(typeof(SettingsRecorder.enRecordMode), cb.SelectedItem.ToString());

            if (EvtRecordMode != null)
            {
                EvtRecordMode(new StateEventArgs(this.Stream, mode));
            }
        }

        private void OnCheckBoxEnableRecordingCheckedChanged(object sender, EventArgs e)
        {
            var cb = (sender as CheckBox);
            var mode = SettingsRecorder.enRecordMode.Off;

            // Checked maps to Continuous and unchecked maps to Off.
            if (cb.Checked) mode = SettingsRecorder.enRecordMode.Continuous;
            else mode = SettingsRecorder.enRecordMode.Off;

            if (EvtRecordMode != null)
            {
                EvtRecordMode(new StateEventArgs(this.Stream, mode));
            }
        }

        /// <summary>
        /// Both values are fixed at construction and have private setters.
        /// </summary>
        public class StateEventArgs : EventArgs
        {
            public StateEventArgs(Guid stream, SettingsRecorder.enRecordMode recordMode)
            {
                Stream = stream;
                RecordMode = recordMode;
            }

            public Guid Stream { get; private set; }
            public SettingsRecorder.enRecordMode RecordMode { get; private set; }
        }
    }
}
