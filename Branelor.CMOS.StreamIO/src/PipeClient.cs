/*
 * Client end of the named pipe. Start builds the pipe stream and its ByteStream, ConnectAsync
 * connects and exchanges signatures, and ListenAsync then loops reading packets and raising spike
 * or event callbacks until it is cancelled or the pipe fails. Calls must follow that order because
 * each step uses fields set by the one before. Exceptions are caught inside each method, mapped to
 * an enEvent and reported through EvtEvent, while state changes go through EvtState. Handlers run
 * synchronously on the thread running the method that raises them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.IO.Pipes;

namespace Branelor.CMOS.StreamIO
{
    public class PipeClient
    {
        public enum enState
        {
            Connected,
            Disconnected
        }
        public class StateEventArgs : EventArgs
        {
            public PipeClient.enState State { get; private set; }
            public String Message { get; private set; }
            public StateEventArgs(enState state, String message = "")
            {
                this.State = state;
                this.Message = message;
            }
        }
        public enum enEvent
        {
            ReceivedData = 0,
            ConnectionTimeOut = 1,
            TaskCanceled = 2,
            BrockenPipe = 3,
            TransferFailed = 4,
            UnhandledException = 5
        }
        public class EventEventArgs : EventArgs
        {
            public PipeClient.enEvent Event { get; private set; }
            public String Message { get; private set; }
            public EventEventArgs(PipeClient.enEvent evt, String message = "")
            {
                this.Event = evt;
                this.Message = message;
            }
        }
        public class DataSpikesEventArgs : EventArgs
        {
            public Dictionary<int, List<DataStream.DataSpike>> Spikes { get; private set; }
            public DataSpikesEventArgs(Dictionary<int, List<DataStream.DataSpike>> spikes)
            {
                this.Spikes = spikes;
            }
        }
        public class DataEventEventArgs : EventArgs
        {
            public Event Event { get; private set; }
            public DataEventEventArgs(Event evt)
            {
                this.Event = evt;
            }
        }
        public class DataTimeStampEventArgs : EventArgs
        {
            public Int64 TimeStamp { get; private set; }
            public DataTimeStampEventArgs(Int64 timeStamp)
            {
                this.TimeStamp = timeStamp;
            }
        }
        /// <summary>
        /// Handlers are invoked inline, so one that throws inside ListenAsync ends the loop through
        /// its general catch, which reports it and closes the pipe.
        /// </summary>
        public event Action<PipeClient.StateEventArgs> EvtState;
        public event Action<PipeClient.EventEventArgs> EvtEvent;
        public event Action<PipeClient.DataSpikesEventArgs> EvtDataSpikes;
        public event Action<PipeClient.DataEventEventArgs> EvtDataEvent;
        public event Action<PipeClient.DataTimeStampEventArgs> EvtDataTimeStamp;

        // Helper
        public PipeClient.enState State { get; private set; }
        /// <summary>
        /// Null until Start; methods called before Start hit the null field and end in their
        /// general catch with UnhandledException.
        /// </summary>
        private NamedPipeClientStream namedPipeClient;
        private ByteStream ioStream;

        public PipeClient()
        {
            this.State = PipeClient.enState.Disconnected;
        }

        public void Start(String machineName)
        {
            try
            {
                // The pipe name comes from Security, shared with PipeServer. Asynchronous lets
                // ReadAsync and WriteAsync use overlapped I/O instead of blocking a thread.
                this.namedPipeClient = new NamedPipeClientStream(machineName, Security.PipeName, PipeDirection.InOut, PipeOptions.Asynchronous);
                this.ioStream = new ByteStream(this.namedPipeClient);
            }
            catch(Exception e)
            {
                this.SendEvent(enEvent.UnhandledException, e.Message);
            }
        }

        public async Task<Boolean> ConnectAsync(CancellationToken cancellationToken)
        {
            try
            {
                // Blocks the calling thread for up to 1000 ms even inside this async method; if no
                // server appears it throws TimeoutException, reported as ConnectionTimeOut.
                this.namedPipeClient.Connect(1000);
                if (this.namedPipeClient.IsConnected)
                {
                    // The client must speak first: the server's Handshake reads the client
                    // signature before answering, so reversing these two steps would leave both
                    // sides waiting to read.
                    await this.ioStream.WriteHandshakeAsync(Security.ClientSignature, cancellationToken);
                    String serverSignature = await this.ioStream.ReadHandshakeAsync(cancellationToken);
                    // A wrong server signature leaves State unchanged and raises no event; the
                    // pipe stays open and the method returns false from a Disconnected state.
                    if (serverSignature == Security.ServerSignature)
                    {
                        this.SetState(PipeClient.enState.Connected, "Server/Client handshake successful. Connected to " + serverSignature);
                    }
                }
            }
            catch (TimeoutException ex_tmout)
            {
                this.SendEvent(enEvent.ConnectionTimeOut, ex_tmout.Message);
            }
            catch (TaskCanceledException ex_task)
            {
                this.SendEvent(enEvent.TaskCanceled, ex_task.Message);
            }
            catch (IOException ex_pipe)
            {
                this.SendEvent(enEvent.BrockenPipe, ex_pipe.Message);
            }
            catch(Exception e)
            {
                this.SendEvent(enEvent.UnhandledException, e.Message);
            }
            // Finish
            return this.State == PipeClient.enState.Connected;
        }

        /// <summary>
        /// State becomes Disconnected only if closing the pipe did not throw.
        /// </summary>
        public void Close()
        {
            try
            {
                this.namedPipeClient.Close();
                this.SetState(PipeClient.enState.Disconnected, "Client closed");
            }
            catch (InvalidOperationException ex_invalidop)
            {
                this.SendEvent(enEvent.UnhandledException, ex_invalidop.Message);
            }
            catch (Exception e)
            {
                this.SendEvent(enEvent.UnhandledException, e.Message);
            }
        }

        /// <summary>
        /// Because the method is async void, callers cannot await it or catch its errors; results
        /// reach them only through events. The token is checked between packets and also ends a
        /// pending read. Every exit path, normal or exceptional, ends in Close, so State returns to
        /// Disconnected.
        /// </summary>
        public async void ListenAsync(CancellationToken cancellationToken)
        {
            try
            {
                while (!cancellationToken.IsCancellationRequested)
                {
                    // Header
                    PacketHeader hdr = await this.ioStream.ReadPacketHeaderAsync(cancellationToken);
                    // The whole block is read before dispatch, so the next iteration starts
                    // exactly at a packet boundary.
                    byte[] dataBlock = await this.ioStream.ReadPacketDataBlockAsync(hdr.DataBlockSize, cancellationToken);

                    // Blocks of any other type, such as a handshake, are read and dropped, which
                    // keeps the stream aligned.
                    if (hdr.DataBlockType == PacketHeader.enDataBlockType.SpikeData)
                    {
                        Dictionary<int, List<DataStream.DataSpike>> spikes = this.ioStream.ExtractSpikes(dataBlock, hdr.ItemSize);
                        if (this.EvtDataSpikes != null)
                        {
                            this.EvtDataSpikes.Invoke(new PipeClient.DataSpikesEventArgs(spikes));
                        }
                    }
                    else if (hdr.DataBlockType == PacketHeader.enDataBlockType.Event)
                    {
                        Event evt = this.ioStream.ExtractEvent(dataBlock, hdr.ItemSize);
                        if(this.EvtDataEvent != null)
                        {
                            this.EvtDataEvent.Invoke(new DataEventEventArgs(evt));
                        }
                    }
                }

                // Got out of the above loop, ie. the loop was cancelled
                this.Close();
            }
            catch (IOException ex_pipe)
            {
                this.SendEvent(enEvent.BrockenPipe, ex_pipe.Message);

                this.Close();
            }
            catch (TaskCanceledException ex_task)
            {
                this.SendEvent(enEvent.TaskCanceled, ex_task.Message);

                this.Close();
            }
            catch (Exception e)
            {
                this.SendEvent(enEvent.UnhandledException, e.Message);

                this.Close();
            }
        }

        private void SendEvent(enEvent evt, String message = "")
        {
            if(this.EvtEvent != null)
            {
                this.EvtEvent.Invoke(new PipeClient.EventEventArgs(evt, message));
            }
        }

        /// <summary>
        /// State is updated before the event fires, so handlers reading State see the new value.
        /// </summary>
        private void SetState(enState state, String message = "")
        {
            this.State = state;
            if(this.EvtState != null)
            {
                this.EvtState.Invoke(new PipeClient.StateEventArgs(state, message));
            }
        }
    }
}
