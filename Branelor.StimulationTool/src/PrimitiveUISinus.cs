/*
 * Edits one PrimitiveSinus through numeric inputs. The constructor fills the inputs while the
 * initializing flag blocks every ValueChanged handler. After that, each handler writes its input
 * back into the primitive, multiplying display units by 1000 and snapping durations to the
 * primitive's Tick. UpdateCycleControlsMinMax keeps the limits on period, cycles and period
 * increment consistent with each other. State events from the primitive re-apply the amplitude
 * range and refresh the marker icon.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;

namespace Branelor.StimulationTool
{
	public class PrimitiveUISinus : UserControl
	{
		public delegate void SetDefaultEventHandler(PrimitiveBaseCore primitive);
		public event SetDefaultEventHandler EvtSetDefault;

		private enOutputMode outputMode;
		private enStimulatorProtocol stimulatorProtocol;
		/// <summary>
		/// Upper limit for cycles while DeltaPeriode is zero or positive.
		/// </summary>
		const int maxCycles = 10000;
		/// <summary>
		/// Lowest allowed period: two ticks, or four for the Ramp protocol; Tick 20 gives 40 or 80.
		/// </summary>
		private long minPeriodDuration;

		/// <summary>
		/// True only inside the constructor; handlers return at once while it is set, so filling
		/// the inputs does not write back into the primitive or start tick snapping.
		/// </summary>
		bool initializing = false;

		/// <summary>
		/// Last Range applied to the amplitude limits; it lets OnPrimitiveEvtState skip SetRange
		/// when the range is unchanged.
		/// </summary>
		int oldRange = 0;

		PrimitiveSinus primitive;

		private IContainer components = null;
		private Label labelAmplitude;
		private Label labelPeriod;
		private NumericUpDown numericUpDownPeriode;
		private NumericUpDown numericUpDownAmplitude;
		private Label labelCycles;
		private NumericUpDown numericUpDownCycles;
		private ToolTip toolTip1;
		private Button buttonOpenCloseCyclesUI;
		private Panel panelCyclesUI;
		private Label labelAmplitudeCycleMod;
		private NumericUpDown numericUpDownDeltaAmplitude;
		private NumericUpDown numericUpDownDeltaPeriode;
		private Label labelISI;
		private NumericUpDown numericUpDownISI;
		private Label labelPeriodCycleMod;
		private ToolStrip toolStrip;
		private ToolStripButton toolStripButtonSaveAsDefault;
		private NumericUpDown numericUpDownPhase;
		private Label labelPhase;
		private Label labelShift;
		private NumericUpDown numericUpDownShift;
		private ToolStripButton toolStripButtonMarker;

		public PrimitiveUISinus(PrimitiveSinus primitive, enOutputMode outputMode, enStimulatorProtocol stimulatorProtocol)
		{
			// Set before InitializeComponent, because the designer code already assigns values
			// that raise ValueChanged.
			this.initializing = true;
			this.primitive = primitive;
			this.primitive.EvtState += OnPrimitiveEvtState;
			this.outputMode = outputMode;
			this.stimulatorProtocol = stimulatorProtocol;
			InitializeComponent();

			this.minPeriodDuration = 2 * primitive.Tick;
			if (stimulatorProtocol == enStimulatorProtocol.Ramp)
			{
				this.minPeriodDuration = 4 * primitive.Tick;
			}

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

			oldRange = primitive.Range;
			// Limits are set before the values below are assigned, because NumericUpDown rejects a
			// Value outside Minimum and Maximum.
			SetRange();
			UpdateCycleControlsMinMax();

			switch (outputMode)
			{
				case enOutputMode.Current:
					// The primitive stores thousandths of the shown unit: Amplitude 250000 shows
					// as 250. Both modes convert the same way; only the labels differ.
					numericUpDownAmplitude.Value = (int)(primitive.Amplitude * 1e-3);
					labelAmplitude.Text = "PP Amp [µA]";
					labelAmplitudeCycleMod.Text = "PP Amp [µA]";
					numericUpDownShift.Value = (decimal)(primitive.Shift * 1e-3);
					numericUpDownDeltaAmplitude.Value = (int)(primitive.DeltaAmplitude * 1e-3);
					break;
				case enOutputMode.Voltage:
					numericUpDownAmplitude.Value = (int)(primitive.Amplitude * 1e-3);
					labelAmplitude.Text = "PP Amp [mV]";
					labelAmplitudeCycleMod.Text = "PP Amp [mV]";
					numericUpDownShift.Value = (decimal)(primitive.Shift * 1e-3);
					numericUpDownDeltaAmplitude.Value = (int)(primitive.DeltaAmplitude * 1e-3);
					break;
			}

			// Any other restriction leaves shift and phase as the designer set them.
			if (primitive.OutputRestriction == enOutputRestriciton.None)
			{
				numericUpDownShift.Enabled = true;
				numericUpDownPhase.Enabled = true;
			}
			else if (primitive.OutputRestriction == enOutputRestriciton.PositiveRange)
			{
				numericUpDownShift.Enabled = false;
				numericUpDownPhase.Enabled = false;
			}

			this.SetToolStripButtonMarkerImage();

			numericUpDownPeriode.Value = primitive.Periode;
			numericUpDownPeriode.Increment = primitive.Tick;
			numericUpDownPeriode.Minimum = minPeriodDuration;

			numericUpDownPhase.Value = primitive.Phase;

			numericUpDownCycles.Value = primitive.Cycles;

			numericUpDownISI.Value = (decimal)(primitive.ISI * 1e-3);
			// ISI is shown in ms and stored times 1000. A Tick below 1000 truncates to 0 here, so
			// it is raised to 1 to keep a usable increment; Tick 20 gives 1.
			var tick = (int)(primitive.Tick * 1e-3);
			if (tick < 1)
			{
				tick = 1;
			}
			numericUpDownISI.Increment = tick;

			numericUpDownDeltaPeriode.Value = primitive.DeltaPeriode;
			numericUpDownDeltaPeriode.Increment = primitive.Tick;
			primitive.AdjustMarkerSignalDuration();

			initializing = false;
		}

		public void SetColorScheme(Color panelBackColor, Color toolbarBackColor)
		{
			this.BackColor = panelBackColor;
			toolStrip.BackColor = toolbarBackColor;
		}

		private void OnPrimitiveEvtState(PrimitiveBaseCore.StateEventArgs obj)
		{
			// Amplitude limits are rebuilt only when the reported Range differs from the one last
			// applied.
			if ((obj.Primitive as PrimitiveBase)?.Range != oldRange)
			{
				oldRange = ((PrimitiveBase)obj.Primitive).Range;
				SetRange();
			}
			SetToolStripButtonMarkerImage();
		}

		void SetRange()
		{
			switch (outputMode)
			{
				case enOutputMode.Current:
					// The peak-to-peak maximum is twice the range: Range 1500000 gives 3000.
					numericUpDownAmplitude.Maximum = 2 * (int)(primitive.Range * 1e-3);
					numericUpDownAmplitude.Minimum = 0m;
					break;
				case enOutputMode.Voltage:
					numericUpDownAmplitude.Maximum = 2 * (int)(primitive.Range * 1e-3);
					numericUpDownAmplitude.Minimum = 0m;
					break;
			}
		}

		void OnAmplitudeValueChanged(object sender, EventArgs e)
		{
			if (initializing)
				return;

			switch (outputMode)
			{
				case enOutputMode.Current:
					primitive.Amplitude = (int)(numericUpDownAmplitude.Value * 1000);
					break;
				case enOutputMode.Voltage:
					primitive.Amplitude = (int)(numericUpDownAmplitude.Value * 1000);
					break;
			}
		}

		/// <summary>
		/// Rounds to the nearest whole number of ticks, with halves rounded away from zero, then
		/// clamps to the range. With Tick 20, 130 gives 6.5, rounds to 7 and returns 140.
		/// </summary>
		private long RoundDurationOnTick(decimal duration, decimal minimum, decimal maximum)
		{
			long value = (long)(Math.Round((duration / primitive.Tick), MidpointRounding.AwayFromZero) * primitive.Tick);
			if (value > maximum) value = (long)maximum;
			if (value < minimum) value = (long)minimum;
			return value;
		}

		void OnPeriodeValueChanged(object sender, EventArgs e)
		{
			if (initializing)
				return;

			var roundedDuration = RoundDurationOnTick(numericUpDownPeriode.Value, numericUpDownPeriode.Minimum, numericUpDownPeriode.Maximum);

			// Assigning the snapped value raises this handler again. That second call finds the
			// value already on a tick and stores it, so this call returns without storing.
			if (roundedDuration != (long)numericUpDownPeriode.Value)
			{
				numericUpDownPeriode.Value = roundedDuration;
				return;
			}

			primitive.Periode = (long)numericUpDownPeriode.Value;
			// The period limits cycles and period increment, so those limits are recomputed before
			// the marker duration is adjusted.
			UpdateCycleControlsMinMax();
			primitive.AdjustMarkerSignalDuration();
		}

		//multiple Cycles
		void OnCyclesValueChanged(object sender, EventArgs e)
		{
			if (initializing)
				return;

			// Stored first, because the enable logic and UpdateCycleControlsMinMax read
			// primitive.Cycles.
			primitive.Cycles = (int)numericUpDownCycles.Value;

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

			UpdateCycleControlsMinMax();
			primitive.AdjustMarkerSignalDuration();

		}

		private void OnButtonOpenCloseCyclesUIClick(object sender, EventArgs e)
		{
			panelCyclesUI.Visible = !panelCyclesUI.Visible;
		}

		private void OnISIValueChanged(object sender, EventArgs e)
		{
			if (initializing)
				return;

			// The multiplication comes before the long cast, so a fraction of a millisecond is
			// kept.
			primitive.ISI = (long)(numericUpDownISI.Value * 1000);
		}

		private void OnDeltaAmplitudeValueChanged(object sender, EventArgs e)
		{
			if (initializing)
				return;

			switch (outputMode)
			{
				case enOutputMode.Current:
					primitive.DeltaAmplitude = (int)(numericUpDownDeltaAmplitude.Value * 1000);
					break;
				case enOutputMode.Voltage:
					primitive.DeltaAmplitude = (int)(numericUpDownDeltaAmplitude.Value * 1000);
					break;
			}
		}

		private void OnDeltaPeriodeValueChanged(object sender, EventArgs e)
		{
			if (initializing)
				return;

			// Snapped the same way as the period, including the early return after correcting the
			// value.
			var roundedDuration = RoundDurationOnTick(numericUpDownDeltaPeriode.Value, numericUpDownDeltaPeriode.Minimum, numericUpDownDeltaPeriode.Maximum);

			if (roundedDuration != (long)numericUpDownDeltaPeriode.Value)
			{
				numericUpDownDeltaPeriode.Value = roundedDuration;
				return;
			}

			primitive.DeltaPeriode = (long)numericUpDownDeltaPeriode.Value;
			UpdateCycleControlsMinMax();
			primitive.AdjustMarkerSignalDuration();
		}

		private void OnToolBarSaveAsDefaultClick(object sender, EventArgs e)
		{
			// Hands the edited primitive to subscribers; nothing happens if there are none.
			EvtSetDefault?.Invoke(primitive);
		}

		private void OnToolBarMarkerClick(object sender, EventArgs e)
		{
			primitive.ShowDlgSyncSignalDefinition();
		}

		private void SetToolStripButtonMarkerImage()
		{
			if (primitive.MarkerSignal)
			{
				toolStripButtonMarker.Image = Properties.Resources.marker_check;
			}
			else
			{
				toolStripButtonMarker.Image = Properties.Resources.marker_strikethrough;
			}
		}

		private void OnNumericalUpDownPhaseValueChanged(object sender, EventArgs e)
		{
			if (initializing)
				return;

			// The designer limits phase to 0–360 degrees in steps of 90.
			primitive.Phase = (int)numericUpDownPhase.Value;
		}

		private void OnNumericUpDownShiftValueChanged(object sender, EventArgs e)
		{
			if (initializing)
				return;

			switch (outputMode)
			{
				case enOutputMode.Current:
					// Shift allows one decimal place: 1.5 is stored as 1500.
					primitive.Shift = (int)(numericUpDownShift.Value * 1000);
					break;
				case enOutputMode.Voltage:
					primitive.Shift = (int)(numericUpDownShift.Value * 1000);
					break;
			}
		}

		/// <summary>
		/// A negative DeltaPeriode makes each cycle shorter, so the limits stop the last cycle from
		/// falling below minPeriodDuration. Example: Tick 20, minimum 40, Periode 1000, Cycles 5,
		/// DeltaPeriode -100. Period minimum becomes 5*100+40=540. Cycles maximum becomes 960/100=9
		/// through integer division. The delta minimum starts at -960/5=-192.
		/// </summary>
		void UpdateCycleControlsMinMax()
		{
			if (primitive.DeltaPeriode >= 0L)
				numericUpDownPeriode.Minimum = minPeriodDuration;
			else
				numericUpDownPeriode.Minimum = -1 * primitive.Cycles * primitive.DeltaPeriode + minPeriodDuration;

			if (primitive.DeltaPeriode >= 0L)
				numericUpDownCycles.Maximum = maxCycles;
			else
				numericUpDownCycles.Maximum = Math.Abs((primitive.Periode - minPeriodDuration) / primitive.DeltaPeriode);

			long min = -1 * (primitive.Periode - minPeriodDuration);
			if (primitive.Cycles > 1)
				min = -1 * (primitive.Periode - minPeriodDuration) / primitive.Cycles;

			// Integer division truncates toward zero, so a negative minimum moves toward zero onto
			// a tick: -192 becomes -180.
			min = (min / primitive.Tick) * primitive.Tick;

			// Math.Min caps the minimum at zero, which covers a period already at or below
			// minPeriodDuration.
			numericUpDownDeltaPeriode.Minimum = Math.Min(min, 0);
		}

		//Updates the Value from the Input control(Nud)
		//normally done with update events from the Control
		//necessary for link/unlink for current and digital output
		internal void UpdateInputControlValues()
		{
			// Each read of Value commits text that was typed but not yet confirmed, which runs the
			// handlers above. The variable itself is thrown away.
			decimal val = numericUpDownAmplitude.Value;
			val = numericUpDownCycles.Value;
			val = numericUpDownDeltaAmplitude.Value;
			val = numericUpDownDeltaPeriode.Value;
			val = numericUpDownISI.Value;
			val = numericUpDownPeriode.Value;
			val = numericUpDownPhase.Value;
			val = numericUpDownShift.Value;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (primitive != null))
			{
				primitive.EvtState -= OnPrimitiveEvtState;
			}
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The shift input and its label are created hidden; the constructor only enables or
		/// disables the input.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
			this.labelAmplitude = new Label();
			this.labelPeriod = new Label();
			this.numericUpDownPeriode = new NumericUpDown();
			this.numericUpDownAmplitude = new NumericUpDown();
			this.labelCycles = new Label();
			this.numericUpDownCycles = new NumericUpDown();
			this.toolTip1 = new ToolTip(this.components);
			this.panelCyclesUI = new Panel();
			this.labelPeriodCycleMod = new Label();
			this.labelAmplitudeCycleMod = new Label();
			this.numericUpDownDeltaAmplitude = new NumericUpDown();
			this.numericUpDownDeltaPeriode = new NumericUpDown();
			this.labelISI = new Label();
			this.numericUpDownISI = new NumericUpDown();
			this.toolStrip = new ToolStrip();
			this.numericUpDownPhase = new NumericUpDown();
			this.labelPhase = new Label();
			this.labelShift = new Label();
			this.numericUpDownShift = new NumericUpDown();
			this.toolStripButtonSaveAsDefault = new ToolStripButton();
			this.buttonOpenCloseCyclesUI = new Button();
			this.toolStripButtonMarker = new ToolStripButton();
			((ISupportInitialize)(this.numericUpDownPeriode)).BeginInit();
			((ISupportInitialize)(this.numericUpDownAmplitude)).BeginInit();
			((ISupportInitialize)(this.numericUpDownCycles)).BeginInit();
			this.panelCyclesUI.SuspendLayout();
			((ISupportInitialize)(this.numericUpDownDeltaAmplitude)).BeginInit();
			((ISupportInitialize)(this.numericUpDownDeltaPeriode)).BeginInit();
			((ISupportInitialize)(this.numericUpDownISI)).BeginInit();
			this.toolStrip.SuspendLayout();
			((ISupportInitialize)(this.numericUpDownPhase)).BeginInit();
			((ISupportInitialize)(this.numericUpDownShift)).BeginInit();
			this.SuspendLayout();
			// 
			// labelAmplitude
			// 
			this.labelAmplitude.AutoSize = true;
			this.labelAmplitude.Location = new Point(20, 14);
			this.labelAmplitude.Name = "labelAmplitude";
			this.labelAmplitude.Size = new Size(69, 13);
			this.labelAmplitude.TabIndex = 26;
			this.labelAmplitude.Text = "PP Amp [mV]";
			// 
			// labelPeriod
			// 
			this.labelPeriod.AutoSize = true;
			this.labelPeriod.Location = new Point(20, 40);
			this.labelPeriod.Name = "labelPeriod";
			this.labelPeriod.Size = new Size(63, 13);
			this.labelPeriod.TabIndex = 25;
			this.labelPeriod.Text = "Periode [µs]";
			// 
			// numericUpDownPeriode
			// 
			this.numericUpDownPeriode.Location = new Point(105, 37);
			this.numericUpDownPeriode.Maximum = new decimal(new int[] { 1000000, 0, 0, 0 });
			this.numericUpDownPeriode.Name = "numericUpDownPeriode";
			this.numericUpDownPeriode.Size = new Size(65, 20);
			this.numericUpDownPeriode.TabIndex = 2;
			this.numericUpDownPeriode.ValueChanged += new EventHandler(this.OnPeriodeValueChanged);
			// 
			// numericUpDownAmplitude
			// 
			this.numericUpDownAmplitude.Location = new Point(105, 11);
			this.numericUpDownAmplitude.Maximum = new decimal(new int[] { 1000000, 0, 0, 0 });
			this.numericUpDownAmplitude.Name = "numericUpDownAmplitude";
			this.numericUpDownAmplitude.Size = new Size(65, 20);
			this.numericUpDownAmplitude.TabIndex = 0;
			this.numericUpDownAmplitude.ValueChanged += new EventHandler(this.OnAmplitudeValueChanged);
			// 
			// labelCycles
			// 
			this.labelCycles.AutoSize = true;
			this.labelCycles.Location = new Point(20, 74);
			this.labelCycles.Name = "labelCycles";
			this.labelCycles.Size = new Size(38, 13);
			this.labelCycles.TabIndex = 27;
			this.labelCycles.Text = "Cycles";
			// 
			// numericUpDownCycles
			// 
			this.numericUpDownCycles.Location = new Point(105, 70);
			this.numericUpDownCycles.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
			this.numericUpDownCycles.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
			this.numericUpDownCycles.Name = "numericUpDownCycles";
			this.numericUpDownCycles.Size = new Size(65, 20);
			this.numericUpDownCycles.TabIndex = 8;
			this.numericUpDownCycles.Value = new decimal(new int[] { 1, 0, 0, 0 });
			this.numericUpDownCycles.ValueChanged += new EventHandler(this.OnCyclesValueChanged);
			// 
			// panelCyclesUI
			// 
			this.panelCyclesUI.BackColor = Color.PaleTurquoise;
			this.panelCyclesUI.Controls.Add(this.labelPeriodCycleMod);
			this.panelCyclesUI.Controls.Add(this.labelAmplitudeCycleMod);
			this.panelCyclesUI.Controls.Add(this.numericUpDownDeltaAmplitude);
			this.panelCyclesUI.Controls.Add(this.numericUpDownDeltaPeriode);
			this.panelCyclesUI.Location = new Point(0, 122);
			this.panelCyclesUI.Name = "panelCyclesUI";
			this.panelCyclesUI.Size = new Size(340, 67);
			this.panelCyclesUI.TabIndex = 38;
			// 
			// labelPeriodCycleMod
			// 
			this.labelPeriodCycleMod.AutoSize = true;
			this.labelPeriodCycleMod.Location = new Point(20, 42);
			this.labelPeriodCycleMod.Name = "labelPeriodCycleMod";
			this.labelPeriodCycleMod.Size = new Size(63, 13);
			this.labelPeriodCycleMod.TabIndex = 26;
			this.labelPeriodCycleMod.Text = "Periode [µs]";
			// 
			// labelAmplitudeCycleMod
			// 
			this.labelAmplitudeCycleMod.AutoSize = true;
			this.labelAmplitudeCycleMod.Location = new Point(20, 16);
			this.labelAmplitudeCycleMod.Name = "labelAmplitudeCycleMod";
			this.labelAmplitudeCycleMod.Size = new Size(69, 13);
			this.labelAmplitudeCycleMod.TabIndex = 24;
			this.labelAmplitudeCycleMod.Text = "PP Amp [mV]";
			// 
			// numericUpDownDeltaAmplitude
			// 
			this.numericUpDownDeltaAmplitude.Location = new Point(105, 12);
			this.numericUpDownDeltaAmplitude.Maximum = new decimal(new int[] { 1000000, 0, 0, 0 });
			this.numericUpDownDeltaAmplitude.Minimum = new decimal(new int[] { 1000000, 0, 0, int.MinValue });
			this.numericUpDownDeltaAmplitude.Name = "numericUpDownDeltaAmplitude";
			this.numericUpDownDeltaAmplitude.Size = new Size(65, 20);
			this.numericUpDownDeltaAmplitude.TabIndex = 14;
			this.numericUpDownDeltaAmplitude.ValueChanged += new EventHandler(this.OnDeltaAmplitudeValueChanged);
			// 
			// numericUpDownDeltaPeriode
			// 
			this.numericUpDownDeltaPeriode.Location = new Point(105, 38);
			this.numericUpDownDeltaPeriode.Maximum = new decimal(new int[] { 1000000, 0, 0, 0 });
			this.numericUpDownDeltaPeriode.Minimum = new decimal(new int[] { 1000000, 0, 0, int.MinValue });
			this.numericUpDownDeltaPeriode.Name = "numericUpDownDeltaPeriode";
			this.numericUpDownDeltaPeriode.Size = new Size(65, 20);
			this.numericUpDownDeltaPeriode.TabIndex = 16;
			this.numericUpDownDeltaPeriode.ValueChanged += new EventHandler(this.OnDeltaPeriodeValueChanged);
			// 
			// labelISI
			// 
			this.labelISI.AutoSize = true;
			this.labelISI.Location = new Point(20, 99);
			this.labelISI.Name = "labelISI";
			this.labelISI.Size = new Size(42, 13);
			this.labelISI.TabIndex = 37;
			this.labelISI.Text = "ISI [ms]";
			// 
			// numericUpDownISI
			// 
			this.numericUpDownISI.Location = new Point(105, 96);
			this.numericUpDownISI.Maximum = new decimal(new int[] { 2000000, 0, 0, 0 });
			this.numericUpDownISI.Name = "numericUpDownISI";
			this.numericUpDownISI.Size = new Size(65, 20);
			this.numericUpDownISI.TabIndex = 10;
			this.numericUpDownISI.ValueChanged += new EventHandler(this.OnISIValueChanged);
			// 
			// toolStrip
			// 
			this.toolStrip.BackColor = SystemColors.Control;
			this.toolStrip.Dock = DockStyle.Bottom;
			this.toolStrip.GripStyle = ToolStripGripStyle.Hidden;
			this.toolStrip.Items.AddRange(new ToolStripItem[] {
			this.toolStripButtonSaveAsDefault,
			this.toolStripButtonMarker});
			this.toolStrip.Location = new Point(0, 189);
			this.toolStrip.Name = "toolStrip";
			this.toolStrip.Size = new Size(340, 31);
			this.toolStrip.TabIndex = 51;
			this.toolStrip.Text = "toolStrip";
			// 
			// numericUpDownPhase
			// 
			this.numericUpDownPhase.Increment = new decimal(new int[] { 90, 0, 0, 0 });
			this.numericUpDownPhase.Location = new Point(259, 37);
			this.numericUpDownPhase.Maximum = new decimal(new int[] { 360, 0, 0, 0 });
			this.numericUpDownPhase.Name = "numericUpDownPhase";
			this.numericUpDownPhase.Size = new Size(65, 20);
			this.numericUpDownPhase.TabIndex = 6;
			this.numericUpDownPhase.ValueChanged += new EventHandler(this.OnNumericalUpDownPhaseValueChanged);
			// 
			// labelPhase
			// 
			this.labelPhase.AutoSize = true;
			this.labelPhase.Location = new Point(204, 40);
			this.labelPhase.Name = "labelPhase";
			this.labelPhase.Size = new Size(50, 13);
			this.labelPhase.TabIndex = 53;
			this.labelPhase.Text = "Phase [°]";
			// 
			// labelShift
			// 
			this.labelShift.AutoSize = true;
			this.labelShift.Location = new Point(204, 14);
			this.labelShift.Name = "labelShift";
			this.labelShift.Size = new Size(28, 13);
			this.labelShift.TabIndex = 54;
			this.labelShift.Text = "Shift";
			this.labelShift.Visible = false;
			// 
			// numericUpDownShift
			// 
			this.numericUpDownShift.DecimalPlaces = 1;
			this.numericUpDownShift.Location = new Point(259, 11);
			this.numericUpDownShift.Maximum = new decimal(new int[] { 1000000, 0, 0, 0 });
			this.numericUpDownShift.Minimum = new decimal(new int[] { 10000000, 0, 0, int.MinValue });
			this.numericUpDownShift.Name = "numericUpDownShift";
			this.numericUpDownShift.Size = new Size(65, 20);
			this.numericUpDownShift.TabIndex = 4;
			this.numericUpDownShift.Visible = false;
			this.numericUpDownShift.ValueChanged += new EventHandler(this.OnNumericUpDownShiftValueChanged);
			// 
			// toolStripButtonSaveAsDefault
			// 
			this.toolStripButtonSaveAsDefault.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.toolStripButtonSaveAsDefault.Image = Properties.Resources.CMOS_MEA_Control_save;
			this.toolStripButtonSaveAsDefault.ImageScaling = ToolStripItemImageScaling.None;
			this.toolStripButtonSaveAsDefault.ImageTransparentColor = Color.Magenta;
			this.toolStripButtonSaveAsDefault.Name = "toolStripButtonSaveAsDefault";
			this.toolStripButtonSaveAsDefault.Size = new Size(28, 28);
			this.toolStripButtonSaveAsDefault.Text = "toolStripButton1";
			this.toolStripButtonSaveAsDefault.ToolTipText = "Save primitive as default";
			this.toolStripButtonSaveAsDefault.Click += new EventHandler(this.OnToolBarSaveAsDefaultClick);
			// 
			// buttonOpenCloseCyclesUI
			// 
			this.buttonOpenCloseCyclesUI.BackgroundImageLayout = ImageLayout.Center;
			this.buttonOpenCloseCyclesUI.FlatStyle = FlatStyle.Flat;
			this.buttonOpenCloseCyclesUI.Image = Properties.Resources.open_close;
			this.buttonOpenCloseCyclesUI.Location = new Point(176, 69);
			this.buttonOpenCloseCyclesUI.Name = "buttonOpenCloseCyclesUI";
			this.buttonOpenCloseCyclesUI.Size = new Size(28, 22);
			this.buttonOpenCloseCyclesUI.TabIndex = 12;
			this.toolTip1.SetToolTip(this.buttonOpenCloseCyclesUI, "Open/Close advanced settings");
			this.buttonOpenCloseCyclesUI.UseVisualStyleBackColor = true;
			this.buttonOpenCloseCyclesUI.Click += new EventHandler(this.OnButtonOpenCloseCyclesUIClick);
			// 
			// toolStripButtonMarker
			// 
			this.toolStripButtonMarker.Image = Properties.Resources.marker_strikethrough;
			this.toolStripButtonMarker.ImageAlign = ContentAlignment.MiddleLeft;
			this.toolStripButtonMarker.ImageScaling = ToolStripItemImageScaling.None;
			this.toolStripButtonMarker.ImageTransparentColor = Color.Magenta;
			this.toolStripButtonMarker.Name = "toolStripButtonMarker";
			this.toolStripButtonMarker.Size = new Size(28, 28);
			this.toolStripButtonMarker.Tag = "";
			this.toolStripButtonMarker.TextAlign = ContentAlignment.MiddleLeft;
			this.toolStripButtonMarker.ToolTipText = "Set marker signal";
			this.toolStripButtonMarker.Click += new EventHandler(this.OnToolBarMarkerClick);
			// 
			// PrimitiveUISinus
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.numericUpDownShift);
			this.Controls.Add(this.labelShift);
			this.Controls.Add(this.labelPhase);
			this.Controls.Add(this.numericUpDownPhase);
			this.Controls.Add(this.toolStrip);
			this.Controls.Add(this.buttonOpenCloseCyclesUI);
			this.Controls.Add(this.panelCyclesUI);
			this.Controls.Add(this.labelISI);
			this.Controls.Add(this.numericUpDownISI);
			this.Controls.Add(this.numericUpDownCycles);
			this.Controls.Add(this.labelCycles);
			this.Controls.Add(this.labelAmplitude);
			this.Controls.Add(this.labelPeriod);
			this.Controls.Add(this.numericUpDownPeriode);
			this.Controls.Add(this.numericUpDownAmplitude);
			this.Name = "PrimitiveUISinus";
			this.Size = new Size(340, 220);
			((ISupportInitialize)(this.numericUpDownPeriode)).EndInit();
			((ISupportInitialize)(this.numericUpDownAmplitude)).EndInit();
			((ISupportInitialize)(this.numericUpDownCycles)).EndInit();
			this.panelCyclesUI.ResumeLayout(false);
			this.panelCyclesUI.PerformLayout();
			((ISupportInitialize)(this.numericUpDownDeltaAmplitude)).EndInit();
			((ISupportInitialize)(this.numericUpDownDeltaPeriode)).EndInit();
			((ISupportInitialize)(this.numericUpDownISI)).EndInit();
			this.toolStrip.ResumeLayout(false);
			this.toolStrip.PerformLayout();
			((ISupportInitialize)(this.numericUpDownPhase)).EndInit();
			((ISupportInitialize)(this.numericUpDownShift)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
