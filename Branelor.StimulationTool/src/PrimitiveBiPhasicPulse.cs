/*
 * Models a pulse pair: pulse 1, an optional zero-level pause, then pulse 2, repeated Cycles times
 * with ISI between repetitions. Each duration and amplitude can grow per cycle, with cycle c using
 * base + c*delta. Duration and DurationOfCycle add up these lengths. GetAsRamp and GetAsStep emit
 * points whose Time is a segment length, while ExpandOverlay emits absolute-time layers, one per
 * cycle. Setters raise change events through NotifyChange, and the XML methods extend the base
 * Core element with ten sibling elements.
 */
using System.Collections.Generic;
using System.Xml;

namespace Branelor.StimulationTool
{
    public class PrimitiveBiPhasicPulse : PrimitiveBase
    {
        #region Private Fields

        /// <summary>
        /// Primitive-type name; Read stops at an end tag with this name.
        /// </summary>
        readonly string name;

        /// <summary>
        /// Durations are in the same units as Tick and ISI, since they are added to them.
        /// </summary>
        private long durationPulse1;
        private int amplitudePulse1;
        private long durationPulse2;
        private int amplitudePulse2;
        private long durationPause;

        /// <summary>
        /// Per-cycle increments: DurationPulse1 100 with DeltaDurationPulse1 10 gives 100, 110 and
        /// 120 in cycles 0 to 2. The pause has no amplitude increment because its level is always
        /// 0.
        /// </summary>
        private long deltaDurationPulse1;
        private int deltaAmplitudePulse1;
        private long deltaDurationPulse2;
        private int deltaAmplitudePulse2;
        private long deltaDurationPause;

        #endregion // Private Fields

        #region Public Properties

        /// <summary>
        /// Every setter stores the value and then calls NotifyChange, which does nothing while
        /// Notify is false.
        /// </summary>
        public long DurationPulse1
        {
            get
            {
                return durationPulse1;
            }
            set
            {
                durationPulse1 = value;
                NotifyChange();
            }
        }

        public long DurationPulse2
        {
            get
            {
                return durationPulse2;
            }
            set
            {
                durationPulse2 = value;
                NotifyChange();
            }
        }

        public long DurationPause
        {
            get
            {
                return durationPause;
            }
            set
            {
                durationPause = value;
                NotifyChange();
            }
        }

        public int AmplitudePulse1
        {
            get
            {
                return amplitudePulse1;
            }
            set
            {
                amplitudePulse1 = value;
                NotifyChange();
            }
        }

        public int AmplitudePulse2
        {
            get
            {
                return amplitudePulse2;
            }
            set
            {
                amplitudePulse2 = value;
                NotifyChange();
            }
        }

        public long DeltaDurationPulse1
        {
            get
            {
                return deltaDurationPulse1;
            }
            set
            {
                deltaDurationPulse1 = value;
                NotifyChange();
            }
        }

        public long DeltaDurationPulse2
        {
            get
            {
                return deltaDurationPulse2;
            }
            set
            {
                deltaDurationPulse2 = value;
                NotifyChange();
            }
        }

        public long DeltaDurationPause
        {
            get
            {
                return deltaDurationPause;
            }
            set
            {
                deltaDurationPause = value;
                NotifyChange();
            }
        }

        public int DeltaAmplitudePulse1
        {
            get
            {
                return deltaAmplitudePulse1;
            }
            set
            {
                deltaAmplitudePulse1 = value;
                NotifyChange();
            }
        }

        public int DeltaAmplitudePulse2
        {
            get
            {
                return deltaAmplitudePulse2;
            }
            set
            {
                deltaAmplitudePulse2 = value;
                NotifyChange();
            }
        }

        #endregion // Public Properties

        #region Ctor

        public PrimitiveBiPhasicPulse()
        {
            PrimitiveType = enPrimitiveType.BiPhasicPulse;
            name = PrimitiveType.ToString();
        }

        #endregion // Ctor

        #region Copy

        /// <summary>
        /// Notify is cleared so the ten setters below raise no events, and it is set back to true
        /// afterwards without raising one. The fields are left untouched when primitive is of
        /// another type.
        /// </summary>
        public override void DeepCopy(PrimitiveBaseCore primitive)
        {
            Notify = false;

            base.DeepCopy(primitive);

            if (primitive is PrimitiveBiPhasicPulse p)
            {
                DurationPulse1 = p.DurationPulse1;
                DurationPulse2 = p.DurationPulse2;
                DurationPause = p.DurationPause;

                AmplitudePulse1 = p.AmplitudePulse1;
                AmplitudePulse2 = p.AmplitudePulse2;

                DeltaDurationPulse1 = p.DeltaDurationPulse1;
                DeltaDurationPulse2 = p.DeltaDurationPulse2;
                DeltaDurationPause = p.DeltaDurationPause;

                DeltaAmplitudePulse1 = p.DeltaAmplitudePulse1;
                DeltaAmplitudePulse2 = p.DeltaAmplitudePulse2;
            }

            Notify = true;
        }

        #endregion // Copy

        #region Durations

        /// <summary>
        /// Example: pulses of 100, a pause of 20, no deltas, Cycles 3 and ISI 50 give 220*3 + 50*2
        /// = 760; DeltaDurationPulse1 10 adds 0+10+20, giving 790. ISI never follows the last
        /// cycle.
        /// </summary>
        public override long Duration()
        {
            long duration = 0;

            for (int c = 0; c < Cycles; c++)
            {
                duration += DurationPulse1 + c * DeltaDurationPulse1;
                duration += DurationPause + c * DeltaDurationPause;
                duration += DurationPulse2 + c * DeltaDurationPulse2;

                if (c < Cycles - 1)
                {
                    duration += ISI; //Interstimulus interval
                }
            }

            return duration;
        }

        /// <summary>
        /// Cycle is zero-based and matches one term of Duration's loop; ISI is not included.
        /// </summary>
        public override long DurationOfCycle(int cycle)
        {
            return 0
                 + DurationPulse1 + cycle * DeltaDurationPulse1
                 + DurationPause + cycle * DeltaDurationPause
                 + DurationPulse2 + cycle * DeltaDurationPulse2;
        }

        #endregion // Durations

        #region Type Conversion

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so cycles are expanded when Cycles &gt; 1 with ISI
        /// &gt; 0, or when any delta is non-zero, even for a single cycle. Each pulse becomes a
        /// Tick-long rise, a flat part of its duration minus 2*Tick and a Tick-long fall to 0, so
        /// it keeps its full length; this needs durations of at least 2*Tick. Example: Tick 1,
        /// pulse 1 of 10 at 50, no pause, pulse 2 of 10 at -50 gives
        /// (1,50),(8,50),(1,0),(1,-50),(8,-50),(1,0).
        /// </summary>
        public override List<DataPoint> GetAsRamp()
        {
            List<DataPoint> ramp = new List<DataPoint>();

            if (Cycles > 1 && ISI > 0 ||
                DeltaAmplitudePulse1 != 0 ||
                DeltaAmplitudePulse2 != 0 ||
                DeltaDurationPause != 0 ||
                DeltaDurationPulse1 != 0 ||
                DeltaDurationPulse2 != 0)
            {
                for (int c = 0; c < Cycles; c++)
                {
                    ramp.Add(new DataPoint(Tick, AmplitudePulse1 + c * DeltaAmplitudePulse1));
                    // Flat part: the pulse's duration for this cycle minus its two Tick edges,
                    // e.g. 10 - 2*1 = 8.
                    ramp.Add(new DataPoint(DurationPulse1 + c * DeltaDurationPulse1 - 2 * Tick, AmplitudePulse1 + c * DeltaAmplitudePulse1));
                    ramp.Add(new DataPoint(Tick, 0));

                    // A zero pause emits no point, so pulse 2's rise follows pulse 1's fall
                    // directly.
                    if (DurationPause + c * DeltaDurationPause > 0)
                    {
                        ramp.Add(new DataPoint(DurationPause + c * DeltaDurationPause, 0));
                    }

                    ramp.Add(new DataPoint(Tick, AmplitudePulse2 + c * DeltaAmplitudePulse2));
                    ramp.Add(new DataPoint(DurationPulse2 + c * DeltaDurationPulse2 - 2 * Tick, AmplitudePulse2 + c * DeltaAmplitudePulse2));
                    ramp.Add(new DataPoint(Tick, 0));

                    if (ISI > 0 && c < Cycles - 1)
                    {
                        ramp.Add(new DataPoint(ISI, 0));
                    }
                }
            }
            else
            {
                // Single-copy form: one cycle framed by a zero-length (0,0) point and a
                // zero-length point whose Value carries Cycles.
                if (Cycles > 1)
                {
                    ramp.Add(new DataPoint(0, 0));
                }

                ramp.Add(new DataPoint(Tick, AmplitudePulse1));
                ramp.Add(new DataPoint(DurationPulse1 - 2 * Tick, AmplitudePulse1));
                ramp.Add(new DataPoint(Tick, 0));

                if (DurationPause > 0)
                {
                    ramp.Add(new DataPoint(DurationPause, 0));
                }

                ramp.Add(new DataPoint(Tick, AmplitudePulse2));
                ramp.Add(new DataPoint(DurationPulse2 - 2 * Tick, AmplitudePulse2));
                ramp.Add(new DataPoint(Tick, 0));

                if (Cycles > 1)
                {
                    ramp.Add(new DataPoint(0, Cycles));
                }
            }

            return ramp;
        }

        /// <summary>
        /// Uses the same branch condition as GetAsRamp but draws each pulse as one flat segment of
        /// its full duration. Example: pulses of 10 at 50 and -50 with a pause of 5 give
        /// (10,50),(5,0),(10,-50).
        /// </summary>
        public override List<DataPoint> GetAsStep()
        {
            List<DataPoint> step = new List<DataPoint>();

            if (Cycles > 1 && ISI > 0 ||
                DeltaAmplitudePulse1 != 0 ||
                DeltaAmplitudePulse2 != 0 ||
                DeltaDurationPause != 0 ||
                DeltaDurationPulse1 != 0 ||
                DeltaDurationPulse2 != 0)
            {
                for (int c = 0; c < Cycles; c++)
                {
                    // In cycle 2, DurationPulse1 100 with DeltaDurationPulse1 10 gives a segment
                    // of 100 + 2*10 = 120.
                    step.Add(new DataPoint(DurationPulse1 + c * DeltaDurationPulse1, AmplitudePulse1 + c * DeltaAmplitudePulse1));

                    if (DurationPause + c * DeltaDurationPause != 0)
                    {
                        step.Add(new DataPoint(DurationPause + c * DeltaDurationPause, 0));
                    }

                    step.Add(new DataPoint(DurationPulse2 + c * DeltaDurationPulse2, AmplitudePulse2 + c * DeltaAmplitudePulse2));

                    if (ISI > 0 && c < Cycles - 1)
                    {
                        step.Add(new DataPoint(ISI, 0));
                    }
                }
            }
            else
            {
                if (Cycles > 1)
                {
                    step.Add(new DataPoint(0, 0));
                }

                step.Add(new DataPoint(DurationPulse1, AmplitudePulse1));
                if (DurationPause > 0)
                {
                    step.Add(new DataPoint(DurationPause, 0));
                }
                step.Add(new DataPoint(DurationPulse2, AmplitudePulse2));

                if (Cycles > 1)
                {
                    step.Add(new DataPoint(0, Cycles));
                }
            }

            return step;
        }

        #endregion // Type Conversion

        #region Overlay

        /// <summary>
        /// Each layer restarts at time 0 and traces the same trapezoid as GetAsRamp in absolute
        /// times, without ISI. Tick 1, pulses of 10 and a pause of 5 give times
        /// 0,1,9,10,15,16,24,25, ending at the cycle's full length of 25.
        /// </summary>
        public override List<List<DataPoint>> ExpandOverlay()
        {
            List<List<DataPoint>> layers = new List<List<DataPoint>>();



            for (int c = 0; c < Cycles; c++)
            {
                List<DataPoint> pointsPerLayer = new List<DataPoint>();

                long time = 0;

                // The layer starts at level 0, so the first rise is drawn from the baseline.
                pointsPerLayer.Add(new DataPoint(time, 0));
                time += Tick;
                pointsPerLayer.Add(new DataPoint(time, AmplitudePulse1 + c * DeltaAmplitudePulse1));

                // Advances over the flat part, which already includes this cycle's duration
                // increment.
                time += DurationPulse1 - 2 * Tick + c * DeltaDurationPulse1;
                pointsPerLayer.Add(new DataPoint(time, AmplitudePulse1 + c * DeltaAmplitudePulse1));

                time += Tick;
                pointsPerLayer.Add(new DataPoint(time, 0));

                // This cycle's pause, e.g. DurationPause 5 with DeltaDurationPause -5 is 0 in
                // cycle 1, which drops the pause point.
                long actDurationPause = DurationPause + c * DeltaDurationPause;
                if (actDurationPause > 0)
                {
                    time += actDurationPause;
                    pointsPerLayer.Add(new DataPoint(time, 0));
                }
                
                time += Tick;
                pointsPerLayer.Add(new DataPoint(time, AmplitudePulse2 + c * DeltaAmplitudePulse2));

                time += DurationPulse2 - 2 * Tick + c * DeltaDurationPulse2;
                pointsPerLayer.Add(new DataPoint(time, AmplitudePulse2 + c * DeltaAmplitudePulse2));

                time += Tick;
                pointsPerLayer.Add(new DataPoint(time, 0));

                layers.Add(pointsPerLayer);
            }

            return layers;
        }

        #endregion // Overlay

        #region I/O

        /// <summary>
        /// No wrapper element is written here; the element names match those Read looks for.
        /// </summary>
        public override void Write(XmlWriter writer)
        {
            base.Write(writer);

            // Base values come first, then the five delta values.
            writer.WriteElementString("AmplitudePulse1", AmplitudePulse1.ToString());
            writer.WriteElementString("DurationPulse1", DurationPulse1.ToString());
            writer.WriteElementString("DurationPause", DurationPause.ToString());
            writer.WriteElementString("AmplitudePulse2", AmplitudePulse2.ToString());
            writer.WriteElementString("DurationPulse2", DurationPulse2.ToString());

            writer.WriteElementString("DeltaAmplitudePulse1", DeltaAmplitudePulse1.ToString());
            writer.WriteElementString("DeltaDurationPulse1", DeltaDurationPulse1.ToString());
            writer.WriteElementString("DeltaDurationPause", DeltaDurationPause.ToString());
            writer.WriteElementString("DeltaAmplitudePulse2", DeltaAmplitudePulse2.ToString());
            writer.WriteElementString("DeltaDurationPulse2", DeltaDurationPulse2.ToString());
        }

        /// <summary>
        /// Scans until an end tag named after the primitive type. Elements are matched by name, so
        /// their order does not matter, and a non-numeric value throws.
        /// </summary>
        public override void Read(XmlReader reader)
        {
            Notify = false;

            base.Read(reader);

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement)
                {
                    if (reader.Name == name)
                    {
                        break;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element)
                {
                    if (!reader.IsEmptyElement)
                    {
                        if ("AmplitudePulse1" == reader.Name)
                        {
                            AmplitudePulse1 = int.Parse(reader.ReadString());
                        }
                        else if ("DurationPulse1" == reader.Name)
                        {
                            DurationPulse1 = long.Parse(reader.ReadString());
                        }
                        else if ("DurationPause" == reader.Name)
                        {
                            DurationPause = long.Parse(reader.ReadString());
                        }
                        else if ("AmplitudePulse2" == reader.Name)
                        {
                            AmplitudePulse2 = int.Parse(reader.ReadString());
                        }
                        else if ("DurationPulse2" == reader.Name)
                        {
                            DurationPulse2 = long.Parse(reader.ReadString());
                        }
                        else if ("DeltaAmplitudePulse1" == reader.Name)
                        {
                            DeltaAmplitudePulse1 = int.Parse(reader.ReadString());
                        }
                        else if ("DeltaDurationPulse1" == reader.Name)
                        {
                            DeltaDurationPulse1 = long.Parse(reader.ReadString());
                        }
                        else if ("DeltaDurationPause" == reader.Name)
                        {
                            DeltaDurationPause = long.Parse(reader.ReadString());
                        }
                        else if ("DeltaAmplitudePulse2" == reader.Name)
                        {
                            DeltaAmplitudePulse2 = int.Parse(reader.ReadString());
                        }
                        else if ("DeltaDurationPulse2" == reader.Name)
                        {
                            DeltaDurationPulse2 = long.Parse(reader.ReadString());
                        }
                    }
                }
            }

            Notify = true;
        }

        #endregion // I/O
    }
}
