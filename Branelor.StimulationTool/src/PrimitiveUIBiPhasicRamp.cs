/*
 * Binds the controls of this panel to one PrimitiveBiPhasicRamp. The constructor loads the
 * primitive's values, and each later edit is written straight back into the same object.
 * Amplitude, delta amplitude and ISI are stored as the shown value times 1000. Durations are shown
 * and stored as they are, but snapped to multiples of the primitive's Tick. Every change to a
 * duration or to the cycle count re-runs UpdateCycleControlsMinMax, which keeps the base
 * durations, deltas and cycle count within each other's limits. State events from the primitive
 * refresh the amplitude limits and the marker icon.
 */
using Branelor.StimulationTool;
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Branelor.StimulationTool
{
    public partial class PrimitiveUIBiPhasicRamp : UserControl
    {
        /// <summary>
        /// Set once in the constructor and used to pick the amplitude labels; both modes apply the
        /// same factor of 1000 to amplitudes.
        /// </summary>
        private enOutputMode outputMode;

        /// <summary>
        /// Cycle cap used when no duration delta is negative, and as the bound for a duration whose
        /// delta is zero; it equals the designer's Maximum for numericUpDownCycles.
        /// </summary>
        private const int maxCycles = 10000;
        /// <summary>
        /// Shortest duration a ramp may reach after all repeats; fixed in the constructor as one or
        /// two Ticks.
        /// </summary>
        long minRampDuration;
        /// <summary>
        /// The object being edited, shared with the caller, so every handler changes the caller's
        /// primitive directly.
        /// </summary>
        PrimitiveBiPhasicRamp primitive;
        /// <summary>
        /// True while the constructor fills the controls; every ValueChanged handler checks it, so
        /// loading a value neither writes it back, snaps it nor recomputes limits halfway through
        /// loading.
        /// </summary>
        bool initializing = false;

        public PrimitiveUIBiPhasicRamp(PrimitiveBiPhasicRamp primitive, enOutputMode outputMode, enStimulatorProtocol stimulatorProtocol)
        {
            // Raised before any control value is assigned below, because each assignment fires
            // that control's ValueChanged handler.
            this.initializing = true;

            this.primitive = primitive;
            // From now on, state events from the primitive refresh the amplitude limits and the
            // marker icon.
            this.primitive.EvtState += OnPrimitiveEvtState;

            this.InitializeComponent();
          
            // Two ticks by default, one tick for the Ramp protocol; with Tick 20 that gives 40 or
            // 20.
            this.minRampDuration = primitive.Tick * 2;

            if(stimulatorProtocol == enStimulatorProtocol.Ramp)
            {
                this.minRampDuration = primitive.Tick;
            }

            // ISI and the per-repeat settings only apply with more than one cycle, so with a
            // single cycle the panel is hidden and its toggle is disabled.
            if (this.primitive.Cycles > 1)
            {
                this.numericUpDownISI.Enabled = true;
                this.buttonOpenCloseCyclesUI.Enabled = true;
            }
            else
            {
                this.numericUpDownISI.Enabled = false;
                this.panelCyclesUI.Visible = false;
                this.buttonOpenCloseCyclesUI.Enabled = false;
            }

            // Remembered so OnPrimitiveEvtState re-applies limits only when the range really
            // changes.
            oldRange = primitive.Range;
            // Limits are set before the amplitude value is assigned, because NumericUpDown throws
            // ArgumentOutOfRangeException for a Value outside Minimum..Maximum.
            this.SetRange();
            // Runs before the delta values below are assigned, so their Minimum already admits the
            // primitive's stored negative deltas; the designer leaves those minimums at 0.
            UpdateCycleControlsMinMax();
            this.outputMode = outputMode;

            if (outputMode == enOutputMode.Current)
            {
                // The stored amplitude is 1000 times the shown value; the cast truncates, so a
                // stored 25500 shows as 25.
                this.numericUpDownAmplitude.Value = (int)(primitive.Amplitude * 0.001);
                this.labelAmplitude.Text = "Amplitude [µA]";
                this.labelAmplitudeCycleMod.Text = "Amplitude [µA]";
            }
            else if (outputMode == enOutputMode.Voltage)
            {
                this.numericUpDownAmplitude.Value = (int)(this.primitive.Amplitude * 0.001);
                this.labelAmplitude.Text = "Amplitude [mV]";
                this.labelAmplitudeCycleMod.Text = "Amplitude [mV]";
            }

            this.SetToolStripButtonMarkerImage();

            this.numericUpDownDurationRamp1.Value = primitive.DurationRamp1;
            // A step of one Tick keeps arrow clicks on the tick grid; typed values are snapped in
            // the ValueChanged handlers.
            this.numericUpDownDurationRamp1.Increment = primitive.Tick;
            this.numericUpDownDurationRamp1.Minimum = Math.Max(this.numericUpDownDurationRamp1.Minimum, minRampDuration);
            this.numericUpDownDurationPause.Value = primitive.DurationPause;
            this.numericUpDownDurationPause.Increment = primitive.Tick;
            this.numericUpDownDurationRamp2.Value = primitive.DurationRamp2;
            this.numericUpDownDurationRamp2.Increment = primitive.Tick;
            this.numericUpDownDurationRamp2.Minimum = Math.Max(this.numericUpDownDurationRamp2.Minimum, minRampDuration);

            this.numericUpDownCycles.Value = this.primitive.Cycles;
            // The stored ISI is 1000 times the shown value, which the designer labels in ms.
            this.numericUpDownISI.Value = (decimal)(this.primitive.ISI * 0.001);
            // The ISI step is Tick/1000 truncated, with a floor of 1: Tick 20 gives 0, raised to
            // 1, and Tick 5000 gives 5.
            decimal isiIncrement = (int)(primitive.Tick * 0.001);

            if(isiIncrement < 1)
            {
                isiIncrement = 1;
            }

            this.numericUpDownISI.Increment = isiIncrement;

            if (outputMode == enOutputMode.Voltage)
            {
                this.numericUpDownDeltaAmplitude.Value = (int)(this.primitive.DeltaAmplitude * 0.001);
            }
            else if (outputMode == enOutputMode.Current)
            {
                this.numericUpDownDeltaAmplitude.Value = (int)(this.primitive.DeltaAmplitude * 0.001);
            }
            // Delta durations are shown as stored and step by one Tick, like the base durations.
            this.numericUpDownDeltaDurationRamp1.Value = primitive.DeltaDurationRamp1;
            this.numericUpDownDeltaDurationRamp1.Increment = primitive.Tick;
            this.numericUpDownDeltaDurationPause.Value = primitive.DeltaDurationPause;
            this.numericUpDownDeltaDurationPause.Increment = primitive.Tick;
            this.numericUpDownDeltaDurationRamp2.Value = primitive.DeltaDurationRamp2;
            this.numericUpDownDeltaDurationRamp2.Increment = primitive.Tick;

            primitive.AdjustMarkerSignalDuration();
            // From here on, control changes are written into the primitive.
            this.initializing = false;
        }

        /// <summary>
        /// Set color scheme
        /// </summary>
        /// <param name="panelBackColor">background color of the primitive user panel</param>
        /// <param name="toolbarBackColor">background color of the toolbar in the primitive user panel</param>
        public void SetColorScheme(Color panelBackColor, Color toolbarBackColor)
        {
            this.BackColor = panelBackColor;
            this.toolStrip.BackColor = toolbarBackColor;
        }

        /// <summary>
        /// Handles the primitive's state events: amplitude limits are recomputed only when Range
        /// differs from oldRange, and the marker icon is always refreshed.
        /// </summary>
        private void OnPrimitiveEvtState(PrimitiveBaseCore.StateEventArgs obj)
        {
            // Null when the event's primitive is not a PrimitiveBase.
            int? primitiveRange = (obj.Primitive as PrimitiveBase)?.Range;

            if (primitiveRange != oldRange)
            {
                this.oldRange = ((PrimitiveBase)obj.Primitive).Range;
                this.SetRange();
            }

            this.SetToolStripButtonMarkerImage();
        }

        /// <summary>
        /// Sets amplitude limits to ±Range/1000, truncated; Range 1500000 gives -1500..1500. If
        /// Maximum drops below the current Value, NumericUpDown clamps the Value, which raises
        /// ValueChanged and stores the clamped amplitude once initialization is over.
        /// </summary>
        private void SetRange()
        {
            if (outputMode == enOutputMode.Current)
            {
                this.numericUpDownAmplitude.Maximum = (int)(primitive.Range * 0.001);
                this.numericUpDownAmplitude.Minimum = -this.numericUpDownAmplitude.Maximum;
            }
            else if (outputMode == enOutputMode.Voltage)
            {
                this.numericUpDownAmplitude.Maximum = (int)(primitive.Range * 0.001);
                this.numericUpDownAmplitude.Minimum = -this.numericUpDownAmplitude.Maximum;
            }
        }

        private void OnButtonOpenCloseCyclesUIClick(object sender, EventArgs e)
        {
            // Only toggles visibility; the button is disabled whenever there is a single cycle.
            this.panelCyclesUI.Visible = !this.panelCyclesUI.Visible;
        }

        private void OnAmplitudeValueChanged(object sender, EventArgs e)
        {
            // Writes the shown value times 1000, the inverse of the scaling used in the
            // constructor.
            if (!this.initializing)
            {
                if (this.outputMode == enOutputMode.Voltage)
                {
                    this.primitive.Amplitude = (int)(this.numericUpDownAmplitude.Value * 1000);
                }
                else if (this.outputMode == enOutputMode.Current)
                {
                    this.primitive.Amplitude = (int)(this.numericUpDownAmplitude.Value * 1000);
                }
            }
        }

        /// <summary>
        /// Snaps a duration to the nearest multiple of Tick, rounding halves away from zero, then
        /// clamps it to the maximum and afterwards to the minimum, so the minimum wins if the two
        /// cross. With Tick 20, 130 gives 6.5, which rounds to 7 and returns 140, while 129 returns
        /// 120.
        /// </summary>
        private long RoundDurationOnTick(decimal duration, decimal minimum, decimal maximum)
        {
            long roundDuration = (long)(Math.Round(duration / (decimal)primitive.Tick, MidpointRounding.AwayFromZero) * (decimal)primitive.Tick);

            if((decimal)roundDuration > maximum)
            {
                roundDuration = (long)maximum;
            }

            if((decimal)roundDuration < minimum)
            {
                roundDuration = (long)minimum;
            }

            return roundDuration;
        }

        /// <summary>
        /// Works in two passes: an off-grid value is replaced by the snapped one, which raises
        /// ValueChanged again, and that second pass finds the value equal and stores it. The
        /// primitive therefore only ever receives on-grid durations. Limits are then recomputed,
        /// because this duration bounds the cycle count and the delta minimum.
        /// </summary>
        private void OnDurationRamp1ValueChanged(object sender, EventArgs e)
        {
            if (!this.initializing)
            {
                long roundedDuration = RoundDurationOnTick(this.numericUpDownDurationRamp1.Value, this.numericUpDownDurationRamp1.Minimum, this.numericUpDownDurationRamp1.Maximum);

                if(roundedDuration != (long)this.numericUpDownDurationRamp1.Value)
                {
                    this.numericUpDownDurationRamp1.Value = (decimal)roundedDuration;
                }
                else
                {
                    this.primitive.DurationRamp1 = (long)this.numericUpDownDurationRamp1.Value;
                    this.UpdateCycleControlsMinMax();
                    this.primitive.AdjustMarkerSignalDuration();
                }
            }
        }

        /// <summary>
        /// Same two-pass snapping as OnDurationRamp1ValueChanged; the pause's own minimum can be 0.
        /// </summary>
        private void OnDurationPauseValueChanged(object sender, EventArgs e)
        {
            if (!this.initializing)
            {
                long roundedDuration = RoundDurationOnTick(this.numericUpDownDurationPause.Value, this.numericUpDownDurationPause.Minimum, this.numericUpDownDurationPause.Maximum);

                if (roundedDuration != (long)this.numericUpDownDurationPause.Value)
                {
                    this.numericUpDownDurationPause.Value = (decimal)roundedDuration;
                }
                else
                {
                    this.primitive.DurationPause = (long)this.numericUpDownDurationPause.Value;
                    this.UpdateCycleControlsMinMax();
                    this.primitive.AdjustMarkerSignalDuration();
                }
            }
        }

        /// <summary>
        /// Same two-pass snapping as OnDurationRamp1ValueChanged.
        /// </summary>
        private void OnDurationRamp2ValueChanged(object sender, EventArgs e)
        {
            if (!this.initializing)
            {
                long roundedDuration = RoundDurationOnTick(this.numericUpDownDurationRamp2.Value, this.numericUpDownDurationRamp2.Minimum, this.numericUpDownDurationRamp2.Maximum);

                if (roundedDuration != (long)this.numericUpDownDurationRamp2.Value)
                {
                    this.numericUpDownDurationRamp2.Value = (decimal)roundedDuration;
                }
                else
                {
                    this.primitive.DurationRamp2 = (long)this.numericUpDownDurationRamp2.Value;
                    this.UpdateCycleControlsMinMax();
                    this.primitive.AdjustMarkerSignalDuration();
                }
            }
        }

        private void OnISIValueChanged(object sender, EventArgs e)
        {
            if (!this.initializing)
            {
                // Stores the shown ISI times 1000.
                this.primitive.ISI = (long)(this.numericUpDownISI.Value * 1000);
            }
        }

        /// <summary>
        /// A change in Cycles also changes the duration minimums, the delta minimums and the ISI
        /// and panel availability, since all of them depend on the repeat count.
        /// </summary>
        private void OnCyclesValueChanged(object sender, EventArgs e)
        {
            if (!this.initializing)
            {
                this.primitive.Cycles = (int)this.numericUpDownCycles.Value;

                if (this.primitive.Cycles > 1)
                {
                    this.numericUpDownISI.Enabled = true;
                    this.buttonOpenCloseCyclesUI.Enabled = true;
                }
                else
                {
                    this.numericUpDownISI.Enabled = false;
                    this.panelCyclesUI.Visible = false;
                    this.buttonOpenCloseCyclesUI.Enabled = false;
                }

                this.UpdateCycleControlsMinMax();
                this.primitive.AdjustMarkerSignalDuration();
            }
        }

        private void OnDeltaAmplitudeValueChanged(object sender, EventArgs e)
        {
            if (!this.initializing)
            {
                // Stores the shown delta times 1000, matching the base amplitude's scaling.
                if (this.outputMode == enOutputMode.Voltage)
                {
                    this.primitive.DeltaAmplitude = (int)(this.numericUpDownDeltaAmplitude.Value * 1000);
                }
                else if (this.outputMode == enOutputMode.Current)
                {
                    this.primitive.DeltaAmplitude = (int)(this.numericUpDownDeltaAmplitude.Value * 1000);
                }
            }
        }

        /// <summary>
        /// Same two-pass snapping as the base durations; the snapped delta is stored in the
        /// primitive.
        /// </summary>
        private void OnDeltaDurationRamp1ValueChanged(object sender, EventArgs e)
        {
            if (!this.initializing)
            {
                long roundedDuration = RoundDurationOnTick(this.numericUpDownDeltaDurationRamp1.Value, this.numericUpDownDeltaDurationRamp1.Minimum, this.numericUpDownDeltaDurationRamp1.Maximum);

                if (roundedDuration != (long)this.numericUpDownDeltaDurationRamp1.Value)
                {
                    this.numericUpDownDeltaDurationRamp1.Value = (decimal)roundedDuration;
                }
                else
                {
                    this.primitive.DeltaDurationRamp1 = (long)this.numericUpDownDeltaDurationRamp1.Value;
                }
            }
        }

        /// <summary>
        /// Same two-pass snapping as OnDeltaDurationRamp1ValueChanged.
        /// </summary>
        private void OnDeltaDurationPauseValueChanged(object sender, EventArgs e)
        {
            if (!this.initializing)
            {
                long roundedDuration = RoundDurationOnTick(this.numericUpDownDeltaDurationPause.Value, this.numericUpDownDeltaDurationPause.Minimum, this.numericUpDownDeltaDurationPause.Maximum);

                if (roundedDuration != (long)this.numericUpDownDeltaDurationPause.Value)
                {
                    this.numericUpDownDeltaDurationPause.Value = (decimal)roundedDuration;
                }
                else
                {
                    this.primitive.DeltaDurationPause = (long)this.numericUpDownDeltaDurationPause.Value;
                }
            }
        }

        /// <summary>
        /// Same two-pass snapping as OnDeltaDurationRamp1ValueChanged.
        /// </summary>
        private void OnDeltaDurationRamp2ValueChanged(object sender, EventArgs e)
        {
            if (!this.initializing)
            {
                long roundedDuration = RoundDurationOnTick(this.numericUpDownDeltaDurationRamp2.Value, this.numericUpDownDeltaDurationRamp2.Minimum, this.numericUpDownDeltaDurationRamp2.Maximum);

                if (roundedDuration != (long)this.numericUpDownDeltaDurationRamp2.Value)
                {
                    this.numericUpDownDeltaDurationRamp2.Value = (decimal)roundedDuration;
                }
                else
                {
                    this.primitive.DeltaDurationRamp2 = (long)this.numericUpDownDeltaDurationRamp2.Value;
                }
            }
        }

        /// <summary>
        /// Hands the edited primitive to subscribers; does nothing when there are none.
        /// </summary>
        private void OnToolStripSaveAsDefaultClick(object sender, EventArgs e)
        {
            if (this.EvtSetDefault != null)
            {
                this.EvtSetDefault(primitive);
            }
        }

        private void OnToolBarMarkerClick(object sender, EventArgs e)
        {
            // The icon is not refreshed here; SetToolStripButtonMarkerImage runs on the
            // primitive's next state event.
            this.primitive.ShowDlgSyncSignalDefinition();
        }

        /// <summary>
        /// Shows the check icon when MarkerSignal is true and the strikethrough icon otherwise.
        /// </summary>
        private void SetToolStripButtonMarkerImage()
        {
            if (this.primitive.MarkerSignal == true)
            {
                this.toolStripButtonMarker.Image = global::Branelor.StimulationTool.Properties.Resources.marker_check;
            }
            else
            {
                this.toolStripButtonMarker.Image = global::Branelor.StimulationTool.Properties.Resources.marker_strikethrough;
            }
        }

        /// <summary>
        /// Recomputes the limits that tie base durations, deltas and cycles together, so that after
        /// Cycles repeats a shrinking duration stays at or above minRampDuration. It is called in
        /// the constructor and after every change to a duration or to the cycle count.
        /// </summary>
        private void UpdateCycleControlsMinMax()
        {
            if (primitive.DeltaDurationRamp1 >= 0)
            {
                this.numericUpDownDurationRamp1.Minimum = minRampDuration;
            }
            else
            {
                // With a negative delta, the base duration must cover Cycles steps plus the floor:
                // with minRampDuration 40, delta -20 and 5 cycles, the minimum is 5*20+40 = 140.
                this.numericUpDownDurationRamp1.Minimum = -1 * primitive.Cycles * primitive.DeltaDurationRamp1 + minRampDuration;
            }

            if (primitive.DeltaDurationPause >= 0)
            {
                // The pause may be 0 while its delta is non-negative; a negative delta raises its
                // minimum the same way as for the ramps.
                this.numericUpDownDurationPause.Minimum = 0;
            }
            else
            {
                this.numericUpDownDurationPause.Minimum = -1 * primitive.Cycles * primitive.DeltaDurationPause + minRampDuration;
            }

            if (primitive.DeltaDurationRamp2 >= 0)
            {
                this.numericUpDownDurationRamp2.Minimum = minRampDuration;
            }
            else
            {
                this.numericUpDownDurationRamp2.Minimum = -1 * primitive.Cycles * primitive.DeltaDurationRamp2 + minRampDuration;
            }

            if (primitive.DeltaDurationRamp1 >= 0 && primitive.DeltaDurationPause >= 0 && primitive.DeltaDurationRamp2 >= 0)
            {
                // No duration shrinks over the repeats, so only the fixed cap applies.
                this.numericUpDownCycles.Maximum = maxCycles;
            }
            else
            {
                // Each non-zero delta bounds the cycle count by how many steps fit between its
                // duration and minRampDuration, and a zero delta leaves maxCycles. DurationRamp1
                // 240, floor 40 and delta -20 give 200/20 = 10 cycles.
                long upperBoundRamp1 = maxCycles;

                if (primitive.DeltaDurationRamp1 != 0)
                {
                    upperBoundRamp1 = Math.Abs((primitive.DurationRamp1 - this.minRampDuration) / this.primitive.DeltaDurationRamp1);
                }

                long upperBoundPause = maxCycles;

                if (primitive.DeltaDurationPause != 0)
                {
                    upperBoundPause = Math.Abs((primitive.DurationPause - this.minRampDuration) / this.primitive.DeltaDurationPause);
                }

                long upperBoundRamp2 = maxCycles;

                if (primitive.DeltaDurationRamp2 != 0)
                {
                    upperBoundRamp2 = Math.Abs((primitive.DurationRamp2 - this.minRampDuration) / this.primitive.DeltaDurationRamp2);
                }

                // The smallest bound wins, and it is kept at least 1 to match the control's
                // Minimum of 1.
                this.numericUpDownCycles.Maximum = Math.Max(1, Math.Min(upperBoundRamp1, Math.Min(upperBoundPause, upperBoundRamp2)));
            }

            // The most negative delta allowed is the whole room above the floor for one cycle, or
            // that room divided by Cycles for more. Duration 240, floor 40 and 3 cycles give
            // -200/3 = -66.
            long min_dr1 = -1 * (primitive.DurationRamp1 - minRampDuration);
            long min_dd = -1 * (primitive.DurationPause - minRampDuration);
            long min_dr2 = -1 * (primitive.DurationRamp2 - minRampDuration);
            if (primitive.Cycles > 1)
            {
                min_dr1 = -1 * (primitive.DurationRamp1 - minRampDuration) / primitive.Cycles;
                min_dd = -1 * (primitive.DurationPause - minRampDuration) / primitive.Cycles;
                min_dr2 = -1 * (primitive.DurationRamp2 - minRampDuration) / primitive.Cycles;
            }
            // Integer division truncates toward zero, so with Tick 20, -66 becomes -3*20 = -60, a
            // limit on the tick grid that stays inside the allowed room.
            min_dr1 = min_dr1 / primitive.Tick * primitive.Tick;
            min_dd = min_dd / primitive.Tick * primitive.Tick;
            min_dr2 = min_dr2 / primitive.Tick * primitive.Tick;
            // Capped at 0, so a duration already at or below the floor cannot force a positive
            // minimum delta.
            this.numericUpDownDeltaDurationRamp1.Minimum = Math.Min(min_dr1, 0);
            this.numericUpDownDeltaDurationPause.Minimum = Math.Min(min_dd, 0);
            this.numericUpDownDeltaDurationRamp2.Minimum = Math.Min(min_dr2, 0);


        }

        /// <summary>
        /// The last Range applied to the amplitude limits by SetRange.
        /// </summary>
        int oldRange;
        /// <summary>
        /// Reading Value on a NumericUpDown commits text the user typed but has not confirmed yet,
        /// raising ValueChanged if the value changed. Calling this therefore pushes pending edits
        /// through the handlers into the primitive; foo only receives the reads.
        /// </summary>
        internal void UpdateInputControlValues()
        {
            decimal foo;

            foo = this.numericUpDownAmplitude.Value;

            foo = this.numericUpDownCycles.Value;

            foo = this.numericUpDownDeltaAmplitude.Value;

            foo = this.numericUpDownDeltaDurationPause.Value;

            foo = this.numericUpDownDeltaDurationRamp1.Value;

            foo = this.numericUpDownDeltaDurationRamp2.Value;

            foo = this.numericUpDownDurationPause.Value;

            foo = this.numericUpDownDurationRamp1.Value;

            foo = this.numericUpDownDurationRamp2.Value;

            foo = this.numericUpDownISI.Value;
        }

        /// <summary>
        /// Signature for EvtSetDefault subscribers, which receive this panel's primitive.
        /// </summary>
        public delegate void SetDefaultEventHandler(PrimitiveBaseCore primitive);
        /// <summary>
        /// Raised by the save-as-default toolbar button.
        /// </summary>
        public event SetDefaultEventHandler EvtSetDefault;
    }
}
