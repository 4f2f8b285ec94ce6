/*
 * Holds the StimulationTool settings as plain settable properties, with every default assigned in
 * the parameterless constructor. The class has no validation and no links between values, so the
 * host adjusts properties after construction and before handing the object over. Each instance
 * creates its own lists, so editing one configuration's lists never changes another's.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Branelor.FormsTools;

namespace Branelor.StimulationTool
{
    /// <summary>
    /// Configuration the host hands to the StimulationTool constructor: stimulator counts,
    /// selectable ports, start modes and primitives, and the look of the views. The defaults
    /// describe one headstage with three stimulators and every start mode and primitive.
    /// NumberOfStimulatorsPerHeadstage has to stay between 1 and 4, as the selection colours are
    /// keyed 1 to 4.
    /// </summary>
    public class ConfigStimulationTool
    {
        /// <summary>
        /// Side that a toolbar docks to, used by the two DockPosition properties further down.
        /// </summary>
        public enum EnDockPosition
        {
            Bottom,
            Top,
            Left,
            Right
        }

        /// <summary>
        /// The constructor creates the marker port, digital input bit and feedback port lists
        /// empty, so the host has to fill them.
        /// </summary>
        public List<int> SelectableMarkerPortIDs { get; set; }
        public List<int> SelectableDigitalInputBits { get; set; }
        public List<int> SelectableFeedbackPortIDs { get; set; }
        public List<SettingsStimulator.enStartMode> SelectableStartModes { get; set; }
        public List<enPrimitiveType> SupportedPrimitives { get; set; }

        public int NumberOfStimulators { get; set; }
        public int OffsetOfFirstStimulus { get; set; }
        public int NumberOfStimulatorGroups { get; set; }
        public int NumberOfStimulatorsPerHeadstage { get; set; }
        /// <summary>
        /// -1 uses NumberOfStimulatorsPerHeadstage.
        /// </summary>
        public int NumberOfStimulatorButtonsPerHeadstage { get; set; }
        /// <summary>
        /// 0 allows any number of patterns.
        /// </summary>
        public int MaxNumberOfListModePatterns { get; set; }

        public enStimulatorProtocol StimulatorProtocol { get; set; }
        public enOutputRestriciton OutputRestriction { get; set; }

        /// <summary>
        /// The electrode view settings. ElectrodeAutoSize is true by default, alongside a fixed
        /// ElectrodeSize of 6. The constructor does not assign LabelsOnElectrodeVisible,
        /// HasNoElectrodeLayoutGrid, SingleElectrodeSelection or ToggleElectrodeSelection, so each
        /// keeps the bool default of false.
        /// </summary>
        public SelectionGrid.enStyle ElectrodeStyle { get; set; }
        public int ElectrodeSize { get; set; }
        public bool ElectrodeAutoSize { get; set; }
        public int ElectrodeLabelFontSize { get; set; }
        public bool LabelsOnElectrodeVisible { get; set; }
        public bool HasNoElectrodeLayoutGrid { get; set; }
        public bool SingleElectrodeSelection { get; set; }
        public bool ToggleElectrodeSelection { get; set; }

        public bool ShowSelectionViewButtonDisplayActivityMap { get; set; }
        public bool ShowSelectionViewButtonArtefactSuppression { get; set; }
        public bool ShowSelectionViewButtonSettings { get; set; }
        public bool ShowSelectionViewButtonDefineStimulus { get; set; }
        public bool ShowDlgStimulusDefinitionStartStimulusMode { get; set; }
        public bool ShowMarkerPort { get; set; }
        public bool ExternalStimulationPanelVisible { get; set; }
        public bool MeaLayoutTitlePanelVisible { get; set; }
        /// <summary>
        /// The constructor does not assign DownloadAndStart, so it stays false.
        /// </summary>
        public bool DownloadAndStart { get; set; }
        /// <summary>
        /// The constructor assigns neither dock position, so both hold the enum default of 0, which
        /// is Bottom, its first member.
        /// </summary>
        public EnDockPosition DockPositionStimulusDefinitionViewToolBar { get; set; }
        public EnDockPosition DockPositionElectrodeSelectionViewToolBar { get; set; }

        public Color ColorPanel { get; set; }
        public Color ColorToolBar { get; set; }
        public Color ColorDisplayBackground { get; set; }
        public Color ColorDisplayForeground { get; set; }
        public bool ShowDisplayGrid { get; set; }
        /// <summary>
        /// Also set to true by the constructor, as is ShowDisplayGrid.
        /// </summary>
        public bool UseIndividualStimulusColorsInDefinitionViewDisplays { get; set; }
        public int LineWidthPrimitive { get; set; }
        public int LineWidthSeriesStimulus { get; set; }
        public int LineWidthSeriesMarker { get; set; }
        public int LineWidthSeriesOverlay { get; set; }

        public string PathToStimulusPatternFiles { get; set; }
        public string DigitalInputLabel { get; set; }
        public string DigitalOutputLabel { get; set; }
        public string FeedbackLabel { get; set; }

        /// <summary>
        /// Properties not listed here keep their language defaults: false for bools and 0 for ints.
        /// </summary>
        public ConfigStimulationTool()
        {
            SelectableMarkerPortIDs = new List<int>();
            SelectableDigitalInputBits = new List<int>();
            SelectableFeedbackPortIDs = new List<int>();
            // Enum.GetValues returns an untyped Array, so it is cast to enStartMode[] to feed the
            // List constructor. Every declared start mode is copied, so a member added to the enum
            // later becomes selectable by default.
            SelectableStartModes = new List<SettingsStimulator.enStartMode>((SettingsStimulator.enStartMode[])Enum.GetValues(typeof(SettingsStimulator.enStartMode)));
            // Unlike the start modes, the seven primitives are listed by hand, so a new
            // enPrimitiveType member is not supported until it is added here.
            SupportedPrimitives = new List<enPrimitiveType>
            {
                enPrimitiveType.Sinus,
                enPrimitiveType.Constant,
                enPrimitiveType.BiPhasicRamp,
                enPrimitiveType.BiPhasicPulse,
                enPrimitiveType.PositivePulse,
                enPrimitiveType.Arbitrary,
                enPrimitiveType.Loop
            };

            // NumberOfStimulators matches NumberOfStimulatorsPerHeadstage at 3, so the defaults
            // describe one full headstage. NumberOfStimulatorGroups is 1.
            NumberOfStimulators = 3;
            OffsetOfFirstStimulus = 0;
            NumberOfStimulatorGroups = 1;
            NumberOfStimulatorsPerHeadstage = 3;
            NumberOfStimulatorButtonsPerHeadstage = -1;
            MaxNumberOfListModePatterns = 0;

            StimulatorProtocol = enStimulatorProtocol.Step;
            OutputRestriction = enOutputRestriciton.None;

            ElectrodeStyle = SelectionGrid.enStyle.Labeled;
            ElectrodeSize = 6;
            ElectrodeAutoSize = true;
            ElectrodeLabelFontSize = 8;

            ShowSelectionViewButtonDisplayActivityMap = true;
            ShowSelectionViewButtonArtefactSuppression = true;
            ShowSelectionViewButtonSettings = true;
            ShowSelectionViewButtonDefineStimulus = true;
            ShowDlgStimulusDefinitionStartStimulusMode = true;
            ShowMarkerPort = true;
            ExternalStimulationPanelVisible = true;
            MeaLayoutTitlePanelVisible = true;

            // Panel and toolbar take the system Control colour and so follow the Windows colour
            // scheme. The display colours are fixed at white on black.
            ColorPanel = SystemColors.Control;
            ColorToolBar = SystemColors.Control;
            ColorDisplayBackground = Color.White;
            ColorDisplayForeground = Color.Black;
            ShowDisplayGrid = true;
            UseIndividualStimulusColorsInDefinitionViewDisplays = true;
            LineWidthPrimitive = 1;
            LineWidthSeriesStimulus = 1;
            // Marker series are drawn at width 3; primitives and the stimulus and overlay series
            // use width 1.
            LineWidthSeriesMarker = 3;
            LineWidthSeriesOverlay = 1;

            PathToStimulusPatternFiles = string.Empty;
            // Default captions for the digital input, digital output and feedback labels.
            DigitalInputLabel = "DigIn";
            DigitalOutputLabel = "DigOut";
            FeedbackLabel = "Feedback";
        }
    }
}
