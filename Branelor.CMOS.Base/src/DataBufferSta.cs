/*
 * Accumulates averaged data per unit and ROI: each pair has a summed DataBlock and a sweep count,
 * and reading divides the sum by the count. Create or Add sets up a pair, Sum adds the frames of a
 * window around one time stamp and counts it as a sweep, and Get returns averaged blocks. Three
 * concurrent dictionaries keyed by unit ID hold the sums, the counts and each unit's UnitInfo, and
 * Remove and Clear act on all three.
 */
using Branelor.DataStream;
using Branelor.Hdf5.FileIO;
using BranelorFilterLib;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Branelor.CMOS.Base
{
    public class DataBufferSta : DataBufferBase
    {
        public static string Type = "TriggerAveragedData";
        public static Guid TypeID = new Guid("53DFCFBB-6698-4173-A7FE-3759469FC3DE");

        public ICollection<int> Keys => staBlocks.Keys;

        // Key: unit id, key2: roi id
        private readonly ConcurrentDictionary<int, Dictionary<int, DataBlock<double>>> staBlocks = new ConcurrentDictionary<int, Dictionary<int, DataBlock<double>>>();

        // Key: unit id, key2: roi id
        // Int: respective number of sweeps
        private readonly ConcurrentDictionary<int, Dictionary<int, int>> staNs = new ConcurrentDictionary<int, Dictionary<int, int>>();

        // Key: unit id
        private readonly ConcurrentDictionary<int, UnitInfo> UnitsInfo = new ConcurrentDictionary<int, UnitInfo>();

        /// <summary>Constructor.</summary>
        public DataBufferSta(Identifier ownerID, string instance) : base(ownerID, new Identifier(Type, TypeID, instance, Guid.NewGuid()))
        {
        }

        /// <summary>Constructor.</summary>
        public DataBufferSta() : base(new Identifier(), new Identifier())
        {
        }

        /// <summary>Removes all data of a unit from this DataBufferSta</summary>
        public void Remove(int unitID)
        {
            Dictionary<int, DataBlock<double>> blocks;
            Dictionary<int, int> ns;
            UnitInfo unitInfo;

            // Absent unit IDs are ignored, and unlike Clear this raises no event.
            staBlocks.TryRemove(unitID, out blocks);
            staNs.TryRemove(unitID, out ns);
            UnitsInfo.TryRemove(unitID, out unitInfo);
        }

        /// <summary>Clears the DataBuffer</summary>
        public override void Clear()
        {
            staBlocks.Clear();
            staNs.Clear();
            UnitsInfo.Clear();

            Notify(enState.Cleared);
        }

        public UnitInfo GetStaUnitInfo(int unitID)
        {
            if (UnitsInfo.ContainsKey(unitID))
            {
                return UnitsInfo[unitID];
            }
            return UnitInfo.Invalid;
        }

        /// <summary>
        /// Only units with at least one counted sweep are listed, as copies sorted by ID. Units set
        /// up by Create but never summed have a count of 0 and are left out.
        /// </summary>
        public List<UnitInfo> GetStaUnitInfo()
        {
            List<UnitInfo> result = new List<UnitInfo>();

            foreach (var unitID in UnitsInfo.Keys)
            {
                if (GetN(unitID) > 0)
                {
                    result.Add(GetStaUnitInfo(unitID).Copy());
                }
            }

            return new List<UnitInfo>(result.OrderBy((x) => x.ID));
        }

        /// <summary>Return the value of n for a given unit.</summary>
        public int GetN(int unitID)
        {
            // Uses the count of the unit's first ROI in enumeration order, so it assumes that all
            // ROIs of a unit share the same count.
            if (staNs.ContainsKey(unitID))
            {
                return staNs[unitID].First().Value;
            }

            return 0;
        }

        /// <summary>Adds a data block to the DataBufferSta.</summary>
        public void Add(int unitID, UnitInfo unitInfo, int roiID, DataBlock<Double> dataBlock, int sweeps = 1)
        {
            // A unit ID may be reused only with an equal UnitInfo, otherwise ArgumentException is
            // thrown. An ROI that is already present is left untouched, including its sweep count.
            if (UnitsInfo.ContainsKey(unitID) && !UnitsInfo[unitID].Equals(unitInfo))
            {
                throw new ArgumentException("ID must be unique!");
            }
            if (staBlocks.ContainsKey(unitID) && staBlocks[unitID].ContainsKey(roiID))
            {
                return;
            }
            if (!staBlocks.ContainsKey(unitID))
            {
                staBlocks.TryAdd(unitID, new Dictionary<int, DataBlock<double>>());
            }
            if (!staNs.ContainsKey(unitID))
            {
                staNs.TryAdd(unitID, new Dictionary<int, int>());
            }
            UnitsInfo[unitID] = unitInfo;
            staBlocks[unitID][roiID] = dataBlock;
            // sweeps is the count of sweeps that the stored sum covers, and Get divides by it.
            staNs[unitID][roiID] = sweeps;
        }

        public bool Exist(int unitID)
        {
            return staBlocks.ContainsKey(unitID);
        }

        public bool Exist(int unitID, int roiID)
        {
            return Exist(unitID) && staBlocks[unitID].ContainsKey(roiID);
        }

        /// <summary>
        /// Entries are keyed by unitInfo.ID, and an existing UnitInfo for that ID is kept. An ROI
        /// that already exists makes Dictionary.Add throw. The new block starts with a sweep count
        /// of 0.
        /// </summary>
        public void Create(int unitID, UnitInfo unitInfo, int roiID, DataBlockMeta meta, int[] dims)
        {
            if (!UnitsInfo.ContainsKey(unitInfo.ID))
            {
                UnitsInfo[unitInfo.ID] = unitInfo;
            }
            if (!staBlocks.ContainsKey(unitInfo.ID))
            {
                staBlocks.TryAdd(unitInfo.ID, new Dictionary<int, DataBlock<double>>());
            }

            staBlocks[unitInfo.ID].Add(roiID, new DataBlock<double>(dims, meta));

            if (!staNs.ContainsKey(unitInfo.ID))
            {
                staNs.TryAdd(unitInfo.ID, new Dictionary<int, int>());
            }

            staNs[unitInfo.ID].Add(roiID, 0);
        }

        /// <summary>Adds the frames around a time stamp to the summed data of a unit and roi</summary>
        public void Sum(int unitID, int roiID, DataBlock<Double> dataBlock, long timeStamp, long from, long to)
        {
            if (staBlocks.ContainsKey(unitID))
            {
                // The window from timeStamp + from to timeStamp + to must lie strictly inside the
                // block's range, otherwise nothing is summed. Example: timeStamp 1000, from -50,
                // to 150, block From 0, To 10000 and Tick 10 give frameOffset (1000 - 0 - 50) / 10
                // = 95 and frameNum 200 / 10 = 20.
                if (timeStamp + from > dataBlock.Meta.From && timeStamp + to < dataBlock.Meta.To)
                {
                    int frameOffset = (int)((timeStamp - dataBlock.Meta.From + from) / dataBlock.Meta.Tick);
                    int frameNum = (int)(Math.Abs(to - from) / dataBlock.Meta.Tick);
                    staBlocks[unitID][roiID].SumFrames(0, dataBlock, frameOffset, frameNum);
                    staNs[unitID][roiID] += 1;
                }
                // Modified is raised for any known unit, even when the window was rejected. A
                // missing ROI makes the lookups above throw KeyNotFoundException.
                Notify(enState.Modified);
            }
        }

        public DataBlock<double> Get(int unitID, int roiID)
        {
            if (staBlocks == null)
            {
                return null;
            }

            DataBlock<double> result = null;
            if (staBlocks.ContainsKey(unitID) && staNs.ContainsKey(unitID))
            {
                // The division is done in double, so a count of 0 (created but never summed)
                // yields infinity or NaN rather than an exception. An unknown unit returns null.
                double n = staNs[unitID][roiID];
                result = new DataBlock<double>(staBlocks[unitID][roiID]);

                result.ApplyToAll((x) => x / n);
            }

            return result;
        }

        public Dictionary<int, DataBlock<double>> Get(int unitID)
        {
            if (staBlocks == null)
            {
                return null;
            }

            // Averages every ROI of the unit; an unknown unit yields an empty dictionary rather
            // than null.
            var timeSeries = new Dictionary<int, DataBlock<double>>();
            if (staBlocks.ContainsKey(unitID) && staNs.ContainsKey(unitID))
            {
                foreach (int roiId in staBlocks[unitID].Keys)
                {
                    double n = staNs[unitID][roiId];
                    var result = new DataBlock<double>(staBlocks[unitID][roiId]);
                    result.ApplyToAll((x) => x / n);
                    timeSeries.Add(roiId, result);
                }
            }

            return timeSeries;
        }

        /// <summary>Checks if the buffer contains a Sta</summary>
        public bool Contains(int unitID)
        {
            return staBlocks.ContainsKey(unitID) && staNs.ContainsKey(unitID);
        }

        /// <summary>Returns the UnitInfo for a sta signal</summary>
        public UnitInfo GetUnitInfo(int unitID)
        {
            if (UnitsInfo.ContainsKey(unitID))
            {
                return UnitsInfo[unitID];
            }

            return UnitInfo.Invalid;
        }

        /// <summary>Converts internal Data array into byte array</summary>
        public byte[] ToArray(int unitID, int roiID)
        {
            // The bytes hold the raw sums, not divided by the sweep count; Contains checks only
            // the unit. Example: a block of 100 doubles gives 800 bytes.
            if (!Contains(unitID))
            {
                throw new Exception("Missing Sta in data buffer. SensorID = " + unitID);
            }

            var array = new byte[sizeof(double) * staBlocks[unitID][roiID].Data.Length];
            Buffer.BlockCopy(staBlocks[unitID][roiID].Data, 0, array, 0, array.Length);

            return array;
        }

        public enRawDataType GetH5DataType()
        {
            return enRawDataType.Double;
        }

        /// <summary>
        /// Converts each dimension to ulong for HDF5; the unit and the ROI must both exist.
        /// </summary>
        public ulong[] GetDimension(int unitID, int roiID)
        {
            var dims = new ulong[staBlocks[unitID][roiID].Dims.Length];
            for (int i = 0; i < staBlocks[unitID][roiID].Dims.Length; i++)
            {
                dims[i] = (ulong)staBlocks[unitID][roiID].Dims[i];
            }
            return dims;
        }
    }
}
