/*
 * Wraps a MeaFieldView in a user control with a bottom tool strip. It forwards the field's ROI,
 * chip-region, neuron-selection and ROI-list events outward under its own event names, and turns
 * tool strip clicks into EvtControl commands or direct ROI edits. Each public setter may be called
 * from any thread, because it first re-enters itself on the UI thread through Invoke. Numeric
 * inputs are debounced by one-shot thread-pool timers, so EvtThreshold, EvtRange and
 * EvtSensorSelectionThreshold are raised about 100 ms after the last change and on a pool thread.
 * The range box changes its step and decimals around the value 1 when the color map unit is dB.
 */
using Branelor.DataStream;
using Branelor.FormsTools;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using Branelor.CMOS.Tools;
using static Branelor.CMOS.GuiTools.MeaField;

namespace Branelor.CMOS.GuiTools {
    public partial class SensorArrayView : UserControl {

        /// <summary>
        /// Carries the text of the chosen auto-selection ROI size, taken from the combo box's
        /// SelectedItem; it is null when the selection was cleared.
        /// </summary>
        public class SensorAutoSelectionRoiSizeEventArgs : EventArgs {
            public string Selection { get; private set; }
            public SensorAutoSelectionRoiSizeEventArgs(string selection) {
                Selection = selection;
            }
        }

        /// <summary>
        /// Raised on EvtRoiCursorPos; PreviousSensorRegion is the region stored at the last cursor
        /// select, not the region before each individual position update.
        /// </summary>
        public class RoiCursorPosEventArgs : EventArgs {
            public int ID { get; private set; }
            public Roi PreviousSensorRegion { get; private set; }
            public Roi NewSensorRegion { get; private set; }
            public RoiCursorPosEventArgs(int id, Roi previousSensorRegion, Roi newSensorRegion) {
                ID = id;
                PreviousSensorRegion = previousSensorRegion;
                NewSensorRegion = newSensorRegion;
            }
        }

        /// <summary>
        /// Carries the threshold factor read from the threshold box when its debounce timer fires.
        /// </summary>
        public class ThresholdEventArgs : EventArgs {
            public decimal Factor { get; private set; }
            public ThresholdEventArgs(decimal factor) {
                Factor = factor;
            }
        }

        /// <summary>
        /// Carries the color map range as read from the range box, in the color map unit shown next
        /// to it.
        /// </summary>
        public class RangeEventArgs : EventArgs {
            public decimal Range { get; private set; }
            public RangeEventArgs(decimal range) {
                Range = range;
            }
        }

        /// <summary>
        /// Carries the minimum spike count; the designer limits the box to 1..1000 with no
        /// decimals, so the cast to int in the timer callback loses nothing.
        /// </summary>
        public class SensorSelectionThresholdEventArgs : EventArgs {
            public int Threshold { get; private set; }
            public SensorSelectionThresholdEventArgs(int threshold) {
                Threshold = threshold;
            }
        }

        /// <summary>
        /// Sent through EvtControl for buttons that this control does not handle itself, so the
        /// host decides what each command does.
        /// </summary>
        public class ControlEventArgs : EventArgs {
            public enCommand Command { get; private set; }
            public ControlEventArgs(enCommand command) {
                Command = command;
            }
        }

        /// <summary>
        /// Settings comes from the settings button, SensorSelectionAutomatic from the auto-select
        /// button, and SensorSelectionSettings from the auto-select settings button.
        /// </summary>
        public enum enCommand {
            Settings,
            SensorSelectionAutomatic,
            SensorSelectionSettings
        }

        /// <summary>
        /// These four relay the matching MeaField events unchanged, so subscribers get the MeaField
        /// argument objects directly.
        /// </summary>
        public event Action<MeaField.RoiCursorEventArgs> EvtRoiCursorAdd;
        public event Action<MeaField.RoiCursorEventArgs> EvtRoiCursorSize;
        public event Action<MeaField.RoiCursorEventArgs> EvtRoiCursorRemove;
        public event Action<MeaField.ChipRegionEventArgs> EvtChipRegion;

        /// <summary>
        /// Relayed from MeaField; EvtRoiCursorPos is the only one here that wraps its argument in a
        /// new type, adding the region stored at the last select.
        /// </summary>
        public event Action<SettingsRois.SetRoisEventArgs> EvtSetRois;
        public event Action<SettingsRois.RemoveRoisEventArgs> EvtRemoveRois;
        public event Action<MeaField.NeuronSelectionEventArgs> EvtNeuronSelection;
        public event Action<SensorAutoSelectionRoiSizeEventArgs> EvtSensorAutoSelectionRoiSize;
        public event Action<RoiCursorPosEventArgs> EvtRoiCursorPos;

        /// <summary>
        /// The first three are raised from thread-pool timer callbacks, not on the UI thread, so
        /// handlers that touch controls must marshal back themselves.
        /// </summary>
        public event Action<ThresholdEventArgs> EvtThreshold;
        public event Action<RangeEventArgs> EvtRange;
        public event Action<SensorSelectionThresholdEventArgs> EvtSensorSelectionThreshold;
        public event Action<ControlEventArgs> EvtControl;

        /// <summary>
        /// Created at field initialization, so it already exists when the constructor wires its
        /// MeaField events and adds it to the panel.
        /// </summary>
        private MeaFieldView meaFieldView = new MeaFieldView();
        /// <summary>
        /// Backing field for ColorMapUnit; its Exponent is used by SetToolStripRange to rescale
        /// incoming values.
        /// </summary>
        private Unit colorMapUnit = new Unit(enUnit.NoUnit, 0);
        /// <summary>
        /// Updated only by the cursor select handler and reported as the previous region on each
        /// later position event.
        /// </summary>
        private Roi selectedSensorRegion = new Roi();
        /// <summary>
        /// Debounce delay in milliseconds passed to every Timer.Change call; each new change
        /// restarts the countdown, so only the last value within 100 ms is reported.
        /// </summary>
        private int numericUpDownTimerValue = 100;
        /// <summary>
        /// Range value seen by the last dB range change; it starts at 0, so the first dB change to
        /// a value of 1 or more takes the switch-to-integers branch.
        /// </summary>
        private decimal previousRange = 0;
        /// <summary>
        /// Set while the range handler writes a corrected value, so the nested ValueChanged it
        /// causes returns at once instead of correcting again.
        /// </summary>
        private bool correctingRangeDecimals = false;

        /// <summary>
        /// Created with only a callback, so they stay idle until Change arms them for one shot with
        /// a period of -1.
        /// </summary>
        private System.Threading.Timer timerNumericUpDownSensorSelectionThreshold, timerNumericUpDownThreshold, timerNumericUpDownRange;

        public SensorArrayView() {
            this.DoubleBuffered = true;
            this.Dock = DockStyle.Fill;
            // Timers are created before InitializeComponent, because the designer code can raise
            // ValueChanged while setting initial values and the handlers call Change on these
            // timers.
            timerNumericUpDownSensorSelectionThreshold = new System.Threading.Timer(OnTimerNumericUpDownSensorSelectionThreshold);
            timerNumericUpDownThreshold = new System.Threading.Timer(OnTimerNumericUpDownThreshold);
            timerNumericUpDownRange = new System.Threading.Timer(OnTimerNumericUpDownRange);
            InitializeComponent();
            // Needs the MeaField inside meaFieldView, so it has to run after the field
            // initializers; it writes straight through to the MeaField.
            EnableRoiResize = true;

            // meaFieldView
            meaFieldView.Dock = DockStyle.Fill;
            // Each MeaField event is routed to a local handler that either updates the tool strip
            // labels, re-raises it on this control, or does both.
            meaFieldView.MeaField.EvtChipRegion += OnMeaFieldEvtChipRegion;
            meaFieldView.MeaField.EvtROICursorAdded += OnMeaFieldEvtROICursorAdded;
            meaFieldView.MeaField.EvtROICursorRemoved += OnMeaFieldEvtROICursorRemoved;
            meaFieldView.MeaField.EvtROICursorMove += OnMeaFieldEvtROICursorMove;
            meaFieldView.MeaField.EvtRoiCursorPos += OnMeaFieldEvtROICursorPos;
            meaFieldView.MeaField.EvtRoiCursorSelect += OnMeaFieldEvtROICursorSelect;
            meaFieldView.MeaField.EvtROICursorSize += OnMeaFieldEvtROICursorSize;
            meaFieldView.MeaField.EvtMousePosition += OnMeaFieldEvtMousePosition;
            meaFieldView.MeaField.EvtSetRois += OnMeaFieldEvtSetRois;
            meaFieldView.MeaField.EvtRemoveRois += OnMeaFieldEvtRemoveRois;
            meaFieldView.MeaField.EvtNeuronSelection += OnMeaFieldEvtNeuronSelection;

            // The MeaFieldView fills the panel, and the panel fills what the bottom-docked tool
            // strip leaves free.
            panel.Controls.Add(meaFieldView);
            
            // toolStripThreshold
            toolStripNumericUpDownThreshold.NumericUpDownControl.DecimalPlaces = 1;
            toolStripNumericUpDownThreshold.NumericUpDownControl.Increment = 0.1M;
            toolStripNumericUpDownThreshold.NumericUpDownControl.Minimum = 0;
            toolStripNumericUpDownThreshold.NumericUpDownControl.Maximum = 99;
            toolStripNumericUpDownThreshold.NumericUpDownControl.TextAlign = HorizontalAlignment.Right;
            // The handler is attached to the inner NumericUpDownControl, which is also where
            // SetToolStripThreshold detaches it during programmatic writes.
            toolStripNumericUpDownThreshold.NumericUpDownControl.ValueChanged += OnToolStripNumericUpDownThresholdValueChanged;

            // toolStripRange
            toolStripNumericUpDownRange.NumericUpDownControl.DecimalPlaces = 0;
            // This minimum of 0.01 lasts only until ColorMapUnit is assigned a few lines below,
            // whose NoUnit branch raises the minimum to 1.
            toolStripNumericUpDownRange.NumericUpDownControl.Minimum = 0.01M;
            toolStripNumericUpDownRange.NumericUpDownControl.Maximum = 100000000;
            toolStripNumericUpDownRange.NumericUpDownControl.Increment = 1;
            toolStripNumericUpDownRange.NumericUpDownControl.TextAlign = HorizontalAlignment.Right;
            toolStripNumericUpDownRange.NumericUpDownControl.ValueChanged += OnToolStripNumericUpDownRangeValueChanged;

            // Both units start with no unit; in SetToolStripRange the factor from their exponents
            // is then 10 to the power 0 minus 0, which is 1.
            SignalUnit = new Unit(enUnit.NoUnit, 0);
            ColorMapUnit = new Unit(enUnit.NoUnit, 0);
            // A one-color white palette gives the legend something to draw before the first real
            // map arrives.
            SetLegend("Min", "Max", new List<Color>() { Color.White });
            // Every tool strip group starts hidden; the host turns on only the groups it needs.
            ToolStripVisible = false;
            // The three sensor-selection setters write to the same separator and buttons, so for
            // those shared items the last setter called decides what is visible.
            ToolStripSelectSensorsSpikesVisible = false;
            ToolStripSelectSensorsFPVisible = false;
            ToolStripSelectSensorsSpikesFixedSizeVisible = false;
            ToolStripThresholdVisible = false;
            ToolStripRangeVisible = false;
            ToolStripRoiVisible = false;
            ToolStripSaveImageVisible = false;
            ToolStripOpenSettingsDialogVisible = false;
        }

        public bool ToolStripVisible {
            get => toolStrip.Visible;
            set {
                toolStrip.Visible = value;
            }
        }

        /// <summary>
        /// Shows or hides the full sensor-selection group, including automatic selection, the
        /// min-spike box, the ROI size combo and its settings button.
        /// </summary>
        public bool ToolStripSelectSensorsSpikesVisible {
            // All three sensor-selection properties read this same separator, so each getter
            // reports the state left by whichever setter ran last.
            get => toolStripSeparatorSelectSensor.Visible;
            set {
                toolStripSeparatorSelectSensor.Visible = value;
                toolStripButtonSelectCompleteSensorArray.Visible = value;
                toolStripButtonSelectSensorRemove.Visible = value;
                toolStripSeparatorSelectSensorAutomatic.Visible = value;
                toolStripButtonSelectSensorAutomatic.Visible = value;
                toolStripLabelMinSpikes.Visible = value;
                toolStripNumericUpDownSensorSelectionThreshold.Visible = value;
                toolStripComboBoxSensorAutoSelectionRoiSize.Visible = value;
                toolStripButtonSelectSensorAutomaticSettings.Visible = value;
            }
        }

        /// <summary>
        /// Only the select-all, remove and separator items follow the value; the
        /// automatic-selection items are hidden even when the value is true.
        /// </summary>
        public bool ToolStripSelectSensorsFPVisible {
            get => toolStripSeparatorSelectSensor.Visible;
            set {
                toolStripSeparatorSelectSensor.Visible = value;
                toolStripButtonSelectCompleteSensorArray.Visible = value;
                toolStripButtonSelectSensorRemove.Visible = value;
                toolStripSeparatorSelectSensorAutomatic.Visible = false;
                toolStripButtonSelectSensorAutomatic.Visible = false;
                toolStripLabelMinSpikes.Visible = false;
                toolStripNumericUpDownSensorSelectionThreshold.Visible = false;
                toolStripComboBoxSensorAutoSelectionRoiSize.Visible = false;
                toolStripButtonSelectSensorAutomaticSettings.Visible = false;
            }
        }

        /// <summary>
        /// Like the spikes variant, but the select-all button and the ROI size combo are always
        /// hidden.
        /// </summary>
        public bool ToolStripSelectSensorsSpikesFixedSizeVisible {
            get => toolStripSeparatorSelectSensor.Visible;
            set {
                toolStripSeparatorSelectSensor.Visible = value;
                toolStripButtonSelectCompleteSensorArray.Visible = false;
                toolStripButtonSelectSensorRemove.Visible = value;
                toolStripSeparatorSelectSensorAutomatic.Visible = value;
                toolStripButtonSelectSensorAutomatic.Visible = value;
                toolStripLabelMinSpikes.Visible = value;
                toolStripNumericUpDownSensorSelectionThreshold.Visible = value;
                toolStripComboBoxSensorAutoSelectionRoiSize.Visible = false;
                toolStripButtonSelectSensorAutomaticSettings.Visible = value;
            }
        }

        /// <summary>
        /// The getter reports only the numeric box; the label and separator are kept in step by the
        /// setter.
        /// </summary>
        public bool ToolStripThresholdVisible {
            get => toolStripNumericUpDownThreshold.Visible;
            set {
                toolStripNumericUpDownThreshold.Visible = value;
                toolStripLabelThreshold.Visible = value;
                toolStripSeparatorActivity.Visible = value;
            }
        }
        public bool ToolStripRoiVisible {
            get => toolStripButtonSetROICursor.Visible;
            set {
                toolStripButtonSetROICursor.Visible = value;
                toolStripLabelROICursor.Visible = value;
                toolStripSeparatorRoi.Visible = value;
            }
        }

        public bool ToolStripRangeVisible {
            get => toolStripNumericUpDownRange.Visible;
            set {
                toolStripNumericUpDownRange.Visible = value;
                toolStripSeparatorColorMapMinMax.Visible = value;
                toolStripLabelRange.Visible = value;
                toolStripLabelColorMapScaleUnit.Visible = value;
            }
        }

        /// <summary>
        /// Shares its separator with ToolStripOpenSettingsDialogVisible, so setting either one to
        /// false hides that separator even if the other group is still shown.
        /// </summary>
        public bool ToolStripSaveImageVisible {
            get => toolStripButtonSaveImage.Visible;
            set {
                toolStripSeparatorOpenSettingsDialog.Visible = value;
                toolStripButtonSaveImage.Visible = value;
            }
        }

        public bool ToolStripOpenSettingsDialogVisible {
            get => toolStripButtonSettings.Visible;
            set {
                toolStripSeparatorOpenSettingsDialog.Visible = value;
                toolStripButtonSettings.Visible = value;
            }
        }

        /// <summary>
        /// Read-only here; SetChipRegion is how callers change it.
        /// </summary>
        public Roi ChipRegion {
            get => meaFieldView.ChipRegion;
        }

        public SettingsRois SettingsRois {
            get => meaFieldView.MeaField.Settings;
        }

        /// <summary>
        /// Builds a new list on every read, in the order GetRoiIDs returns, so changes to the
        /// returned list do not reach the ROI settings.
        /// </summary>
        public List<Roi> Rois {
            get {
                var rois = new List<Roi>();
                foreach (int id in meaFieldView.MeaField.Settings.GetRoiIDs()) {
                    rois.Add(meaFieldView.MeaField.Settings.GetRoi(id).SensorRegion);
                }
                return rois;
            }
        }

        /// <summary>
        /// Same snapshot as Rois but keyed by ROI ID; Dictionary.Add would throw if GetRoiIDs ever
        /// returned the same ID twice.
        /// </summary>
        public Dictionary<int, Roi> RoisDict {
            get {
                var roisDict = new Dictionary<int, Roi>();
                foreach (int id in meaFieldView.MeaField.Settings.GetRoiIDs()) {
                    roisDict.Add(id, meaFieldView.MeaField.Settings.GetRoi(id).SensorRegion);
                }
                return roisDict;
            }
        }

        /// <summary>
        /// Only its Exponent is used here, to convert values passed to SetToolStripRange into color
        /// map units.
        /// </summary>
        public Unit SignalUnit { get; set; }
        /// <summary>
        /// Besides storing the unit, the setter relabels the unit text and sets the range box
        /// minimum for NoUnit and dB.
        /// </summary>
        public Unit ColorMapUnit {
            get => colorMapUnit;
            set {
                colorMapUnit = value;

                // With no unit the label is blank and the range cannot go below 1; for example, a
                // range of 0.5 is clamped up to 1 once this minimum is set.
                if (colorMapUnit.Type == enUnit.NoUnit) {
                    toolStripLabelColorMapScaleUnit.Text = "";
                    toolStripNumericUpDownRange.NumericUpDownControl.Minimum = 1;
                }
                else if (ColorMapUnit.Type == enUnit.dB) {
                    toolStripLabelColorMapScaleUnit.Text = colorMapUnit.ToString();
                    toolStripNumericUpDownRange.NumericUpDownControl.Minimum = 0.01M;
                }
                else {
                    toolStripLabelColorMapScaleUnit.Text = colorMapUnit.ToString();
                }
            }
        }

        public enNeuronSelection NeuronSelection {
            get => meaFieldView.MeaField.NeuronSelection;
            set => meaFieldView.MeaField.NeuronSelection = value;
        }

        public enSensorSelection SensorSelection {
            get => meaFieldView.MeaField.SensorSelection;
            set => meaFieldView.MeaField.SensorSelection = value;
        }

        public enSiteSelection SiteSelection {
            get => meaFieldView.MeaField.SiteSelection;
            set => meaFieldView.MeaField.SiteSelection = value;
        }

        public bool EnableRoiResize {
            get => meaFieldView.MeaField.EnableRoiResize;
            set => meaFieldView.MeaField.EnableRoiResize = value;
        }

        /// <summary>
        /// Changing the interpolation mode also picks a matching pixel offset mode on the MeaField.
        /// </summary>
        public System.Drawing.Drawing2D.InterpolationMode BitMapInterpolationMode {
            get => meaFieldView.MeaField.InterpolationMode;
            set {
                meaFieldView.MeaField.InterpolationMode = value;
                // With nearest-neighbor scaling, PixelOffsetMode.Half keeps each enlarged source
                // pixel aligned on whole blocks instead of shifting it by half a pixel at the
                // edges.
                if (meaFieldView.MeaField.InterpolationMode == System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor) {
                    meaFieldView.MeaField.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.Half;
                }
                else {
                    meaFieldView.MeaField.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                }
            }
        }

        public void SetChipRegion(Roi roi) {
            // Invoke runs the same method on the UI thread and blocks the caller until it returns;
            // the early return keeps the body from running twice.
            if (this.InvokeRequired) {
                this.Invoke(new DelegateSetChipRegion(SetChipRegion), new object[]
                {
                    roi
                });
                return;
            }
            meaFieldView.ChipRegion = roi;
        }
        private delegate void DelegateSetChipRegion(Roi roi);

        /// <summary>
        /// Clears all ROIs with the flag set to true and then asks the settings to install the
        /// trace default ROI; removing first means the default ends up as the only ROI.
        /// </summary>
        public void SetDefaultRoi() {
            if (this.InvokeRequired) {
                this.Invoke(new DelegateSetDefaultRoi(SetDefaultRoi), new object[] { });
                return;
            }
            meaFieldView.MeaField.Settings.RemoveRois(true);
            meaFieldView.MeaField.Settings.SetTraceDefaultRoi();
        }
        private delegate void DelegateSetDefaultRoi();

        /// <summary>
        /// The whole list is handed to the MeaField settings, which decide how it combines with
        /// ROIs already there.
        /// </summary>
        public void SetRois(List<Roi> rois) {
            if (this.InvokeRequired) {
                this.Invoke(new DelegateSetRois(SetRois), new object[]
                {
                    rois
                });
                return;
            }
            meaFieldView.MeaField.Settings.SetRois(rois);
        }
        private delegate void DelegateSetRois(List<Roi> rois);

        /// <summary>
        /// The optional flag is forwarded unchanged to the settings' RemoveRois; the Invoke path
        /// packs it into an object array explicitly.
        /// </summary>
        public void RemoveRois(bool notify = true) {
            if (this.InvokeRequired) {
                this.Invoke(new DelegateRemoveRois(RemoveRois), new object[]
                {
                    notify
                });
                return;
            }
            meaFieldView.MeaField.Settings.RemoveRois(notify);
        }
        private delegate void DelegateRemoveRois(bool notify = true);

        /// <summary>
        /// Disabling the UserControl also disables the field view and the tool strip, because all
        /// of them are child controls.
        /// </summary>
        public void Enable(bool enable) {
            if (this.InvokeRequired) {
                this.Invoke(new DelegateEnable(Enable), new object[]
                {
                    enable
                });
                return;
            }
            this.Enabled = enable;
        }
        private delegate void DelegateEnable(bool enable);

        public void Reset() {
            if (this.InvokeRequired) {
                this.Invoke(new DelegateReset(Reset), new object[] { });
                return;
            }
            meaFieldView.MeaField.Reset();
        }
        private delegate void DelegateReset();

        /// <summary>
        /// The bitmap and forceUpdate flag go straight to MeaField.SetMap; because Invoke blocks,
        /// the caller waits until the UI thread has taken the bitmap.
        /// </summary>
        public void SetMap(Bitmap bm, bool forceUpdate) {
            if (this.InvokeRequired) {
                this.Invoke(new DelegateSetMap(SetMap), new object[]
                {
                    bm, forceUpdate
                });
                return;
            }
            meaFieldView.MeaField.SetMap(bm, forceUpdate);
        }
        private delegate void DelegateSetMap(Bitmap bm, bool forceUpdate);

        public void SetNetworkLocations(Dictionary<int, NeuronLayout> locations) {
            if (this.InvokeRequired) {
                this.Invoke(new DelegateSetNetworkLocations(SetNetworkLocations), new object[]
                {
                    locations
                });
                return;
            }
            meaFieldView.MeaField.SetNetworkLocations(locations);
        }
        private delegate void DelegateSetNetworkLocations(Dictionary<int, NeuronLayout> locations);

        public void ClearNetworkLocations() {
            if (this.InvokeRequired) {
                this.Invoke(new DelegateClearNetworkLocations(ClearNetworkLocations));
                return;
            }
            meaFieldView.MeaField.ClearNetworkLocations();
        }
        private delegate void DelegateClearNetworkLocations();

        /// <summary>
        /// Exposed under a Set name but calls MeaField.SelectNetworkNeuron with the given source
        /// ID.
        /// </summary>
        public void SetNetworkNeuronSelected(int sourceID) {
            if (this.InvokeRequired) {
                this.Invoke(new DelegateSelectNetworkNeuron(SetNetworkNeuronSelected), new object[]
                {
                    sourceID
                });
                return;
            }
            meaFieldView.MeaField.SelectNetworkNeuron(sourceID);
        }
        private delegate void DelegateSelectNetworkNeuron(int sourceID);
        public void SetNetworkView(NeuronLayout.enViewMode mode) {
            if (this.InvokeRequired) {
                this.Invoke(new DelegateSetNetworkView(SetNetworkView), new object[]
                {
                    mode
                });
                return;
            }
            meaFieldView.MeaField.SetNetworkView(mode);
        }
        private delegate void DelegateSetNetworkView(NeuronLayout.enViewMode mode);

        public void ClearMap() {
            if (this.InvokeRequired) {
                this.Invoke(new DelegateClearMap(ClearMap), new object[] { });
                return;
            }
            meaFieldView.MeaField.ClearMap();
        }
        private delegate void DelegateClearMap();

        /// <summary>
        /// Writes the box without raising EvtThreshold: the handler is detached around the write,
        /// so no debounce timer starts for a value set from code.
        /// </summary>
        public void SetToolStripThreshold(decimal factor) {
            if (this.InvokeRequired) {
                this.Invoke(new DelegateSetToolStripThreshold(SetToolStripThreshold), new object[]
                {
                    factor
                });
                return;
            }
            toolStripNumericUpDownThreshold.NumericUpDownControl.ValueChanged -= OnToolStripNumericUpDownThresholdValueChanged;
            toolStripNumericUpDownThreshold.NumericUpDownControl.Value = factor;
            toolStripNumericUpDownThreshold.NumericUpDownControl.ValueChanged += OnToolStripNumericUpDownThresholdValueChanged;
        }
        private delegate void DelegateSetToolStripThreshold(decimal factor);

        /// <summary>
        /// Converts a value from the signal unit into the color map unit before showing it, and
        /// skips values that would fall outside the box's current limits.
        /// </summary>
        public void SetToolStripRange(long value) {
            if (this.InvokeRequired) {
                this.Invoke(new DelegateSetToolStripRange(SetToolStripRange), new object[]
                {
                    value
                });
                return;
            }
            // For example, a signal exponent of -6 and a color map exponent of -3 give 10 to the
            // power -3, so a value of 5000 is shown as 5.
            decimal factor = (decimal)Math.Pow(10, SignalUnit.Exponent - colorMapUnit.Exponent);
            // Out-of-range values are dropped rather than clamped, so the box keeps its previous
            // value in that case.
            if (factor * value >= toolStripNumericUpDownRange.NumericUpDownControl.Minimum && factor * value <= toolStripNumericUpDownRange.NumericUpDownControl.Maximum) {

                // Detaching the handler keeps a value set from code from starting the range timer
                // and raising EvtRange.
                toolStripNumericUpDownRange.NumericUpDownControl.ValueChanged -= OnToolStripNumericUpDownRangeValueChanged;
                toolStripNumericUpDownRange.NumericUpDownControl.Value = factor * value;
                toolStripNumericUpDownRange.NumericUpDownControl.ValueChanged += OnToolStripNumericUpDownRangeValueChanged;
            }
        }
        private delegate void DelegateSetToolStripRange(long value);

        /// <summary>
        /// Sets the step and the minimum both to one unit of the last shown decimal place.
        /// </summary>
        public void SettoolStripRangeDecimalPlaces(int places) {
            if (this.InvokeRequired) {
                this.Invoke(new DelegateSetToolStripRangeDecimalPlaces(SettoolStripRangeDecimalPlaces), new object[]
                {
                    places
                });
                return;
            }
            toolStripNumericUpDownRange.NumericUpDownControl.DecimalPlaces = places;
            // Divides 1 by 10 once per place: 2 places give 0.01, 0 places leave 1.
            decimal increment = 1;
            for (int i = 0; i < places; i++) {
                increment = increment / 10;
            }
            toolStripNumericUpDownRange.NumericUpDownControl.Increment = increment;
            // Raising Minimum this way can push the current value up, which the range ValueChanged
            // handler sees because it is still attached here.
            toolStripNumericUpDownRange.NumericUpDownControl.Minimum = increment;
        }
        private delegate void DelegateSetToolStripRangeDecimalPlaces(Int32 places);

        public void SetLegend(string labelMin, string labelMax, List<Color> colorPalette) {
            if (this.InvokeRequired) {
                this.Invoke(new DelegateSetLegend(SetLegend), new object[]
                {
                    labelMin, labelMax, colorPalette
                });
                return;
            }
            meaFieldView.SetLegend(labelMin, labelMax, colorPalette);
        }
        private delegate void DelegateSetLegend(String labelMin, String labelMax, List<Color> colorPalette);

        public void SetLegendVisible(bool visible) {
            if (this.InvokeRequired) {
                this.Invoke(new DelegateSetLegendVisible(SetLegendVisible), new object[]
                {
                    visible
                });
                return;
            }
            meaFieldView.SetLegendVisible(visible);
        }
        private delegate void DelegateSetLegendVisible(Boolean visible);

        /// <summary>
        /// Updates the min-spike box with its ValueChanged handler detached, so no
        /// EvtSensorSelectionThreshold is raised for this write.
        /// </summary>
        public void SetSensorSelectionThreshold(int count) {
            if (this.InvokeRequired) {
                this.Invoke(new DelegateSetSensorSelectionMinSpikes(SetSensorSelectionThreshold), new object[]
                {
                    count
                });
                return;
            }
            toolStripNumericUpDownSensorSelectionThreshold.ValueChanged -= OnToolStripNumericUpDownSensorSelectionThresholdValueChanged;
            toolStripNumericUpDownSensorSelectionThreshold.Value = count;
            toolStripNumericUpDownSensorSelectionThreshold.ValueChanged += OnToolStripNumericUpDownSensorSelectionThresholdValueChanged;
        }
        private delegate void DelegateSetSensorSelectionMinSpikes(int count);

        /// <summary>
        /// Appends to the combo box without clearing it first, so calling this twice lists every
        /// size twice.
        /// </summary>
        public void SetSelectableSensorAutoSelectionRoiSizes(List<string> selectableSizes) {
            if (this.InvokeRequired) {
                this.Invoke(new DelegateSetSelectableSensorAutoSelectionRoiSizes(SetSelectableSensorAutoSelectionRoiSizes), new object[]
                {
                    selectableSizes
                });
                return;
            }
            for (int i = 0; i < selectableSizes.Count; i++) {
                toolStripComboBoxSensorAutoSelectionRoiSize.Items.Add(selectableSizes[i]);
            }
        }
        private delegate void DelegateSetSelectableSensorAutoSelectionRoiSizes(List<string> selectableSizes);

        /// <summary>
        /// FindStringExact returns -1 when no item matches, which clears the selection. Since the
        /// handler stays attached, any change raises EvtSensorAutoSelectionRoiSize, with a null
        /// selection in the no-match case.
        /// </summary>
        public void SetSensorAutoSelectionRoiSize(string size) {
            if (this.InvokeRequired) {
                this.Invoke(new DelegateSetSensorAutoSelectionRoiSize(SetSensorAutoSelectionRoiSize), new object[]
                {
                    size
                });
                return;
            }
            toolStripComboBoxSensorAutoSelectionRoiSize.SelectedIndex = toolStripComboBoxSensorAutoSelectionRoiSize.FindStringExact(size);
        }
        private delegate void DelegateSetSensorAutoSelectionRoiSize(string size);

        private void OnMeaFieldEvtNeuronSelection(MeaField.NeuronSelectionEventArgs obj) {
            this.EvtNeuronSelection?.Invoke(obj);
        }

        private void OnMeaFieldEvtChipRegion(MeaField.ChipRegionEventArgs obj) {
            this.EvtChipRegion?.Invoke(obj);
        }

        /// <summary>
        /// Only updates the position label; mouse positions are not passed on to subscribers.
        /// </summary>
        private void OnMeaFieldEvtMousePosition(MeaField.MousePositionEventArgs obj) {
            SetToolStripElementPositionLabel(obj.Position);
        }

        private void OnMeaFieldEvtROICursorSize(MeaField.RoiCursorEventArgs obj) {
            this.EvtRoiCursorSize?.Invoke(obj);
        }

        /// <summary>
        /// Stores the selected region so later position events can report it as the previous
        /// region.
        /// </summary>
        private void OnMeaFieldEvtROICursorSelect(MeaField.RoiCursorEventArgs obj) {
            selectedSensorRegion = obj.SensorRegion;
            SetToolStripROICursorLabel(obj.ID, obj.SensorRegion);
        }

        private void OnMeaFieldEvtROICursorMove(MeaField.RoiCursorEventArgs obj) {
            SetToolStripROICursorLabel(obj.ID, obj.SensorRegion);
        }


        /// <summary>
        /// Relabels the cursor, then reports the new region together with the region stored at the
        /// last select; several moves without a new select all report the same previous region.
        /// </summary>
        private void OnMeaFieldEvtROICursorPos(MeaField.RoiCursorEventArgs obj) {
            SetToolStripROICursorLabel(obj.ID, obj.SensorRegion);
            this.EvtRoiCursorPos?.Invoke(new RoiCursorPosEventArgs(obj.ID, selectedSensorRegion, obj.SensorRegion));
        }

        private void OnMeaFieldEvtROICursorRemoved(MeaField.RoiCursorEventArgs obj) {
            this.EvtRoiCursorRemove?.Invoke(obj);
        }

        /// <summary>
        /// The label is updated before subscribers are told, so it already shows the new ID when
        /// they run.
        /// </summary>
        private void OnMeaFieldEvtROICursorAdded(MeaField.RoiCursorEventArgs obj) {
            SetToolStripROICursorLabel(obj.ID, obj.SensorRegion);
            this.EvtRoiCursorAdd?.Invoke(obj);
        }

        private void OnMeaFieldEvtSetRois(SettingsRois.SetRoisEventArgs obj) {
            this.EvtSetRois?.Invoke(obj);
        }

        private void OnMeaFieldEvtRemoveRois(SettingsRois.RemoveRoisEventArgs obj) {
            this.EvtRemoveRois?.Invoke(obj);
        }

        /// <summary>
        /// Removes every ROI first, then adds one ROI covering the whole chip region, so that ROI
        /// is the only one left.
        /// </summary>
        private void OnToolStripButtonSelectCompleteSensorArrayClick(object sender, EventArgs e) {
            meaFieldView.MeaField.Settings.RemoveRois(true);
            meaFieldView.MeaField.Settings.AddRoi(meaFieldView.MeaField.ChipRegion, true);
        }

        private void OnToolStripButtonSelectSensorsAutomaticClick(object sender, EventArgs e) {
            this.EvtControl?.Invoke(new ControlEventArgs(enCommand.SensorSelectionAutomatic));
        }

        /// <summary>
        /// Clears all ROIs with the flag set to true, the same call that starts the select-all
        /// action.
        /// </summary>
        private void OnToolStripButtonSelectSensorsRemoveClick(object sender, EventArgs e) {
            meaFieldView.MeaField.Settings.RemoveRois(true);
        }

        /// <summary>
        /// Does nothing unless the MeaField's selected cursor ID maps to an existing ROI.
        /// </summary>
        private void OnToolStripButtonSetROICursorClick(object sender, EventArgs e) {
            if (meaFieldView.MeaField.Settings.GetRoi(meaFieldView.MeaField.SelectedRoiCursorID) != null) {
                var dlg = new DlgSetROICursor(SettingsRois.GetRoi(meaFieldView.MeaField.SelectedRoiCursorID));
                // In single-sensor selection the dialog's size controls are disabled.
                if (SensorSelection == enSensorSelection.Single) {
                    dlg.EnableUISize = false;
                }
                // Places the dialog's top-left corner one dialog height above the mouse, so it
                // opens above the pointer.
                dlg.Location = new Point(Control.MousePosition.X, Control.MousePosition.Y - dlg.Height);
                // On OK, the edited ROI's color and crosshair setting are copied into
                // DefaultRoiCursor.
                if (dlg.ShowDialog() == DialogResult.OK) {
                    SettingsRois.DefaultRoiCursor.Color = SettingsRois.GetRoi(meaFieldView.MeaField.SelectedRoiCursorID).Color;
                    SettingsRois.DefaultRoiCursor.ShowCrossHairLines = SettingsRois.GetRoi(meaFieldView.MeaField.SelectedRoiCursorID).ShowCrossHairLines;
                }
                dlg.Dispose();
            }
        }
        /// <summary>
        /// Same dialog as the ROI cursor button, but the result is ignored and no defaults are
        /// copied.
        /// </summary>
        private void OnToolStripButtonSetSingleRoiCursorClick(object sender, EventArgs e) {
            if (meaFieldView.MeaField.Settings.GetRoi(meaFieldView.MeaField.SelectedRoiCursorID) != null) {
                var dlg = new DlgSetROICursor(SettingsRois.GetRoi(meaFieldView.MeaField.SelectedRoiCursorID));
                if (SensorSelection == enSensorSelection.Single) {
                    dlg.EnableUISize = false;
                }
                dlg.Location = new Point(Control.MousePosition.X, Control.MousePosition.Y - dlg.Height);
                dlg.ShowDialog();
                dlg.Dispose();
            }
        }

        /// <summary>
        /// Restarts the one-shot timer on each change; for example, three clicks 50 ms apart raise
        /// EvtThreshold once, 100 ms after the last click.
        /// </summary>
        private void OnToolStripNumericUpDownThresholdValueChanged(object sender, EventArgs e) {
            timerNumericUpDownThreshold.Change(numericUpDownTimerValue, -1);
        }

        /// <summary>
        /// Runs on a thread-pool thread and reads the box value at the moment the timer fires.
        /// </summary>
        private void OnTimerNumericUpDownThreshold(object o) {
            this.EvtThreshold?.Invoke(new ThresholdEventArgs(toolStripNumericUpDownThreshold.Value));
        }

        private void OnToolStripNumericUpDownRangeValueChanged(object sender, EventArgs e) {
            
            // In dB the box switches between whole numbers at 1 and above and two decimals below
            // 1, and previousRange tracks which side the value was on.
            if (ColorMapUnit.Type == enUnit.dB) {
                // A value written by this handler raises ValueChanged again; that nested call
                // stops here, and the outer call goes on to start the timer.
                if (correctingRangeDecimals) {
                    return;
                }
                // Stepping down from exactly 1 moves into two-decimal mode at 0.99; for example, 1
                // minus a step of 1 is clamped to the 0.01 minimum and is then replaced by 0.99.
                if(previousRange == 1 && toolStripNumericUpDownRange.NumericUpDownControl.Value < 1) {
                    toolStripNumericUpDownRange.NumericUpDownControl.Increment = 0.01M;
                    toolStripNumericUpDownRange.NumericUpDownControl.DecimalPlaces = 2;
                    correctingRangeDecimals = true;
                    toolStripNumericUpDownRange.NumericUpDownControl.Value = 0.99M;
                }
                else if (previousRange > 1 && toolStripNumericUpDownRange.NumericUpDownControl.Value < 1) {
                    toolStripNumericUpDownRange.NumericUpDownControl.Increment = 0.01M;
                    toolStripNumericUpDownRange.NumericUpDownControl.DecimalPlaces = 2;
                    correctingRangeDecimals = true;
                    toolStripNumericUpDownRange.NumericUpDownControl.Value = Math.Round(toolStripNumericUpDownRange.NumericUpDownControl.Value, 2, MidpointRounding.AwayFromZero);
                }
                else if (previousRange < 1 && toolStripNumericUpDownRange.NumericUpDownControl.Value >= 1) {
                    toolStripNumericUpDownRange.NumericUpDownControl.Increment = 1;
                    toolStripNumericUpDownRange.NumericUpDownControl.DecimalPlaces = 0;
                    correctingRangeDecimals = true;
                    toolStripNumericUpDownRange.NumericUpDownControl.Value = Math.Round(toolStripNumericUpDownRange.NumericUpDownControl.Value);
                }
                // Recorded after any correction, so the next change compares against the value
                // actually shown.
                previousRange = toolStripNumericUpDownRange.NumericUpDownControl.Value;
                correctingRangeDecimals = false;
            }
            timerNumericUpDownRange.Change(numericUpDownTimerValue, -1);
        }

        /// <summary>
        /// Raised from the thread-pool timer thread with the box value at firing time.
        /// </summary>
        private void OnTimerNumericUpDownRange(object o) {

            this.EvtRange?.Invoke(new RangeEventArgs(toolStripNumericUpDownRange.Value));
        }

        private void OnToolStripButtonSettingsClick(object sender, EventArgs e) {
            this.EvtControl?.Invoke(new ControlEventArgs(enCommand.Settings));
        }

        /// <summary>
        /// Raised on every selected-index change, including ones set from code through
        /// SetSensorAutoSelectionRoiSize.
        /// </summary>
        private void OnToolStripComboBoxSensorAutoSelectionRoiSizeChanged(object sender, EventArgs e) {
            this.EvtSensorAutoSelectionRoiSize?.Invoke(new SensorAutoSelectionRoiSizeEventArgs((string)toolStripComboBoxSensorAutoSelectionRoiSize.SelectedItem));
            // Clearing ActiveControl takes focus off the drop-down, so later keys and wheel input
            // stop changing the selection.
            this.ActiveControl = null;
        }

        private void OnToolStripNumericUpDownSensorSelectionThresholdValueChanged(object sender, EventArgs e) {
            timerNumericUpDownSensorSelectionThreshold.Change(numericUpDownTimerValue, -1);
        }

        /// <summary>
        /// The designer limits this box to 1..1000 with no decimals, so the int cast keeps the full
        /// value.
        /// </summary>
        private void OnTimerNumericUpDownSensorSelectionThreshold(object o) {
            this.EvtSensorSelectionThreshold?.Invoke(new SensorSelectionThresholdEventArgs((int)toolStripNumericUpDownSensorSelectionThreshold.Value));
        }

        private void OnToolStripButtonSelectSensorAutomaticSettingsClick(object sender, EventArgs e) {
            this.EvtControl?.Invoke(new ControlEventArgs(enCommand.SensorSelectionSettings));
        }

        private void OnToolStripButtonSaveImageClick(object sender, EventArgs e) {
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.Title = "Select Location for Image";
            string filter = "Image (*.bmp)|*.bmp";
            filter += "|Image (*.jpg)|*.jpg";
            filter += "|Image (*.png)|*.png";
            sfd.Filter = filter;
            // FilterIndex is 1-based and follows the filter order above, so 1 is BMP, 2 is JPEG
            // and 3 is PNG.
            if (sfd.ShowDialog() == DialogResult.OK) {
                try {
                    switch (sfd.FilterIndex) {
                        case 1:
                            meaFieldView.MeaField.SaveImage(sfd.FileName, System.Drawing.Imaging.ImageFormat.Bmp);
                            break;
                        case 2:
                            meaFieldView.MeaField.SaveImage(sfd.FileName, System.Drawing.Imaging.ImageFormat.Jpeg);
                            break;
                        case 3:
                            meaFieldView.MeaField.SaveImage(sfd.FileName, System.Drawing.Imaging.ImageFormat.Png);
                            break;
                    }
                }
                catch (Exception) {
                    MessageBox.Show("An error occurred while writing the image!", "Error Writing Image", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        private void SetToolStripROICursorLabel(int id, Roi region) {
            // An ID of -1 leaves the label with no number; any other ID is appended, as in "ROI
            // 3".
            if (id == -1) {
                toolStripLabelROICursor.Text = "ROI ";
            }
            else {
                toolStripLabelROICursor.Text = "ROI " + id.ToString();
            }
        }

        private void SetToolStripElementPositionLabel(Point position) {
            // Both coordinates must be nonzero to be shown; for example, (12,34) is displayed but
            // (0,5) shows "---".
            if (position.X != 0 && position.Y != 0) {
                toolStripLabelCurrentElectrodePosition.Text = "(" + position.X.ToString() + "," + position.Y.ToString() + ")";
            }
            else {
                toolStripLabelCurrentElectrodePosition.Text = "---";
            }
        }
    }
}
