/*
 * Holds the display settings of a fast-line chart: the units of the raw signal and of each axis,
 * the visible X span, the Y range and per-trace settings keyed by trace ID. The unit setters keep
 * two derived scale factors, each 10 raised to the exponent gap between a signal unit and its axis
 * unit. Changing the signal unit also rescales the Y range so it keeps the same physical size.
 * Each setter raises its own event only while Notify is true, while Copy and Read turn Notify off,
 * assign everything and then raise a single EvtReset. Write and Read round-trip the settings as
 * XML, and Read also accepts the smaller block that WriteAxesSettings produces.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using Branelor.DataStream;

namespace Branelor.TChart.FastLine
{
    public class SettingsFastLine
    {
        /// <summary>
        /// Element name used both to write the block and to recognise it on read.
        /// </summary>
        private const string name = "SettingsFastLine";
        /// <summary>
        /// Written as the Version attribute; Read treats a block without that attribute as version
        /// 1.
        /// </summary>
        private const int writeVersion = 2;

        #region member

        /// <summary>
        /// These initial values matter: the unit setters read the exponents of the other units, so
        /// every unit field must already hold a value before the constructor runs those setters.
        /// </summary>
        private Unit signalUnit = new Unit(enUnit.V, -9);
        private Unit signalTimeUnit = new Unit(enUnit.s, -6);
        private Unit yAxesUnit = new Unit(enUnit.V, -6);
        private Unit xAxesUnit = new Unit(enUnit.s, 0);
        private long xAxesSpan;
        /// <summary>
        /// yMin and yMax are held in the signal unit, which is why the SignalUnit setter rescales
        /// them whenever that unit changes.
        /// </summary>
        private long yMin;
        private long yMax;

        #endregion

        #region Events
        /// <summary>
        /// EvtReset fires once, after Copy or Read has replaced everything. The others fire from
        /// the matching setter only while Notify is true, and EvtYAxesMinMax fires separately for
        /// min and for max, so a signal unit change raises it twice.
        /// </summary>
        public event Action<ResetEventArgs> EvtReset;
        public event Action<ResetEventArgs> EvtSignalUnit;
        public event Action<ResetEventArgs> EvtYAxesUnit;
        public event Action<ResetEventArgs> EvtXAxesUnit;
        public event Action<ResetEventArgs> EvtXAxesSpan;
        public event Action<ResetEventArgs> EvtYAxesMinMax;
        #endregion

        /// <summary>
        /// Notify keeps the bool default false until the last line, so none of these assignments
        /// raise events. SignalUnit is set before the Y limits: its setter rescales the limits
        /// while they are still 0, and the defaults that follow are then stored unchanged.
        /// </summary>
        public SettingsFastLine()
        {
            EnforceYAxesLabel          = "";
            EnforceXAxesLabel          = "";
            SettingsTrace              = new Dictionary<int, SettingsTrace>();
            SignalUnit                 = new Unit(enUnit.V, -9); // nV
            // With an nV signal and a µV axis, YAxisUnitFactor becomes 10^(-9+6) = 0.001.
            YAxesUnit                  = new Unit(enUnit.V, -6); // µV
            SignalTimeUnit             = new Unit(enUnit.s, -6);  // µs
            // XAxisUnitFactor becomes 10^(-6-0) = 1e-6 for µs signal time on a seconds axis.
            XAxesUnit                  = new Unit(enUnit.s, 0);   // s
            XAxesSpan                  = 1000000;  // 1 s
            // In the nV signal unit these limits are ±100000 nV, which is ±100 µV on the default
            // axis.
            YAxesMin                   = -100000;
            YAxesMax                   = 100000;
            Notify                     = true;
        }

        /// <summary>
        /// Each trace setting is copied into a new SettingsTrace, so the two dictionaries share no
        /// entries.
        /// </summary>
        public virtual void Copy(SettingsFastLine source)
        {
            // Suppresses per-property events while the state is only partly copied; the single
            // EvtReset at the end tells listeners to reload everything.
            Notify = false;
            ID = source.ID;
            SettingsTrace.Clear();
            foreach (int key in source.SettingsTrace.Keys)
            {
                SettingsTrace st = new SettingsTrace();
                st.Copy(source.SettingsTrace[key]);
                SettingsTrace.Add(key, st);
            }
            // SignalUnit goes before the Y limits. Its setter rescales the current limits by the
            // exponent change, and the source limits assigned afterwards overwrite that result, so
            // they arrive unchanged.
            SignalUnit = new Unit(source.SignalUnit);
            YAxesUnit = new Unit(source.YAxesUnit);
            SignalTimeUnit = new Unit(source.SignalTimeUnit);
            XAxesUnit = new Unit(source.XAxesUnit);
            XAxesSpan = source.XAxesSpan;
            YAxesMin = source.YAxesMin;
            YAxesMax = source.YAxesMax;
            UpdateXAxes = source.UpdateXAxes;

            Notify = true;
            EvtReset?.Invoke(new ResetEventArgs(this));
        }

        /// <summary>
        /// Writes one element tagged with version 2 that holds the ID, a SettingsTrace wrapper,
        /// each unit as a type name plus an exponent, the span, the Y limits and UpdateXAxes.
        /// Element order does not matter to Read, which dispatches on element names.
        /// </summary>
        public virtual void Write(XmlWriter writer)
        {
            writer.WriteStartElement(name);
            writer.WriteAttributeString("Version", writeVersion.ToString());

            writer.WriteElementString("ID", ID.ToString());

            writer.WriteStartElement("SettingsTrace");
            // Read loops exactly Count times over the trace blocks, so this count must match the
            // number of entries written below.
            writer.WriteAttributeString("Count", SettingsTrace.Count.ToString());
            foreach (int id in SettingsTrace.Keys)
            {
                SettingsTrace[id].Write(writer);
            }
            writer.WriteEndElement();

            // Each unit is split into an enum name, which Read parses back with Enum.Parse, and an
            // integer exponent.
            writer.WriteElementString("SignalUnit", SignalUnit.Type.ToString());
            writer.WriteElementString("SignalUnitExponent", SignalUnit.Exponent.ToString());
            writer.WriteElementString("YAxesUnit", YAxesUnit.Type.ToString());
            writer.WriteElementString("YAxesUnitExponent", YAxesUnit.Exponent.ToString());

            writer.WriteElementString("SignalTimeUnit", SignalTimeUnit.Type.ToString());
            writer.WriteElementString("SignalTimeUnitExponent", SignalTimeUnit.Exponent.ToString());
            writer.WriteElementString("XAxesUnit", XAxesUnit.Type.ToString());
            writer.WriteElementString("XAxesUnitExponent", XAxesUnit.Exponent.ToString());
            writer.WriteElementString("XAxesSpan", XAxesSpan.ToString());
            writer.WriteElementString("YAxesMin", YAxesMin.ToString());
            writer.WriteElementString("YAxesMax", YAxesMax.ToString());
            // bool.ToString gives "True" or "False", both of which bool.Parse accepts.
            writer.WriteElementString("UpdateXAxes", UpdateXAxes.ToString());
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes the same root element and version, but only the units, span and Y limits. Read
        /// accepts such a block, and the ID, trace settings, signal time unit and UpdateXAxes,
        /// which are absent from it, keep their current values.
        /// </summary>
        public void WriteAxesSettings(XmlWriter writer)
        {
            writer.WriteStartElement(name);
            writer.WriteAttributeString("Version", writeVersion.ToString());

            writer.WriteElementString("SignalUnit", SignalUnit.Type.ToString());
            writer.WriteElementString("SignalUnitExponent", SignalUnit.Exponent.ToString());
            writer.WriteElementString("XAxesUnit", XAxesUnit.Type.ToString());
            writer.WriteElementString("XAxesUnitExponent", XAxesUnit.Exponent.ToString());
            writer.WriteElementString("XAxesSpan", XAxesSpan.ToString());
            writer.WriteElementString("YAxesUnit", YAxesUnit.Type.ToString());
            writer.WriteElementString("YAxesUnitExponent", YAxesUnit.Exponent.ToString());
            writer.WriteElementString("YAxesMin", YAxesMin.ToString());
            writer.WriteElementString("YAxesMax", YAxesMax.ToString());
            writer.WriteEndElement();
        }

        /// <summary>
        /// Expects the reader to be just before a SettingsFastLine element and consumes up to its
        /// end tag. The unit parts are gathered into locals seeded from the current units, so an
        /// element missing from the input leaves that part unchanged, and each unit is rebuilt once
        /// after the loop.
        /// </summary>
        public virtual void Read(XmlReader reader)
        {
            Notify = false;
            enUnit signalUnitType;
            int signalUnitExponent;
            enUnit signalTimeUnitType;
            int signalTimeUnitExponent;
            enUnit xAxesUnitType;
            int xAxesUnitExponent;
            long? yAxesMinRead = null;
            long? yAxesMaxRead = null;
            // Read steps onto the first node, and IsStartElement then moves past whitespace or
            // comments to the content. Its return value is not needed because the name check below
            // decides.
            reader.Read();
            reader.IsStartElement();
            if (name == reader.Name)
            {
                string versionString = reader.GetAttribute("Version");
                if (versionString == null) { Version = 1; }
                else { Version = Int32.Parse(versionString); }
            }
            else { throw new System.FieldAccessException("Cannot read SettingsFastLine"); }

            //Add potential new member
            if(Version == 1)
            {
                // For version 1 the signal unit starts from nV rather than from its current value;
                // any signal unit elements read below still override it.
                SignalUnit = new Unit(enUnit.V, -9);
            }

            signalUnitType = SignalUnit.Type;
            signalUnitExponent = SignalUnit.Exponent;
            signalTimeUnitType = SignalTimeUnit.Type;
            signalTimeUnitExponent = SignalTimeUnit.Exponent;
            xAxesUnitType = XAxesUnit.Type;
            xAxesUnitExponent = XAxesUnit.Exponent;

            while (reader.Read() == true)
            {
                // Stops at this block's own end tag; the end tags of children such as ID are
                // passed over.
                if ((reader.NodeType == XmlNodeType.EndElement) && (reader.Name == name)) { break; }
                // Empty elements carry no text and are skipped, so an empty child leaves its value
                // unchanged.
                if ((reader.NodeType == XmlNodeType.Element) && (!reader.IsEmptyElement))
                {
                    if ("ID" == reader.Name) { ID = Int32.Parse(reader.ReadString()); }
                    else if ("SettingsTrace" == reader.Name)
                    {
                        SettingsTrace.Clear();
                        // Without a Count attribute no trace blocks are read.
                        int nbTrace = Int32.Parse(reader.GetAttribute("Count") ?? "0");
                        for(int i=0; i<nbTrace; ++i)
                        {
                            // Each SettingsTrace.Read consumes one trace block. Traces are keyed
                            // by the ID stored in that block, and a repeated ID makes
                            // Dictionary.Add throw.
                            SettingsTrace st = new SettingsTrace();
                            st.Read(reader);
                            SettingsTrace.Add(st.ID, st);
                        }
                    }

                    else if ("SignalUnit" == reader.Name) { signalUnitType = (enUnit)System.Enum.Parse(typeof(enUnit), reader.ReadString()); }
                    else if ("SignalUnitExponent" == reader.Name) { signalUnitExponent = Int32.Parse(reader.ReadString()); }
                    else if ("YAxesUnit" == reader.Name)
                    {
                        enUnit type = (enUnit)System.Enum.Parse(typeof(enUnit), reader.ReadString());
                        // The Y axis unit is updated through its setter as each part arrives,
                        // pairing the new type or exponent with the other part already held.
                        YAxesUnit = new Unit(type, YAxesUnit.Exponent);
                    }

                    else if ("YAxesUnitExponent" == reader.Name)
                    {
                        int exponent = Int32.Parse(reader.ReadString());
                        YAxesUnit = new Unit(YAxesUnit.Type, exponent);
                    }
                    
                    else if ("SignalTimeUnit" == reader.Name) { signalTimeUnitType = (enUnit)System.Enum.Parse(typeof(enUnit), reader.ReadString()); }
                    else if ("SignalTimeUnitExponent" == reader.Name) { signalTimeUnitExponent = Int32.Parse(reader.ReadString()); }
                    else if ("XAxesUnit" == reader.Name) { xAxesUnitType = (enUnit)System.Enum.Parse(typeof(enUnit), reader.ReadString()); }
                    else if ("XAxesUnitExponent" == reader.Name) { xAxesUnitExponent = Int32.Parse(reader.ReadString()); }
                    else if ("XAxesSpan" == reader.Name) { XAxesSpan = Int64.Parse(reader.ReadString()); }
                    else if ("YAxesMin" == reader.Name) { yAxesMinRead = Int64.Parse(reader.ReadString()); }
                    else if ("YAxesMax" == reader.Name) { yAxesMaxRead = Int64.Parse(reader.ReadString()); }
                    else if ("UpdateXAxes" == reader.Name) { UpdateXAxes = bool.Parse(reader.ReadString()); }
                }
            }
            // SignalUnit is applied before the read Y limits because its setter rescales the
            // limits. For example, current limits of ±100000 at exponent -9 with a file exponent
            // of -6 first become ±100, and the read values then replace them as given.
            SignalUnit = new Unit(signalUnitType, signalUnitExponent);
            // Limits missing from the input keep their current values, which may have just been
            // rescaled.
            if (yAxesMinRead.HasValue) { YAxesMin = yAxesMinRead.Value; }
            if (yAxesMaxRead.HasValue) { YAxesMax = yAxesMaxRead.Value; }
            SignalTimeUnit = new Unit(signalTimeUnitType, signalTimeUnitExponent);
            XAxesUnit = new Unit(xAxesUnitType, xAxesUnitExponent);

            Notify = true;
            // Notify was false during the whole read, so this is the only event raised.
            EvtReset?.Invoke(new ResetEventArgs(this));
        }

        public int ID { get; set; }
        /// <summary>
        /// Gates only the per-property events; EvtReset is raised regardless.
        /// </summary>
        public bool Notify { get; set; }
        /// <summary>
        /// Set by Read from the block's Version attribute, or 1 if it is absent; Write always
        /// writes 2.
        /// </summary>
        public int Version { get; set; }
        public long Tick { get; set; }
        /// <summary>
        /// When non-empty, replaces the generated axis label text entirely.
        /// </summary>
        public string EnforceXAxesLabel { get; set; }
        public string EnforceYAxesLabel { get; set; }
        public Dictionary<int, SettingsTrace> SettingsTrace { get; set; }

        #region accessor and generators
        /// <summary>
        /// Returns a short symbol for the Y axis unit; for example, V with exponent -3 gives "mV".
        /// Any type or exponent not listed gives "".
        /// </summary>
        public string LabelYAxesUnit
        {
            get
            {
                string name = "";
                if (YAxesUnit.Type == enUnit.V)
                {
                    if (YAxesUnit.Exponent == -12) { name += "pV"; }
                    else if (YAxesUnit.Exponent == -9) { name += "nV"; }
                    else if (YAxesUnit.Exponent == -6) { name += "µV"; }
                    else if (YAxesUnit.Exponent == -3) { name += "mV"; }
                    else if (YAxesUnit.Exponent == 0) { name += "V"; }
                }
                else if (YAxesUnit.Type == enUnit.A)
                {
                    if (YAxesUnit.Exponent == -9) { name += "nA"; }
                    if (YAxesUnit.Exponent == -6) { name += "µA"; }
                    if (YAxesUnit.Exponent == -3) { name += "mA"; }
                    if (YAxesUnit.Exponent == 0) { name += "A"; }
                }
                else if (YAxesUnit.Type == enUnit.DegreeCelsius)
                {
                    if (YAxesUnit.Exponent == 0) { name += "°C"; }
                }
                return name;
            }
        }
        /// <summary>
        /// An enforced label wins. Otherwise the result is a quantity name plus the unit in
        /// brackets; for example, A at -6 gives "Current [µA]". Types not listed give "".
        /// </summary>
        public string LabelYAxes
        {
            get
            {
                string name = "";
                if (EnforceYAxesLabel != "") { name = EnforceYAxesLabel; }
                else if (YAxesUnit.Type == enUnit.V)
                {
                    name += "Voltage ";
                    name += "[" + LabelYAxesUnit + "]";
                }
                else if (YAxesUnit.Type == enUnit.A)
                {
                    name += "Current ";
                    name += "[" + LabelYAxesUnit + "]";
                }
                else if (YAxesUnit.Type == enUnit.DegreeCelsius)
                {
                    name += "Temperature ";
                    name += "[" + LabelYAxesUnit + "]";
                }
                else if (YAxesUnit.Type == enUnit.Byte)
                {
                    name += "Transfer ";
                    // Byte uses the unit's own ToString instead of LabelYAxesUnit, which has no
                    // Byte branch.
                    name += "[" + YAxesUnit?.ToString() + "]";
                }
                return name;
            }
        }
        /// <summary>
        /// Only seconds at exponents -9, -6, -3 and 0 yield a symbol; anything else gives "".
        /// </summary>
        public string LabelXAxesUnit
        {
            get
            {
                string name = "";
                if (XAxesUnit.Type == enUnit.s)
                {
                    if (XAxesUnit.Exponent == -9) { name += "ns"; }
                    else if (XAxesUnit.Exponent == -6) { name += "µs"; }
                    else if (XAxesUnit.Exponent == -3) { name += "ms"; }
                    else if (XAxesUnit.Exponent == 0) { name += "s"; }
                }
                return name;
            }
        }
        /// <summary>
        /// Without an enforced label the bracket part is always added, so a non-seconds unit yields
        /// "[]" and seconds at -3 yield "Time [ms]".
        /// </summary>
        public string LabelXAxes
        {
            get
            {
                string name = "";
                if (EnforceXAxesLabel != "") { name = EnforceXAxesLabel;  }
                else
                {
                    if (XAxesUnit.Type == enUnit.s)
                    {
                        name += "Time ";
                    }
                    name += "[" + LabelXAxesUnit + "]";
                }
                return name;
            }
        }

        /// <summary>
        /// The Y limits are held in the old signal unit, so they are multiplied by 10^(old exponent
        /// - new exponent) before the field changes, which keeps the same physical range. For
        /// example, switching from nV (-9) to µV (-6) multiplies by 10^-3 and turns -100000 into
        /// -100.
        /// </summary>
        public Unit SignalUnit
        {
            get { return signalUnit; }
            set
            {
                //Update axes first (factor is used to determine axes label unit)
                YAxisUnitFactor = Math.Pow(10, value.Exponent - yAxesUnit.Exponent);
                // Must run before signalUnit is replaced because it uses the old exponent. The
                // cast truncates toward zero, so 1500 nV becomes 1 µV, and the lost part is not
                // restored on switching back.
                YAxesMin = (long)(YAxesMin * Math.Pow(10, signalUnit.Exponent - value.Exponent));
                YAxesMax = (long)(YAxesMax * Math.Pow(10, signalUnit.Exponent - value.Exponent));
                signalUnit = value;
                if (Notify) EvtSignalUnit?.Invoke(new ResetEventArgs(this));
            }
        }
        /// <summary>
        /// Recomputes XAxisUnitFactor as 10^(signal time exponent - axis exponent); for example, µs
        /// on a seconds axis gives 1e-6. No event is raised here.
        /// </summary>
        public Unit SignalTimeUnit
        {
            get { return signalTimeUnit; }
            set
            {
                signalTimeUnit = value;
                XAxisUnitFactor = Math.Pow(10.0, signalTimeUnit.Exponent - xAxesUnit.Exponent);
            }
        }
        /// <summary>
        /// Changes only the display unit: the Y limits stay in signal units and are not rescaled.
        /// YAxisUnitFactor becomes 10^(signal exponent - axis exponent), so an nV signal on a mV
        /// axis gives 10^-6.
        /// </summary>
        public Unit YAxesUnit
        {
            get { return yAxesUnit; }
            set
            {
                yAxesUnit = value;
                YAxisUnitFactor = Math.Pow(10, signalUnit.Exponent - yAxesUnit.Exponent);
                if (Notify) EvtYAxesUnit?.Invoke(new ResetEventArgs(this));
            }
        }
        /// <summary>
        /// Works like YAxesUnit for X: µs signal time on a ms axis gives a factor of 10^-3.
        /// </summary>
        public Unit XAxesUnit
        {
            get { return xAxesUnit; }
            set
            {
                xAxesUnit = value;
                XAxisUnitFactor = Math.Pow(10, signalTimeUnit.Exponent - xAxesUnit.Exponent);
                if (Notify) EvtXAxesUnit?.Invoke(new ResetEventArgs(this));
            }
        }
        /// <summary>
        /// Both factors are written only by the unit setters, so they reflect the last assigned
        /// pair of units.
        /// </summary>
        public double XAxisUnitFactor { get; private set; }
        public double YAxisUnitFactor { get; private set; }
        public bool UpdateXAxes { get; set; }
        public long XAxesSpan
        {
            get { return xAxesSpan; }
            set
            {
                xAxesSpan = value;
                if (Notify) EvtXAxesSpan?.Invoke(new ResetEventArgs(this));
            }
        }
        public long YAxesMin
        {
            get { return yMin; }
            set
            {
                yMin = value;
                if (Notify) EvtYAxesMinMax?.Invoke(new ResetEventArgs(this));
            }
        }
        public long YAxesMax
        {
            get { return yMax; }
            set
            {
                yMax = value;
                if (Notify) EvtYAxesMinMax?.Invoke(new ResetEventArgs(this));
            }
        }
        #endregion

        /// <summary>
        /// Carries the settings instance whose state changed, so handlers can read it directly.
        /// </summary>
        public class ResetEventArgs : EventArgs
        {
            public SettingsFastLine Settings { get; private set; }
            public ResetEventArgs(SettingsFastLine settings)
            {
                Settings = settings;
            }
        }
    }
}
