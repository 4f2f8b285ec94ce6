/*
 * Models a rectangular positive pulse that repeats for Cycles cycles, where every cycle can grow
 * or shrink in amplitude and length and gain a growing trailing pause. Duration and
 * DurationOfCycle give lengths in the same units as Tick and ISI. GetAsStep, GetAsRamp and
 * ExpandOverlay turn the settings into DataPoint lists. GetAsStep and GetAsRamp either write out
 * each cycle or write a single cycle framed by count markers. Every property setter calls
 * NotifyChange, so DeepCopy and Read clear Notify around their bulk updates and set it again at
 * the end.
 */
using System.Collections.Generic;
using System.Xml;

namespace Branelor.StimulationTool
{
    public class PrimitivePositivePulse : PrimitiveBase
    {
        /// <summary>
        /// Set once in the constructor from PrimitiveType and used by Read to find this primitive's
        /// closing XML element.
        /// </summary>
        private readonly string name;

        /// <summary>
        /// Cycle c has length durationPulse1 + c * deltaDurationPulse1 and height amplitudePulse1 +
        /// c * deltaAmplitudePulse1, so cycle 0 always uses the base values.
        /// </summary>
        private long durationPulse1;
        private int amplitudePulse1;
        private long deltaDurationPulse1;
        private int deltaAmplitudePulse1;

        /// <summary>
        /// After cycle c comes a pause of c * deltaDurationPause, so cycle 0 never has one and the
        /// pause grows linearly.
        /// </summary>
        private long deltaDurationPause;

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

        public PrimitivePositivePulse()
        {
            PrimitiveType = enPrimitiveType.PositivePulse;
            name = PrimitiveType.ToString();
        }

        /// <summary>
        /// The base class copies its state first; the pulse fields are copied only when the source
        /// really is a PrimitivePositivePulse, otherwise just the base part is taken over.
        /// </summary>
        public override void DeepCopy(PrimitiveBaseCore primitive)
        {
            Notify = false;

            base.DeepCopy(primitive);

            PrimitivePositivePulse primitivePulse = primitive as PrimitivePositivePulse;

            if (primitivePulse != null)
            {
                DurationPulse1 = primitivePulse.DurationPulse1;
                AmplitudePulse1 = primitivePulse.AmplitudePulse1;
                DeltaDurationPulse1 = primitivePulse.DeltaDurationPulse1;
                DeltaDurationPause = primitivePulse.DeltaDurationPause;
                DeltaAmplitudePulse1 = primitivePulse.DeltaAmplitudePulse1;
            }

            Notify = true;
        }

        /// <summary>
        /// Adds the cycle lengths with their trailing pauses plus one ISI between neighbouring
        /// cycles, none after the last. Example: DurationPulse1 100, DeltaDurationPulse1 10,
        /// DeltaDurationPause 0, Cycles 3, ISI 50 gives 100+50+110+50+120 = 430. Zero cycles give 0.
        /// </summary>
        public override long Duration()
        {
            long result = 0;

            for (int c = 0; c < Cycles; c++)
            {
                result += (DurationPulse1 + c * DeltaDurationPulse1 + c * DeltaDurationPause);
                if (c < Cycles - 1) result += ISI;
            }

            return result;
        }

        /// <summary>
        /// The pulse length of the given cycle with its trailing pause, without ISI; the cycle
        /// index is zero based.
        /// </summary>
        public override long DurationOfCycle(int cycle)
        {
            return 0 + (DurationPulse1 + (cycle * DeltaDurationPulse1) + (cycle * DeltaDurationPause));
        }

        /// <summary>
        /// Each DataPoint pairs a segment length with a value. Every pulse is a one-Tick rise, a
        /// plateau and a one-Tick fall, so the three segments add up to the cycle's full length.
        /// </summary>
        public override List<DataPoint> GetAsRamp()
        {
            List<DataPoint> list = new List<DataPoint>();

            // Cycles are written out one by one only when they differ or are separated by an ISI;
            // otherwise one cycle with count markers is enough.
            if ((Cycles > 1 && ISI > 0) || DeltaAmplitudePulse1 != 0 || DeltaDurationPause != 0 || DeltaDurationPulse1 != 0)
            {
                for (int cycle = 0; cycle < Cycles; cycle++)
                {
                    list.Add(new DataPoint(Tick, AmplitudePulse1 + cycle * DeltaAmplitudePulse1));
                    // The plateau is the cycle length minus the two Ticks spent rising and
                    // falling, e.g. length 100 and Tick 10 give a plateau of 80.
                    list.Add(new DataPoint(DurationPulse1 + cycle * DeltaDurationPulse1 - 2 * Tick, AmplitudePulse1 + cycle * DeltaAmplitudePulse1));
                    list.Add(new DataPoint(Tick, 0));

                    long deltaDurationPause = cycle * DeltaDurationPause;
                    // Only a positive pause gets its own segment, so a negative DeltaDurationPause
                    // adds nothing here.
                    if (deltaDurationPause > 0) list.Add(new DataPoint(deltaDurationPause, 0));

                    if (ISI > 0 && cycle < Cycles - 1) list.Add(new DataPoint(ISI, 0));
                }
            }
            else
            {
                // Compact form: a zero-length point with value 0 before one identical cycle and a
                // zero-length point whose value is Cycles after it, instead of repeating the
                // cycle.
                if (Cycles > 1) list.Add(new DataPoint(0, 0));

                list.Add(new DataPoint(Tick, AmplitudePulse1));
                list.Add(new DataPoint(DurationPulse1 - 2 * Tick, AmplitudePulse1));
                list.Add(new DataPoint(Tick, 0));

                if (Cycles > 1) list.Add(new DataPoint(0, Cycles));
            }
            return list;
        }

        /// <summary>
        /// Same layout as GetAsRamp, but each cycle is one block of its full length at its
        /// amplitude, with no rise or fall segments.
        /// </summary>
        public override List<DataPoint> GetAsStep()
        {
            List<DataPoint> list = new List<DataPoint>();

            if ((Cycles > 1 && ISI > 0) || DeltaAmplitudePulse1 != 0 || DeltaDurationPause != 0 || DeltaDurationPulse1 != 0)
            {
                for (int cycle = 0; cycle < Cycles; cycle++)
                {
                    list.Add(new DataPoint(DurationPulse1 + cycle * DeltaDurationPulse1, AmplitudePulse1 + cycle * DeltaAmplitudePulse1));

                    long deltaDurationPause = cycle * DeltaDurationPause;
                    // Unlike GetAsRamp, any nonzero pause is added here, negative ones included.
                    if (deltaDurationPause != 0) list.Add(new DataPoint(deltaDurationPause, 0));

                    if (ISI > 0 && cycle < Cycles - 1) list.Add(new DataPoint(ISI, 0));
                }
            }
            else
            {
                if (Cycles > 1) list.Add(new DataPoint(0, 0));

                list.Add(new DataPoint(DurationPulse1, AmplitudePulse1));

                if (Cycles > 1) list.Add(new DataPoint(0, Cycles));
            }
            return list;
        }

        /// <summary>
        /// Gives each cycle its own list with absolute times starting at 0, so the cycles can be
        /// laid over one another. Example: Tick 10, DurationPulse1 100, DeltaDurationPulse1 20,
        /// cycle 1 gives the times 0, 10, 110 and 120, ending at the cycle's length of 120. ISI is
        /// not used.
        /// </summary>
        public override List<List<DataPoint>> ExpandOverlay()
        {
            List<List<DataPoint>> list = new List<List<DataPoint>>();
            for (int cycle = 0; cycle < Cycles; cycle++)
            {
                List<DataPoint> p = new List<DataPoint>();

                int value;
                long time = 0;
                p.Add(new DataPoint(time, 0));

                time += Tick;
                value = AmplitudePulse1 + cycle * DeltaAmplitudePulse1;
                p.Add(new DataPoint(time, value));

                time += DurationPulse1 - 2 * Tick + cycle * DeltaDurationPulse1;
                value = AmplitudePulse1 + cycle * DeltaAmplitudePulse1;
                p.Add(new DataPoint(time, value));

                time += Tick;
                p.Add(new DataPoint(time, 0));

                long deltaDurationPause = cycle * DeltaDurationPause;
                if (deltaDurationPause > 0)
                {
                    time += deltaDurationPause;
                    p.Add(new DataPoint(time, 0));
                }
                list.Add(p);
            }
            return list;
        }

        /// <summary>
        /// The base writes its elements first; these element names must match the ones Read looks
        /// for.
        /// </summary>
        public override void Write(XmlWriter writer)
        {
            base.Write(writer);

            writer.WriteElementString("AmplitudePulse1", AmplitudePulse1.ToString());
            writer.WriteElementString("DurationPulse1", DurationPulse1.ToString());
            writer.WriteElementString("DeltaAmplitudePulse1", DeltaAmplitudePulse1.ToString());
            writer.WriteElementString("DeltaDurationPulse1", DeltaDurationPulse1.ToString());
            writer.WriteElementString("DeltaDurationPause", DeltaDurationPause.ToString());
        }

        /// <summary>
        /// Reads the base part, then walks the child elements until this primitive's end element.
        /// Names it does not know are ignored. Text that is not a number makes Parse throw, and
        /// Notify then stays false.
        /// </summary>
        public override void Read(XmlReader reader)
        {
            Notify = false;

            base.Read(reader);

            while (reader.Read())
            {
                // The loop ends at the end element whose name equals PrimitiveType's text, so the
                // reader stops at the end of this primitive's own element.
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name == name) break;
                // Empty elements are skipped, so their properties keep their current values.
                if (reader.NodeType == XmlNodeType.Element && (!reader.IsEmptyElement))
                {
                    if (("AmplitudePulse1" == reader.Name))
                    {
                        AmplitudePulse1 = int.Parse(reader.ReadString());
                    }
                    else if (("DurationPulse1" == reader.Name))
                    {
                        DurationPulse1 = long.Parse(reader.ReadString());
                    }
                    else if (("DeltaAmplitudePulse1" == reader.Name))
                    {
                        DeltaAmplitudePulse1 = int.Parse(reader.ReadString());
                    }
                    else if (("DeltaDurationPulse1" == reader.Name))
                    {
                        DeltaDurationPulse1 = long.Parse(reader.ReadString());
                    }
                    else if (("DeltaDurationPause" == reader.Name))
                    {
                        DeltaDurationPause = long.Parse(reader.ReadString());
                    }
                }
            }

            Notify = true;
        }
    }
}
