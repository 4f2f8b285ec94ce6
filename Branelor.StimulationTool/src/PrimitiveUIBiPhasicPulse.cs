/*
 * Binds a two-phase pulse primitive to a panel of numeric inputs, converting between display units
 * and the primitive's stored values in both directions. The constructor loads the primitive into
 * the controls while a flag holds the ValueChanged handlers back. After that, each handler writes
 * its control's value into the primitive. Duration handlers first snap the value to the
 * primitive's Tick and then recompute the coupled limits on durations, decrements and cycle count.
 * State events from the primitive refresh the amplitude limits and the marker button image.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Branelor.StimulationTool.Properties;

namespace Branelor.StimulationTool
{
  public class PrimitiveUIBiPhasicPulse : UserControl
  {
    /// <summary>
    /// Chosen once in the constructor; every amplitude conversion and label branches on it, and
    /// modes other than current or voltage leave amplitudes untouched.
    /// </summary>
    private enOutputMode outputMode;
    private enStimulatorProtocol stimulatorProtocol;
    private const int maxCycles = 10000;
    /// <summary>
    /// Smallest allowed phase duration: one Tick, or two Ticks when the protocol is Ramp; the
    /// duration minimums and the decrement limits are built from it.
    /// </summary>
    private long minPulseDuration;
    private PrimitiveBiPhasicPulse primitive;
    /// <summary>
    /// True only while the constructor fills the controls, so that their ValueChanged handlers do
    /// not write half-loaded values back into the primitive.
    /// </summary>
    private bool initializing;
    /// <summary>
    /// Last range seen, so that state events re-apply amplitude limits only when the range actually
    /// changes.
    /// </summary>
    private int oldRange;
    private IContainer components;
    private Button buttonOpenCloseCyclesUI;
    private ToolTip toolTip1;
    private NumericUpDown numericUpDownDeltaAmplitudePulse1;
    private Label labelDurationCycleMod;
    private NumericUpDown numericUpDownDeltaDurationPulse2;
    private Label labelAmplitudeCycleMod;
    private NumericUpDown numericUpDownDeltaDurationPulse1;
    private Panel panelCyclesUI;
    private NumericUpDown numericUpDownDeltaDurationPause;
    private NumericUpDown numericUpDownDurationPulse2;
    private NumericUpDown numericUpDownAmplitudePulse1;
    private Label labelAmplitude;
    private Label labelDuration;
    private Label labelISI;
    private Label labelCycles;
    private NumericUpDown numericUpDownISI;
    private NumericUpDown numericUpDownCycles;
    private NumericUpDown numericUpDownDurationPause;
    private NumericUpDown numericUpDownDurationPulse1;
    private NumericUpDown numericUpDownAmplitudePulse2;
    private NumericUpDown numericUpDownDeltaAmplitudePulse2;
    private ToolStrip toolStrip;
    private ToolStripButton toolStripButtonSaveAsDefault;
    private ToolStripButton toolStripButtonMarker;

    /// <summary>
    /// Raised by the save-as-default toolbar button with this panel's primitive; nothing happens
    /// when no handler is attached.
    /// </summary>
    public event PrimitiveUIBiPhasicPulse.SetDefaultEventHandler EvtSetDefault;

    public PrimitiveUIBiPhasicPulse(PrimitiveBiPhasicPulse primitive, enOutputMode outputMode, enStimulatorProtocol stimulatorProtocol)
    {
      // Set before InitializeComponent, because the designer code already assigns values that fire
      // ValueChanged.
      this.initializing = true;
      this.primitive = primitive;
      primitive.EvtState += new Action<PrimitiveBaseCore.StateEventArgs>(this.OnPrimitiveEvtState);
      this.InitializeComponent();
      // Must be set before UpdateCycleControlsMinMax, which builds every minimum from it.
      this.minPulseDuration = primitive.Tick;
      if (stimulatorProtocol == enStimulatorProtocol.Ramp)
        this.minPulseDuration = 2L * primitive.Tick;
      // A single cycle has no inter-pulse interval or per-repeat changes, so the ISI input and the
      // advanced panel are disabled and the panel is hidden.
      if (primitive.Cycles > 1)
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
      this.oldRange = primitive.Range;
      // Amplitude limits come before amplitude values, because NumericUpDown rejects a Value
      // outside Minimum..Maximum.
      this.SetRange();
      this.UpdateCycleControlsMinMax();
      this.outputMode = outputMode;
      if (outputMode == enOutputMode.Current)
      {
        // The primitive keeps amplitudes at 1000 times the displayed unit; the cast truncates
        // toward zero, so 1500 shows as 1 and -1500 as -1.
        this.numericUpDownAmplitudePulse1.Value = (Decimal) (int) (primitive.AmplitudePulse1 * 0.001);
        this.numericUpDownAmplitudePulse2.Value = (Decimal) (int) (primitive.AmplitudePulse2 * 0.001);
        this.labelAmplitude.Text = "Amplitude [µA]";
        this.labelAmplitudeCycleMod.Text = "Amplitude [µA]";
      }
      else if (outputMode == enOutputMode.Voltage)
      {
        this.numericUpDownAmplitudePulse1.Value = (Decimal) (int) (primitive.AmplitudePulse1 * 0.001);
        this.numericUpDownAmplitudePulse2.Value = (Decimal) (int) (primitive.AmplitudePulse2 * 0.001);
        this.labelAmplitude.Text = "Amplitude [mV]";
        this.labelAmplitudeCycleMod.Text = "Amplitude [mV]";
      }
      this.stimulatorProtocol = stimulatorProtocol;
      this.numericUpDownDurationPulse1.Value = (Decimal) primitive.DurationPulse1;
      // Arrow steps move the duration by one Tick, so values entered with the arrows stay on the
      // device's time grid without rounding.
      this.numericUpDownDurationPulse1.Increment = (Decimal) primitive.Tick;
      this.numericUpDownDurationPulse1.Minimum = Math.Max(this.numericUpDownDurationPulse1.Minimum, (Decimal) this.minPulseDuration);
      this.numericUpDownDurationPause.Value = (Decimal) primitive.DurationPause;
      this.numericUpDownDurationPause.Increment = (Decimal) primitive.Tick;
      this.numericUpDownDurationPulse2.Value = (Decimal) primitive.DurationPulse2;
      this.numericUpDownDurationPulse2.Increment = (Decimal) primitive.Tick;
      this.numericUpDownDurationPulse2.Minimum = Math.Max(this.numericUpDownDurationPulse2.Minimum, (Decimal) this.minPulseDuration);
      this.numericUpDownCycles.Value = (Decimal) primitive.Cycles;
      // ISI is stored at 1000 times the displayed ms value, so the display divides by 1000.
      this.numericUpDownISI.Value = (Decimal) (primitive.ISI * 0.001);
      // The ISI step is one Tick expressed in the display unit, but never below 1; for example, a
      // Tick of 20 gives 0.02, which truncates to 0 and is raised to 1.
      int isiIncrement = (int) (primitive.Tick * 0.001);
      if (isiIncrement < 1)
        isiIncrement = 1;
      this.numericUpDownISI.Increment = (Decimal) isiIncrement;
      if (outputMode == enOutputMode.Voltage)
      {
        this.numericUpDownDeltaAmplitudePulse1.Value = (Decimal) (int) (primitive.DeltaAmplitudePulse1 * 0.001);
        this.numericUpDownDeltaAmplitudePulse2.Value = (Decimal) (int) (primitive.DeltaAmplitudePulse2 * 0.001);
      }
      else if (outputMode == enOutputMode.Current)
      {
        this.numericUpDownDeltaAmplitudePulse1.Value = (Decimal) (int) (primitive.DeltaAmplitudePulse1 * 0.001);
        this.numericUpDownDeltaAmplitudePulse2.Value = (Decimal) (int) (primitive.DeltaAmplitudePulse2 * 0.001);
      }
      this.numericUpDownDeltaDurationPulse1.Value = (Decimal) primitive.DeltaDurationPulse1;
      this.numericUpDownDeltaDurationPulse1.Increment = (Decimal) primitive.Tick;
      this.numericUpDownDeltaDurationPulse2.Value = (Decimal) primitive.DeltaDurationPulse2;
      this.numericUpDownDeltaDurationPulse2.Increment = (Decimal) primitive.Tick;
      this.numericUpDownDeltaDurationPause.Value = (Decimal) primitive.DeltaDurationPause;
      this.numericUpDownDeltaDurationPause.Increment = (Decimal) primitive.Tick;
      this.SetToolStripButtonMarkerImage();
      // Called once all values are loaded, the same way the duration and cycle handlers call it
      // after every change.
      primitive.AdjustMarkerSignalDuration();
      this.initializing = false;
    }

    public void SetColorScheme(Color panelBackColor, Color toolbarBackColor)
    {
      this.BackColor = panelBackColor;
      this.toolStrip.BackColor = toolbarBackColor;
    }

    private void OnPrimitiveEvtState(PrimitiveBaseCore.StateEventArgs obj)
    {
      // Null when the event's primitive is not a PrimitiveBase; the range is re-read only when it
      // differs from oldRange.
      int? newRange = (obj.Primitive as PrimitiveBase)?.Range;
      int currentRange = this.oldRange;
      if (!(newRange.GetValueOrDefault() == currentRange & newRange.HasValue))
      {
        this.oldRange = ((PrimitiveBase) obj.Primitive).Range;
        this.SetRange();
      }
      // Runs on every state event, so marker changes made elsewhere, for example in the marker
      // dialog, show up here.
      this.SetToolStripButtonMarkerImage();
    }

    /// <summary>
    /// Gives both amplitude inputs the same symmetric limits of ±Range/1000 (truncated), so either
    /// phase can take either polarity up to the range.
    /// </summary>
    private void SetRange()
    {
      if (this.outputMode == enOutputMode.Current)
      {
        this.numericUpDownAmplitudePulse1.Maximum = (Decimal) (int) (this.primitive.Range * 0.001);
        this.numericUpDownAmplitudePulse1.Minimum = -this.numericUpDownAmplitudePulse1.Maximum;
        this.numericUpDownAmplitudePulse2.Maximum = this.numericUpDownAmplitudePulse1.Maximum;
        this.numericUpDownAmplitudePulse2.Minimum = -this.numericUpDownAmplitudePulse1.Maximum;
      }
      else
      {
        if (this.outputMode != enOutputMode.Voltage)
          return;
        this.numericUpDownAmplitudePulse1.Maximum = (Decimal) (int) (this.primitive.Range * 0.001);
        this.numericUpDownAmplitudePulse1.Minimum = -this.numericUpDownAmplitudePulse1.Maximum;
        this.numericUpDownAmplitudePulse2.Maximum = this.numericUpDownAmplitudePulse1.Maximum;
        this.numericUpDownAmplitudePulse2.Minimum = -this.numericUpDownAmplitudePulse1.Maximum;
      }
    }

    private void OnAmplitudePulse1ValueChanged(object sender, EventArgs e)
    {
      if (this.initializing)
        return;
      // Converts the displayed value back to the stored scale (×1000), the inverse of the
      // constructor's conversion; digits lost to truncation on load are not recovered.
      if (this.outputMode == enOutputMode.Voltage)
        this.primitive.AmplitudePulse1 = (int) (this.numericUpDownAmplitudePulse1.Value * 1000M);
      else
      {
        if (this.outputMode != enOutputMode.Current)
          return;
        this.primitive.AmplitudePulse1 = (int) (this.numericUpDownAmplitudePulse1.Value * 1000M);
      }
    }

    private void OnAmplitudePulse2ValueChanged(object sender, EventArgs e)
    {
      if (this.initializing)
        return;
      if (this.outputMode == enOutputMode.Voltage)
        this.primitive.AmplitudePulse2 = (int) (this.numericUpDownAmplitudePulse2.Value * 1000M);
      else
      {
        if (this.outputMode != enOutputMode.Current)
          return;
        this.primitive.AmplitudePulse2 = (int) (this.numericUpDownAmplitudePulse2.Value * 1000M);
      }
    }

    /// <summary>
    /// Rounds to the nearest multiple of Tick, with halves rounded away from zero, and then clamps
    /// to the control's limits. For example, with a Tick of 20, 50 becomes 2.5 ticks, which rounds
    /// to 3, giving 60; 30 becomes 1.5 ticks, giving 40.
    /// </summary>
    private long RoundDurationOnTick(Decimal duration, Decimal minimum, Decimal maximum)
    {
      long roundedDuration = (long) (Math.Round(duration / (Decimal) this.primitive.Tick, MidpointRounding.AwayFromZero) * (Decimal) this.primitive.Tick);
      if ((Decimal) roundedDuration > maximum)
        roundedDuration = (long) maximum;
      if ((Decimal) roundedDuration < minimum)
        roundedDuration = (long) minimum;
      return roundedDuration;
    }

    private void OnDurationPulse1ValueChanged(object sender, EventArgs e)
    {
      if (this.initializing)
        return;
      long roundedDuration = this.RoundDurationOnTick(this.numericUpDownDurationPulse1.Value, this.numericUpDownDurationPulse1.Minimum, this.numericUpDownDurationPulse1.Maximum);
      // When rounding changes the value, the handler only writes the rounded value back. That
      // assignment fires ValueChanged again, and on the second pass the value already matches, so
      // the primitive is updated exactly once with a value on the Tick grid.
      if (roundedDuration != (long) this.numericUpDownDurationPulse1.Value)
      {
        this.numericUpDownDurationPulse1.Value = (Decimal) roundedDuration;
      }
      else
      {
        this.primitive.DurationPulse1 = (long) this.numericUpDownDurationPulse1.Value;
        // Changing a duration changes how many cycles a negative decrement allows and how far the
        // decrements may go, so all the coupled limits are recomputed.
        this.UpdateCycleControlsMinMax();
        this.primitive.AdjustMarkerSignalDuration();
      }
    }

    private void OnDurationPulse2ValueChanged(object sender, EventArgs e)
    {
      if (this.initializing)
        return;
      long roundedDuration = this.RoundDurationOnTick(this.numericUpDownDurationPulse2.Value, this.numericUpDownDurationPulse2.Minimum, this.numericUpDownDurationPulse2.Maximum);
      if (roundedDuration != (long) this.numericUpDownDurationPulse2.Value)
      {
        this.numericUpDownDurationPulse2.Value = (Decimal) roundedDuration;
      }
      else
      {
        this.primitive.DurationPulse2 = (long) this.numericUpDownDurationPulse2.Value;
        this.UpdateCycleControlsMinMax();
        this.primitive.AdjustMarkerSignalDuration();
      }
    }

    private void OnDurationPauseValueChanged(object sender, EventArgs e)
    {
      if (this.initializing)
        return;
      long roundedDuration = this.RoundDurationOnTick(this.numericUpDownDurationPause.Value, this.numericUpDownDurationPause.Minimum, this.numericUpDownDurationPause.Maximum);
      if (roundedDuration != (long) this.numericUpDownDurationPause.Value)
      {
        this.numericUpDownDurationPause.Value = (Decimal) roundedDuration;
      }
      else
      {
        this.primitive.DurationPause = (long) this.numericUpDownDurationPause.Value;
        this.UpdateCycleControlsMinMax();
        this.primitive.AdjustMarkerSignalDuration();
      }
    }

    private void OnCyclesValueChanged(object sender, EventArgs e)
    {
      if (this.initializing)
        return;
      // Cycles multiplies every decrement, so the duration minimums and decrement minimums are
      // recomputed after the count changes.
      this.primitive.Cycles = (int) this.numericUpDownCycles.Value;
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

    /// <summary>
    /// Only reachable when Cycles is above 1, because the button is disabled otherwise.
    /// </summary>
    private void OnButtonOpenCloseCyclesUIClick(object sender, EventArgs e)
    {
      this.panelCyclesUI.Visible = !this.panelCyclesUI.Visible;
    }

    private void OnISIValueChanged(object sender, EventArgs e)
    {
      if (this.initializing)
        return;
      // Scales to microseconds before the cast to long, so a fraction of a millisecond is kept.
      this.primitive.ISI = (long) (this.numericUpDownISI.Value * 1000L);
    }

    private void OnDeltaAmplitudePulse1ValueChanged(object sender, EventArgs e)
    {
      if (this.initializing)
        return;
      if (this.outputMode == enOutputMode.Voltage)
        this.primitive.DeltaAmplitudePulse1 = (int) (this.numericUpDownDeltaAmplitudePulse1.Value * 1000M);
      else
      {
        if (this.outputMode != enOutputMode.Current)
          return;
        this.primitive.DeltaAmplitudePulse1 = (int) (this.numericUpDownDeltaAmplitudePulse1.Value * 1000M);
      }
    }

    private void OnDeltaAmplitudePulse2ValueChanged(object sender, EventArgs e)
    {
      if (this.initializing)
        return;
      if (this.outputMode == enOutputMode.Voltage)
        this.primitive.DeltaAmplitudePulse2 = (int) (this.numericUpDownDeltaAmplitudePulse2.Value * 1000M);
      else
      {
        if (this.outputMode != enOutputMode.Current)
          return;
        this.primitive.DeltaAmplitudePulse2 = (int) (this.numericUpDownDeltaAmplitudePulse2.Value * 1000M);
      }
    }

    private void OnDeltaDurationPulse1ValueChanged(object sender, EventArgs e)
    {
      if (this.initializing)
        return;
      long roundedDuration = this.RoundDurationOnTick(this.numericUpDownDeltaDurationPulse1.Value, this.numericUpDownDeltaDurationPulse1.Minimum, this.numericUpDownDeltaDurationPulse1.Maximum);
      if (roundedDuration != (long) this.numericUpDownDeltaDurationPulse1.Value)
      {
        this.numericUpDownDeltaDurationPulse1.Value = (Decimal) roundedDuration;
      }
      else
      {
        this.primitive.DeltaDurationPulse1 = (long) this.numericUpDownDeltaDurationPulse1.Value;
        this.UpdateCycleControlsMinMax();
        this.primitive.AdjustMarkerSignalDuration();
      }
    }

    private void OnDeltaDurationPulse2ValueChanged(object sender, EventArgs e)
    {
      if (this.initializing)
        return;
      long roundedDuration = this.RoundDurationOnTick(this.numericUpDownDeltaDurationPulse2.Value, this.numericUpDownDeltaDurationPulse2.Minimum, this.numericUpDownDeltaDurationPulse2.Maximum);
      if (roundedDuration != (long) this.numericUpDownDeltaDurationPulse2.Value)
      {
        this.numericUpDownDeltaDurationPulse2.Value = (Decimal) roundedDuration;
      }
      else
      {
        this.primitive.DeltaDurationPulse2 = (long) this.numericUpDownDeltaDurationPulse2.Value;
        this.UpdateCycleControlsMinMax();
        this.primitive.AdjustMarkerSignalDuration();
      }
    }

    private void OnDeltaDurationPauseValueChanged(object sender, EventArgs e)
    {
      if (this.initializing)
        return;
      long roundedDuration = this.RoundDurationOnTick(this.numericUpDownDeltaDurationPause.Value, this.numericUpDownDeltaDurationPause.Minimum, this.numericUpDownDeltaDurationPause.Maximum);
      if (roundedDuration != (long) this.numericUpDownDeltaDurationPause.Value)
      {
        this.numericUpDownDeltaDurationPause.Value = (Decimal) roundedDuration;
      }
      else
      {
        // Like the other duration handlers, this one also calls AdjustMarkerSignalDuration.
        this.primitive.DeltaDurationPause = (long) this.numericUpDownDeltaDurationPause.Value;
        this.UpdateCycleControlsMinMax();
        this.primitive.AdjustMarkerSignalDuration();
      }
    }

    /// <summary>
    /// Keeps every duration positive over all cycles. A negative decrement raises that duration's
    /// minimum to Cycles×|delta| plus the base minimum, and it caps Cycles. Decrements are limited
    /// to about (duration − minimum)/Cycles. Example with minPulseDuration 20, DurationPulse1 200,
    /// DeltaDurationPulse1 −20 and Cycles 5: the minimum becomes 5×20+20 = 120, and the maximum
    /// cycle count becomes (200−20)/20 = 9.
    /// </summary>
    private void UpdateCycleControlsMinMax()
    {
      if (this.primitive.DeltaDurationPulse1 >= 0L)
        this.numericUpDownDurationPulse1.Minimum = (Decimal) this.minPulseDuration;
      else
        this.numericUpDownDurationPulse1.Minimum = (Decimal) (-1L * (long) this.primitive.Cycles * this.primitive.DeltaDurationPulse1 + this.minPulseDuration);
      if (this.primitive.DeltaDurationPause >= 0L)
        this.numericUpDownDurationPause.Minimum = 0M;
      else
        this.numericUpDownDurationPause.Minimum = (Decimal) (-1L * (long) this.primitive.Cycles * this.primitive.DeltaDurationPause + this.minPulseDuration);
      if (this.primitive.DeltaDurationPulse2 >= 0L)
      {
        this.numericUpDownDurationPulse2.Minimum = (Decimal) this.minPulseDuration;
      }
      else
      {
        this.numericUpDownDurationPulse2.Minimum = (Decimal) (-1L * (long) this.primitive.Cycles * this.primitive.DeltaDurationPulse2 + this.minPulseDuration);
      }
      // With no negative decrement, only the 10000 ceiling applies to the cycle count.
      if (this.primitive.DeltaDurationPulse1 >= 0L && this.primitive.DeltaDurationPause >= 0L && this.primitive.DeltaDurationPulse2 >= 0L)
      {
        this.numericUpDownCycles.Maximum = new Decimal(10000);
      }
      else
      {
        long maxCyclesPulse1 = 10000;
        if (this.primitive.DeltaDurationPulse1 < 0L)
          maxCyclesPulse1 = -1L * (this.primitive.DurationPulse1 - this.minPulseDuration) / this.primitive.DeltaDurationPulse1;
        long maxCyclesPause = 10000;
        if (this.primitive.DeltaDurationPause < 0L)
          maxCyclesPause = -1L * (this.primitive.DurationPause - this.minPulseDuration) / this.primitive.DeltaDurationPause;
        long maxCyclesPulse2 = 10000;
        if (this.primitive.DeltaDurationPulse2 < 0L)
          maxCyclesPulse2 = -1L * (this.primitive.DurationPulse2 - this.minPulseDuration) / this.primitive.DeltaDurationPulse2;
        // Takes the tightest of the three caps, but never less than 1, so the cycle input keeps a
        // valid range even when a duration is already at its minimum.
        this.numericUpDownCycles.Maximum = (Decimal) Math.Max(1L, Math.Min(maxCyclesPulse1, Math.Min(maxCyclesPause, maxCyclesPulse2)));
      }
      long minDeltaPulse1 = -1L * (this.primitive.DurationPulse1 - this.minPulseDuration);
      long minDeltaPause = -1L * (this.primitive.DurationPause - this.minPulseDuration);
      long minDeltaPulse2 = -1L * (this.primitive.DurationPulse2 - this.minPulseDuration);
      // With several cycles, the decrement budget is split across them. Continuing the example,
      // (200−20)/5 gives −36.
      if (this.primitive.Cycles > 1)
      {
        minDeltaPulse1 = -1L * (this.primitive.DurationPulse1 - this.minPulseDuration) / (long) this.primitive.Cycles;
        minDeltaPause = -1L * (this.primitive.DurationPause - this.minPulseDuration) / (long) this.primitive.Cycles;
        minDeltaPulse2 = -1L * (this.primitive.DurationPulse2 - this.minPulseDuration) / (long) this.primitive.Cycles;
      }
      // Division truncates toward zero, so a negative limit is snapped to a Tick multiple of
      // smaller size: −36 with a Tick of 20 becomes −20, which still stays within the budget.
      long roundedDeltaPulse1 = minDeltaPulse1 / (long) this.primitive.Tick * (long) this.primitive.Tick;
      long roundedDeltaPause = minDeltaPause / (long) this.primitive.Tick * (long) this.primitive.Tick;
      long roundedDeltaPulse2 = minDeltaPulse2 / (long) this.primitive.Tick * (long) this.primitive.Tick;
      // Capped at 0, so a duration already below its minimum never yields a positive lower bound
      // for its decrement.
      this.numericUpDownDeltaDurationPulse1.Minimum = (Decimal) Math.Min(roundedDeltaPulse1, 0L);
      this.numericUpDownDeltaDurationPause.Minimum = (Decimal) Math.Min(roundedDeltaPause, 0L);
      this.numericUpDownDeltaDurationPulse2.Minimum = (Decimal) Math.Min(roundedDeltaPulse2, 0L);
    }

    private void OnToolBarSaveAsDefaultClick(object sender, EventArgs e)
    {
      if (this.EvtSetDefault == null)
        return;
      this.EvtSetDefault((PrimitiveBaseCore) this.primitive);
    }

    private void OnToolBarMarkerClick(object sender, EventArgs e)
    {
      // The marker image is not updated here; it changes only in the constructor and in
      // OnPrimitiveEvtState.
      this.primitive.ShowDlgSyncSignalDefinition();
    }

    private void SetToolStripButtonMarkerImage()
    {
      if (this.primitive.MarkerSignal)
        this.toolStripButtonMarker.Image = (Image) Resources.marker_check;
      else
        this.toolStripButtonMarker.Image = (Image) Resources.marker_strikethrough;
    }

    /// <summary>
    /// Reading Value makes a NumericUpDown parse any text the user typed but has not yet committed.
    /// This sends pending edits through the ValueChanged handlers into the primitive, and the
    /// values read are discarded.
    /// </summary>
    internal void UpdateInputControlValues()
    {
      _ = this.numericUpDownAmplitudePulse1.Value;
      _ = this.numericUpDownAmplitudePulse2.Value;
      _ = this.numericUpDownCycles.Value;
      _ = this.numericUpDownDeltaAmplitudePulse1.Value;
      _ = this.numericUpDownDeltaAmplitudePulse2.Value;
      _ = this.numericUpDownDeltaDurationPause.Value;
      _ = this.numericUpDownDeltaDurationPulse1.Value;
      _ = this.numericUpDownDeltaDurationPulse2.Value;
      _ = this.numericUpDownDurationPause.Value;
      _ = this.numericUpDownDurationPulse1.Value;
      _ = this.numericUpDownDurationPulse2.Value;
      _ = this.numericUpDownISI.Value;
    }

    /// <summary>
    /// Disposes the designer container, which owns the tooltip, before disposing the control
    /// itself.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && this.primitive != null)
        this.primitive.EvtState -= new Action<PrimitiveBaseCore.StateEventArgs>(this.OnPrimitiveEvtState);
      if (disposing && this.components != null)
        this.components.Dispose();
      base.Dispose(disposing);
    }

    /// <summary>
    /// Creates and places the controls, sets their initial limits and wires each input to its
    /// ValueChanged or Click handler. The change-increment inputs sit in the collapsible cycles
    /// panel.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = (IContainer) new System.ComponentModel.Container();
      this.numericUpDownDeltaAmplitudePulse1 = new NumericUpDown();
      this.labelDurationCycleMod = new Label();
      this.numericUpDownDeltaDurationPulse2 = new NumericUpDown();
      this.labelAmplitudeCycleMod = new Label();
      this.numericUpDownDeltaDurationPulse1 = new NumericUpDown();
      this.panelCyclesUI = new Panel();
      this.numericUpDownDeltaAmplitudePulse2 = new NumericUpDown();
      this.numericUpDownDeltaDurationPause = new NumericUpDown();
      this.numericUpDownDurationPulse2 = new NumericUpDown();
      this.numericUpDownAmplitudePulse1 = new NumericUpDown();
      this.labelAmplitude = new Label();
      this.labelDuration = new Label();
      this.labelISI = new Label();
      this.labelCycles = new Label();
      this.numericUpDownISI = new NumericUpDown();
      this.numericUpDownCycles = new NumericUpDown();
      this.numericUpDownDurationPause = new NumericUpDown();
      this.numericUpDownDurationPulse1 = new NumericUpDown();
      this.toolTip1 = new ToolTip(this.components);
      this.numericUpDownAmplitudePulse2 = new NumericUpDown();
      this.toolStrip = new ToolStrip();
      this.toolStripButtonSaveAsDefault = new ToolStripButton();
      this.toolStripButtonMarker = new ToolStripButton();
      this.buttonOpenCloseCyclesUI = new Button();
      this.numericUpDownDeltaAmplitudePulse1.BeginInit();
      this.numericUpDownDeltaDurationPulse2.BeginInit();
      this.numericUpDownDeltaDurationPulse1.BeginInit();
      this.panelCyclesUI.SuspendLayout();
      this.numericUpDownDeltaAmplitudePulse2.BeginInit();
      this.numericUpDownDeltaDurationPause.BeginInit();
      this.numericUpDownDurationPulse2.BeginInit();
      this.numericUpDownAmplitudePulse1.BeginInit();
      this.numericUpDownISI.BeginInit();
      this.numericUpDownCycles.BeginInit();
      this.numericUpDownDurationPause.BeginInit();
      this.numericUpDownDurationPulse1.BeginInit();
      this.numericUpDownAmplitudePulse2.BeginInit();
      this.toolStrip.SuspendLayout();
      this.SuspendLayout();
      this.numericUpDownDeltaAmplitudePulse1.Location = new Point(105, 12);
      this.numericUpDownDeltaAmplitudePulse1.Maximum = new Decimal(new int[4]
      {
        10000,
        0,
        0,
        0
      });
      this.numericUpDownDeltaAmplitudePulse1.Minimum = new Decimal(new int[4]
      {
        10000,
        0,
        0,
        int.MinValue
      });
      this.numericUpDownDeltaAmplitudePulse1.Name = "numericUpDownDeltaAmplitudePulse1";
      this.numericUpDownDeltaAmplitudePulse1.Size = new Size(65, 20);
      this.numericUpDownDeltaAmplitudePulse1.TabIndex = 16;
      this.numericUpDownDeltaAmplitudePulse1.ValueChanged += new EventHandler(this.OnDeltaAmplitudePulse1ValueChanged);
      this.labelDurationCycleMod.AutoSize = true;
      this.labelDurationCycleMod.Location = new Point(20, 41);
      this.labelDurationCycleMod.Name = "labelDurationCycleMod";
      this.labelDurationCycleMod.Size = new Size(67, 13);
      this.labelDurationCycleMod.TabIndex = 23;
      this.labelDurationCycleMod.Text = "Duration [µs]";
      this.numericUpDownDeltaDurationPulse2.Location = new Point(247, 38);
      this.numericUpDownDeltaDurationPulse2.Maximum = new Decimal(new int[4]
      {
        100000,
        0,
        0,
        0
      });
      this.numericUpDownDeltaDurationPulse2.Name = "numericUpDownDeltaDurationPulse2";
      this.numericUpDownDeltaDurationPulse2.Size = new Size(65, 20);
      this.numericUpDownDeltaDurationPulse2.TabIndex = 24;
      this.numericUpDownDeltaDurationPulse2.ValueChanged += new EventHandler(this.OnDeltaDurationPulse2ValueChanged);
      this.labelAmplitudeCycleMod.AutoSize = true;
      this.labelAmplitudeCycleMod.Location = new Point(20, 16);
      this.labelAmplitudeCycleMod.Name = "labelAmplitudeCycleMod";
      this.labelAmplitudeCycleMod.Size = new Size(77, 13);
      this.labelAmplitudeCycleMod.TabIndex = 24;
      this.labelAmplitudeCycleMod.Text = "Amplitude [mV]";
      this.numericUpDownDeltaDurationPulse1.Location = new Point(105, 38);
      this.numericUpDownDeltaDurationPulse1.Maximum = new Decimal(new int[4]
      {
        1000000,
        0,
        0,
        0
      });
      this.numericUpDownDeltaDurationPulse1.Name = "numericUpDownDeltaDurationPulse1";
      this.numericUpDownDeltaDurationPulse1.Size = new Size(65, 20);
      this.numericUpDownDeltaDurationPulse1.TabIndex = 18;
      this.numericUpDownDeltaDurationPulse1.ValueChanged += new EventHandler(this.OnDeltaDurationPulse1ValueChanged);
      this.panelCyclesUI.BackColor = Color.PaleTurquoise;
      this.panelCyclesUI.Controls.Add((Control) this.numericUpDownDeltaAmplitudePulse2);
      this.panelCyclesUI.Controls.Add((Control) this.labelAmplitudeCycleMod);
      this.panelCyclesUI.Controls.Add((Control) this.numericUpDownDeltaAmplitudePulse1);
      this.panelCyclesUI.Controls.Add((Control) this.labelDurationCycleMod);
      this.panelCyclesUI.Controls.Add((Control) this.numericUpDownDeltaDurationPulse2);
      this.panelCyclesUI.Controls.Add((Control) this.numericUpDownDeltaDurationPulse1);
      this.panelCyclesUI.Controls.Add((Control) this.numericUpDownDeltaDurationPause);
      this.panelCyclesUI.Location = new Point(0, 122);
      this.panelCyclesUI.Name = "panelCyclesUI";
      this.panelCyclesUI.Size = new Size(340, 67);
      this.panelCyclesUI.TabIndex = 46;
      this.numericUpDownDeltaAmplitudePulse2.Location = new Point(247, 12);
      this.numericUpDownDeltaAmplitudePulse2.Maximum = new Decimal(new int[4]
      {
        10000,
        0,
        0,
        0
      });
      this.numericUpDownDeltaAmplitudePulse2.Minimum = new Decimal(new int[4]
      {
        10000,
        0,
        0,
        int.MinValue
      });
      this.numericUpDownDeltaAmplitudePulse2.Name = "numericUpDownDeltaAmplitudePulse2";
      this.numericUpDownDeltaAmplitudePulse2.Size = new Size(65, 20);
      this.numericUpDownDeltaAmplitudePulse2.TabIndex = 22;
      this.numericUpDownDeltaAmplitudePulse2.ValueChanged += new EventHandler(this.OnDeltaAmplitudePulse2ValueChanged);
      this.numericUpDownDeltaDurationPause.Location = new Point(176, 38);
      this.numericUpDownDeltaDurationPause.Maximum = new Decimal(new int[4]
      {
        1000000,
        0,
        0,
        0
      });
      this.numericUpDownDeltaDurationPause.Name = "numericUpDownDeltaDurationPause";
      this.numericUpDownDeltaDurationPause.Size = new Size(65, 20);
      this.numericUpDownDeltaDurationPause.TabIndex = 20;
      this.numericUpDownDeltaDurationPause.ValueChanged += new EventHandler(this.OnDeltaDurationPauseValueChanged);
      this.numericUpDownDurationPulse2.Location = new Point(247, 37);
      this.numericUpDownDurationPulse2.Maximum = new Decimal(new int[4]
      {
        1000000,
        0,
        0,
        0
      });
      this.numericUpDownDurationPulse2.Name = "numericUpDownDurationPulse2";
      this.numericUpDownDurationPulse2.Size = new Size(65, 20);
      this.numericUpDownDurationPulse2.TabIndex = 8;
      this.numericUpDownDurationPulse2.ValueChanged += new EventHandler(this.OnDurationPulse2ValueChanged);
      this.numericUpDownAmplitudePulse1.Location = new Point(105, 11);
      this.numericUpDownAmplitudePulse1.Maximum = new Decimal(new int[4]
      {
        10000,
        0,
        0,
        0
      });
      this.numericUpDownAmplitudePulse1.Minimum = new Decimal(new int[4]
      {
        10000,
        0,
        0,
        int.MinValue
      });
      this.numericUpDownAmplitudePulse1.Name = "numericUpDownAmplitudePulse1";
      this.numericUpDownAmplitudePulse1.Size = new Size(65, 20);
      this.numericUpDownAmplitudePulse1.TabIndex = 0;
      this.numericUpDownAmplitudePulse1.ValueChanged += new EventHandler(this.OnAmplitudePulse1ValueChanged);
      this.labelAmplitude.AutoSize = true;
      this.labelAmplitude.Location = new Point(20, 14);
      this.labelAmplitude.Name = "labelAmplitude";
      this.labelAmplitude.Size = new Size(77, 13);
      this.labelAmplitude.TabIndex = 45;
      this.labelAmplitude.Text = "Amplitude [mV]";
      this.labelDuration.AutoSize = true;
      this.labelDuration.Location = new Point(20, 40);
      this.labelDuration.Name = "labelDuration";
      this.labelDuration.Size = new Size(67, 13);
      this.labelDuration.TabIndex = 44;
      this.labelDuration.Text = "Duration [µs]";
      this.labelISI.AutoSize = true;
      this.labelISI.Location = new Point(20, 99);
      this.labelISI.Name = "labelISI";
      this.labelISI.Size = new Size(42, 13);
      this.labelISI.TabIndex = 43;
      this.labelISI.Text = "ISI [ms]";
      this.labelCycles.AutoSize = true;
      this.labelCycles.Location = new Point(20, 74);
      this.labelCycles.Name = "labelCycles";
      this.labelCycles.Size = new Size(38, 13);
      this.labelCycles.TabIndex = 42;
      this.labelCycles.Text = "Cycles";
      this.numericUpDownISI.Location = new Point(105, 96);
      this.numericUpDownISI.Maximum = new Decimal(new int[4]
      {
        2000000,
        0,
        0,
        0
      });
      this.numericUpDownISI.Name = "numericUpDownISI";
      this.numericUpDownISI.Size = new Size(65, 20);
      this.numericUpDownISI.TabIndex = 14;
      this.numericUpDownISI.ValueChanged += new EventHandler(this.OnISIValueChanged);
      this.numericUpDownCycles.Location = new Point(105, 70);
      this.numericUpDownCycles.Maximum = new Decimal(new int[4]
      {
        10000,
        0,
        0,
        0
      });
      this.numericUpDownCycles.Minimum = new Decimal(new int[4]
      {
        1,
        0,
        0,
        0
      });
      this.numericUpDownCycles.Name = "numericUpDownCycles";
      this.numericUpDownCycles.Size = new Size(65, 20);
      this.numericUpDownCycles.TabIndex = 10;
      this.numericUpDownCycles.Value = new Decimal(new int[4]
      {
        1,
        0,
        0,
        0
      });
      this.numericUpDownCycles.ValueChanged += new EventHandler(this.OnCyclesValueChanged);
      this.numericUpDownDurationPause.Location = new Point(176, 37);
      this.numericUpDownDurationPause.Maximum = new Decimal(new int[4]
      {
        1000000,
        0,
        0,
        0
      });
      this.numericUpDownDurationPause.Name = "numericUpDownDurationPause";
      this.numericUpDownDurationPause.Size = new Size(65, 20);
      this.numericUpDownDurationPause.TabIndex = 4;
      this.numericUpDownDurationPause.ValueChanged += new EventHandler(this.OnDurationPauseValueChanged);
      this.numericUpDownDurationPulse1.Location = new Point(105, 37);
      this.numericUpDownDurationPulse1.Maximum = new Decimal(new int[4]
      {
        1000000,
        0,
        0,
        0
      });
      this.numericUpDownDurationPulse1.Name = "numericUpDownDurationPulse1";
      this.numericUpDownDurationPulse1.Size = new Size(65, 20);
      this.numericUpDownDurationPulse1.TabIndex = 2;
      this.numericUpDownDurationPulse1.ValueChanged += new EventHandler(this.OnDurationPulse1ValueChanged);
      this.numericUpDownAmplitudePulse2.Location = new Point(247, 11);
      this.numericUpDownAmplitudePulse2.Maximum = new Decimal(new int[4]
      {
        10000,
        0,
        0,
        0
      });
      this.numericUpDownAmplitudePulse2.Minimum = new Decimal(new int[4]
      {
        10000,
        0,
        0,
        int.MinValue
      });
      this.numericUpDownAmplitudePulse2.Name = "numericUpDownAmplitudePulse2";
      this.numericUpDownAmplitudePulse2.Size = new Size(65, 20);
      this.numericUpDownAmplitudePulse2.TabIndex = 6;
      this.numericUpDownAmplitudePulse2.ValueChanged += new EventHandler(this.OnAmplitudePulse2ValueChanged);
      this.toolStrip.BackColor = SystemColors.Control;
      this.toolStrip.Dock = DockStyle.Bottom;
      this.toolStrip.GripStyle = ToolStripGripStyle.Hidden;
      this.toolStrip.Items.AddRange(new ToolStripItem[2]
      {
        (ToolStripItem) this.toolStripButtonSaveAsDefault,
        (ToolStripItem) this.toolStripButtonMarker
      });
      this.toolStrip.Location = new Point(0, 189);
      this.toolStrip.Name = "toolStrip";
      this.toolStrip.Size = new Size(340, 31);
      this.toolStrip.TabIndex = 50;
      this.toolStrip.Text = "toolStrip";
      this.toolStripButtonSaveAsDefault.DisplayStyle = ToolStripItemDisplayStyle.Image;
      this.toolStripButtonSaveAsDefault.Image = (Image) Resources.CMOS_MEA_Control_save;
      this.toolStripButtonSaveAsDefault.ImageScaling = ToolStripItemImageScaling.None;
      this.toolStripButtonSaveAsDefault.ImageTransparentColor = Color.Magenta;
      this.toolStripButtonSaveAsDefault.Name = "toolStripButtonSaveAsDefault";
      this.toolStripButtonSaveAsDefault.Size = new Size(28, 28);
      this.toolStripButtonSaveAsDefault.Text = "toolStripButtonMarker";
      this.toolStripButtonSaveAsDefault.ToolTipText = "Save primitive as default";
      this.toolStripButtonSaveAsDefault.Click += new EventHandler(this.OnToolBarSaveAsDefaultClick);
      this.toolStripButtonMarker.Image = (Image) Resources.marker_strikethrough;
      this.toolStripButtonMarker.ImageAlign = ContentAlignment.MiddleLeft;
      this.toolStripButtonMarker.ImageScaling = ToolStripItemImageScaling.None;
      this.toolStripButtonMarker.ImageTransparentColor = Color.Magenta;
      this.toolStripButtonMarker.Name = "toolStripButtonMarker";
      this.toolStripButtonMarker.Size = new Size(28, 28);
      this.toolStripButtonMarker.Tag = (object) "";
      this.toolStripButtonMarker.TextAlign = ContentAlignment.MiddleLeft;
      this.toolStripButtonMarker.ToolTipText = "Set marker signal";
      this.toolStripButtonMarker.Click += new EventHandler(this.OnToolBarMarkerClick);
      this.buttonOpenCloseCyclesUI.BackgroundImageLayout = ImageLayout.Center;
      this.buttonOpenCloseCyclesUI.FlatStyle = FlatStyle.Flat;
      this.buttonOpenCloseCyclesUI.Image = (Image) Resources.open_close;
      this.buttonOpenCloseCyclesUI.Location = new Point(176, 69);
      this.buttonOpenCloseCyclesUI.Name = "buttonOpenCloseCyclesUI";
      this.buttonOpenCloseCyclesUI.Size = new Size(28, 22);
      this.buttonOpenCloseCyclesUI.TabIndex = 12;
      this.toolTip1.SetToolTip((Control) this.buttonOpenCloseCyclesUI, "Open/Close advanced settings");
      this.buttonOpenCloseCyclesUI.UseVisualStyleBackColor = true;
      this.buttonOpenCloseCyclesUI.Click += new EventHandler(this.OnButtonOpenCloseCyclesUIClick);
      this.AutoScaleDimensions = new SizeF(6f, 13f);
      this.AutoScaleMode = AutoScaleMode.Font;
      this.Controls.Add((Control) this.toolStrip);
      this.Controls.Add((Control) this.numericUpDownAmplitudePulse2);
      this.Controls.Add((Control) this.buttonOpenCloseCyclesUI);
      this.Controls.Add((Control) this.panelCyclesUI);
      this.Controls.Add((Control) this.numericUpDownDurationPulse2);
      this.Controls.Add((Control) this.numericUpDownAmplitudePulse1);
      this.Controls.Add((Control) this.labelAmplitude);
      this.Controls.Add((Control) this.labelDuration);
      this.Controls.Add((Control) this.labelISI);
      this.Controls.Add((Control) this.labelCycles);
      this.Controls.Add((Control) this.numericUpDownISI);
      this.Controls.Add((Control) this.numericUpDownCycles);
      this.Controls.Add((Control) this.numericUpDownDurationPause);
      this.Controls.Add((Control) this.numericUpDownDurationPulse1);
      this.Name = "PrimitiveUIBiPhasicPulse";
      this.Size = new Size(340, 220);
      this.numericUpDownDeltaAmplitudePulse1.EndInit();
      this.numericUpDownDeltaDurationPulse2.EndInit();
      this.numericUpDownDeltaDurationPulse1.EndInit();
      this.panelCyclesUI.ResumeLayout(false);
      this.panelCyclesUI.PerformLayout();
      this.numericUpDownDeltaAmplitudePulse2.EndInit();
      this.numericUpDownDeltaDurationPause.EndInit();
      this.numericUpDownDurationPulse2.EndInit();
      this.numericUpDownAmplitudePulse1.EndInit();
      this.numericUpDownISI.EndInit();
      this.numericUpDownCycles.EndInit();
      this.numericUpDownDurationPause.EndInit();
      this.numericUpDownDurationPulse1.EndInit();
      this.numericUpDownAmplitudePulse2.EndInit();
      this.toolStrip.ResumeLayout(false);
      this.toolStrip.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    /// <summary>
    /// Signature of EvtSetDefault; it receives the primitive being edited.
    /// </summary>
    public delegate void SetDefaultEventHandler(PrimitiveBaseCore primitive);
  }
}
