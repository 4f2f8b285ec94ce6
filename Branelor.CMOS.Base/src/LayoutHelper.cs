/*
 * Maps a position inside a frame to a sensor ID for the chip types it knows.
 */
using Branelor.CMOS.DeviceSettings;
using Branelor.DataStream;

namespace Branelor.CMOS.Base
{

    public static class LayoutHelper
    {

        /// <summary>
        /// All four listed types use one formula: Left 1, Top 1, x 2, y 3 give 1 + 2 * 65 + 3 =
        /// 134; any other type gives -1.
        /// </summary>
        public static int GetDataBlockSensorID(enChipType type, Frame frame, int x, int y)
        {
            if (type == enChipType.CMOS_1EL) { return 1 + (frame.Left - 1 + x) * 65 + (frame.Top - 1 + y); }
            if (type == enChipType.CMOS_3EL) { return 1 + (frame.Left - 1 + x) * 65 + (frame.Top - 1 + y); }
            if (type == enChipType.Test_CMOS_1EL) { return 1 + (frame.Left - 1 + x) * 65 + (frame.Top - 1 + y); }
            if (type == enChipType.MEA2K_10us) { return 1 + (frame.Left - 1 + x) * 65 + (frame.Top - 1 + y); }
            return -1;
        }
    }
}
