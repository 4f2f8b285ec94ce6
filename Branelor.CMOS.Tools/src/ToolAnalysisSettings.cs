/*
 * Bundles a tool with the ID that tags its progress reports, the token that can skip it, and the
 * handlers that receive its progress.
 */
using Branelor.CMOS.Base;
using System;
using System.Threading;

namespace Branelor.CMOS.Tools
{
    public class ToolAnalysisSettings
    {
        public CMosToolBase Tool { get; }

        public CancellationToken CancellationToken { get; set; }

        public IProgress<Tuple<Guid, int>> TaskProgressHandler { get; set; }

        public IProgress<Tuple<Guid, int>> ToolProgressHandler { get; set; }

        public Guid ID { get; }

        public ToolAnalysisSettings(CMosToolBase tool, Guid id)
        {
            Tool = tool;
            ID = id;
        }
    }
}
