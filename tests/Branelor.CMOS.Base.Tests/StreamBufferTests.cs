/*
 * Checks StreamBuffer's dispatch window: with a sync time stamp and a start/stop window set, only
 * packets inside the window are passed to EvtData, and EvtDispatchCompleted fires once dispatch
 * ends. Each test follows the same order: register the streams, subscribe, set long.MaxValue as
 * the sync stamp and 1000 to 3000 as the window, Start, add packets, wait on the completion event,
 * then Break.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Branelor.CMOS.Base;
using Branelor.DataStream;
using Xunit;

namespace Branelor.CMOS.Base.Tests
{
    public class StreamBufferTests
    {
        private static DataPacket Frames(Guid stream, long from, long to)
        {
            // A 1x1x1 block whose metadata holds only From and To, which is all the window test
            // needs.
            return new DataPacket(stream, new Dictionary<int, DataBlock<short>> { { 1, new DataBlock<short>(new int[] { 1, 1, 1 }, new DataBlockMeta() { From = from, To = to }) } });
        }

        [Fact]
        public void StreamBuffer_ReleasesOnlyPacketsInsideStartStop()
        {
            Guid frameStream = Guid.NewGuid(), eventStream = Guid.NewGuid();
            StreamBuffer buffer = new StreamBuffer(1, "Recorder");
            buffer.AddStream(frameStream, enStreamType.Frame, "Frames");
            buffer.AddStream(eventStream, enStreamType.Event, "Events");
            List<DataPacket> released = new List<DataPacket>();
            ManualResetEvent completed = new ManualResetEvent(false);
            buffer.EvtData += p => released.Add(p);
            buffer.EvtDispatchCompleted += () => completed.Set();
            buffer.SetSyncQueuesTimeStamp(long.MaxValue);
            buffer.SetDispatchStartStopTimeStamps(1000, 3000);

            buffer.Start();
            // Four frame packets cover 0–1000, 1000–2000, 2000–3000 and 3000–4000.
            for (long t = 0; t < 4000; t += 1000)
            {
                buffer.Add(Frames(frameStream, t, t + 1000));
            }
            // The event at 500 lies before the window and the one at 1500 inside it.
            buffer.Add(new DataPacket(eventStream, new DataEvent<uint>(7, 500, 0, false, new uint[] { 1 })));
            buffer.Add(new DataPacket(eventStream, new DataEvent<uint>(7, 1500, 0, false, new uint[] { 2 })));
            // An event with ID -1 at the stop stamp and no info; it must not be released, because
            // the event assertion reads Info[0] from each released event.
            buffer.Add(new DataPacket(eventStream, new DataEvent<uint>(-1, 3000, 0, false, null)));
            // WaitOne returns false after 5 s without completion, which fails the assertion below.
            bool done = completed.WaitOne(5000);
            buffer.Break();

            Assert.True(done);
            // The packets starting at 1000 and 2000 pass; the first ends at the window start and
            // the last starts at the stop stamp.
            Assert.Equal(new long[] { 1000, 2000 }, released.Where(p => p.Stream == frameStream).Select(p => p.From));
            Assert.Equal(new uint[] { 2 }, released.Where(p => p.Stream == eventStream).Select(p => p.Event.Info[0]));
        }

        [Fact]
        public void StreamBuffer_CompletesWhenAnEventStartsBeforeTheWindow()
        {
            Guid eventStream = Guid.NewGuid();
            StreamBuffer buffer = new StreamBuffer(1, "Recorder");
            buffer.AddStream(eventStream, enStreamType.Event, "Events");
            List<DataPacket> released = new List<DataPacket>();
            ManualResetEvent completed = new ManualResetEvent(false);
            buffer.EvtData += p => released.Add(p);
            buffer.EvtDispatchCompleted += () => completed.Set();
            buffer.SetSyncQueuesTimeStamp(long.MaxValue);
            buffer.SetDispatchStartStopTimeStamps(1000, 3000);

            buffer.Start();
            // This event starts at 500, before the window, with 1000 as its third argument; it
            // must neither be released nor keep dispatch from completing.
            buffer.Add(new DataPacket(eventStream, new DataEvent<uint>(7, 500, 1000, false, new uint[] { 1 })));
            buffer.Add(new DataPacket(eventStream, new DataEvent<uint>(7, 1500, 0, false, new uint[] { 2 })));
            buffer.Add(new DataPacket(eventStream, new DataEvent<uint>(-1, 3000, 0, false, null)));
            bool done = completed.WaitOne(3000);
            buffer.Break();

            Assert.True(done);
            Assert.Equal(new uint[] { 2 }, released.Select(p => p.Event.Info[0]));
        }
    }
}
