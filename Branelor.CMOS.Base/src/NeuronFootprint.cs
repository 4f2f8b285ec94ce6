/*
 * Describes one neuron as a soma center plus axons, each split into numbered segments that hold an
 * ordered path of points and a conduction velocity. ToArray flattens this into fixed-size binary
 * records, one for the soma and one per path point, and the byte-array constructor rebuilds the
 * axons and segments from those records, appending points in record order. GetH5DataType lists the
 * record columns in the order ToArray writes them. The item type field holds the address of one of
 * two process-wide ANSI strings, so the bytes can be read back only in the process that wrote
 * them.
 */
using Branelor.DataStream;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using BranelorXY = System.Tuple<double, double>;

namespace Branelor.CMOS.Base
{
    public class NeuronFootprint
    {
        public class AxonSegment
        {
            public int ID { get; private set; }
            public List<BranelorXY> SmoothedPath { get; private set; }

            public double ConductionVelocity { get; set; }

            public AxonSegment()
            {
                ID = -1;
                ConductionVelocity = 0.0;
                SmoothedPath = new List<BranelorXY>();
            }

            public AxonSegment(int id)
            {
                ID = id;
                ConductionVelocity = 0.0;
                SmoothedPath = new List<BranelorXY>();
            }

            public AxonSegment(int id, List<BranelorXY> smoothedPath, double conductionVelocity)
            {
                ID = id;
                ConductionVelocity = conductionVelocity;
                SmoothedPath = smoothedPath;
            }
        }

        public class Axon
        {
            public int ID { get; set; }
            public Dictionary<int, AxonSegment> Segments { get; set; }

            public Axon()
            {
                ID = -1;
                Segments = new Dictionary<int, AxonSegment>();
            }

            public Axon(int id)
            {
                ID = id;
                Segments = new Dictionary<int, AxonSegment>();
            }
        }

        public enum enDataType { Soma, Axon }

        // The item type strings the ToArray bytes point at; allocated once and kept, as those bytes are read after ToArray returns.
        internal static readonly IntPtr SomaTypePtr = Marshal.StringToHGlobalAnsi(enDataType.Soma.ToString());
        internal static readonly IntPtr AxonTypePtr = Marshal.StringToHGlobalAnsi(enDataType.Axon.ToString());

        public int ID { get; private set; }

        public BranelorXY SomaCenter { get; set; }
        public Dictionary<int, Axon> Axons { get; private set; }

        public NeuronFootprint(int id, BranelorXY somaCenter, Dictionary<int, Axon> axons)
        {
            ID = id;
            SomaCenter = somaCenter;
            Axons = axons;
        }

        /// <summary>
        /// Reads 36-byte records (Int32 unit ID, Int64 type address, two Int32 IDs, two doubles)
        /// until the array ends; a trailing partial record makes BinaryReader throw
        /// EndOfStreamException.
        /// </summary>
        public NeuronFootprint(byte[] array)
        {
            SomaCenter = new BranelorXY(0.0, 0.0);
            Axons = new Dictionary<int, Axon>();

            var ms = new MemoryStream(array);
            var reader = new BinaryReader(ms);
            while (reader.BaseStream.Position < array.Length)
            {
                // Each record carries the unit ID, so ID ends up as the value in the last record
                // read.
                ID = reader.ReadInt32();
                // The 64-bit value is turned back into an address and the ANSI string there is
                // parsed as the enum name, which works only for addresses taken from SomaTypePtr
                // or AxonTypePtr in this process.
                var itemType = (enDataType)Enum.Parse(typeof(enDataType), Marshal.PtrToStringAnsi((IntPtr)reader.ReadInt64()));
                var axonID = reader.ReadInt32();
                var axonSegBinID = reader.ReadInt32();
                var posX = reader.ReadDouble();
                var posY = reader.ReadDouble();
                if (itemType == enDataType.Soma)
                {
                    // The soma record's axon and segment fields are ignored; a later soma record
                    // would overwrite the center.
                    SomaCenter = new BranelorXY(posX, posY);
                }
                else if (itemType == enDataType.Axon)
                {
                    if (!Axons.ContainsKey(axonID))
                    {
                        Axons.Add(axonID, new Axon(axonID));
                    }

                    if (!Axons[axonID].Segments.ContainsKey(axonSegBinID))
                    {
                        // Segments rebuilt here keep conduction velocity 0.0, since the records
                        // carry none.
                        Axons[axonID].Segments.Add(axonSegBinID, new AxonSegment(axonSegBinID));
                    }

                    Axons[axonID].Segments[axonSegBinID].SmoothedPath.Add(new BranelorXY(posX, posY));
                }
            }
        }

        public NeuronFootprint(int id)
        {
            ID = id;
            SomaCenter = new BranelorXY(0.0, 0.0);
            Axons = new Dictionary<int, Axon>();
        }

        public void AddAxonSegment(int axonID, int segmentID, List<BranelorXY> smoothedPath, double conductionVelocity)
        {
            if (!Axons.ContainsKey(axonID)) { Axons.Add(axonID, new Axon(axonID)); }
            // The segment is added when missing and then assigned again unconditionally, so the
            // end state is always the new segment, replacing any existing one with the same ID.
            if (!Axons[axonID].Segments.ContainsKey(segmentID)) { Axons[axonID].Segments.Add(segmentID, new AxonSegment(segmentID, smoothedPath, conductionVelocity)); }

            Axons[axonID].Segments[segmentID] = new AxonSegment(segmentID, smoothedPath, conductionVelocity);
        }

        public void AddAxonSegment(int axonID, AxonSegment axonSegment)
        {
            // Stores the caller's segment object under its own ID, replacing any existing segment
            // with that ID.
            if (!Axons.ContainsKey(axonID)) { Axons.Add(axonID, new Axon(axonID)); }
            if (!Axons[axonID].Segments.ContainsKey(axonSegment.ID)) { Axons[axonID].Segments.Add(axonSegment.ID, axonSegment); }

            Axons[axonID].Segments[axonSegment.ID] = axonSegment;
        }

        public byte[] ToArray()
        {
            var ms = new MemoryStream();
            var writer = new BinaryWriter(ms);

            // The soma record comes first, with -1 in the axon and segment fields.
            writer.Write(ID);
            writer.Write(SomaTypePtr.ToInt64());
            writer.Write(-1);
            writer.Write(-1);
            writer.Write(SomaCenter.Item1);
            writer.Write(SomaCenter.Item2);

            // Every path point becomes its own record repeating the unit, axon and segment IDs: a
            // soma plus one segment of 3 points and another of 2 gives 6 records, 216 bytes.
            // Conduction velocity is not written.
            foreach (var axonID in Axons.Keys)
            {
                foreach (var segmentID in Axons[axonID].Segments.Keys)
                {
                    foreach (var point in Axons[axonID].Segments[segmentID].SmoothedPath)
                    {
                        writer.Write(ID);
                        writer.Write(AxonTypePtr.ToInt64());
                        writer.Write(axonID);
                        writer.Write(segmentID);
                        writer.Write(point.Item1);
                        writer.Write(point.Item2);
                    }
                }
            }

            return ms.ToArray();
        }

        /// <summary>
        /// Column order matches the field order of each ToArray record; ItemType is declared as a
        /// string where the record holds the 8-byte address of the type string.
        /// </summary>
        public List<Tuple<string, enRawDataType>> GetH5DataType()
        {
            return new List<Tuple<string, enRawDataType>>()
            {
                new Tuple<string, enRawDataType>("UnitID", enRawDataType.Int),
                new Tuple<string, enRawDataType>("ItemType", enRawDataType.String),
                new Tuple<string, enRawDataType>("AxonID", enRawDataType.Int),
                new Tuple<string, enRawDataType>("SegmentID", enRawDataType.Int),
                new Tuple<string, enRawDataType>("PosX", enRawDataType.Double),
                new Tuple<string, enRawDataType>("PosY", enRawDataType.Double)
            };
        }
    }
}
