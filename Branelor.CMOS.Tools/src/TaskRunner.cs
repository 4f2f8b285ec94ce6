/*
 * Awaits each task factory in the queue in turn. A factory is only invoked after the previous task
 * completes, and an exception from a task stops the remaining ones.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Branelor.CMOS.Tools
{
    public class TaskRunner : IAnalysisRunner
    {
        private readonly Queue<Func<Task>> actions;
        public TaskRunner(Queue<Func<Task>> actions)
        {
            this.actions = actions;
        }


        public async Task RunAsync()
        {
            foreach (var acs in actions)
            {
                await acs();
            }
        }
    }
}
