using Branelor.CMOS.DeviceSettings;
using Branelor.DataStream;

namespace Branelor.CMOS.Base
{

    public static class LayoutHelper
    {

        public static int GetDataBlockSensorID(enChipType type, Frame frame, int x, int y)
        {
            if (type == enChipType.CMOS4096) { return 1 + (frame.Left - 1 + x) * 65 + (frame.Top - 1 + y); }
            if (type == enChipType.CMOS26k) { return 1 + (frame.Left - 1 + x) * 65 + (frame.Top - 1 + y); }
            if (type == enChipType.CMOS26K_Buffer) { return 1 + (frame.Left - 1 + x) * 65 + (frame.Top - 1 + y); }
            if (type == enChipType.CMOS26K_HiSeq) { return 1 + (frame.Left - 1 + x) * 65 + (frame.Top - 1 + y); }
            return -1;
        }
    }
}
