/*
 * Tests stimulator settings, stimulus primitives, list-mode patterns and the stimulation views. A
 * stimulator reports its stimulus through EvtStimulus; tests collect each event's signals into a
 * list and read Last() for the newest ones. Pairs reduces DataPoints to (Time, Value) tuples, so
 * whole sequences compare by value. Other tests write settings, stimuli and patterns to XML or
 * temp files, read them into fresh objects and compare the results. The views are driven through
 * reflection on non-public members.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Branelor.InstrumentBase;
using Xunit;

namespace Branelor.StimulationTool.Tests
{
    public class StimulationToolTests
    {
        // a stimulus as the definition view builds it: biphasic pulse, loop(2x) around a positive pulse, sine
        static SettingsStimulator Stimulus(List<StgSignals> received)
        {
            var s = new SettingsStimulator(1) { Tick = 20, Range = 2000000, Resolution = 1 };
            // The handler is attached before any primitive is added, so each change's stimulus
            // reaches received.
            s.EvtStimulus += e => received.Add(e.StgSignals);
            s.AddPrimitive(0, enPrimitiveType.BiPhasicPulse);
            s.AddPrimitive(1, enPrimitiveType.Loop);
            s.AddPrimitive(2, enPrimitiveType.PositivePulse);
            ((PrimitiveLoopMarker)s.GetPrimitive(1)).Cycles = 2;
            s.AddPrimitive(4, enPrimitiveType.Sinus);
            return s;
        }

        /// <summary>
        /// Tuples compare by value, so Assert.Equal can compare whole sequences.
        /// </summary>
        static (long, int)[] Pairs(List<DataPoint> l) => l.Select(d => (d.Time, d.Value)).ToArray();

        [Fact]
        public void StepStimulusHoldsPrimitivesLoopAndSine()
        {
            var got = new List<StgSignals>();
            Stimulus(got);
            var sig = got.Last();
            // In the step form the loop body appears only once: the biphasic pulse is two steps of
            // 200, then the positive pulse of 1000, then the sine.
            var expected = new List<(long, int)> { (200, -1000000), (200, 1000000), (0, 0), (1000, 1000000), (0, 2) };
            // Fifty points of time 20 cover the sine period of 1000 at tick 20. For example, at k
            // = 5, 100000·sin(0.2π) = 58778.5, which truncates to 58778 and halves to 29389.
            for (int k = 0; k < 50; k++)
                expected.Add((20, (int)(100000 * Math.Sin(k * 20 * 2 * Math.PI / 1000)) / 2));
            Assert.Equal(expected.ToArray(), Pairs(sig.Stimulus));
            Assert.Equal(sig.Marker.Count, sig.Blank.Count);
            // 200 + 200 + 2 × 1000 + 50 × 20 = 3400: marker and blank cover the loop body twice,
            // although Stimulus lists it only once.
            Assert.Equal(3400, sig.Marker.Sum(d => d.Time));
            Assert.Equal(3400, sig.Blank.Sum(d => d.Time));
        }

        [Fact]
        public void RampProtocolGivesRampPoints()
        {
            var got = new List<StgSignals>();
            var s = new SettingsStimulator(1) { Tick = 20, Range = 2000000, StimulatorProtocol = enStimulatorProtocol.Ramp };
            s.EvtStimulus += e => got.Add(e.StgSignals);
            s.AddPrimitive(0, enPrimitiveType.BiPhasicPulse);
            // Each phase becomes three points of 20, 160 and 20, which sum to 200, the same
            // duration as that phase in the step form.
            Assert.Equal(new (long, int)[] { (20, -1000000), (160, -1000000), (20, 0), (20, 1000000), (160, 1000000), (20, 0) }, Pairs(got.Last().Stimulus));
        }

        [Fact]
        public void AmplitudeFactorAndOffsetApplyWithinRange()
        {
            var got = new List<StgSignals>();
            var s = Stimulus(got);
            s.Range = 1200000;
            s.AmplitudeFactor = 50;
            s.Offset = 100000;
            // Last() is read after Range, AmplitudeFactor and Offset are all set, so the expected
            // values combine all three.
            var st = got.Last().Stimulus;
            // 1000000 scaled by 1.5 and shifted by 100000 gives 1600000 or −1400000, both beyond
            // the range of 1200000, so the pulses come out clipped to ±1200000.
            Assert.Equal(new (long, int)[] { (200, -1200000), (200, 1200000), (0, 0), (1000, 1200000), (0, 2) }, Pairs(st.Take(5).ToList()));
            for (int k = 0; k < 50; k++)
            {
                int v = (int)(100000 * Math.Sin(k * 20 * 2 * Math.PI / 1000)) / 2;
                // Integer scaling then offset: at k = 5, v = 29389, and 29389 + 29389·50/100 +
                // 100000 = 29389 + 14694 + 100000 = 144083.
                Assert.Equal(v + v * 50 / 100 + 100000, st[5 + k].Value);
            }
            // The largest sine value, 50000 + 25000 + 100000 = 175000, stays well inside the
            // range.
            Assert.All(st, d => Assert.InRange(d.Value, -1200000, 1200000));
        }

        [Fact]
        public void PositivePulseDurationIncludesPauses()
        {
            var p = new PrimitivePositivePulse { Tick = 20, DurationPulse1 = 100, AmplitudePulse1 = 1000, Cycles = 3, DeltaDurationPause = 50 };
            // Duration must equal the summed times of the step form, pauses between the three
            // cycles included.
            Assert.Equal(p.GetAsStep().Sum(d => d.Time), p.Duration());
            Assert.Equal(200, p.DurationOfCycle(2));
        }

        [Fact]
        public void SineStepStaysPositiveUnderPositiveRange()
        {
            var p = new PrimitiveSinus { Tick = 20, Amplitude = 100000, Periode = 1000, Cycles = 1, OutputRestriction = enOutputRestriciton.PositiveRange };
            var step = p.GetAsStep();
            // PositiveRange keeps every value between 0 and the amplitude, and the peak must still
            // reach 100000.
            Assert.All(step, d => Assert.InRange(d.Value, 0, 100000));
            Assert.Equal(100000, step.Max(d => d.Value));
        }

        [Fact]
        public void GrowingSineStepStaysPositiveUnderPositiveRange()
        {
            var p = new PrimitiveSinus { Tick = 20, Amplitude = 100000, DeltaAmplitude = 50000, Periode = 1000, Cycles = 2, OutputRestriction = enOutputRestriciton.PositiveRange };
            var step = p.GetAsStep();
            Assert.All(step, d => Assert.InRange(d.Value, 0, 150000));
            // Over two cycles the expected maximum equals Amplitude + DeltaAmplitude = 150000, and
            // no value may drop below 0.
            Assert.Equal(150000, step.Max(d => d.Value));
        }

        [Fact]
        public void DropFromThePaletteAddsThePrimitiveToTheStimulus()
        {
            var s = new SettingsStimulator(1) { Tick = 20, Range = 2000000 };
            var view = new StimulusDefinitionView(s);
            // The palette is built with a single Sinus item.
            view.InitializePalettePanel(new List<enPrimitiveType> { enPrimitiveType.Sinus });
            // Find searches all nested children, and Single asserts that each panel name occurs
            // exactly once.
            Control palette = view.Controls.Find("flowLayoutPanelPalette", true).Single();
            Control sequence = view.Controls.Find("flowLayoutPanelStimulus", true).Single();
            // the palette item dropped on the sequence panel's empty space
            var drop = new DragEventArgs(new DataObject(palette.Controls[0]), 0, -1, -1, DragDropEffects.Copy, DragDropEffects.Copy);
            // OnDragDrop is protected on Control, so reflection invokes it on the sequence panel
            // the way a real drop would.
            typeof(Control).GetMethod("OnDragDrop", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(sequence, new object[] { drop });
            // The dropped primitive is appended as the stimulator's last primitive.
            Assert.Equal(enPrimitiveType.Sinus, s.GetPrimitive(s.GetPrimitiveCount() - 1).PrimitiveType);
            // The sequence panel then shows one control for the one primitive.
            Assert.Single(sequence.Controls);
        }

        [Fact]
        public void ShowOutputModeControlsHidesAndShowsTheOutputGroup()
        {
            var view = new SettingsView();
            // The method is private and looked up by its name exactly as spelled.
            var show = typeof(SettingsView).GetMethod("ShowOuputModeControls", BindingFlags.NonPublic | BindingFlags.Instance);
            show.Invoke(view, new object[] { false });
            // Find with false checks only direct children: hiding removes the output group but
            // keeps the artefact suppression group.
            Assert.Empty(view.Controls.Find("groupBoxOutput", false));
            Assert.Single(view.Controls.Find("groupBoxArtefactSuppression", false));
            show.Invoke(view, new object[] { true });
            Assert.Single(view.Controls.Find("groupBoxOutput", false));
        }

        [Fact]
        public void ElectrodeSelectionReachesEvtSelection()
        {
            var tool = new StimulationTool(new ConfigStimulationTool());
            for (int id = 1; id <= 3; id++)
                tool.SetStimulator(id, 20, 1000000, 1);
            // A 4 × 4 grid where ID i sits at column i % 4 and row i / 4, so sites 5 and 6 are
            // neighbours in row 1.
            var layout = Enumerable.Range(0, 16).Select(i => new InfoSite { ID = i, Name = "E" + i, GridX = i % 4, GridY = i / 4 }).ToList();
            tool.SetLayout(layout, "MEA1");
            StimulationTool.SelectionEventArgs args = null;
            // Only the latest selection args are kept.
            tool.EvtSelection += e => args = e;
            tool.SetElectrodeSelection(2, new List<InfoSite> { layout[5], layout[6] });
            Assert.Equal(new[] { 5, 6 }, args.Selection.GetElectrodeIDsForStimulator(2));
            // Stimulator 1 must stay empty when sites go to stimulator 2.
            Assert.Empty(args.Selection.Selection[1]);
            tool.SetElectrodeSelection(-1, new List<InfoSite> { layout[5] });
            // After the call with −1, site 5 is gone from stimulator 2's selection and only 6
            // remains.
            Assert.Equal(new[] { 6 }, args.Selection.GetElectrodeIDsForStimulator(2));
        }

        static string Xml(Action<XmlWriter> write)
        {
            var sw = new StringWriter();
            // Disposing the XmlWriter flushes it, so the StringWriter holds the complete XML
            // before ToString is called.
            using (var w = XmlWriter.Create(sw, new XmlWriterSettings { Indent = true, IndentChars = "    " }))
                write(w);
            return sw.ToString();
        }

        [Fact]
        public void SettingsAndStimulusFileRoundTrip()
        {
            var s = Stimulus(new List<StgSignals>());
            s.AddSites(new List<InfoSite> { new InfoSite { ID = 7, Name = "E7" } }, false);
            var tool = new SettingsStimulationTool { ListModeEnabled = true };
            tool.Stimulators.Add(1, s);
            var sel = new ElectrodeSelection(new List<int> { 1, 2 });
            sel.Selection[1].Add(new InfoSite { ID = 3, Name = "E3" });
            tool.ListModeData.AddPattern("P", sel);

            var read = new SettingsStimulationTool();
            // The settings go through indented XML into a fresh object.
            using (var r = XmlReader.Create(new StringReader(Xml(tool.Write))))
                read.Read(r);
            var got = new List<StgSignals>();
            read.Stimulators[1].EvtStimulus += e => got.Add(e.StgSignals);
            // Both stimulators regenerate their stimulus through UpdateStimulus, so the read copy
            // and the original are compared the same way.
            read.Stimulators[1].UpdateStimulus();
            var expected = new List<StgSignals>();
            s.EvtStimulus += e => expected.Add(e.StgSignals);
            s.UpdateStimulus();
            Assert.Equal(Pairs(expected.Last().Stimulus), Pairs(got.Last().Stimulus));
            Assert.Equal(7, read.Stimulators[1].Sites.Single().ID);
            Assert.True(read.ListModeEnabled);
            Assert.Equal(new[] { 3 }, read.ListModeData.GetCurrentPattern().GetElectrodeIDsForStimulator(1));

            string file = Path.GetTempFileName();
            // The second round trip uses the single-stimulus file format instead of the settings
            // XML.
            s.WriteStimulus(file);
            var single = new SettingsStimulator(1) { Tick = 20, Range = 2000000 };
            single.ReadStimulus(file, false, false);
            File.Delete(file);
            // Five primitives, the two loop markers included, must come back with the same types
            // in the same order.
            Assert.Equal(5, single.GetPrimitiveCount());
            Assert.Equal(Enumerable.Range(0, 5).Select(i => s.GetPrimitive(i).PrimitiveType), Enumerable.Range(0, 5).Select(i => single.GetPrimitive(i).PrimitiveType));
        }

        [Fact]
        public void ListModePatternsSaveLoadAndMeaCheck()
        {
            var data = new ListModeData { MeaID = "MEA-A", Loop = true, LoopCount = 2 };
            var sel = new ElectrodeSelection(new List<int> { 1 });
            sel.Selection[1].Add(new InfoSite { ID = 4, Name = "E4" });
            data.AddPattern("P", sel);
            // Clearing sel after AddPattern must not empty the stored pattern: the loaded current
            // pattern still expects site 4.
            sel.Selection[1].Clear();
            data.AddClone();
            // The assertions expect this call to empty the clone, the last pattern, while the
            // loaded file's current pattern is the first one.
            data.SetSitesToCurrentPattern(sel);
            string file = Path.GetTempFileName();
            data.Write(file);

            var loaded = new ListModeData();
            loaded.Read(file);
            // ReadMeaID returns the MeaID stored in the file.
            Assert.Equal("MEA-A", loaded.ReadMeaID(file));
            Assert.NotEqual("MEA-B", loaded.ReadMeaID(file));
            File.Delete(file);
            // The pattern added as "P" and its clone are expected back as "P1" and "P2".
            Assert.Equal(new[] { "P1", "P2" }, loaded.ElectrodePatterns.Select(p => p.Name));
            Assert.Equal(new[] { 4 }, loaded.GetCurrentPattern().GetElectrodeIDsForStimulator(1));
            Assert.Empty(loaded.ElectrodePatterns.Last().GetElectrodeIDsForStimulator(1));
            Assert.True(loaded.Loop);
            Assert.Equal(2, loaded.LoopCount);
        }

        [Fact]
        public void SetLayoutSkipsStimulusIDsWithoutStimulator()
        {
            var tool = new StimulationTool(new ConfigStimulationTool());
            // Only stimulators 2 and 3 exist; the test passes as long as SetLayout throws nothing.
            tool.SetStimulator(2, 20, 1000000, 1);
            tool.SetStimulator(3, 20, 1000000, 1);
            var layout = Enumerable.Range(0, 4).Select(i => new InfoSite { ID = i, Name = "E" + i, GridX = i % 2, GridY = i / 2 }).ToList();
            tool.SetLayout(layout, "MEA1");
        }

        [Fact]
        public void SettingsResetWithoutStimulatorsDoesNotThrow()
        {
            var tool = new StimulationTool(new ConfigStimulationTool());
            // Copying from settings with no stimulators must leave the list empty without
            // throwing.
            tool.Settings.CopySettingsFrom(new SettingsStimulationTool());
            Assert.Empty(tool.Settings.Stimulators);
        }

        [Fact]
        public void CopiedStimulatorEditsItsOwnPrimitives()
        {
            var expected = new List<StgSignals>();
            var s = Stimulus(expected);
            var tool = new SettingsStimulationTool();
            tool.Stimulators.Add(1, s);
            var copy = new SettingsStimulationTool();
            copy.CopySettingsFrom(tool);
            var c = copy.Stimulators[1];
            var got = new List<StgSignals>();
            c.EvtStimulus += e => got.Add(e.StgSignals);
            c.UpdateStimulus();
            // Before any edit, the copy produces the same stimulus as the original.
            Assert.Equal(Pairs(expected.Last().Stimulus), Pairs(got.Last().Stimulus));
            ((PrimitiveSinus)c.GetPrimitive(4)).Amplitude = 5;
            ((PrimitiveLoopMarker)c.GetPrimitive(1)).Cycles = 3;
            // Edits made to the copy must leave the original's primitives unchanged.
            Assert.Equal(100000, ((PrimitiveSinus)s.GetPrimitive(4)).Amplitude);
            Assert.Equal(2, ((PrimitiveLoopMarker)s.GetPrimitive(1)).Cycles);
            // In the copy, marker 3 follows the cycle count set on marker 1.
            Assert.Equal(3, ((PrimitiveLoopMarker)c.GetPrimitive(3)).Cycles);
        }

        [Fact]
        public void ReadingAStimulusWithoutPrimitivesRemovesTheOldOnes()
        {
            string file = Path.GetTempFileName();
            // The file comes from a stimulator with no primitives.
            new SettingsStimulator(1) { Tick = 20, Range = 2000000 }.WriteStimulus(file);
            var s = Stimulus(new List<StgSignals>());
            s.ReadStimulus(file, false, false);
            File.Delete(file);
            // Reading that file must replace the five existing primitives, leaving none.
            Assert.Equal(0, s.GetPrimitiveCount());
        }

        [Fact]
        public void DeepCopyKeepsTheMarkerDuration()
        {
            var p = new PrimitivePositivePulse { Tick = 20, DurationPulse1 = 1000, DataAcquisitionTick = 50, MarkerSignalDuration = 400 };
            var copy = new PrimitivePositivePulse();
            copy.DeepCopy(p);
            // DeepCopy must carry MarkerSignalDuration over to the target.
            Assert.Equal(400, copy.MarkerSignalDuration);
        }

        [Fact]
        public void SettingsWrittenWithoutIndentKeepTheListMode()
        {
            var tool = new SettingsStimulationTool { ListModeEnabled = true };
            var sel = new ElectrodeSelection(new List<int> { 1 });
            sel.Selection[1].Add(new InfoSite { ID = 3, Name = "E3" });
            tool.ListModeData.AddPattern("P", sel);
            var sw = new StringWriter();
            // Default writer settings add no indentation, so no whitespace separates the elements,
            // and the list mode must still be read back.
            using (var w = XmlWriter.Create(sw))
                tool.Write(w);
            var read = new SettingsStimulationTool();
            using (var r = XmlReader.Create(new StringReader(sw.ToString())))
                read.Read(r);
            Assert.Equal(new[] { 3 }, read.ListModeData.GetCurrentPattern().GetElectrodeIDsForStimulator(1));
        }
    }
}
