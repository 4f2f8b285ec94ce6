/*
 * Turns raw digital samples into detected events by keeping one EventDetector per digital channel,
 * built from the event definitions held in Settings. Settings events add, update or remove
 * definitions, and so create, reconfigure or tear down detectors. The optional UIView mirrors the
 * definitions and writes user edits back into Settings rather than straight to the detectors.
 * After setup, Start gives each detector the channel's current tick. Work then fans every packet
 * out to all detectors, and their detections are re-raised through EvtDetect tagged with the
 * output stream Guid, while watchdog notices pass straight through EvtWatchdog.
 */
using Branelor.DataStream;
using Branelor.InstrumentBase;
using System;
using System.Collections.Generic;

namespace Branelor.DigitalEventTool
{
    public class DigitalEventTool
    {
        // data members
        int toolID = -1;
        string toolName = "";
        readonly bool toolAsynchron;
        bool toolQueueLimit;
        long toolQueueSize;
        readonly bool toolUseUIView;

        public event Action<WatchdogEventArgs> EvtWatchdog;

        /// <summary>
        /// Keyed by digital channel ID. One detector serves every event definition on that channel,
        /// and a key exists only while that channel has at least one definition.
        /// </summary>
        private Dictionary<int, EventDetector> detectors = new Dictionary<int, EventDetector>();
        public SettingsDigitalEventTool Settings { get; set; }
        public UIView View { get; private set; }
        public event Action<DetectEventArgs> EvtDetect;
        /// <summary>
        /// When true and an output stream entity exists, Work raises an extra event after every
        /// packet, so listeners see time advance even when nothing was detected.
        /// </summary>
        public bool NotifyProgess { get; set; }

        // ctor
        public DigitalEventTool(int id, string name, bool asynchron, bool useUIView)
        {
            toolID = id;
            toolName = name;
            toolAsynchron = asynchron;
            toolUseUIView = useUIView;
            this.NotifyProgess = false;

            Settings = new SettingsDigitalEventTool();
            Settings.EvtReset += OnSettingsEvtReset;
            Settings.EvtInputStreamEntities += OnSettingsEvtInputStreamEntities;
            Settings.EvtSelectedChannels += OnSettingsEvtSelectedChannels;
            Settings.EvtAddEventDefinition += OnSettingsEvtAddEventDefinition;
            Settings.EvtSetEventDefinition += OnSettingsEvtSetEventDefinition;
            Settings.EvtRemoveEventDefinition += OnSettingsEvtRemoveEventDefinition;

            // View stays null without a UI. Every use of View outside the view handlers checks
            // toolUseUIView, and the view handlers are subscribed only here, when the view exists.
            if (this.toolUseUIView)
            {
                View = new UIView();
                View.SetCombineModes(Settings.SelectableCombineModes);
                View.EvtControl += OnViewEvtControl;
                View.EvtEventID += OnViewEvtEventID;
                View.EvtBitStates += OnViewEvtBitStates;
                View.EvtCombineMode += OnViewEvtCombineMode;
            }
            else
            {
                View = null;
            }
        }
        /// <summary>
        /// These values are passed to a detector only when UpdateEventDefinition creates it, so a
        /// change here affects only detectors created afterwards.
        /// </summary>
        public void SetDataQueueLimit(bool enable, long maxItems)
        {
            toolQueueLimit = enable;
            toolQueueSize = maxItems;
        }
        // UI
        private void OnSettingsEvtReset(SettingsDigitalEventTool.ResetEventArgs obj)
        {
            if (toolUseUIView)
            {
                View.Enable(Settings.InputStreamDigital.Entities.Count > 0);
            }
        }
        private void OnSettingsEvtInputStreamEntities(SettingsDigitalEventTool.ResetEventArgs obj)
        {
            // With no input entities no channel tick can be resolved, so all definitions are
            // cleared and the view is disabled.
            bool abled = Settings.InputStreamDigital.Entities.Count > 0;
            if (!abled)
            {
                Settings.ClearEventDefinitions();
            }
            if (toolUseUIView)
            {
                View.Enable(abled);
            }
        }
        private void OnSettingsEvtSelectedChannels(SettingsDigitalEventTool.ResetEventArgs obj)
        {
            if (toolUseUIView)
            {
                View.Enable(Settings.InputStreamDigital.Entities.Count > 0);
                // Only a single selected channel is pushed to the view. With zero or several
                // channels selected, the view keeps its previous channel.
                if (Settings.SelectedChannels.Count == 1)
                {
                    View.SelectedChannelID = Settings.SelectedChannels[0];
                }
            }
        }
        private void OnSettingsEvtRemoveEventDefinition(SettingsDigitalEventTool.EventDefinitionEventArgs obj)
        {
            // A definition for a channel without a detector is ignored.
            if (detectors.ContainsKey(obj.EventDefinition.DigitalChannelID))
            {
                detectors[obj.EventDefinition.DigitalChannelID].RemoveEventDefinition(obj.EventDefinition);

                if (toolUseUIView)
                {
                    View.RemoveEventTrace(obj.EventDefinition.EventID);
                    View.ClearBitStates();
                }

                // When the last definition on the channel is gone, the detector is unsubscribed,
                // stopped and dropped. A later add then builds a fresh detector with the current
                // tick and queue settings.
                if (!detectors[obj.EventDefinition.DigitalChannelID].HasDefinitions())
                {
                    detectors[obj.EventDefinition.DigitalChannelID].EvtWatchdog -= OnDetectorEvtWatchdog;
                    detectors[obj.EventDefinition.DigitalChannelID].EvtState -= OnDetectorEvtState;
                    detectors[obj.EventDefinition.DigitalChannelID].EvtDetect -= OnDetectorEvtDetect;
                    detectors[obj.EventDefinition.DigitalChannelID].Break();
                    detectors.Remove(obj.EventDefinition.DigitalChannelID);
                }
            }
        }
        private void OnSettingsEvtSetEventDefinition(SettingsDigitalEventTool.EventDefinitionEventArgs obj)
        {
            // This only reconfigures an existing detector. Unlike an add it never creates one, so
            // a set for a channel without a detector has no effect.
            if (detectors.ContainsKey(obj.EventDefinition.DigitalChannelID))
            {
                detectors[obj.EventDefinition.DigitalChannelID].SetEventDefinition(obj.EventDefinition);
            }
        }
        private void OnSettingsEvtAddEventDefinition(SettingsDigitalEventTool.EventDefinitionEventArgs obj)
        {
            UpdateEventDefinition(obj.EventDefinition);
        }
        private void UpdateEventDefinition(EventDefinition eventDefinition)
        {
            // On the first definition for a channel, the detector is named after the tool and the
            // channel: tool "Tool" and channel 3 give "Tool 3". It takes the channel's tick from
            // the input entity, which must be an InfoBaseAnalog or the cast throws.
            if (!detectors.ContainsKey(eventDefinition.DigitalChannelID))
            {
                EventDetector eventDetector;
                eventDetector = new EventDetector(toolID, toolName + " " + eventDefinition.DigitalChannelID.ToString(), toolAsynchron);
                eventDetector.SetDataQueueLimit(toolQueueLimit, toolQueueSize);
                eventDetector.DigitalChannelID = eventDefinition.DigitalChannelID;
                eventDetector.Tick = ((InfoBaseAnalog)Settings.InputStreamDigital.Entities.GetItem(eventDefinition.DigitalChannelID)).Tick;
                eventDetector.EvtWatchdog += OnDetectorEvtWatchdog;
                eventDetector.EvtState += OnDetectorEvtState;
                eventDetector.EvtDetect += OnDetectorEvtDetect;
                eventDetector.SetEventDefinition(eventDefinition);
                detectors.Add(eventDefinition.DigitalChannelID, eventDetector);

                if (toolUseUIView)
                {
                    View.UpdateView(eventDefinition);
                    View.AddEventTrace(eventDefinition.EventID);
                }
            }
            else
            {
                // The channel already has a detector, so the definition is added to it, or
                // replaces the one with the same event ID.
                detectors[eventDefinition.DigitalChannelID].SetEventDefinition(eventDefinition);
                if (toolUseUIView)
                {
                    View.UpdateView(eventDefinition);
                    View.AddEventTrace(eventDefinition.EventID);
                }
            }
        }

        // run
        public void Start()
        {
            // Tick is re-read from the input entities on every start, so detectors use the
            // channel's current tick rather than the value captured when they were created.
            foreach (var channelID in detectors.Keys)
            {
                detectors[channelID].Tick = ((InfoBaseAnalog)Settings.InputStreamDigital.Entities.GetItem(channelID)).Tick;
                detectors[channelID].Start();
            }
            if (toolUseUIView)
            {
                View.Start();
            }
        }
        public void Break()
        {
            foreach (EventDetector detector in detectors.Values)
            {
                detector.Break();
            }
        }
        public void SetTimeStamp(long timeStamp)
        {
            if (toolUseUIView)
            {
                View.SetTimeStamp(timeStamp);
            }
        }
        public void Work(RawDataPacket<uint> packet)
        {
            // The single packet is wrapped in a dictionary under key 1. EventDetector.DoWork walks
            // every key and looks up its own channel inside each packet's data, so only uniqueness
            // of the key matters.
            Dictionary<int, RawDataPacket<uint>> packets = new Dictionary<int, RawDataPacket<uint>>();
            packets.Add(1, packet);
            foreach (var key in detectors.Keys)
            {
                detectors[key].DoWork(packets);
            }
            if (NotifyProgess && Settings.OutputStreamEvent.Entities.Count > 0)
            {
                // The progress event carries event ID -1, the packet's end time To as timestamp,
                // zero duration and the single state 0.
                DataEvent<uint> dataEvent = new DataEvent<uint>(-1, packet.To, 0, false, new uint[] { 0 });
                EvtDetect?.Invoke(new DetectEventArgs(((InfoStreamBase)Settings.OutputStreamEvent).Stream, dataEvent));
            }
        }
        // event detector
        private void OnDetectorEvtWatchdog(WatchdogEventArgs obj)
        {
            EvtWatchdog?.Invoke(obj);
        }
        private void OnDetectorEvtDetect(EventDetector.DetectEventArgs obj)
        {
            // Marks the event on the view, then re-wraps the detector's DataEvent with the output
            // stream Guid. The cast requires OutputStreamEvent to be an InfoStreamBase.
            if (toolUseUIView)
            {
                View.SetEvent(obj.DataEvent.EventID, obj.DataEvent.TimeStamp);
            }
            EvtDetect?.Invoke(new DetectEventArgs(((InfoStreamBase)Settings.OutputStreamEvent).Stream, obj.DataEvent));
        }
        private void OnDetectorEvtState(object sender, Instrument<uint>.StateEventArgs e)
        { }

        // setup
        private void OnViewEvtEventID(UIView.SettingsEventArgs obj)
        {
            // Picking an event ID in the view shows its stored definition, or blank bit states
            // when that ID has no definition yet.
            if (Settings.GetEventDefinitions().ContainsKey(obj.EventDefinition.EventID))
            {
                View.UpdateView(Settings.GetEventDefinitions()[obj.EventDefinition.EventID]);
            }
            else
            {
                View.ClearBitStates();
            }
        }
        private void OnViewEvtCombineMode(UIView.SettingsEventArgs obj)
        {
            Settings.SetEventDefinition(obj.EventDefinition);
        }
        private void OnViewEvtBitStates(UIView.SettingsEventArgs obj)
        {
            // The edited definition is kept only if at least one bit is a rising or falling edge.
            // Otherwise it is removed from Settings, so a pattern made only of Set and Unset
            // states is not kept through this path.
            foreach (enBitState state in obj.EventDefinition.BitStates)
            {
                if (state == enBitState.FallingEdge || state == enBitState.RisingEdge)
                {
                    Settings.SetEventDefinition(obj.EventDefinition);
                    return;
                }
            }
            Settings.RemoveEventDefinition(obj.EventDefinition);
        }
        private void OnViewEvtControl(UIView.ControlEventArgs obj)
        {
            // ClearAll removes every trace and definition. Cancel removes only the given event ID,
            // and only if it is defined, but it always clears the bit states.
            if (obj.Command == UIView.enCommand.ClearAll)
            {
                View.RemoveEventTraces();
                Settings.ClearEventDefinitions();
                View.ClearBitStates();
            }
            if (obj.Command == UIView.enCommand.Cancel)
            {
                if (Settings.GetEventDefinitions().ContainsKey(obj.EventID))
                {
                    View.RemoveEventTrace(obj.EventID);
                    Settings.RemoveEventDefinition(obj.EventID);
                }
                View.ClearBitStates();
            }
        }

        /// <summary>
        /// Sets the bit count on Settings and, when there is a view, on the view as well.
        /// </summary>
        public void SetDigitalBits(int count)
        {
            Settings.Initialize(count);
            if (toolUseUIView)
            {
                View.SetDigitalBits(count);
            }
        }

        // event args
        public class DetectEventArgs
        {
            public DetectEventArgs(Guid stream, DataEvent<uint> dataEvent)
            {
                this.Stream = stream;
                this.DataEvent = dataEvent;
            }
            public Guid Stream { get; private set; }
            public DataEvent<uint> DataEvent { get; private set; }
        }
    }
}
