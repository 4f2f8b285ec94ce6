// Stand-in for the USB device driver's stimulator functions (namespace Branelor.Usb), which can't be had
// here. PrepareData unrolls a stimulus as the stimulator plays it: each amplitude held for its duration.
// Started stimulators report themselves running in the status (two bits each, 1 = running), which is
// raised through PollStatusEvent on every change while polling and on ForceStatusEvent.
using System;
using System.Collections.Generic;

namespace Branelor.Usb
{
    public delegate void PollStatusEventHandler(uint status, StgStatusNet statusEx, int[] indexList);

    public class CStimulusFunctionNet
    {
        public class StimulusDeviceDataAndUnrolledData
        {
            public ulong[] UnrolledDuration { get; internal set; }
            public int[] UnrolledAmplitude { get; internal set; }
        }

        private readonly object statusLock = new object();
        private readonly Dictionary<Tuple<int, STG_DestinationEnumNet>, StimulusDeviceDataAndUnrolledData> sent = new Dictionary<Tuple<int, STG_DestinationEnumNet>, StimulusDeviceDataAndUnrolledData>();
        private bool polling;
        private uint status;

        public event PollStatusEventHandler PollStatusEvent;

        public int GetVoltageRangeInMicroVolt(uint channel) { return 3400000; }
        public int GetVoltageResolutionInMicroVolt(uint channel) { return 100; }

        /// <summary>
        /// Copies the pairs unchanged, cut to the shorter of the two arrays. id and destination are
        /// unused.
        /// </summary>
        public StimulusDeviceDataAndUnrolledData PrepareData(int id, int[] value, ulong[] duration, STG_DestinationEnumNet destination)
        {
            int n = Math.Min(value.Length, duration.Length);
            var data = new StimulusDeviceDataAndUnrolledData
            {
                UnrolledAmplitude = new int[n],
                UnrolledDuration = new ulong[n]
            };
            Array.Copy(value, data.UnrolledAmplitude, n);
            Array.Copy(duration, data.UnrolledDuration, n);
            return data;
        }

        public void SendPreparedData(int hwid, StimulusDeviceDataAndUnrolledData data, STG_DestinationEnumNet destination)
        {
            sent[Tuple.Create(hwid, destination)] = data;
        }

        public void ClearChannelData(int hwid)
        {
            sent.Remove(Tuple.Create(hwid, STG_DestinationEnumNet.STG_DESTINATION_NO_DEST));
        }

        public void ClearSyncData(int hwid)
        {
            sent.Remove(Tuple.Create(hwid, STG_DestinationEnumNet.STG_DESTINATION_STIMULUS_SYNC));
        }

        /// <summary>
        /// Ignored: no trigger is set up.
        /// </summary>
        public void SetupTrigger(uint trigger, uint[] channelMap, uint[] syncoutMap, uint[] repeat)
        {
        }

        public void SendStart(uint mask)
        {
            SetRunning(mask, true);
        }

        public void SendStop(uint mask)
        {
            SetRunning(mask, false);
        }

        public void StartPoll()
        {
            polling = true;
        }

        public void StopPoll()
        {
            polling = false;
        }

        public void ForceStatusEvent()
        {
            PollStatusEvent?.Invoke(status, new StgStatusNet(), new int[0]);
        }

        /// <summary>
        /// Only hwids 0 to 15 are looked at. A mask of 0b101 sets bits 0–1 and 4–5 of status to 01,
        /// leaving the other bits as they were.
        /// </summary>
        private void SetRunning(uint mask, bool running)
        {
            lock (statusLock)
            {
                for (int hwid = 0; hwid < 16; hwid++)
                {
                    if ((mask & (1u << hwid)) != 0)
                    {
                        status = (status & ~(3u << (2 * hwid))) | ((running ? 1u : 0u) << (2 * hwid));
                    }
                }
            }
            if (polling)
            {
                ForceStatusEvent();
            }
        }
    }
}
