/*
 * Checks edge cases of the sorting data model, mostly empty inputs, and how they survive
 * serialization through XML or byte arrays. Each test builds a small object, round-trips or
 * queries it, and asserts two things: empty parts are read back as empty, and non-empty parts keep
 * their IDs and values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Branelor.CMOS.Base;
using Branelor.DataStream;
using Branelor.Hdf5.FileIO;
using Xunit;

namespace Branelor.CMOS.Base.Tests
{
    public class SortingModelTests
    {
        [Fact]
        public void PeakSource_TakesAnEmptyPeakList()
        {
            var source = new MemoryPeakSource();

            // An empty peak list must be accepted and leave Count at zero.
            source.Set(new List<SourcePeak>(), 40);

            Assert.Equal(0, source.Count);
        }

        [Fact]
        public void MergedSpatialRoi_ReadsBackAnEmptyContainedRoi()
        {
            var merged = new MergedSpatialRoi();
            // ROI 1 has no sensors and ROI 2 has one; the keys passed here become the keys of
            // ContainedRois.
            merged.MergeWith(1, new SpatialRoi());
            merged.MergeWith(2, new SpatialRoi(new[] { new Point2(3, 4) }));
            var text = new StringWriter();
            using (var writer = XmlWriter.Create(text))
            {
                merged.Write(writer);
            }

            var read = new MergedSpatialRoi();
            using (var reader = XmlReader.Create(new StringReader(text.ToString())))
            {
                // MoveToContent skips the XML declaration and stops on the root element, where
                // Read begins.
                reader.MoveToContent();
                read.Read(reader);
            }

            Assert.Equal(0, read.ContainedRois[1].SensorCount);
            Assert.Equal(1, read.ContainedRois[2].SensorCount);
        }

        [Fact]
        public void SpatialRoi_WithoutSensorsIsContainedInAFrame()
        {
            // A ROI with no sensors counts as contained in any frame.
            Assert.True(new SpatialRoi().IsContainedInFrame(new Frame(1, 1, 10, 10)));
        }

        [Fact]
        public void NeuronFootprint_KeepsAxonAndSegmentIDsThroughItsByteArray()
        {
            var footprint = new NeuronFootprint(5);
            // Axon 2 gets segment 3, built from two points and the value 0.5.
            footprint.AddAxonSegment(2, 3, new List<Tuple<double, double>> { Tuple.Create(1.0, 1.0), Tuple.Create(2.0, 2.0) }, 0.5);

            // The footprint is rebuilt solely from the bytes of ToArray, so the axon and segment
            // IDs must be encoded in them.
            var read = new NeuronFootprint(footprint.ToArray());

            Assert.Equal(2, read.Axons[2].ID);
            Assert.Equal(3, read.Axons[2].Segments[3].ID);
        }

        [Fact]
        public void SpikeBuffer_SerializesWhenTheFirstSensorHasNoSpikes()
        {
            var buffer = new DataBufferSpike(new Identifier(), "Spikes");
            // Sensor 1 comes first with an empty spike list; sensor 2 then gets one spike at time
            // stamp 100.
            buffer.Add(1, new List<DataSpike>());
            buffer.Add(new DataSpike(2, 100, new[] { 1.0, 2.0 }));
            // The byte length of one two-value spike is passed to ToData as the record size.
            var size = new DataSpike(2, 100, new[] { 1.0, 2.0 }).ToArray().Length;

            var read = new DataBufferSpike(new Identifier(), "Spikes");
            read.ToData(buffer.ToArray(), size);

            Assert.Equal(100L, read.Get(2)[0].TimeStamp);
        }
    }
}
