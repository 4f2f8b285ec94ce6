/*
 * Models a sine wave repeated for Cycles cycles, where cycle c lasts Periode + c * DeltaPeriode
 * and has peak-to-peak height Amplitude + c * DeltaAmplitude. Phase is in degrees, and Shift is an
 * offset added to every value. When OutputRestriction is PositiveRange, Phase is forced to 270 and
 * Shift to half the amplitude. sin(270°) = -1, so the wave then starts at 0 and stays between 0
 * and Amplitude. GetAsRamp and ExpandOverlay take their sample points from OptimalHarmonicSampling
 * and turn its X angles into times. GetAsStep computes one value per Tick. As with the pulse,
 * setters notify, and DeepCopy and Read suppress that while they run.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using Branelor.StimulationTool.OptimalSampling;

namespace Branelor.StimulationTool
{
    public class PrimitiveSinus : PrimitiveBase
    {
        /// <summary>
        /// Set in the constructor from PrimitiveType and used by Read to detect this primitive's
        /// end element.
        /// </summary>
        private readonly string name;

        private int amplitude;
        private long periode;
        private int deltaAmplitude;
        private long deltaPeriode;
        private int phase;
        private int shift;

        public int Amplitude
        {
            get
            {
                return amplitude;
            }
            set
            {
                amplitude = value;
                NotifyChange();
            }
        }

        public long Periode
        {
            get
            {
                return periode;
            }
            set
            {
                periode = value;
                NotifyChange();
            }
        }

        public int Phase
        {
            get
            {
                // Under PositiveRange the stored phase is ignored and 270 degrees is returned, so
                // the wave starts at its lowest point.
                int p = phase;
                if (OutputRestriction != enOutputRestriciton.None)
                {
                    if (OutputRestriction == enOutputRestriciton.PositiveRange) p = 270;
                }
                return p;
            }
            set
            {
                // Phase nicht umstellbar, wenn die Stimulationsspannung durch den Amplituden-Offset nicht im negativen Bereich liegt!
                if (OutputRestriction == enOutputRestriciton.None)
                {
                    phase = value;
                    NotifyChange();
                }
            }
        }

        public int Shift
        {
            get
            {
                // Under PositiveRange the offset is Amplitude / 2 (integer division, e.g. 5 gives
                // 2), which lifts the minimum of a wave of height Amplitude to 0.
                int s = shift;
                if (OutputRestriction != enOutputRestriciton.None)
                {
                    if (OutputRestriction == enOutputRestriciton.PositiveRange) s = (Amplitude / 2);
                }
                return s;
            }
            set
            {
                if (OutputRestriction == enOutputRestriciton.None)
                {
                    shift = value;
                    NotifyChange();
                }
            }
        }

        public int DeltaAmplitude
        {
            get
            {
                return deltaAmplitude;
            }
            set
            {
                deltaAmplitude = value;
                NotifyChange();
            }
        }

        public long DeltaPeriode
        {
            get
            {
                return deltaPeriode;
            }
            set
            {
                deltaPeriode = value;
                NotifyChange();
            }
        }

        public PrimitiveSinus()
        {
            PrimitiveType = enPrimitiveType.Sinus;
            name = PrimitiveType.ToString();
        }

        /// <summary>
        /// Phase and Shift are copied through their getters and setters, so under a restriction the
        /// setters drop the values and the forced getter values apply.
        /// </summary>
        public override void DeepCopy(PrimitiveBaseCore primitive)
        {
            Notify = false;

            base.DeepCopy(primitive);

            PrimitiveSinus primitiveSinus = primitive as PrimitiveSinus;

            if (primitiveSinus != null)
            {
                Amplitude = primitiveSinus.Amplitude;
                Periode = primitiveSinus.Periode;
                Phase = primitiveSinus.Phase;
                Shift = primitiveSinus.Shift;
                DeltaAmplitude = primitiveSinus.DeltaAmplitude;
                DeltaPeriode = primitiveSinus.DeltaPeriode;
            }
            Notify = true;
        }

        /// <summary>
        /// Adds the period of every cycle plus an ISI between neighbouring cycles. Example: Periode
        /// 1000, DeltaPeriode 200, Cycles 2, ISI 300 gives 1000+300+1200 = 2500.
        /// </summary>
        public override long Duration()
        {
            long result = 0;

            for (int c = 0; c < Cycles; c++)
            {
                result += (Periode + c * DeltaPeriode);
                if (c < Cycles - 1) result += ISI;
            }
            return result;
        }

        public override long DurationOfCycle(int cycle)
        {
            return (Periode + (cycle * DeltaPeriode));
        }

        /// <summary>
        /// Each DataPoint pairs a segment length with a value, and each segment ends at one of the
        /// sample points from FindOptimalSampling. The first sample only marks the start and gets
        /// no segment.
        /// </summary>
        public override List<DataPoint> GetAsRamp()
        {
            List<DataPoint> list = new List<DataPoint>();

            double shift = Shift;
            double phase = Phase * Math.PI / 180.0d;

            // Unlike the pulse, there is no pause delta, so only an ISI or a per-cycle change
            // forces writing each cycle out.
            if ((Cycles > 1 && ISI > 0) || DeltaAmplitude != 0 || DeltaPeriode != 0)
            {
                for (int cycle = 0; cycle < Cycles; cycle++)
                {
                    long periode = Periode + cycle * DeltaPeriode;
                    int anzahlSpannungswerte = (int)(periode / Tick);
                    // The division happens in integers before the result becomes a double, so a
                    // height of 101 gives 50.0.
                    double amplitude = (Amplitude + cycle * DeltaAmplitude) / 2;
                    double deltaAmplitude = amplitude / 1000.0d;

                    // Under PositiveRange the offset follows each cycle's own half amplitude, so a
                    // growing wave still bottoms out at 0.
                    if (OutputRestriction == enOutputRestriciton.PositiveRange) shift = amplitude;

                    var optimalSampling = OptimalHarmonicSampling.FindOptimalSampling(amplitude, phase, shift, deltaAmplitude, anzahlSpannungswerte);

                    for (int i = 1; i < optimalSampling.X.Count; i++)
                    {
                        // X is treated as an angle in radians within the period. Example: periode
                        // 1000, Tick 10, an X step of π/2 gives 250. A time of 253.7 rounds to
                        // 254, and dividing by Tick then truncating gives 25, so the segment is
                        // 250: segments are always whole Ticks.
                        long timePerSample = (long)(Math.Round(periode * (optimalSampling.X[i] - optimalSampling.X[i - 1]) / (2.0 * Math.PI)) / Tick) * Tick;
                        int spannungswert = (int)optimalSampling.Y[i];

                        list.Add(new DataPoint(timePerSample, spannungswert));
                    }
                    // The ISI gap holds the last value written, so the output stays where the
                    // cycle ended.
                    if (ISI > 0 && cycle < Cycles - 1 && list.Count > 0) list.Add(new DataPoint(ISI, list[list.Count - 1].Value));
                }
            }
            else
            {
                // One cycle framed by a zero-length point with value 0 and a zero-length point
                // carrying Cycles as its value. Here the fourth argument is a smaller fraction of
                // the amplitude than in the per-cycle branch.
                if (Cycles > 1) list.Add(new DataPoint(0, 0));

                int anzahlSpannungswerte = (int)(Periode / Tick);
                double amplitude = Amplitude / 2;
                double deltaAmplitude = amplitude / 5000.0d;

                if (OutputRestriction == enOutputRestriciton.PositiveRange) shift = amplitude;

                var optimalSampling = OptimalHarmonicSampling.FindOptimalSampling(amplitude, phase, shift, deltaAmplitude, anzahlSpannungswerte);

                for (int i = 1; i < optimalSampling.X.Count; i++)
                {
                    long timePerSample = (long)(Math.Round(Periode * (optimalSampling.X[i] - optimalSampling.X[i - 1]) / (2.0 * Math.PI)) / Tick) * Tick;
                    int spannungswert = (int)optimalSampling.Y[i];

                    list.Add(new DataPoint(timePerSample, spannungswert));
                }
                if (Cycles > 1) list.Add(new DataPoint(0, Cycles));
            }
            return list;
        }

        /// <summary>
        /// Samples the sine directly once per Tick, with each point lasting one Tick, rather than
        /// using sampling points.
        /// </summary>
        public override List<DataPoint> GetAsStep()
        {
            List<DataPoint> list = new List<DataPoint>();

            // The constant is π/180, so Phase is read in degrees, as in GetAsRamp.
            double phase = (0.01745329251994329577 * Phase);

            if ((Cycles > 1 && ISI > 0) || DeltaAmplitude != 0 || DeltaPeriode != 0)
            {
                for (int cycle = 0; cycle < Cycles; cycle++)
                {
                    int spannungswert = 0;
                    long periode = Periode + cycle * DeltaPeriode;
                    double faktor = (2 * Math.PI / periode);
                    // A cycle gets one point per Tick, rounded up: periode 1000 with Tick 10 gives
                    // 100 points, and 1005 gives 101.
                    for (long time = 0; time < periode; time += Tick)
                    {
                        // The product is cast to int before the halving, and both steps cut toward
                        // zero. Example: Amplitude 100 at 90 degrees gives 100, then 50, plus the
                        // offset. Under PositiveRange the offset is each cycle's own half
                        // amplitude, as in GetAsRamp, so a growing wave still bottoms out at 0.
                        spannungswert = (int)((Amplitude + cycle * DeltaAmplitude) * Math.Sin(phase + time * faktor));
                        spannungswert /= 2;
                        spannungswert += (OutputRestriction == enOutputRestriciton.PositiveRange) ? (Amplitude + cycle * DeltaAmplitude) / 2 : Shift;
                        list.Add(new DataPoint(Tick, spannungswert));
                    }
                    if (ISI > 0 && cycle < Cycles - 1 && list.Count > 0) list.Add(new DataPoint(ISI, list[0].Value));
                }
            }
            else
            {
                if (Cycles > 1) list.Add(new DataPoint(0, 0));

                int spannungswert = 0;
                double faktor = (2 * Math.PI / Periode);
                for (long time = 0; time < Periode; time += Tick)
                {
                    spannungswert = (int)(Amplitude * Math.Sin(phase + time * faktor));
                    spannungswert /= 2;
                    spannungswert += Shift;
                    list.Add(new DataPoint(Tick, spannungswert));
                }
                if (Cycles > 1) list.Add(new DataPoint(0, Cycles));
            }
            return list;
        }

        /// <summary>
        /// Each cycle gets its own list of absolute times from 0, so the cycles can be laid over
        /// one another. The Shift used is the same for every cycle, and ISI is not used.
        /// </summary>
        public override List<List<DataPoint>> ExpandOverlay()
        {
            List<List<DataPoint>> list = new List<List<DataPoint>>();

            double shift = Shift;
            double phase = Phase * Math.PI / 180.0d;

            for (int cycle = 0; cycle < Cycles; cycle++)
            {
                List<DataPoint> p = new List<DataPoint>();

                int anzahlSpannungswerte = (int)((Periode + cycle * DeltaPeriode) / Tick);
                double amplitude = (Amplitude + cycle * DeltaAmplitude) / 2;
                double deltaAmplitude = amplitude / 10000.0d;

                var optimalSampling = OptimalHarmonicSampling.FindOptimalSampling(amplitude, phase, shift, deltaAmplitude, anzahlSpannungswerte);

                long p_Periode = Periode + cycle * DeltaPeriode;
                for (int i = 0; i < optimalSampling.X.Count; i++)
                {
                    // The angle X itself, not a difference, maps to a time point, rounded and then
                    // cut down to a multiple of Tick in the same way as in GetAsRamp.
                    long zeitpunkt = (long)(Math.Round(p_Periode * optimalSampling.X[i] / (2.0 * Math.PI)) / Tick) * Tick;
                    int spannungswert = (int)optimalSampling.Y[i];

                    p.Add(new DataPoint(zeitpunkt, spannungswert));
                }
                list.Add(p);
            }
            return list;
        }

        /// <summary>
        /// Phase and Shift are written through their getters, so under PositiveRange the forced
        /// values 270 and Amplitude / 2 are what gets stored.
        /// </summary>
        public override void Write(XmlWriter writer)
        {
            base.Write(writer);

            writer.WriteElementString("Amplitude", Amplitude.ToString());
            writer.WriteElementString("Periode", Periode.ToString());
            writer.WriteElementString("Phase", Phase.ToString());
            writer.WriteElementString("Shift", Shift.ToString());
            writer.WriteElementString("DeltaAmplitude", DeltaAmplitude.ToString());
            writer.WriteElementString("DeltaPeriode", DeltaPeriode.ToString());
        }

        /// <summary>
        /// Walks the child elements until this primitive's end element, ignoring unknown or empty
        /// ones. Phase and Shift pass through setters that discard the value unless
        /// OutputRestriction is None at that moment. Text that is not a number makes Parse throw,
        /// and Notify then stays false.
        /// </summary>
        public override void Read(XmlReader reader)
        {
            Notify = false;

            base.Read(reader);

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name == name) break;
                if (reader.NodeType == XmlNodeType.Element && (!reader.IsEmptyElement))
                {
                    if (("Amplitude" == reader.Name))
                    {
                        Amplitude = int.Parse(reader.ReadString());
                    }
                    else if (("Periode" == reader.Name))
                    {
                        Periode = int.Parse(reader.ReadString());
                    }
                    else if (("Phase" == reader.Name))
                    {
                        Phase = int.Parse(reader.ReadString());
                    }
                    else if (("Shift" == reader.Name))
                    {
                        Shift = int.Parse(reader.ReadString());
                    }
                    else if (("DeltaAmplitude" == reader.Name))
                    {
                        DeltaAmplitude = int.Parse(reader.ReadString());
                    }
                    else if (("DeltaPeriode" == reader.Name))
                    {
                        DeltaPeriode = int.Parse(reader.ReadString());
                    }
                }
            }

            Notify = true;
        }
    }
}
