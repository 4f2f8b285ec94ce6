/*
 * Holds a stimulus waveform as duration and value arrays.
 */
using System;

namespace Branelor.CMOS.Device
{
    public class Stimulus
    {

        public UInt64[] Duration { get; set; }
        public Int32[] Value { get; set; }
    }
}
