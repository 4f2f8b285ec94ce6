/*
 * Keeps a list of spatial ROIs under the shared lock and raises Modified after Add, Cleared after
 * Clear, and Modified then Finished after Set, each raised after the lock is released. Get returns
 * a copy of the list, so callers can iterate it while others add.
 */
using Branelor.Hdf5.FileIO;
using System;
using System.Collections.Generic;

namespace Branelor.CMOS.Base
{
    public class DataBufferRoi : DataBufferBase
    {
        public static string Type = "RoiData";
        public static Guid TypeID = new Guid("1FAF620B-13F9-4CB0-9609-847802AD6204");

        private List<SpatialRoi> rois;

        public DataBufferRoi(Identifier ownerID, string instance)
            : base(ownerID, new Identifier(Type, TypeID, instance, Guid.NewGuid()))
        {
            rois = new List<SpatialRoi>();
        }

        public void Add(SpatialRoi roi)
        {
            lock (update)
            {
                rois.Add(roi);
            }

            Notify(enState.Modified);
        }

        public override void Clear()
        {
            lock (update)
            {
                rois.Clear();
            }

            Notify(enState.Cleared);
        }

        public List<SpatialRoi> Get()
        {
            lock (update)
            {
                return new List<SpatialRoi>(rois);
            }
        }

        /// <summary>
        /// Keeps the given list itself rather than a copy, so later changes the caller makes reach
        /// the buffer.
        /// </summary>
        public void Set(List<SpatialRoi> newRois)
        {
            lock (update)
            {
                rois = newRois;
            }

            Notify(enState.Modified);
            Notify(enState.Finished);
        }
    }
}
