/*
 * Wraps one chunk of streamed data with the Guid of its stream, a Content tag naming its kind and
 * the time range it covers. Each constructor takes one content kind, sets only the matching
 * property and leaves the other content properties null, so readers should switch on Content
 * before reading them.
 */
using Branelor.CMOS.DeviceSettings;
using Branelor.DataStream;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Branelor.CMOS.Base
{
    public class DataPacket
    {
        public enum enContent
        {
            Spikes,
            Events,
            Frames,
            Segments,
            DigitalChannels,
            AnalogChannels
        }

        public DataPacket.enContent Content { get; private set;  }
        public Guid Stream              { get; private set; }
        public SpikePacket Spikes       { get; private set; }
        public DataEvent<uint> Event    { get; private set; }        
        public Dictionary<int, DataBlock<short>> FrameBlocks { get; private set; }
        public RawDataPacket<uint> DigitalChannel { get; private set; }
        public RawDataPacket<int> AnalogChannel { get; private set; }

        public long From { get; private set; }
        public long To { get; private set; }

        public DataPacket(Guid stream, SpikePacket spikePacket)
        {
            Stream = stream;
            Content = enContent.Spikes;
            From = spikePacket.From;
            To = spikePacket.To;
            Spikes = spikePacket;
        }

        public DataPacket(Guid stream, DataEvent<uint> evt)
        {
            Stream = stream;
            Content = enContent.Events;
            From = evt.TimeStamp;
            // An event spans its start plus its duration: a stamp of 1000 with duration 50 gives
            // From 1000 and To 1050.
            To = evt.TimeStamp + evt.Duration;
            Event = evt;
        }

        public DataPacket(Guid stream, Dictionary<int, DataBlock<short>> frameBlocks)
        {
            Stream = stream;
            Content = enContent.Frames;
            // The range comes from whichever block the dictionary yields first and the other
            // blocks' ranges are not read; an empty dictionary makes First() throw
            // InvalidOperationException.
            From = frameBlocks.Values.First().Meta.From;
            To = frameBlocks.Values.First().Meta.To;
            FrameBlocks = frameBlocks;
        }

        public DataPacket(Guid stream, RawDataPacket<int> analogChannel)
        {
            Stream = stream;
            Content = enContent.AnalogChannels;
            From = analogChannel.From;
            To = analogChannel.To;
            AnalogChannel = analogChannel;
        }

        public DataPacket(Guid stream, RawDataPacket<uint> digitalChannels)
        {
            Stream = stream;
            Content = enContent.DigitalChannels;
            From = digitalChannels.From;
            To = digitalChannels.To;
            DigitalChannel = digitalChannels;
        }
    }
}
