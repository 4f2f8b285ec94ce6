/*
 * Holds trace view settings around one analog input stream and re-raises that stream's entity and
 * tick events. Whenever the stream is replaced, the handlers move from the old stream to the new
 * one. The selection is reset on each stream change and filtered to existing IDs on each entity
 * change, and every assignment to SelectedEntities raises EvtEntitySelection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Branelor.InstrumentBase;
using Branelor.DataStream;

namespace Branelor.TraceView
{
    public enum enMode { SinglePlot, MultiplePlots }

    public class SettingsTraceView : Settings
    {
        public event Action<ResetEventArgs> EvtRemoveInputStream;
        public event Action<ResetEventArgs> EvtEntitySelection;
        public event Action<InfoStreamBase.EntitiesEventArgs> EvtInputStreamEntities;
        public event Action EvtTick;

        const string name = "SettingsTraceView";
        const int writeVersion = 1;

        public InfoStreamAnalog InputStream { get; private set; }
        public enMode Mode { get; set; }
        public bool LegendVisible { get; set; }
        public long AverageInterval { get; set; }
        /// <summary>
        /// Read from the current InputStream on every call, so it always reflects the latest
        /// stream.
        /// </summary>
        public List<int> SelectableEntities { get { return InputStream.Entities.GetIDs(); } }
        public List<int> SelectedEntities 
        { 
            get { return selectedEntities; }
            // Raises EvtEntitySelection on every assignment, even when the list is unchanged;
            // during construction no handler is attached yet.
            set 
            {
                selectedEntities = value;
                if (EvtEntitySelection != null)
                    EvtEntitySelection(new ResetEventArgs(this));
            }
        }
        private List<int> selectedEntities = new List<int>();

        #region Construction
        public SettingsTraceView()
        {
            Mode = enMode.MultiplePlots;
            LegendVisible = false;
            AverageInterval = 0;

            InputStream = new InfoStreamAnalog();
            InputStream.EvtEntities += OnInputStreamEvtEntities;
            InputStream.EvtTick += OnInputStreamEvtTick;
            SelectedEntities = new List<int>();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Accepts only analog streams; any other type returns false and leaves stream and
        /// selection as they were. The old stream is unhooked first so that it no longer calls this
        /// object. The selection is reset after hooking, so EvtEntitySelection handlers already see
        /// the new stream.
        /// </summary>
        public bool SetInputStream(InfoStreamAnalog stream)
        {
            if (stream.StreamType == enStreamType.Analog)
            {
                InputStream.EvtEntities -= OnInputStreamEvtEntities;
                InputStream.EvtTick -= OnInputStreamEvtTick;
                InputStream = stream;
                InputStream.EvtEntities += OnInputStreamEvtEntities;
                InputStream.EvtTick += OnInputStreamEvtTick;
                SelectedEntities = new List<int>();
                return true;
            }
            else
                return false;
        }
        /// <summary>
        /// Puts an empty stream in place, so InputStream never becomes null. Handlers get
        /// EvtEntitySelection first, then EvtRemoveInputStream.
        /// </summary>
        public void RemoveInputStream()
        {
            InputStream.EvtEntities -= OnInputStreamEvtEntities;
            InputStream.EvtTick -= OnInputStreamEvtTick;
            InputStream = new InfoStreamAnalog();
            InputStream.EvtEntities += OnInputStreamEvtEntities;
            InputStream.EvtTick += OnInputStreamEvtTick;
            SelectedEntities = new List<int>();
            if (EvtRemoveInputStream != null)
                EvtRemoveInputStream(new ResetEventArgs(this));
        }
        #endregion

        #region Events
        private void OnInputStreamEvtTick()
        {
            if (EvtTick != null)
                EvtTick();
        }
        /// <summary>
        /// Keeps selected IDs that still exist, in their old order: selected [3, 5] with entities
        /// [1, 3] gives [3]. Because the list is always assigned, EvtEntitySelection fires before
        /// EvtInputStreamEntities.
        /// </summary>
        private void OnInputStreamEvtEntities(InfoStreamBase.EntitiesEventArgs obj)
        {
            List<int> selectedEntities = new List<int>();
            List<int> entities = InputStream.Entities.GetIDs();
            foreach (int selectedEntity in SelectedEntities)
            {
                if (entities.Contains(selectedEntity))
                    selectedEntities.Add(selectedEntity);
            }
            SelectedEntities = selectedEntities;
            if (EvtInputStreamEntities != null)
                EvtInputStreamEntities(obj);
        }
        #endregion

        #region EventsArgs
        /// <summary>
        /// Carries the settings object that raised the event.
        /// </summary>
        public class ResetEventArgs : EventArgs
        {
            public SettingsTraceView Settings { get; private set; }
            public ResetEventArgs(SettingsTraceView settings)
            {
                Settings = settings;
            }
        }
        #endregion
    }
}
