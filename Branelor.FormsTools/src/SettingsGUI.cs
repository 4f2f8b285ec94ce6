namespace Branelor.FormsTools
{
    /// <summary>
    /// Plot axis settings of a view: x minimum and span in raw time units with the factor that
    /// turns them into axis units, y minimum and span.
    /// </summary>
    public class SettingsGUI
    {
        public long PlotAxisXMin { get; set; }
        public long PlotAxisXSpan { get; set; }
        public double PlotAxisXUnitFactor { get; set; } = 1.0;
        public double PlotAxisYMin { get; set; }
        public double PlotAxisYSpan { get; set; }
    }
}
