/*
 * Enumerations for processing mode, queue state and tool state; ToolQueueBase reports enQueueState
 * in queue events and enToolState through SetToolState.
 */
namespace Branelor.CMOS.Base
{
    public enum enProcessingMode
    {
        Segment,
        File,
        Batch
    }

    public enum enQueueState
    {
        DataQueueStarted,
        DataQueueFinished,
        DataQueueCleared
    }

    public enum enToolState
    {
        Idle,
        Busy,
        Disabled
    }
}
