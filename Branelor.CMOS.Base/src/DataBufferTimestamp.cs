/*
 * Keeps spike time stamps per unit ID under the update lock, appending new stamps to each unit's
 * list and raising Modified or Cleared once the lock is released. Unit selection is stored as the
 * Selected flag on each stored UnitInfo, and each selection method raises its own event after
 * setting that flag. Callers get copies of selected units, but Keys and the Get overloads return
 * the buffer's own collections, which later Add or Clear calls keep changing.
 */
using Branelor.Hdf5.FileIO;
using System;
using System.Collections.Generic;

namespace Branelor.CMOS.Base
{
    public class DataBufferTimestamp : DataBufferBase
    {
        public static string Type = "TimeStampData";
        public static Guid TypeID = new Guid("EEF94B16-27D5-4D69-970B-7210D524CE53");

        public event Action EvtUnitSelectionCleared;
        public event Action<List<int>> EvtUnitSelectionSelectCollection;
        public event Action<int> EvtUnitSelectionSelect;
        public event Action<int> EvtUnitSelectionDeselect;

        public Dictionary<int, TimeStampData>.KeyCollection Keys { get { return timeStamps.Keys; } }
        /// <summary>
        /// Built under the lock from each stored unit whose Selected flag is set, adding the result
        /// of UnitInfo.Copy() rather than the stored object; an empty buffer or no selection yields
        /// an empty list.
        /// </summary>
        public List<UnitInfo> SelectedUnits
        {
            get
            {
                var units = new List<UnitInfo>();

                lock (update)
                {
                    foreach (var id in timeStamps.Keys)
                    {
                        if (timeStamps[id].UnitInfo.Selected)
                        {
                            units.Add(timeStamps[id].UnitInfo.Copy());
                        }
                    }
                }

                return units;
            }

        }


        public DataBufferTimestamp(Identifier ownerID, string instance) : base(ownerID, new Identifier(Type, TypeID, instance, Guid.NewGuid()))
        {
        }




        private Dictionary<int, TimeStampData> timeStamps = new Dictionary<int, TimeStampData>();

        /// <summary>
        /// For a key not yet stored, a new entry is made from that batch's UnitInfo; for an
        /// existing key the stored UnitInfo is kept and only the stamps are appended, with no
        /// sorting or de-duplication. Modified is raised even for an empty batch.
        /// </summary>
        public void Add(Dictionary<int, TimeStampData> timeStamps)
        {
            lock (update)
            {
                foreach (var key in timeStamps.Keys)
                {
                    if (!this.timeStamps.ContainsKey(key)) { this.timeStamps.Add(key, new TimeStampData(timeStamps[key].UnitInfo)); }
                    this.timeStamps[key].TimeStamps.AddRange(timeStamps[key].TimeStamps);
                }
            }
            Notify(enState.Modified);
        }
        public void Add(UnitInfo unitInfo, List<long> timeStamps)
        {
            lock (update)
            {
                if (!this.timeStamps.ContainsKey(unitInfo.ID)) { this.timeStamps.Add(unitInfo.ID, new TimeStampData(unitInfo)); }
                this.timeStamps[unitInfo.ID].TimeStamps.AddRange(timeStamps);
            }
            Notify(enState.Modified);
        }
        public void Add(UnitInfo unitInfo, long timeStamp)
        {
            lock (update)
            {
                if (!timeStamps.ContainsKey(unitInfo.ID)) { timeStamps.Add(unitInfo.ID, new TimeStampData(unitInfo)); }
                timeStamps[unitInfo.ID].TimeStamps.Add(timeStamp);
            }
            Notify(enState.Modified);
        }
        /// <summary>
        /// Modified is raised even when the unit was not stored.
        /// </summary>
        public void Remove(UnitInfo unitInfo)
        {
            lock (update)
            {
                if (timeStamps.ContainsKey(unitInfo.ID))
                {
                    timeStamps.Remove(unitInfo.ID);
                }
            }
            Notify(enState.Modified);
        }
        public override void Clear()
        {
            // True when the buffer held entries before clearing, so Cleared fires only if
            // something was removed; the count is read before the lock is taken.
            var wasEmpty = timeStamps.Count > 0;
            lock (update)
            {
                timeStamps.Clear();
            }
            if (wasEmpty) { Notify(enState.Cleared); }
        }
        public void ClearUnitSelection()
        {
            lock (update)
            {
                foreach (var id in timeStamps.Keys)
                {
                    timeStamps[id].UnitInfo.Selected = false;
                }
            }
            EvtUnitSelectionCleared?.Invoke();
        }
        /// <summary>
        /// Only IDs present in the buffer are flagged, but the event receives the caller's whole
        /// list, unknown IDs included; SelectUnit and DeselectUnit likewise raise their events for
        /// unknown IDs.
        /// </summary>
        public void SelectUnits(List<int> unitIDs)
        {
            lock (update)
            {
                foreach (var id in unitIDs)
                {
                    if (timeStamps.ContainsKey(id)) { timeStamps[id].UnitInfo.Selected = true; }
                }
            }
            EvtUnitSelectionSelectCollection?.Invoke(unitIDs);
        }
        public void SelectUnit(int unitID)
        {
            lock (update)
            {
                if (timeStamps.ContainsKey(unitID)) { timeStamps[unitID].UnitInfo.Selected = true; }
            }
            EvtUnitSelectionSelect?.Invoke(unitID);
        }
        public void DeselectUnit(int unitID)
        {
            lock (update)
            {
                if (timeStamps.ContainsKey(unitID)) { timeStamps[unitID].UnitInfo.Selected = false; }
            }
            EvtUnitSelectionDeselect?.Invoke(unitID);
        }

        /// <summary>
        /// Returns the stored list itself, so callers see later appends and their own changes reach
        /// the buffer; an unknown unit gets a fresh empty list that is not stored.
        /// </summary>
        public List<long> Get(UnitInfo unitInfo)
        {
            lock (update)
            {
                if (timeStamps.ContainsKey(unitInfo.ID))
                {
                    return timeStamps[unitInfo.ID].TimeStamps;
                }
            }
            return new List<long>();
        }
        /// <summary>
        /// An unknown ID gets a new TimeStampData from its parameterless constructor, which is not
        /// added to the buffer.
        /// </summary>
        public TimeStampData Get(int unitID)
        {
            lock (update)
            {
                if (timeStamps.ContainsKey(unitID))
                {
                    return timeStamps[unitID];
                }
            }
            return new TimeStampData();
        }
        /// <summary>
        /// Returns the buffer's own dictionary; the lock covers only the return, not the caller's
        /// later reads.
        /// </summary>
        public Dictionary<int, TimeStampData> Get()
        {
            lock (update)
            {
                return timeStamps;
            }
        }
    }
}
