/*
 * Defines the settings base from which each analysis creates its runner, carrying a cancellation
 * token and progress reporters. It also defines a variant whose runner executes a queue of task
 * factories in order. Tasks is the same queue the runner holds, so tasks enqueued after
 * CreateRunner still run.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Branelor.CMOS.Tools
{
    public abstract class BaseAnalysisSettings
    {
        public CancellationToken CancellationToken { get; set; }

        public IProgress<int> TotalProgressHandler { get; set; }

        public IProgress<Tuple<Guid, int>> TaskProgressHandler { get; set; }
        public IProgress<Tuple<Guid, int>> ToolProgressHandler { get; set; }

        public abstract IAnalysisRunner CreateRunner();
    }
    public class TaskAnalysisSettings : BaseAnalysisSettings
    {
        public Queue<Func<Task>> Tasks { get; }

        public TaskAnalysisSettings()
        {
            Tasks = new Queue<Func<Task>>();
        }

        public override IAnalysisRunner CreateRunner()
        {
            return new TaskRunner(Tasks);
        }
    }
}
