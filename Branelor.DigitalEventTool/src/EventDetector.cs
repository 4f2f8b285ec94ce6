/*
 * Finds event patterns in the samples of one digital channel, where each sample is a bit mask.
 * Reset compiles the event definitions into per-event lists of bits expected high and low plus a
 * combine mode. DoWork checks every sample against every event while holding the same lock, so a
 * definition change never lands in the middle of a packet. OR mode fires for each listed bit that
 * changes in its expected direction between consecutive samples, carrying the last sample across
 * packets. AND mode fires once when all listed bits hold their levels and re-arms when the pattern
 * breaks.
 */
using Branelor.DataStream;
using Branelor.InstrumentBase;
using System;
using System.Collections.Generic;

namespace Branelor.DigitalEventTool
{
    public class EventDetector : Instrument<uint>
    {
        // data members
        private object reset = new object();
        private uint lastValue;
        /// <summary>
        /// Stays false until a packet with samples has been seen since Initialize, so the very
        /// first sample has no predecessor to compare an edge against.
        /// </summary>
        private bool lastValueFromPreviousPacket;
        private List<int> eventIDs = new List<int>();
        private Dictionary<int, EventDefinition> eventDefinitions = new Dictionary<int, EventDefinition>();
        private Dictionary<int, enCombineMode> combineModes = new Dictionary<int, enCombineMode>();
        /// <summary>
        /// Per event ID, the bit positions whose rising edge (OR) or set level (AND) counts;
        /// lowBits holds falling edges or unset levels the same way.
        /// </summary>
        private Dictionary<int, List<int>> highBits = new Dictionary<int, List<int>>();
        private Dictionary<int, List<int>> lowBits = new Dictionary<int, List<int>>();
        /// <summary>
        /// Per event ID, true while an AND pattern may fire. It is cleared after firing and set
        /// again by a sample that breaks the pattern.
        /// </summary>
        private Dictionary<int, bool> notifyPatternOn = new Dictionary<int, bool>();

        // events
        public event Action<DetectEventArgs> EvtDetect;

        public bool HasDefinitions()
        {
            return eventDefinitions.Count > 0;
        }

        // props
        public int DigitalChannelID { get; set; }
        public long Tick { get; set; }

        // ctor
        public EventDetector(int id, string name, bool asynchron) : base(id, name, asynchron)
        {
            DigitalChannelID = -1;
            Tick = -1;
        }
        // init
        public override void Initialize()
        {
            this.lastValue = 0;
            this.lastValueFromPreviousPacket = false;
        }
        // definition
        internal void SetEventDefinition(EventDefinition eventDefinition)
        {
            // A definition with the same event ID replaces the stored one, and any change
            // recompiles all tables.
            if (eventDefinitions.ContainsKey(eventDefinition.EventID))
            {
                eventDefinitions[eventDefinition.EventID] = eventDefinition;
            }
            else
            {
                eventDefinitions.Add(eventDefinition.EventID, eventDefinition);
            }
            Reset(eventDefinitions);
        }
        internal void RemoveEventDefinition(EventDefinition eventDefinition)
        {
            if (eventDefinitions.ContainsKey(eventDefinition.EventID))
            {
                eventDefinitions.Remove(eventDefinition.EventID);
            }
            Reset(eventDefinitions);
        }
        internal void RemoveEventDefinitions()
        {
            eventDefinitions.Clear();
            Reset(eventDefinitions);
        }
        /// <summary>
        /// Rebuilds every table from scratch, which also re-arms all AND patterns. Example: states
        /// [Set, Unset, RisingEdge] give high bits {0, 2} and low bits {1}; any state other than
        /// these four and FallingEdge adds no bit.
        /// </summary>
        private void Reset(Dictionary<int, EventDefinition> eventDefinitions)
        {
            lock (reset)
            {
                eventIDs.Clear();
                combineModes.Clear();
                highBits.Clear();
                lowBits.Clear();
                notifyPatternOn.Clear();

                foreach (var key in eventDefinitions.Keys)
                {
                    eventIDs.Add(key);
                    combineModes.Add(key, eventDefinitions[key].CombineMode);
                    notifyPatternOn.Add(key, true);

                    List<int> highBitsTemp = new List<int>();
                    List<int> lowBitsTemp = new List<int>();
                    for (int bitPosition = 0; bitPosition < eventDefinitions[key].BitStates.Count; ++bitPosition)
                    {
                        if (eventDefinitions[key].BitStates[bitPosition] == enBitState.RisingEdge || eventDefinitions[key].BitStates[bitPosition] == enBitState.Set)
                        {
                            highBitsTemp.Add(bitPosition);
                        }
                        else if (eventDefinitions[key].BitStates[bitPosition] == enBitState.FallingEdge || eventDefinitions[key].BitStates[bitPosition] == enBitState.Unset)
                        {
                            lowBitsTemp.Add(bitPosition);
                        }
                    }
                    highBits.Add(key, highBitsTemp);
                    lowBits.Add(key, lowBitsTemp);
                }
            }
        }
        // work
        public override void DoWork(Dictionary<int, RawDataPacket<uint>> packet)
        {
            foreach (var channelID in packet.Keys)
            {
                // Each packet is searched for this detector's channel, and packets without it are
                // skipped.
                if (packet[channelID].Data.ContainsKey(DigitalChannelID))
                {
                    uint[] values = packet[channelID].Data[DigitalChannelID].Data;
                    // Sample i is stamped From + i * Tick, so Tick has to be set before work
                    // starts.
                    long timeStamp = packet[channelID].From;
                    lock (reset)
                    {
                        for (int i = 0; i < values.Length; ++i)
                        {
                            foreach (var eventID in eventIDs)
                            {
                                switch (combineModes[eventID])
                                {
                                    case enCombineMode.OR:
                                        // The first sample of a packet is compared with the last
                                        // sample of the previous packet. With no earlier sample,
                                        // it yields no edge.
                                        if (i == 0 && lastValueFromPreviousPacket)
                                        {
                                            CompareEdge(eventID, timeStamp, lastValue, values[i]);
                                        }
                                        else if (i > 0)
                                        {
                                            CompareEdge(eventID, timeStamp, values[i - 1], values[i]);
                                        }
                                        break;
                                    case enCombineMode.AND:
                                        CompareLevel(eventID, timeStamp, values[i]);
                                        break;
                                }
                            }
                            timeStamp += Tick;
                        }
                        // prepare  for next packet
                        if (values.Length > 0)
                        {
                            this.lastValue = values[values.Length - 1];
                            this.lastValueFromPreviousPacket = true;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Example: bit 1 in highBits, prevValue 4 (binary 100), value 6 (binary 110): value &amp;
        /// 2 is 2 and prevValue &amp; 2 is 0, so a rising edge fires. One event is raised per
        /// matching bit, so two bits changing at the same sample give two events with the same
        /// timestamp.
        /// </summary>
        private void CompareEdge(int eventID, long timeStamp, uint prevValue, uint value)
        {
            foreach (int bit in highBits[eventID])
            {
                int value2compare = 1 << bit;
                if ((value & (value2compare)) > (prevValue & (value2compare)))
                {
                    EvtDetect?.Invoke(new DetectEventArgs(eventID, timeStamp, 0, value));
                }
            }
            foreach (int bit in lowBits[eventID])
            {
                int value2compare = 1 << bit;
                if ((value & (value2compare)) < (prevValue & (value2compare)))
                {
                    EvtDetect?.Invoke(new DetectEventArgs(eventID, timeStamp, 0, value));
                }
            }
        }
        /// <summary>
        /// Example: high bits {0}, low bits {2}, value 3 (binary 011): bit 0 is set and bit 2 is
        /// clear, so count 2 equals 2 and the event fires. Later matching values stay silent until
        /// a value like 4 breaks the pattern. With no listed bits the count 0 always matches, so
        /// such an event fires once after each Reset.
        /// </summary>
        private void CompareLevel(int eventID, long timeStamp, uint value)
        {
            int count = 0;
            foreach (int bit in highBits[eventID])
            {
                int value2compare = 1 << bit;
                if ((value & (value2compare)) > 0) // bit is high
                {
                    count += 1;
                }
            }
            foreach (int bit in lowBits[eventID])
            {
                int value2compare = 1 << bit;
                if ((value & (value2compare)) == 0) // bit is low
                {
                    count += 1;
                }
            }
            if (count == highBits[eventID].Count + lowBits[eventID].Count)
            {
                if (notifyPatternOn[eventID])
                {
                    EvtDetect?.Invoke(new DetectEventArgs(eventID, timeStamp, 0, value));
                    // detect only first appearence
                    notifyPatternOn[eventID] = false;
                }
            }
            else
            {
                notifyPatternOn[eventID] = true;
            }
        }
        // event args
        public class DetectEventArgs
        {
            /// <summary>
            /// Wraps the detection as a DataEvent with zero duration and the sample value as its
            /// only state; the fourth DataEvent argument is always false here.
            /// </summary>
            public DetectEventArgs(int eventID, long timeStamp, long duration, uint state)
            {
                uint[] states = { state };
                DataEvent = new DataEvent<uint>(eventID, timeStamp, duration, false, states);
            }
            public DataEvent<uint> DataEvent { get; private set; }
        }
    }
}
