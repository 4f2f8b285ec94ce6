/*
 * Contract for a holder of one double signal stamped with a tick: Set stores it, GetAsync returns
 * it and Clear empties it.
 */
using System.Threading.Tasks;

namespace Branelor.CMOS.Base
{
    public interface ISourceSignalSource
    {
        long            Tick            { get; }
        int             Count           { get; }
        long            Duration        { get; }
        Task<double[]>  GetAsync();
        void            Set(double[] signal, long tick);
        void            Clear();
    }
}
