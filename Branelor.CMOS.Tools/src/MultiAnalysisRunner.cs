/*
 * Runs a queue of runners one after another, awaiting each before starting the next; the queue is
 * enumerated, not dequeued, so it stays intact for another run.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Branelor.CMOS.Tools
{
    class MultiAnalysisRunner : IAnalysisRunner
    {
        private readonly Queue<IAnalysisRunner> runners;

        public MultiAnalysisRunner(Queue<IAnalysisRunner> runners)
        {
            this.runners = runners;
        }

        public async Task RunAsync()
        {
            foreach (var runner in runners)
            {
                await runner.RunAsync();
            }
        }
    }
}
