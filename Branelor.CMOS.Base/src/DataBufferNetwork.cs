/*
 * Holds neuron footprints keyed by unit ID and turns them into and back from one flat binary table
 * for HDF5. ToArray writes one record per unit for the soma and one per point of every axon
 * segment's smoothed path, GetDimension counts the same records, GetHdf5Type names their six
 * fields in write order, and ToData rebuilds the dictionary from such bytes. Add, Remove, Clear,
 * GetDimension, ToArray and ToData take the shared lock; Contains, Get and Set do not.
 */
using Branelor.DataStream;
using Branelor.Hdf5.FileIO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Runtime.InteropServices;

namespace Branelor.CMOS.Base
{
    public class DataBufferNetwork : DataBufferBase
    {
        public static string Type = "NetworkData";
        public static Guid TypeID = new Guid("235C3C9C-1E94-40CA-8D4B-C5DB5B079F16");

        public Dictionary<int, NeuronFootprint>.KeyCollection Keys => footprints.Keys;

        /// <summary>
        /// Set replaces this reference wholesale, so anyone holding the old dictionary no longer
        /// sees the buffer's contents.
        /// </summary>
        private Dictionary<int, NeuronFootprint> footprints = new Dictionary<int, NeuronFootprint>();

        public DataBufferNetwork(Identifier ownerID, string instance)
            : base(ownerID, new Identifier(Type, TypeID, instance, Guid.NewGuid()))
        {
        }

        public bool Contains(int unitID)
        {
            return footprints.ContainsKey(unitID);
        }

        /// <summary>
        /// Returns null, not an exception, when the unit is absent.
        /// </summary>
        public NeuronFootprint Get(int unitID)
        {
            if (Contains(unitID))
            {
                return footprints[unitID];
            }

            return null;
        }

        /// <summary>
        /// Stores the caller's dictionary itself, without the lock and without raising an event, so
        /// later changes the caller makes show up in the buffer.
        /// </summary>
        public void Set(Dictionary<int, NeuronFootprint> footprints)
        {
            this.footprints = footprints;
        }

        /// <summary>
        /// An existing unit ID has its footprint replaced. Modified is raised while the lock is
        /// still held, so handlers run inside it.
        /// </summary>
        public void Add(int unitID, NeuronFootprint footprint)
        {
            lock (update)
            {
                if (footprints.ContainsKey(unitID))
                {
                    footprints[unitID] = footprint;
                }
                else
                {
                    footprints.Add(unitID, footprint);
                }

                Notify(enState.Modified);
            }
        }

        public void Remove(int unitID)
        {
            lock (update)
            {
                footprints.Remove(unitID);
                Notify(enState.Modified);
            }
        }

        /// <summary>
        /// Cleared is raised only after the lock is released.
        /// </summary>
        public override void Clear()
        {
            lock (update)
            {
                footprints.Clear();
            }

            Notify(enState.Cleared);
        }

        /// <summary>
        /// Field order and types must match the record layout that ToArray writes: int unit ID, the
        /// item type, int axon ID, int segment ID, then double X and double Y.
        /// </summary>
        public List<Tuple<string, enRawDataType>> GetHdf5Type()
        {
            return new List<Tuple<string, enRawDataType>>()
            {
                new Tuple<string, enRawDataType>("UnitID", enRawDataType.Int),
                new Tuple<string, enRawDataType>("ItemType", enRawDataType.String),
                new Tuple<string, enRawDataType>("AxonID", enRawDataType.Int),
                new Tuple<string, enRawDataType>("SegmentID", enRawDataType.Int),
                new Tuple<string, enRawDataType>("PosX", enRawDataType.Double),
                new Tuple<string, enRawDataType>("PosY", enRawDataType.Double),
            };
        }

        /// <summary>
        /// Example: two units, one with a single axon whose two segments have 3 and 4 path points
        /// and one with no axons, give 1 + 3 + 4 + 1 = 9 records.
        /// </summary>
        public ulong[] GetDimension()
        {
            UInt64 length = 0;
            lock (update)
            {
                foreach (var unit in footprints.Values)
                {
                    length++;

                    foreach (var axonID in unit.Axons.Keys)
                    {
                        foreach (var segmentID in unit.Axons[axonID].Segments.Keys)
                        {
                            length += (UInt64)unit.Axons[axonID].Segments[segmentID].SmoothedPath.Count;
                        }
                    }
                }
            }

            return new ulong[] { length };
        }

        /// <summary>
        /// An empty buffer yields an empty array. Otherwise records follow in unit order, each soma
        /// record coming before that unit's axon records.
        /// </summary>
        public byte[] ToArray()
        {
            lock (update)
            {
                if (footprints.Count == 0)
                {
                    return new byte[0];
                }

                MemoryStream ms = new MemoryStream();
                BinaryWriter binWriter = new BinaryWriter(ms);

                foreach (var unit in footprints.Values)
                {
                    // A soma record carries -1 for the axon and segment IDs and the soma center as
                    // its position.
                    binWriter.Write(unit.ID);
                    binWriter.Write(NeuronFootprint.SomaTypePtr.ToInt64());
                    binWriter.Write(-1);
                    binWriter.Write(-1);
                    binWriter.Write(unit.SomaCenter.Item1);
                    binWriter.Write(unit.SomaCenter.Item2);

                    foreach (var axonID in unit.Axons.Keys)
                    {
                        foreach (var segmentID in unit.Axons[axonID].Segments.Keys)
                        {
                            foreach (var location in unit.Axons[axonID].Segments[segmentID].SmoothedPath)
                            {

                                binWriter.Write(unit.ID);
                                // The item type is written as the 64-bit value of a static pointer
                                // from NeuronFootprint, and ToData reads that value back as a
                                // pointer to an ANSI string.
                                binWriter.Write(NeuronFootprint.AxonTypePtr.ToInt64());
                                binWriter.Write(axonID);
                                binWriter.Write(segmentID);
                                binWriter.Write(location.Item1);
                                binWriter.Write(location.Item2);
                            }
                        }
                    }
                }

                return ms.ToArray();
            }
        }

        /// <summary>
        /// Discards the current footprints first, then reads records in the order ToArray writes
        /// them until the stream position reaches the array length. A trailing partial record makes
        /// BinaryReader throw EndOfStreamException.
        /// </summary>
        public void ToData(byte[] array)
        {
            lock (update)
            {
                footprints.Clear();

                MemoryStream ms = new MemoryStream(array);
                BinaryReader binReader = new BinaryReader(ms);

                while (binReader.BaseStream.Position < array.Length)
                {
                    var unitID = binReader.ReadInt32();
                    // The text found at that address must name an enDataType member, otherwise
                    // Enum.Parse throws.
                    var itemType = (NeuronFootprint.enDataType)Enum.Parse(typeof(NeuronFootprint.enDataType), Marshal.PtrToStringAnsi(new IntPtr(binReader.ReadInt64())));
                    var axonID = binReader.ReadInt32();
                    var segmentID = binReader.ReadInt32();
                    var posX = binReader.ReadDouble();
                    var posY = binReader.ReadDouble();

                    // Units, axons and segments are created when first seen, so records need no
                    // particular order. A soma record overwrites the center, and axon records
                    // append path points in the order they are read.
                    if (!footprints.ContainsKey(unitID))
                    {
                        footprints.Add(unitID, new NeuronFootprint(unitID));
                    }

                    if (itemType == NeuronFootprint.enDataType.Soma)
                    {
                        footprints[unitID].SomaCenter = new Tuple<double, double>(posX, posY);
                    }
                    else if (itemType == NeuronFootprint.enDataType.Axon)
                    {
                        if (!footprints[unitID].Axons.ContainsKey(axonID))
                        {
                            footprints[unitID].Axons.Add(axonID, new NeuronFootprint.Axon(axonID));
                        }

                        if (!footprints[unitID].Axons[axonID].Segments.ContainsKey(segmentID))
                        {
                            footprints[unitID].Axons[axonID].Segments.Add(segmentID, new NeuronFootprint.AxonSegment(segmentID));
                        }

                        footprints[unitID].Axons[axonID].Segments[segmentID].SmoothedPath.Add(new Tuple<double, double>(posX, posY));
                    }
                }
            }
        }
    }
}
