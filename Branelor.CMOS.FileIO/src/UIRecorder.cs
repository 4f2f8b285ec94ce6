/*
 * Provides a WinForms panel that edits a shared SettingsRecorder and reports the record button to
 * its host through EvtControl. The panel edits the start and stop modes, timer durations, trigger
 * events, offsets, rearm flags and per-stream record modes. The constructor subscribes to the
 * settings events, so resets and stream changes rebuild the trigger-event list, the two event
 * combo boxes and the per-stream mode rows. The public methods check InvokeRequired and marshal to
 * the UI thread before touching controls. Timer durations are kept in settings as microseconds and
 * shown in seconds; event offsets are kept in microseconds and shown in milliseconds.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using Branelor.CMOS.FileIO.Properties;
using Branelor.DataStream;


namespace Branelor.CMOS.FileIO
{
    public class UIRecorder : UserControl
    {
        #region Definitions 
        /// <summary>
        /// One selectable event in a start or stop combo box, identified by its stream Guid and its
        /// entity ID within that stream's Entities.
        /// </summary>
        private class TriggerEvent
        {
            public TriggerEvent(Guid stream, int eventID, string label)
            {
                Stream = stream;
                EventID = eventID;
                Label = label;
            }

            public Guid Stream { get; private set; }
            public int EventID { get; private set; }
            public string Label { get; private set; }

            /// <summary>
            /// The combo boxes show this text, and UpdateUIStartEventComboBox and
            /// UpdateUIStopEventComboBox find the selected entry with FindStringExact on it, so the
            /// label is also the lookup key.
            /// </summary>
            public override string ToString()
            {
                return Label;
            }
        }

        /// <summary>
        /// Commands passed to EvtControl subscribers; within this control only RecordOnOff is
        /// raised, from the record button.
        /// </summary>
        public enum enCommand
        {
            PrepareRecordOn,
            RecordOnOff,
        }

        /// <summary>
        /// Raised by SendCommand; when there are no subscribers, button clicks have no effect.
        /// </summary>
        public event Action<ControlEventArgs> EvtControl;

        public class ControlEventArgs : EventArgs
        {
            public enCommand Command { get; private set; }

            public ControlEventArgs(enCommand command)
            {
                Command = command;
            }
        }

        /// <summary>
        /// Signatures used with Invoke and BeginInvoke to re-enter the matching method on the UI
        /// thread when it is called from another thread.
        /// </summary>
        private delegate void DelegateEnable(bool enable);
        private delegate void DelegateEnableStart(bool enable);
        private delegate void DelegateOnSettingsEvtStream(SettingsRecorder.StreamEventArgs obj);
        private delegate void DelegateOnSettingsEvtStreamRecordInfo(SettingsRecorder.StreamEventArgs obj);
        private delegate bool DelegateSetDataFolder();
        private delegate void DelegateSetRecorderState(Recorder.enState state);
        private delegate void DelegateSetRecordingOn(string fileName);
        private delegate void DelegateSetTimeStamp(long timeStamp, string msg);
        #endregion Definitions 

        private IContainer components;
        private Label labelFileName;
        private Label labelRecordingTime;
        private Button buttonRecordOnOff;
        private ToolStrip toolStrip;
        private NumericUpDown numericUpDownStartTimer;
        private ToolStripLabel toolStripLabel1;
        private ToolStripDropDownButton toolStripDropDownButtonStart;
        private ToolStripLabel toolStripLabel2;
        private ToolStripDropDownButton toolStripDropDownButtonStop;
        private Panel panelRecorder;
        private Label label2;
        private NumericUpDown numericUpDownRecordTimer;
        private Label label1;
        private Panel panelStartEvent;
        private ComboBox comboBoxStartEvent;
        private Label label4;
        private Panel panelStopEvent;
        private ComboBox comboBoxStopEvent;
        private Label label3;
        private Panel panelTimerRecord;
        private Label labelStopTimerUnit;
        private Panel panelTimerStart;
        private Label labelStartTimerUnit;
        private ToolStripButton toolStripButtonSettings;
        private Panel panelRearmTimer;
        private Label label5;
        private NumericUpDown numericUpDownRepeatPauseTimer;
        private CheckBox checkBoxRearmTimer;
        private Panel panelRearmStartEvent;
        private CheckBox checkBoxRearmStartEvent;
        private Label label6;
        private Label labelEventOffsetUnit;
        private NumericUpDown numericUpDownStartEventOffset;
        private Label label7;
        private NumericUpDown numericUpDownStopEventOffest;

        /// <summary>
        /// One UIStreamRecordingMode row per selectable stream, keyed by stream Guid; each row is
        /// also a child of panelRecorder and has OnUIEvtRecordMode attached.
        /// </summary>
        private Dictionary<Guid, UIStreamRecordingMode> streamRecordingModeSelection = new Dictionary<Guid, UIStreamRecordingMode>();
        /// <summary>
        /// Cached list of events that can trigger recording, rebuilt by UpdateTriggerEvents and
        /// used to refill both event combo boxes.
        /// </summary>
        private List<TriggerEvent> triggerEvents = new List<TriggerEvent>();
        private SettingsRecorder settings;

        /// <summary>
        /// The settings must be supplied here, because every handler reads and writes this
        /// instance.
        /// </summary>
        public UIRecorder(SettingsRecorder settings)
        {
            InitializeComponent();

            this.settings = settings;
            settings.EvtReset += OnSettingsEvtReset;
            settings.EvtStreamEntities += OnSettingsEvtStream;
            settings.EvtStreamAdded += OnSettingsEvtStream;
            settings.EvtStreamRemoved += OnSettingsEvtStream;
            settings.EvtStreamRecordInfo += OnSettingsEvtStreamRecordInfo;

            // The control starts disabled and stays disabled until the host calls Enable(true).
            Enabled = false;
            labelFileName.Text = "";
            labelRecordingTime.Text = "";
            buttonRecordOnOff.Image = Resources.CMOS_MEA_Control_record_on;

            panelTimerStart.Visible = false;
            panelTimerRecord.Visible = false;
            panelRearmTimer.Visible = false;

            panelStartEvent.Visible = false;
            panelStopEvent.Visible = false;
            panelRearmStartEvent.Visible = false;

            // Setting Checked and Value fires the handlers wired in InitializeComponent, which
            // write the values straight back to settings. NumericUpDown.Value throws when given a
            // value outside Minimum and Maximum. The record and pause timers therefore need
            // durations of at least 100000 (0.1 s), and every timer needs a duration no larger
            // than 360000 s.
            checkBoxRearmTimer.Checked = settings.ReArmTimer;
            checkBoxRearmStartEvent.Checked = settings.ReArmEvent;
            numericUpDownRepeatPauseTimer.Enabled = settings.ReArmTimer;
            // Converts microseconds to seconds, e.g. 2500000 becomes 2.5 in the spinner.
            numericUpDownRepeatPauseTimer.Value = ((decimal)settings.PauseTimerDuration) / 1000000;
            // The timer panels and the event panels share the same three rows (start at y 220,
            // stop at 244, rearm at 268). UpdateUIStartStopMode keeps only one panel of each pair
            // visible, so these positions replace the designer locations.
            panelTimerStart.Location = new Point(10, 220);
            panelTimerRecord.Location = new Point(10, 244);
            panelRearmTimer.Location = new Point(10, 268);
            panelStartEvent.Location = new Point(10, 220);
            panelStopEvent.Location = new Point(10, 244);
            panelRearmStartEvent.Location = new Point(10, 268);

            numericUpDownStartTimer.Value = ((decimal)settings.StartTimerDuration) / 1000000;
            numericUpDownRecordTimer.Value = ((decimal)settings.RecordTimerDuration) / 1000000;

            // Each selectable mode is added to both drop-downs, so the start and stop menus offer
            // the same choices. The item text must match an enStartStopMode member name because
            // the click handlers parse it.
            for (int i = 0; i < settings.SelectableStartStopModes.Count; i++)
            {
                toolStripDropDownButtonStart.DropDownItems.Add(settings.SelectableStartStopModes[i]);
                toolStripDropDownButtonStop.DropDownItems.Add(settings.SelectableStartStopModes[i]);
            }
            UpdateUIStartStopMode();
            // The click handlers are attached after the initial UpdateUIStartStopMode, so the
            // first refresh does not pass through them.
            toolStripDropDownButtonStart.DropDownItemClicked += OnToolStripDropDownButtonStartDropDownItemClicked;
            toolStripDropDownButtonStop.DropDownItemClicked += OnToolStripDropDownButtonStopDropDownItemClicked;
        }
        #region API
        /// <summary>
        /// Off unlocks every configuration control and clears the labels. TimerArmed, EventArmed
        /// and On lock the tool strip, the timer and event panels and every stream row, so settings
        /// cannot change during a recording. Any other state leaves the control unchanged.
        /// </summary>
        public void SetState(Recorder.enState state)
        {
            if (InvokeRequired)
            {
                Invoke(new DelegateSetRecorderState(SetState), new object[] { state });
                return;
            }

            if (state == Recorder.enState.Off)
            {
                buttonRecordOnOff.Image = Resources.CMOS_MEA_Control_record_on;
                labelFileName.Text = "";
                labelRecordingTime.Text = "";
                toolStrip.Enabled = true;
                panelStartEvent.Enabled = true;
                panelStopEvent.Enabled = true;
                panelTimerStart.Enabled = true;
                panelTimerRecord.Enabled = true;
                panelRearmTimer.Enabled = true;
                panelRearmStartEvent.Enabled = true;
                foreach (Guid stream in streamRecordingModeSelection.Keys)
                {
                    streamRecordingModeSelection[stream].Enabled = true;
                }
            }
            else if (state == Recorder.enState.TimerArmed || state == Recorder.enState.EventArmed)
            {
                buttonRecordOnOff.Image = Resources.CMOS_MEA_Control_record_off;
                labelFileName.Text = "";
                labelRecordingTime.Text = "Armed 00:00:00";
                toolStrip.Enabled = false;
                panelStartEvent.Enabled = false;
                panelStopEvent.Enabled = false;
                panelTimerStart.Enabled = false;
                panelTimerRecord.Enabled = false;
                panelRearmTimer.Enabled = false;
                panelRearmStartEvent.Enabled = false;

                foreach (Guid stream in streamRecordingModeSelection.Keys)
                {
                    streamRecordingModeSelection[stream].Enabled = false;
                }
            }
            else if (state == Recorder.enState.On)
            {
                buttonRecordOnOff.Image = Resources.CMOS_MEA_Control_record_off;
                labelRecordingTime.Text = "Running 00:00:00";
                toolStrip.Enabled = false;
                panelStartEvent.Enabled = false;
                panelStopEvent.Enabled = false;
                panelTimerStart.Enabled = false;
                panelTimerRecord.Enabled = false;
                panelRearmStartEvent.Enabled = false;
                panelRearmTimer.Enabled = false;
                foreach (Guid stream in streamRecordingModeSelection.Keys)
                {
                    streamRecordingModeSelection[stream].Enabled = false;
                }
            }
        }

        public void SetFileName(string fileName)
        {
            if (InvokeRequired)
            {
                Invoke(new DelegateSetRecordingOn(SetFileName), new object[] { fileName });
                return;
            }
            labelFileName.Text = fileName;
        }

        /// <summary>
        /// Uses BeginInvoke instead of Invoke, so a calling worker thread does not wait for the UI.
        /// timeStamp is treated as microseconds, since DateTime ticks are 100 ns and the value is
        /// multiplied by 10.
        /// </summary>
        public void SetTimeStamp(long timeStamp, string msg)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new DelegateSetTimeStamp(SetTimeStamp), new object[] { timeStamp, msg });
                return;
            }
            // update only if gui update rate of 10Hz is exceeded otherwise cpu load is too high
            timeStamp /= 100000L;
            // Truncates to a multiple of 100000. For example, 5030000 becomes 5000000 and passes
            // the whole-second test below, showing 00:00:05. 3250000 becomes 3200000 and is
            // skipped, so the label changes at most once per second of recording time.
            timeStamp *= 100000L;

            if (timeStamp % 1000000 == 0)
            {
                // The timestamp becomes the time of day on day one, so HH:mm:ss reads as elapsed
                // hours, minutes and seconds and wraps after 24 hours.
                var time = new DateTime(timeStamp*10);
                labelRecordingTime.Text = msg + " " + time.ToString("HH:mm:ss");
            }
        }

        public void Enable(bool enable)
        {
            if (InvokeRequired)
            {
                Invoke(new DelegateEnable(Enable), new object[] { enable });
                return;
            }
            Enabled = enable;
        }

        public void EnableStart(bool enable)
        {
            if (InvokeRequired)
            {
                Invoke(new DelegateEnableStart(EnableStart), new object[] { enable });
                return;
            }
            buttonRecordOnOff.Enabled = enable;
        }

        /// <summary>
        /// Asks the user for a new raw-data folder until DefaultRawDataFolder names an existing
        /// directory. It returns true once the directory exists and false as soon as the message
        /// box is cancelled. Cancelling only the folder browser leaves the path unchanged, so the
        /// loop shows the message again.
        /// </summary>
        public Boolean SetDataFolder()
        {
            if (InvokeRequired)
            {
                // Invoke returns object, so the bool result of the UI-thread call is unboxed here.
                return (bool)Invoke(new DelegateSetDataFolder(SetDataFolder));
            }

            do
            {
                if (MessageBox.Show("Directory " + settings.DefaultRawDataFolder + " does not exist.\nPlease select another one.", "File open failed", MessageBoxButtons.OKCancel) == DialogResult.OK)
                {
                    var folderBrowserDialog = new FolderBrowserDialog();
                    folderBrowserDialog.SelectedPath = settings.DefaultRawDataFolder;
                    if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
                    {
                        settings.DefaultRawDataFolder = folderBrowserDialog.SelectedPath;
                    }
                }
                else
                {
                    return false;
                }
            }
            while (!Directory.Exists(settings.DefaultRawDataFolder));
            return true;
        }
        #endregion API

        #region callback
        /// <summary>
        /// Rebuilds triggerEvents first because UpdateUIStartStopMode refills the event combo boxes
        /// from that list. The stream rows are then recreated from settings.
        /// </summary>
        private void OnSettingsEvtReset()
        {
            UpdateTriggerEvents();
            UpdateUIStartStopMode();
            ResetUIStreamRecordMode();
        }

        /// <summary>
        /// Keeps streamRecordingModeSelection in step with one stream's Selectable flag. A listed
        /// stream that is no longer selectable has its row detached and removed. An unlisted stream
        /// that has become selectable gets a new row. Any other combination changes nothing.
        /// </summary>
        private void OnSettingsEvtStreamRecordInfo(SettingsRecorder.StreamEventArgs obj)
        {
            if (InvokeRequired)
            {
                Invoke(new DelegateOnSettingsEvtStreamRecordInfo(OnSettingsEvtStreamRecordInfo), new object[] { obj });
                return;
            }

            Guid stream = obj.Stream;
            if (streamRecordingModeSelection.ContainsKey(stream))
            {
                if (settings.StreamRecordInfo[stream].Selectable == false)
                {
                    streamRecordingModeSelection[stream].EvtRecordMode -= OnUIEvtRecordMode;
                    panelRecorder.Controls.Remove(streamRecordingModeSelection[stream]);
                    streamRecordingModeSelection.Remove(stream);

                    // The remaining rows are restacked in dictionary enumeration order at a
                    // 24-pixel pitch from y 70, which closes the gap left by the removed row, e.g.
                    // the third row lands at 70 + 2 * 24 = 118.
                    int i = 0;
                    foreach (Guid key in streamRecordingModeSelection.Keys)
                    {
                        streamRecordingModeSelection[key].Location = new Point(12, 70 + (i * 24));
                        i++;
                    }
                }
            }
            else
            {
                if (settings.StreamRecordInfo[stream].Selectable)
                {
                    var streamRecordMode = new UIStreamRecordingMode();
                    streamRecordMode.Stream = stream;
                    streamRecordMode.Label = settings.StreamRecordInfo[stream].Label;
                    // The new row is placed below the existing ones before being added to the
                    // dictionary, so Count is its zero-based position.
                    streamRecordMode.Location = new Point(12, 70 + (streamRecordingModeSelection.Count * 24));
                    streamRecordMode.SetRecordMode(settings.StreamRecordInfo[stream].RecordMode);
                    streamRecordMode.EvtRecordMode += OnUIEvtRecordMode;
                    panelRecorder.Controls.Add(streamRecordMode);
                    streamRecordingModeSelection.Add(stream, streamRecordMode);
                }
            }
        }

        /// <summary>
        /// Refreshes the trigger list and both combo boxes only when the stream named in the event
        /// is present in EventStreams; other streams are ignored.
        /// </summary>
        private void OnSettingsEvtStream(SettingsRecorder.StreamEventArgs obj)
        {
            if (InvokeRequired)
            {
                Invoke(new DelegateOnSettingsEvtStream(OnSettingsEvtStream), new object[] { obj });
                return;
            }
            if (settings.EventStreams.ContainsKey(obj.Stream))
            {
                UpdateTriggerEvents();
                UpdateUIStartEventComboBox();
                UpdateUIStopEventComboBox();
            }
        }

        /// <summary>
        /// Forwards a record-mode choice from a stream row to settings.
        /// </summary>
        private void OnUIEvtRecordMode(UIStreamRecordingMode.StateEventArgs obj)
        {
            settings.SetStreamRecordMode(obj.Stream, obj.RecordMode);
        }

        private void OnToolStripDropDownButtonStartDropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // Enum.Parse throws ArgumentException if the clicked item's text is not an
            // enStartStopMode name.
            settings.StartMode = (SettingsRecorder.enStartStopMode) Enum.Parse(typeof (SettingsRecorder.enStartStopMode), e.ClickedItem.ToString());
            UpdateUIStartStopMode();
        }

        private void OnToolStripDropDownButtonStopDropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            settings.StopMode = (SettingsRecorder.enStartStopMode)Enum.Parse(typeof(SettingsRecorder.enStartStopMode), e.ClickedItem.ToString());
            UpdateUIStartStopMode();
        }

        /// <summary>
        /// Detaches and removes every existing row before rebuilding, so old rows no longer write
        /// to settings. New rows are laid out from y 70 in StreamRecordInfo enumeration order, with
        /// only selectable streams taking a slot.
        /// </summary>
        private void ResetUIStreamRecordMode()
        {
            foreach (Guid stream in streamRecordingModeSelection.Keys)
            {
                streamRecordingModeSelection[stream].EvtRecordMode -= OnUIEvtRecordMode;
                panelRecorder.Controls.Remove(streamRecordingModeSelection[stream]);
            }
            streamRecordingModeSelection.Clear();

            foreach (Guid stream in settings.StreamRecordInfo.Keys)
            {
                if (settings.StreamRecordInfo[stream].Selectable)
                {
                    var streamRecordMode = new UIStreamRecordingMode();
                    streamRecordMode.Stream = stream;
                    streamRecordMode.Label = settings.StreamRecordInfo[stream].Label;
                    streamRecordMode.Location = new Point(12, 70 + (streamRecordingModeSelection.Count * 24));
                    streamRecordMode.SetRecordMode(settings.StreamRecordInfo[stream].RecordMode);
                    streamRecordMode.EvtRecordMode += OnUIEvtRecordMode;
                    panelRecorder.Controls.Add(streamRecordMode);
                    streamRecordingModeSelection.Add(stream, streamRecordMode);
                }
            }
        }

        /// <summary>
        /// Brings the menus, icons and visible panels in line with StartMode and StopMode, and also
        /// clears settings that do not apply to the chosen modes. The start section runs first and
        /// the stop section second. Because of this order, a Manual stop hides both rearm panels
        /// and clears both rearm flags even when the start section has shown them. A rearm panel
        /// therefore stays visible only when both start and stop are Timer or Event.
        /// </summary>
        private void UpdateUIStartStopMode()
        {
            foreach (ToolStripMenuItem item in toolStripDropDownButtonStart.DropDownItems)
            {
                item.Checked = false;
                if (item.ToString() == settings.StartMode.ToString())
                {
                    item.Checked = true;
                }
            }

            if (settings.StartMode == SettingsRecorder.enStartStopMode.Manual)
            {
                toolStripDropDownButtonStart.Image = Resources.CMOS_MEA_Control_record_manually;
                toolStripDropDownButtonStart.ToolTipText = "Start Manually";

                panelTimerStart.Visible = false;
                panelRearmTimer.Visible = false;
                panelStartEvent.Visible = false;
                panelRearmStartEvent.Visible = false;

                // With a manual start, no start event or rearm applies, so these settings are
                // cleared.
                settings.StartEvent = null;
                settings.ReArmTimer = false;
                settings.ReArmEvent = false;
            }
            else if (settings.StartMode == SettingsRecorder.enStartStopMode.Timer)
            {
                toolStripDropDownButtonStart.Image = Resources.CMOS_MEA_Control_record_timer;
                toolStripDropDownButtonStart.ToolTipText = "Start using Timer";

                panelTimerStart.Visible = true;
                panelStartEvent.Visible = false;
                panelRearmStartEvent.Visible = false;

                settings.ReArmEvent = false;
                if (settings.StopMode == SettingsRecorder.enStartStopMode.Event || settings.StopMode == SettingsRecorder.enStartStopMode.Timer)
                {
                    panelRearmTimer.Visible = true;
                    checkBoxRearmTimer.Checked = settings.ReArmTimer;
                }
                // Timer start drops any start event. The spinners are reloaded from settings, and
                // their ValueChanged handlers write the same values back.
                settings.StartEvent = null;
                numericUpDownStartTimer.Value = ((decimal)settings.StartTimerDuration) / 1000000;
                numericUpDownRecordTimer.Value = ((decimal)settings.RecordTimerDuration) / 1000000;
                numericUpDownRepeatPauseTimer.Value = ((decimal)settings.PauseTimerDuration) / 1000000;

            }
            else if (settings.StartMode == SettingsRecorder.enStartStopMode.Event)
            {
                toolStripDropDownButtonStart.Image = Resources.CMOS_MEA_Control_record_event;
                toolStripDropDownButtonStart.ToolTipText = "Start by Event";

                panelTimerStart.Visible = false;
                panelStartEvent.Visible = true;

                if (settings.StopMode == SettingsRecorder.enStartStopMode.Event || settings.StopMode == SettingsRecorder.enStartStopMode.Timer)
                {
                    panelRearmStartEvent.Visible = true;
                    checkBoxRearmStartEvent.Checked = settings.ReArmEvent;
                }
                panelRearmTimer.Visible = false;

                settings.ReArmTimer = false;
                // Event start needs a non-null StartEvent, so an empty InfoEvent is created. That
                // lets UpdateUIStopEventComboBox run its exclusion check, and the label lookup in
                // UpdateUIStartEventComboBox sets the real selection when it finds a match.
                if (settings.StartEvent == null)
                {
                    settings.StartEvent = new InfoEvent();
                }
                UpdateUIStartEventComboBox();
                // The start offset is stored in microseconds and shown in milliseconds, e.g.
                // -250000 shows as -250.
                numericUpDownStartEventOffset.Value = ((decimal)settings.StartEventOffset) / 1000;
            }

            foreach (ToolStripMenuItem item in toolStripDropDownButtonStop.DropDownItems)
            {
                item.Checked = false;
                if (item.ToString() == settings.StopMode.ToString())
                {
                    item.Checked = true;
                }
            }

            if (settings.StopMode == SettingsRecorder.enStartStopMode.Manual)
            {
                toolStripDropDownButtonStop.Image = Resources.CMOS_MEA_Control_record_manually;
                toolStripDropDownButtonStop.ToolTipText = "Stop Manually";

                settings.StopEvent = null;
                panelRearmStartEvent.Visible = false;
                settings.ReArmEvent = false;
                panelRearmTimer.Visible = false;
                settings.ReArmTimer = false;
                panelTimerRecord.Visible = false;
                panelStopEvent.Visible = false;
            }
            else if (settings.StopMode == SettingsRecorder.enStartStopMode.Timer)
            {
                toolStripDropDownButtonStop.Image = Resources.CMOS_MEA_Control_record_timer;
                toolStripDropDownButtonStop.ToolTipText = "Stop using Timer";
                settings.StopEvent = null;
                panelStopEvent.Visible = false;

                panelTimerRecord.Visible = true;
                if (settings.StartMode == SettingsRecorder.enStartStopMode.Event)
                {
                    panelRearmStartEvent.Visible = true;
                    // Assigns ReArmEvent its own current value, leaving it unchanged while the
                    // rearm panel is shown again.
                    settings.ReArmEvent = settings.ReArmEvent;
                }

                if (settings.StartMode == SettingsRecorder.enStartStopMode.Timer)
                {
                    panelRearmTimer.Visible = true;
                    settings.ReArmTimer = settings.ReArmTimer;
                }

                numericUpDownStartTimer.Value = ((decimal)settings.StartTimerDuration) / 1000000;
                numericUpDownRecordTimer.Value = ((decimal)settings.RecordTimerDuration) / 1000000;
                numericUpDownRepeatPauseTimer.Value = ((decimal)settings.PauseTimerDuration) / 1000000;
            }
            else if (settings.StopMode == SettingsRecorder.enStartStopMode.Event)
            {
                toolStripDropDownButtonStop.Image = Resources.CMOS_MEA_Control_record_event;
                toolStripDropDownButtonStop.ToolTipText = "Stop by Event";
                panelTimerRecord.Visible = false;
                panelStopEvent.Visible = true;

                if (settings.StartMode == SettingsRecorder.enStartStopMode.Event)
                {
                    panelRearmStartEvent.Visible = true;
                    settings.ReArmEvent = settings.ReArmEvent;
                }

                if (settings.StartMode == SettingsRecorder.enStartStopMode.Timer)
                {
                    panelRearmTimer.Visible = true;
                    settings.ReArmTimer = settings.ReArmTimer;
                }

                // As with the start event, an empty InfoEvent is created so the stop side is not
                // null before the combo box is refilled.
                if (settings.StopEvent == null)
                {
                    settings.StopEvent = new InfoEvent();
                }
                UpdateUIStopEventComboBox();
                numericUpDownStopEventOffest.Value = ((decimal)settings.StopEventOffset) / 1000;
            }
        }

        private void OnButtonRecordOnOffClick(object sender, EventArgs e)
        {
            SendCommand(enCommand.RecordOnOff);
        }

        /// <summary>
        /// Raises EvtControl with the given command, and does nothing when there are no
        /// subscribers.
        /// </summary>
        private void SendCommand(enCommand command)
        {
            if (EvtControl != null)
            {
                EvtControl(new ControlEventArgs(command));
            }
        }

        /// <summary>
        /// Seconds to microseconds, e.g. 1.5 becomes 1500000.
        /// </summary>
        private void OnRecordTimerValueChanged(object sender, EventArgs e)
        {
            settings.RecordTimerDuration = (long)(numericUpDownRecordTimer.Value * 1000000);
        }

        private void OnStartTimerValueChanged(object sender, EventArgs e)
        {
            settings.StartTimerDuration = (long)(numericUpDownStartTimer.Value * 1000000);
        }

        /// <summary>
        /// Opens the settings dialog modally at the mouse cursor; the using block disposes it once
        /// it closes.
        /// </summary>
        private void OnToolStripButtonSettingsClick(object sender, EventArgs e)
        {
            using (var dlg = new DlgRecorder(settings))
            {
                dlg.Location = Control.MousePosition;
                dlg.ShowDialog();
            }
        }

        /// <summary>
        /// A null selection, e.g. after the items are cleared or SelectedIndex is set to -1, leaves
        /// the settings untouched. Otherwise the stream and the entity looked up by EventID are
        /// stored together.
        /// </summary>
        private void OnComboboxStartEventSelectedIndexChanged(object sender, EventArgs e)
        {
            TriggerEvent selectedEvent = (TriggerEvent)comboBoxStartEvent.SelectedItem;
            if (selectedEvent == null)
            {
                return;
            }
            settings.StartStream = selectedEvent.Stream;
            settings.StartEvent = settings.EventStreams[selectedEvent.Stream].Entities[selectedEvent.EventID];
        }

        private void OnComboboxStopEventSelectedIndexChanged(object sender, EventArgs e)
        {
            TriggerEvent selectedEvent = (TriggerEvent)comboBoxStopEvent.SelectedItem;
            if (selectedEvent == null)
            {
                return;
            }
            settings.StopStream = selectedEvent.Stream;
            settings.StopEvent = settings.EventStreams[selectedEvent.Stream].Entities[selectedEvent.EventID];
        }

        private void OnComboboxStartEventDropDown(object sender, EventArgs e)
        {
            UpdateUIStartEventComboBox();
        }

        private void OnComboboxStopEventDropDown(object sender, EventArgs e)
        {
            UpdateUIStopEventComboBox();
        }

        /// <summary>
        /// Collects the events that can be chosen as triggers. Streams whose DataSubType is
        /// DataBased are skipped, and so are entities whose label contains "Stimulus On" or
        /// "Stimulus Off". Each remaining entity becomes one TriggerEvent in stream and ID order.
        /// </summary>
        private void UpdateTriggerEvents()
        {
            triggerEvents.Clear();
            foreach (Guid stream in settings.EventStreams.Keys)
            {
               if (settings.EventStreams[stream].DataSubType != enEventSubType.DataBased)
                {
                    foreach (int id in settings.EventStreams[stream].Entities.GetIDs())
                    {
                        string label = settings.EventStreams[stream].Entities[id].Label;
                        if ((label.Contains("Stimulus On") == false) && (label.Contains("Stimulus Off") == false))
                        {
                            var eventItem = new TriggerEvent(stream, id, label);
                            triggerEvents.Add(eventItem);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Refills the start list with every trigger event except the one currently chosen as stop
        /// event (same stream and ID), so one event cannot be both start and stop. The current
        /// start event is then reselected by label. Setting SelectedIndex fires
        /// OnComboboxStartEventSelectedIndexChanged, which writes the matched stream and entity
        /// back to settings. When two streams share a label, the first match wins.
        /// </summary>
        private void UpdateUIStartEventComboBox()
        {
            comboBoxStartEvent.Items.Clear();
            foreach (TriggerEvent eventItem in triggerEvents)
            {
                comboBoxStartEvent.Items.Add(eventItem);

                if (settings.StopEvent != null)
                {
                    if ((settings.StopStream == eventItem.Stream) && (settings.StopEvent.ID == eventItem.EventID))
                    {
                        comboBoxStartEvent.Items.Remove(eventItem);
                    }
                }
            }

            if (settings.StartEvent != null)
            {
                int i = comboBoxStartEvent.FindStringExact(settings.StartEvent.Label);
                // When the label is not found, the text is cleared and the index is set to -1,
                // leaving the combo box without a selection while settings.StartEvent keeps its
                // value.
                if (i == -1)
                {
                    comboBoxStartEvent.ResetText();
                }
                comboBoxStartEvent.SelectedIndex = i;
            }
        }

        /// <summary>
        /// Mirrors UpdateUIStartEventComboBox for the stop list: the current start event is
        /// excluded, and the stop event is reselected by label.
        /// </summary>
        private void UpdateUIStopEventComboBox()
        {
            comboBoxStopEvent.Items.Clear();
            foreach (TriggerEvent eventItem in triggerEvents)
            {
                comboBoxStopEvent.Items.Add(eventItem);

                if (settings.StartEvent != null)
                {
                    if ((settings.StartStream == eventItem.Stream) && (settings.StartEvent.ID == eventItem.EventID))
                    {
                        comboBoxStopEvent.Items.Remove(eventItem);
                    }
                }
            }

            if (settings.StopEvent != null)
            {
                int i = comboBoxStopEvent.FindStringExact(settings.StopEvent.Label);
                // Unlike the start side, a stop event whose label is no longer listed is cleared
                // from settings before the selection is reset.
                if (i == -1)
                {
                    settings.StopEvent = null;
                    comboBoxStopEvent.ResetText();
                }
                comboBoxStopEvent.SelectedIndex = i;
            }
        }

        /// <summary>
        /// The pause spinner can be edited only while repeat is checked.
        /// </summary>
        private void OnCheckBoxRepeatTimerRecordingCheckedChanged(object sender, EventArgs e)
        {
            settings.ReArmTimer = checkBoxRearmTimer.Checked;
            numericUpDownRepeatPauseTimer.Enabled = settings.ReArmTimer;
        }

        private void OnRepeatPauseTimerValueChanged(object sender, EventArgs e)
        {
            settings.PauseTimerDuration = (long)(numericUpDownRepeatPauseTimer.Value * 1000000);
        }

        private void OnCheckBoxRearemStartEventCheckedChanged(object sender, EventArgs e)
        {
            settings.ReArmEvent = checkBoxRearmStartEvent.Checked;
        }

        private void OnNumericUpDownStartEventOffsetValueChanged(object sender, EventArgs e)
        {
            // Milliseconds to microseconds, e.g. 250 becomes 250000. The spinner limits the start
            // offset to -500 through 1000 ms, and the stop offset below to 0 through 1000 ms.
            settings.StartEventOffset = (long)(numericUpDownStartEventOffset.Value * 1000);
        }

        private void OnNumericUpDownStopEventOffsetValueChanged(object sender, EventArgs e)
        {
            settings.StopEventOffset = (long)(numericUpDownStopEventOffest.Value * 1000);
        }
        #endregion callback

        #region Component Designer generated code
        /// <summary>
        /// Disposes the designer component container when one exists, then lets the base class
        /// release the child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and lays out the child controls and wires their events to the handlers above.
        /// Layout is suspended while the controls are built and resumed at the end. The constructor
        /// hides the timer and event panels and moves them after this runs.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelFileName = new Label();
            this.labelRecordingTime = new Label();
            this.buttonRecordOnOff = new Button();
            this.toolStrip = new ToolStrip();
            this.toolStripLabel1 = new ToolStripLabel();
            this.toolStripDropDownButtonStart = new ToolStripDropDownButton();
            this.toolStripLabel2 = new ToolStripLabel();
            this.toolStripDropDownButtonStop = new ToolStripDropDownButton();
            this.toolStripButtonSettings = new ToolStripButton();
            this.numericUpDownStartTimer = new NumericUpDown();
            this.panelRecorder = new Panel();
            this.panelRearmStartEvent = new Panel();
            this.label6 = new Label();
            this.checkBoxRearmStartEvent = new CheckBox();
            this.panelRearmTimer = new Panel();
            this.checkBoxRearmTimer = new CheckBox();
            this.label5 = new Label();
            this.numericUpDownRepeatPauseTimer = new NumericUpDown();
            this.panelStartEvent = new Panel();
            this.labelEventOffsetUnit = new Label();
            this.numericUpDownStartEventOffset = new NumericUpDown();
            this.comboBoxStartEvent = new ComboBox();
            this.label4 = new Label();
            this.panelStopEvent = new Panel();
            this.label7 = new Label();
            this.comboBoxStopEvent = new ComboBox();
            this.numericUpDownStopEventOffest = new NumericUpDown();
            this.label3 = new Label();
            this.panelTimerRecord = new Panel();
            this.labelStopTimerUnit = new Label();
            this.numericUpDownRecordTimer = new NumericUpDown();
            this.label2 = new Label();
            this.panelTimerStart = new Panel();
            this.labelStartTimerUnit = new Label();
            this.label1 = new Label();
            this.toolStrip.SuspendLayout();
            ((ISupportInitialize)(this.numericUpDownStartTimer)).BeginInit();
            this.panelRecorder.SuspendLayout();
            this.panelRearmStartEvent.SuspendLayout();
            this.panelRearmTimer.SuspendLayout();
            ((ISupportInitialize)(this.numericUpDownRepeatPauseTimer)).BeginInit();
            this.panelStartEvent.SuspendLayout();
            ((ISupportInitialize)(this.numericUpDownStartEventOffset)).BeginInit();
            this.panelStopEvent.SuspendLayout();
            ((ISupportInitialize)(this.numericUpDownStopEventOffest)).BeginInit();
            this.panelTimerRecord.SuspendLayout();
            ((ISupportInitialize)(this.numericUpDownRecordTimer)).BeginInit();
            this.panelTimerStart.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelFileName
            // 
            this.labelFileName.AutoSize = true;
            this.labelFileName.Location = new Point(63, 15);
            this.labelFileName.Name = "labelFileName";
            this.labelFileName.Size = new Size(54, 13);
            this.labelFileName.TabIndex = 31;
            this.labelFileName.Text = "File Name";
            // 
            // labelRecordingTime
            // 
            this.labelRecordingTime.AutoSize = true;
            this.labelRecordingTime.Location = new Point(63, 33);
            this.labelRecordingTime.Name = "labelRecordingTime";
            this.labelRecordingTime.Size = new Size(47, 13);
            this.labelRecordingTime.TabIndex = 30;
            this.labelRecordingTime.Text = "Running";
            // 
            // buttonRecordOnOff
            // 
            this.buttonRecordOnOff.BackColor = Color.White;
            this.buttonRecordOnOff.BackgroundImageLayout = ImageLayout.Center;
            this.buttonRecordOnOff.ForeColor = SystemColors.Control;
            this.buttonRecordOnOff.Location = new Point(19, 12);
            this.buttonRecordOnOff.Name = "buttonRecordOnOff";
            this.buttonRecordOnOff.Size = new Size(36, 36);
            this.buttonRecordOnOff.TabIndex = 29;
            this.buttonRecordOnOff.UseVisualStyleBackColor = false;
            this.buttonRecordOnOff.Click += new EventHandler(this.OnButtonRecordOnOffClick);
            // 
            // toolStrip
            // 
            this.toolStrip.BackColor = SystemColors.Control;
            this.toolStrip.Dock = DockStyle.Bottom;
            this.toolStrip.Items.AddRange(new ToolStripItem[] {
                this.toolStripLabel1,
                this.toolStripDropDownButtonStart,
                this.toolStripLabel2,
                this.toolStripDropDownButtonStop,
                this.toolStripButtonSettings});
            this.toolStrip.Location = new Point(0, 537);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.Size = new Size(504, 31);
            this.toolStrip.TabIndex = 33;
            this.toolStrip.Text = "toolStrip1";
            // 
            // toolStripLabel1
            // 
            this.toolStripLabel1.Name = "toolStripLabel1";
            this.toolStripLabel1.Size = new Size(31, 28);
            this.toolStripLabel1.Text = "Start";
            // 
            // toolStripDropDownButtonStart
            // 
            this.toolStripDropDownButtonStart.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripDropDownButtonStart.ImageScaling = ToolStripItemImageScaling.None;
            this.toolStripDropDownButtonStart.ImageTransparentColor = Color.Magenta;
            this.toolStripDropDownButtonStart.Name = "toolStripDropDownButtonStart";
            this.toolStripDropDownButtonStart.Size = new Size(13, 28);
            this.toolStripDropDownButtonStart.ToolTipText = "Mode to Start Recording";
            // 
            // toolStripLabel2
            // 
            this.toolStripLabel2.Name = "toolStripLabel2";
            this.toolStripLabel2.Size = new Size(31, 28);
            this.toolStripLabel2.Text = "Stop";
            // 
            // toolStripDropDownButtonStop
            // 
            this.toolStripDropDownButtonStop.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripDropDownButtonStop.ImageScaling = ToolStripItemImageScaling.None;
            this.toolStripDropDownButtonStop.ImageTransparentColor = Color.Magenta;
            this.toolStripDropDownButtonStop.Name = "toolStripDropDownButtonStop";
            this.toolStripDropDownButtonStop.Size = new Size(13, 28);
            this.toolStripDropDownButtonStop.ToolTipText = "Mode to Stop Recording";
            // 
            // toolStripButtonSettings
            // 
            this.toolStripButtonSettings.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButtonSettings.Image = Resources.CMOS_MEA_Control_settings;
            this.toolStripButtonSettings.ImageScaling = ToolStripItemImageScaling.None;
            this.toolStripButtonSettings.ImageTransparentColor = Color.Magenta;
            this.toolStripButtonSettings.Name = "toolStripButtonSettings";
            this.toolStripButtonSettings.Size = new Size(28, 28);
            this.toolStripButtonSettings.ToolTipText = "Settings";
            this.toolStripButtonSettings.Click += new EventHandler(this.OnToolStripButtonSettingsClick);
            // 
            // numericUpDownStartTimer
            // 
            this.numericUpDownStartTimer.DecimalPlaces = 1;
            this.numericUpDownStartTimer.Increment = 0.1M;
            this.numericUpDownStartTimer.Location = new Point(100, 3);
            this.numericUpDownStartTimer.Maximum = 360000M;
            this.numericUpDownStartTimer.Name = "numericUpDownStartTimer";
            this.numericUpDownStartTimer.Size = new Size(100, 20);
            this.numericUpDownStartTimer.TabIndex = 1;
            this.numericUpDownStartTimer.TextAlign = HorizontalAlignment.Right;
            this.numericUpDownStartTimer.ValueChanged += new EventHandler(this.OnStartTimerValueChanged);
            // 
            // panelRecorder
            // 
            this.panelRecorder.Controls.Add(this.panelRearmStartEvent);
            this.panelRecorder.Controls.Add(this.panelRearmTimer);
            this.panelRecorder.Controls.Add(this.panelStartEvent);
            this.panelRecorder.Controls.Add(this.panelStopEvent);
            this.panelRecorder.Controls.Add(this.panelTimerRecord);
            this.panelRecorder.Controls.Add(this.panelTimerStart);
            this.panelRecorder.Controls.Add(this.labelFileName);
            this.panelRecorder.Controls.Add(this.buttonRecordOnOff);
            this.panelRecorder.Controls.Add(this.labelRecordingTime);
            this.panelRecorder.Dock = DockStyle.Fill;
            this.panelRecorder.Location = new Point(0, 0);
            this.panelRecorder.Name = "panelRecorder";
            this.panelRecorder.Size = new Size(504, 537);
            this.panelRecorder.TabIndex = 34;
            // 
            // panelRearmStartEvent
            // 
            this.panelRearmStartEvent.Controls.Add(this.label6);
            this.panelRearmStartEvent.Controls.Add(this.checkBoxRearmStartEvent);
            this.panelRearmStartEvent.Location = new Point(66, 249);
            this.panelRearmStartEvent.Name = "panelRearmStartEvent";
            this.panelRearmStartEvent.Size = new Size(275, 26);
            this.panelRearmStartEvent.TabIndex = 39;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new Point(3, 7);
            this.label6.Name = "label6";
            this.label6.Size = new Size(38, 13);
            this.label6.TabIndex = 1;
            this.label6.Text = "Rearm";
            // 
            // checkBoxRearmStartEvent
            // 
            this.checkBoxRearmStartEvent.AutoSize = true;
            this.checkBoxRearmStartEvent.CheckAlign = ContentAlignment.MiddleRight;
            this.checkBoxRearmStartEvent.Location = new Point(100, 6);
            this.checkBoxRearmStartEvent.Name = "checkBoxRearmStartEvent";
            this.checkBoxRearmStartEvent.Size = new Size(15, 14);
            this.checkBoxRearmStartEvent.TabIndex = 0;
            this.checkBoxRearmStartEvent.UseVisualStyleBackColor = true;
            this.checkBoxRearmStartEvent.CheckedChanged += new EventHandler(this.OnCheckBoxRearemStartEventCheckedChanged);
            // 
            // panelRearmTimer
            // 
            this.panelRearmTimer.Controls.Add(this.checkBoxRearmTimer);
            this.panelRearmTimer.Controls.Add(this.label5);
            this.panelRearmTimer.Controls.Add(this.numericUpDownRepeatPauseTimer);
            this.panelRearmTimer.Location = new Point(188, 82);
            this.panelRearmTimer.Name = "panelRearmTimer";
            this.panelRearmTimer.Size = new Size(275, 26);
            this.panelRearmTimer.TabIndex = 38;
            // 
            // checkBoxRearmTimer
            // 
            this.checkBoxRearmTimer.AutoSize = true;
            this.checkBoxRearmTimer.CheckAlign = ContentAlignment.MiddleRight;
            this.checkBoxRearmTimer.Location = new Point(3, 5);
            this.checkBoxRearmTimer.Name = "checkBoxRearmTimer";
            this.checkBoxRearmTimer.Size = new Size(61, 17);
            this.checkBoxRearmTimer.TabIndex = 36;
            this.checkBoxRearmTimer.Text = "Repeat";
            this.checkBoxRearmTimer.TextAlign = ContentAlignment.MiddleRight;
            this.checkBoxRearmTimer.UseVisualStyleBackColor = true;
            this.checkBoxRearmTimer.CheckedChanged += new EventHandler(this.OnCheckBoxRepeatTimerRecordingCheckedChanged);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new Point(200, 6);
            this.label5.Name = "label5";
            this.label5.Size = new Size(12, 13);
            this.label5.TabIndex = 35;
            this.label5.Text = "s";
            // 
            // numericUpDownRepeatPauseTimer
            // 
            this.numericUpDownRepeatPauseTimer.DecimalPlaces = 1;
            this.numericUpDownRepeatPauseTimer.Increment = 0.1M;
            this.numericUpDownRepeatPauseTimer.Location = new Point(100, 3);
            this.numericUpDownRepeatPauseTimer.Maximum = 360000M;
            this.numericUpDownRepeatPauseTimer.Minimum = 0.1M;
            this.numericUpDownRepeatPauseTimer.Name = "numericUpDownRepeatPauseTimer";
            this.numericUpDownRepeatPauseTimer.Size = new Size(100, 20);
            this.numericUpDownRepeatPauseTimer.TabIndex = 34;
            this.numericUpDownRepeatPauseTimer.TextAlign = HorizontalAlignment.Right;
            this.numericUpDownRepeatPauseTimer.Value = 0.1M;
            this.numericUpDownRepeatPauseTimer.ValueChanged += new EventHandler(this.OnRepeatPauseTimerValueChanged);
            // 
            // panelStartEvent
            // 
            this.panelStartEvent.Controls.Add(this.labelEventOffsetUnit);
            this.panelStartEvent.Controls.Add(this.numericUpDownStartEventOffset);
            this.panelStartEvent.Controls.Add(this.comboBoxStartEvent);
            this.panelStartEvent.Controls.Add(this.label4);
            this.panelStartEvent.Location = new Point(66, 185);
            this.panelStartEvent.Name = "panelStartEvent";
            this.panelStartEvent.Size = new Size(397, 26);
            this.panelStartEvent.TabIndex = 39;
            // 
            // labelEventOffsetUnit
            // 
            this.labelEventOffsetUnit.AutoSize = true;
            this.labelEventOffsetUnit.Location = new Point(317, 7);
            this.labelEventOffsetUnit.Name = "labelEventOffsetUnit";
            this.labelEventOffsetUnit.Size = new Size(51, 13);
            this.labelEventOffsetUnit.TabIndex = 38;
            this.labelEventOffsetUnit.Text = "ms Offset";
            // 
            // numericUpDownStartEventOffset
            // 
            this.numericUpDownStartEventOffset.Increment = 10M;
            this.numericUpDownStartEventOffset.Location = new Point(256, 3);
            this.numericUpDownStartEventOffset.Maximum = 1000M;
            this.numericUpDownStartEventOffset.Minimum = -500M;
            this.numericUpDownStartEventOffset.Name = "numericUpDownStartEventOffset";
            this.numericUpDownStartEventOffset.Size = new Size(60, 20);
            this.numericUpDownStartEventOffset.TabIndex = 37;
            this.numericUpDownStartEventOffset.TextAlign = HorizontalAlignment.Right;
            this.numericUpDownStartEventOffset.ValueChanged += new EventHandler(this.OnNumericUpDownStartEventOffsetValueChanged);
            // 
            // comboBoxStartEvent
            // 
            this.comboBoxStartEvent.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxStartEvent.FormattingEnabled = true;
            this.comboBoxStartEvent.Location = new Point(100, 2);
            this.comboBoxStartEvent.Name = "comboBoxStartEvent";
            this.comboBoxStartEvent.Size = new Size(152, 21);
            this.comboBoxStartEvent.TabIndex = 36;
            this.comboBoxStartEvent.DropDown += new EventHandler(this.OnComboboxStartEventDropDown);
            this.comboBoxStartEvent.SelectedIndexChanged += new EventHandler(this.OnComboboxStartEventSelectedIndexChanged);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new Point(3, 7);
            this.label4.Name = "label4";
            this.label4.Size = new Size(60, 13);
            this.label4.TabIndex = 35;
            this.label4.Text = "Start Event";
            // 
            // panelStopEvent
            // 
            this.panelStopEvent.Controls.Add(this.label7);
            this.panelStopEvent.Controls.Add(this.comboBoxStopEvent);
            this.panelStopEvent.Controls.Add(this.numericUpDownStopEventOffest);
            this.panelStopEvent.Controls.Add(this.label3);
            this.panelStopEvent.Location = new Point(66, 217);
            this.panelStopEvent.Name = "panelStopEvent";
            this.panelStopEvent.Size = new Size(397, 26);
            this.panelStopEvent.TabIndex = 38;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new Point(317, 6);
            this.label7.Name = "label7";
            this.label7.Size = new Size(51, 13);
            this.label7.TabIndex = 40;
            this.label7.Text = "ms Offset";
            // 
            // comboBoxStopEvent
            // 
            this.comboBoxStopEvent.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxStopEvent.FormattingEnabled = true;
            this.comboBoxStopEvent.Location = new Point(100, 2);
            this.comboBoxStopEvent.Name = "comboBoxStopEvent";
            this.comboBoxStopEvent.Size = new Size(152, 21);
            this.comboBoxStopEvent.TabIndex = 36;
            this.comboBoxStopEvent.DropDown += new EventHandler(this.OnComboboxStopEventDropDown);
            this.comboBoxStopEvent.SelectedIndexChanged += new EventHandler(this.OnComboboxStopEventSelectedIndexChanged);
            // 
            // numericUpDownStopEventOffest
            // 
            this.numericUpDownStopEventOffest.Increment = 10M;
            this.numericUpDownStopEventOffest.Location = new Point(256, 2);
            this.numericUpDownStopEventOffest.Maximum = 1000M;
            this.numericUpDownStopEventOffest.Name = "numericUpDownStopEventOffest";
            this.numericUpDownStopEventOffest.Size = new Size(60, 20);
            this.numericUpDownStopEventOffest.TabIndex = 39;
            this.numericUpDownStopEventOffest.TextAlign = HorizontalAlignment.Right;
            this.numericUpDownStopEventOffest.ValueChanged += new EventHandler(this.OnNumericUpDownStopEventOffsetValueChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new Point(3, 7);
            this.label3.Name = "label3";
            this.label3.Size = new Size(60, 13);
            this.label3.TabIndex = 35;
            this.label3.Text = "Stop Event";
            // 
            // panelTimerRecord
            // 
            this.panelTimerRecord.Controls.Add(this.labelStopTimerUnit);
            this.panelTimerRecord.Controls.Add(this.numericUpDownRecordTimer);
            this.panelTimerRecord.Controls.Add(this.label2);
            this.panelTimerRecord.Location = new Point(188, 47);
            this.panelTimerRecord.Name = "panelTimerRecord";
            this.panelTimerRecord.Size = new Size(275, 26);
            this.panelTimerRecord.TabIndex = 37;
            // 
            // labelStopTimerUnit
            // 
            this.labelStopTimerUnit.AutoSize = true;
            this.labelStopTimerUnit.Location = new Point(200, 6);
            this.labelStopTimerUnit.Name = "labelStopTimerUnit";
            this.labelStopTimerUnit.Size = new Size(12, 13);
            this.labelStopTimerUnit.TabIndex = 35;
            this.labelStopTimerUnit.Text = "s";
            // 
            // numericUpDownRecordTimer
            // 
            this.numericUpDownRecordTimer.DecimalPlaces = 1;
            this.numericUpDownRecordTimer.Increment = 0.1M;
            this.numericUpDownRecordTimer.Location = new Point(100, 3);
            this.numericUpDownRecordTimer.Maximum = 360000M;
            this.numericUpDownRecordTimer.Minimum = 0.1M;
            this.numericUpDownRecordTimer.Name = "numericUpDownRecordTimer";
            this.numericUpDownRecordTimer.Size = new Size(100, 20);
            this.numericUpDownRecordTimer.TabIndex = 34;
            this.numericUpDownRecordTimer.TextAlign = HorizontalAlignment.Right;
            this.numericUpDownRecordTimer.Value = 0.1M;
            this.numericUpDownRecordTimer.ValueChanged += new EventHandler(this.OnRecordTimerValueChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(3, 7);
            this.label2.Name = "label2";
            this.label2.Size = new Size(42, 13);
            this.label2.TabIndex = 35;
            this.label2.Text = "Record";
            // 
            // panelTimerStart
            // 
            this.panelTimerStart.Controls.Add(this.labelStartTimerUnit);
            this.panelTimerStart.Controls.Add(this.numericUpDownStartTimer);
            this.panelTimerStart.Controls.Add(this.label1);
            this.panelTimerStart.Location = new Point(188, 12);
            this.panelTimerStart.Name = "panelTimerStart";
            this.panelTimerStart.Size = new Size(275, 26);
            this.panelTimerStart.TabIndex = 36;
            // 
            // labelStartTimerUnit
            // 
            this.labelStartTimerUnit.AutoSize = true;
            this.labelStartTimerUnit.Location = new Point(200, 6);
            this.labelStartTimerUnit.Name = "labelStartTimerUnit";
            this.labelStartTimerUnit.Size = new Size(12, 13);
            this.labelStartTimerUnit.TabIndex = 34;
            this.labelStartTimerUnit.Text = "s";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(3, 7);
            this.label1.Name = "label1";
            this.label1.Size = new Size(29, 13);
            this.label1.TabIndex = 33;
            this.label1.Text = "Start";
            // 
            // UIRecorder
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.panelRecorder);
            this.Controls.Add(this.toolStrip);
            this.Name = "UIRecorder";
            this.Size = new Size(504, 568);
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            ((ISupportInitialize)(this.numericUpDownStartTimer)).EndInit();
            this.panelRecorder.ResumeLayout(false);
            this.panelRecorder.PerformLayout();
            this.panelRearmStartEvent.ResumeLayout(false);
            this.panelRearmStartEvent.PerformLayout();
            this.panelRearmTimer.ResumeLayout(false);
            this.panelRearmTimer.PerformLayout();
            ((ISupportInitialize)(this.numericUpDownRepeatPauseTimer)).EndInit();
            this.panelStartEvent.ResumeLayout(false);
            this.panelStartEvent.PerformLayout();
            ((ISupportInitialize)(this.numericUpDownStartEventOffset)).EndInit();
            this.panelStopEvent.ResumeLayout(false);
            this.panelStopEvent.PerformLayout();
            ((ISupportInitialize)(this.numericUpDownStopEventOffest)).EndInit();
            this.panelTimerRecord.ResumeLayout(false);
            this.panelTimerRecord.PerformLayout();
            ((ISupportInitialize)(this.numericUpDownRecordTimer)).EndInit();
            this.panelTimerStart.ResumeLayout(false);
            this.panelTimerStart.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
