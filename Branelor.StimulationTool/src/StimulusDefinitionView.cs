/*
 * A WinForms control that shows and edits one stimulator's stimulus definition. It fills its
 * toolstrip choices (marker port, start mode, trigger or feedback port) from a SettingsStimulator
 * and rebuilds them when that object reports a reset. It draws the device-unrolled stimulus and
 * its marker signal on a TeeChart. The toolstrip and download button are enabled from four flags:
 * stimulator state, user-input permission, whether a download is pending, and whether the output
 * is valid. Callers draw the stimulus before the marker, because the marker's height is scaled
 * from the stimulus trace and DrawUnrolledStimulus redraws the buffered marker at its end. The
 * state setters marshal themselves onto the UI thread.
 */
namespace Branelor.StimulationTool
{
    using FormsTools;
    using Properties;
    using Steema.TeeChart;
    using Steema.TeeChart.Drawing;
    using Steema.TeeChart.Styles;
    using Steema.TeeChart.Tools;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    using static StimulationTool;

    public partial class StimulusDefinitionView : UserControl
    {
        #region Fields

        private Color colorSelectedItem = Color.LightCyan;
        private Color colorStimulusTrace = Color.Blue;
        /// <summary>
        /// True only while the constructor runs, from before the icons are loaded until after the
        /// first UpdateSettings and SetStimulatorState calls.
        /// </summary>
        private bool initializing;
        private bool mouseDownOnPaletteItem;
        private bool mouseDownOnPrimitiveItem;
        private Point mouseDownLocation;
        /// <summary>
        /// Icon per primitive kind, filled once in the constructor; adding a kind twice would
        /// throw, so each enPrimitiveIcon value appears at most once.
        /// </summary>
        private Dictionary<enPrimitiveIcon, Image> primitiveIcons = new Dictionary<enPrimitiveIcon, Image>();
        private PrimitiveItem selectedPrimitiveItem;
        private SettingsStimulator settings;
        /// <summary>
        /// Every line in this list gets its pen width from LineWidthPrimitive whenever that
        /// property is set.
        /// </summary>
        private List<Line> linesPrimitive = new List<Line>();
        private int lineWidthPrimitive = 1;
        /// <summary>
        /// Always item 0 of the marker port combo, listed ahead of the numeric port IDs.
        /// </summary>
        private const string triggerOutDeactivated = "off";
        private FastLine lineSync = new FastLine();
        /// <summary>
        /// Copy of the last marker segments given to DrawUnrolledMarker, kept so
        /// DrawUnrolledStimulus can redraw the marker scaled to a new stimulus.
        /// </summary>
        private List<DataPoint> lineSyncBuffer = new List<DataPoint>();
        private FastLine lineStimulus = new FastLine();
        private int initialHeight;
        private int initialWidth;
        private StimulationTool.enState currentState;
        /// <summary>
        /// Inverse of the last SetDownloadState argument; starts false, so no download is offered
        /// until a reset or caller marks the stimulus as pending.
        /// </summary>
        private bool downloadRequired;
        private bool listModeActive;
        /// <summary>
        /// Highlight bands currently added to the chart's tools; they must be removed from
        /// tChartStimulus.Tools before this list is cleared, or they stay drawn.
        /// </summary>
        private List<ColorBand> primitiveColorBands = new List<ColorBand>();
        /// <summary>
        /// Keys are a start mode name alone, or a start mode name directly followed by a retrigger
        /// action name (e.g. "DigitalInput" + "Restart" gives "DigitalInputRestart"). Every entry
        /// of SelectableStartModes must be a key here, since UpdateSettings indexes this dictionary
        /// directly and a missing key throws KeyNotFoundException.
        /// </summary>
        private Dictionary<string, string> toolTips = new Dictionary<string, string>();
        private bool allowUserInput = true;
        /// <summary>
        /// Cleared when the settings report invalid output; it blocks the download button even when
        /// a download is pending.
        /// </summary>
        private bool downloadAllowed = true;
        private string inputTriggerLabel = "DigIn";
        private string outputTriggerLabel = "DigOut";
        private string feedbackLabel = "Feedback";

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Builds the control for one settings object and subscribes to its reset, primitive and
        /// output-restriction events. The object stays subscribed until UpdateSettings(settings,
        /// color) moves the subscriptions to another.
        /// </summary>
        public StimulusDefinitionView(SettingsStimulator settings)
        {
            initializing = true;

            primitiveIcons.Add(enPrimitiveIcon.Sinus, Resources.CMOS_MEA_Control_stim_pattern_sine);
            primitiveIcons.Add(enPrimitiveIcon.Constant, Resources.CMOS_MEA_Control_stim_pattern_flat);
            primitiveIcons.Add(enPrimitiveIcon.BiPhasicRamp, Resources.CMOS_MEA_Control_stim_pattern_rampup);
            primitiveIcons.Add(enPrimitiveIcon.BiPhasicPulse, Resources.CMOS_MEA_Control_stim_pattern_biphase_inverted);
            primitiveIcons.Add(enPrimitiveIcon.PositivePulse, Resources.CMOS_MEA_Control_stim_pattern_positive);
            primitiveIcons.Add(enPrimitiveIcon.Arbitrary, Resources.CMOS_MEA_Control_stim_pattern_custom);
            primitiveIcons.Add(enPrimitiveIcon.Loop, Resources.CMOS_MEA_Control_stim_pattern_loop_openclose);
            primitiveIcons.Add(enPrimitiveIcon.LoopStart, Resources.CMOS_MEA_Control_stim_pattern_loop_open_halfWidth);
            primitiveIcons.Add(enPrimitiveIcon.LoopEnd, Resources.CMOS_MEA_Control_stim_pattern_loop_close_halfWidth);

            // Creates the designer controls; every control touched below must exist, so this call
            // must stay ahead of them.
            InitializeComponent();

            toolStripNumericUpDownDeltaAmplitude.NumericUpDownControl.Maximum = 1000;
            toolStripNumericUpDownDeltaAmplitude.NumericUpDownControl.Minimum = -100;

            toolTips.Add(SettingsStimulator.enStartMode.DacqStart.ToString(), "Start on DACQ Start");
            toolTips.Add(SettingsStimulator.enStartMode.DigitalInput.ToString(), "Start on Digital Input");
            toolTips.Add(SettingsStimulator.enStartMode.Event.ToString(), "Start by Event");
            toolTips.Add(SettingsStimulator.enStartMode.Manual.ToString(), "Start manually");
            toolTips.Add(SettingsStimulator.enStartMode.Feedback.ToString(), "Start by Feedback");
            toolTips.Add(SettingsStimulator.enStartMode.DacqStart.ToString() + SettingsStimulator.enRetriggerAction.Gate.ToString(), "Stimulate only while Data Acquisition is running");
            toolTips.Add(SettingsStimulator.enStartMode.DacqStart.ToString() + SettingsStimulator.enRetriggerAction.Ignore.ToString(), "Ignore Data Acquisition restart");
            toolTips.Add(SettingsStimulator.enStartMode.DacqStart.ToString() + SettingsStimulator.enRetriggerAction.Restart.ToString(), "Restart on restarting Data Acquisition");
            toolTips.Add(SettingsStimulator.enStartMode.DigitalInput.ToString() + SettingsStimulator.enRetriggerAction.Gate.ToString(), "Stimulate only during Trigger");
            toolTips.Add(SettingsStimulator.enStartMode.DigitalInput.ToString() + SettingsStimulator.enRetriggerAction.Ignore.ToString(), "Ignore repeating Trigger");
            toolTips.Add(SettingsStimulator.enStartMode.DigitalInput.ToString() + SettingsStimulator.enRetriggerAction.Restart.ToString(), "Restart on repeating Trigger");
            toolTips.Add(SettingsStimulator.enStartMode.DigitalInput.ToString() + SettingsStimulator.enRetriggerAction.Stop.ToString(), "Stop on repeating Trigger");
            toolTips.Add(SettingsStimulator.enStartMode.Event.ToString() + SettingsStimulator.enRetriggerAction.Ignore.ToString(), "Ignore repeating Event");
            toolTips.Add(SettingsStimulator.enStartMode.Event.ToString() + SettingsStimulator.enRetriggerAction.Restart.ToString(), "Restart on repeating Event");
            toolTips.Add(SettingsStimulator.enStartMode.Event.ToString() + SettingsStimulator.enRetriggerAction.Stop.ToString(), "Stop on repeating Event");
            toolTips.Add(SettingsStimulator.enStartMode.Feedback.ToString() + SettingsStimulator.enRetriggerAction.Gate.ToString(), "Stimulate only during Feedback");
            toolTips.Add(SettingsStimulator.enStartMode.Feedback.ToString() + SettingsStimulator.enRetriggerAction.Ignore.ToString(), "Ignore repeating Feedback");
            toolTips.Add(SettingsStimulator.enStartMode.Feedback.ToString() + SettingsStimulator.enRetriggerAction.Restart.ToString(), "Restart on repeating Feedback");
            toolTips.Add(SettingsStimulator.enStartMode.Feedback.ToString() + SettingsStimulator.enRetriggerAction.Stop.ToString(), "Stop on repeating Feedback");

            this.settings = settings;
            this.settings.EvtResetFinished += OnSettingsEvtResetFinished;
            this.settings.EvtPrimitiveChanged += OnSettingsEvtPrimitiveChanged;
            this.settings.EvtOutputRestriction += OnSettingsEvtOutputRestriction;

            flowLayoutPanelStimulus.DragEnter += OnPanelStimulusDragEnter;
            flowLayoutPanelStimulus.DragDrop += OnPanelStimulusDragDrop;
            panelTrash.DragEnter += OnPanelTrashDragEnter;
            panelTrash.DragDrop += OnPanelTrashDragDrop;
            // The series are added to the chart before their pens are widened and before any data
            // is drawn.
            tChartStimulus.Series.Add(lineSync);
            lineSync.Color = Color.Orange;
            tChartStimulus.Series.Add(lineStimulus);
            lineStimulus.Color = colorStimulusTrace;
            LineWidthStimulus = 1;
            LineWidthSync = 3;
            LineWidthPrimitive = 1;
            tChartStimulus.ClickSeries += OnTChartStimulusClickSeries;

            // Fills the combos, then records the Disconnected state; if the handle isn't created
            // yet, SetStimulatorState only stores the state and leaves the toolstrip untouched.
            UpdateSettings();
            SetStimulatorState(enState.Disconnected);
            initialHeight = Height;
            initialWidth = Width;
            initializing = false;
        }

        /// <summary>
        /// Runs EnableToolStrip directly, with no Invoke, unlike the public state setters.
        /// </summary>
        private void OnSettingsEvtOutputRestriction(SettingsStimulator.OutputRestrictionEventArgs obj)
        {
            downloadAllowed = obj.OutputValid;
            EnableToolStrip();
        }

        /// <summary>
        /// After a reset the displayed stimulus counts as not downloaded (downloadRequired becomes
        /// true), then all choices are rebuilt from the settings.
        /// </summary>
        private void OnSettingsEvtResetFinished(SettingsStimulator settings)
        {
            SetDownloadState(false);
            UpdateSettings();
        }

        #endregion Constructors

        #region Events

        public event Action<ControlEventArgs> EvtControl;

        #endregion Events

        #region Properties

        /// <summary>
        /// Stores the width for lines created later and applies it to each existing primitive line
        /// at once.
        /// </summary>
        internal int LineWidthPrimitive
        {
            get
            {
                return lineWidthPrimitive;
            }
            set
            {
                lineWidthPrimitive = value;
                linesPrimitive.ForEach(x => x.LinePen.Width = value);
            }
        }

        /// <summary>
        /// No backing field: the width lives only on the stimulus series pen.
        /// </summary>
        internal int LineWidthStimulus
        {
            get
            {
                return lineStimulus.LinePen.Width;
            }
            set
            {
                lineStimulus.LinePen.Width = value;
            }
        }

        internal int LineWidthSync
        {
            get
            {
                return lineSync.LinePen.Width;
            }
            set
            {
                lineSync.LinePen.Width = value;
            }
        }

        internal string PathToStimulusPatternFiles { get; set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Rebuilds the primitive panel and toolstrip lists from the current settings, clearing
        /// each list before refilling it so repeated calls don't duplicate items.
        /// </summary>
        internal void UpdateSettings()
        {
            ClearPrimitiveUI();
            InitializeStimulusPanel(settings);

            toolStripComboBoxMarkerPort.Items.Clear();
            toolStripComboBoxMarkerPort.Items.Add(triggerOutDeactivated);
            foreach (int id in settings.SelectableMarkerPortIDs)
                toolStripComboBoxMarkerPort.Items.Add(id);

            toolStripDropDownButtonStartStimulusMode.DropDownItems.Clear();
            // Because the drop-down was just cleared, DropDownItems[i] is the item added in this
            // pass, so each tooltip lands on its own mode.
            for (int i = 0; i < settings.SelectableStartModes.Count; i++)
            {
                var item = settings.SelectableStartModes[i];
                toolStripDropDownButtonStartStimulusMode.DropDownItems.Add(item);
                toolStripDropDownButtonStartStimulusMode.DropDownItems[i].ToolTipText = toolTips[item];
            }

            toolStripComboBoxTriggerPort.Items.Clear();
            // In Feedback start mode the trigger-port combo lists feedback port IDs instead of
            // trigger port IDs.
            if (settings.StartMode == SettingsStimulator.enStartMode.Feedback)
            {
                foreach (int feedbackid in settings.SelectableFeedbackPortIDs)
                    toolStripComboBoxTriggerPort.Items.Add(feedbackid);
            }
            else
            {
                foreach (int id in settings.SelectableTriggerPortIDs)
                    toolStripComboBoxTriggerPort.Items.Add(id);
            }

            UpdateToolStrip();
        }

        /// <summary>
        /// Unsubscribes from the old settings object before swapping, so the old object no longer
        /// calls into this view. The new trace colour is stored here and applied when
        /// DrawUnrolledStimulus next sets lineStimulus.Color.
        /// </summary>
        internal void UpdateSettings(SettingsStimulator settings, Color traceColorForStimulus)
        {
            this.settings.EvtResetFinished -= OnSettingsEvtResetFinished;
            this.settings.EvtPrimitiveChanged -= OnSettingsEvtPrimitiveChanged;
            this.settings.EvtOutputRestriction -= OnSettingsEvtOutputRestriction;

            this.settings = settings;
            this.settings.EvtResetFinished += OnSettingsEvtResetFinished;
            this.settings.EvtPrimitiveChanged += OnSettingsEvtPrimitiveChanged;
            this.settings.EvtOutputRestriction += OnSettingsEvtOutputRestriction;

            colorStimulusTrace = traceColorForStimulus;
            UpdateSettings();
        }

        /// <summary>
        /// Redraws the stimulus from (duration, value) segments, scaling both time and value by
        /// 0.001. With segments (100, 500) and (200, -500), Ramp gives (0,0), (0.1,0.5),
        /// (0.3,-0.5), (0.3,0), while Step holds each value: (0,0), (0,0.5), (0.1,0.5), (0.1,-0.5),
        /// (0.3,-0.5), (0.3,0). An empty list leaves the trace empty, and a protocol other than
        /// Ramp or Step draws nothing. The header, highlight and marker are then updated in that
        /// order.
        /// </summary>
        internal void DrawUnrolledStimulus(int stimulusID, List<DataPoint> stimulus)
        {
            //main stimulus pattern
            lineStimulus.Clear();
            lineStimulus.Color = colorStimulusTrace;

            if (stimulus.Count > 0)
            {
                if (settings.StimulatorProtocol == enStimulatorProtocol.Ramp)
                {
                    // Running end time of the segments seen so far, held in a long so long
                    // patterns don't overflow int.
                    long t = 0;
                    lineStimulus.Add(0, 0);
                    for (int i = 0; i < stimulus.Count; i++)
                    {
                        t += stimulus[i].Time;
                        if (settings.OutputMode == enOutputMode.Voltage)
                        {
                            lineStimulus.Add(t * 0.001, stimulus[i].Value * 0.001);
                        }
                        else if (settings.OutputMode == enOutputMode.Current)
                        {
                            lineStimulus.Add(t * 0.001, stimulus[i].Value * 0.001);
                        }
                    }
                    lineStimulus.Add(t * 0.001, 0);
                }
                if (settings.StimulatorProtocol == enStimulatorProtocol.Step)
                {
                    // In Step, t advances only inside the Voltage and Current branches, so any
                    // other output mode adds just (0,0) here twice.
                    long t = 0;
                    lineStimulus.Add(0, 0);
                    for (int i = 0; i < stimulus.Count; i++)
                    {
                        if (settings.OutputMode == enOutputMode.Voltage)
                        {
                            lineStimulus.Add(t * 0.001, stimulus[i].Value * 0.001);
                            t += stimulus[i].Time;
                            lineStimulus.Add(t * 0.001, stimulus[i].Value * 0.001);
                        }
                        else if (settings.OutputMode == enOutputMode.Current)
                        {
                            lineStimulus.Add(t * 0.001, stimulus[i].Value * 0.001);
                            t += stimulus[i].Time;
                            lineStimulus.Add(t * 0.001, stimulus[i].Value * 0.001);
                        }
                    }
                    lineStimulus.Add(t * 0.001, 0);
                }
            }

            // The header shows the range cut to whole units by the int cast; e.g. Range 2500 gives
            // "±2".
            if (!settings.IsWithinRange(settings.Range))
            {
                tChartStimulus.Header.Text = "Output Range exceeded!";
                if (settings.OutputMode == enOutputMode.Current)
                    tChartStimulus.Header.Text += " Trimmed stimulus to ±" + ((int)(settings.Range * 0.001)).ToString() + " µA.";
                else if (settings.OutputMode == enOutputMode.Voltage)
                    tChartStimulus.Header.Text += " Trimmed stimulus to ±" + ((int)(settings.Range * 0.001)).ToString() + " mV.";
                tChartStimulus.Header.Visible = true;
            }
            else
            {
                tChartStimulus.Header.Visible = false;
            }

            // With nothing selected, every highlight band is taken off the chart; otherwise the
            // band follows the selected primitive.
            if (selectedPrimitiveItem == null)
            {
                //remove highlight
                foreach (var cb in primitiveColorBands)
                    tChartStimulus.Tools.Remove(cb);
                primitiveColorBands.Clear();
            }
            else
            {
                //color band for highlight
                UpdateStimulusChartPrimitiveHighlight(selectedPrimitiveItem.Primitive);
            }

            // The marker is redrawn from its buffer because its height is derived from the
            // stimulus trace just drawn.
            DrawUnrolledMarker(stimulusID, lineSyncBuffer);
        }

        /// <summary>
        /// Buffers a copy of the segments first, so the call from DrawUnrolledStimulus with
        /// lineSyncBuffer itself still works. The marker is drawn only when MarkerSignal is set.
        /// Each value is held for its duration and scaled to a quarter of the stimulus peak, or of
        /// the negative extreme when the peak isn't above zero. For example, a peak of 0.8 gives a
        /// multiplier of 0.2, so a marker value of 1 is drawn at 0.2. With no nonzero extreme, the
        /// multiplier stays 1.0.
        /// </summary>
        internal void DrawUnrolledMarker(int stimulusID, List<DataPoint> sync)
        {
            //marker signal
            lineSync.Clear();
            lineSyncBuffer = new List<DataPoint>(sync);
            if (settings.MarkerSignal)
            {
                long t = 0;
                double multiplier = 1.0;
                if (lineStimulus.MaxYValue() > 0)
                    multiplier = lineStimulus.MaxYValue() / 4.0;
                else if (lineStimulus.MinYValue() < 0)
                    multiplier = Math.Abs(lineStimulus.MinYValue() / 4.0);
                lineSync.Add(0, 0);
                for (int i = 0; i < sync.Count; i++)
                {
                    lineSync.Add(t * 0.001, sync[i].Value * multiplier);
                    t += sync[i].Time;
                    lineSync.Add(t * 0.001, sync[i].Value * multiplier);
                }
            }
        }

        /// <summary>
        /// Invoke runs this synchronously on the UI thread, then the toolstrip is refreshed from
        /// the new downloadRequired.
        /// </summary>
        internal void SetDownloadState(bool downloadedStimulusToStg)
        {
            if (InvokeRequired)
            {
                Invoke(new DelegateSetDownloadState(SetDownloadState),
                    new object[] { downloadedStimulusToStg });
                return;
            }
            downloadRequired = !downloadedStimulusToStg;
            UpdateToolStrip();
        }

        /// <summary>
        /// Stores the state, and only touches the toolstrip once the window handle exists.
        /// </summary>
        internal void SetStimulatorState(enState state)
        {
            if (InvokeRequired)
            {
                Invoke(new DelegateSetStimulatorState(SetStimulatorState),
                    new object[] { state });
                return;
            }
            currentState = state;
            if (IsHandleCreated)
                EnableToolStrip();
        }

        /// <summary>
        /// Same marshaling and handle rule as SetStimulatorState; a false value disables the whole
        /// control on the next EnableToolStrip.
        /// </summary>
        internal void AllowUserInput(bool allow)
        {
            if (InvokeRequired)
            {
                Invoke(new DelegateAllowUserInput(AllowUserInput),
                    new object[] { allow });
                return;
            }
            allowUserInput = allow;
            if (IsHandleCreated)
                EnableToolStrip();
        }

        /// <summary>
        /// Three cases. When Idle and input is allowed, the control is enabled and Download works
        /// only if a download is both pending and allowed. When Disconnected and input is allowed,
        /// the control is enabled but Download stays off. Any other state, or blocked input,
        /// disables the whole control; its tooltip still reports whether a download is pending.
        /// </summary>
        private void EnableToolStrip()
        {
            if (currentState == enState.Idle && allowUserInput)
            {
                Enabled = true;
                toolStripButtonDownload.Enabled = downloadRequired && downloadAllowed;
                if (downloadRequired)
                    toolStripButtonDownload.ToolTipText = "Download Stimulus to Stimulator";
                else
                    toolStripButtonDownload.ToolTipText = "Displayed Stimulus has been downloaded";
            }
            else if (currentState == enState.Disconnected && allowUserInput)
            {
                Enabled = true;
                toolStripButtonDownload.Enabled = false;
                toolStripButtonDownload.ToolTipText = "No Stimulus Generator connected";
            }
            else
            {
                Enabled = false;
                toolStripButtonDownload.Enabled = false;
                if (downloadRequired)
                    toolStripButtonDownload.ToolTipText = "Download Stimulus to Stimulator";
                else
                    toolStripButtonDownload.ToolTipText = "Displayed Stimulus has been downloaded";
            }
        }

        #endregion Methods
    }
}
