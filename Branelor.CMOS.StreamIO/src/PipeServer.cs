/*
 * Server end of the named pipe. Start creates a single-instance pipe and begins an unawaited wait
 * for a client; on connection that wait reads the client's signature and answers with the
 * server's. Once Connected, Write sends spike batches or single events through ByteStream and
 * reports the byte count through EvtTransfer. State moves from WaitForConnection to Connected, or
 * to Closed after a failed handshake, cancellation or error. An IOException during Write closes
 * the pipe and calls Start again so a new client can connect. All events fire synchronously.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.IO.Pipes;

namespace Branelor.CMOS.StreamIO
{
    public class PipeServer
    {
        public enum enState
        {
            WaitForConnection,
            Connected,
            PrepareClose,
            Closed
        }
        public class StateEventArgs : EventArgs
        {
            public PipeServer.enState State { get; private set; }
            public String Message { get; private set; }
            public StateEventArgs(PipeServer.enState state, String message = "")
            {
                this.State = state;
                this.Message = message;
            }
        }
        public enum enEvent
        {
            WaitForConnectionCanceled = 0,
            TranferCanceled = 1,
            BrockenPipe = 2,
            TransferIncomplete = 3,
            UnhandledException = 4
        }
        public class EventEventArgs : EventArgs
        {
            public PipeServer.enEvent Event { get; private set; }
            public String Message { get; private set; }
            public EventEventArgs(PipeServer.enEvent evt, String message = "")
            {
                this.Event = evt;
                this.Message = message;
            }
        }
        public class TransferEventArgs : EventArgs
        {
            public int ByteCount { get; private set; }
            public TransferEventArgs(int byteCount)
            {
                this.ByteCount = byteCount;
            }
        }
        public event Action<PipeServer.StateEventArgs> EvtState;
        public event Action<PipeServer.EventEventArgs> EvtEvent;
        public event Action<PipeServer.TransferEventArgs> EvtTransfer;

        // Helper
        public PipeServer.enState State { get; private set; }
        /// <summary>
        /// Set to null by Close and by a failed handshake; ioStream keeps the old ByteStream until
        /// the next Start replaces it.
        /// </summary>
        private NamedPipeServerStream server;
        private ByteStream ioStream;
        /// <summary>
        /// Replaced on each Start, so a token already cancelled by an earlier Close cannot end the
        /// new wait.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();

        public PipeServer()
        {
            // Constructor
            this.State = PipeServer.enState.Closed;
        }

        public void Start()
        {
            try
            {
                this.cancellationTokenSource = new CancellationTokenSource();
                // Pipe access rules exist on Windows only; elsewhere (Mono) the pipe is built without them.
                PipeSecurity security = Environment.OSVersion.Platform == PlatformID.Win32NT ? new PipeSecurity() : null;
                security?.AddAccessRule(new System.IO.Pipes.PipeAccessRule("Everyone", System.IO.Pipes.PipeAccessRights.FullControl, System.Security.AccessControl.AccessControlType.Allow));
                // One server instance, so only one client at a time; byte mode because ByteStream
                // frames its own packets. The in and out buffer sizes are passed as int.MaxValue.
                this.server = new NamedPipeServerStream(Security.PipeName, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous, int.MaxValue, int.MaxValue, security);
                this.ioStream = new ByteStream(this.server);
                // 1024 * 64 = 65536 bytes per spike packet, header included.
                this.ioStream.MaxPacketSize = 1024 * 64;

                // Not awaited: the method sets State to WaitForConnection synchronously before its
                // first await, then Start returns while the wait continues.
                this.WaitForConnectionAsync(this.cancellationTokenSource.Token);
            }
            catch(Exception e)
            {
                this.SendEvent(enEvent.UnhandledException, e.Message);
            }
        }

        /// <summary>
        /// During a pending wait this only cancels and closes the pipe. Whatever exception then
        /// ends the wait, its handler sets Closed and calls Close again, which then takes the full
        /// path below.
        /// </summary>
        public void Close()
        {
            if (this.State == enState.WaitForConnection)
            {
                // Cancel here first; closing the pipe also ends the wait where cancelling doesn't (Mono)
                this.cancellationTokenSource.Cancel();
                this.server.Close();
                return;
            }

            // Handlers receive PrepareClose while the pipe is still open.
            this.SetState(PipeServer.enState.PrepareClose, "Server pepare close");

            this.server.Close();
            this.server = null;

            this.SetState(PipeServer.enState.Closed, "Server closed");
        }

        /// <summary>
        /// Runs synchronously and blocks until WriteSpikes has written every packet. An IOException
        /// is reported as BrockenPipe, after which the pipe is closed and Start opens a new one
        /// that waits for the next client. Any other exception closes it without a restart.
        /// </summary>
        public void Write(Dictionary<int, List<DataStream.DataSpike>> spikes)
        {
            try
            {
                int transferedBytes = this.ioStream.WriteSpikes(spikes);

                if (this.EvtTransfer != null)
                {
                    this.EvtTransfer.Invoke(new PipeServer.TransferEventArgs(transferedBytes));
                }
            }
            catch (IOException ex_pipe)
            {
                this.SendEvent(PipeServer.enEvent.BrockenPipe, ex_pipe.Message);

                this.Close();
                this.Start();
            }
            catch (Exception e)
            {
                this.SendEvent(PipeServer.enEvent.UnhandledException, e.Message);
                this.Close();
            }

        }

        public void Write(Event evt)
        {
            try
            {
                // Same handling as the spike overload, for a single event packet.
                int transferedBytes = this.ioStream.WriteEvent(evt);

                if (this.EvtTransfer != null)
                {
                    this.EvtTransfer.Invoke(new PipeServer.TransferEventArgs(transferedBytes));
                }
            }
            catch (IOException ex_pipe)
            {
                this.SendEvent(PipeServer.enEvent.BrockenPipe, ex_pipe.Message);

                this.Close();
                this.Start();
            }
            catch (Exception e)
            {
                this.SendEvent(PipeServer.enEvent.UnhandledException, e.Message);
                this.Close();
            }

        }
        /// <summary>
        /// After the connection arrives, the handshake runs synchronously on the continuation,
        /// blocking that thread until the client's signature packet has been read.
        /// </summary>
        private async void WaitForConnectionAsync(CancellationToken cancellationToken)
        {
            // PipeServer.Closed -> PipeServer.WaitForConnection
            this.SetState(PipeServer.enState.WaitForConnection, "Waiting for connection ...");

            // await the connection
            try
            {
                await this.server.WaitForConnectionAsync(cancellationToken);

                // PipeServer.WaitForConnection -> PipeServer.Connected
                if (server.IsConnected)
                {
                    // On a mismatch the server never replies; the pipe is closed and nulled and no
                    // new wait starts, so Start must be called again.
                    if (this.Handshake())
                    {
                        this.SetState(PipeServer.enState.Connected, "Server/Client handshake successful. Connected.");
                    }
                    else
                    {
                        this.server.Close();
                        this.server = null;
                        this.SetState(PipeServer.enState.Closed, "Server/Client handshake failed");
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // PipeServer.WaitForConnection -> PipeServer.Closed
                this.SetState(PipeServer.enState.Closed, "Wait for connection canceled.");
                // Closed is set first, so Close sees a state other than WaitForConnection and
                // performs the full teardown.
                this.Close();
            }
            catch (Exception e)
            {
                // PipeServer.WaitForConnection -> PipeServer.Closed
                this.SetState(PipeServer.enState.Closed, "Client connection failed. Message: " + e.Message);
                this.Close();
            }
        }

        /// <summary>
        /// Reads the client's packet before writing, matching the client's order, and replies only
        /// to a matching signature. A stream that ends mid-read throws EndOfStreamException, which
        /// reaches the general catch in WaitForConnectionAsync.
        /// </summary>
        private Boolean Handshake()
        {
            String clientSignature = this.ioStream.ReadHandshake();
            if(clientSignature == Security.ClientSignature)
            {
                this.ioStream.WriteHandshake(Security.ServerSignature);
                return true;
            }

            return false;
        }

        private void SetState(enState state, String message = "")
        {
            // State is updated before handlers run, so they observe the new value.
            this.State = state;
            if(this.EvtState != null)
            {
                this.EvtState.Invoke(new PipeServer.StateEventArgs(state, message));
            }
        }

        private void SendEvent(enEvent evt, String message = "")
        {
            if(this.EvtEvent != null)
            {
                this.EvtEvent.Invoke(new PipeServer.EventEventArgs(evt, message));
            }
        }
    }
}
