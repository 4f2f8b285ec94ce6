/*
 * Drives the device's stimulus generators: it builds settings for four stimulators, prepares
 * stimulus and sideband (sync) data per stimulator, downloads and clears it, starts and stops
 * output, and routes electrode sites to stimulators. Prepared data is cached in two dictionaries
 * keyed by stimulator ID, and DownloadPreparedStimulus sends it later. StartStimulus uses the
 * channel, sync-out and repeat maps that Initialize creates and PrepareStimulus updates, so
 * Initialize must run before preparing or starting. Device calls happen only in BranelorDevice
 * mode with a connected device; in Simulation mode start and stop just raise EvtState.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using Branelor.Usb;
using Branelor.CMOS.DeviceSettings;
using Branelor.InstrumentBase;

namespace Branelor.CMOS.Device
{
    public class Stimulator
    {
        /// <summary>
        /// ID of the stimulator whose unrolled stimulus and sideband are not passed to the
        /// unrolled-data events.
        /// </summary>
        private const int bathStimulatorID = 4;

        /// <summary>
        /// Number of stimulators Initialize creates; also the length of the three trigger maps.
        /// </summary>
        private int stimulators = 4;
        private CCMOSMeaDeviceNet device;

        // Device Data Transmission
        private uint[] channelMap = { };                     // Reference the channel to be setup to a specific source
        /// <summary>
        /// All three maps start empty and get one entry per hardware index (HWID) in Initialize;
        /// StartStimulus passes them together to SetupTrigger.
        /// </summary>
        private uint[] syncoutMap = { };                     // Select the pattern of sync out when output pulse is sent
        private uint[] repeatMap = { };                      // Select repetition count
        /// <summary>
        /// Serialises PrepareStimulus and PrepareSideband, which change the prepared dictionaries
        /// and raise events while holding it; the other methods read and change the dictionaries
        /// without taking it.
        /// </summary>
        private object UnrollLock = new object();

        /// <summary>
        /// One entry per stimulation site, in site order, each holding the ID of the stimulator
        /// driving that site or 0 for none; Reset sizes it and SetStimulusSites fills it.
        /// </summary>
        private List<short> switchPosition = new List<short>();

        /// <summary>
        /// Prepared device data keyed by stimulator ID, not HWID; an entry exists only after a
        /// non-empty PrepareStimulus or PrepareSideband for that ID.
        /// </summary>
        private Dictionary<int, CStimulusFunctionNet.StimulusDeviceDataAndUnrolledData> preparedStimulus = new Dictionary<int, CStimulusFunctionNet.StimulusDeviceDataAndUnrolledData>();
        private Dictionary<int, CStimulusFunctionNet.StimulusDeviceDataAndUnrolledData> preparedSideband = new Dictionary<int, CStimulusFunctionNet.StimulusDeviceDataAndUnrolledData>();

        /// <summary>
        /// Requires a device, BranelorDevice mode and a live connection, so Simulation mode never
        /// reaches the hardware.
        /// </summary>
        private bool DeviceAccessible
        {
            get
            {
                return (device != null) && (Mode == DeviceSettings.enDeviceMode.BranelorDevice) && (device.IsConnected());
            }
        }

        public DeviceSettings.enDeviceMode Mode { get; set; }

        /// <summary>
        /// Unrolled durations and values returned by PrepareData for one stimulator.
        /// </summary>
        public class UnrolledEventArgs : EventArgs
        {
            public UnrolledEventArgs(int stimuluID, ulong[] duration, int[] value)
            {
                StimulusID = stimuluID;
                this.Duration = duration;
                this.Value = value;
            }

            public int StimulusID { get; private set; }
            public ulong[] Duration { get; private set; }
            public int[] Value { get; private set; }
        }

        public event Action<UnrolledEventArgs> EvtUnrolledStimulus;
        public event Action<UnrolledEventArgs> EvtUnrolledMarker;

        /// <summary>
        /// Maps stimulator ID to state; from the poll it covers IDs 1 to 4, in simulation only the
        /// IDs passed to start or stop.
        /// </summary>
        public class StateEventArgs : EventArgs
        {
            public StateEventArgs(Dictionary<int, enState> state)
            {
                State = state;
            }

            public Dictionary<int, enState> State { get; private set; }
        }

        public enum enState
        {
            Idle,
            Running,
            Disconnected
        }
        public event Action<StateEventArgs> EvtState;

        public enum enBathStimulatorID
        {
            Stim1 = 1, Stim2 = 2, Stim3 = 3
        }

        public enum enDownloadState
        {
            Downloaded, Cleared
        }
        public class DownloadStateEventArgs : EventArgs
        {
            public DownloadStateEventArgs(int stimulatorID, enDownloadState state)
            {
                StimulatorID = stimulatorID;
                State = state;
            }

            public int StimulatorID { get; private set; }
            public enDownloadState State { get; private set; }
        }

        public event Action<DownloadStateEventArgs> EvtDownloadState;

        /// <summary>
        /// Lists every stimulator that currently has prepared sideband data.
        /// </summary>
        public class StgSidebandEventArgs : EventArgs
        {
            public StgSidebandEventArgs(List<int> stimulatorIDs)
            {
                StimulatorIDs = stimulatorIDs;
            }

            public List<int> StimulatorIDs { get; private set; }
        }

        public event Action<StgSidebandEventArgs> EvtStgSideband;

        /// <summary>
        /// Only stores the device; Settings holds no stimulators until Initialize runs.
        /// </summary>
        public Stimulator(CCMOSMeaDeviceNet device)
        {
            this.device = device;
            Settings = new SettingsStimulator();
        }

        public SettingsStimulator Settings { get; set; }

        /// <summary>
        /// Rebuilds the stimulator table and trigger maps. Stimulator index i (0 to 3) gets ID i+1,
        /// HWID i, bit 1&lt;&lt;i in the channel and sync-out maps, and a repeat count of 1.
        /// Defaults are a tick of 10, a range of 340 * 10000 = 3,400,000 and a resolution of 100;
        /// with an accessible device, range and resolution are read from the device in microvolts.
        /// </summary>
        public void Initialize()
        {
            Settings.Stimulators.Clear();

            channelMap = new uint[stimulators];
            syncoutMap = new uint[stimulators];
            repeatMap = new uint[stimulators];

            for (int i = 0; i < stimulators; i++)
            {
                channelMap[i] = (uint)(1 << i);
                syncoutMap[i] = (uint)(1 << i);
                repeatMap[i] = 1;

                int id = i + 1;
                
                SettingsStimulus stimulator = new SettingsStimulus();
                stimulator.ID = id;
                stimulator.HWID = i;

                stimulator.Tick = 10;
                stimulator.Range = 340 * 10000;
                stimulator.Resolution = 100;

                // get device properties
                if (DeviceAccessible == true)
                {
                    stimulator.Range = device.Stimulus.GetVoltageRangeInMicroVolt((UInt32)(i));
                    stimulator.Resolution = device.Stimulus.GetVoltageResolutionInMicroVolt((UInt32)(i));
                }

                Settings.Stimulators.Add(id, stimulator);
            }
        }

        /// <summary>
        /// Subscribes to the device's poll event, starts polling, and forces one status event so
        /// listeners get the current state at once; each call adds another subscription.
        /// </summary>
        public void StartPollStatus()
        {
            if (DeviceAccessible)
            {
                device.Stimulus.PollStatusEvent += OnStimulusPollStatusEvent;
                device.Stimulus.StartPoll();
                device.Stimulus.ForceStatusEvent();
            }
        }

        public void ForceStatusEvent()
        {
            if (DeviceAccessible)
            {
                device.Stimulus.ForceStatusEvent();
            }
        }

        /// <summary>
        /// The status word holds two bits per generator, lowest pair for HWID 0; a pair equal to 1
        /// means running, any other value is reported as idle. For example, status 0x04 gives pair
        /// 0 = 0 and pair 1 = 1, so ID 1 is Idle and ID 2 Running.
        /// </summary>
        private void OnStimulusPollStatusEvent(UInt32 status, StgStatusNet statusX, Int32[] index_list)
        {
            bool is_running_0 = (((UInt32)status & 0x03) == 1);
            bool is_running_1 = (((UInt32)status >> 2 & 0x03) == 1);
            bool is_running_2 = (((UInt32)status >> 4 & 0x03) == 1);
            bool is_running_3 = (((UInt32)status >> 6 & 0x03) == 1);

            Dictionary<int, enState> state = new Dictionary<int, enState>();

            if (is_running_0)
            {
                state.Add(1, enState.Running); 
            }
            else
            {
                state.Add(1, enState.Idle); 
            }
            if (is_running_1)
            {
                state.Add(2, enState.Running);
            }
            else
            {
                state.Add(2, enState.Idle);
            }
            if (is_running_2)
            {
                state.Add(3, enState.Running);
            }
            else
            {
                state.Add(3, enState.Idle);
            }
            if (is_running_3)
            {
                state.Add(4, enState.Running);
            }
            else
            {
                state.Add(4, enState.Idle);
            }

            if (EvtState != null)
            {
                EvtState(new StateEventArgs(state));
            }
        }

        /// <summary>
        /// Sizes the switch list to the number of sites, all unassigned; SetStimulusSites keeps
        /// only sites whose ID fits within this count.
        /// </summary>
        public void Reset(List<InfoSite> stimulationSites)
        {
            switchPosition = new List<short>();

            for (int i = 0; i < stimulationSites.Count; i++)
            {
                switchPosition.Add(0);
            }
        }

        /// <summary>
        /// Converts one stimulator's durations and values into device data and caches it for
        /// DownloadPreparedStimulus; IDs missing from the settings are ignored. loop sets the
        /// repeat entry to 0 (continuous) or 1, which reaches the device only at the next
        /// StartStimulus. An empty value array removes the cached entry and clears the channel on
        /// the device, yet the unrolled event is still raised with whatever PrepareData returned.
        /// </summary>
        public void PrepareStimulus(int stimulatorID, UInt64[] duration, int[] value, bool loop)
        {
            if (!Settings.Stimulators.ContainsKey(stimulatorID))
            {
                return;
            }

            if (loop == true)
            {
                repeatMap[Settings.Stimulators[stimulatorID].HWID] = 0;          // continuously output
            }
            else
            {
                repeatMap[Settings.Stimulators[stimulatorID].HWID] = 1;          // repeat count is 1
            }

            lock (UnrollLock)
            {
                CStimulusFunctionNet.StimulusDeviceDataAndUnrolledData preparedStimulusP =
                    device.Stimulus.PrepareData(
                        stimulatorID,
                        value,
                        duration,
                        STG_DestinationEnumNet.STG_DESTINATION_NO_DEST);

                if (value.Length == 0)
                {
                    this.preparedStimulus.Remove(stimulatorID);

                    if (DeviceAccessible)
                    {
                        device.Stimulus.ClearChannelData(Settings.Stimulators[stimulatorID].HWID);
                    }
                }
                else if (this.preparedStimulus.ContainsKey(stimulatorID))
                {
                    this.preparedStimulus[stimulatorID] = preparedStimulusP;
                }
                else
                {
                    this.preparedStimulus.Add(stimulatorID, preparedStimulusP);
                }

                // no listeners of unrolled stimulus data for bath stimulator so far
                if ((stimulatorID != bathStimulatorID) && (EvtUnrolledStimulus != null))
                {
                    EvtUnrolledStimulus(new UnrolledEventArgs(stimulatorID,
                                                              preparedStimulusP.UnrolledDuration,
                                                              preparedStimulusP.UnrolledAmplitude));
                }
            }
        }

        /// <summary>
        /// Same caching for the sideband (sync output), without the ID check or repeat handling;
        /// stimulatorID is expected to be a key of Settings.Stimulators, since removal with an
        /// accessible device looks up its HWID. sidebandChanged is set only when an entry is added
        /// or removed, so replacing existing data raises no EvtStgSideband.
        /// </summary>
        public void PrepareSideband(int stimulatorID, UInt64[] duration, int[] value)
        {
            lock (UnrollLock)
            {
                bool sidebandChanged = false;

                CStimulusFunctionNet.StimulusDeviceDataAndUnrolledData preparedSidebandP =
                    device.Stimulus.PrepareData(
                        stimulatorID,
                        value,
                        duration,
                        STG_DestinationEnumNet.STG_DESTINATION_STIMULUS_SYNC);

                // Removing an ID that has no sideband changes nothing and raises no sideband
                // event.
                if (value.Length == 0)
                {
                    if (preparedSideband.ContainsKey(stimulatorID))
                    {
                        sidebandChanged = true;
                        this.preparedSideband.Remove(stimulatorID);
                        if (DeviceAccessible)
                        {
                            device.Stimulus.ClearSyncData(Settings.Stimulators[stimulatorID].HWID);
                        }
                    }
                }
                else if (this.preparedSideband.ContainsKey(stimulatorID))
                {
                    this.preparedSideband[stimulatorID] = preparedSidebandP;
                }
                else
                {
                    this.preparedSideband.Add(stimulatorID, preparedSidebandP);
                    sidebandChanged = true;
                }

                // no listeners of unrolled sideband data for bath stimulator
                if ((stimulatorID != bathStimulatorID) && (EvtUnrolledMarker != null))
                {
                    EvtUnrolledMarker(new UnrolledEventArgs(stimulatorID,
                                                            preparedSidebandP.UnrolledDuration,
                                                            preparedSidebandP.UnrolledAmplitude));
                }

                // let the sideband dialog know when the set of sidebands has changed
                if (sidebandChanged && (EvtStgSideband != null))
                {
                    // Collects the IDs that are both in the stimulator table and in the sideband
                    // cache.
                    List<int> stimulatorIDs = new List<int>();

                    foreach (int stimuId in Settings.Stimulators.Keys)
                    {
                        if (preparedSideband.ContainsKey(stimuId))
                        {
                            stimulatorIDs.Add(stimuId);
                        }
                    }

                    EvtStgSideband(new StgSidebandEventArgs(stimulatorIDs));
                }
            }
        }

        /// <summary>
        /// Sends the cached stimulus to the stimulator's HWID, raises Downloaded, then sends the
        /// cached sideband or clears the sync data so the sync output matches the cache. Without a
        /// cached stimulus, channel and sync data are both cleared and no event is raised. Nothing
        /// happens without an accessible device.
        /// </summary>
        public void DownloadPreparedStimulus(int stimulatorID)
        {
            if (DeviceAccessible)
            {
                if (preparedStimulus.ContainsKey(stimulatorID))
                {
                    this.device.Stimulus.SendPreparedData(
                        Settings.Stimulators[stimulatorID].HWID,
                        preparedStimulus[stimulatorID],
                        STG_DestinationEnumNet.STG_DESTINATION_NO_DEST);

                    if (EvtDownloadState != null)
                    {
                        EvtDownloadState(new DownloadStateEventArgs(stimulatorID, enDownloadState.Downloaded));
                    }

                    if (preparedSideband.ContainsKey(stimulatorID))
                    {
                        this.device.Stimulus.SendPreparedData(
                            Settings.Stimulators[stimulatorID].HWID,
                            preparedSideband[stimulatorID],
                            STG_DestinationEnumNet.STG_DESTINATION_STIMULUS_SYNC);
                    }
                    else
                    {
                        this.device.Stimulus.ClearSyncData(Settings.Stimulators[stimulatorID].HWID);
                    }
                }
                else
                {
                    device.Stimulus.ClearChannelData(Settings.Stimulators[stimulatorID].HWID);
                    device.Stimulus.ClearSyncData(Settings.Stimulators[stimulatorID].HWID);
                }
            }
        }

        /// <summary>
        /// Drops both cached entries and, when the device is accessible, clears channel and sync
        /// data; the Cleared event is raised in every mode.
        /// </summary>
        public void ClearStimulus(int stimulatorID)
        {
            preparedStimulus.Remove(stimulatorID);
            preparedSideband.Remove(stimulatorID);

            if (DeviceAccessible)
            {
                device.Stimulus.ClearChannelData(Settings.Stimulators[stimulatorID].HWID);
                device.Stimulus.ClearSyncData(Settings.Stimulators[stimulatorID].HWID);
            }

            if (EvtDownloadState != null)
            {
                EvtDownloadState(new DownloadStateEventArgs(stimulatorID, enDownloadState.Cleared));
            }
        }

        /// <summary>
        /// In device mode the trigger maps are sent first, then one start command whose bits are
        /// the HWID masks of the listed IDs: IDs 1 and 3 (HWID 0 and 2) give 1 + 4 = 5; for
        /// distinct IDs the sum equals a bitwise OR. Each ID must be a key of Settings.Stimulators.
        /// In Simulation mode only EvtState is raised, marking the listed IDs Running.
        /// </summary>
        public void StartStimulus(List<int> stimulatorIDs)
        {
            if (Mode == DeviceSettings.enDeviceMode.BranelorDevice)
            {
                if (DeviceAccessible)
                {
                    // Trigger 0 gets every stimulator's channel, sync-out and repeat entries, so
                    // repeat changes from PrepareStimulus take effect here.
                    device.Stimulus.SetupTrigger((uint)0, channelMap, syncoutMap, repeatMap);

                    uint combinedID = 0;

                    foreach (int id in stimulatorIDs)
                    {
                        int mask = (1 << Settings.Stimulators[id].HWID);
                        combinedID = combinedID + (uint)(mask);
                    }

                    device.Stimulus.SendStart(combinedID);
                }
            }
            else if ((Mode == DeviceSettings.enDeviceMode.Simulation) && (EvtState != null))
            {
                Dictionary<int, enState> state = new Dictionary<int, enState>();

                foreach (int id in stimulatorIDs)
                {
                    state.Add(id, enState.Running);
                }

                EvtState(new StateEventArgs(state));
            }
        }

        /// <summary>
        /// Mirrors StartStimulus: the same mask arithmetic for SendStop, without a trigger setup,
        /// and Idle states in simulation.
        /// </summary>
        public void StopStimulus(List<int> stimulatorIDs)
        {
            if (Mode == DeviceSettings.enDeviceMode.BranelorDevice)
            {
                if (DeviceAccessible)
                {
                    uint combinedID = 0;

                    foreach (int id in stimulatorIDs)
                    {
                        int mask = (1 << Settings.Stimulators[id].HWID);
                        combinedID = combinedID + (uint)(mask);
                    }

                    device.Stimulus.SendStop(combinedID);
                }
            }
            else if ((Mode == DeviceSettings.enDeviceMode.Simulation) && (EvtState != null))
            {
                Dictionary<int, enState> state = new Dictionary<int, enState>();

                foreach (int id in stimulatorIDs)
                {
                    state.Add(id, enState.Idle);
                }

                EvtState(new StateEventArgs(state));
            }
        }

        /// <summary>
        /// Routes electrode sites to stimulators: all positions are reset to 0, then each selected
        /// site gets its stimulator ID at index site ID minus 1, e.g. site 5 chosen for stimulator
        /// 2 sets switchPosition[4] = 2. Site IDs above the list size set by Reset are skipped, and
        /// a site listed under two stimulators keeps the later one in enumeration order. Nothing is
        /// sent before Reset has sized the list or without an accessible device.
        /// </summary>
        public void SetStimulusSites(Dictionary<int, List<InfoSite>> selection)
        {
            if (DeviceAccessible)
            {
                switchPosition = switchPosition.ConvertAll(x => (short)0);

                foreach (int id in selection.Keys)
                {
                    foreach (InfoSite info in selection[id])
                    {
                        if (info.ID <= switchPosition.Count)
                        {
                            switchPosition[info.ID - 1] = (short)id;
                        }
                     }
                }

                if (switchPosition.Count > 0)
                {
                    device.CMosMea.SetStimulusSites(switchPosition);
                    // Blocks the calling thread for 20 ms after the switch positions are sent.
                    Thread.Sleep(20);
                }
            }
        }
    }
}
