/*
 * Declares a contract for one asynchronous run that takes no arguments and returns no result.
 */
using System.Threading.Tasks;

namespace Branelor.CMOS.Tools
{
    public interface IAnalysisRunner
    {
        Task RunAsync();
    }
}
