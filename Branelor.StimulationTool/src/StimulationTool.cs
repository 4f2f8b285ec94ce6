/*
 * Coordinates a stimulator set-up tool. It keeps one SettingsStimulator per stimulus ID in
 * Settings.Stimulators and wires the events of those stimulators and of the selection, definition,
 * overlay and settings views, re-raising them as its own events for the host. Grid actions enter
 * through the SelectionView handlers, change the stimulators' site lists, and leave through
 * NotifySelection, which raises EvtSelection and sends the grid a copy filtered to the displayed
 * electrodes, and through SetStimulusDefinitionState, which marks the stimuli that are complete.
 * Shared state includes the selected stimulus ID (-1 for none), the current headstage index, the
 * output mode, a run state per ID and a download-required flag per ID. The constructor builds
 * every view before InitializeGUI configures them; SetStimulator and SetLayout then fill in
 * stimulators and electrodes.
 */
using Branelor.InstrumentBase;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Branelor.StimulationTool
{
    /// <summary><include file="$(VisualOverhaulDoc)/StimulationToolPipeline.xml" path="StimulationTool/StimulationTool[@name='StimulationTool']/doc/*" /></summary>
    public class StimulationTool
    {
        #region -> Events & Enums

        /// <summary><include file="$(VisualOverhaulDoc)/StimulationToolPipeline.xml" path="StimulationTool/StimulationTool/Events/EvtSelection[@name='EvtSelection']/doc/*" /></summary>
        /// <example><include file="$(VisualOverhaulDoc)/StimulationToolPipeline.xml" path="StimulationTool/StimulationTool/Events/EvtSelection[@name='EvtSelection']/example" /></example>
        public event Action<SelectionEventArgs> EvtSelection;

        /// <summary><include file="$(VisualOverhaulDoc)/StimulationToolPipeline.xml" path="StimulationTool/StimulationTool/Events/EvtDownloadStimulus[@name='EvtDownloadStimulus']/doc/*" /></summary>
        /// <example><include file="$(VisualOverhaulDoc)/StimulationToolPipeline.xml" path="StimulationTool/StimulationTool/Events/EvtDownloadStimulus[@name='EvtDownloadStimulus']/example" /></example>
        public event Action<DownloadStimulusEventArgs> EvtDownloadStimulus;

        /// <summary><include file="$(VisualOverhaulDoc)/StimulationToolPipeline.xml" path="StimulationTool/StimulationTool/Events/EvtCommand[@name='EvtCommand']/doc/*" /></summary>
        /// <example><include file="$(VisualOverhaulDoc)/StimulationToolPipeline.xml" path="StimulationTool/StimulationTool/Events/EvtCommand[@name='EvtCommand']/example" /></example>
        public event Action<CommandEventArgs> EvtCommand;

        /// <summary><include file="$(VisualOverhaulDoc)/StimulationToolPipeline.xml" path="StimulationTool/StimulationTool/Events/EvtStimulus[@name='EvtStimulus']/doc/*" /></summary>
        /// <example><include file="$(VisualOverhaulDoc)/StimulationToolPipeline.xml" path="StimulationTool/StimulationTool/Events/EvtStimulus[@name='EvtStimulus']/example" /></example>
        public event Action<SettingsStimulator.StimulusEventArgs> EvtStimulus;

        /// <summary><include file="$(VisualOverhaulDoc)/StimulationToolPipeline.xml" path="StimulationTool/StimulationTool/Events/EvtMarkerPort[@name='EvtMarkerPort']/doc/*" /></summary>
        /// <example><include file="$(VisualOverhaulDoc)/StimulationToolPipeline.xml" path="StimulationTool/StimulationTool/Events/EvtMarkerPort[@name='EvtMarkerPort']/example" /></example>
        public event Action<SettingsStimulator.MarkerPortEventArgs> EvtMarkerPort;

        /// <summary><include file="$(VisualOverhaulDoc)/StimulationToolPipeline.xml" path="StimulationTool/StimulationTool/Events/EvtTriggerPort[@name='EvtTriggerPort']/doc/*" /></summary>
        /// <example><include file="$(VisualOverhaulDoc)/StimulationToolPipeline.xml" path="StimulationTool/StimulationTool/Events/EvtTriggerPort[@name='EvtTriggerPort']/example" /></example>
        public event Action<SettingsStimulator.TriggerPortEventArgs> EvtTriggerPort;

        /// <summary><include file="$(VisualOverhaulDoc)/StimulationToolPipeline.xml" path="StimulationTool/StimulationTool/Events/EvtFeedbackPort[@name='EvtFeedbackPort']/doc/*" /></summary>
        /// <example><include file="$(VisualOverhaulDoc)/StimulationToolPipeline.xml" path="StimulationTool/StimulationTool/Events/EvtFeedbackPort[@name='EvtFeedbackPort']/example" /></example>
        public event Action<SettingsStimulator.FeedbackPortEventArgs> EvtFeedbackPort;

        /// <summary><include file="$(VisualOverhaulDoc)/StimulationToolPipeline.xml" path="StimulationTool/StimulationTool/Events/EvtStartMode[@name='EvtStartMode']/doc/*" /></summary>
        /// <example><include file="$(VisualOverhaulDoc)/StimulationToolPipeline.xml" path="StimulationTool/StimulationTool/Events/EvtStartMode[@name='EvtStartMode']/example" /></example>
        public event Action<SettingsStimulator.StartModeEventArgs> EvtStartMode;

        /// <summary>Occurs if the corresponding property on one of the stimulator settings changes</summary>
        public event Action<ValueTuple<bool, int>> EvtExternalStimulationElectrode;

        ///<summary>Event is raised whenever something on the 'Selection'-UI is changed by the user</summary>
        public event Action<SelectionView.GuiStateChangedEventArgs> EvtSelectionGuiStateChanged;

        /// <summary><include file="$(VisualOverhaulDoc)/StimulationTool.xml" path="StimulationTool/StimulationTool[@name='StimulationTool']/EvtListModeCommand[@name='EvtListModeCommand']/doc/*" /></summary>
        /// <example><include file="$(VisualOverhaulDoc)/StimulationTool.xml" path="StimulationTool/StimulationTool[@name='StimulationTool']/EvtListModeCommand[@name='EvtListModeCommand']/example" /></example>
        public event Action<SelectionView.ListModeCommandArgs> EvtListModeCommand;

        /// <summary><include file="$(VisualOverhaulDoc)/StimulationToolPipeline.xml" path="StimulationTool/StimulationTool/Events/EvtStimulusSelection[@name='EvtStimulusSelection']/doc/*" /></summary>
        /// <example><include file="$(VisualOverhaulDoc)/StimulationToolPipeline.xml" path="StimulationTool/StimulationTool/Events/EvtStimulusSelection[@name='EvtStimulusSelection']/example" /></example>
        public event Action<StimulusSelectionEventArgs> EvtStimulusSelection;

        /// <summary>Arguments for the <see cref="EvtStimulusSelection"/> event which is fired whenever the selected stimulus changes</summary>
        public class StimulusSelectionEventArgs : EventArgs
        {
            /// <summary>
            /// -1 means no stimulus is selected; the tool builds these arguments only from its own
            /// selectedStimulusID.
            /// </summary>
            public int SelectedStimulusID { get; }

            /// <summary>
            /// Any negative ID gives an empty string and any other ID its decimal text, so ID 3
            /// gives "3" and ID -1 gives an empty string.
            /// </summary>
            public string SelectedStimulusName => SelectedStimulusID >= 0 ? SelectedStimulusID.ToString() : string.Empty;
            public StimulusSelectionEventArgs(int selectedStimulusID)
            {
                SelectedStimulusID = selectedStimulusID;
            }
        }

        /// <summary><include file="$(VisualOverhaulDoc)/StimulationToolPipeline.xml" path="StimulationTool/StimulationTool/Events/EvtSelection[@name='EvtSelection']/enumeration/*" /></summary>
        public class SelectionEventArgs : EventArgs
        {
            /// <summary><include file="$(VisualOverhaulDoc)/StimulationToolPipeline.xml" path="StimulationTool/StimulationTool/Events/EvtSelection[@name='EvtSelection']/enumeration[@name='Selection']/doc/*" /></summary>
            public ElectrodeSelection Selection { get; private set; }

            /// <summary><include file="$(VisualOverhaulDoc)/StimulationToolPipeline.xml" path="StimulationTool/StimulationTool/Events/EvtSelection[@name='EvtSelection']/enumeration[@name='ArtefactSuppression']/doc/*" /></summary>
            public Dictionary<int, SettingsStimulator.enArtefactSuppression> ArtefactSuppression { get; private set; }

            /// <summary>
            /// Carries the 'all' flag of NotifySelection: true when Selection covers every known
            /// stimulator, false when it covers only the stimulators of the current headstage.
            /// </summary>
            public bool AllElectrodes { get; }

            public SelectionEventArgs(ElectrodeSelection selection, Dictionary<int, SettingsStimulator.enArtefactSuppression> artefactSuppression, bool allElectrodes)
            {
                Selection = selection;
                ArtefactSuppression = artefactSuppression;
                AllElectrodes = allElectrodes;
            }
        }

        /// <summary><include file="$(VisualOverhaulDoc)/StimulationToolPipeline.xml" path="StimulationTool/StimulationTool/Events/EvtDownloadStimulus[@name='EvtDownloadStimulus']/enumeration/*" /></summary>
        public class DownloadStimulusEventArgs : EventArgs
        {
            /// <summary><include file="$(VisualOverhaulDoc)/StimulationToolPipeline.xml" path="StimulationTool/StimulationTool/Events/EvtDownloadStimulus[@name='EvtDownloadStimulus']/enumeration[@name='StimulusID']/doc/*" /></summary>
            public int StimulusID { get; }

            public DownloadStimulusEventArgs(int stimulusID)
            {
                StimulusID = stimulusID;
            }
        }

        /// <summary><include file="$(VisualOverhaulDoc)/StimulationToolPipeline.xml" path="StimulationTool/StimulationTool/Events/EvtCommand[@name='EvtCommand']/enumeration/*" /></summary>
        public class CommandEventArgs : EventArgs
        {
            /// <summary><include file="$(VisualOverhaulDoc)/StimulationToolPipeline.xml" path="StimulationTool/StimulationTool/Events/EvtCommand[@name='EvtCommand']/enumeration[@name='StimulusIDs']/doc/*" /></summary>
            public List<int> StimulusIDs { get; }

            /// <summary><include file="$(VisualOverhaulDoc)/StimulationToolPipeline.xml" path="StimulationTool/StimulationTool/Events/EvtCommand[@name='EvtCommand']/enumeration[@name='Command']/doc/*" /></summary>
            public enCommand Command { get; }

            /// <summary>
            /// The list reference is stored as given, so subscribers see the same list object that
            /// the selection view put into its own event arguments.
            /// </summary>
            public CommandEventArgs(List<int> stimulusIDs, enCommand command)
            {
                StimulusIDs = stimulusIDs;
                Command = command;
            }
        }

        /// <summary><include file="$(VisualOverhaulDoc)/StimulationToolPipeline.xml" path="StimulationTool/StimulationTool/Events/EvtCommand[@name='EvtCommand']/enumeration[@name='Command']/doc/*" /></summary>
        public enum enCommand
        {
            /// <summary><include file="$(VisualOverhaulDoc)/StimulationToolPipeline.xml" path="StimulationTool/StimulationTool/Events/EvtCommand[@name='EvtCommand']/enumeration[@name='Start']/doc/*" /></summary>
            Start,

            /// <summary><include file="$(VisualOverhaulDoc)/StimulationToolPipeline.xml" path="StimulationTool/StimulationTool/Events/EvtCommand[@name='EvtCommand']/enumeration[@name='Stop']/doc/*" /></summary>
            Stop,

            /// <summary><include file="$(VisualOverhaulDoc)/StimulationToolPipeline.xml" path="StimulationTool/StimulationTool/Events/EvtCommand[@name='EvtCommand']/enumeration[@name='NeedBackgroundImage']/doc/*" /></summary>
            NeedBackgroundImage
        }

        /// <summary><include file="$(VisualOverhaulDoc)/StimulationToolPipeline.xml" path="StimulationTool/ConfigStimulationTool[@name='StimulationTool']/enumeration[@name='State']/doc/*" /></summary>
        public enum enState
        {
            /// <summary><include file="$(VisualOverhaulDoc)/StimulationToolPipeline.xml" path="StimulationTool/ConfigStimulationTool[@name='StimulationTool']/enumeration[@name='Disconnected']/doc/*" /></summary>
            Disconnected,

            /// <summary><include file="$(VisualOverhaulDoc)/StimulationToolPipeline.xml" path="StimulationTool/ConfigStimulationTool[@name='StimulationTool']/enumeration[@name='Idle']/doc/*" /></summary>
            Idle,

            /// <summary><include file="$(VisualOverhaulDoc)/StimulationToolPipeline.xml" path="StimulationTool/ConfigStimulationTool[@name='StimulationTool']/enumeration[@name='Running']/doc/*" /></summary>
            Running
        }

        #endregion

        #region Private Fields
        /// <summary>
        /// Holds the modal definition dialog only while ShowDialog runs in the DefineStimulusDlg
        /// command; it is set back to null after each dialog closes.
        /// </summary>
        private DlgStimulusDefinition currentStimulusDefinitionDlg = null;
        /// <summary>
        /// Latest unrolled stimulus waveform per stimulus ID, stored or replaced by
        /// SetUnrolledStimulus.
        /// </summary>
        private readonly Dictionary<int, List<DataPoint>> unrolledStimuli = new Dictionary<int, List<DataPoint>>();
        /// <summary>
        /// Latest unrolled marker waveform per stimulus ID, stored or replaced by
        /// SetUnrolledMarker.
        /// </summary>
        private readonly Dictionary<int, List<DataPoint>> unrolledMarker = new Dictionary<int, List<DataPoint>>();
        /// <summary>
        /// Trace colour per stimulus ID, rebuilt from scratch by SetStimulatorColors. Lookups with
        /// selectedStimulusID assume the selected ID has an entry here, which AddStimulator and the
        /// reset handler provide.
        /// </summary>
        private readonly Dictionary<int, Color> stimulatorIDtoColor = new Dictionary<int, Color>();
        /// <summary>
        /// Palette indexed by a stimulator's position within its headstage; SetStimulatorColors
        /// gives blue to positions beyond these four entries.
        /// </summary>
        private readonly List<Color> availableColors = new List<Color>{Color.Green, Color.Blue, Color.Red, Color.FromArgb(255, 206, 0)};
        /// <summary>
        /// -1 means no stimulus is selected. Only the SelectStimulus command sets it, and many
        /// methods test it before they touch the definition view.
        /// </summary>
        private int selectedStimulusID = -1;
        /// <summary>
        /// Run state per known stimulus ID. AddStimulator and the reset handler seed Disconnected,
        /// and SetStimulatorState overwrites only keys already present.
        /// </summary>
        private readonly Dictionary<int, enState> currentStates = new Dictionary<int, enState>();

        /// <summary>
        /// Tool-wide output mode. The output-mode handler sets it, and GetArtefactSuppression
        /// overwrites it from the first stimulator whenever any stimulator exists.
        /// </summary>
        private enOutputMode outputMode;
        /// <summary>
        /// IDs of the electrodes in the current layout. NotifySelection filters the grid's copy of
        /// the selection by it, and single-ID site clearing passes it to RemoveSites.
        /// </summary>
        private readonly List<int> displayChannelIDs = new List<int>();
        /// <summary>
        /// updateStimulusForDisplays is raised around UpdateStimulus calls that only refresh
        /// displays, so OnSettingsStimulatorEvtStimulus leaves the download flag alone. The three
        /// *Allowed flags keep the last AllowUserInput values so that selecting a stimulus can
        /// reapply setupStgAllowed.
        /// </summary>
        private bool updateStimulusForDisplays, setupStgAllowed = true, startStgAllowed = true, stopStgAllowed = true;
        /// <summary>
        /// True while a stimulator's stimulus has changed since it was last downloaded. Stimulus
        /// events and the reset handler set it, SetDownloadState clears it, and
        /// GetRequiredIDsForDownload reads it.
        /// </summary>
        private readonly Dictionary<int, bool> downloadStimulusRequired = new Dictionary<int, bool>();

        /// <summary>
        /// Index of the headstage shown on the grid, set by SetLayout; GetStimulusIDsForHeadstage
        /// uses it to choose the IDs for every headstage-scoped operation.
        /// </summary>
        private int currentHeadstageIndex;
        /// <summary>
        /// Mirrors Settings.ListModeEnabled for EnableStartModeForListMode; SetListMode sets both
        /// together.
        /// </summary>
        private bool listMode;
        #endregion

        #region Public Fields & Properties
        /// <summary><include file="$(VisualOverhaulDoc)/StimulationToolPipeline.xml" path="StimulationTool/StimulationTool/Fields/Configuration[@name='Configuration']/doc/*" /></summary>
        public ConfigStimulationTool Configuration { get; private set; }

        /// <summary><include file="$(VisualOverhaulDoc)/StimulationToolPipeline.xml" path="StimulationTool/StimulationTool/Fields/Settings[@name='Settings']/doc/*" /></summary>
        public SettingsStimulationTool Settings { get; private set; }

        /// <summary><include file="$(VisualOverhaulDoc)/StimulationToolPipeline.xml" path="StimulationTool/StimulationTool/Fields/SelectionView[@name='SelectionView']/doc/*" /></summary>
        public SelectionView SelectionView { get; private set; }

        /// <summary><include file="$(VisualOverhaulDoc)/StimulationToolPipeline.xml" path="StimulationTool/StimulationTool/Fields/StimulusDefinitionView[@name='StimulusDefinitionView']/doc/*" /></summary>
        public StimulusDefinitionView StimulusDefinitionView { get; private set; }

        /// <summary><include file="$(VisualOverhaulDoc)/StimulationToolPipeline.xml" path="StimulationTool/StimulationTool/Fields/StimulusOverlayView[@name='StimulusOverlayView']/doc/*" /></summary>
        public StimulusOverlayView StimulusOverlayView { get; private set; }

        /// <summary><include file="$(VisualOverhaulDoc)/StimulationToolPipeline.xml" path="StimulationTool/StimulationTool/Fields/StimulusOverlayView[@name='SettingsView']/doc/*" /></summary>
        public SettingsView SettingsView { get; private set; }
        #endregion

        #region Fields

        /// <summary><include file="$(VisualOverhaulDoc)/StimulationToolPipeline.xml" path="StimulationTool/StimulationTool/Fields/StimulationTool[@name='StimulationTool(ConfigStimulationTool configuration)']/doc/*" /></summary>
        public StimulationTool(ConfigStimulationTool configuration)
        {
            // The configuration object is kept by reference, so later setters such as
            // UpdateNumberOfStimulatorsPerHeadstage change the caller's object as well.
            Configuration = configuration;
            Settings = new SettingsStimulationTool();
            // A full reset is bracketed by these two handlers: the first detaches the
            // per-stimulator handlers and the second reattaches them and rebuilds all derived
            // state.
            Settings.EvtResetStarting += OnSettingsEvtResetStarting;
            Settings.EvtResetFinished += OnSettingsEvtResetFinished;

            // UpdateSelectables acts only when stimulators exist, so here it applies the
            // configured port and start-mode lists only to stimulators already present in the new
            // settings.
            UpdateSelectables();

            // The selection view receives the settings' list-mode data object; SetLayout later
            // clears that object in place and the reset handler assigns it to the view again.
            SelectionView = new SelectionView(
                configuration.NumberOfStimulators,
                configuration.OffsetOfFirstStimulus,
                Settings.ListModeData);

            // These subscriptions are how grid clicks become changes to stimulator sites,
            // suppression, output mode and outgoing events; each handler is defined further down.
            SelectionView.EvtSelection += OnSelectionViewEvtSelection;
            SelectionView.EvtSwitchSelection += OnSelectionViewEvtSwitchSelection;
            SelectionView.EvtArtefactSuppression += OnSelectionViewEvtArtefactSuppression;
            SelectionView.EvtControl += OnSelectionViewEvtControl;
            SelectionView.EvtOutputModeChanged += OnSelectionViewEvtOutputModeChanged;
            SelectionView.EvtGuiStateChanged += SelectionView_EvtGuiStateChanged;
            SelectionView.EvtExternaStimulationEnabled += SelectionView_EvtExternaStimulationEnabled;
            SelectionView.EvtListModeCommand += SelectionView_EvtListModeCommand;
            // Copies the configuration into SelectionView.Settings; it needs the view to exist and
            // runs before InitializeGUI builds the view's GUI.
            SetSelectionViewSettings();

            // The definition view starts with a placeholder stimulator with ID -1, the same kind
            // of placeholder shown later whenever nothing is selected.
            StimulusDefinitionView = new StimulusDefinitionView(
                new SettingsStimulator(-1));
            // Only the Download command from this view is acted on; every other command falls
            // through the switch of the handler.
            StimulusDefinitionView.EvtControl += OnStimulusDefinitionViewEvtControl;

            // The overlay must exist before any stimulator is added, because AddStimulator calls
            // SetStimulatorColors, which pushes trace colours to this view.
            StimulusOverlayView = new StimulusOverlayView();

            // The settings view is taken from the selection view rather than created here, so both
            // refer to one instance.
            SettingsView = SelectionView.StgSettingsView;
            SettingsView.EvtExperimentStrictnessSettingsChanged += OnSettingsViewEvtExperimentStrictnessSettingsChanged;

            // Runs last because it configures all four views created above.
            InitializeGUI();
        }

        #endregion
        #region GUI event routines

        /// <summary>
        /// Replaces every stimulator's sites with those of a list-mode pattern. All sites are
        /// cleared first, then only the current headstage's stimulus IDs are refilled from the
        /// pattern's selection keyed by stimulus ID. Each of those IDs needs an entry in the
        /// pattern and a stimulator in Settings, because both are read with the indexer.
        /// </summary>
        private void OnSelectionViewEvtSwitchSelection(ListModePattern lmp)
        {
            foreach (var settingsStimulator in Settings.Stimulators.Values)
            {
                settingsStimulator.RemoveSites();
            }

            foreach (var stimulusId in GetStimulusIDsForHeadstage(currentHeadstageIndex))
            {
                Settings.Stimulators[stimulusId].AddSites(lmp.Sites.Selection[stimulusId], Configuration.NumberOfStimulatorGroups > 1);
            }

            // Reports only the current headstage's stimulators, and raises EvtSelection.
            NotifySelection(false);
        }

        /// <summary>
        /// Forwards the three known list-mode commands unchanged. Any other value throws, so a
        /// command added to SelectionView's enumeration also needs a case here.
        /// </summary>
        private void SelectionView_EvtListModeCommand(SelectionView.ListModeCommandArgs args)
        {
            switch (args.ListModeCommand)
            {
                case SelectionView.EnListModeCommand.PatternIndexChanged:
                case SelectionView.EnListModeCommand.Download:
                case SelectionView.EnListModeCommand.Restart:
                    EvtListModeCommand?.Invoke(args);
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary><include file="$(VisualOverhaulDoc)/StimulationToolPipeline.xml" path="StimulationTool/StimulationTool/Methods/UpdateNumberOfStimulatorsPerHeadstage[@name='UpdateNumberOfStimulatorsPerHeadstage']/doc/*" /></summary>
        public void UpdateNumberOfStimulatorsPerHeadstage(int numStimulatorsPerHeadstage, int offsetOfFirstStimulus, int numberOfStimulatorButtonsPerHeadstage)
        {
            // Configuration and the selection view's settings receive the same three values before
            // the view lays itself out again.
            Configuration.NumberOfStimulatorsPerHeadstage = numStimulatorsPerHeadstage;
            Configuration.OffsetOfFirstStimulus = offsetOfFirstStimulus;
            Configuration.NumberOfStimulatorButtonsPerHeadstage = numberOfStimulatorButtonsPerHeadstage;
            SelectionView.Settings.NumberOfStimulatorsPerHeadstage = Configuration.NumberOfStimulatorsPerHeadstage;
            SelectionView.Settings.OffsetOfFirstStimulus = offsetOfFirstStimulus;
            SelectionView.Settings.NumberOfStimulatorButtonsPerHeadstage = numberOfStimulatorButtonsPerHeadstage;
            SelectionView.UpdateNumberOfStimulatorsPerHeadstage();
            // Colours are recomputed because SetStimulatorColors cycles its palette by the
            // per-headstage count that just changed.
            SetStimulatorColors();
        }

        /// <summary><include file="$(VisualOverhaulDoc)/StimulationToolPipeline.xml" path="StimulationTool/StimulationTool/Methods/SetExternalStimulationEnabled[@name='SetExternalStimulationEnabled']/doc/*" /></summary>
        public void SetExternalStimulationEnabled(int stimIndex, bool enabled)
        {
            // The flag goes to the given stimulator; the selection-view widget is updated only
            // while some stimulus is selected (ID not -1).
            Settings.Stimulators[stimIndex].ExternalStimulationElectrodeEnabled = enabled;
            if (selectedStimulusID != -1)
                //External stim only widget enabled in selectionview for one selected stimulus
                SelectionView.SetExternalStimulationEnabled(enabled);
        }

        /// <summary>Adjusts the selected stimulator settings and propagates its' notification</summary>
        private void SelectionView_EvtExternaStimulationEnabled(bool enabled)
        {
            // Applies the grid's external-electrode toggle to the selected stimulator, then
            // OnEvtExternalStimulationElectrode recomputes the definition state and raises the
            // (enabled, ID) pair.
            Settings.Stimulators[selectedStimulusID].ExternalStimulationElectrodeEnabled = enabled;
            OnEvtExternalStimulationElectrode((enabled, selectedStimulusID));
        }


        private void SelectionView_EvtGuiStateChanged(SelectionView.GuiStateChangedEventArgs obj)
        {
            // Passes the selection view's GUI state change to subscribers through the overridable
            // raiser.
            OnEvtSelectionGuiStateChanged(obj);
        }

        #endregion

        #region Setters
        /// <summary><include file="$(VisualOverhaulDoc)/StimulationToolPipeline.xml" path="StimulationTool/StimulationTool/Methods/RemoveStimulators[@name='RemoveStimulators']/doc/*" /></summary>
        public void RemoveStimulators()
        {
            // Handlers are detached before the collection is cleared, so the removed
            // SettingsStimulator objects no longer call back into this tool.
            foreach (var key in Settings.Stimulators.Keys)
            {
                Settings.Stimulators[key].EvtResetFinished -= OnSettingsStimulatorEvtResetFinished;
                Settings.Stimulators[key].EvtStimulus -= OnSettingsStimulatorEvtStimulus;
                Settings.Stimulators[key].EvtMarkerPort -= OnSettingsStimulatorEvtMarkerPort;
                Settings.Stimulators[key].EvtTriggerPort -= OnSettingsStimulatorEvtTriggerPort;
                Settings.Stimulators[key].EvtFeedbackPort -= OnSettingsStimulatorEvtFeedbackPort;
                Settings.Stimulators[key].EvtStartMode -= OnSettingsStimulatorEvtStartMode;
            }
            Settings.Stimulators.Clear();
        }

        /// <summary><include file="$(VisualOverhaulDoc)/StimulationToolPipeline.xml" path="StimulationTool/StimulationTool/Methods/SetStimulator[@name='SetStimulator(int id, long tick, int range, int resolution)']/doc/*" /></summary>
        public void SetStimulator(int id, long tick, int range, int resolution)
        {
            // New and existing stimulators take the artefact suppression of the first stimulator
            // in the collection, and None if the collection is empty. Example: if stimulator 1
            // uses Blanking and SetStimulator(2, ...) adds stimulator 2, stimulator 2 also gets
            // Blanking.
            var artefactSuppression = SettingsStimulator.enArtefactSuppression.None;

            if (Settings.Stimulators.Values.Count > 0)
            {
                artefactSuppression = Settings.Stimulators.Values.First().ArtefactSuppression;
            }

            // AddStimulator subscribes to the new stimulator's events, seeds Disconnected with no
            // pending download, and recomputes colours.
            if (!Settings.Stimulators.ContainsKey(id))
            {
                AddStimulator(id);
            }

            AdaptStimulatorSettingsToConfiguration(Settings.Stimulators[id]);

            // The output mode comes from the tool's current mode; tick, range and resolution come
            // from the caller.
            Settings.Stimulators[id].ArtefactSuppression = artefactSuppression;
            Settings.Stimulators[id].OutputMode = outputMode;
            Settings.Stimulators[id].Tick = tick;
            Settings.Stimulators[id].Range = range;
            Settings.Stimulators[id].Resolution = resolution;
            // -1 means no marker port. Resetting it here keeps this stimulator out of the
            // "Incorrect MarkerPortID" check in the UpdateSelectables call that follows, because
            // that check skips -1.
            Settings.Stimulators[id].MarkerPortID = -1;
            // Recomputes the marker, start-mode, trigger and feedback choices of every stimulator
            // now that the set may have changed.
            UpdateSelectables();
        }

        /// <summary><include file="$(VisualOverhaulDoc)/StimulationToolPipeline.xml" path="StimulationTool/StimulationTool/Methods/SetStimulator[@name='SetStimulator(SettingsStimulator settingsStimulator)']/doc/*" /></summary>
        public void SetStimulator(SettingsStimulator settingsStimulator)
        {
            // Uses the same rule as the other overload: the suppression taken from the first
            // existing stimulator replaces the suppression copied from the argument.
            var artefactSuppression = SettingsStimulator.enArtefactSuppression.None;

            if (Settings.Stimulators.Values.Count > 0)
            {
                artefactSuppression = Settings.Stimulators.Values.First().ArtefactSuppression;
            }

            if (!Settings.Stimulators.ContainsKey(settingsStimulator.StimulusID))
            {
                AddStimulator(settingsStimulator.StimulusID);
            }
            // The dictionary entry is not replaced, so the instance that AddStimulator subscribed
            // to stays in place and receives the copied values.
            Settings.Stimulators[settingsStimulator.StimulusID].CopySettingsFrom(settingsStimulator);
            Settings.Stimulators[settingsStimulator.StimulusID].ArtefactSuppression = artefactSuppression;
            // Runs after the copy, so the configuration's restriction and protocol win over any
            // values copied from the argument.
            AdaptStimulatorSettingsToConfiguration(Settings.Stimulators[settingsStimulator.StimulusID]);
            UpdateSelectables();
        }

        /// <summary><include file="$(VisualOverhaulDoc)/StimulationToolPipeline.xml" path="StimulationTool/StimulationTool/Methods/ClearStimulatorStimuli[@name='ClearStimulatorStimuli']/doc/*" /></summary>
        public void ClearStimulatorStimuli()
        {
            // Removes primitives and sites from every stimulator, clears the grid, reports the
            // empty selection for all stimulators through EvtSelection, and marks every stimulus
            // as undefined.
            foreach (var settings in Settings.Stimulators.Values)
            {
                settings.RemovePrimitives();
                settings.RemoveSites();
            }
            SelectionView.ClearSelection();
            NotifySelection(true);
            SetStimulusDefinitionState();
        }

        private void AddStimulator(int stimulusID)
        {
            // Configuration is applied before the handlers are attached and before the instance is
            // stored.
            var s = new SettingsStimulator(stimulusID);
            AdaptStimulatorSettingsToConfiguration(s);

            s.EvtResetFinished += OnSettingsStimulatorEvtResetFinished;
            s.EvtStimulus += OnSettingsStimulatorEvtStimulus;
            s.EvtMarkerPort += OnSettingsStimulatorEvtMarkerPort;
            s.EvtTriggerPort += OnSettingsStimulatorEvtTriggerPort;
            s.EvtFeedbackPort += OnSettingsStimulatorEvtFeedbackPort;
            s.EvtStartMode += OnSettingsStimulatorEvtStartMode;
            // Add throws on a duplicate ID, so both callers check ContainsKey first.
            Settings.Stimulators.Add(stimulusID, s);
            // The indexer is used rather than Add, so a state or flag left from an earlier
            // stimulator with the same ID is overwritten instead of throwing.
            currentStates[stimulusID] = enState.Disconnected;
            downloadStimulusRequired[stimulusID] = false;
            // The stimulator set changed, so every colour position is recomputed.
            SetStimulatorColors();
        }

        /// <summary>
        /// Colours each stimulator by its position in the collection modulo the per-headstage
        /// count, so the same palette repeats on every headstage. Example: 4 per headstage and IDs
        /// 1 to 8 in collection order give green to 1 and 5, blue to 2 and 6, red to 3 and 7, and
        /// the fourth palette colour to 4 and 8. When individual colours are disabled, or the
        /// position is beyond the palette, the colour is blue.
        /// </summary>
        private void SetStimulatorColors()
        {
            // Cleared first, because Add below throws on a key that is already present.
            stimulatorIDtoColor.Clear();
            var colorsLocal = new List<Color>(availableColors);
            var index = 0;
            foreach (var stimulusID in Settings.Stimulators.Keys.ToList())
            {
                var stimIndex = index % Configuration.NumberOfStimulatorsPerHeadstage;
                if (Configuration.UseIndividualStimulusColorsInDefinitionViewDisplays && colorsLocal.Count > stimIndex)
                {
                    stimulatorIDtoColor.Add(stimulusID, colorsLocal[stimIndex]);
                }
                else
                {
                    stimulatorIDtoColor.Add(stimulusID, Color.Blue);
                }

                index++;
            }

            // The overlay receives the whole map each time, including IDs of other headstages.
            StimulusOverlayView.SetTraceColors(stimulatorIDtoColor);
        }

        /// <summary><include file="$(VisualOverhaulDoc)/StimulationToolPipeline.xml" path="StimulationTool/StimulationTool/Methods/GetStimulationToolColors[@name='GetStimulationToolColors']/doc/*" /></summary>
        public Dictionary<int, (byte A, byte R, byte G, byte B)> GetStimulationToolColors()
        {
            // Returns a new dictionary of byte tuples, so later colour recomputations do not
            // change what the caller holds.
            return stimulatorIDtoColor.ToDictionary(entry => entry.Key, entry => (entry.Value.A, entry.Value.R, entry.Value.G, entry.Value.B));
        }

        /// <summary>
        /// Rebuilds the overlay traces for the current headstage. The headstage's possible IDs are
        /// reduced to those with a stimulator, so a slot with no stimulator gets no trace.
        /// </summary>
        private void AddAvailableOverlayTraces()
        {
            StimulusOverlayView.RemoveTraces();
            var stimulusIDsForHeadstage = GetStimulusIDsForHeadstage(currentHeadstageIndex);
            var availableIds = new List<int>();

            foreach (var id in stimulusIDsForHeadstage)
            {
                if (Settings.Stimulators.ContainsKey(id))
                {
                    availableIds.Add(id);
                }
            }
            StimulusOverlayView.AddTraces(availableIds);
        }

        /// <summary>
        /// Gives the consecutive 1-based stimulus IDs of one headstage, from offset + index ×
        /// perHeadstage + 1 to offset + (index + 1) × perHeadstage. Example: offset 0, 4 per
        /// headstage and index 1 give 5, 6, 7, 8. Only the group equal to the index adds IDs, so an
        /// index at or beyond NumberOfStimulatorGroups gives an empty list.
        /// </summary>
        private List<int> GetStimulusIDsForHeadstage(int currentArrayIndex)
        {
            var result = new List<int>();
            for (var i = 0; i < Configuration.NumberOfStimulatorGroups; i++)
            {
                for (var j = 0; j < Configuration.NumberOfStimulatorsPerHeadstage; j++)
                {
                    if (i == currentArrayIndex)
                        result.Add(Configuration.OffsetOfFirstStimulus + i * Configuration.NumberOfStimulatorsPerHeadstage + j + 1);
                }
            }
            return result;
        }
        #endregion
        #region Public Methods (incl. Setters)

        /// <summary><include file="$(VisualOverhaulDoc)/StimulationToolPipeline.xml" path="StimulationTool/StimulationTool/Methods/SetOutputCapabilities[@name='SetOutputCapabilities']/doc/*" /></summary>
        public void SetOutputCapabilities(int currentRange, int currentResolution, int voltageRange, int voltageResolution)
        {
            var capabilitiesChanged = false;
            // Each stimulator gets the range and resolution of the tool's current output mode; in
            // any other mode its values are left as they are.
            foreach (var settings in Settings.Stimulators.Values)
            {
                if (outputMode == enOutputMode.Current)
                {
                    //settings not within stimulator range; capabilities have been changed
                    if (!settings.IsWithinRange(currentRange))
                    {
                        capabilitiesChanged = true;
                    }
                }
                else if (outputMode == enOutputMode.Voltage && !settings.IsWithinRange(voltageRange))
                {
                    capabilitiesChanged = true;
                }

                if (outputMode == enOutputMode.Current)
                {
                    settings.Range = currentRange;
                    settings.Resolution = currentResolution;
                }
                else if (outputMode == enOutputMode.Voltage)
                {
                    settings.Range = voltageRange;
                    settings.Resolution = voltageResolution;
                }
            }
            // Both capability pairs are stored whatever the mode, so the output-mode handler can
            // later move the stimulators to the other pair.
            Settings.CurrentRange = currentRange;
            Settings.CurrentResolution = currentResolution;

            Settings.VoltageRange = voltageRange;
            Settings.VoltageResolution = voltageResolution;
        }

        #region List Mode
        /// <summary>
        /// Sends the flag to the field, to the persisted settings and to both views, and decides
        /// again whether the start mode may be edited.
        /// </summary>
        public void SetListMode(bool enabled)
        {
            listMode = enabled;
			Settings.ListModeEnabled = enabled;
            EnableStartModeForListMode();
            SelectionView.SetListModeActive(enabled);
            StimulusDefinitionView.SetListModeActive(enabled);
        }

        /// <summary>
        /// Passed straight to the selection view, which owns the list-mode controls.
        /// </summary>
        public void ResetListModeAfterDeviceArrival()
        {
            SelectionView.ResetListModeAfterDeviceArrival();
        }

        /// <summary>
        /// Only the grid's list-mode indicator is updated; the stimulators are not touched.
        /// </summary>
        public void UpdateListModeCurrentPatternIndex(int index)
        {
            SelectionView.UpdateListModeCurrentPatternIndex(index);
        }

        /// <summary>
        /// Outside list mode the start mode can always be edited; inside list mode the result
        /// depends on the selected stimulus ID.
        /// </summary>
        private void EnableStartModeForListMode()
        {
            if (listMode)
            {
                if (selectedStimulusID != 1)
                {
                    StimulusDefinitionView.SetStartModeEnabled(false);
                }
                else
                {
                    StimulusDefinitionView.SetStartModeEnabled(true);
                }
            }
            else
            {
                StimulusDefinitionView.SetStartModeEnabled(true);
            }
        }
        #endregion

        /// <summary>
        /// After one stimulator resets, the configuration fields are applied again, every
        /// stimulator's selection is reported with EvtSelection, and the definition state is
        /// recomputed.
        /// </summary>
        private void OnSettingsStimulatorEvtResetFinished(SettingsStimulator settings)
        {
            AdaptStimulatorSettingsToConfiguration(settings);
            NotifySelection(true);
            SetStimulusDefinitionState();
        }

        /// <summary>
        /// Does nothing when there are no stimulators; every SetStimulator call runs it again, so
        /// the configured lists reach stimulators added later.
        /// </summary>
        private void UpdateSelectables()
        {
            if (Settings.Stimulators.Count > 0)
            {
                // Marker ports come first. SetSelectableMarkerPortIDs may also refresh the
                // definition view for the selected stimulus.
                SetSelectableMarkerPortIDs(Configuration.SelectableMarkerPortIDs);
                SetSelectableStartModes(Configuration.SelectableStartModes);
                SetSelectableTriggerPortIDs(Configuration.SelectableDigitalInputBits);
                SetSelectableFeedbackPortIDs(Configuration.SelectableFeedbackPortIDs);
            }
        }

        /// <summary><include file="$(VisualOverhaulDoc)/StimulationToolPipeline.xml" path="StimulationTool/StimulationTool/Methods/SetDataAcquisitionTick[@name='SetDataAcquisitionTick']/doc/*" /></summary>
        public void SetDataAcquisitionTick(long dataAcquisitionTick)
        {
            // Only stimulators that exist now receive the tick; stimulators added afterwards keep
            // whatever SettingsStimulator gives them.
            foreach (var settings in Settings.Stimulators.Values)
            {
                settings.DataAcquisitionTick = dataAcquisitionTick;
            }
        }

        /// <summary><include file="$(VisualOverhaulDoc)/StimulationToolPipeline.xml" path="StimulationTool/StimulationTool/Methods/SetPathToStimulusFile[@name='SetPathToStimulusFile']/doc/*" /></summary>
        public void SetPathToStimulusFiles(string pathToStimulusFiles)
        {
            // The path is stored in the configuration and copied to both views so they read the
            // same location.
            Configuration.PathToStimulusPatternFiles = pathToStimulusFiles;
            StimulusDefinitionView.PathToStimulusPatternFiles = Configuration.PathToStimulusPatternFiles;
            SelectionView.PathToStimulusPatternFiles = Configuration.PathToStimulusPatternFiles;
        }

        /// <summary><include file="$(VisualOverhaulDoc)/StimulationToolPipeline.xml" path="StimulationTool/StimulationTool/Methods/SetSelectableMarkerPortIDs[@name='SetSelectableMarkerPortIDs']/doc/*" /></summary>
        public void SetSelectableMarkerPortIDs(List<int> markerPortIDs)
        {
            // Marker ports are exclusive: each stimulator may choose the ports no other stimulator
            // holds, plus its own. The configuration keeps its own copy of the list, so later
            // changes to the caller's list do not alter it.
            Configuration.SelectableMarkerPortIDs = new List<int>(markerPortIDs);

            // Free ports are the new list minus every port currently held; a held -1 or a port
            // missing from the list removes nothing. Example: ports [1,2,3] with A holding 2 and B
            // holding -1 leave [1,3].
            var availalbleMarkerPorts = new List<int>(markerPortIDs);
            foreach (var settings in Settings.Stimulators.Values)
            {
                if (availalbleMarkerPorts.Contains(settings.MarkerPortID))
                {
                    availalbleMarkerPorts.Remove(settings.MarkerPortID);
                }
            }

            // Continuing the example, A receives [1,3] plus its own 2, sorted to [1,2,3], and B
            // receives [1,3] because -1 is not in the new list.
            foreach (var settings in Settings.Stimulators.Values)
            {
                var portIDsForCurrentStg = new List<int>(availalbleMarkerPorts);

                if (markerPortIDs.Contains(settings.MarkerPortID))
                {
                    portIDsForCurrentStg.Add(settings.MarkerPortID);
                    portIDsForCurrentStg.Sort();
                }
                settings.SelectableMarkerPortIDs = portIDsForCurrentStg;
            }

            //cross-check assigned MarkerPortIDs with new available ports
            foreach (var settings in Settings.Stimulators.Values)
            {
                // A held port that is no longer offered (and is not -1) shows a message and moves
                // the stimulator to its first selectable port, or to -1 when none remain. Example:
                // ports change from [1,2] to [3] while A holds 2; A's list is [3], so A is moved
                // to 3.
                if (!settings.SelectableMarkerPortIDs.Contains(settings.MarkerPortID) && settings.MarkerPortID != -1)
                {
                    MessageBox.Show("Incorrect MarkerPortID. Please reset value.");
                    if (settings.SelectableMarkerPortIDs.Count > 0)
                    {
                        settings.MarkerPortID = settings.SelectableMarkerPortIDs[0];
                    }
                    else
                    {
                        settings.MarkerPortID = -1;
                    }
                }
            }

            // The definition view is refreshed only when the selected ID is a known stimulator,
            // and a colour entry for that ID is then required.
            if (Settings.Stimulators.ContainsKey(selectedStimulusID))
            {
                StimulusDefinitionView.UpdateSettings(Settings.Stimulators[selectedStimulusID], stimulatorIDtoColor[selectedStimulusID]);
            }
        }

        /// <summary>Method allows setting of selected marker port id for individual stimulators as needed, e.g. through cmd line call</summary>
        public void SetSelectedMarkerPortID(int stimulatorID, int markerPortID)
        {
            // Unknown IDs are ignored; the port is set as given, without checking it against the
            // stimulator's selectable list.
            if (Settings.Stimulators.ContainsKey(stimulatorID))
            {
                Settings.Stimulators[stimulatorID].MarkerPortID = markerPortID;
                if (stimulatorID == selectedStimulusID)
                {
                    StimulusDefinitionView.UpdateSettings(Settings.Stimulators[stimulatorID], stimulatorIDtoColor[stimulatorID]);
                }
            }
        }

        /// <summary>
        /// Trigger ports are shared: every stimulator gets its own copy of the full list, and a
        /// port no longer offered becomes -1.
        /// </summary>
        private void SetSelectableTriggerPortIDs(List<int> triggerPortIDs)
        {
            foreach (var settings in Settings.Stimulators.Values)
            {
                settings.SelectableTriggerPortIDs = new List<int>(triggerPortIDs);
                if (!triggerPortIDs.Contains(settings.TriggerPortID))
                {
                    settings.TriggerPortID = -1;
                }
            }
        }

        /// <summary>
        /// Feedback ports follow the same shared rule as trigger ports: a full copy each, and -1
        /// for a port that is no longer offered.
        /// </summary>
        private void SetSelectableFeedbackPortIDs(List<int> feedbackPortIDs)
        {
            foreach (var settings in Settings.Stimulators.Values)
            {
                settings.SelectableFeedbackPortIDs = new List<int>(feedbackPortIDs);
                if (!feedbackPortIDs.Contains(settings.FeedbackPortID))
                {
                    settings.FeedbackPortID = -1;
                }
            }
        }

        /// <summary>
        /// A start mode that is no longer offered falls back to Manual when Manual is offered,
        /// otherwise to the first offered mode. With an empty list the stimulator keeps its current
        /// mode.
        /// </summary>
        private void SetSelectableStartModes(List<SettingsStimulator.enStartMode> startModes)
        {
            foreach (var settings in Settings.Stimulators.Values)
            {
                settings.SetSelectableStartModes(startModes);
                if (!startModes.Contains(settings.StartMode))
                {
                    if (startModes.Contains(SettingsStimulator.enStartMode.Manual))
                    {
                        settings.StartMode = SettingsStimulator.enStartMode.Manual;
                    }
                    else if (startModes.Count > 0)
                    {
                        settings.StartMode = startModes[0];
                    }
                }
            }
        }


        /// <summary>
        /// Sends the configuration's palette, visibility, colours, line widths, paths and toolbar
        /// positions to the views. The constructor calls it while selectedStimulusID is still -1,
        /// so user input on the definition view starts disabled.
        /// </summary>
        private void InitializeGUI()
        {
            StimulusDefinitionView.InitializePalettePanel(Configuration.SupportedPrimitives);
            StimulusDefinitionView.ShowMarkerPort(Configuration.ShowMarkerPort);
            StimulusDefinitionView.ShowToolStripUIStartStimulusMode(Configuration.ShowDlgStimulusDefinitionStartStimulusMode);
            StimulusDefinitionView.AllowUserInput(selectedStimulusID >= 0);
            StimulusDefinitionView.SetColorScheme(Configuration.ColorPanel, Configuration.ColorToolBar, Configuration.ColorDisplayBackground, Configuration.ColorDisplayForeground, Configuration.ShowDisplayGrid);
            StimulusDefinitionView.LineWidthPrimitive = Configuration.LineWidthPrimitive;
            StimulusDefinitionView.LineWidthStimulus = Configuration.LineWidthSeriesStimulus;
            StimulusDefinitionView.LineWidthSync = Configuration.LineWidthSeriesMarker;
            StimulusDefinitionView.PathToStimulusPatternFiles = Configuration.PathToStimulusPatternFiles;
            SelectionView.PathToStimulusPatternFiles = Configuration.PathToStimulusPatternFiles;

            // A dock position with no matching case leaves the definition view's toolbar where it
            // is.
            switch (Configuration.DockPositionStimulusDefinitionViewToolBar)
            {
                case ConfigStimulationTool.EnDockPosition.Bottom:
                    StimulusDefinitionView.SetToolStripPosition(DockStyle.Bottom);
                    break;
                case ConfigStimulationTool.EnDockPosition.Top:
                    StimulusDefinitionView.SetToolStripPosition(DockStyle.Top);
                    break;
                case ConfigStimulationTool.EnDockPosition.Left:
                    StimulusDefinitionView.SetToolStripPosition(DockStyle.Left);
                    break;
                case ConfigStimulationTool.EnDockPosition.Right:
                    StimulusDefinitionView.SetToolStripPosition(DockStyle.Right);
                    break;
            }

            StimulusOverlayView.SetColorScheme(Configuration.ColorDisplayBackground, Configuration.ColorDisplayForeground,
                Configuration.ShowDisplayGrid);
            StimulusOverlayView.LineWidth = Configuration.LineWidthSeriesOverlay;

            SelectionView.InitializeGUI();
            // Returns DedicatedAndBlanking when no stimulator exists. Otherwise it also refreshes
            // outputMode from the first stimulator, which is why the output-mode test comes after
            // it.
            var artefactSuppression = GetArtefactSuppression(-1);
            if (outputMode == enOutputMode.Current)
            {
                // Dedicated electrodes are not offered in Current mode; the output-mode handler
                // sets this flag again on every mode change.
                SelectionView.DedicatedElectrodesAllowed = false;
            }

            SettingsView.SetArtefactSuppression(
                artefactSuppression);
            SettingsView.SetOutputMode(outputMode);

            // The settings view shows the stored strictness; its change event writes the value
            // back through OnSettingsViewEvtExperimentStrictnessSettingsChanged.
            SettingsView.SetExperimentStrictness(Settings.BlockUserInputWhileRecording);

            // Uses the same mapping as the definition view's toolbar; an unmatched value leaves
            // the grid toolbar where it is.
            switch (Configuration.DockPositionElectrodeSelectionViewToolBar)
            {
                case ConfigStimulationTool.EnDockPosition.Bottom:
                    SelectionView.SetToolStripPosition(DockStyle.Bottom);
                    break;
                case ConfigStimulationTool.EnDockPosition.Top:
                    SelectionView.SetToolStripPosition(DockStyle.Top);
                    break;
                case ConfigStimulationTool.EnDockPosition.Left:
                    SelectionView.SetToolStripPosition(DockStyle.Left);
                    break;
                case ConfigStimulationTool.EnDockPosition.Right:
                    SelectionView.SetToolStripPosition(DockStyle.Right);
                    break;
            }

            StimulusDefinitionView.SetDigitalIOLabels(Configuration.DigitalInputLabel,
                Configuration.DigitalOutputLabel, Configuration.FeedbackLabel);

            // With download-and-start configured, the grid combines the two actions; the
            // StartStimulation handler then raises the pending downloads before Start.
            SelectionView.CombineDownloadAndStart(Configuration.DownloadAndStart);
        }

        /// <summary>
        /// Copies the toolbar visibility, electrode appearance, stimulator counts, offsets, panel
        /// visibility and list-mode limit from the configuration into the selection view's
        /// settings.
        /// </summary>
        private void SetSelectionViewSettings()
        {
            SelectionView.ShowToolStripButtonDisplayActivityMap(Configuration.ShowSelectionViewButtonDisplayActivityMap);
            SelectionView.ShowToolStripButtonArtefactSuppression(Configuration.ShowSelectionViewButtonArtefactSuppression);
            SelectionView.ShowToolStripButtonSettings(Configuration.ShowSelectionViewButtonSettings);
            SelectionView.ShowToolStripButtonDefineStimulus(Configuration.ShowSelectionViewButtonDefineStimulus);
            SelectionView.Settings.AutoSizeElements = Configuration.ElectrodeAutoSize;
            SelectionView.Settings.LabelsOnElectrodeVisible = Configuration.LabelsOnElectrodeVisible;
            SelectionView.Settings.ElectrodeLabelFontSize = Configuration.ElectrodeLabelFontSize;
            // Electrodes are square: the configured size is used for both width and height.
            SelectionView.Settings.ElementSize = new Size(Configuration.ElectrodeSize, Configuration.ElectrodeSize);
            SelectionView.Settings.GridStyle = Configuration.ElectrodeStyle;

            SelectionView.Settings.NumberOfStimulators = Configuration.NumberOfStimulators;
            SelectionView.Settings.NumberOfStimulatorGroups = Configuration.NumberOfStimulatorGroups;
            SelectionView.Settings.NumberOfStimulatorsPerHeadstage = Configuration.NumberOfStimulatorsPerHeadstage;
            SelectionView.Settings.NumberOfStimulatorButtonsPerHeadstage = Configuration.NumberOfStimulatorButtonsPerHeadstage;
            SelectionView.Settings.OffsetOfFirstStimulus = Configuration.OffsetOfFirstStimulus;
            SelectionView.Settings.HasNoElectrodeLayoutGrid = Configuration.HasNoElectrodeLayoutGrid;
            SelectionView.Settings.ExternalStimulationPanelVisible = Configuration.ExternalStimulationPanelVisible;
            SelectionView.Settings.MeaLayoutTitlePanelVisible = Configuration.MeaLayoutTitlePanelVisible;
            SelectionView.Settings.MaxNumberOfListModePatterns = Configuration.MaxNumberOfListModePatterns;

            SelectionView.SetColorScheme(Configuration.ColorPanel, Configuration.ColorToolBar);
        }

        /// <summary>
        /// Takes the suppression of the first existing stimulator on the given headstage, in
        /// ascending ID order. If none exists, -1 makes GetArtefactSuppression use the first
        /// stimulator overall. Example: a headstage with IDs 5 to 8 where only 6 and 7 exist uses
        /// stimulator 6.
        /// </summary>
        private SettingsStimulator.enArtefactSuppression GetArtefactSuppressionForCurrentHeadstage(int headstageIndex)
        {
            var stgIDs = GetStimulusIDsForHeadstage(headstageIndex);
            return GetArtefactSuppression(stgIDs.Where(Settings.Stimulators.ContainsKey).DefaultIfEmpty(-1).First());
        }

        /// <summary>
        /// Returns the suppression to show in the views, adjusted for output mode: in Current mode
        /// Dedicated is shown as None and DedicatedAndBlanking as Blanking, matching the rule that
        /// dedicated electrodes are not allowed there. The stored stimulator value is not changed.
        /// As a side effect, outputMode is reloaded from the first stimulator.
        /// </summary>
        private SettingsStimulator.enArtefactSuppression GetArtefactSuppression(int stimulatorID)
        {
            SettingsStimulator.enArtefactSuppression artefactSuppression;
            if (Settings.Stimulators != null && Settings.Stimulators.Count > 0 && Settings.Stimulators.Values.First() != null)
            {
                if (stimulatorID == -1)
                {
                    artefactSuppression = Settings.Stimulators.Values.First().ArtefactSuppression;
                }
                else
                {
                    // A specific ID must name an existing stimulator, because it is read with the
                    // indexer.
                    artefactSuppression = Settings.Stimulators[stimulatorID].ArtefactSuppression;
                }

                // The mode is reloaded from the first stimulator even when a specific ID was asked
                // for.
                outputMode = Settings.Stimulators.Values.First().OutputMode;
                if (outputMode == enOutputMode.Current)
                {
                    if (artefactSuppression == SettingsStimulator.enArtefactSuppression.Dedicated)
                    {
                        artefactSuppression = SettingsStimulator.enArtefactSuppression.None;
                    }
                    else if (artefactSuppression == SettingsStimulator.enArtefactSuppression.DedicatedAndBlanking)
                    {
                        artefactSuppression = SettingsStimulator.enArtefactSuppression.Blanking;
                    }
                }
            }
            else
            {
                //Will be set once new stimulator is added
                artefactSuppression = SettingsStimulator.enArtefactSuppression.DedicatedAndBlanking;
            }
            return artefactSuppression;
        }

        /// <summary>Contains all electrodes that will be displayed on the electrode grid</summary>
        public void SetLayout(List<InfoSite> layout, string meaID, string meaName = "", Dictionary<int, string> stimulatorNames = null, int headstageIndex = 0)
        {
            //displayChannelIDs represent all electrodes on hs; setsite only if displayChannelID is contained within electrodes
            displayChannelIDs.Clear();
            // Every electrode of the new layout is recorded, so NotifySelection shows only sites
            // that exist on this headstage.
            foreach (var site in layout)
            {
                displayChannelIDs.Add(site.ID);
            }

            // IDs are computed from the new headstageIndex, while currentHeadstageIndex still
            // holds the old index until it is updated further down.
            var stimulusIDsForHeadstage = GetStimulusIDsForHeadstage(headstageIndex);

            Settings.ListModeData.Clear(); //stgs are taken as is and set for new hs

            //SelectionView logic for headstage change
            SelectionView.SetLayout(layout, meaID, meaName, stimulatorNames, stimulusIDsForHeadstage);
            // Rebuilds the grid's list-mode patterns from the data that was just cleared.
            SelectionView.SetListModePatterns();
            // Reports every stimulator's sites to the grid, filtered to the new channel IDs,
            // without raising EvtSelection.
            NotifySelection(true, false);
            SetStimulusDefinitionState();

            // Must be set before AddAvailableOverlayTraces and the later headstage-scoped calls,
            // which all read it.
            currentHeadstageIndex = headstageIndex;
            //UpdateDisplays
            AddAvailableOverlayTraces();

            //call update before setting activity map
            foreach (var stimulusId in stimulusIDsForHeadstage)
            {
                // Slots with no stimulator are skipped, so only existing stimulators redraw.
                if (!Settings.Stimulators.ContainsKey(stimulusId))
                    continue;
                // Any stimulus event raised inside UpdateStimulus sees the flag, so redrawing for
                // the new headstage does not mark a download as required.
                updateStimulusForDisplays = true;
                Settings.Stimulators[stimulusId].UpdateStimulus();
                updateStimulusForDisplays = false;
            }

            // The settings view shows the suppression of the new headstage's first stimulator,
            // adjusted for the output mode.
            var artefactSuppression = GetArtefactSuppressionForCurrentHeadstage(headstageIndex);
            //update UI
            SettingsView.SetArtefactSuppression(artefactSuppression);

            // The external-electrode widget is restored from the selected stimulator, which must
            // still exist in Settings.
            if (selectedStimulusID != -1)
            {
                SelectionView.SetExternalStimulationEnabled(Settings.Stimulators[selectedStimulusID].ExternalStimulationElectrodeEnabled);
            }
        }

        /// <summary>Removes all electrodes from the electrode grid</summary>
        public void ClearLayout()
        {
            // With no channel IDs, later NotifySelection calls send the grid empty site lists,
            // while the stimulators keep their sites.
            displayChannelIDs.Clear();
            SelectionView.ClearLayout();
        }

        /// <summary><include file="$(VisualOverhaulDoc)/StimulationToolPipeline.xml" path="StimulationTool/StimulationTool/Methods/SetActivityMap[@name='SetActivityMap(System.Drawing.Image image)']/doc/*" /></summary>
        public void SetActivityMap(Image image)
        {
            // Only the grid background changes; the selection is left as it is.
            SelectionView.SetGridBackgroundImage(image);
        }

        /// <summary><include file="$(VisualOverhaulDoc)/StimulationToolPipeline.xml" path="StimulationTool/StimulationTool/Methods/SetDownloadState[@name='SetDownloadState']/doc/*" /></summary>
        public void SetDownloadState(int stimulatorID, bool downloadedStimulusToStg)
        {
            // Unknown IDs are ignored. The stored flag is the inverse of the argument. Example:
            // SetDownloadState(3, true) stores false for ID 3, and the definition view shows the
            // downloaded state only if 3 is selected.
            if (!downloadStimulusRequired.ContainsKey(stimulatorID)) return;
            downloadStimulusRequired[stimulatorID] = !downloadedStimulusToStg;
            if (stimulatorID == selectedStimulusID)
            {
                StimulusDefinitionView.SetDownloadState(downloadedStimulusToStg);
            }
        }

        /// <summary><include file="$(VisualOverhaulDoc)/StimulationToolPipeline.xml" path="StimulationTool/StimulationTool/Methods/GetDownloadState[@name='GetDownloadState']/doc/*" /></summary>
        public bool GetDownloadState(int stimulatorID)
        {
            // Returns true while a download is still required, and false for unknown IDs.
            if (!downloadStimulusRequired.ContainsKey(stimulatorID)) return false;
            return downloadStimulusRequired[stimulatorID];
        }

        /// <summary><include file="$(VisualOverhaulDoc)/StimulationToolPipeline.xml" path="StimulationTool/StimulationTool/Methods/GetAllDownloadStates[@name='GetAllDownloadStates']/doc/*" /></summary>
        public List<(int, bool)> GetAllDownloadStates()
        {
            // A new list of (ID, download required) pairs in the dictionary's enumeration order;
            // later changes do not affect it.
            var downloadStatesList = new List<(int, bool)>();
            foreach (var item in downloadStimulusRequired)
            {
                downloadStatesList.Add((item.Key, item.Value));
            }
            return downloadStatesList;
        }

        /// <summary><include file="$(VisualOverhaulDoc)/StimulationToolPipeline.xml" path="StimulationTool/StimulationTool/Methods/CheckForActiveStimuli[@name='CheckForActiveStimuli']/doc/*" /></summary>
		/// <param name="stimulusIDs">List of stimulus ID's for which an active state is checked</param>
		/// <returns>The list of stimulus IDs that have a stimulus defined or external stimulation enabled => active</returns>
		/// <remarks>Used to decide which stimulus IDs will be used to run the stimulation when multiple stimulation patterns are overlayed onto the same electrode</remarks>
		public List<int> CheckActiveStimulusIds(List<int> stimulusIDs)
        {
            // Unknown IDs are dropped and the input order is kept.
            var activeIds = new List<int>();
            foreach (var id in stimulusIDs)
            {
                if (Settings.Stimulators.ContainsKey(id))
                {
                    if (Settings.Stimulators[id].Sites.Count > 0 || Settings.Stimulators[id].ExternalStimulationElectrodeEnabled)
                    {
                        activeIds.Add(id);
                    }
                }
            }
            return activeIds;
        }

        /// <summary><include file="$(VisualOverhaulDoc)/StimulationToolPipeline.xml" path="StimulationTool/StimulationTool/Methods/SetStimulatorState[@name='SetStimulatorState(enState stateForAllStimulators)']/doc/*" /></summary>
        /// <param name="stateForAllStimulators">The state to set for all stimulators</param>
        public void SetStimulatorState(enState stateForAllStimulators)
        {
            // The keys are copied with ToList because assigning through the indexer while
            // enumerating the dictionary itself would throw; only IDs already in currentStates are
            // set.
            foreach (var stimulatorId in currentStates.Keys.ToList())
            {
                currentStates[stimulatorId] = stateForAllStimulators;
            }
            SetStimulatorState(currentStates);
        }

        /// <summary><include file="$(VisualOverhaulDoc)/StimulationToolPipeline.xml" path="StimulationTool/StimulationTool/Methods/SetStimulatorState[@name='SetStimulatorState(Dictionary&lt;int, enState&gt; stimulatorStates)']/doc/*" /></summary>
        /// <param name="stimulatorStates">Dictionary where the key is a stimulator id and the value is the respective state</param>
        public void SetStimulatorState(Dictionary<int, enState> stimulatorStates)
        {
            //update current states
            foreach (var key in stimulatorStates.Keys.ToList())
            {
                // IDs in the argument with no tracked state are ignored, so states exist only for
                // stimulators added through AddStimulator or the reset handler.
                if (currentStates.ContainsKey(key))
                {
                    currentStates[key] = stimulatorStates[key];
                }
            }

            // Builds a positional state list over every configured slot from offset + 1 to offset
            // + NumberOfStimulators, and slots without a tracked state report Disconnected.
            // Example: offset 0, 4 stimulators and states {1: Idle, 3: Running} give [Idle,
            // Disconnected, Running, Disconnected].
            var newStates = new List<enState>();
            var stgIds = currentStates.Keys.ToList();
            stgIds.Sort();

            for (int id = 1 + Configuration.OffsetOfFirstStimulus; id <= Configuration.NumberOfStimulators + Configuration.OffsetOfFirstStimulus; id++)
            {
                if (stgIds.Contains(id))
                {
                    //Known stimulator
                    newStates.Add(currentStates[id]);
                    stgIds.Remove(id);
                    continue;
                }
                //Unknown stimulator
                newStates.Add(enState.Disconnected);
            }
            SelectionView.SetStimulatorState(newStates);
            // The definition view is updated only when the selected ID appears in the argument;
            // the all-stimulators overload passes currentStates, so any tracked selected ID
            // qualifies there.
            if (selectedStimulusID >= 0 && stimulatorStates.ContainsKey(selectedStimulusID))
            {
                StimulusDefinitionView.SetStimulatorState(stimulatorStates[selectedStimulusID]);
            }
        }

        /// <summary><include file="$(VisualOverhaulDoc)/StimulationToolPipeline.xml" path="StimulationTool/StimulationTool/Methods/SetArtefactSuppression[@name='SetArtefactSuppression']/doc/*" /></summary>
        public void SetArtefactSuppression(SettingsStimulator.enArtefactSuppression artefactSuppression)
        {
            // Sets the value on every stimulator of every headstage, while the grid's suppression
            // handler changes only the current headstage.
            foreach (var settings in Settings.Stimulators.Values)
            {
                settings.ArtefactSuppression = artefactSuppression;
            }
            SelectionView.UpdateUIArtefactSuppression(artefactSuppression);
        }

        /// <summary><include file="$(VisualOverhaulDoc)/StimulationToolPipeline.xml" path="StimulationTool/StimulationTool/Methods/AllowUserInput[@name='AllowUserInput']/doc/*" /></summary>
        public void AllowUserInput(bool setupStg, bool startStg, bool stopStg)
        {
            // The values are kept so the SelectStimulus command can apply setupStgAllowed again to
            // the definition view when the selection changes.
            setupStgAllowed = setupStg;
            startStgAllowed = startStg;
            stopStgAllowed = stopStg;
            SelectionView.AllowUserInput(setupStgAllowed, startStgAllowed, stopStgAllowed);
            StimulusDefinitionView.AllowUserInput(setupStg);
        }

        /// <summary><include file="$(VisualOverhaulDoc)/StimulationToolPipeline.xml" path="StimulationTool/StimulationTool/Methods/SetUnrolledStimulus[@name='SetUnrolledStimulus']/doc/*" /></summary>
        public void SetUnrolledStimulus(int stimulusID, List<DataPoint> pattern)
        {
            // The pattern is cached whatever the selection, and the definition view draws it only
            // for the selected ID.
            if (unrolledStimuli.ContainsKey(stimulusID))
            {
                unrolledStimuli[stimulusID] = pattern;
            }
            else
            {
                unrolledStimuli.Add(stimulusID, pattern);
            }
            if (stimulusID == selectedStimulusID)
            {
                StimulusDefinitionView.DrawUnrolledStimulus(stimulusID, pattern);
            }

            // The overlay draws any non-empty pattern with that ID's settings, so the ID must be a
            // known stimulator; empty patterns are cached but not drawn.
            if (pattern.Count != 0)
            {
                StimulusOverlayView.DrawUnrolledStimulus(pattern, Settings.Stimulators[stimulusID]);
            }
        }

        /// <summary><include file="$(VisualOverhaulDoc)/StimulationToolPipeline.xml" path="StimulationTool/StimulationTool/Methods/SetUnrolledMarker[@name='SetUnrolledMarker']/doc/*" /></summary>
        public void SetUnrolledMarker(int stimulusID, List<DataPoint> pattern)
        {
            // Markers are cached and drawn only in the definition view for the selected stimulus;
            // the overlay does not receive them.
            if (unrolledMarker.ContainsKey(stimulusID))
            {
                unrolledMarker[stimulusID] = pattern;
            }
            else
            {
                unrolledMarker.Add(stimulusID, pattern);
            }

            if (stimulusID == selectedStimulusID)
            {
                StimulusDefinitionView.DrawUnrolledMarker(stimulusID, pattern);
            }
        }
        #endregion
        #region SettingsStimulationTool events

        /// <summary>
        /// Pairs with OnSettingsEvtResetFinished: handlers are removed here and added there, so
        /// each stimulator has one subscription per event after a reset, and these instances send
        /// nothing to this tool while detached.
        /// </summary>
        private void OnSettingsEvtResetStarting(SettingsStimulationTool settings)
        {
            foreach (var key in Settings.Stimulators.Keys)
            {
                Settings.Stimulators[key].EvtResetFinished -= OnSettingsStimulatorEvtResetFinished;
                Settings.Stimulators[key].EvtStimulus -= OnSettingsStimulatorEvtStimulus;
                Settings.Stimulators[key].EvtMarkerPort -= OnSettingsStimulatorEvtMarkerPort;
                Settings.Stimulators[key].EvtTriggerPort -= OnSettingsStimulatorEvtTriggerPort;
                Settings.Stimulators[key].EvtFeedbackPort -= OnSettingsStimulatorEvtFeedbackPort;
                Settings.Stimulators[key].EvtStartMode -= OnSettingsStimulatorEvtStartMode;
            }
        }

        /// <summary>
        /// Rebuilds all derived state after Settings has been reset: handlers, missing states and
        /// download flags, stimuli, colours, overlay traces, suppression and output mode in the
        /// views, start modes, list mode, selectables, selection and definition state.
        /// </summary>
        private void OnSettingsEvtResetFinished(SettingsStimulationTool settings)
        {
            foreach (var key in Settings.Stimulators.Keys)
            {
                // Configuration fields are applied to each stimulator before its handlers are
                // attached.
                AdaptStimulatorSettingsToConfiguration(Settings.Stimulators[key]);
                Settings.Stimulators[key].EvtResetFinished += OnSettingsStimulatorEvtResetFinished;
                Settings.Stimulators[key].EvtStimulus += OnSettingsStimulatorEvtStimulus;
                Settings.Stimulators[key].EvtMarkerPort += OnSettingsStimulatorEvtMarkerPort;
                Settings.Stimulators[key].EvtTriggerPort += OnSettingsStimulatorEvtTriggerPort;
                Settings.Stimulators[key].EvtFeedbackPort += OnSettingsStimulatorEvtFeedbackPort;
                Settings.Stimulators[key].EvtStartMode += OnSettingsStimulatorEvtStartMode;
                // The ContainsKey checks keep the states and flags of IDs known before the reset
                // and add defaults only for new IDs.
                if (!currentStates.ContainsKey(key))
                    currentStates.Add(key, enState.Disconnected);
                if (!downloadStimulusRequired.ContainsKey(key))
                    downloadStimulusRequired.Add(key, false);
                // Runs without the display flag, so any stimulus event it raises marks that
                // stimulator as needing a download.
                Settings.Stimulators[key].UpdateStimulus();
            }

            SetStimulatorColors();
            AddAvailableOverlayTraces();


            // Also reloads outputMode from the first stimulator, so the following Current-mode
            // test and SetOutputMode use the restored mode.
            var artefactSuppression = GetArtefactSuppression(-1);
            SelectionView.UpdateUIArtefactSuppression(artefactSuppression);
            if (outputMode == enOutputMode.Current)
            {
                SelectionView.DedicatedElectrodesAllowed = false;
            }


            SettingsView.SetArtefactSuppression(artefactSuppression);
            SettingsView.SetOutputMode(outputMode);
            SettingsView.SetExperimentStrictness(Settings.BlockUserInputWhileRecording);

            // Gives the grid a start mode for every configured slot; slots without a stimulator
            // show Manual. Example: offset 0, 4 slots and one stimulator 2 in Triggered mode give
            // {1: Manual, 2: Triggered, 3: Manual, 4: Manual}.
            var dictStartMode = new Dictionary<int, SettingsStimulator.enStartMode>();
            for (int i = 1 + Configuration.OffsetOfFirstStimulus; i <= Configuration.NumberOfStimulators + Configuration.OffsetOfFirstStimulus; i++)
            {
                if (Settings.Stimulators.ContainsKey(i))
                {
                    dictStartMode.Add(i, Settings.Stimulators[i].StartMode);
                }
                else
                {
                    dictStartMode.Add(i, SettingsStimulator.enStartMode.Manual);
                }
            }
            SelectionView.SetStartMode(dictStartMode);

            // Every stimulator that has primitives is marked as needing a download, whatever the
            // flags set above.
            foreach (var stimulatorID in Settings.Stimulators.Keys)
            {
                if (Settings.Stimulators[stimulatorID].GetPrimitiveCount() > 0)
                {
                    downloadStimulusRequired[stimulatorID] = true;
                }
            }

            // In list mode the grid receives the settings' list-mode data again and rebuilds its
            // patterns, and both views switch to list mode.
            if (Settings.ListModeEnabled)
            {
                EnableStartModeForListMode();
                SelectionView.ListModeData = Settings.ListModeData;
                SelectionView.SetListModePatterns();
                SelectionView.SetListModeActive(true);
                StimulusDefinitionView.SetListModeActive(true);
            }

            SetStimulusDefinitionState();
            UpdateSelectables();
            NotifySelection(true);
            SetStimulusDefinitionState();
        }


        #endregion

        #region SettingsStimulator events

        /// <summary><include file="$(VisualOverhaulDoc)/StimulationToolPipeline.xml" path="StimulationTool/StimulationTool/Methods/GetStimulatorIDs[@name='GetStimulatorIDs']/doc/*" /></summary>
        public List<int> GetStimulatorIDs()
        {
            // Returns a new list, so later additions or removals do not change it.
            return Settings.Stimulators.Keys.ToList();
        }

        /// <summary>
        /// A stimulus change marks its stimulator as needing a download unless it comes from a
        /// display-only refresh. Example: editing stimulator 2 sets its flag to true, while
        /// selecting stimulus 2 calls UpdateStimulus with updateStimulusForDisplays raised, so the
        /// flag stays as it was.
        /// </summary>
        private void OnSettingsStimulatorEvtStimulus(SettingsStimulator.StimulusEventArgs obj)
        {
            if (!updateStimulusForDisplays)
            {
                downloadStimulusRequired[obj.StimulusID] = true;
            }
            if (obj.StimulusID == selectedStimulusID)
            {
                // The definition view shows the downloaded state as the inverse of the required
                // flag, and only for the selected stimulus.
                StimulusDefinitionView.SetDownloadState(!downloadStimulusRequired[obj.StimulusID]);
            }

            if (EvtStimulus != null) { EvtStimulus.Invoke(obj); }
            // Definition state is recomputed after subscribers are told, because a new or removed
            // primitive can make a stimulus complete or incomplete.
            SetStimulusDefinitionState();

            // The external-electrode widget is set from the stimulator that raised the event,
            // whether or not it is the selected one.
            SelectionView.SetExternalStimulationEnabled(Settings.Stimulators[obj.StimulusID].ExternalStimulationElectrodeEnabled);
        }

        private void OnSettingsStimulatorEvtMarkerPort(SettingsStimulator.MarkerPortEventArgs obj)
        {
            // Recomputes the exclusive marker-port lists after any port change: each stimulator
            // starts from the full configured list minus the ports held by the others. Example:
            // configured [1,2,3], A holds 1 and B holds 3, so A gets [1,2] and B gets [2,3]; the
            // order follows the configured list because items are only removed.
            foreach (var settings in Settings.Stimulators.Keys)
            {
                Settings.Stimulators[settings].SelectableMarkerPortIDs = new List<int>(Configuration.SelectableMarkerPortIDs);

                foreach (var otherkey in Settings.Stimulators.Keys)
                {
                    if (settings != otherkey)
                    {
                        Settings.Stimulators[settings].SelectableMarkerPortIDs.Remove(Settings.Stimulators[otherkey].MarkerPortID);
                    }
                }
            }

            if (EvtMarkerPort != null) { EvtMarkerPort.Invoke(obj); }
        }

        private void OnSettingsStimulatorEvtTriggerPort(SettingsStimulator.TriggerPortEventArgs obj)
        {
            // Forwarded unchanged; trigger ports are not exclusive, so nothing else is recomputed.
            if (EvtTriggerPort != null) { EvtTriggerPort.Invoke(obj); }
        }

        private void OnSettingsStimulatorEvtFeedbackPort(SettingsStimulator.FeedbackPortEventArgs obj)
        {
            // Forwarded unchanged, like trigger ports.
            if (EvtFeedbackPort != null) { EvtFeedbackPort.Invoke(obj); }
        }

        private void OnSettingsStimulatorEvtStartMode(SettingsStimulator.StartModeEventArgs obj)
        {
            // Every configured slot defaults to Manual and is then overwritten by each
            // stimulator's mode. The indexer also adds IDs outside the configured slots.
            var dictStartMode = new Dictionary<int, SettingsStimulator.enStartMode>();
            for (int i = 1 + Configuration.OffsetOfFirstStimulus; i <= Configuration.NumberOfStimulators + Configuration.OffsetOfFirstStimulus; i++)
            {
                dictStartMode.Add(i, SettingsStimulator.enStartMode.Manual);
            }

            foreach (var settings in Settings.Stimulators.Values)
            {
                dictStartMode[settings.StimulusID] = settings.StartMode;
            }
            SelectionView.SetStartMode(dictStartMode);

            // Subscribers are told after the grid already shows the new start mode.
            if (EvtStartMode != null) { EvtStartMode.Invoke(obj); }

        }

        #endregion

        #region Events

        private void OnStimulusDefinitionViewEvtControl(StimulusDefinitionView.ControlEventArgs obj)
        {
            switch (obj.Command)
            {
                case StimulusDefinitionView.EnDefinitionCommand.Download:
                    // With nothing selected the download command is ignored.
                    if (selectedStimulusID == -1)
                    {
                        return;
                    }

                    EvtDownloadStimulus?.Invoke(new DownloadStimulusEventArgs(selectedStimulusID));
                    break;
            }
        }

        /// <summary>Clears the electrode selection of the given stimuli and updates the UI without raising <see cref="EvtSelection"/></summary>
        public void ClearSiteSelection(List<int> stimIDs)
        {
            // One ID passes the displayed channel IDs to RemoveSites; several IDs use the overload
            // without arguments. Unknown IDs are skipped in both cases.
            if (stimIDs.Count == 1)
            {
                if (Settings.Stimulators.ContainsKey(stimIDs[0]))
                {
                    Settings.Stimulators[stimIDs[0]].RemoveSites(displayChannelIDs);
                }
            }
            else
            {
                foreach (var id in stimIDs)
                {
                    if (Settings.Stimulators.ContainsKey(id))
                    {
                        Settings.Stimulators[id].RemoveSites();
                    }
                }
            }

            // Like the grid's clear command, but EvtSelection is not raised; the grid still
            // receives the new selection.
            NotifySelection(true, false);
            SetStimulusDefinitionState();
        }

        private void OnSelectionViewEvtControl(SelectionView.ControlEventArgs e)
        {
            switch (e.Command)
            {
                // Same site removal as the public ClearSiteSelection, but here EvtSelection is
                // raised for every stimulator.
                case SelectionView.enCommand.ClearSiteSelection:
                    var stimIDs = e.StimulusIDs;
                    if (stimIDs.Count == 1)
                    {
                        if (Settings.Stimulators.ContainsKey(stimIDs[0]))
                        {
                            Settings.Stimulators[stimIDs[0]].RemoveSites(displayChannelIDs);
                        }
                    }
                    else
                    {
                        foreach (var id in stimIDs)
                        {
                            if (Settings.Stimulators.ContainsKey(id))
                            {
                                Settings.Stimulators[id].RemoveSites();
                            }
                        }
                    }

                    NotifySelection(true);
                    SetStimulusDefinitionState();
                    break;
                case SelectionView.enCommand.SelectStimulus:
                    // An empty list or a negative first ID deselects; a non-negative first ID must
                    // be a known stimulator because it is read with the indexer.
                    var settings = new SettingsStimulator(-1);
                    selectedStimulusID = -1;
                    if (e.StimulusIDs.Count > 0 && e.StimulusIDs[0] >= 0)
                    {
                        selectedStimulusID = e.StimulusIDs[0];
                        settings = Settings.Stimulators[selectedStimulusID];
                    }

                    // Input is enabled only when the ID has a tracked state, and then only as far
                    // as the last AllowUserInput allowed setup; -1 is never tracked, so
                    // deselecting disables input.
                    if (currentStates.ContainsKey(selectedStimulusID))
                    {
                        StimulusDefinitionView.SetStimulatorState(currentStates[selectedStimulusID]);
                        StimulusDefinitionView.AllowUserInput(setupStgAllowed);
                    }
                    else
                    {
                        StimulusDefinitionView.AllowUserInput(false);
                    }

                    if (selectedStimulusID == -1)
                    {
                        // With nothing selected the view shows a placeholder that carries the
                        // first stimulator's output mode, drawn in blue and shown as downloaded.
                        if (Settings.Stimulators.Count > 0 && Settings.Stimulators.Values.First() != null)
                        {
                            settings.OutputMode = Settings.Stimulators.Values.First().OutputMode;
                        }
                        StimulusDefinitionView.UpdateSettings(settings, Color.Blue);

                        StimulusDefinitionView.SetDownloadState(true);
                    }
                    else
                    {
                        StimulusDefinitionView.UpdateSettings(settings, stimulatorIDtoColor[selectedStimulusID]);
                        StimulusDefinitionView.SetDownloadState(!downloadStimulusRequired[selectedStimulusID]);
                    }

                    if (selectedStimulusID >= 0)
                    {
                        // The redraw runs under the display flag, so selecting a stimulus does not
                        // mark it as needing a download.
                        updateStimulusForDisplays = true;
                        Settings.Stimulators[selectedStimulusID].UpdateStimulus();
                        updateStimulusForDisplays = false;
                    }

                    OnEvtStimulusSelection(new StimulusSelectionEventArgs(selectedStimulusID));

                    // Start-mode editing depends on the selected ID in list mode, so it is
                    // evaluated again after every selection.
                    EnableStartModeForListMode();
                    break;
                case SelectionView.enCommand.DefineStimulusDlg:
                    foreach (var stimID in e.StimulusIDs)
                    {
                        // One modal dialog per requested ID, shown in turn; each ID's stimulus is
                        // refreshed under the display flag before its dialog opens, and each ID
                        // must be a known stimulator.
                        currentStimulusDefinitionDlg = new DlgStimulusDefinition(StimulusDefinitionView, stimID);
                        updateStimulusForDisplays = true;
                        Settings.Stimulators[stimID].UpdateStimulus();
                        updateStimulusForDisplays = false;
                        currentStimulusDefinitionDlg.ShowDialog();
                        currentStimulusDefinitionDlg = null;
                    }
                    break;
                case SelectionView.enCommand.StartStimulation:
                    // With download-and-start configured and a download subscriber present, every
                    // requested ID that still needs a download raises EvtDownloadStimulus before
                    // Start is raised for all requested IDs. The flags stay set until the host
                    // calls SetDownloadState.
                    if (Configuration.DownloadAndStart && EvtDownloadStimulus != null)
                    {
                        foreach (var id in GetRequiredIDsForDownload(e.StimulusIDs))
                        {
                            EvtDownloadStimulus?.Invoke(new DownloadStimulusEventArgs(id));
                        }
                    }
                    EvtCommand?.Invoke(new CommandEventArgs(e.StimulusIDs, enCommand.Start));
                    break;
                case SelectionView.enCommand.StopStimulation:
                    EvtCommand?.Invoke(new CommandEventArgs(e.StimulusIDs, enCommand.Stop));
                    break;
                case SelectionView.enCommand.NeedBackgroundImage:
                    EvtCommand?.Invoke(new CommandEventArgs(e.StimulusIDs, enCommand.NeedBackgroundImage));
                    break;
            }
        }

        /// <summary>
        /// Empty unless download-and-start is configured and EvtDownloadStimulus has a subscriber;
        /// otherwise it keeps, in input order, the requested IDs whose flag is true. Example: IDs
        /// [1,2,3] with flags {1: true, 2: false} give [1].
        /// </summary>
        private List<int> GetRequiredIDsForDownload(List<int> stimulusIDs)
        {
            var requiredIDs = new List<int>();
            if (Configuration.DownloadAndStart && EvtDownloadStimulus != null)
            {
                foreach (var id in stimulusIDs)
                {
                    if (downloadStimulusRequired.ContainsKey(id) && downloadStimulusRequired[id])
                    {
                        requiredIDs.Add(id);
                    }
                }
            }
            return requiredIDs;
        }

        /// <summary><include file="$(VisualOverhaulDoc)/StimulationToolPipeline.xml" path="StimulationTool/StimulationTool/Methods/GetIDsForDownloadAndStart[@name='GetIDsForDownloadAndStart']/doc/*" /></summary>
        /// <returns>List of ID's for stimulators that need download first, list of ID's for all stimulators to start stimulation</returns>
        public Tuple<List<int>, List<int>> GetIDsForDownloadAndStart()
        {
            // Both lists come from the grid's current start list; the first holds only the IDs
            // among them that still need a download.
            var allStimIDs = SelectionView.MakeStimulusIDsForStart();
            var downloadIDs = GetRequiredIDsForDownload(allStimIDs);
            return Tuple.Create(downloadIDs, allStimIDs);
        }

        private void OnSelectionViewEvtOutputModeChanged(SelectionView.OutputModeChangedEventArgs obj)
        {
            // A mode equal to the current one is ignored.
            if (outputMode != obj.OutputMode)
            {
                outputMode = obj.OutputMode;
                // Ends as the value seen on the last stimulator processed, except that a Dedicated
                // stimulator leaves the previous value. Example: A with Blanking then B with
                // Dedicated gives Blanking, and B is set to None.
                var artefactSuppression = SettingsStimulator.enArtefactSuppression.None;
                // Current mode with single-electrode selection clears all stimuli and sites and
                // disables drag selection; Voltage enables drag and clears only under
                // single-electrode selection. Clearing raises EvtSelection for every stimulator.
                if (outputMode == enOutputMode.Current && Configuration.SingleElectrodeSelection)
                {
                    ClearStimulatorStimuli();
                    SelectionView.SetMouseDragEnabled(false);
                }
                else if (outputMode == enOutputMode.Voltage)
                {
                    SelectionView.SetMouseDragEnabled(true);
                    if (Configuration.SingleElectrodeSelection)
                    {
                        ClearStimulatorStimuli();
                    }
                }

                foreach (var settings in Settings.Stimulators.Values)
                {
                    settings.OutputMode = outputMode;
                    // Every stimulator loses its primitives on a mode change, so any defined
                    // waveform has to be created again for the new mode.
                    settings.RemovePrimitives();
                    if (outputMode == enOutputMode.Current)
                    {
                        // Range and resolution come from the capabilities stored by
                        // SetOutputCapabilities.
                        settings.Range = Settings.CurrentRange;
                        settings.Resolution = Settings.CurrentResolution;
                        if (settings.ArtefactSuppression == SettingsStimulator.enArtefactSuppression.Dedicated)
                        {
                            settings.ArtefactSuppression = SettingsStimulator.enArtefactSuppression.None;
                            NotifySelection(true);
                        }
                        else if (settings.ArtefactSuppression == SettingsStimulator.enArtefactSuppression.DedicatedAndBlanking)
                        {
                            settings.ArtefactSuppression = SettingsStimulator.enArtefactSuppression.Blanking;
                            artefactSuppression = SettingsStimulator.enArtefactSuppression.Blanking;
                            NotifySelection(true);
                        }
                        else
                        {
                            artefactSuppression = settings.ArtefactSuppression;
                        }

                    }
                    else if (outputMode == enOutputMode.Voltage)
                    {
                        settings.Range = Settings.VoltageRange;
                        settings.Resolution = Settings.VoltageResolution;
                    }
                }

                // Dedicated electrodes are offered only in Voltage mode.
                SelectionView.DedicatedElectrodesAllowed = outputMode == enOutputMode.Voltage;
                if (outputMode == enOutputMode.Current)
                {
                    SelectionView.UpdateUIArtefactSuppression(artefactSuppression);
                    // The settings view receives only whether the shown value is Blanking.
                    SettingsView.SetArtefactSuppression(artefactSuppression == SettingsStimulator.enArtefactSuppression.Blanking, false);
                    NotifySelection(true);
                }

                // The definition view is refreshed with the new mode: a blue placeholder when
                // nothing is selected, otherwise the selected stimulator with its colour and
                // download state.
                if (selectedStimulusID == -1)
                {
                    StimulusDefinitionView.UpdateSettings(new SettingsStimulator(-1), Color.Blue);
                    StimulusDefinitionView.SetDownloadState(true);
                }
                else
                {
                    var settings = Settings.Stimulators[selectedStimulusID];
                    StimulusDefinitionView.UpdateSettings(settings, stimulatorIDtoColor[selectedStimulusID]);
                    StimulusDefinitionView.SetDownloadState(!downloadStimulusRequired[selectedStimulusID]);
                }
            }
        }

        /// <summary>Fake electrode grid selection excluding UI</summary>
        public void SetElectrodeSelection(int stimulusID, List<InfoSite> sites)
        {
            // Applies a selection as a grid click would, without the grid raising it. ID -1
            // removes the given sites from every stimulator; otherwise the target stimulator adds,
            // toggles or replaces them, and every other stimulator loses those sites.
            if (stimulusID == -1)
            {
                foreach (var key in Settings.Stimulators.Keys)
                {
                    Settings.Stimulators[key].RemoveSites(sites, Configuration.NumberOfStimulatorGroups > 1);
                }
            }
            else
            {
                foreach (var key in Settings.Stimulators.Keys)
                {
                    if (stimulusID == key)
                    {
                        ValueTuple<InfoSite, bool> result;
                        // Current mode with single-electrode selection uses replace-or-toggle-off;
                        // every other case uses multi-site toggling.
                        if (outputMode == enOutputMode.Current && Configuration.SingleElectrodeSelection)
                        {
                            result = CheckRemoveSingle(sites, key);
                        }
                        else
                        {
                            result = CheckRemoveToggle(sites, key);
                        }
                        // A returned site is removed first, and the new sites are added afterwards
                        // only when asked.
                        if (result.Item1 != null)
                        {
                            Settings.Stimulators[key].RemoveSites(new List<InfoSite> { result.Item1 }, Configuration.NumberOfStimulatorGroups > 1);
                        }
                        if (result.Item2)
                        {
                            Settings.Stimulators[key].AddSites(sites, Configuration.NumberOfStimulatorGroups > 1);
                        }
                    }
                    else
                    {
                        Settings.Stimulators[key].RemoveSites(sites, Configuration.NumberOfStimulatorGroups > 1);
                    }
                }
            }

            // Only the current headstage's stimulators are reported, and EvtSelection is raised.
            NotifySelection(false);
            SetStimulusDefinitionState();
        }

        /// <summary>
        /// Applies the same rules as SetElectrodeSelection to the grid's clicked elements.
        /// </summary>
        private void OnSelectionViewEvtSelection(SelectionView.SelectionEventArgs e)
        {
            if (e.StimulusID == -1)
            {
                foreach (var key in Settings.Stimulators.Keys)
                {
                    Settings.Stimulators[key].RemoveSites(e.GridElements, Configuration.NumberOfStimulatorGroups > 1);
                }
            }
            else
            {
                foreach (var key in Settings.Stimulators.Keys)
                {
                    if (e.StimulusID == key)
                    {
                        ValueTuple<InfoSite, bool> result;
                        if (outputMode == enOutputMode.Current && Configuration.SingleElectrodeSelection)
                        {
                            result = CheckRemoveSingle(e.GridElements, key);  //InfoSite, bool
                        }
                        else
                        {
                            result = CheckRemoveToggle(e.GridElements, key);  //InfoSite, bool
                        }
                        if (result.Item1 != null)
                        {
                            Settings.Stimulators[key].RemoveSites(new List<InfoSite> { result.Item1 }, Configuration.NumberOfStimulatorGroups > 1);
                        }
                        if (result.Item2)
                        {
                            Settings.Stimulators[key].AddSites(e.GridElements, Configuration.NumberOfStimulatorGroups > 1);
                        }
                    }
                    else
                    {
                        Settings.Stimulators[key].RemoveSites(e.GridElements, Configuration.NumberOfStimulatorGroups > 1);
                    }
                }
            }
            NotifySelection(false);
            SetStimulusDefinitionState();
        }

        /// <summary>
        /// Returns the stimulator's single current site when it has exactly one, together with
        /// whether to add the clicked sites. Clicking the same electrode again removes it and adds
        /// nothing; clicking another replaces it; with zero or several current sites nothing is
        /// removed and the clicked sites are added. Example: current site 12, clicking 12 gives
        /// (12, false) and clicking 15 gives (12, true).
        /// </summary>
        private ValueTuple<InfoSite, bool> CheckRemoveSingle(List<InfoSite> s, int stimulusID)
        {
            var remove = false;
            InfoSite infoSite = null;
            if (Settings.Stimulators[stimulusID].Sites.Count == 1)
            {
                //Check if one electrode is selected and toggle it, i.e. clear site
                if (s.First().ID != Settings.Stimulators[stimulusID].Sites.First().ID)
                {
                    remove = true;
                }
                infoSite = Settings.Stimulators[stimulusID].Sites.First();
            }
            else
            {
                //enable the new one
                remove = true;
            }

            return ValueTuple.Create(infoSite, remove);
        }

        /// <summary>
        /// Toggling applies only when exactly one element is clicked and toggling is configured; an
        /// element already selected is returned for removal and not added again. In every other
        /// case nothing is removed and all clicked sites are added. Example: sites {3, 7}, clicking
        /// 7 gives (7, false) and clicking 9 gives (null, true).
        /// </summary>
        private ValueTuple<InfoSite, bool> CheckRemoveToggle(List<InfoSite> s, int stimulusID)
        {
            //Check if one electrode is selected and toggle it, i.e. clear site
            InfoSite infoSite = null;
            if (s.Count == 1 && Configuration.ToggleElectrodeSelection)
            {
                for (int i = 0; i < Settings.Stimulators[stimulusID].Sites.Count; i++)
                {
                    if (s.First().ID == Settings.Stimulators[stimulusID].Sites[i].ID)
                    {
                        infoSite = Settings.Stimulators[stimulusID].Sites[i];
                        break;
                    }
                }
            }

            return ValueTuple.Create(infoSite, infoSite == null);
        }

        private void OnSelectionViewEvtArtefactSuppression(SelectionView.ArtefactSuppressionEventArgs obj)
        {
            // Only existing stimulators of the current headstage receive the value, unlike the
            // public SetArtefactSuppression, which sets it on all stimulators.
            foreach (var stimulusId in GetStimulusIDsForHeadstage(currentHeadstageIndex).Where(Settings.Stimulators.ContainsKey))
            {
                Settings.Stimulators[stimulusId].ArtefactSuppression = obj.ArtefactSuppression;
            }
            NotifySelection(false);
        }


        private void OnSettingsViewEvtExperimentStrictnessSettingsChanged(SettingsView.ExperimentStrictnessSettingsChangedEventArgs obj)
        {
            // Stored only in Settings; this tool does not act on it otherwise.
            Settings.BlockUserInputWhileRecording = obj.BlockUserInputWhileRecording;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Gathers sites and suppression per ID from all stimulators or from the current headstage
        /// only, optionally raises EvtSelection, then gives the grid new lists filtered to the
        /// displayed channel IDs. Example: stimulator 1 with sites 4 and 70 on a layout of 1 to 60
        /// gives EvtSelection both sites and the grid only site 4.
        /// </summary>
        private void NotifySelection(bool all, bool sendEvent = true)
        {
            var selection = new ElectrodeSelection();
            var artefactSuppression = new Dictionary<int, SettingsStimulator.enArtefactSuppression>();

            List<int> thisStimulusIDs;

            if (all)
            {
                thisStimulusIDs = Settings.Stimulators.Keys.ToList();
            }
            else
            {
                thisStimulusIDs = GetStimulusIDsForHeadstage(currentHeadstageIndex).Where(Settings.Stimulators.ContainsKey).ToList();
            }


            foreach (var key in thisStimulusIDs)
            {
                // Entries are keyed by each stimulator's own StimulusID, which matches its
                // dictionary key because AddStimulator stores it under that ID.
                selection.Selection.Add(Settings.Stimulators[key].StimulusID, Settings.Stimulators[key].Sites);
                artefactSuppression.Add(Settings.Stimulators[key].StimulusID, Settings.Stimulators[key].ArtefactSuppression);
            }
            if (sendEvent)
                EvtSelection?.Invoke(new SelectionEventArgs(selection, artefactSuppression, all));

            var uiSelection = new ElectrodeSelection();
            foreach (var pair in selection.Selection)
            {
                uiSelection.Selection.Add(pair.Key, new List<InfoSite>());
                foreach (var element in pair.Value)
                {
                    if (displayChannelIDs.Contains(element.ID))
                    {
                        uiSelection.Selection[pair.Key].Add(element);
                    }
                }
            }
            SelectionView.UpdateSelection(uiSelection);
        }

        private void SetStimulusDefinitionState()
        {
            // Every configured slot starts as false, so slots without a stimulator report that no
            // stimulus is defined.
            var newState = new Dictionary<int, bool>();
            for (int id = 1 + Configuration.OffsetOfFirstStimulus; id <= Configuration.NumberOfStimulators + Configuration.OffsetOfFirstStimulus; id++)
            {
                newState.Add(id, false);
            }


            foreach (var pair in Settings.Stimulators)
            {
                var hasSites = false;
                // A stimulator counts as having somewhere to stimulate when the configuration has
                // no layout grid, when its external electrode is enabled, or when it has at least
                // one site.
                if (Configuration.HasNoElectrodeLayoutGrid || pair.Value.ExternalStimulationElectrodeEnabled)
                {
                    hasSites = true;
                }
                else
                {
                    hasSites = pair.Value.Sites.Count > 0;
                }
                var hasStimulus = false;

                // Scans primitives until one counts. Null primitives and types without a case do
                // not count, and an Arbitrary primitive counts only when its prototype is
                // non-empty. Example: sites and only an empty Arbitrary primitive give false.
                for (int primitiveID = 0; primitiveID < pair.Value.GetPrimitiveCount(); primitiveID++)
                {
                    var primitive = pair.Value.GetPrimitive(primitiveID);

                    switch (primitive?.PrimitiveType)
                    {
                        case enPrimitiveType.Arbitrary:
                            if (((PrimitiveArbitrary)primitive).Prototype?.Count > 0)
                            {
                                hasStimulus = true;
                            }
                            break;
                        case enPrimitiveType.BiPhasicPulse:
                        case enPrimitiveType.BiPhasicRamp:
                        case enPrimitiveType.Sinus:
                        case enPrimitiveType.Constant:
                        case enPrimitiveType.PositivePulse:
                            hasStimulus = true;
                            break;
                    }

                    if (hasStimulus)
                    {
                        break;
                    }
                }
                // The indexer also adds IDs outside the configured slots, so the grid can receive
                // entries beyond the slot range.
                newState[pair.Key] = hasSites && hasStimulus;
            }
            SelectionView.SetStimulusDefinitionState(newState);
        }

        /// <summary>
        /// Called on add, copy, single reset and full reset, so the configuration's restriction and
        /// protocol always override the stimulator's own values.
        /// </summary>
        private void AdaptStimulatorSettingsToConfiguration(SettingsStimulator settingsStimulator)
        {
            settingsStimulator.OutputRestriction = Configuration.OutputRestriction;
            settingsStimulator.StimulatorProtocol = Configuration.StimulatorProtocol;
        }
        #endregion

        /// <summary><include file="$(VisualOverhaulDoc)/StimulationToolPipeline.xml" path="StimulationTool/StimulationTool/Events/EvtStimulusSelection[@name='EvtStimulusSelection']/doc/*" /></summary>
        /// <example><include file="$(VisualOverhaulDoc)/StimulationToolPipeline.xml" path="StimulationTool/StimulationTool/Events/EvtStimulusSelection[@name='EvtStimulusSelection']/example" /></example>
        protected void OnEvtStimulusSelection(StimulusSelectionEventArgs obj)
        {
            // Raised only from the SelectStimulus command, after the definition view has been
            // updated.
            EvtStimulusSelection?.Invoke(obj);
        }

        /// <summary>Is invoked whenever something on the 'Selection'-UI is changed by the user</summary>
        protected virtual void OnEvtSelectionGuiStateChanged(SelectionView.GuiStateChangedEventArgs obj)
        {
            // Overridable so a derived tool can react before or instead of the subscribers.
            EvtSelectionGuiStateChanged?.Invoke(obj);
        }

        /// <summary>Notifies <see cref="EvtExternalStimulationElectrode"/> about a change in the stimulator properties</summary>
        protected virtual void OnEvtExternalStimulationElectrode((bool enabled, int stimID) obj)
        {
            // Definition state is recomputed before raising, so subscribers see the grid already
            // reflecting the external-electrode change.
            SetStimulusDefinitionState();
            EvtExternalStimulationElectrode?.Invoke(obj);
        }
    }
}
