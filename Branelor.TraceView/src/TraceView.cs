/*
 * Shows incoming raw data packets as live plots on a Plots control. The constructor creates the
 * settings and the view and subscribes to two settings events: an entity selection change rebuilds
 * the plots through UpdatePlots, and a tick event passes the first entity's tick to the view.
 * Initialize clears and starts the view. DoWork holds the updateSettings lock and, depending on
 * Settings.Mode, sends every packet to plot 1 or sends each trace to the plot that shares its key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Branelor.InstrumentBase;
using Branelor.TChart.FastLine;
using Branelor.DataStream;

namespace Branelor.TraceView
{
    public class TraceView : Instrument<int>
    {
        public Plots View { get; private set; }
        public SettingsTraceView Settings{ get; private set; }
        public bool AnnotationVisible { get; set; }

        #region Construction
        public TraceView(int id, string name, bool asynchron) : base (id, name, asynchron)
        {
            Settings = new SettingsTraceView();
            // Starts with one plot per entity; both UpdatePlots and DoWork branch on this value.
            Settings.Mode = enMode.MultiplePlots;
            Settings.EvtEntitySelection += OnSettingsEvtEntitySelection;
            Settings.EvtTick += OnInputStreamEvtTick;

            View = new Plots();
            View.Dock = DockStyle.Fill;
        }

        private void OnInputStreamEvtTick()
        {
            // Takes the tick from whichever entity GetItems yields first; First throws
            // InvalidOperationException when the stream has no entities.
            View.SetTick(Settings.InputStream.Entities.GetItems().First().Value.Tick);
        }
        #endregion

        #region Methods
        public override void Initialize()
        {
            View.ClearPlots();
            View.Start();
        }
        public override void DoWork(Dictionary<int, RawDataPacket<int>> packets)
        {
            lock (updateSettings)
            {
                switch (Settings.Mode)
                {
                    case enMode.SinglePlot:
                        // In single-plot mode the whole packet dictionary goes to plot 1, the only
                        // plot UpdatePlots creates in that mode.
                        View.AddDataDict(1, packets);
                        break;
                    case enMode.MultiplePlots:
                        // Passes each trace key as both plot and trace ID, which matches
                        // UpdatePlots giving each selected entity a plot and trace with that
                        // entity's ID.
                        foreach (int entity in packets.Keys)
                        {
                            foreach (int trace in packets[entity].Data.Keys)
                                View.AddData(trace, trace, packets[entity].Data[trace].TimeStamp, packets[entity].Data[trace].Data);
                        }
                        break;
                }
            }
        }

        public void SetTimeStamp(long timeStamp)
        {
            View.SetTimeStamp(timeStamp); 
        } 
        private void OnSettingsEvtEntitySelection(SettingsTraceView.ResetEventArgs obj)
        {
            UpdatePlots();
        }
        #endregion

        #region Private
        private void UpdatePlots()
        {
            // Clears the old layout first, so that calling this again after a selection change
            // rebuilds the plots rather than adding to them.
            View.RemovePlots();
            List<int> entities = Settings.InputStream.Entities.GetIDs();
            // Sorting adds plots or traces in ascending entity order; for example, entities {7, 2,
            // 5} with 2 and 7 selected give plot 2, then plot 7.
            entities.Sort();
            switch (Settings.Mode)
            {
                case enMode.SinglePlot:
                    View.AddPlot(1, FastLine.enStyle.FastLineTimeSpan);
                    foreach (int entity in entities)
                    {
                        if (Settings.SelectedEntities.Contains(entity))
                        {
                            View.AddPlotTrace(1, entity);
                            // These plot-wide settings are set again for each selected entity, so
                            // the legend visibility and the tick of the last selected entity in
                            // sorted order are the ones kept.
                            View.GetPlot(1).LegendVisible = Settings.LegendVisible;
                            View.GetPlot(1).Traces.SetTraceLabel(entity, Settings.InputStream.Entities.GetItem(entity).Label);
                            View.GetPlot(1).Traces.SetTraceConversionFactor(entity, Settings.InputStream.Entities.GetItem(entity).ConversionFactor);
                            View.GetPlot(1).Settings.Tick = Settings.InputStream.Entities.GetItem(entity).Tick;
                            SetUnit(1, entity, Settings.InputStream.Entities.GetItem(entity).Unit);
                            if (AnnotationVisible)
                                View.GetPlot(1).Annotations.AddAnnotation(entity, Settings.InputStream.Entities.GetItem(entity).Label, AnnotationTool.enAnnotationPosition.LeftTop);
                        }
                    }
                    break;
                case enMode.MultiplePlots:
                    foreach (int entity in entities)
                    {
                        if (Settings.SelectedEntities.Contains(entity))
                        {
                            View.AddPlot(entity, FastLine.enStyle.FastLineTimeSpan);
                            View.AddPlotTrace(entity, entity);
                            View.GetPlot(entity).Traces.SetTraceLabel(entity, Settings.InputStream.Entities.GetItem(entity).Label);
                            View.GetPlot(entity).Traces.SetTraceConversionFactor(entity, Settings.InputStream.Entities.GetItem(entity).ConversionFactor);
                            View.GetPlot(entity).Settings.Tick = Settings.InputStream.Entities.GetItem(entity).Tick;
                            SetUnit(entity, entity, Settings.InputStream.Entities.GetItem(entity).Unit);
                            if (AnnotationVisible)
                                View.GetPlot(entity).Annotations.AddAnnotation(entity, Settings.InputStream.Entities.GetItem(entity).Label, AnnotationTool.enAnnotationPosition.LeftTop);
                        }
                    }
                    break;
            }
        }
        /// <summary>
        /// Copies the entity's unit as the signal unit and gives the y axis the same unit type with
        /// a fixed exponent: V becomes -6, ADC becomes -3 and MEA60_Readout becomes 0. For any
        /// other type, YAxesUnit is left unchanged.
        /// </summary>
        private void SetUnit(int plotID, int entity, Unit unit)
        {
            View.GetPlot(plotID).Settings.SignalUnit = new Unit(unit.Type, unit.Exponent);
            if (unit.Type == enUnit.V) 
                View.GetPlot(plotID).Settings.YAxesUnit = new Unit(unit.Type, -6); //uV
            else if (unit.Type == enUnit.ADC)
                View.GetPlot(plotID).Settings.YAxesUnit = new Unit(unit.Type, -3); //mADC
            else if (unit.Type == enUnit.MEA60_Readout)
                View.GetPlot(plotID).Settings.YAxesUnit = new Unit(unit.Type, 0); //MEA60_Readout
        }
        #endregion
    }
}
