/*
 * Contract for a holder of STA arrays keyed by int. Set stores them with pre and post values and a
 * tick. GetAsync returns all arrays, GetKeys only their keys, and GetAbsoluteMaximum one double
 * per key. Clear empties the holder.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Branelor.CMOS;
using Branelor.Hdf5.FileIO;

namespace Branelor.CMOS.Base
{
    public interface IStaSignalSource
    {
        long                                        Tick        { get; }
        long                                        PreInterval { get; }
        long                                        PostInterval{ get; }
        long                                        StaWidth    { get; }
        int                                         NumSamples  { get; }
        int                                         Count       { get; }
        IEnumerable<int>                            GetKeys();
        Task<Dictionary<int, double[]>>             GetAsync();
        Dictionary<int, double>                     GetAbsoluteMaximum();
        void                                        Set(Dictionary<int, double[]> stas, long pre, long post, long tick);
        void                                        Clear();
    }
}
