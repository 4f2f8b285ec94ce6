/*
 * Records which time intervals this analysis tool has processed, so that a finished analysis can
 * be recognised later. SetInterval registers an interval with To reset to From and makes it
 * current. Later calls stamp progress into the current interval's To and into data buffers, and
 * IsAnalysisComplete compares the recorded intervals with the requested ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Branelor.Hdf5.FileIO;
using Branelor.Tools;


namespace Branelor.CMOS.Base
{
    public abstract class CMosAnalysisToolBase : CMosToolBase
    {
        // time of my analysis done
        protected AnalysisInfo analysisDone;

        public CMosAnalysisToolBase(Identifier id)
            : base(id)
        {
            analysisDone = new AnalysisInfo();
        }
        
        public abstract ResultTuple LoadH5(Hdf5Group group);
        public abstract void LoadTemplateH5(Hdf5Group group);
        public abstract void SaveH5(Writer writer);
        public abstract void SaveTemplateH5(Writer writer);

        protected int   currentIntervalID   = NO_INTERVAL;

        const int NO_INTERVAL = -1;

        public abstract void    Clear();

        public void SetInterval(AnalysisInfo.Interval interval)
        {
            // A new ID gets an empty interval first, so DeepCopy always has a target.
            if (!analysisDone.Intervals.ContainsKey(interval.ID))
            {
                analysisDone.Intervals.Add(interval.ID, new AnalysisInfo.Interval());
            }
            analysisDone.Intervals[interval.ID].DeepCopy(interval);
            // Progress starts at zero length and only grows as SetIntervalTimeStamp moves To
            // forward. Until then the stored copy differs in To from any requested interval whose
            // To is past From.
            analysisDone.Intervals[interval.ID].To = analysisDone.Intervals[interval.ID].From;
            currentIntervalID = interval.ID;
        }

        public void ClearIntervals()
        {
            analysisDone.Intervals.Clear();
            currentIntervalID = NO_INTERVAL;
        }

        protected void SetIntervalTimeStamp(long to)
        {

            // This is a no-op when there is no current interval, such as after ClearIntervals left
            // the ID at -1.
            if (analysisDone.Intervals.ContainsKey(currentIntervalID))
            {
                analysisDone.Intervals[currentIntervalID].To = to;
            }
        }

        public bool IsAnalysisComplete(Dictionary<int, AnalysisInfo.Interval> intervals)
        {
            // Counts are compared first, so an extra recorded interval also makes the analysis
            // incomplete.
            if (intervals.Count != analysisDone.Intervals.Count) return false;

            foreach (var id in intervals.Keys)
            {
                if (!analysisDone.Intervals.ContainsKey(id))
                    return false;
                if (!analysisDone.Intervals[id].Equals(intervals[id]))
                    return false;
            }

            return true;
        }

        protected static void ClearBuffer(DataBufferBase buffer)
        {
            buffer.Clear();
            // -1 marks an empty buffer. UpdateAnalysisTimestamps depends on this marker.
            buffer.From = -1;
            buffer.To = -1;
        }

        protected void UpdateAnalysisTimestamps(DataBufferBase buffer, long timeStamp)
        {
            // Only the first update after ClearBuffer sets From, taking it from the current
            // interval. If there is no current interval, From stays -1.
            if (buffer.From == -1 && analysisDone.Intervals.ContainsKey(currentIntervalID))
            {
                buffer.From = analysisDone.Intervals[currentIntervalID].From;
            }
            buffer.To = timeStamp;
        }

       
    }
}
