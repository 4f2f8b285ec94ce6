/*
 * Describes stimulus pulse shapes as primitives and turns their parameters into lists of DataPoint
 * segments: ramp corners, Tick-wide steps, or per-cycle overlays with absolute x positions.
 * PrimitiveBase holds the settings shared by every shape (Tick, Cycles, the ISI gap between
 * cycles, and the marker settings). It builds the marker and blanking lists from the per-cycle
 * durations that each subclass reports through DurationOfCycle. PrimitiveBiPhasicRamp and
 * PrimitiveConstant supply those durations and shapes. Property setters call NotifyChange, and
 * Read turns Notify off while loading; Write and Read use the same element names, with base fields
 * first and subclass fields after.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Windows.Forms;

namespace Branelor.StimulationTool
{
    /// <summary>
    /// Shared settings plus marker and blank generation; subclasses must give per-cycle durations
    /// that already include any per-cycle growth, because every marker check and list is built from
    /// DurationOfCycle.
    /// </summary>
    public abstract class PrimitiveBase : PrimitiveBaseCore
    {
        /// <summary>
        /// Written as the Version attribute. Read treats versions below 3 differently: it takes
        /// PrimitiveType from a child element and skips the core Read.
        /// </summary>
        private const int writeVersion = 3;
        /// <summary>
        /// Element name written by Write and matched by Read to find where the base block ends.
        /// </summary>
        readonly string name = "Base";

        public enOutputRestriciton OutputRestriction { get; set; }
        public long Tick { get { return tick; } set { tick = value; NotifyChange(); } }
        public long DataAcquisitionTick
        {
            get { return dataAcquisitionTick; }
            // Changing the acquisition tick always resets MarkerSignalDuration to the new minimum.
            // It warns only when a marker is enabled and no longer fits in a cycle.
            set
            {
                dataAcquisitionTick = value;
                MarkerSignalDuration = MinimumMarkerSignalDuration;
                if (MarkerSignal && MarkerFits() == false)
                    MessageBox.Show("Stimulation Tool conflict. Due to the selected data acquisition sample rate the marker duration is too short to be detected. Please choose a higher sample rate.");
            }
        }
        public int Range { get { return range; } set { range = value; NotifyChange(); } }
        public int Resolution { get { return resolution; } set { resolution = value; NotifyChange(); } }
        public bool MarkerSignal { get { return markerSignal; } set { markerSignal = value; NotifyChange(); } }
        public bool MarkerSignalRepeat { get { return markerSignalRepeat; } set { markerSignalRepeat = value; NotifyChange(); } }
        public long MarkerSignalOffset { get { return markerSignalOffset; } set { markerSignalOffset = value; NotifyChange(); } }
        /// <summary>
        /// Twice the acquisition tick; for example, a tick of 10 gives a minimum marker of 20.
        /// </summary>
        public long MinimumMarkerSignalDuration { get { return (DataAcquisitionTick * 2); } }
        public long MarkerSignalDuration { get { return markerSignalDuration; } set { markerSignalDuration = value; NotifyChange(); } }
        public int Cycles { get { return cycles; } set { cycles = value; NotifyChange(); } }
        public long ISI { get { return isi; } set { isi = value; NotifyChange(); } }

        private long tick;
        private long dataAcquisitionTick;
        /// <summary>
        /// Starts at 1 so a new primitive yields one cycle and the cycle loops run at least once.
        /// </summary>
        private int cycles = 1;
        private int resolution;
        private int range;
        private bool markerSignal;
        private bool markerSignalRepeat;
        private long markerSignalOffset;
        private long markerSignalDuration;
        private long isi;

        /// <summary>
        /// Rebuilt from scratch on every GetMarker or GetBlank call; callers receive these list
        /// instances directly.
        /// </summary>
        private List<DataPoint> marker = new List<DataPoint>();
        private List<DataPoint> blank = new List<DataPoint>();

        public PrimitiveBase()
        {
            OutputRestriction = enOutputRestriciton.None;
        }

        /// <summary>
        /// Copies the core state, then the shared settings, only when the source is also a
        /// PrimitiveBase.
        /// </summary>
        public override void DeepCopy(PrimitiveBaseCore primitive)
        {
            base.DeepCopy(primitive);
            PrimitiveBase p = primitive as PrimitiveBase;
            if (p != null)
            {
                OutputRestriction = p.OutputRestriction;
                Tick = p.Tick;
                Range = p.Range;
                Resolution = p.Resolution;
                Cycles = p.Cycles;
                ISI = p.ISI;
                MarkerSignal = p.MarkerSignal;
                MarkerSignalRepeat = p.MarkerSignalRepeat;
                MarkerSignalOffset = p.MarkerSignalOffset;
                MarkerSignalDuration = p.MarkerSignalDuration;
                dataAcquisitionTick = p.DataAcquisitionTick;
            }
        }

        public abstract List<List<DataPoint>> ExpandOverlay();
        public abstract List<DataPoint> GetAsRamp();
        public abstract List<DataPoint> GetAsStep();
        public abstract long Duration();
        public abstract long DurationOfCycle(int cycle);

        /// <summary>
        /// Regenerates both auxiliary lists before returning the marker list, so the result always
        /// reflects the current settings.
        /// </summary>
        public List<DataPoint> GetMarker()
        {
            CreateAuxiliarySignals();
            return marker;
        }

        public List<DataPoint> GetBlank()
        {
            CreateAuxiliarySignals();
            // A constant primitive with zero amplitude gets an all-zero blank list. The points are
            // fresh from CreateAuxiliarySignals, so zeroing them in place affects only this
            // result.
            if (this.PrimitiveType == enPrimitiveType.Constant && 
                ((PrimitiveConstant)this).Amplitude == 0)
            {
                for (int i = 0; i < blank.Count; i++)
                {
                    blank[i].Value = 0;
                }
            }
            return blank;
        }

        /// <summary>
        /// Opens the marker dialog only when a marker can fit; otherwise it disables the marker
        /// instead.
        /// </summary>
        public void ShowDlgSyncSignalDefinition()
        {
            if (MarkerFits() == false)
            {
                MessageBox.Show("Can not define a marker because the primitive duration is shorter than the minimum marker duration. The minimum marker duration is two times the data acquisition tick. Either select a higher sample rate or a longer primitive duration.");
                MarkerSignal = false;
            }
            else
            {
                using (DlgSyncSignalDefinition dlg = new DlgSyncSignalDefinition(this))
                {
                    dlg.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Every cycle must hold the minimum marker plus one acquisition tick when the marker
        /// repeats; otherwise only the first cycle is checked. With a tick of 10, each checked
        /// cycle needs at least 20 + 10 = 30.
        /// </summary>
        private bool MarkerFits()
        {
            bool markerFits = true;
            if (MarkerSignalRepeat)
            {
                for (int i = 0; i < Cycles; i++)
                {
                    if (DurationOfCycle(i) < (MinimumMarkerSignalDuration + GetMarkerMinOnOffTime()))
                        markerFits = false;
                }
            }
            else if (DurationOfCycle(0) < (MinimumMarkerSignalDuration + GetMarkerMinOnOffTime()))
                markerFits= false;
            return markerFits;
        }

        /// <summary>
        /// Uses the shortest cycle so the limit holds for every cycle. For cycles of 100 and 80
        /// with a tick of 10, the result is 80 − 10 = 70.
        /// </summary>
        public long GetMarkerMaxDurationOffsetSum()
        {
            long minlength = long.MaxValue;
            for (int i = 0; i < Cycles; i++)
                if (DurationOfCycle(i) < minlength)
                    minlength = DurationOfCycle(i);

            // Side effect: if even the shortest cycle cannot hold one tick of on/off time, marker
            // repetition is switched off.
            if (minlength < GetMarkerMinOnOffTime())
                MarkerSignalRepeat = false;

            return Math.Max(0, minlength - GetMarkerMinOnOffTime());
        }

        public long GetMarkerMinOnOffTime()
        {
            return DataAcquisitionTick;
        }

        public long GetMarkerOffsetMaximum()
        {
            // Leaves room for a minimum-length marker after the offset; continuing the example
            // above, 70 − 20 = 50.
            return Math.Max(0, GetMarkerMaxDurationOffsetSum() - MinimumMarkerSignalDuration);
        }

        /// <summary>
        /// Clamps offset plus duration into the limit from GetMarkerMaxDurationOffsetSum. With a
        /// limit of 70, offset 40 and duration 50, the sum of 90 is too long, and 40 + 10 ≤ 70, so
        /// the duration becomes max(10, 30) = 30. With offset 65, 65 + 10 &gt; 70, so the offset
        /// resets to 0 and the duration becomes min(50, 70) = 50.
        /// </summary>
        public void AdjustMarkerSignalDuration()
        {
            if (MarkerSignalOffset + MarkerSignalDuration > GetMarkerMaxDurationOffsetSum())
            {
                if (MarkerSignalOffset + GetMarkerMinOnOffTime() <= GetMarkerMaxDurationOffsetSum())
                    MarkerSignalDuration = Math.Max(GetMarkerMinOnOffTime(), GetMarkerMaxDurationOffsetSum() - MarkerSignalOffset);
                else
                {
                    MarkerSignalOffset = 0;
                    MarkerSignalDuration = Math.Min(MarkerSignalDuration, GetMarkerMaxDurationOffsetSum());
                }
            }
            // If clamping leaves the marker shorter than the acquisition minimum, the marker is
            // turned off and reset to the minimum length at offset 0.
            if (MarkerSignalDuration < MinimumMarkerSignalDuration)
            {
                // This assigns the backing field directly, so the setter's NotifyChange is not run
                // for this change.
                markerSignal = false;
                MarkerSignalDuration = MinimumMarkerSignalDuration;
                MarkerSignalOffset = 0;
            }
        }

        /// <summary>
        /// Builds two parallel lists of (duration, value) segments of equal total length: marker is
        /// 1 only while the marker pulse is on, and blank is 1 throughout each cycle and 0 during
        /// ISI gaps. For a cycle of 100 with offset 20 and duration 30, marker is
        /// (20,0),(30,1),(50,0) and blank is (20,1),(30,1),(50,1).
        /// </summary>
        private void CreateAuxiliarySignals()
        {
            marker = new List<DataPoint>();
            blank = new List<DataPoint>();

            // Cycles of equal length let the repeating case below collapse to one framed cycle;
            // any difference forces a per-cycle expansion.
            bool variableDurationsInCycles = false;
            for (int i = 1; i < Cycles; i++)
            {
                if (DurationOfCycle(i) != DurationOfCycle(i - 1))
                {
                    variableDurationsInCycles = true;
                    break;
                }
            }

            if (variableDurationsInCycles)
            {
                if (MarkerSignal)
                {
                    if (MarkerSignalRepeat)
                    {
                        for (int i = 0; i < Cycles; i++)
                        {
                            // A zero offset adds no leading segment, so the marker starts at the
                            // very beginning of the cycle.
                            if (MarkerSignalOffset > 0)
                            {
                                marker.Add(new DataPoint(MarkerSignalOffset, 0));
                                blank.Add(new DataPoint(MarkerSignalOffset, 1));
                            }

                            marker.Add(new DataPoint(MarkerSignalDuration, 1));
                            blank.Add(new DataPoint(MarkerSignalDuration, 1));

                            // The remainder of cycle i after the marker; its length differs from
                            // cycle to cycle in this branch.
                            marker.Add(new DataPoint((DurationOfCycle(i) - MarkerSignalDuration - MarkerSignalOffset), 0));
                            blank.Add(new DataPoint((DurationOfCycle(i) - MarkerSignalDuration - MarkerSignalOffset), 1));

                            // ISI is inserted only between cycles, never after the last one, and
                            // is blanked as 0.
                            if (i < Cycles - 1 && ISI > 0)
                            {
                                marker.Add(new DataPoint(ISI, 0));
                                blank.Add(new DataPoint(ISI, 0));
                            }
                        }
                    }
                    else
                    {
                        // Without repetition, the marker appears only in the first cycle and later
                        // cycles are plain.
                        if (MarkerSignalOffset > 0)
                        {
                            marker.Add(new DataPoint(MarkerSignalOffset, 0));
                            blank.Add(new DataPoint(MarkerSignalOffset, 1));
                        }

                        marker.Add(new DataPoint(MarkerSignalDuration, 1));
                        blank.Add(new DataPoint(MarkerSignalDuration, 1));

                        // The trailing remainder is added only when positive, so a marker that
                        // fills the whole first cycle adds no zero-length segment.
                        if (DurationOfCycle(0) - MarkerSignalDuration - MarkerSignalOffset > 0)
                        {
                            marker.Add(new DataPoint((DurationOfCycle(0) - MarkerSignalDuration - MarkerSignalOffset), 0));
                            blank.Add(new DataPoint((DurationOfCycle(0) - MarkerSignalDuration - MarkerSignalOffset), 1));
                        }

                        if (ISI > 0)
                        {
                            marker.Add(new DataPoint(ISI, 0));
                            blank.Add(new DataPoint(ISI, 0));
                        }

                        // Starts at 1 because cycle 0 was emitted above together with its marker.
                        for (int i = 1; i < Cycles; i++)
                        {
                            marker.Add(new DataPoint(DurationOfCycle(i), 0));
                            blank.Add(new DataPoint(DurationOfCycle(i), 1));

                            if (i < Cycles - 1 && ISI > 0)
                            {
                                marker.Add(new DataPoint(ISI, 0));
                                blank.Add(new DataPoint(ISI, 0));
                            }
                        }
                    }
                }
                else //no marker
                {
                    // No marker: each cycle is all 0 in the marker list and all 1 in blank, with
                    // gaps between cycles.
                    for (int i = 0; i < Cycles; i++)
                    {
                        marker.Add(new DataPoint(DurationOfCycle(i), 0));
                        blank.Add(new DataPoint(DurationOfCycle(i), 1));

                        if (i < Cycles - 1 && ISI > 0)
                        {
                            marker.Add(new DataPoint(ISI, 0));
                            blank.Add(new DataPoint(ISI, 0));
                        }
                    }
                }
            }
            else //constant DurationOfCycle
            {
                if (MarkerSignal)
                {
                    if (MarkerSignalRepeat)
                    {
                        // Equal cycles with no gap: one cycle is listed once, framed by a
                        // zero-length (0,0) point and a zero-length point whose value is Cycles,
                        // in the same form as the simplified GetAsRamp output.
                        if (ISI == 0)
                        {
                            // The framing points are added only for more than one cycle; a single
                            // cycle is emitted bare.
                            if (Cycles > 1)
                            {
                                marker.Add(new DataPoint(0, 0));
                                blank.Add(new DataPoint(0, 0));
                            }

                            if (MarkerSignalOffset > 0)
                            {
                                marker.Add(new DataPoint(MarkerSignalOffset, 0));
                                blank.Add(new DataPoint(MarkerSignalOffset, 1));
                            }

                            marker.Add(new DataPoint(MarkerSignalDuration, 1));
                            blank.Add(new DataPoint(MarkerSignalDuration, 1));


                            marker.Add(new DataPoint((DurationOfCycle(0) - MarkerSignalDuration - MarkerSignalOffset), 0));
                            blank.Add(new DataPoint((DurationOfCycle(0) - MarkerSignalDuration - MarkerSignalOffset), 1));

                            if (Cycles > 1)
                            {
                                marker.Add(new DataPoint(0, Cycles));
                                blank.Add(new DataPoint(0, Cycles));
                            }
                            // Returns early so the expanded per-cycle loop below does not run as
                            // well.
                            return;
                        }

                        // A nonzero ISI prevents the framed form, so every cycle is written out
                        // with gaps between them.
                        for (int i = 0; i < Cycles; i++)
                        {
                            if (MarkerSignalOffset > 0)
                            {
                                marker.Add(new DataPoint(MarkerSignalOffset, 0));
                                blank.Add(new DataPoint(MarkerSignalOffset, 1));
                            }

                            marker.Add(new DataPoint(MarkerSignalDuration, 1));
                            blank.Add(new DataPoint(MarkerSignalDuration, 1));


                            marker.Add(new DataPoint((DurationOfCycle(i) - MarkerSignalDuration - MarkerSignalOffset), 0));
                            blank.Add(new DataPoint((DurationOfCycle(i) - MarkerSignalDuration - MarkerSignalOffset), 1));

                            if (i < Cycles - 1 && ISI > 0)
                            {
                                marker.Add(new DataPoint(ISI, 0));
                                blank.Add(new DataPoint(ISI, 0));
                            }
                        }
                    }
                    else //repeat = false
                    {
                        if (MarkerSignalOffset > 0)
                        {
                            marker.Add(new DataPoint(MarkerSignalOffset, 0));
                            blank.Add(new DataPoint(MarkerSignalOffset, 1));
                        }

                        marker.Add(new DataPoint(MarkerSignalDuration, 1));
                        blank.Add(new DataPoint(MarkerSignalDuration, 1));

                        if (DurationOfCycle(0) - MarkerSignalDuration - MarkerSignalOffset > 0)
                        {
                            marker.Add(new DataPoint((DurationOfCycle(0) - MarkerSignalDuration - MarkerSignalOffset), 0));
                            blank.Add(new DataPoint((DurationOfCycle(0) - MarkerSignalDuration - MarkerSignalOffset), 1));
                        }

                        if (ISI > 0)
                        {
                            marker.Add(new DataPoint(ISI, 0));
                            blank.Add(new DataPoint(ISI, 0));
                        }

                        for (int i = 1; i < Cycles; i++)
                        {
                            marker.Add(new DataPoint(DurationOfCycle(i), 0));
                            blank.Add(new DataPoint(DurationOfCycle(i), 1));

                            if (i < Cycles - 1 && ISI > 0)
                            {
                                marker.Add(new DataPoint(ISI, 0));
                                blank.Add(new DataPoint(ISI, 0));
                            }
                        }
                    }
                }
                else //no Marker
                {
                    // Same plain per-cycle layout as the no-marker case for varying durations.
                    for (int i = 0; i < Cycles; i++)
                    {
                        marker.Add(new DataPoint(DurationOfCycle(i), 0));
                        blank.Add(new DataPoint(DurationOfCycle(i), 1));

                        if (i < Cycles - 1 && ISI > 0)
                        {
                            marker.Add(new DataPoint(ISI, 0));
                            blank.Add(new DataPoint(ISI, 0));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Wraps the core fields and the shared settings in a versioned element. Subclasses write
        /// their own elements after this element is closed.
        /// </summary>
        public override void Write(XmlWriter writer)
        {
            writer.WriteStartElement(name);
            writer.WriteAttributeString("Version", writeVersion.ToString());
            base.Write(writer);

            writer.WriteElementString("Tick", Tick.ToString());
            writer.WriteElementString("Range", Range.ToString());
            writer.WriteElementString("Resolution", Resolution.ToString());
            writer.WriteElementString("Cycles", Cycles.ToString());
            writer.WriteElementString("ISI", ISI.ToString());

            writer.WriteElementString("MarkerSignal", MarkerSignal.ToString());
            writer.WriteElementString("MarkerSignalRepeat", MarkerSignalRepeat.ToString());
            writer.WriteElementString("MarkerSignalOffset", MarkerSignalOffset.ToString());
            writer.WriteElementString("MarkerSignalDuration", MarkerSignalDuration.ToString());
            writer.WriteEndElement();
        }

        /// <summary>
        /// Accepts three layouts: a "Base" element with a Version attribute, an "Arbitrary" element
        /// without attributes (version 1), and anything else, which is treated as version 0.
        /// </summary>
        public override void Read(XmlReader reader)
        {
            reader.Read();
            // The return value is ignored; the call moves the reader onto the next content node,
            // so reader.Name below is the element that decides the version.
            reader.IsStartElement();
            int version = 0;
            if (reader.Name == name && reader.GetAttribute("Version") != null)
                version = int.Parse(reader.GetAttribute("Version"));
            else if(reader.Name == "Arbitrary" && !reader.HasAttributes)
                version = 1;
            // Only layouts of version 3 or later contain the core block, so the core Read runs
            // only for those.
            if (version > 2)
                base.Read(reader);
            // Suppresses change notifications while many properties are set in sequence; it is
            // switched back on at the end.
            Notify = false;
            while (reader.Read())
            {
                // Stops at the end of the wrapper that matches the detected version: "Arbitrary"
                // below 2, "Base" from 2 on.
                if (reader.NodeType == XmlNodeType.EndElement && 
                    ((version < 2 && reader.Name == "Arbitrary") || 
                    (version > 1 && reader.Name == name)))
                    break;

                // Empty elements are skipped because ReadString would give no value to parse.
                if (reader.NodeType == XmlNodeType.Element && (!reader.IsEmptyElement))
                {
                    // Older files carry PrimitiveType here; newer ones carry it in the core block
                    // read above.
                    if ("PrimitiveType" == reader.Name && version < 3)
                    {
                        PrimitiveType = (enPrimitiveType)Enum.Parse(typeof(enPrimitiveType), reader.ReadString());
                    }
                    else if ("Tick" == reader.Name)
                    {
                        Tick = long.Parse(reader.ReadString());
                    }
                    else if ("Range" == reader.Name)
                    {
                        Range = int.Parse(reader.ReadString());
                    }
                    else if ("Resolution" == reader.Name)
                    {
                        Resolution = int.Parse(reader.ReadString());
                    }
                    else if ("Cycles" == reader.Name)
                    {
                        Cycles = int.Parse(reader.ReadString());
                    }
                    else if ("ISI" == reader.Name)
                    {
                        ISI = long.Parse(reader.ReadString());
                    }
                    else if ("MarkerSignal" == reader.Name)
                    {
                        MarkerSignal = bool.Parse(reader.ReadString());
                    }
                    else if ("MarkerSignalRepeat" == reader.Name)
                    {
                        MarkerSignalRepeat = bool.Parse(reader.ReadString());
                    }
                    else if ("MarkerSignalOffset" == reader.Name)
                    {
                        MarkerSignalOffset = long.Parse(reader.ReadString());
                    }
                    else if ("MarkerSignalDuration" == reader.Name)
                    {
                        MarkerSignalDuration = long.Parse(reader.ReadString());
                    }
                }
            }
            Notify = true;
        }
    }

    /// <summary>
    /// A two-phase ramp: it rises over DurationRamp1 to Amplitude, holds for DurationPause, and
    /// falls over DurationRamp2 to 0. Each Delta value is added once per cycle index, so cycle i
    /// uses base + i × delta.
    /// </summary>
    public class PrimitiveBiPhasicRamp : PrimitiveBase
    {
        public long DurationRamp1 { get { return durationRamp1; } set { durationRamp1 = value; NotifyChange(); } }
        public long DurationRamp2 { get { return durationRamp2; } set { durationRamp2 = value; NotifyChange(); } }
        public long DurationPause { get { return durationPause; } set { durationPause = value; NotifyChange(); } }
        public int Amplitude { get { return amplitude; } set { amplitude = value; NotifyChange(); } }
        public long DeltaDurationRamp1 { get { return deltaDurationRamp1; } set { deltaDurationRamp1 = value; NotifyChange(); } }
        public long DeltaDurationRamp2 { get { return deltaDurationRamp2; } set { deltaDurationRamp2 = value; NotifyChange(); } }
        public long DeltaDurationPause { get { return deltaDurationPause; } set { deltaDurationPause = value; NotifyChange(); } }
        public int DeltaAmplitude { get { return deltaAmplitude; } set { deltaAmplitude = value; NotifyChange(); } }

        /// <summary>
        /// Set to the PrimitiveType name and used by Read to find the closing element.
        /// </summary>
        readonly string name;
        private long durationRamp1;
        private long durationRamp2;
        private long durationPause;
        private int amplitude;

        private long deltaDurationRamp1;
        private long deltaDurationRamp2;
        private long deltaDurationPause;
        private int deltaAmplitude;

        public PrimitiveBiPhasicRamp()
        {
            PrimitiveType = enPrimitiveType.BiPhasicRamp;
            name = PrimitiveType.ToString();
        }

        public override void DeepCopy(PrimitiveBaseCore primitive)
        {
            // Notify is off while the base and subclass copies run.
            Notify = false;
            base.DeepCopy(primitive);
            PrimitiveBiPhasicRamp p = primitive as PrimitiveBiPhasicRamp;
            if (p != null)
            {
                DurationRamp1 = p.DurationRamp1;
                DurationRamp2 = p.DurationRamp2;
                DurationPause = p.DurationPause;
                Amplitude = p.Amplitude;
                DeltaDurationRamp1 = p.DeltaDurationRamp1;
                DeltaDurationRamp2 = p.DeltaDurationRamp2;
                DeltaDurationPause = p.DeltaDurationPause;
                DeltaAmplitude = p.DeltaAmplitude;
            }
            Notify = true;
        }

        /// <summary>
        /// Sums every cycle with its deltas plus ISI between cycles. For ramp 10/pause 5/ramp 10,
        /// deltas 2/0/2, 3 cycles and ISI 20, the cycles are 25, 29 and 33, plus 2 × 20 of gaps,
        /// for a total of 127.
        /// </summary>
        public override long Duration()
        {
            long dur = 0L;
            for (int i = 0; i < Cycles; i++)
            {
                dur += DurationRamp1 + i * DeltaDurationRamp1;
                dur += DurationPause + i * DeltaDurationPause;
                dur += DurationRamp2 + i * DeltaDurationRamp2;
                if (i < Cycles - 1)
                    dur += ISI;
            }
            return dur;
        }

        /// <summary>
        /// Cycle lengths grow linearly with the cycle index and exclude ISI; for the example above,
        /// cycle 1 is 12 + 5 + 12 = 29.
        /// </summary>
        public override long DurationOfCycle(int cycle)
        {
            return (0L 
                + (DurationRamp1 + cycle * DeltaDurationRamp1) 
                + (DurationPause + cycle * DeltaDurationPause) 
                + (DurationRamp2 + cycle * DeltaDurationRamp2));
        }

        /// <summary>
        /// Returns corner segments as (duration, value). Each ramp segment ends at its value, so
        /// the rise ends at the amplitude and the fall ends at 0.
        /// </summary>
        public override List<DataPoint> GetAsRamp()
        {
            List<DataPoint> p = new List<DataPoint>();

            // Because && binds tighter than ||, the full expansion is used when there are several
            // cycles with a gap, or when any delta is nonzero.
            if (Cycles > 1 && ISI > 0 || DeltaDurationRamp1 != 0 || DeltaDurationRamp2 != 0
                || DeltaDurationPause != 0 || DeltaAmplitude != 0)
            {
                for (int i = 0; i < Cycles; i++)
                {
                    p.Add(new DataPoint(DurationRamp1 + i * DeltaDurationRamp1, Amplitude + i * DeltaAmplitude));

                    // A zero-length hold is left out so no empty segment appears between the rise
                    // and the fall.
                    if (DurationPause + i * DeltaDurationPause > 0)
                        p.Add(new DataPoint(DurationPause + i * DeltaDurationPause, Amplitude + i * DeltaAmplitude));

                    p.Add(new DataPoint(DurationRamp2 + i * DeltaDurationRamp2, 0));

                    if (ISI > 0 && i < Cycles - 1)
                        p.Add(new DataPoint(ISI, 0));
                }
            }
            else // simplify
            {
                // Identical cycles with no gap: one cycle framed by (0,0) and a zero-length point
                // whose value is Cycles, instead of listing every cycle.
                if (Cycles > 1)
                    p.Add(new DataPoint(0, 0));

                p.Add(new DataPoint(DurationRamp1, Amplitude));

                if (DurationPause > 0)
                    p.Add(new DataPoint(DurationPause, Amplitude));

                p.Add(new DataPoint(DurationRamp2, 0));

                if (Cycles > 1)
                    p.Add(new DataPoint(0, Cycles));
            }
            return p;
        }

        /// <summary>
        /// Approximates each ramp with Tick-long steps. With an integer amplitude the step values
        /// are truncated, and any part of a ramp shorter than one Tick produces no step.
        /// </summary>
        public override List<DataPoint> GetAsStep()
        {
            List<DataPoint> p = new List<DataPoint>();

            if (Cycles > 1 && ISI > 0 || DeltaAmplitude != 0 || DeltaDurationRamp1 != 0 || DeltaDurationRamp2 != 0
                || DeltaDurationPause != 0 )
            {
                for (int j = 0; j < Cycles; j++)
                {
                    // For a ramp of 100 and a Tick of 10, there are 10 steps.
                    int nrSteps = (int)((DurationRamp1 + j * DeltaDurationRamp1) / Tick);
                    for (int i = 0; i < nrSteps; i++)
                    {
                        // The rising steps start at 0 and stop one step short of the amplitude.
                        // For amplitude 50 and 10 steps, they are 0, 5, …, 45, and the hold then
                        // supplies 50.
                        p.Add(new DataPoint(Tick, i * (Amplitude + j * DeltaAmplitude) / nrSteps));
                    }

                    if (DurationPause + j * DeltaDurationPause != 0)
                        p.Add(new DataPoint(DurationPause + j * DeltaDurationPause, Amplitude + j * DeltaAmplitude));

                    nrSteps = (int)((DurationRamp2 + j * DeltaDurationRamp2) / Tick);
                    for (int i = 0; i < nrSteps; i++)
                    {
                        // The falling steps start at the full amplitude and stop one step above 0:
                        // 50, 45, …, 5.
                        p.Add(new DataPoint(Tick, (nrSteps - i) * (Amplitude + j * DeltaAmplitude) / nrSteps));
                    }

                    if (ISI > 0 && j < Cycles - 1)
                        p.Add(new DataPoint(ISI, 0));
                }
            }
            else //simplify
            {
                if (Cycles > 1)
                    p.Add(new DataPoint(0, 0));

                int nrSteps = (int)(DurationRamp1 / Tick);
                for (int i = 0; i < nrSteps; i++)
                {
                    p.Add(new DataPoint(Tick, i * Amplitude / nrSteps));
                }
                // Unlike the expanded branch, this hold segment is always added, even when
                // DurationPause is 0.
                p.Add(new DataPoint(DurationPause, Amplitude));

                nrSteps = (int)(DurationRamp2 / Tick);
                for (int i = 0; i < nrSteps; i++)
                {
                    p.Add(new DataPoint(Tick, (nrSteps - i) * Amplitude / nrSteps));
                }

                if (Cycles > 1)
                    p.Add(new DataPoint(0, Cycles));
            }
            return p;
        }

        /// <summary>
        /// One polyline per cycle, each starting at x = 0 so the cycles can be drawn on top of each
        /// other. For ramp 10, pause 5, ramp 10 and amplitude 100, the points are
        /// (0,0),(10,100),(15,100),(25,0).
        /// </summary>
        public override List<List<DataPoint>> ExpandOverlay()
        {
            List<List<DataPoint>> primitives = new List<List<DataPoint>>();

            for (int j = 0; j < Cycles; j++)
            {
                List<DataPoint> p = new List<DataPoint>();
                long x = 0;

                p.Add(new DataPoint(x, 0));

                x += DurationRamp1 + j * DeltaDurationRamp1;
                p.Add(new DataPoint(x, Amplitude + j * DeltaAmplitude));

                x += DurationPause + j * DeltaDurationPause;
                p.Add(new DataPoint(x, Amplitude + j * DeltaAmplitude));

                x += DurationRamp2 + j * DeltaDurationRamp2;
                p.Add(new DataPoint(x, 0));

                primitives.Add(p);
            }
            return primitives;
        }

        /// <summary>
        /// Runs after the base element has been closed, so these elements follow it as siblings.
        /// </summary>
        public override void Write(XmlWriter writer)
        {
            base.Write(writer);
            writer.WriteElementString("Amplitude", Amplitude.ToString());
            writer.WriteElementString("DurationRamp1", DurationRamp1.ToString());
            writer.WriteElementString("DurationPause", DurationPause.ToString());
            writer.WriteElementString("DurationRamp2", DurationRamp2.ToString());
            writer.WriteElementString("DeltaAmplitude", DeltaAmplitude.ToString());
            writer.WriteElementString("DeltaDurationRamp1", DeltaDurationRamp1.ToString());
            writer.WriteElementString("DeltaDurationPause", DeltaDurationPause.ToString());
            writer.WriteElementString("DeltaDurationRamp2", DeltaDurationRamp2.ToString());
        }

        /// <summary>
        /// Reads the base block, then the subclass elements up to the closing element named after
        /// PrimitiveType.
        /// </summary>
        public override void Read(XmlReader reader)
        {
            Notify = false;
         
            base.Read(reader);
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name == name)
                    break;

                if (reader.NodeType == XmlNodeType.Element && (!reader.IsEmptyElement))
                {
                    if ("Amplitude" == reader.Name)
                    {
                        Amplitude = int.Parse(reader.ReadString());
                    }
                    else if ("DurationRamp1" == reader.Name)
                    {
                        DurationRamp1 = long.Parse(reader.ReadString());
                    }
                    else if ("DurationPause" == reader.Name)
                    {
                        DurationPause = long.Parse(reader.ReadString());
                    }
                    else if ("DurationRamp2" == reader.Name)
                    {
                        DurationRamp2 = long.Parse(reader.ReadString());
                    }
                    else if ("DeltaAmplitude" == reader.Name)
                    {
                        DeltaAmplitude = int.Parse(reader.ReadString());
                    }
                    else if ("DeltaDurationRamp1" == reader.Name)
                    {
                        DeltaDurationRamp1 = long.Parse(reader.ReadString());
                    }
                    else if ("DeltaDurationPause" == reader.Name)
                    {
                        DeltaDurationPause = long.Parse(reader.ReadString());
                    }
                    else if ("DeltaDurationRamp2" == reader.Name)
                    {
                        DeltaDurationRamp2 = long.Parse(reader.ReadString());
                    }
                }
            }
            Notify = true;
        }
    }

    /// <summary>
    /// A flat level of Amplitude lasting Length. Both Duration and DurationOfCycle return Length
    /// for every cycle index.
    /// </summary>
    public class PrimitiveConstant : PrimitiveBase
    {
        public long Length { get { return length; } set { length = value; NotifyChange(); } }
        public int Amplitude { get { return amplitude; } set { amplitude = value; NotifyChange(); } }

        readonly string name;
        private long length;
        private int amplitude;

        public PrimitiveConstant()
        {
            PrimitiveType = enPrimitiveType.Constant;
            name = PrimitiveType.ToString();
        }

        public override void DeepCopy(PrimitiveBaseCore primitive)
        {
            Notify = false;
            base.DeepCopy(primitive);
            PrimitiveConstant p = primitive as PrimitiveConstant;
            if (p != null)
            {
                Amplitude = p.Amplitude;
                Length = p.Length;
            }
            Notify = true;
        }

        public override long Duration()
        {
            return Length;
        }

        public override long DurationOfCycle(int cycle)
        {
            return Length;
        }

        /// <summary>
        /// A nonzero level is split into a first segment of one Tick and the rest, for example
        /// Length 100 and Tick 10 give (10,A),(90,A). A zero level stays as one segment.
        /// </summary>
        public override List<DataPoint> GetAsRamp()
        {
            List<DataPoint> segments = new List<DataPoint>();
            if (Amplitude != 0)
            {
                segments.Add(new DataPoint(Tick, Amplitude));
                segments.Add(new DataPoint(Length - Tick, Amplitude));
            }
            else
                segments.Add(new DataPoint(Length, Amplitude));
            return segments;
        }

        /// <summary>
        /// A flat level needs no stepping, so it is a single segment.
        /// </summary>
        public override List<DataPoint> GetAsStep()
        {
            return new List<DataPoint> { new DataPoint(Length, Amplitude) };
        }

        /// <summary>
        /// One polyline from (0, Amplitude) to (Length, Amplitude), regardless of Cycles.
        /// </summary>
        public override List<List<DataPoint>> ExpandOverlay()
        {
            List<List<DataPoint>> primitives = new List<List<DataPoint>>();
            List<DataPoint> segments = new List<DataPoint>();

            segments.Add(new DataPoint(0, Amplitude));
            segments.Add(new DataPoint(Length, Amplitude));
            primitives.Add(segments);
            return primitives;
        }

        public override void Write(XmlWriter writer)
        {
            base.Write(writer);
            writer.WriteElementString("Amplitude", Amplitude.ToString());
            // Length is stored under the element name "Duration", which Read maps back to Length.
            writer.WriteElementString("Duration", Length.ToString());
        }

        /// <summary>
        /// Reads the base block, then Amplitude and Duration up to the closing element named after
        /// PrimitiveType.
        /// </summary>
        public override void Read(XmlReader reader)
        {
            Notify = false;
            base.Read(reader);
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name == name)
                    break;

                if (reader.NodeType == XmlNodeType.Element && (!reader.IsEmptyElement))
                {
                    if ("Amplitude" == reader.Name)
                    {
                        Amplitude = int.Parse(reader.ReadString());
                    }
                    else if ("Duration" == reader.Name)
                    {
                        Length = long.Parse(reader.ReadString());
                    }
                }
            }
            Notify = true;
        }
    }
}
