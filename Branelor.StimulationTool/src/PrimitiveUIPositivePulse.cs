/*
 * Binds one PrimitivePositivePulse to a panel of NumericUpDown controls, copying its values into
 * the controls on construction and writing each user edit back to the primitive. Durations are
 * shown split into seconds, milliseconds and microseconds. Every edit sums the three fields to
 * microseconds, rounds the sum to a multiple of the primitive's Tick, clamps it, then splits it
 * again and writes the parts back. After a duration, delta or cycle change, the handlers recompute
 * the shared limits minimumDurationPulse1, minimumDeltaDurationPulse1 and the Cycles maximum, then
 * ask the primitive to adjust its marker signal duration. The initializing flag keeps the
 * ValueChanged handlers from touching the primitive while the constructor fills the controls.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using Resources = Branelor.StimulationTool.Properties.Resources;

namespace Branelor.StimulationTool
{
    // PrimitiveUIPositivePulse
    //
    public partial class PrimitiveUIPositivePulse : UserControl
    {
        // Types
        //
        public delegate void SetDefaultEventHandler(PrimitiveBaseCore primitive);

        // Events
        //
        public event SetDefaultEventHandler EvtSetDefault;

        // Constants
        //
        private const int MaxCycles = 10000; 
        /// <summary>
        /// Upper clamp for the pulse duration in microseconds, the unit GetDurationPulse1FromGui
        /// returns; it is passed as the maximum to RoundDurationOnTick.
        /// </summary>
        private const long MaximumDurationOfPulse1 = 10 * 1000 * 1000;   // 10 s
        /// <summary>
        /// Upper clamp for the signed per-cycle duration change in microseconds; the lower clamp is
        /// minimumDeltaDurationPulse1.
        /// </summary>
        private const long MaximumDeltaDurationOfPulse1 = 10 * 1000 * 1000;   // 10 s

        // Enumerations
        //
        enOutputMode outputMode;

        // Fields
        //
        private int stretchOrReduce = 1;

        // Data
        //
        private long minPulseDuration;
        /// <summary>
        /// The edited pulse; the constructor subscribes to its EvtState, and every handler reads
        /// and writes it directly.
        /// </summary>
        private PrimitivePositivePulse primitive;
        /// <summary>
        /// True only while the main constructor runs; every ValueChanged handler returns early
        /// while it is set, so control assignments there do not write back to the primitive.
        /// </summary>
        private bool initializing;
        /// <summary>
        /// Last Range applied to the amplitude limits, so OnPrimitiveEvtState calls SetRange only
        /// when the range actually changes.
        /// </summary>
        private int oldRange;
        /// <summary>
        /// Lower clamp for the pulse duration: minPulseDuration when stretching, raised by Cycles
        /// times the reduction when the delta is negative (see CalcMinimumPulse1Duration).
        /// </summary>
        private long minimumDurationPulse1;
        /// <summary>
        /// Lower clamp for the signed delta duration, taken from CalcMinDeltaPulse1; it bounds how
        /// far a reduction may shorten the pulse over all cycles.
        /// </summary>
        private long minimumDeltaDurationPulse1;

        // Constructors
        //
        public PrimitiveUIPositivePulse()
        {
            // Designer-support constructor: builds the controls only, with no primitive attached
            // and none of the limits computed.
            InitializeComponent();
        }

        /// <summary>
        /// Order matters here: initializing is set before InitializeComponent wires the
        /// ValueChanged handlers. Each control limit (amplitude Maximum, Cycles Maximum) is applied
        /// before the matching Value is assigned, because NumericUpDown throws when Value lies
        /// outside Minimum..Maximum.
        /// </summary>
        public PrimitiveUIPositivePulse(PrimitivePositivePulse primitive, enOutputMode outputMode, enStimulatorProtocol stimulatorProtocol)
        {
            initializing = true;
            this.primitive = primitive;
            // The subscription keeps the amplitude limits and the marker icon in step with later
            // changes made on the primitive itself.
            primitive.EvtState += OnPrimitiveEvtState;
            InitializeComponent();
            // The shortest pulse accepted is one Tick; with the Ramp protocol this floor is
            // doubled, so a Tick of 20 µs gives 40 µs.
            minPulseDuration = primitive.Tick;

            if (stimulatorProtocol == enStimulatorProtocol.Ramp)
            {
                // Set min duration to 2 * tick
                minPulseDuration = (2 * primitive.Tick);
            }

            // Enable/Disable cycle controls
            if (primitive.Cycles > 1)
            {
                // With more than one cycle, the interval between pulses and the per-cycle panel
                // become editable; with one cycle the panel is also hidden.
                numericUpDownISI.Enabled = true;
                buttonOpenCloseCyclesUI.Enabled = true;
            }
            else
            {
                numericUpDownISI.Enabled = false;
                panelCyclesUI.Visible = false;
                buttonOpenCloseCyclesUI.Enabled = false;
            }

            // DeltaDuration in GUI in always positive (as is duration). Hence we need stretch/reduce indicator here
            stretchOrReduce = (primitive.DeltaDurationPulse1 >= 0) ? 1 : -1;
            // Setting the radio buttons fires OnRadioButtonStretchCheckedChanged, which calls the
            // delta handler, and that handler returns at once because initializing is still true.
            radioButtonStretch.Checked = (stretchOrReduce == 1);
            radioButtonReduce.Checked = !radioButtonStretch.Checked;

            // Range
            oldRange = primitive.Range;
            // SetRange must run before the amplitude Value is assigned below, so the value fits
            // the new Maximum.
            SetRange();

            // Computes the Cycles Maximum from the primitive before numericUpDownCycles.Value is
            // set further down.
            UpdateCycleControlsMinMax();

            // Math.Min keeps the lower clamp at or below zero; if DurationPulse1 were below
            // minPulseDuration, CalcMinDeltaPulse1 would return a positive number and force a
            // positive delta.
            minimumDeltaDurationPulse1 = Math.Min(CalcMinDeltaPulse1(), 0);

            // Adjust delta duration value for GUI
            var durationAsTuple = CalcDurationValue(RoundDurationOnTick(primitive.DeltaDurationPulse1, minimumDeltaDurationPulse1, MaximumDeltaDurationOfPulse1));

            // Multiplying by stretchOrReduce turns a negative delta's negative parts positive,
            // since the delta controls keep their default Minimum of 0 and the sign lives in the
            // radio buttons.
            if (durationAsTuple.Item3 != (long)numericUpDownDeltaDurationPulse1.Value)
            {
                numericUpDownDeltaDurationPulse1.Value = stretchOrReduce * durationAsTuple.Item3;
            }
            if (durationAsTuple.Item2 != (long)(numericUpDownDeltaDurationPulse1MilliSec.Value))
            {
                numericUpDownDeltaDurationPulse1MilliSec.Value = stretchOrReduce * durationAsTuple.Item2;
            }
            if (durationAsTuple.Item1 != (long)(numericUpDownDeltaDurationPulse1Sec.Value))
            {
                numericUpDownDeltaDurationPulse1Sec.Value = stretchOrReduce * durationAsTuple.Item1;
            }

            // Amplitudes
            this.outputMode = outputMode;
            if (outputMode == enOutputMode.Current)
            {
                // Amplitude is held in units 1000 times smaller than shown, so 2,500,000 becomes
                // 2500; the int cast drops any fraction.
                numericUpDownAmplitudePulse1.Value = (int)(primitive.AmplitudePulse1 * 0.001M);
                labelAmplitude.Text = "Amplitude [µA]";
                labelAmplitudeCycleMod.Text = "Amplitude [µA]";
            }
            else if (outputMode == enOutputMode.Voltage)
            {
                numericUpDownAmplitudePulse1.Value = (int)(primitive.AmplitudePulse1 * 0.001M);
                labelAmplitude.Text = "Amplitude [mV]";
                labelAmplitudeCycleMod.Text = "Amplitude [mV]";
            }

            // Durations 
            numericUpDownDurationPulse1.Increment = primitive.Tick; // [µs]

            // Set member variable before dependent controls are updated
            minimumDurationPulse1 = (long)CalcMinimumPulse1Duration();

            // Adjust duration value for GUI
            var durationPulse1AsTuple = CalcDurationValue(RoundDurationOnTick(primitive.DurationPulse1, minPulseDuration, MaximumDurationOfPulse1));

            // Parts are assigned from microseconds up to seconds, each only when it differs; the
            // handlers ignore these writes while initializing.
            if (durationPulse1AsTuple.Item3 != (long)numericUpDownDurationPulse1.Value)
            {
                numericUpDownDurationPulse1.Value = durationPulse1AsTuple.Item3;
            }
            if (durationPulse1AsTuple.Item2 != (long)(numericUpDownDurationPulse1MilliSec.Value))
            {
                numericUpDownDurationPulse1MilliSec.Value = durationPulse1AsTuple.Item2;
            }
            if (durationPulse1AsTuple.Item1 != (long)(numericUpDownDurationPulse1Sec.Value))
            {
                numericUpDownDurationPulse1Sec.Value = durationPulse1AsTuple.Item1;
            }

            numericUpDownCycles.Value = primitive.Cycles;
            // ISI is held in microseconds and shown in milliseconds, so 5000 becomes 5.
            numericUpDownISI.Value = primitive.ISI * 0.001M; // [ms]

            // The spin step is one Tick in whole milliseconds, at least 1: a 20 µs tick gives
            // 0.02, truncated to 0 and raised to 1, while a 2500 µs tick gives 2.
            var increment = (int)((decimal)primitive.Tick * 0.001M); // in ms
            if (increment < 1)
            {
                increment = 1;
            }
            numericUpDownISI.Increment = increment;

            if (outputMode == enOutputMode.Voltage)
            {
                // The delta amplitude uses the same factor of 1000 as the amplitude, in both
                // output modes.
                numericUpDownDeltaAmplitudePulse1.Value = (int)(primitive.DeltaAmplitudePulse1 * 0.001M);
            }
            else if (outputMode == enOutputMode.Current)
            {
                numericUpDownDeltaAmplitudePulse1.Value = (int)(primitive.DeltaAmplitudePulse1 * 0.001M);
            }

            // Spinning the microsecond delta field steps by one Tick, matching the grid that
            // RoundDurationOnTick enforces.
            numericUpDownDeltaDurationPulse1.Increment = primitive.Tick; // [µs]

            // Update toolstrip button for sync signal generation
            SetToolStripButtonMarkerImage();

            // Adjust marker signal duration (must be done after controls are updated!)
            primitive.AdjustMarkerSignalDuration();

            // From here on, every ValueChanged handler writes through to the primitive.
            initializing = false;
        }

        // Methods
        //
        public void SetColorScheme(Color panelBackColor, Color toolbarBackColor)
        {
            // Only the panel and toolbar backgrounds change; panelCyclesUI keeps its own designer
            // colour.
            BackColor = panelBackColor;
            toolStrip.BackColor = toolbarBackColor;
        }

        // Event handlers
        //
        private void OnPrimitiveEvtState(PrimitiveBaseCore.StateEventArgs obj)
        {
            // Runs on every state event of the primitive: the amplitude limits are reapplied only
            // when Range differs from oldRange, and the marker icon is refreshed every time.
            var primitiveBase = obj.Primitive as PrimitiveBase;
            var range = primitiveBase?.Range;

            if (range != oldRange)
            {
                oldRange = ((PrimitiveBase)obj.Primitive).Range;
                SetRange();
            }

            SetToolStripButtonMarkerImage();
        }

        private void SetRange()
        {
            // Sets the amplitude Maximum to Range divided by 1000, truncated (Range 1,500,500
            // gives 1500), and the Minimum to 0, in both output modes. Lowering Maximum below the
            // current value pulls Value down with it, which raises OnAmplitudePulse1ValueChanged
            // once initializing is false.
            if (outputMode == enOutputMode.Current)
            {
                numericUpDownAmplitudePulse1.Maximum = ((int)(primitive.Range * 0.001M)); // [nA]
                numericUpDownAmplitudePulse1.Minimum = 0;
            }
            else if (outputMode == enOutputMode.Voltage)
            {
                numericUpDownAmplitudePulse1.Maximum = ((int)(primitive.Range * 0.001M)); // [µV]
                numericUpDownAmplitudePulse1.Minimum = 0;
            }
        }

        private void OnAmplitudePulse1ValueChanged(object sender, EventArgs e)
        {
            if (initializing == false)
            {
                // Scales the shown amplitude back by 1000, so 2500 becomes 2,500,000.
                primitive.AmplitudePulse1 = (int)(numericUpDownAmplitudePulse1.Value * 1000);         // [µA] -> [nA]
            }
        }

        private long GetDurationPulse1FromGui()
        {
            // Sums the three fields into microseconds: 1 s, 234 ms and 567 µs give 1,234,567. Each
            // field allows up to 1,000,000, so an entry such as 1500 ms carries over into seconds
            // once the sum is split again.
            return (long)(numericUpDownDurationPulse1.Value + (1000 * numericUpDownDurationPulse1MilliSec.Value) + (1000000 * numericUpDownDurationPulse1Sec.Value));
        }

        private long GetDeltaDurationPulse1FromGui()
        {
            // Same sum for the delta fields, whose values are never below their Minimum of 0,
            // signed by stretchOrReduce: 20 ms with Reduce checked gives -20,000.
            return stretchOrReduce * (long)(numericUpDownDeltaDurationPulse1.Value + (1000 * numericUpDownDeltaDurationPulse1MilliSec.Value) + (1000000 * numericUpDownDeltaDurationPulse1Sec.Value));
        }

        private static Tuple<decimal, decimal, decimal> CalcDurationValue(long val)
        {
            // Integer division on the long happens before conversion to decimal, so 1,234,567
            // gives (1, 234, 567). A negative input truncates toward zero and yields parts that
            // are all zero or negative, so -20,500 gives (0, -20, -500).
            decimal sec =  val / 1000000;
            decimal msec = (val % 1000000) / 1000;
            decimal usec = val % 1000;

            return new Tuple<decimal, decimal, decimal>(sec, msec, usec);
        }

        private long RoundDurationOnTick(decimal duration, decimal minimum, decimal maximum)
        {
            // Divides by Tick, rounds to the nearest whole tick with halves away from zero, then
            // multiplies back. With Tick 20, 1,234,567 is 61728.35 ticks and becomes 1,234,560; 30
            // is 1.5 ticks and becomes 40; -30 becomes -40. A zero Tick makes the decimal division
            // throw.
            long alignedToTickDuration = (long)(Math.Round(duration / primitive.Tick, MidpointRounding.AwayFromZero) * primitive.Tick);

            // The maximum is applied first and the minimum last, so if the minimum exceeds the
            // maximum the result is the minimum.
            if (alignedToTickDuration > maximum)
            {
                alignedToTickDuration = (long)maximum;
            }

            if (alignedToTickDuration < minimum)
            {
                alignedToTickDuration = (long)minimum;
            }

            return alignedToTickDuration;
        }

        /// <summary>
        /// Handles edits of the microsecond field; the millisecond and seconds handlers follow the
        /// same steps. Only the field being written by its own handler is detached. Writing either
        /// of the other fields still raises its handler, which re-reads the whole sum as it stands
        /// and updates the primitive and the limits; this outer call's assignment to the primitive
        /// runs after those calls and wins.
        /// </summary>
        private void OnDurationPulse1ValueChanged(object sender, EventArgs e)
        {
            if (initializing == false)
            {                
                // Get enetered duration from GUI in us
                var minVal = (decimal)minimumDurationPulse1;
                var val1 = GetDurationPulse1FromGui();                                             
                var durationInMicroSec = RoundDurationOnTick(val1, minVal, MaximumDurationOfPulse1);
                var durationAsTuple = CalcDurationValue(durationInMicroSec);

                // Udpate GUI
                if (durationAsTuple.Item3 != (long)numericUpDownDurationPulse1.Value)
                {
                    // Detaching stops this handler from re-entering itself for its own corrected
                    // value.
                    numericUpDownDurationPulse1.ValueChanged -= OnDurationPulse1ValueChanged;
                    numericUpDownDurationPulse1.Value = durationAsTuple.Item3;
                    numericUpDownDurationPulse1.ValueChanged += OnDurationPulse1ValueChanged;
                }
                if (durationAsTuple.Item2 != (long)(numericUpDownDurationPulse1MilliSec.Value))
                {
                    numericUpDownDurationPulse1MilliSec.Value = durationAsTuple.Item2;
                }
                if (durationAsTuple.Item1 != (long)(numericUpDownDurationPulse1Sec.Value))
                {
                    numericUpDownDurationPulse1Sec.Value = durationAsTuple.Item1;
                }

                // Update primitive
                primitive.DurationPulse1 = durationInMicroSec;

                // The Cycles maximum depends on DurationPulse1, so it is recomputed after the
                // primitive holds the new duration; this may lower numericUpDownCycles.Value and
                // run OnCyclesValueChanged.
                UpdateCycleControlsMinMax();

                minimumDeltaDurationPulse1 = CalcMinDeltaPulse1();

                // Adjust marker signal duration
                primitive.AdjustMarkerSignalDuration();
            }
        }

        private void numericUpDownDurationPulse1_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {   
        }

        /// <summary>
        /// Same steps as the microsecond handler, but this one detaches the millisecond field: 1500
        /// ms with 0 s becomes 1 s and 500 ms.
        /// </summary>
        private void OnDurationPulse1MilliSecValueChanged(object sender, EventArgs e)
        {
            if (initializing == false)
            {
                // Get enetered duration from GUI in us
                var minVal = (decimal)minimumDurationPulse1;
                var val1 = GetDurationPulse1FromGui();
                var durationInMicroSec = RoundDurationOnTick(val1, minVal, MaximumDurationOfPulse1);
                var durationAsTuple = CalcDurationValue(durationInMicroSec);

                // Udpate GUI
                if (durationAsTuple.Item3 != (long)numericUpDownDurationPulse1.Value)
                { 
                    numericUpDownDurationPulse1.Value = durationAsTuple.Item3;
                }
                if (durationAsTuple.Item2 != (long)(numericUpDownDurationPulse1MilliSec.Value))
                {
                    numericUpDownDurationPulse1MilliSec.ValueChanged -= OnDurationPulse1MilliSecValueChanged;
                    numericUpDownDurationPulse1MilliSec.Value = durationAsTuple.Item2;
                    numericUpDownDurationPulse1MilliSec.ValueChanged += OnDurationPulse1MilliSecValueChanged;
                }
                if (durationAsTuple.Item1 != (long)(numericUpDownDurationPulse1Sec.Value))
                {
                    numericUpDownDurationPulse1Sec.Value = durationAsTuple.Item1;
                }

                // Update primitive
                primitive.DurationPulse1 = durationInMicroSec;

                UpdateCycleControlsMinMax();

                minimumDeltaDurationPulse1 = Math.Min(CalcMinDeltaPulse1(), 0);

                // Adjust marker signal duration
                primitive.AdjustMarkerSignalDuration();
            }
        }

        /// <summary>
        /// Same steps for the seconds field; the sum is clamped to MaximumDurationOfPulse1, so 12 s
        /// and 300 ms become 10 s, 0 ms and 0 µs.
        /// </summary>
        private void OnDurationPulse1SecValueChanged(object sender, EventArgs e)
        {
            if (initializing == false)
            {
                // Get enetered duration from GUI in us
                var minVal = (decimal)minimumDurationPulse1;
                var val1 = GetDurationPulse1FromGui();
                var durationInMicroSec = RoundDurationOnTick(val1, minVal, MaximumDurationOfPulse1);
                var durationAsTuple = CalcDurationValue(durationInMicroSec);

                // Udpate GUI
                if (durationAsTuple.Item3 != (long)numericUpDownDurationPulse1.Value)
                {
                    numericUpDownDurationPulse1.Value = durationAsTuple.Item3;
                }
                if (durationAsTuple.Item2 != (long)(numericUpDownDurationPulse1MilliSec.Value))
                {
                    numericUpDownDurationPulse1MilliSec.Value = durationAsTuple.Item2;
                }
                if (durationAsTuple.Item1 != (long)(numericUpDownDurationPulse1Sec.Value))
                {
                    numericUpDownDurationPulse1Sec.ValueChanged -= OnDurationPulse1SecValueChanged;
                    numericUpDownDurationPulse1Sec.Value = durationAsTuple.Item1;
                    numericUpDownDurationPulse1Sec.ValueChanged += OnDurationPulse1SecValueChanged;
                }

                // Update primitive
                primitive.DurationPulse1 = durationInMicroSec;

                UpdateCycleControlsMinMax();

                minimumDeltaDurationPulse1 = Math.Min(CalcMinDeltaPulse1(), 0);

                // Adjust marker signal duration
                primitive.AdjustMarkerSignalDuration();
            }
        }

        /// <summary>
        /// Stores the cycle count, then recomputes in dependency order: first the duration floor,
        /// which scales with Cycles when reducing, then the Cycles maximum, then the delta floor,
        /// which divides by Cycles.
        /// </summary>
        private void OnCyclesValueChanged(object sender, EventArgs e)
        {
            if (initializing == false)
            {
                primitive.Cycles = (int)numericUpDownCycles.Value;

                // Going back to one cycle also hides the per-cycle panel; going above one enables
                // the button but does not open the panel.
                if (primitive.Cycles > 1)
                {
                    numericUpDownISI.Enabled = true;
                    buttonOpenCloseCyclesUI.Enabled = true;
                }
                else
                {
                    numericUpDownISI.Enabled = false;
                    panelCyclesUI.Visible = false;
                    buttonOpenCloseCyclesUI.Enabled = false;
                }

                minimumDurationPulse1 = (long)CalcMinimumPulse1Duration();

                UpdateCycleControlsMinMax();

                minimumDeltaDurationPulse1 = Math.Min(CalcMinDeltaPulse1(), 0);

                // Adjust marker signal duration
                primitive.AdjustMarkerSignalDuration();
            }
        }

        private void OnButtonOpenCloseCyclesUIClick(object sender, EventArgs e)
        {
            // Toggles the per-cycle panel; the button is disabled while Cycles is 1.
            panelCyclesUI.Visible = !panelCyclesUI.Visible;
        }

        private void OnISIValueChanged(object sender, EventArgs e)
        {
            if (initializing == false)
            {
                // The shown milliseconds are scaled to microseconds before the cast to long, so 5 ms
                // is stored as 5000.
                primitive.ISI = (long)(numericUpDownISI.Value * 1000);
            }
        }

        /// <summary>
        /// Uses the same factor of 1000 as OnAmplitudePulse1ValueChanged; unlike the amplitude, the
        /// value may be negative, down to the designer Minimum of -10000.
        /// </summary>
        private void OnDeltaAmplitudePulse1ValueChanged(object sender, EventArgs e)
        {
            if (initializing == false)
            {
                if (outputMode == enOutputMode.Voltage)
                {
                    primitive.DeltaAmplitudePulse1 = (int)(numericUpDownDeltaAmplitudePulse1.Value * 1000);
                }
                else if (outputMode == enOutputMode.Current)
                {
                    primitive.DeltaAmplitudePulse1 = (int)(numericUpDownDeltaAmplitudePulse1.Value * 1000);
                }
            }
        }

        /// <summary>
        /// Signed counterpart of the duration handlers: the GUI sum takes the sign of
        /// stretchOrReduce, is clamped between minimumDeltaDurationPulse1 and
        /// MaximumDeltaDurationOfPulse1, then written back with the sign removed. With Tick 20,
        /// DurationPulse1 1000, minPulseDuration 20 and Cycles 4, the floor is -240, so a Reduce
        /// entry of 300 µs becomes -240 in the primitive and 240 in the field.
        /// </summary>
        private void OnDeltaDurationPulse1ValueChanged(object sender, EventArgs e)
        {
            if (initializing == false)
            {
                // Get enetered duration from GUI in us
                var minVal = (decimal)minimumDeltaDurationPulse1;
                var val1 = GetDeltaDurationPulse1FromGui();
                var durationInMicroSec = RoundDurationOnTick(val1, minVal, MaximumDeltaDurationOfPulse1);
                var durationAsTuple = CalcDurationValue(durationInMicroSec);

                // Udpate GUI
                if (durationAsTuple.Item3 != (long)numericUpDownDeltaDurationPulse1.Value)
                {
                    numericUpDownDeltaDurationPulse1.ValueChanged -= OnDeltaDurationPulse1ValueChanged;
                    numericUpDownDeltaDurationPulse1.Value = (stretchOrReduce * durationAsTuple.Item3);
                    numericUpDownDeltaDurationPulse1.ValueChanged += OnDeltaDurationPulse1ValueChanged;
                }
                if (durationAsTuple.Item2 != (long)(numericUpDownDeltaDurationPulse1MilliSec.Value))
                {
                    numericUpDownDeltaDurationPulse1MilliSec.Value = (stretchOrReduce * durationAsTuple.Item2);
                }
                if (durationAsTuple.Item1 != (long)(numericUpDownDeltaDurationPulse1Sec.Value))
                {
                    numericUpDownDeltaDurationPulse1Sec.Value = (stretchOrReduce * durationAsTuple.Item1);
                }

                // Update primitive
                primitive.DeltaDurationPulse1 = durationInMicroSec;

                // The new delta feeds both the duration floor and the Cycles maximum; the delta
                // floor is recomputed last, after any Cycles change the new maximum causes.
                minimumDurationPulse1 = (long)CalcMinimumPulse1Duration();

                UpdateCycleControlsMinMax();

                minimumDeltaDurationPulse1 = Math.Min(CalcMinDeltaPulse1(), 0);

                // Adjust marker signal duration
                primitive.AdjustMarkerSignalDuration();
            }
        }

        /// <summary>
        /// Same as OnDeltaDurationPulse1ValueChanged, but detaches the millisecond delta field.
        /// </summary>
        private void OnDeltaDurationPulse1MilliSecValueChanged(object sender, EventArgs e)
        {
            if (initializing == false)
            {
                // Get enetered duration from GUI in us
                var minVal = (decimal)minimumDeltaDurationPulse1;
                var val1 = GetDeltaDurationPulse1FromGui();
                var durationInMicroSec = RoundDurationOnTick(val1, minVal, MaximumDeltaDurationOfPulse1);
                var durationAsTuple = CalcDurationValue(durationInMicroSec);

                // Udpate GUI
                if (durationAsTuple.Item3 != (long)numericUpDownDeltaDurationPulse1.Value)
                {
                    numericUpDownDeltaDurationPulse1.Value = (stretchOrReduce * durationAsTuple.Item3);
                }
                if (durationAsTuple.Item2 != (long)(numericUpDownDeltaDurationPulse1MilliSec.Value))
                {
                    numericUpDownDeltaDurationPulse1MilliSec.ValueChanged -= OnDeltaDurationPulse1MilliSecValueChanged;
                    numericUpDownDeltaDurationPulse1MilliSec.Value = (stretchOrReduce * durationAsTuple.Item2);
                    numericUpDownDeltaDurationPulse1MilliSec.ValueChanged += OnDeltaDurationPulse1MilliSecValueChanged;
                }
                if (durationAsTuple.Item1 != (long)(numericUpDownDeltaDurationPulse1Sec.Value))
                {
                    numericUpDownDeltaDurationPulse1Sec.Value = (stretchOrReduce * durationAsTuple.Item1);
                }

                // Update primitive
                primitive.DeltaDurationPulse1 = durationInMicroSec;

                minimumDurationPulse1 = (long)CalcMinimumPulse1Duration();

                UpdateCycleControlsMinMax();

                minimumDeltaDurationPulse1 = Math.Min(CalcMinDeltaPulse1(), 0);

                // Adjust marker signal duration
                primitive.AdjustMarkerSignalDuration();
            }
        }

        /// <summary>
        /// Same again, detaching the seconds delta field.
        /// </summary>
        private void OnDeltaDurationPulse1SecValueChanged(object sender, EventArgs e)
        {
            if (initializing == false)
            {
                // Get enetered duration from GUI in us
                var minVal = (decimal)minimumDeltaDurationPulse1;
                var val1 = GetDeltaDurationPulse1FromGui();
                var durationInMicroSec = RoundDurationOnTick(val1, minVal, MaximumDeltaDurationOfPulse1);
                var durationAsTuple = CalcDurationValue(durationInMicroSec);

                // Udpate GUI
                if (durationAsTuple.Item3 != (long)numericUpDownDeltaDurationPulse1.Value)
                {
                    numericUpDownDeltaDurationPulse1.Value = (stretchOrReduce * durationAsTuple.Item3);
                }
                if (durationAsTuple.Item2 != (long)(numericUpDownDeltaDurationPulse1MilliSec.Value))
                {
                    numericUpDownDeltaDurationPulse1MilliSec.Value = (stretchOrReduce * durationAsTuple.Item2);
                }
                if (durationAsTuple.Item1 != (long)(numericUpDownDeltaDurationPulse1Sec.Value))
                {
                    numericUpDownDeltaDurationPulse1Sec.ValueChanged -= OnDeltaDurationPulse1SecValueChanged;
                    numericUpDownDeltaDurationPulse1Sec.Value = (stretchOrReduce * durationAsTuple.Item1);
                    numericUpDownDeltaDurationPulse1Sec.ValueChanged += OnDeltaDurationPulse1SecValueChanged;
                }

                // Update primitive
                primitive.DeltaDurationPulse1 = durationInMicroSec;

                minimumDurationPulse1 = (long)CalcMinimumPulse1Duration();

                UpdateCycleControlsMinMax();

                minimumDeltaDurationPulse1 = Math.Min(CalcMinDeltaPulse1(), 0);

                // Adjust marker signal duration
                primitive.AdjustMarkerSignalDuration();
            }
        }
        
        // Method to calculate minimum pulse duration considering also negative or positive difference
        private decimal CalcMinimumPulse1Duration()
        {
            decimal minimumPulse1Duraion;
            if (primitive.DeltaDurationPulse1 >= 0) // stretch, then min. duration can be min. pulse duration
            {
                minimumPulse1Duraion = minPulseDuration;
            }
            else // reduce, then min. duration has to consider max. number of cycles -> min. duration = additional time per cycle + min. pulse duration
            {
                
                // With a reduction, the first pulse must last through every cycle: Cycles 5, delta
                // -20 and minPulseDuration 20 give 5 × 20 + 20 = 120 µs.
                minimumPulse1Duraion = -1*primitive.Cycles * primitive.DeltaDurationPulse1 + minPulseDuration;
            }
            return minimumPulse1Duraion;
        
        }
        
        private void UpdateCycleControlsMinMax()
        {
            // With both deltas non-negative, neither duration shrinks from cycle to cycle, so the
            // plain MaxCycles limit applies.
            if (primitive.DeltaDurationPulse1 >= 0 && primitive.DeltaDurationPause >= 0)
            {
                // Duration of first pulse stretches over cycles and duration pause stretches over cycles...
                numericUpDownCycles.Maximum = MaxCycles;
            }
            else
            {
                // Reduce  or when durations are zero
                // Contraint: durations must not get < minDurationPulse1 in each single given cycle and < minDurationPause
                // Cycles <= [DP1 - minDurationPulse1] / DeltaDurationPulse1
                var maxCyclesDP1 = 10000L;
                if (primitive.DeltaDurationPulse1 < 0) // this means reduce
                {
                    // Integer division truncates: DurationPulse1 1000, minPulseDuration 20 and
                    // delta -100 give -980 / -100 = 9 cycles.
                    maxCyclesDP1 = (-1L) * (primitive.DurationPulse1 - minPulseDuration) / primitive.DeltaDurationPulse1;
                }

                // Constraint: durations must not get < minDurationPause in each single given cycle
                var maxCyclesDP = 10000L;
                // A negative DeltaDurationPause sets this bound to 0, and the Math.Max below then
                // limits Cycles to 1.
                if (primitive.DeltaDurationPause < 0) // this means reduce
                {
                    maxCyclesDP = 0;
                }
                                
                var maxMaxCycles = 10000L;
                // Lowering Maximum below the current Cycles value pulls Value down with it, which
                // raises OnCyclesValueChanged when initializing is false.
                numericUpDownCycles.Maximum = Math.Max(1, Math.Min(maxCyclesDP1, Math.Min(maxCyclesDP, maxMaxCycles)));
            }
        }
        
        private long CalcMinDeltaPulse1()
        {
            // Largest allowed reduction per cycle: the room above minPulseDuration, shared out
            // over Cycles and truncated toward zero to a whole tick. With DurationPulse1 1000,
            // minPulseDuration 20, Cycles 4 and Tick 20, -980 / 4 = -245, then -245 / 20 = -12
            // ticks, giving -240. If DurationPulse1 is below minPulseDuration, the result is
            // positive.
            var minDeltaDurationPulse1 = (-1L) * (primitive.DurationPulse1 - minPulseDuration);
            if (primitive.Cycles > 1)
            {
                minDeltaDurationPulse1 = (-1L) * (primitive.DurationPulse1 - minPulseDuration) / primitive.Cycles;
            }
            minDeltaDurationPulse1 = ((minDeltaDurationPulse1 / primitive.Tick) * primitive.Tick); // allign to tick
            return minDeltaDurationPulse1;
        }

        private void  OnToolBarSaveAsDefaultClick(object sender, EventArgs e)
        {
            // Without subscribers the click does nothing; otherwise each handler receives the
            // primitive with its current values.
            if (EvtSetDefault != null)
            {
                EvtSetDefault.Invoke(primitive);
            }
        }

        private void OnToolBarMarkerClick(object sender, EventArgs e)
        {
            // The marker definition dialog is shown by the primitive itself.
            primitive.ShowDlgSyncSignalDefinition();
        }

        private void SetToolStripButtonMarkerImage()
        {
            // Shows the check icon when a marker signal is set and the struck-through icon
            // otherwise; called at construction and on every primitive state event.
            if (primitive.MarkerSignal == true)
            {
                toolStripButtonMarker.Image = Resources.marker_check;
            }
            else
            {
                toolStripButtonMarker.Image = Resources.marker_strikethrough;
            }
        }

        internal void UpdateInputControlValues()
        {
        }

        private void OnRadioButtonStretchCheckedChanged(object sender, EventArgs e)
        {
            // Both radio buttons share groupBoxDeltaDuration, so checking Reduce unchecks Stretch
            // and this handler runs for either choice. Calling the delta handler with null
            // arguments re-reads the unsigned fields with the new sign, clamps the result and
            // recomputes every limit, so switching from Stretch to Reduce turns a delta of 200
            // into -200 when the floor allows it.
            stretchOrReduce = radioButtonStretch.Checked ? 1 : -1;
            OnDeltaDurationPulse1ValueChanged(null, null);
        }
    }
}
