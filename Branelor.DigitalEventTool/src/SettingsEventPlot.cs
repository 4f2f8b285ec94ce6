/*
 * Turns a chosen text range into plot axis values: setting XSelection or YSelection converts the
 * text through Convert and writes the axis minimum, span and, for X, a unit factor picked from the
 * unit suffix. The axis properties come from SettingsGUI.
 */
using Branelor.FormsTools;
using Branelor.InstrumentBase;

namespace Branelor.DigitalEventTool
{
	public class SettingsEventPlot : SettingsGUI
	{

		#region X Range

		public string[] XRanges
		{
			get { return xRanges; }
		}

		public string XSelection
		{
			get { return xSelection; }

			set
			{
				xSelection							=			value;
				long time							=			Convert.Time(xSelection);
				PlotAxisXMin						=			0;
				PlotAxisXSpan						=			(long)time;

				// Each matched suffix returns at once; text with none of " ms", " s", " min" or "
				// h" leaves PlotAxisXUnitFactor unchanged.
				switch (xSelection.Contains(" ms"))
				{
					case true:
						PlotAxisXUnitFactor			=			1000.0 / 1000000.0;
						return;
					default:
						break;
				}

				switch (xSelection.Contains(" s"))
				{
					case true:
						PlotAxisXUnitFactor			=			1.0 / 1000000.0;
						return;
					default:
						break;
				}

				switch (xSelection.Contains(" min"))
				{
					case true:
						PlotAxisXUnitFactor			=			(1.0 / 60.0) / 1000000.0;
						return;
					default:
						break;
				}

				switch (xSelection.Contains(" h"))
				{
					case true:
						PlotAxisXUnitFactor			=			(1.0/60.0/60.0) / 1000000.0;
						break;
					default:
						break;
				}
			}
		}
		private string[] xRanges						=			new string[] { "1 s", "2 s", "3 s", "5 s", "10 s", "20 s", "30 s", "1 min", "2 min", "3 min", "5 min", "10 min", "20 min", "30 min", "1 h" };
		/// <summary>
		/// Set on the field, so the setter does not run and the axes stay unset until XSelection is
		/// assigned.
		/// </summary>
		private string xSelection						=			"30 s";
		#endregion


		#region Y Range
		public string[] YRanges
		{
			get { return yRanges; }
		}
		
		public string YSelection
		{
			get { return ySelection; }
			set
			{
				ySelection							=			value;

				long range							=			Convert.Voltage(ySelection);
				// Integer division happens before the cast: range 5 gives minimum -2 and span 5.
				PlotAxisYMin						=			(double)(-range / 2);
				PlotAxisYSpan						=			range;
			}
		}
		private string[] yRanges						=			new string[]{ };
		private string ySelection						=			"";
		#endregion
	}
}
