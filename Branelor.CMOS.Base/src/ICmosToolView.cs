/*
 * Contract for a tool view that is told which enProcessingMode to use.
 */
using Branelor.Hdf5.FileIO;

namespace Branelor.CMOS.Base
{
    public interface ICMosToolView
    {
        void SetMode(enProcessingMode mode);
    }
}
