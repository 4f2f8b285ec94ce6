/*
 * Runs one tool unless cancellation was already requested. The tool's own progress is forwarded to
 * TaskProgressHandler tagged with the tool's ID. When the tool finishes, the caller-supplied
 * percentDone goes to ToolProgressHandler, and either handler may be null.
 */
using Branelor.CMOS.Base;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Branelor.CMOS.Tools
{
    public class ToolRunner
    {
        public ToolAnalysisSettings Settings { get; }

        public ToolRunner(ToolAnalysisSettings settings)
        {
            Settings = settings;
        }

        public virtual async Task ProcessAsync(int percentDone)
        {
            if (!Settings.CancellationToken.IsCancellationRequested)
            {
                // Progress<int> posts its callbacks through the synchronization context captured
                // at creation, so ReportProgress can run after the tool's await has already
                // returned.
                var progressHandler = new Progress<int>(ReportProgress);
                await Settings.Tool.ProcessAsync(Settings.CancellationToken, progressHandler);
                Settings.ToolProgressHandler?.Report(new Tuple<Guid, int>(Settings.ID, percentDone));
            }
        }
        protected void ReportProgress(int progress)
        {
            Settings.TaskProgressHandler?.Report(new Tuple<Guid, int>(Settings.ID, progress));
        }
    }
}
