/*
 * Contract for a holder of SourcePeak lists stamped with a tick, with a settable threshold. Set
 * stores a list and tick, optionally applying the current threshold. Peaks are read back without
 * cutouts directly, or with cutouts asynchronously.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Branelor.CMOS;
using Branelor.Hdf5.FileIO;

namespace Branelor.CMOS.Base
{
    public interface IPeakCutoutSource
    {
        long                Tick        { get; } 
        long                CutoutWidth { get; }
        int                 NumSamples  { get; }
        int                 Count       { get; } 
        double              Threshold   { get; set; }
        List<SourcePeak>    GetWithoutCutout();
        Task<List<SourcePeak>>  GetWithCutoutAsync();
        void                Set(List<SourcePeak> peaks, long tick, bool applyCurrentThreshold=false);
        void                Clear();
    }
}
