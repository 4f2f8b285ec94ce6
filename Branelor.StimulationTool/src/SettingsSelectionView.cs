/*
 * Holds default display settings for the electrode selection grid and the stimulator counts. The
 * constructor sets a subset of them, and the rest are plain auto-properties that a caller reads or
 * overrides. Properties the constructor does not set keep their type defaults, for example 0 for
 * ElectrodeLabelFontSize and OffsetOfFirstStimulus and false for LabelsOnElectrodeVisible and
 * MeaLayoutTitlePanelVisible.
 */
using Branelor.FormsTools;
using System.Collections.Generic;
using System.Drawing;

namespace Branelor.StimulationTool
{
    public class SettingsSelectionView
    {
        #region Properties

        private const string name = "SettingsSelectionView";
        /// <summary>
        /// Builds a new list from the static sensorSpacing array on each call, so callers can
        /// change the returned list without altering the shared values.
        /// </summary>
        public List<int> SelectableSensorSpacing { get => new List<int>(sensorSpacing); }
        public SelectionGrid.enStyle GridStyle { get; set; }
        public bool GridVisible { get; set; }
        public bool LabelsOnElectrodeVisible { get; set; }
        public int ElectrodeLabelFontSize { get; set; }
        public bool AutoSizeElements { get; set; }
        public bool GridBorder { get; set; }
        /// <summary>
        /// Shared by all instances; the steps run 1 to 10, then 12 and 15.
        /// </summary>
        static int[] sensorSpacing = new int[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 12, 15 };
        public Size ElementSize { get; set; }
        public Color UnselectedElementColor { get; set; }
        public Dictionary<int, Color> SelectedElementColor { get; set; }
        public bool InteractiveBorder { get; set; }
        public int InteractiveBorderGap { get; set; }
        public int NumberOfStimulators { get; set; }
        public int NumberOfStimulatorGroups { get; set; }
        public int NumberOfStimulatorsPerHeadstage { get; set; }
        public int NumberOfStimulatorButtonsPerHeadstage { get; set; }
        public int OffsetOfFirstStimulus { get; set; }
        public bool HasNoElectrodeLayoutGrid { get; set; }
        public bool ExternalStimulationPanelVisible { get; set; }
        public bool MeaLayoutTitlePanelVisible { get; set; }
        public int MaxNumberOfListModePatterns { get; set; }

        #endregion
        public SettingsSelectionView()
        {
            GridVisible = true;
            GridStyle = SelectionGrid.enStyle.Labeled;
            GridBorder = false;
            AutoSizeElements = true;
            UnselectedElementColor = Color.FromArgb(125, Color.LightGray);
            NumberOfStimulators = 3;

            // Keyed 1 to 4. Each color is partially transparent with alpha 200 of 255, while
            // unselected elements use alpha 125.
            SelectedElementColor = new Dictionary<int, Color>();
            SelectedElementColor.Add(1, Color.FromArgb(200, Color.LightGreen));
            SelectedElementColor.Add(2, Color.FromArgb(200, Color.LightBlue));
            SelectedElementColor.Add(3, Color.FromArgb(200, Color.LightCoral));
            SelectedElementColor.Add(4, Color.FromArgb(200, Color.BlanchedAlmond));
            ElementSize = new Size(6, 6);
            InteractiveBorder = false;
            InteractiveBorderGap = 0;
        }
    }
}
