/*
 * Tests the named-pipe server. ServerTool must forward spike packets and events given to Work to a
 * PipeClient on the same machine, and PipeServer must close when stopped while waiting for a
 * client. Until pumps the message loop between checks so the pipe's continuations can run on the
 * test thread. The client is started, connected and set listening before data is sent, and the
 * server is stopped and exited at the end.
 */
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
        // the pipe's continuations run on this (UI) thread, as in the program: pump until done
        private static bool Until(Func<bool> done)
        {
            // 500 rounds of 10 ms give about 5 s before returning false.
            for (int i = 0; i < 500; i++)
            {
                if (done())
                    return true;
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return false;
        }

        [Fact]
        public void ClientOnThisMachineReceivesSpikesAndEventsGivenToWork()
        {
            var tool = new ServerTool(1, "Server Tool", true);
            tool.Initialize();
            // The first tool strip item is the start/stop button; clicking it starts the server.
            var startStop = tool.UserInterface.Controls.OfType<ToolStrip>().First().Items[0];
            startStop.PerformClick();

            var client = new PipeClient();
            var spikes = new ConcurrentQueue<Dictionary<int, List<DataSpike>>>();
            var events = new ConcurrentQueue<Event>();
            client.EvtDataSpikes += e => spikes.Enqueue(e.Spikes);
            client.EvtDataEvent += e => events.Enqueue(e.Event);
            // "." names the local machine.
            client.Start(".");
            var connect = client.ConnectAsync(CancellationToken.None);
            Assert.True(Until(() => connect.IsCompleted) && connect.Result);
            var cts = new CancellationTokenSource();
            client.ListenAsync(cts.Token);

            // the server takes data once its side of the handshake is done
            Assert.True(Until(() =>
            {
                // A timer event is sent each round until one arrives, which shows the handshake is
                // done.
                tool.Work(new ServerPacket(new Event(Event.enSource.Timer, 1, 0, 0, "Timer Tick")));
                return events.TryDequeue(out _);
            }));

            // an empty first spike list must not stop the server
            var packet = new Dictionary<int, List<DataSpike>>
            {
                { 5, new List<DataSpike>() },
                { 7, new List<DataSpike> { new DataSpike(7, 1234, new double[] { 1.5, -2.5 }) } },
            };
            tool.Work(new ServerPacket(new SpikePacket(Guid.NewGuid(), 1000, 2000, packet)));
            tool.Work(new ServerPacket(new Event(Event.enSource.DigitalIn, 3, 5678, 4, "Digital In")));

            Dictionary<int, List<DataSpike>> got = null;
            Assert.True(Until(() => spikes.TryDequeue(out got)));
            // Only sensor 7 arrives; the empty list for sensor 5 is left out of the received
            // packet.
            var spike = Assert.Single(Assert.Single(got).Value);
            Assert.Equal((7, 1234L), (spike.SensorID, spike.TimeStamp));
            Assert.Equal(new[] { 1.5, -2.5 }, spike.Waveform);
            Event evt = null;
            // Timer events sent during the handshake may still be queued, so they are skipped.
            Assert.True(Until(() => events.TryDequeue(out evt) && evt.Source != Event.enSource.Timer));
            Assert.Equal((Event.enSource.DigitalIn, 3, 5678L, 4u, "Digital In"), (evt.Source, evt.ID, evt.TimeStamp, evt.Data, evt.Label));

            // Cancels listening, stops the server with a second click, then exits the tool.
            cts.Cancel();
            startStop.PerformClick();
            tool.Exit();
        }

        [Fact]
        public void StopWhileWaitingForAClientClosesThePipe()
        {
            var server = new PipeServer();
            server.Start();
            Assert.True(Until(() => server.State == PipeServer.enState.WaitForConnection));
            // Close is called only once the server is waiting for a connection.
            server.Close();
            Assert.True(Until(() => server.State == PipeServer.enState.Closed));
        }
    }
}
