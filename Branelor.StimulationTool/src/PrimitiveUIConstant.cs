/*
 * Binds one PrimitiveConstant to a panel of spin boxes: one box for amplitude, and five boxes for
 * duration in hours, minutes, seconds, milliseconds and microseconds. The ValueChanged handlers
 * push edits into the primitive. Duration edits are rounded to the primitive's Tick, summed into
 * microseconds, stored, and shown again through UpdateControls. The primitive's EvtState event
 * refreshes the amplitude limits and the marker image. The initializing and update flags stop
 * handlers from writing back while the code itself is setting box values.
 */
using Branelor.StimulationTool.Properties;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using static Branelor.StimulationTool.PrimitiveBaseCore;

namespace Branelor.StimulationTool
{
    public partial class PrimitiveUIConstant : UserControl
    {
        public delegate void SetDefaultEventHandler(PrimitiveBaseCore primitive);

        /// <summary>
        /// Raised with the edited primitive when the save button is clicked; nothing happens if no
        /// handler is attached.
        /// </summary>
        public event SetDefaultEventHandler EvtSetDefault;

        private enOutputMode outputMode;

        private enStimulatorProtocol stimulatorProtocol;

        /// <summary>
        /// Shortest allowed duration in microseconds: one Tick, or two Ticks under the Ramp
        /// protocol.
        /// </summary>
        private long minDuration;

        private PrimitiveConstant primitive;

        /// <summary>
        /// True while the constructor fills the boxes, so the ValueChanged handlers do not write
        /// those values back into the primitive.
        /// </summary>
        private bool initializing;

        /// <summary>
        /// Last range applied to the amplitude box, kept so unchanged ranges do not reset its
        /// limits.
        /// </summary>
        private int oldRange;

        /// <summary>
        /// Cleared by UpdateControls while it sets the five duration boxes one at a time, so
        /// OnDurationValueChanged never sums a half-updated set.
        /// </summary>
        private bool update = true;

        public PrimitiveUIConstant(PrimitiveConstant primitive, enOutputMode outputMode, enStimulatorProtocol stimulatorProtocol)
        {
            initializing = true;
            this.primitive = primitive;
            primitive.EvtState += OnPrimitiveEvtState;
            InitializeComponent();
            minDuration = primitive.Tick;
            if (stimulatorProtocol == enStimulatorProtocol.Ramp)
            {
                minDuration = 2L * primitive.Tick;
            }

            SetToolStripButtonMarkerImage();
            oldRange = primitive.Range;
            // Limits are set before the amplitude value, because NumericUpDown rejects a Value
            // outside Minimum and Maximum.
            SetRange();
            this.outputMode = outputMode;
            if (outputMode == enOutputMode.Current)
            {
                // The stored amplitude is 1000 times the displayed unit and is truncated toward
                // zero, e.g. 2500 shows as 2 and -2500 as -2.
                numericUpDownAmplitude.Value = (int)(primitive.Amplitude * 0.001);
                labelAmplitude.Text = "Amplitude [µA]";
            }
            else if (outputMode == enOutputMode.Voltage)
            {
                numericUpDownAmplitude.Value = (int)(primitive.Amplitude * 0.001);
                labelAmplitude.Text = "Amplitude [mV]";
            }

            this.stimulatorProtocol = stimulatorProtocol;
            numericUpDownMicroSeconds.Increment = primitive.Tick;
            primitive.AdjustMarkerSignalDuration();
            UpdateControls(primitive.Length);
            initializing = false;
        }

        public void SetColorScheme(Color panelBackColor, Color toolbarBackColor)
        {
            BackColor = panelBackColor;
            toolStrip.BackColor = toolbarBackColor;
        }

        private void OnPrimitiveEvtState(StateEventArgs obj)
        {
            int? range = (obj.Primitive as PrimitiveBase)?.Range;
            int previousRange = oldRange;
            // Limits are reset only when the reported range differs from oldRange; the marker
            // image is refreshed on every state event.
            if (!(range.GetValueOrDefault() == previousRange & range.HasValue))
            {
                oldRange = ((PrimitiveBase)obj.Primitive).Range;
                SetRange();
            }

            SetToolStripButtonMarkerImage();
        }

        private void SetRange()
        {
            if (outputMode == enOutputMode.Current)
            {
                // Range 3500 gives limits -3 to 3. A current value outside them is clamped by
                // NumericUpDown, and the ValueChanged this raises writes the clamped amplitude
                // back.
                numericUpDownAmplitude.Maximum = (int)(primitive.Range * 0.001);
                numericUpDownAmplitude.Minimum = -numericUpDownAmplitude.Maximum;
            }
            else if (outputMode == enOutputMode.Voltage)
            {
                numericUpDownAmplitude.Maximum = (int)(primitive.Range * 0.001);
                numericUpDownAmplitude.Minimum = -numericUpDownAmplitude.Maximum;
            }
        }

        private void OnAmplitudeValueChanged(object sender, EventArgs e)
        {
            if (!initializing)
            {
                if (outputMode == enOutputMode.Voltage)
                {
                    // A displayed 3 stores 3000; output modes other than Voltage and Current write
                    // nothing.
                    primitive.Amplitude = (int)(numericUpDownAmplitude.Value * 1000M);
                }
                else if (outputMode == enOutputMode.Current)
                {
                    primitive.Amplitude = (int)(numericUpDownAmplitude.Value * 1000M);
                }
            }
        }

        private void UpdateControls(long duration)
        {
            update = false;
            // E.g. 3,723,004,005 µs splits into 1 h, 2 min, 3 s, 4 ms and 5 µs.
            numericUpDownMicroSeconds.Value = duration % 1000;
            duration /= 1000;
            numericUpDownMilliSeconds.Value = duration % 1000;
            duration /= 1000;
            numericUpDownSeconds.Value = duration % 60;
            duration /= 60;
            numericUpDownMinutes.Value = duration % 60;
            duration /= 60;
            numericUpDownHours.Value = duration;
            update = true;
        }

        private void OnDurationValueChanged(object sender, EventArgs e)
        {
            if (!initializing)
            {
                long roundedMicroSeconds = RoundDurationOnTick(numericUpDownMicroSeconds.Value, numericUpDownMicroSeconds.Minimum, numericUpDownMicroSeconds.Maximum);
                // Setting the rounded value raises ValueChanged again, and that nested call
                // continues with the rounded value, so this call stops.
                if (roundedMicroSeconds != (long)numericUpDownMicroSeconds.Value)
                {
                    numericUpDownMicroSeconds.Value = roundedMicroSeconds;
                    return;
                }

                if (update)
                {
                    long duration = (long)numericUpDownMicroSeconds.Value;
                    duration += 1000 * (long)numericUpDownMilliSeconds.Value;
                    duration += 1000000 * (long)numericUpDownSeconds.Value;
                    duration += 60000000 * (long)numericUpDownMinutes.Value;
                    duration += 3600000000L * (long)numericUpDownHours.Value;
                    // The total is below minDuration, so the microsecond box is too; raising its
                    // Minimum clamps it up, and the nested ValueChanged stores the corrected
                    // total.
                    if (duration < minDuration && (long)numericUpDownMicroSeconds.Minimum != minDuration)
                    {
                        numericUpDownMicroSeconds.Minimum = minDuration;
                        return;
                    }

                    // Below 1 ms the microsecond box alone holds the duration, so its floor is
                    // minDuration; from 1 ms up it may read 0, as in 1 ms 0 µs.
                    if (duration < 1000 && (long)numericUpDownMicroSeconds.Minimum != minDuration)
                    {
                        numericUpDownMicroSeconds.Minimum = minDuration;
                    }
                    else if (duration >= 1000 && (long)numericUpDownMicroSeconds.Minimum != 0L)
                    {
                        numericUpDownMicroSeconds.Minimum = 0m;
                    }

                    primitive.Length = duration;
                    // Redisplaying carries overflow: seconds spun to their Maximum of 60 show as 1
                    // min 0 s, and 1000 ms shows as 1 s.
                    UpdateControls(primitive.Length);
                    primitive.AdjustMarkerSignalDuration();
                }
            }
        }

        private long RoundDurationOnTick(decimal duration, decimal minimum, decimal maximum)
        {
            // Tick must be nonzero. The value is rounded to the nearest multiple of Tick, halves
            // away from zero, then clamped: with Tick 20, 30 becomes 40; with Tick 600, 900
            // becomes 1200, clamped to the Maximum 1000.
            long rounded = (long)(Math.Round(duration / (decimal)primitive.Tick, MidpointRounding.AwayFromZero) * (decimal)primitive.Tick);
            if (rounded > maximum)
            {
                rounded = (long)maximum;
            }

            if (rounded < minimum)
            {
                rounded = (long)minimum;
            }

            return rounded;
        }

        private void OnToolStripSaveAsDefaultClick(object sender, EventArgs e)
        {
            if (this.EvtSetDefault != null)
            {
                this.EvtSetDefault(primitive);
            }
        }

        private void OnToolBarMarkerClick(object sender, EventArgs e)
        {
            // The button image is not changed here; it is refreshed only in the constructor and
            // OnPrimitiveEvtState.
            primitive.ShowDlgSyncSignalDefinition();
        }

        private void SetToolStripButtonMarkerImage()
        {
            if (primitive.MarkerSignal)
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
            // Reading NumericUpDown.Value parses text the user typed but has not committed, so
            // pending edits raise ValueChanged and reach the primitive.
            _ = numericUpDownAmplitude.Value;
            _ = numericUpDownHours.Value;
            _ = numericUpDownMicroSeconds.Value;
            _ = numericUpDownMilliSeconds.Value;
            _ = numericUpDownMinutes.Value;
            _ = numericUpDownSeconds.Value;
        }
    }
}
