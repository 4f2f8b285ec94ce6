/*
 * Holds the parameters of a footprint analysis, including a nested spike-detector setup. The spike
 * detector is preset so that waveforms are extracted around each detection. GetH5DataType names
 * twelve fields, and ToArray writes and ToObject reads the same fields in that same order, so all
 * three must change together. Equals and GetHashCode compare and hash those same twelve values.
 * From the nested detector, only its Threshold takes part in them. The two string-typed fields
 * travel as native pointers to unmanaged ANSI copies of their text, so a buffer carries addresses,
 * not the text itself.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

using Branelor.CMOS.Base;
using Branelor.DataStream;
using Branelor.Hdf5.FileIO;

using Tuple = System.Tuple;

namespace Branelor.CMOS.Tools
{
    public class SettingsFootprintAnalyzer : SettingsBase
    {
        public static string         Type = "SettingsFootprintAnalyzer";
        public static Guid           TypeID = new Guid("B3E6C253-2228-4A47-BA4E-7055210BA862");

        /// <summary>
        /// Has a single member, so AxonTrackingMethod always serializes as that name.
        /// </summary>
        public enum enAxonTrackingMethod { Dijkstra };

        /// <summary>
        /// Plain auto-properties: assigning them raises no events, whatever Notify holds.
        /// </summary>
        public long StdDevFrom { get; set; }
        public long StdDevTo { get; set; }
        /// <summary>
        /// Copy copies into the existing detector instead of replacing this reference.
        /// </summary>
        public SettingsSpikeDetector SpikeDetector { get; set; }
        public enAxonTrackingMethod AxonTrackingMethod { get; set; }
        public long LatencyRangeFrom { get; set; }
        public long LatencyRangeTo { get; set; }
        public bool ApplyGaussianFilter { get; set; }
        public double GaussianKernelSigma { get; set; }
        public int MinEndpointNeighbors { get; set; }
        public int MinAxonLength { get; set; }
        public int SmoothingFilterOrder { get; set; }
        public int SmoothingFilterFrameLength { get; set; }


        public SettingsFootprintAnalyzer(string name)
        {
            ID = new Identifier(Type, TypeID, name, Guid.NewGuid());
            Version = 1;
            Notify = false;

            // Of these detector defaults, only Threshold is serialized, compared or hashed by this
            // class.
            SpikeDetector = new SettingsSpikeDetector("SettingsSpikeDetectorFootprintAnalyzer");
            SpikeDetector.Threshold = 5;
            SpikeDetector.DeadTime = 0;
            SpikeDetector.ExtractWaveform = true;
            SpikeDetector.Polarity = enSpikePolarity.Absolute;
            SpikeDetector.SpikeAlignment = enSpikeAlignment.GlobalAbsoluteMax;
            SpikeDetector.PreDetectionInterval = 400;
            SpikeDetector.PostDetectionInterval = 400;
            SpikeDetector.NoiseMeasure = enNoiseMeasure.StandardDeviation;

            AxonTrackingMethod          = enAxonTrackingMethod.Dijkstra;
            StdDevFrom                  = -11000;
            StdDevTo                    = -1000;
            LatencyRangeFrom            = -100;
            LatencyRangeTo              = 2000;
            MinEndpointNeighbors        = 2; 
            MinAxonLength               = 5;
            ApplyGaussianFilter         = true;
            GaussianKernelSigma         = 3;
            SmoothingFilterOrder        = 3;
            SmoothingFilterFrameLength  = 17;

            Notify = true;
        }

        public override void Copy(SettingsBase copyFrom)
        {
            if (copyFrom is SettingsFootprintAnalyzer other)
            {
                Notify = false;

                // Unlike the activity extractor's Copy, the identifier is copied as well, via
                // ID.Copy.
                ID = other.ID.Copy();
                SpikeDetector.Copy(other.SpikeDetector);
                AxonTrackingMethod = other.AxonTrackingMethod;
                StdDevFrom = other.StdDevFrom;
                StdDevTo = other.StdDevTo;
                LatencyRangeFrom = other.LatencyRangeFrom;
                LatencyRangeTo = other.LatencyRangeTo;
                MinEndpointNeighbors = other.MinEndpointNeighbors;
                MinAxonLength = other.MinAxonLength;
                ApplyGaussianFilter = other.ApplyGaussianFilter;
                GaussianKernelSigma = other.GaussianKernelSigma;
                SmoothingFilterOrder = other.SmoothingFilterOrder;
                SmoothingFilterFrameLength = other.SmoothingFilterFrameLength;

                Notify = true;
            }
        }

        /// <summary>
        /// Twelve entries matching ToArray's write order; the two String entries are stored as
        /// 8-byte pointers, giving 80 bytes in total: five doubles or pointers plus four longs as 8
        /// bytes each, and four ints as 4 bytes each.
        /// </summary>
        public override List<Tuple<string, enRawDataType>> GetH5DataType()
        {
            return new List<Tuple<string, enRawDataType>>()
            {
                new Tuple<string, enRawDataType>("SpikeDetectorThreshold"         , enRawDataType.Double),
                new Tuple<string, enRawDataType>("AxonTrackingMethod"             , enRawDataType.String),
                new Tuple<string, enRawDataType>("StdDevFrom"                     , enRawDataType.Long),
                new Tuple<string, enRawDataType>("StdDevTo"                       , enRawDataType.Long),
                new Tuple<string, enRawDataType>("LatencyRangeFrom"               , enRawDataType.Long),
                new Tuple<string, enRawDataType>("LatencyRangeTo"                 , enRawDataType.Long),
                new Tuple<string, enRawDataType>("MinEndpointNeighbors"           , enRawDataType.Int),
                new Tuple<string, enRawDataType>("MinAxonLength"                  , enRawDataType.Int),
                new Tuple<string, enRawDataType>("ApplyGaussianFilter"            , enRawDataType.String),
                new Tuple<string, enRawDataType>("GaussianKernelSigma"            , enRawDataType.Double),
                new Tuple<string, enRawDataType>("SmoothingFilterOrder"           , enRawDataType.Int),
                new Tuple<string, enRawDataType>("SmoothingFilterFrameLength"     , enRawDataType.Int)
            };
        }
                
        public override byte[] ToArray()
        {
            MemoryStream writerMemoryStream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(writerMemoryStream);

            writer.Write((double)SpikeDetector.Threshold);
            // StringToHGlobalAnsi places an ANSI copy of the enum name in unmanaged memory; only
            // its address, widened to long, goes into the buffer.
            writer.Write((long) Marshal.StringToHGlobalAnsi(AxonTrackingMethod.ToString().Trim()).ToInt64());

            writer.Write((long)StdDevFrom);
            writer.Write((long)StdDevTo);

            writer.Write((long)LatencyRangeFrom);
            writer.Write((long)LatencyRangeTo);

            writer.Write((int)MinEndpointNeighbors);
            writer.Write((int)MinAxonLength);
            
            // The bool is stored the same way, as the address of its text "True" or "False".
            writer.Write((long)Marshal.StringToHGlobalAnsi(ApplyGaussianFilter.ToString().Trim()).ToInt64());
            writer.Write((double)GaussianKernelSigma);

            // Already int, so these write 4 bytes each, like the two int casts above.
            writer.Write(SmoothingFilterOrder);
            writer.Write(SmoothingFilterFrameLength);

            return writerMemoryStream.ToArray();
        }

        /// <summary>
        /// Reads fields in exactly ToArray's order and ignores version. The pointer fields are
        /// dereferenced with PtrToStringAnsi, so the buffer must come from ToArray in this process
        /// while that memory is still allocated. Enum.Parse and bool.Parse throw on unexpected
        /// text.
        /// </summary>
        public override void ToObject(byte[] buffer, int version)
        {
            BinaryReader reader = new BinaryReader(new MemoryStream(buffer));

            Notify = false;

            SpikeDetector.Threshold = reader.ReadDouble();
            AxonTrackingMethod      = (enAxonTrackingMethod) Enum.Parse(typeof(enAxonTrackingMethod), Marshal.PtrToStringAnsi((IntPtr) reader.ReadInt64()));

            StdDevFrom              = reader.ReadInt64();
            StdDevTo                = reader.ReadInt64();

            LatencyRangeFrom        = reader.ReadInt64();
            LatencyRangeTo          = reader.ReadInt64();

            MinEndpointNeighbors    = reader.ReadInt32();
            MinAxonLength           = reader.ReadInt32();
            ApplyGaussianFilter     = bool.Parse(Marshal.PtrToStringAnsi((IntPtr) reader.ReadInt64()));
            GaussianKernelSigma     = reader.ReadDouble();

            SmoothingFilterOrder    = reader.ReadInt32();
            SmoothingFilterFrameLength = reader.ReadInt32();
            
            Notify = true;
        }

        /// <summary>
        /// Requires the exact runtime type, so a derived instance never equals this one, then
        /// compares field by field.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            if (obj.GetType() != typeof(SettingsFootprintAnalyzer))
            {
                return false;
            }
            return Equals((SettingsFootprintAnalyzer)obj);
        }

        /// <summary>
        /// Doubles are compared with ==, so 3.0 and 3.0000001 differ. ID and the other detector
        /// settings do not take part.
        /// </summary>
        private bool Equals(SettingsFootprintAnalyzer other)
        {
            return SpikeDetector.Threshold                           == other.SpikeDetector.Threshold && 
                   AxonTrackingMethod                       == other.AxonTrackingMethod && 
                   StdDevFrom                               == other.StdDevFrom &&                 
                   StdDevTo                                 == other.StdDevTo &&                 
                   LatencyRangeFrom                         == other.LatencyRangeFrom &&                 
                   LatencyRangeTo                           == other.LatencyRangeTo &&                 
                   MinEndpointNeighbors                     == other.MinEndpointNeighbors &&                 
                   MinAxonLength                            == other.MinAxonLength &&                 
                   ApplyGaussianFilter                      == other.ApplyGaussianFilter &&                 
                   GaussianKernelSigma                      == other.GaussianKernelSigma && 
                   SmoothingFilterOrder                     == other.SmoothingFilterOrder &&                 
                   SmoothingFilterFrameLength               == other.SmoothingFilterFrameLength;
        }

        /// <summary>
        /// Multiply-by-397-and-xor combination over the same fields Equals compares, so equal
        /// objects hash alike. unchecked lets the multiplication wrap on overflow instead of
        /// throwing. Int fields are mixed in directly, since an int's hash code is its own value.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                int hashCode =  SpikeDetector.Threshold.GetHashCode();
                hashCode = (hashCode * 397) ^ AxonTrackingMethod.GetHashCode();
                hashCode = (hashCode * 397) ^ StdDevFrom.GetHashCode();
                hashCode = (hashCode * 397) ^ StdDevTo.GetHashCode();
                hashCode = (hashCode * 397) ^ LatencyRangeFrom.GetHashCode();
                hashCode = (hashCode * 397) ^ LatencyRangeTo.GetHashCode();
                hashCode = (hashCode * 397) ^ MinEndpointNeighbors;
                hashCode = (hashCode * 397) ^ MinAxonLength;
                hashCode = (hashCode * 397) ^ ApplyGaussianFilter.GetHashCode();
                hashCode = (hashCode * 397) ^ GaussianKernelSigma.GetHashCode();
                hashCode = (hashCode * 397) ^ SmoothingFilterOrder;
                hashCode = (hashCode * 397) ^ SmoothingFilterFrameLength;
                return hashCode;
            }
        }
    }
}
