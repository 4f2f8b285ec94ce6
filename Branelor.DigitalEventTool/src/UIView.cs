/*
 * The view of the digital event tool: a toolstrip to pick the event ID and the combine mode and to
 * cancel one event or clear all, a row of bit state buttons (highest bit left) defining the event
 * on the selected digital channel, and a plot with one trace per event that shows a pulse of the
 * event's ID height at each detection. Each user change is sent as a new EventDefinition.
 */
using Branelor.DataStream;
using Branelor.TChart.FastLine;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Branelor.DigitalEventTool
{
    public partial class UIView : UserControl
    {
        /// <summary>
        /// Commands carried by EvtControl. Cancel and ClearAll both pass the event ID that is
        /// selected at the time of the click.
        /// </summary>
        public enum enCommand { ClearAll, Cancel };

        public class ControlEventArgs : EventArgs
        {
            public enCommand Command { get; private set; }
            public int EventID { get; private set; }

            public ControlEventArgs(enCommand command, int eventID)
            {
                Command = command;
                EventID = eventID;
            }
        }

        public class SettingsEventArgs : EventArgs
        {
            public EventDefinition EventDefinition { get; private set; }

            public SettingsEventArgs(EventDefinition eventDefinition)
            {
                EventDefinition = eventDefinition;
            }
        }

        public event Action<ControlEventArgs> EvtControl;
        /// <summary>
        /// Each of these three events carries a complete EventDefinition built from the current
        /// controls, not only the setting that changed.
        /// </summary>
        public event Action<SettingsEventArgs> EvtEventID, EvtBitStates, EvtCombineMode;

        /// <summary>
        /// Digital channel the definitions are made for; digital channel IDs start at 1.
        /// </summary>
        public int SelectedChannelID { get; set; } = 1;

        private const int maxEventID = 16;
        /// <summary>
        /// The ID passed to the FastLine plot. Inside the plot, each trace ID is an event ID.
        /// </summary>
        private int plotID = 1;
        private FastLine plot;
        /// <summary>
        /// Indexed by bit number, so bitStates[0] is bit 0 even though it is shown rightmost.
        /// </summary>
        private List<UIBitState> bitStates = new List<UIBitState>();
        /// <summary>
        /// Set while the combo boxes are filled from code, so that their SelectedIndexChanged
        /// handlers do not send the programmatic change back out as a user edit.
        /// </summary>
        private bool updating = false;

        public UIView()
        {
            InitializeComponent();

            for (int id = 1; id <= maxEventID; id++)
            {
                toolStripComboBoxEventID.Items.Add(id);
            }
            // At this point the combine mode box is still empty. The EventID handler's null check
            // on the combine mode therefore keeps this first selection from being sent.
            toolStripComboBoxEventID.SelectedIndex = 0;

            plot = new FastLine(plotID, FastLine.enStyle.FastLineTimeSpan);
            plot.ToolStripVisible = false;
            plot.Dock = DockStyle.Fill;
            plot.LegendVisible = true;
            plot.Settings.Tick = 1;
            plot.Settings.SignalUnit = new Unit(enUnit.NoUnit, 0);
            plot.Settings.YAxesUnit = new Unit(enUnit.NoUnit, 0);
            plot.Settings.SignalTimeUnit = new Unit(enUnit.s, -6);
            plot.Settings.XAxesUnit = new Unit(enUnit.s, 0);
            // The signal time unit is s·10^-6, so a span of 30000000 in that unit covers 30 s of
            // time stamps.
            plot.Settings.XAxesSpan = 30000000;
            plot.Settings.YAxesMin = 0;
            // With event IDs at most 16, a top of 17 keeps the highest pulse just below the upper
            // edge.
            plot.Settings.YAxesMax = maxEventID + 1;
            plot.Start();
            panelPlot.Controls.Add(plot);
        }

        public void SetCombineModes(List<enCombineMode> modes)
        {
            updating = true;
            toolStripComboBoxCombineMode.Items.Clear();
            foreach (enCombineMode mode in modes)
            {
                toolStripComboBoxCombineMode.Items.Add(mode);
            }
            // Preselects the first mode, so modes must not be empty or this index assignment
            // throws.
            toolStripComboBoxCombineMode.SelectedIndex = 0;
            updating = false;
        }

        /// <summary>
        /// Replaces all bit buttons. A count of 0 leaves no buttons, and definitions are then sent
        /// with an empty BitStates list.
        /// </summary>
        public void SetDigitalBits(int count)
        {
            flowLayoutPanelBits.Controls.Clear();
            bitStates.Clear();
            for (int bit = 0; bit < count; bit++)
            {
                UIBitState bitState = new UIBitState(bit);
                bitState.EvtBitState += OnBitStateEvtBitState;
                bitStates.Add(bitState);
            }
            // Controls are added from the highest bit down, so the flow panel shows the highest
            // bit on the left. For count 4 the order is bits 3, 2, 1, 0.
            for (int bit = count - 1; bit >= 0; bit--)
            {
                flowLayoutPanelBits.Controls.Add(bitStates[bit]);
            }
        }

        public void UpdateView(EventDefinition eventDefinition)
        {
            updating = true;
            toolStripComboBoxEventID.SelectedItem = eventDefinition.EventID;
            toolStripComboBoxCombineMode.SelectedItem = eventDefinition.CombineMode;
            for (int bit = 0; bit < bitStates.Count; bit++)
            {
                // Definition bits past the button count are dropped. Buttons past the definition's
                // list are set to Ignore. Example: 8 buttons and 3 stored states give bits 3 to 7
                // as Ignore.
                bitStates[bit].State = bit < eventDefinition.BitStates.Count ? eventDefinition.BitStates[bit] : enBitState.Ignore;
            }
            updating = false;
        }

        public void ClearBitStates()
        {
            foreach (UIBitState bitState in bitStates)
            {
                bitState.State = enBitState.Ignore;
            }
        }

        public void AddEventTrace(int eventID)
        {
            // Trace IDs equal event IDs. The check means adding the same event twice keeps its one
            // trace and its existing data.
            if (!plot.Traces.ContainsTrace(eventID))
            {
                plot.Traces.AddTrace(eventID);
                plot.Traces.SetTraceLabel(eventID, "Event " + eventID);
            }
        }

        public void RemoveEventTrace(int eventID)
        {
            plot.Traces.RemoveTrace(eventID);
        }

        public void RemoveEventTraces()
        {
            plot.Traces.RemoveTraces();
        }

        private delegate void DelegateStart();
        public void Start()
        {
            // Invoke runs the call on the UI thread and blocks the calling thread until it has
            // finished. The same pattern is used in Enable, SetTimeStamp and SetEvent.
            if (this.InvokeRequired)
            {
                this.Invoke(new DelegateStart(Start));
            }
            else
            {
                // Old samples are removed before the plot restarts, so a new run starts on empty
                // traces.
                plot.Traces.ClearData();
                plot.Start();
            }
        }

        private delegate void DelegateEnable(bool enable);
        public void Enable(bool enable)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new DelegateEnable(Enable), new object[] { enable });
            }
            else
            {
                toolStrip.Enabled = enable;
                flowLayoutPanelBits.Enabled = enable;
            }
        }

        /// <summary>
        /// Keeps every event trace at zero up to the time stamp, so the plot runs on without events.
        /// </summary>
        private delegate void DelegateSetTimeStamp(long timeStamp);
        public void SetTimeStamp(long timeStamp)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new DelegateSetTimeStamp(SetTimeStamp), new object[] { timeStamp });
            }
            else
            {
                foreach (int eventID in plot.Traces.GetTraceIDs())
                {
                    // Each trace gets a single zero sample at this time, so traces without events
                    // still advance with the plot's time axis.
                    plot.AddData(eventID, timeStamp, new int[] { 0 });
                }
            }
        }

        private delegate void DelegateSetEvent(int eventID, long timeStamp);
        public void SetEvent(int eventID, long timeStamp)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new DelegateSetEvent(SetEvent), new object[] { eventID, timeStamp });
            }
            else if (plot.Traces.ContainsTrace(eventID))
            {
                // The three samples go zero, then the event ID, then zero, which draws a pulse as
                // high as the ID. Event 5, for example, peaks at 5 on the 0 to 17 axis.
                plot.AddData(eventID, timeStamp, new int[] { 0, eventID, 0 });
            }
        }

        private EventDefinition GetEventDefinition()
        {
            EventDefinition eventDefinition = new EventDefinition();
            // The items are boxed ints from the constructor, so this cast relies on an item being
            // selected.
            eventDefinition.EventID = (int)toolStripComboBoxEventID.SelectedItem;
            eventDefinition.DigitalChannelID = SelectedChannelID;
            eventDefinition.Label = "Event " + eventDefinition.EventID;
            eventDefinition.CombineMode = (enCombineMode)toolStripComboBoxCombineMode.SelectedItem;
            // States are added in bit order, bit 0 first. This matches the index that UpdateView
            // reads from BitStates.
            foreach (UIBitState bitState in bitStates)
            {
                eventDefinition.BitStates.Add(bitState.State);
            }
            return eventDefinition;
        }

        private void OnBitStateEvtBitState(UIBitState.BitStateEventArgs obj)
        {
            EvtBitStates?.Invoke(new SettingsEventArgs(GetEventDefinition()));
        }

        private void OnToolStripComboBoxEventIDSelectedIndexChanged(object sender, EventArgs e)
        {
            // The null check keeps GetEventDefinition from unboxing a missing combine mode before
            // SetCombineModes has run.
            if (!updating && toolStripComboBoxCombineMode.SelectedItem != null)
            {
                EvtEventID?.Invoke(new SettingsEventArgs(GetEventDefinition()));
            }
        }

        private void OnToolStripComboBoxCombineModeSelectedIndexChanged(object sender, EventArgs e)
        {
            if (!updating)
            {
                EvtCombineMode?.Invoke(new SettingsEventArgs(GetEventDefinition()));
            }
        }

        private void OnToolStripButtonCancelClick(object sender, EventArgs e)
        {
            EvtControl?.Invoke(new ControlEventArgs(enCommand.Cancel, (int)toolStripComboBoxEventID.SelectedItem));
        }

        private void OnToolStripButtonClearAllClick(object sender, EventArgs e)
        {
            EvtControl?.Invoke(new ControlEventArgs(enCommand.ClearAll, (int)toolStripComboBoxEventID.SelectedItem));
        }
    }
}
