/*
 * Collects spikes grouped by sensor ID and converts them into and back from a flat byte array of
 * fixed-size records. Each Add overload merges into the same dictionary, creating a sensor's list
 * on first use and appending to it, then raises Modified once after releasing the lock. ToArray
 * joins each spike's own byte form, and ToData splits a byte array back into spikes and regroups
 * them by the SensorID each spike carries.
 */
using System.Collections.Generic;
using Branelor.DataStream;
using Branelor.Hdf5.FileIO;
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace Branelor.CMOS.Base
{
    public class DataBufferSpike : DataBufferBase
    {
        public static string Type = "SpikeData";
        public static Guid TypeID = new Guid("1B4E0B8B-6AF1-4B55-A685-A6D28A922EB3");

        public InfoSpike Meta { get; set; }

        public Dictionary<int, List<DataSpike>>.KeyCollection Keys => spikes.Keys;
        /// <summary>
        /// Total spike count over all sensors. ToArray reads it while already holding the lock,
        /// which works because C# locks are re-entrant on the same thread.
        /// </summary>
        public int Count
        {
            get
            {
                lock (update)
                {
                    var result = 0;
                    foreach (var sensorID in spikes.Values)
                    {
                        result += sensorID.Count;
                    }

                    return result;
                }
            }
        }

        /// <summary>
        /// Length of the first spike's waveform in the first sensor in the dictionary's enumeration
        /// order. It is 0 when there are no sensors, when that sensor's list is empty or when that
        /// first waveform is null. Other sensors are not checked, and no lock is taken.
        /// </summary>
        public int WaveformLength
        {
            get
            {
                var result = 0;
                if (spikes.Count > 0)
                {
                    var keys = new List<int>(spikes.Keys);
                    if (spikes[keys[0]].Count > 0)
                    {
                        if (spikes[keys[0]][0].Waveform != null)
                        {
                            result = spikes[keys[0]][0].Waveform.Length;
                        }
                    }
                }

                return result;
            }
        }

        private Dictionary<int, List<DataSpike>> spikes = new Dictionary<int, List<DataSpike>>();

        public DataBufferSpike(Identifier ownerID, string instance)
            : base(ownerID, new Identifier(Type, TypeID, instance, Guid.NewGuid()))
        {
            Meta = new InfoSpike();
            Meta.DataType = enRawDataType.Double;
        }

        public bool Containes(int sensorID)
        {
            return spikes.ContainsKey(sensorID);
        }

        /// <summary>
        /// Lists are appended, not replaced: adding 2 spikes for sensor 3 to a buffer already
        /// holding 5 for sensor 3 leaves 7.
        /// </summary>
        public void Add(Dictionary<int, List<DataSpike>> spikes)
        {
            lock (update)
            {
                foreach (var sensorID in spikes.Keys)
                {
                    if (!this.spikes.ContainsKey(sensorID))
                    {
                        this.spikes.Add(sensorID, new List<DataSpike>());
                    }

                    this.spikes[sensorID].AddRange(spikes[sensorID]);
                }
            }
            Notify(enState.Modified);
        }

        public void Add(int sensorID, List<DataSpike> spikes)
        {
            lock (update)
            {
                if (!this.spikes.ContainsKey(sensorID))
                {
                    this.spikes.Add(sensorID, new List<DataSpike>());
                }

                this.spikes[sensorID].AddRange(spikes);
            }

            Notify(enState.Modified);
        }

        /// <summary>
        /// Each spike goes to the list of its own SensorID, so one call may fill several sensors.
        /// </summary>
        public void Add(List<DataSpike> spikes)
        {
            lock (update)
            {
                foreach (var spike in spikes)
                {
                    if (!this.spikes.ContainsKey(spike.SensorID))
                    {
                        this.spikes.Add(spike.SensorID, new List<DataSpike>());
                    }

                    this.spikes[spike.SensorID].Add(spike);
                }
            }
            Notify(enState.Modified);
        }

        public void Add(DataSpike spike)
        {
            lock (update)
            {
                if (!spikes.ContainsKey(spike.SensorID))
                {
                    spikes.Add(spike.SensorID, new List<DataSpike>());
                }

                spikes[spike.SensorID].Add(spike);
            }

            Notify(enState.Modified);
        }

        /// <summary>
        /// Raises Modified even when the sensor ID was not present.
        /// </summary>
        public void Remove(int sensorID)
        {
            lock (update)
            {
                spikes.Remove(sensorID);
            }

            Notify(enState.Modified);
        }

        public override void Clear()
        {
            lock (update)
            {
                spikes.Clear();
            }

            Notify(enState.Cleared);
        }

        /// <summary>
        /// For a known sensor this returns the stored list itself. For an unknown one it returns a
        /// new empty list that is never added to the buffer.
        /// </summary>
        public List<DataSpike> Get(int sensorID)
        {
            lock (update)
            {
                if (spikes.ContainsKey(sensorID))
                {
                    return spikes[sensorID];
                }

                return new List<DataSpike>();
            }
        }

        /// <summary>
        /// Returns the live dictionary; the lock covers only the handoff.
        /// </summary>
        public Dictionary<int, List<DataSpike>> Get()
        {
            lock (update)
            {
                return spikes;
            }
        }

        public Dictionary<int, int> GetCount()
        {
            lock (update)
            {
                var count = new Dictionary<int, int>();
                foreach (var id in spikes.Keys)
                {
                    count.Add(id, spikes[id].Count);
                }

                return count;
            }
        }

        /// <summary>
        /// The record size comes from the first spike of the first non-empty list and is used for
        /// every spike, so all spikes must serialize to the same length. Example: 2 sensors with 3
        /// and 1 spikes of 24 bytes each give a 96-byte buffer, written sensor by sensor in key
        /// order. An empty buffer, or one whose lists are all empty, yields an empty array.
        /// </summary>
        public byte[] ToArray()
        {
            lock (update)
            {
                if (spikes.Count == 0)
                {
                    return new byte[0];
                }

                var firstList = spikes.Values.FirstOrDefault(l => l.Count > 0);
                if (firstList == null)
                {
                    return new byte[0];
                }

                var dataTypeSize = firstList[0].ToArray().Length;

                byte[] buffer = new byte[dataTypeSize * Count];

                var offset = 0;
                foreach (var sensorID in spikes.Keys)
                {
                    var spikeList = spikes[sensorID];
                    for (int i = 0; i < spikeList.Count; i++)
                    {
                        Buffer.BlockCopy(spikeList[i].ToArray(), 0, buffer, offset, dataTypeSize);
                        offset += dataTypeSize;
                    }
                }

                return buffer;
            }
        }

        /// <summary>
        /// Replaces all spikes and raises no event. dataTypeSize must be positive and should divide
        /// data.Length, because a trailing partial chunk makes BlockCopy throw.
        /// </summary>
        public void ToData(byte[] data, int dataTypeSize)
        {
            lock (update)
            {
                spikes.Clear();

                var buffer = new byte[dataTypeSize];
                for (int i = 0; i < data.Length; i += dataTypeSize)
                {
                    Buffer.BlockCopy(data, i, buffer, 0, dataTypeSize);

                    var spike = new DataSpike(buffer);

                    if (!spikes.ContainsKey(spike.SensorID))
                    {
                        spikes.Add(spike.SensorID, new List<DataSpike>());
                    }

                    spikes[spike.SensorID].Add(spike);
                }
            }
        }
    }
}
