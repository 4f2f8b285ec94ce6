using Branelor.CMOS.Server;
using Branelor.CMOS.StreamIO;
using Branelor.DataStream;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Branelor.CMOS.Server.Tests
{
    public class ServerToolTests
    {
        [Fact]
        public void ClientOnThisMachineReceivesSpikesAndEventsGivenToWork()
        {
            var tool = new ServerTool(1, "Server Tool", true);
            tool.Initialize();
            var startStop = tool.UserInterface.Controls.OfType<ToolStrip>().First().Items[0];
            startStop.PerformClick();

            var client = new PipeClient();
            var spikes = new BlockingCollection<Dictionary<int, List<DataSpike>>>();
            var events = new BlockingCollection<Event>();
            client.EvtDataSpikes += e => spikes.Add(e.Spikes);
            client.EvtDataEvent += e => events.Add(e.Event);
            client.Start(".");
            Assert.True(client.ConnectAsync(CancellationToken.None).Result);
            var cts = new CancellationTokenSource();
            client.ListenAsync(cts.Token);

            // the server takes data once its side of the handshake is done
            Event received = null;
            for (int i = 0; i < 50 && received == null; i++)
            {
                tool.Work(new ServerPacket(new Event(Event.enSource.Timer, 1, i, 0, "Timer Tick")));
                events.TryTake(out received, 100);
            }
            Assert.NotNull(received);
            while (events.TryTake(out received, 200)) { }

            // an empty first spike list must not stop the server
            var packet = new Dictionary<int, List<DataSpike>>
            {
                { 5, new List<DataSpike>() },
                { 7, new List<DataSpike> { new DataSpike(7, 1234, new double[] { 1.5, -2.5 }) } },
            };
            tool.Work(new ServerPacket(new SpikePacket(Guid.NewGuid(), 1000, 2000, packet)));
            tool.Work(new ServerPacket(new Event(Event.enSource.DigitalIn, 3, 5678, 4, "Digital In")));

            Assert.True(spikes.TryTake(out var got, 5000));
            var spike = Assert.Single(Assert.Single(got).Value);
            Assert.Equal((7, 1234L), (spike.SensorID, spike.TimeStamp));
            Assert.Equal(new[] { 1.5, -2.5 }, spike.Waveform);
            Assert.True(events.TryTake(out var evt, 5000));
            Assert.Equal((Event.enSource.DigitalIn, 3, 5678L, 4u, "Digital In"), (evt.Source, evt.ID, evt.TimeStamp, evt.Data, evt.Label));

            cts.Cancel();
            startStop.PerformClick();
            tool.Exit();
        }
    }
}
