/*
 * Models a stimulus whose shape is a user-supplied list of points, imported from a text file or
 * read from XML, and scaled by two percentages. For cycle c every value v becomes v +
 * v*Amplitude/100 + c*v*DeltaAmplitude/100, using integer division. The prototype keeps absolute
 * timestamps. GetAsRamp and GetAsStep turn it into points whose Time is a segment length, while
 * ExpandOverlay keeps absolute times and returns one layer per cycle. Cycles, ISI and Tick come
 * from PrimitiveBase, and setters raise change events through NotifyChange.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace Branelor.StimulationTool
{
    public class PrimitiveArbitrary : PrimitiveBase
    {
        #region Private Fields
        /// <summary>
        /// Primitive-type name; Read stops at an end tag with this name.
        /// </summary>
        readonly string name;

        private int amplitude;
        private int deltaAmplitude;
        /// <summary>
        /// Points with absolute, increasing timestamps; after ImportPrototype the first point is
        /// always (0,0).
        /// </summary>
        private List<DataPoint> prototype = new List<DataPoint>();

        #endregion // Private Fields

        #region Public Properties

        /// <summary>
        /// Percentage added on top of each prototype value, e.g. 20 turns 100 into 100 + 100*20/100
        /// = 120.
        /// </summary>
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

        /// <summary>
        /// Extra percentage per cycle index; with 10, a value of 100 gets +0 in cycle 0, +10 in
        /// cycle 1 and +20 in cycle 2.
        /// </summary>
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

        /// <summary>
        /// Returns the live list, so edits made through it raise no change event.
        /// </summary>
        public List<DataPoint> Prototype
        {
            get
            {
                return prototype;
            }
        }


        #endregion // Public Properties

        #region Ctor

        public PrimitiveArbitrary()
        {
            PrimitiveType = enPrimitiveType.Arbitrary;
            // Set after PrimitiveType so the name is the string of the Arbitrary enum value.
            name = PrimitiveType.ToString();
        }

        #endregion // Ctor

        #region Public Methods

        /// <summary>
        /// Each non-blank line must hold exactly a time and a value, separated by commas, spaces or
        /// tabs. A missing file leaves everything unchanged and shows no message. Format or parse
        /// failures show a message box instead of throwing.
        /// </summary>
        public void ImportPrototype(string fileName)
        {
            char[] delimiters = new char[] { ',', ' ', '\t' };
            //Assumption: Sampling Interval = Tick

            try
            {
                if (File.Exists(fileName))
                {
                    using (StreamReader fs = new StreamReader(fileName))
                    {
                        int rows = 0;
                        long lastTick = 0;
                        List<DataPoint> newPrototype = new List<DataPoint>();

                        while (fs.Peek() >= 0)
                        {
                            string[] entries = fs.ReadLine().Split(delimiters, StringSplitOptions.RemoveEmptyEntries);
                            if (entries.Length == 0)
                            {
                                continue;
                            }
                            if (entries.Length != 2)
                            {
                                MessageBox.Show("Can not load arbitrary stimulus from file due to an incorrect format. Per line exactly two values are allowed [time, value].");
                                return;
                            }

                            long tick = long.Parse(entries[0]);
                            int current = int.Parse(entries[1]);

                            // The first row anchors the prototype at time 0. The line '5 100'
                            // gives (0,0),(5,100) with lastTick 5; '0 100' gives (0,0),(Tick,100)
                            // with lastTick 0; '0 0' gives just (0,0).
                            if (rows == 0)
                            {
                                if (tick != 0) //First time stamp must be 0, submit 2 data points
                                {
                                    newPrototype.Add(new DataPoint(0, 0));
                                    newPrototype.Add(new DataPoint(tick, current));
                                    lastTick = tick;
                                }
                                else //If first time stamp is zero, submit one data point
                                {
                                    if (current != 0)
                                    {
                                        newPrototype.Add(new DataPoint(0, 0));
                                        newPrototype.Add(new DataPoint(Tick, current));
                                    }
                                    else if (current == 0)
                                    {
                                        newPrototype.Add(new DataPoint(0, 0));
                                    }
                                }
                            }
                            else
                            {
                                //Time interval between consecutive points must be increasing
                                if ((tick - lastTick) <= 0)
                                {
                                    MessageBox.Show("Can not load arbitrary stimulus from file due to an incorrect format. Consecutive time stamps must increase.");
                                    return;
                                }

                                newPrototype.Add(new DataPoint(tick, current));

                                // lastTick tracks the file's timestamp, not the stored one, for
                                // the next row's increasing-time check.
                                lastTick = tick;
                            }

                            rows++;
                        }

                        // The prototype is replaced only here, after every line has passed, so a
                        // rejected or failing file keeps the old points.
                        prototype = new List<DataPoint>(newPrototype);
                    }

                    // Reached only after a successful import; the early returns on format errors
                    // skip it.
                    NotifyChange();
                }
            }
            catch (Exception ex)
            {
                // Catches parse failures such as a non-numeric field or an out-of-range number, as
                // well as file read errors.
                MessageBox.Show("Can not load arbitrary stimulus from file. " + ex.Message);
            }
        }

        #endregion // Public Methods

        #region Copy

        /// <summary>
        /// Notify is cleared so the Amplitude and DeltaAmplitude setters raise no event. It is set
        /// back to true at the end without raising one.
        /// </summary>
        public override void DeepCopy(PrimitiveBaseCore primitive)
        {
            Notify = false;

            base.DeepCopy(primitive);

            if (primitive is PrimitiveArbitrary p)
            {
                // A new list is built, but the DataPoint objects themselves are shared with the
                // source primitive.
                prototype = new List<DataPoint>();
                for (int d = 0; d < p.prototype.Count; d++)
                {
                    Prototype.Add(p.prototype[d]);
                }

                Amplitude = p.Amplitude;
                DeltaAmplitude = p.DeltaAmplitude;
            }

            Notify = true;
        }

        #endregion // Copy

        #region Durations

        /// <summary>
        /// Each cycle adds the sum of consecutive time differences, which is the last timestamp
        /// minus the first, and ISI separates cycles but does not follow the last one. Times 0,5,12
        /// with Cycles 3 and ISI 10 give 12*3 + 10*2 = 56. A prototype with fewer than two points
        /// contributes 0 per cycle.
        /// </summary>
        public override long Duration()
        {
            long duration = 0;

            for (int c = 0; c < Cycles; c++)
            {
                for (int i = 1; i < prototype.Count; i++)
                {
                    duration += prototype[i].Time - prototype[i - 1].Time;
                }

                if (c < Cycles - 1)
                {
                    duration += ISI; //Interstimulus interval
                }
            }

            return duration;
        }

        /// <summary>
        /// Every cycle has the same length here, the last minus the first prototype timestamp,
        /// whatever cycle is passed.
        /// </summary>
        public override long DurationOfCycle(int cycle)
        {
            long duration = 0;

            for (int i = 1; i < prototype.Count; i++)
            {
                duration += prototype[i].Time - prototype[i - 1].Time;
            }

            return duration;
        }

        #endregion // Durations

        #region Type Conversion

        /// <summary>
        /// Output point i spans from prototype[i-1] to prototype[i] and carries prototype[i]'s
        /// scaled value; prototype[0] only supplies the start time. Cycles are written out one by
        /// one only when ISI gaps or DeltaAmplitude make them differ; otherwise one copy is framed
        /// by (0,0) and (0,Cycles). Example: (0,0),(5,100) with Amplitude 20, DeltaAmplitude 10,
        /// Cycles 2 and ISI 0 gives (5,120),(5,130).
        /// </summary>
        public override List<DataPoint> GetAsRamp()
        {
            List<DataPoint> ramp = new List<DataPoint>();

            if (Cycles > 1 && (ISI > 0 || DeltaAmplitude != 0))
            {
                for (int c = 0; c < Cycles; c++)
                {
                    for (int i = 1; i < prototype.Count; i++)
                    {
                        ramp.Add(new DataPoint(prototype[i].Time - prototype[i - 1].Time,
                                               prototype[i].Value /*A*/
                                             + prototype[i].Value * Amplitude / 100 /*+ deltaA*/
                                             + c*prototype[i].Value*DeltaAmplitude/100));
                    }

                    if (ISI > 0 && c < Cycles - 1)
                    {
                        ramp.Add(new DataPoint(ISI, 0));
                    }
                }
            }
            else
            {
                if (Cycles > 1)
                {
                    // Opening zero-length point of the single-copy form; the closing point carries
                    // Cycles in its Value.
                    ramp.Add(new DataPoint(0, 0));
                }

                for (int i = 1; i < prototype.Count; i++)
                {
                    ramp.Add(new DataPoint(prototype[i].Time - prototype[i - 1].Time,
                                           prototype[i].Value
                                         + prototype[i].Value * Amplitude / 100));
                }

                if (Cycles > 1)
                {
                    ramp.Add(new DataPoint(0, Cycles));
                }
            }

            return ramp;
        }

        /// <summary>
        /// Output point i holds prototype[i]'s scaled value until prototype[i+1], and the last
        /// point is held for one Tick. Points (0,0),(5,100),(9,40) with Amplitude 0 and Cycles 1
        /// give (5,0),(4,100),(Tick,40). An empty prototype yields an empty list; otherwise the
        /// cycle framing matches GetAsRamp.
        /// </summary>
        public override List<DataPoint> GetAsStep()
        {
            List<DataPoint> step = new List<DataPoint>();

            if (prototype.Count > 0)
            {
                if (Cycles > 1 && (ISI > 0 || DeltaAmplitude != 0))
                {
                    for (int c = 0; c < Cycles; c++)
                    {
                        for (int i = 0; i < prototype.Count - 1; i++)
                        {
                            step.Add(new DataPoint(prototype[i + 1].Time - prototype[i].Time,
                                                   prototype[i].Value /*A*/
                                                 + prototype[i].Value * Amplitude / 100 /*+ deltaA*/
                                                     +c*prototype[i].Value*DeltaAmplitude/100));
                        }

                        int last = prototype.Count - 1;
                        step.Add(new DataPoint(Tick,
                                               prototype[last].Value /*A*/
                                             + prototype[last].Value * Amplitude / 100 /*+ deltaA*/
                                             + c * prototype[last].Value * DeltaAmplitude / 100));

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

                    for (int i = 0; i < prototype.Count - 1; i++)
                    {
                        step.Add(new DataPoint(prototype[i + 1].Time - prototype[i].Time,
                                                   prototype[i].Value /*A*/
                                                 + prototype[i].Value * Amplitude / 100));
                    }

                    int last = prototype.Count - 1;
                    step.Add(new DataPoint(Tick,
                                            prototype[last].Value /*A*/
                                        + prototype[last].Value * Amplitude / 100));

                    if (Cycles > 1)
                    {
                        step.Add(new DataPoint(0, Cycles));
                    }
                }
            }

            return step;
        }

        #endregion // Type Conversion

        #region Overlay

        /// <summary>
        /// Unlike the conversions, layers keep absolute prototype times, including the first point,
        /// and insert no ISI, so every layer starts at the same time. Layer i uses cycle index i
        /// for the DeltaAmplitude term.
        /// </summary>
        public override List<List<DataPoint>> ExpandOverlay()
        {
            List<List<DataPoint>> layers = new List<List<DataPoint>>();

            for (int i = 0; i < Cycles; i++)
            {
                List<DataPoint> pointsPerLayer = new List<DataPoint>();
                for (int j = 0; j < prototype.Count; j++)
                {
                    pointsPerLayer.Add(new DataPoint(prototype[j].Time,
                                                   prototype[j].Value /*A*/
                                                 + prototype[j].Value * this.amplitude / 100 /*+ deltaA*/
                                                     + i*prototype[j].Value*this.deltaAmplitude/100));
                }
                layers.Add(pointsPerLayer);
            }

            return layers;
        }

        #endregion // Overlay

        #region I/O

        /// <summary>
        /// Writes the base Core element, then Amplitude, DeltaAmplitude and a PrototypeDataPoints
        /// element. Its Count attribute gives the number of DP children, each holding time T and
        /// value A.
        /// </summary>
        public override void Write(XmlWriter writer)
        {
            base.Write(writer);

            writer.WriteElementString("Amplitude", Amplitude.ToString());
            writer.WriteElementString("DeltaAmplitude", DeltaAmplitude.ToString());

            writer.WriteStartElement("PrototypeDataPoints");
            writer.WriteAttributeString("Count", prototype.Count.ToString());

            for (int p = 0; p < prototype.Count; p++)
            {
                writer.WriteStartElement("DP");
                writer.WriteAttributeString("T", prototype[p].Time.ToString());
                writer.WriteAttributeString("A", prototype[p].Value.ToString());
                writer.WriteEndElement();
            }

            writer.WriteEndElement();
        }

        public override void Read(XmlReader reader)
        {
            Notify = false;

            // Cleared first so the points read here replace the current prototype rather than
            // extend it.
            prototype.Clear();

            base.Read(reader);

            // Scans until an end tag named after the primitive type; unknown elements are skipped.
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
                        if ("Amplitude" == reader.Name)
                        {
                            Amplitude = int.Parse(reader.ReadString());
                        }
                        else if ("DeltaAmplitude" == reader.Name)
                        {
                            DeltaAmplitude = int.Parse(reader.ReadString());
                        }
                        else if ("PrototypeDataPoints" == reader.Name)
                        {
                            // Reads as many following nodes as Count states and keeps those named
                            // DP; a missing or non-numeric Count, T or A throws.
                            int count = int.Parse(reader.GetAttribute("Count"));
                            for (int i = 0; i < count; i++)
                            {
                                reader.Read();
                                reader.IsStartElement();

                                if ("DP" == reader.Name)
                                {
                                    long t = long.Parse(reader.GetAttribute("T"));
                                    int a = int.Parse(reader.GetAttribute("A"));

                                    prototype.Add(new DataPoint(t, a));
                                }
                            }
                        }
                    }
                }
            }

            Notify = true;
        }

        #endregion // I/O
    }
}
