/*
 * Pairs a long Time with an int Value; callers use Time as either a timestamp or a duration.
 */
namespace Branelor.StimulationTool
{
    public class DataPoint
    {
        public long Time { get; set; }
        public int Value { get; set; }

        public DataPoint(long time, int value)
        {
            Time = time;
            Value = value;
        }
    }
}
