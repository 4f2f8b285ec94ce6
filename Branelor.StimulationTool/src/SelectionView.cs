/*
 * Hosts an electrode grid, a toolbar for picking one stimulator at a time and starting or stopping
 * stimulation, and a side panel holding an ordered list of electrode patterns kept in
 * ListModeData. Grid, toolbar and list input is not acted on here; it is turned into events such
 * as EvtSelection, EvtControl and EvtListModeCommand for the owner to carry out. The owner reports
 * results back through SetStimulatorState, SetStartMode, AllowUserInput, UpdateSelection and
 * similar calls. The state setters end in UpdateToolbar, which recomputes every button from the
 * shared per-stimulus dictionaries. All those dictionaries are keyed by stimulus ID starting at 1
 * + OffsetOfFirstStimulus, and SetLayout has to run before selection or list mode is used, since
 * it supplies the layout, the headstage IDs and the MEA ID.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Branelor.FormsTools;
using Branelor.InstrumentBase;
using Branelor.StimulationTool.Properties;
using System.Linq;
using Branelor.Tools;
using enState = Branelor.StimulationTool.StimulationTool.enState;

namespace Branelor.StimulationTool
{
  /// <summary>
  /// State lives in the per-stimulus dictionaries and permission flags below; handlers change them
  /// and UpdateToolbar derives every button from them, so a new field that should affect a button
  /// has to be read there.
  /// </summary>
  public class SelectionView : UserControl
  {
    /// <summary>
    /// Carries the stimulus ID that was current when the drag ended (-1 if none) and every layout
    /// site inside the dragged rectangle.
    /// </summary>
    public class SelectionEventArgs : EventArgs
    {
      public int StimulusID { get; private set; }
      public List<InfoSite> GridElements { get; private set; }
      public SelectionEventArgs(int stimulusID, List<InfoSite> gridElements)
      {
        StimulusID   = stimulusID;
        GridElements = gridElements;
      }
    }
    /// <summary>
    /// StimulusIDs holds a single ID (possibly -1 for SelectStimulus), the current headstage's IDs,
    /// the start or stop lists, or nothing at all for NeedBackgroundImage.
    /// </summary>
    public class ControlEventArgs : EventArgs
    {
      public List<int> StimulusIDs { get; private set; }
      public enCommand Command { get; private set; }
      public ControlEventArgs(List<int> stimulusIDs, enCommand command)
      {
        StimulusIDs = stimulusIDs;
        Command     = command;
      }
    }
    public class ArtefactSuppressionEventArgs : EventArgs
    {
      public SettingsStimulator.enArtefactSuppression ArtefactSuppression { get; private set; }
      public ArtefactSuppressionEventArgs(SettingsStimulator.enArtefactSuppression artefactSuppression)
      {
        ArtefactSuppression = artefactSuppression;
      }
    }
    public class OutputModeChangedEventArgs : EventArgs
    {
      public enOutputMode OutputMode { get; private set; }
      public OutputModeChangedEventArgs(enOutputMode outputMode)
      {
        OutputMode = outputMode;
      }
    }
    /// <summary>
    /// ListModePatterns is the whole ListModeData only for Download and null for
    /// PatternIndexChanged and Restart. LoopCount follows GetListModeLoopCount: 0 when looping is
    /// off, -1 for the "infinite" entry, otherwise 1 to 3.
    /// </summary>
    public class ListModeCommandArgs : EventArgs
    {
      public EnListModeCommand ListModeCommand { get; private set; }
      public ListModeData ListModePatterns { get; private set; }
      public bool Loop { get; private set; }
      public int LoopCount { get; private set; }
      public ListModeCommandArgs(EnListModeCommand listModeCommand, ListModeData listModePatterns, bool loop, int loopCount)
      {
        ListModeCommand  = listModeCommand;
        ListModePatterns = listModePatterns;
        Loop             = loop;
        LoopCount        = loopCount;
      }
    }

    /// <summary>
    /// Raised with the sites covered by a grid drag; in list mode the current pattern is updated
    /// right after the handlers return.
    /// </summary>
    public event Action<SelectionEventArgs>                 EvtSelection;
    /// <summary>
    /// Carries every toolbar command; the view itself never starts, stops or clears anything.
    /// </summary>
    public event Action<ControlEventArgs>                   EvtControl;
    public event Action<ArtefactSuppressionEventArgs>       EvtArtefactSuppression;
    public event Action<OutputModeChangedEventArgs>         EvtOutputModeChanged;

    /// <summary>
    /// Maps stimulus IDs 1 to 18 to the fixed toolbar buttons; an ID outside that range throws on
    /// lookup, so IDs given to SetSelection or SetLayout must stay within it.
    /// </summary>
    private Dictionary<int, ToolStripButton>                stimulusButtons = new Dictionary<int, ToolStripButton>();
    private List<InfoSite>                                  layout          = new List<InfoSite>();
    /// <summary>
    /// Four stimulator icons; SetButtonGui picks one per button by the button's position within a
    /// headstage.
    /// </summary>
    private Dictionary<int, Image>                          buttonImages    = new Dictionary<int, Image>();

    /// <summary>
    /// Stimulator count fixed at construction; together with OffsetOfFirstStimulus it bounds the
    /// key range of all state dictionaries.
    /// </summary>
    private readonly int                                    MaxNumberOfStimulators;
    /// <summary>
    /// True only while the constructor runs, so OnSizeChanged skips layout work before the grid
    /// exists.
    /// </summary>
    private bool                                            initialize;
    private SelectionGrid                                   grid;
    /// <summary>
    /// Stimulus chosen on the toolbar, or -1 for none; set only by SetSelection and ClearSelection.
    /// </summary>
    private int                                             currentSelectionID;
    /// <summary>
    /// These three dictionaries share one key set, rebuilt together by InitStateDictionaries;
    /// UpdateToolbar indexes them without checks, so their keys must stay identical.
    /// </summary>
    private Dictionary<int, StimulationTool.enState>        currentStates;
    private Dictionary<int, SettingsStimulator.enStartMode> currentStartModes;
    private Dictionary<int, bool>                           stimulusAndElectrodeDefined;
    /// <summary>
    /// Permissions pushed in by AllowUserInput; they separately gate grid editing, starting and
    /// stopping.
    /// </summary>
    private bool                                            setupStgAllowed                                 = true;
    private bool                                            startStgAllowed                                 = true;
    private bool                                            stopStgAllowed                                  = true;
    private bool                                            dedicatedElectrodesAllowed                      = true;
    /// <summary>
    /// When true, start tooltips say the stimulus is downloaded first if needed; set through
    /// CombineDownloadAndStart.
    /// </summary>
    private bool                                            downloadAndStart                                = false;
    /// <summary>
    /// IDs on the current headstage: only these get visible buttons, count towards the
    /// start/stop-all toggle and are kept in currentElectrodeSelection. It starts as an empty list
    /// so UpdateToolbar can run before SetLayout.
    /// </summary>
    private List<int>                                       stimulusIDsForHeadstage                         = null;
    /// <summary>
    /// Suppresses the external-stimulation event while the check box is changed from code.
    /// </summary>
    private bool                                            preventControlAction                            = false;
    private bool                                            listModeActive                                  = false;
    /// <summary>
    /// The current headstage's sites as last passed to UpdateSelection; list-mode Set and Clone
    /// store it into a pattern.
    /// </summary>
    private ElectrodeSelection                              currentElectrodeSelection                       = null;
    /// <summary>
    /// MEA ID from SetLayout; pattern files whose stored MEA ID differs are refused on load.
    /// </summary>
    private string                                          currentMeaID                                    = null;

    /// <summary>
    /// Patterns edited by the list-mode panel; the list box items are the pattern objects taken
    /// from it, and its current pattern index follows the list box selection.
    /// </summary>
    public ListModeData ListModeData { get; set; }

    public SettingsSelectionView Settings { get; set; }

    internal SettingsView StgSettingsView { get; private set; }

    public event Action<ListModeCommandArgs>                EvtListModeCommand;
    public event Action<ListModePattern>                    EvtSwitchSelection;
    /// <summary>
    /// Raised after the list box selection changes, with the pattern that has just become current.
    /// </summary>
    protected void OnEvtSwitchSelection(ListModePattern obj)
    {
      EvtSwitchSelection?.Invoke(obj);
    }

    /// <summary>
    /// Start folder for the save and load dialogs; ignored when null or empty.
    /// </summary>
    internal string PathToStimulusPatternFiles { get; set; }

    /// <summary>
    /// Builds the grid and state dictionaries, sets every stimulator Disconnected and Manual, and
    /// only then enables size handling and places the grid.
    /// </summary>
    public SelectionView(int configurationNumberOfStimulators, int offsetOfFirstStimulus, ListModeData listModeData)
    {
      MaxNumberOfStimulators   = configurationNumberOfStimulators;
      Settings                 = new SettingsSelectionView();
      Settings.NumberOfStimulators = configurationNumberOfStimulators;
      Settings.OffsetOfFirstStimulus = offsetOfFirstStimulus;
      // InitializeComponent sets Size, and OnSizeChanged would otherwise call ResizeAndPlaceGrid
      // while grid is still null; initialize holds that off until the end of the constructor.
      initialize               = true;
      preventControlAction     = true;

      InitializeComponent();
      currentSelectionID       = -1;
      
      // The grid is sized and positioned by ResizeAndPlaceGrid, not by docking, hence
      // DockStyle.None.
      grid                     = new SelectionGrid();
      grid.Dock                = DockStyle.None;
      grid.EnableSelection     = true;
      grid.EvtMouseEnterGridElement += OnGridEvtMouseEnterGridElement;
      grid.EvtMouseLeaveGridElement += OnGridEvtMouseLeaveGridElement;
      grid.EvtSelect                += OnGridEvtSelection;
      // Keys match the buttons' Tag strings, which OnToolStripButtonSelectStimulus parses back to
      // an ID.
      stimulusButtons.Add( 1, toolStripButtonSelectStimulus1);
      stimulusButtons.Add( 2, toolStripButtonSelectStimulus2);
      stimulusButtons.Add( 3, toolStripButtonSelectStimulus3);
      stimulusButtons.Add( 4, toolStripButtonSelectStimulus4);
      stimulusButtons.Add( 5, toolStripButtonSelectStimulus5);
      stimulusButtons.Add( 6, toolStripButtonSelectStimulus6);
      stimulusButtons.Add( 7, toolStripButtonSelectStimulus7);
      stimulusButtons.Add( 8, toolStripButtonSelectStimulus8);
      stimulusButtons.Add( 9, toolStripButtonSelectStimulus9);
      stimulusButtons.Add(10, toolStripButtonSelectStimulus10);
      stimulusButtons.Add(11, toolStripButtonSelectStimulus11);
      stimulusButtons.Add(12, toolStripButtonSelectStimulus12);
      stimulusButtons.Add(13, toolStripButtonSelectStimulus13);
      stimulusButtons.Add(14, toolStripButtonSelectStimulus14);
      stimulusButtons.Add(15, toolStripButtonSelectStimulus15);
      stimulusButtons.Add(16, toolStripButtonSelectStimulus16);
      stimulusButtons.Add(17, toolStripButtonSelectStimulus17);
      stimulusButtons.Add(18, toolStripButtonSelectStimulus18);
      buttonImages.Add(1, Resources.CMOS_MEA_Control_stim_area_green);
      buttonImages.Add(2, Resources.CMOS_MEA_Control_stim_area_blue);
      buttonImages.Add(3, Resources.CMOS_MEA_Control_stim_area_red);
      buttonImages.Add(4, Resources.CMOS_MEA_Control_stim_area_orange);
      MeaLayoutGridPanel.Controls.Add(grid);

      StgSettingsView                = new SettingsView();
      StgSettingsView.EvtArtefactSuppressionChanged += OnSettingsViewEvtArtefactSuppressionChanged;
      StgSettingsView.EvtOutputModeChanged          += OnSettingsViewEvtOutputModeChanged;

      // stimulusIDsForHeadstage is set before SetStartMode because UpdateToolbar calls Contains on
      // it; SetStimulatorState skips UpdateToolbar until a window handle exists, SetStartMode does
      // not.
      var startModes = InitStateDictionaries();
      stimulusIDsForHeadstage = new List<int>();
      // Every stimulator starts Disconnected, which keeps Download and the start buttons disabled
      // until the owner reports real states.
      var states = Enumerable.Repeat(StimulationTool.enState.Disconnected, MaxNumberOfStimulators).ToList();
      SetStimulatorState(states);
      SetStartMode(startModes);
      initialize               = false;
      preventControlAction     = false;
      ResizeAndPlaceGrid();
      listModeActive = false;
      // Assigned after the initial state calls; nothing before this point reads ListModeData, but
      // SetLayout writes to it, so it must not be null then.
      ListModeData = listModeData;
      // The list box shows each pattern object's Name property.
      lbListModePatterns.DisplayMember = "Name";
    }

    /// <summary>
    /// Resets every stimulator to Disconnected, Manual and undefined, so the owner has to report
    /// states again after calling this.
    /// </summary>
    public void UpdateNumberOfStimulatorsPerHeadstage()
    {
      InitStateDictionaries();
      SetButtonsVisible(null);
      SetButtonGui();
      InitializeGUI();
    }

    /// <summary>
    /// Example: with 4 stimulators and an offset of 4, keys 5 to 8 are created. The returned
    /// dictionary holds the same Manual defaults, separate from currentStartModes, for the
    /// constructor's SetStartMode call.
    /// </summary>
    private Dictionary<int, SettingsStimulator.enStartMode> InitStateDictionaries()
    {
      Dictionary<int, SettingsStimulator.enStartMode> startModes = new Dictionary<int, SettingsStimulator.enStartMode>();
      currentStates                           = new Dictionary<int, enState>();
      currentStartModes                       = new Dictionary<int, SettingsStimulator.enStartMode>();
      stimulusAndElectrodeDefined             = new Dictionary<int, bool>();
      for (int id = 1 + Settings.OffsetOfFirstStimulus; id <= MaxNumberOfStimulators + Settings.OffsetOfFirstStimulus; id++)
      {
        currentStates.Add(id, enState.Disconnected);
        currentStartModes.Add(id, SettingsStimulator.enStartMode.Manual);
        stimulusAndElectrodeDefined.Add(id, false);
        startModes.Add(id, SettingsStimulator.enStartMode.Manual);
      }

      return startModes;
    }

    /// <summary>
    /// Copies Settings onto the grid and toolbar, so it is called again after Settings changes. The
    /// grid is rebuilt only once SetLayout has supplied a layout.
    /// </summary>
    internal void InitializeGUI() 
    {
      this.DoubleBuffered = true;

      grid.AutoSizeElements     = Settings.AutoSizeElements;
      if (!Settings.AutoSizeElements)
      {
        // With fixed element sizes the grid sizes itself, and ResizeAndPlaceGrid then only
        // positions it.
        grid.Size               = Settings.ElementSize;
        grid.AutoSize           = true;
      }
      grid.GridVisible          = Settings.GridVisible;
      grid.InteractiveBorder    = Settings.InteractiveBorder;
      grid.InteractiveBorderGap = Settings.InteractiveBorderGap;
      grid.GridBorder           = Settings.GridBorder;
      grid.UnselectedElementColor = Settings.UnselectedElementColor;
      grid.DragRectangleColor   = Settings.UnselectedElementColor;      
      grid.LabelsOnElectrodeVisible = Settings.LabelsOnElectrodeVisible;
      grid.ElectrodelabelFontSize   = Settings.ElectrodeLabelFontSize;
      
      SetButtonsVisible(null);
      SetButtonGui();

      if (layout.Count > 0)
      {
        grid.CreateGrid(GetGridElementsFromLayout(layout), Settings.ElementSize, Settings.GridStyle);
        ResizeAndPlaceGrid();
      }
      ExternalStimulationPanel.Visible = Settings.ExternalStimulationPanelVisible;
      MeaLayoutTitlePanel.Visible      = Settings.MeaLayoutTitlePanelVisible;
    }
    /// <summary>
    /// A NumberOfStimulatorButtonsPerHeadstage of -1 falls back to NumberOfStimulatorsPerHeadstage.
    /// </summary>
    private void SetButtonGui()
    {
      int numberOfStimulatorButtonsPerHeadstage;
      if (Settings.NumberOfStimulatorButtonsPerHeadstage != -1)
      {
        numberOfStimulatorButtonsPerHeadstage = Settings.NumberOfStimulatorButtonsPerHeadstage;
      } else
      {
        numberOfStimulatorButtonsPerHeadstage = Settings.NumberOfStimulatorsPerHeadstage;
      }

      foreach( var stgButton in stimulusButtons)
      {
        // Cycles the icons by position in a headstage. Example: with 4 per headstage, button 6
        // gives ((6 - 1) % 4) + 1 = 2, the blue icon; with 2 per headstage, button 5 gives 1,
        // green.
        int stgID = (((stgButton.Key -1) % numberOfStimulatorButtonsPerHeadstage) +1);
        stgButton.Value.Image = buttonImages[stgID];
      }
      if (Settings.HasNoElectrodeLayoutGrid)
      {
        toolStripButtonClearSelectedStimulus.Visible = false;
        toolStripButtonClearAllStimuli.Visible = false;
      }
    }

    /// <summary>
    /// Hides all 18 buttons, then shows the current headstage's ones. A null name map leaves
    /// tooltips unchanged; a non-null map has to contain every headstage ID, or the dictionary
    /// lookup throws.
    /// </summary>
    private void SetButtonsVisible(Dictionary<int, string> stimulatorNames)
    {
      foreach (var stgButton in stimulusButtons)
      {
        stgButton.Value.Visible = false;
      }
      foreach (var id in stimulusIDsForHeadstage)
      {
        stimulusButtons[id].Visible = true;       
        if(stimulatorNames != null)
        {
          stimulusButtons[id].ToolTipText = string.Format("Select Stimulus {0}", stimulatorNames[id]);
        }
      }
    }

    internal void SetColorScheme(Color controlBackColor, Color toolBarBackColor)
    {
      this.BackColor = controlBackColor;
      toolStrip.BackColor = toolBarBackColor;      
    }

    /// <summary>
    /// Only mirrors a value onto the two buttons, but setting Checked fires
    /// OnToolStripButtonArtefactSuppressionCheckedChanged for each button that changes, so
    /// EvtArtefactSuppression is still raised.
    /// </summary>
    internal void UpdateUIArtefactSuppression(SettingsStimulator.enArtefactSuppression artefactSuppression)
    {
      switch (artefactSuppression)
      {
        case SettingsStimulator.enArtefactSuppression.None:
          toolStripButtonBlanking.Checked = false;
          toolStripButtonDedicatedStim.Checked = false;
          break;
        case SettingsStimulator.enArtefactSuppression.Blanking:
          toolStripButtonBlanking.Checked = true;
          toolStripButtonDedicatedStim.Checked = false;
          break;
        case SettingsStimulator.enArtefactSuppression.Dedicated:
          toolStripButtonBlanking.Checked = false;
          toolStripButtonDedicatedStim.Checked = true;
          break;
        case SettingsStimulator.enArtefactSuppression.DedicatedAndBlanking:
          toolStripButtonBlanking.Checked = true;
          toolStripButtonDedicatedStim.Checked = true;
          break;
      } 
    }

    /// <summary>
    /// Order matters: layout is stored before ResizeAndPlaceGrid, which scans it for empty rows,
    /// and stimulusIDsForHeadstage before SetButtonsVisible, which iterates it. SetSelection(-1)
    /// drops any earlier selection and raises SelectStimulus with -1. The MEA ID and name go into
    /// ListModeData so it holds the MEA now in use.
    /// </summary>
    internal void SetLayout(List<InfoSite> l, string meaID, string meaName, Dictionary<int, string> stimulatorNames, List<int> stimuliForHeadstage)
    {
      layout = l;
      List<Tuple<Point, string>> gridElements = GetGridElementsFromLayout(layout);
      grid.CreateGrid(gridElements, Settings.ElementSize, Settings.GridStyle);
      ResizeAndPlaceGrid();
      LabelMeaTitle.Text = meaName;
      stimulusIDsForHeadstage = stimuliForHeadstage;
      SetButtonsVisible(stimulatorNames);
      SetSelection(-1);
      currentMeaID = meaID;
      ListModeData.MeaID = meaID;
      ListModeData.MeaName = meaName;
    }

    /// <summary>
    /// Leaves layout, selection and list-mode state untouched; only the drawn grid is cleared.
    /// </summary>
    internal void ClearLayout()
    {
      grid.ClearGrid();
      grid.Invalidate();
    }

    public void SetGridBackgroundImage(Image image)
    {
      grid.BackgroundImageLayout = ImageLayout.Stretch;
      grid.BackgroundImage       = image;
    }

    internal void SetMouseDragEnabled(bool enabled)
    {
      grid.DisableMouseDrag = !enabled;
    }

    /// <summary>
    /// Marshals to the UI thread when needed, then merges the given modes; IDs missing from the map
    /// keep their old mode.
    /// </summary>
    internal void SetStartMode(Dictionary<int, SettingsStimulator.enStartMode> startModes)
    {
      if (InvokeRequired)
      {
        Invoke(new Action<Dictionary<int, SettingsStimulator.enStartMode>>(SetStartMode), new object[] { startModes });
      } else
      {
        UpdateCurrentStartModes(startModes);
        UpdateToolbar();
      }
    }

    private void UpdateCurrentStartModes(Dictionary<int, SettingsStimulator.enStartMode> startModes)
    {
      foreach (KeyValuePair<int, SettingsStimulator.enStartMode> item in startModes)
      {
        currentStartModes[item.Key] = item.Value;
      }
    }

    /// <summary>
    /// List index i belongs to stimulus ID i + 1 + OffsetOfFirstStimulus; with an offset of 4,
    /// index 0 updates ID 5. A shorter list leaves later IDs unchanged.
    /// </summary>
    internal void SetStimulatorState(List<StimulationTool.enState> stateStimulus)
    {
      if (InvokeRequired)
      {
        Invoke(new Action<List<StimulationTool.enState>>(SetStimulatorState), new object[] { stateStimulus });
      } else
      {
        foreach (var iv in stateStimulus.WithIndex())
        {
          currentStates[iv.Index + 1 + Settings.OffsetOfFirstStimulus] = iv.Value;
        }
        // Before a handle exists the toolbar is not refreshed. Any Disconnected stimulator
        // disables Download; it is enabled again only by list-mode actions that mark a new
        // download as needed.
        if (IsHandleCreated == true)
        {
          UpdateToolbar();
          if (currentStates.ContainsValue(enState.Disconnected))
          {
            btnDownload.Enabled = false;
            btnDownload.BackColor = SystemColors.Control;            
          }

        }
      }
    }

    /// <summary>
    /// Stores the three permissions; UpdateToolbar combines them with stimulator states, so a
    /// permitted action can still end up disabled.
    /// </summary>
    internal void AllowUserInput(bool setupStg, bool startStg, bool stopStg)
    {
      if (InvokeRequired)
      {
        Invoke(new DelegateAllowUserInput(AllowUserInput), new object[] { setupStg, startStg, stopStg });
      } else
      {
        setupStgAllowed = setupStg;
        startStgAllowed = startStg;
        stopStgAllowed  = stopStg;
        if (IsHandleCreated == true)
        {
          UpdateToolbar();
        }
      }
    }
    private delegate void DelegateAllowUserInput(bool setupStg, bool startStg, bool stopStg);

    /// <summary>
    /// Unlike the other state setters this does not marshal to the UI thread, so callers have to be
    /// on it already.
    /// </summary>
    internal void SetStimulusDefinitionState(Dictionary<int, bool> stgDefined)
    {
      foreach (KeyValuePair<int, bool> item in stgDefined)
      {
        stimulusAndElectrodeDefined[item.Key] = item.Value;
      }
      UpdateToolbar();
    }

    /// <summary>
    /// Recomputes every enabled flag, image and tooltip from the state dictionaries,
    /// currentSelectionID and the permission flags, then reports the result through
    /// EvtGuiStateChanged. It only reads state and can be called after any change.
    /// </summary>
    private void UpdateToolbar()
    {
      // Stays true only when no stimulator from 1 + offset to NumberOfStimulatorsPerHeadstage +
      // offset is Disconnected; all those keys must exist in currentStates.
      bool atLeastOneStgSet             = true;
      int  numberOfStgsRunning          = 0;
      int  numberOfAllStgsRunning       = 0;
      for (int id = 1 + Settings.OffsetOfFirstStimulus; id <= Settings.NumberOfStimulatorsPerHeadstage + Settings.OffsetOfFirstStimulus; id++)
      {
        if (currentStates[id] == enState.Disconnected)
        {
          atLeastOneStgSet = false;
        }
      }
      // numberOfAllStgsRunning counts every running stimulator; numberOfStgsRunning counts only
      // the current headstage's ones, and that count alone decides the start/stop-all toggle
      // below.
      foreach (var item in currentStates)
      {
        if(item.Value == enState.Running)
        {
          numberOfAllStgsRunning++;
        }
        if (stimulusIDsForHeadstage.Contains(item.Key) && item.Value == enState.Running)
        {
          numberOfStgsRunning++;
        }
      }
      // True when nothing on the current headstage runs; clearing all sites, artefact suppression
      // and the activity map are enabled only then.
      bool allSitesWereReset            = numberOfStgsRunning == 0;
      int  numberOfStimulatorsOnRemote  = 0;
      // Counts stimulators in Manual start mode; the start-all button needs at least one.
      foreach (var startMode in currentStartModes.Values)
      {
        if (startMode == SettingsStimulator.enStartMode.Manual)
        {
          numberOfStimulatorsOnRemote++;
        }
      }
      // A single start needs the selected stimulus to be Manual, Idle and defined; a single stop
      // only needs it Running. With no selection (-1) the key is missing and both stay false.
      bool startSingleStgAllowed         = false; 
      if (currentStartModes.ContainsKey(currentSelectionID))
      {
        bool manualMode                  = currentStartModes[currentSelectionID] == SettingsStimulator.enStartMode.Manual;
        bool isIdle                      = currentStates[currentSelectionID] == enState.Idle;
        bool definitionsAreOk            = stimulusAndElectrodeDefined[currentSelectionID];
        startSingleStgAllowed            = manualMode && isIdle && definitionsAreOk;
      }
      bool stopSingleStgAllowed          = false;
      if (currentStates.ContainsKey(currentSelectionID))
      {
        stopSingleStgAllowed             = currentStates[currentSelectionID] == enState.Running;
      }
      // True as soon as any stimulator in the full ID range, not only the current headstage, could
      // be started.
      bool startAllStgs                  = false;
      for (int id = 1 + Settings.OffsetOfFirstStimulus; id <= MaxNumberOfStimulators + Settings.OffsetOfFirstStimulus; id++)
      {
        bool manualMode                  = currentStartModes[id] == SettingsStimulator.enStartMode.Manual;
        bool isIdle                      = currentStates[id] == enState.Idle;
        bool definitionsAreOk            = stimulusAndElectrodeDefined[id];
        if (manualMode && isIdle && definitionsAreOk)
        {
          startAllStgs = true;
          break;
        }
      }

      toolStripButtonClearSelectedStimulus.Enabled = currentSelectionID != -1 && setupStgAllowed;
      toolStripButtonDefineSelectedStimulus.Enabled = currentSelectionID != -1;
      // The single button acts as stop while the selection runs and as start otherwise.
      if (stopSingleStgAllowed == true)
      {
        toolStripButtonStartStopSelectedStimulus.Image       = Resources.CMOS_MEA_Control_stim_area_stop;
        toolStripButtonStartStopSelectedStimulus.ToolTipText = "Stop selected Stimulus";
        toolStripButtonStartStopSelectedStimulus.Enabled     = stopStgAllowed;
      } else
      {
        toolStripButtonStartStopSelectedStimulus.Image       = Resources.CMOS_MEA_Control_stim_area_start;
        if(downloadAndStart == true)
        {
          toolStripButtonStartStopSelectedStimulus.ToolTipText = "Download and start selected Stimulus\n(download only if necessary)";
        }
        else
        {
          toolStripButtonStartStopSelectedStimulus.ToolTipText = "Start selected Stimulus";
        }

        toolStripButtonStartStopSelectedStimulus.Enabled     = startSingleStgAllowed && startStgAllowed;
      }
      grid.EnableSelection                                   = setupStgAllowed;
      ExternalStimulationPanel.Enabled                       = currentSelectionID != -1 && setupStgAllowed;
      toolStripButtonClearAllStimuli.Enabled                 = allSitesWereReset && setupStgAllowed;
      toolStripButtonBlanking.Enabled                        = allSitesWereReset && setupStgAllowed;
      toolStripButtonDedicatedStim.Enabled                   = allSitesWereReset && setupStgAllowed && dedicatedElectrodesAllowed;     
      toolStripButtonDisplayActivityMap.Enabled              = allSitesWereReset && atLeastOneStgSet;

      // With nothing running on the headstage the all button shows play, otherwise stop; the
      // tooltip drops "all" when there is more than one stimulator group.
      if (allSitesWereReset == true)
      {
        toolStripButtonStartStopAllChannels.Image            = Resources.CMOS_MEA_Control_play_24;
        if(downloadAndStart == true)
        {
          string toolTipString;
          if (Settings.NumberOfStimulatorGroups > 1)
          {
            toolTipString = "Download and start Stimuli\n(download only if necessary)";
          } else
          {
            toolTipString = "Download and start all Stimuli\n(download only if necessary)";
          }
          toolStripButtonStartStopAllChannels.ToolTipText = toolTipString;
        } 
        else
        {
          string toolTipString;
          if (Settings.NumberOfStimulatorGroups > 1)
          {
            toolTipString = "Start Stimuli";
          }
          else
          {
            toolTipString = "Start all Stimuli";
          }
          toolStripButtonStartStopAllChannels.ToolTipText = toolTipString;
        }
      } else if(numberOfStgsRunning > 0)
      {
        toolStripButtonStartStopAllChannels.Image       = Resources.CMOS_MEA_Control_stop_24;
        string toolTipString;
        if (Settings.NumberOfStimulatorGroups > 1)
        {
          toolTipString = "Stop Stimuli";
        } 
        else
        {
          toolTipString = "Stop all Stimuli";
        }
        toolStripButtonStartStopAllChannels.ToolTipText = toolTipString;
      }

      // Enabled when a start is possible or something on the headstage can be stopped, and then
      // only if atLeastOneStgSet holds. Example: one Manual, Idle, defined stimulator with
      // starting permitted and none Disconnected gives enabled; the same with one Disconnected
      // gives disabled.
      if ( (numberOfStimulatorsOnRemote > 0 && startStgAllowed            && startAllStgs)
      || (numberOfStgsRunning          > 0 && stopStgAllowed) )
      {
        toolStripButtonStartStopAllChannels.Enabled      = atLeastOneStgSet;
      } else
      {
        toolStripButtonStartStopAllChannels.Enabled      = false;
      }

      // Passes the same permissions on to the settings view; the third argument also requires that
      // nothing on the headstage runs.
      StgSettingsView.EnableControls(setupStgAllowed, setupStgAllowed && dedicatedElectrodesAllowed, setupStgAllowed && allSitesWereReset, setupStgAllowed);
      // Sends the tooltip and enabled state just computed for the start/stop-all button, so
      // listeners can mirror that button.
      OnEvtGuiStateChanged(new GuiStateChangedEventArgs(toolStripButtonStartStopAllChannels.ToolTipText, toolStripButtonStartStopAllChannels.Enabled, numberOfStgsRunning, numberOfAllStgsRunning, downloadAndStart, startStgAllowed, stopStgAllowed, stimulusAndElectrodeDefined));
    }

    /// <summary>
    /// Snapshot of the toolbar state; StimulusDefined is copied in the constructor, so later
    /// changes to the view's dictionary do not alter an event already sent.
    /// </summary>
    public class GuiStateChangedEventArgs
    {
      public GuiStateChangedEventArgs(string startStopAllDescription, bool startStopAllEnabled, int numberOfStgsRunning, int numberOfAllStgsRunning, bool downloadAndStart, bool startStgAllowed, bool stopStgAllowed, Dictionary<int,bool> stimulusDefined)
      {
        StartStopAllDescription = startStopAllDescription;
        StartStopAllEnabled     = startStopAllEnabled;
        NumberOfStgsRunning     = numberOfStgsRunning;
        NumberOfAllStgsRunning  = numberOfAllStgsRunning;
        DownloadAndStart        = downloadAndStart;
        StartStgAllowed         = startStgAllowed;
        StopStgAllowed          = stopStgAllowed;
        StimulusDefined         = new Dictionary<int, bool>(stimulusDefined);
      }
      public string StartStopAllDescription { get; private set; }
      public bool   StartStopAllEnabled     { get; private set; }
      public int    NumberOfStgsRunning     { get; private set; }
      public int    NumberOfAllStgsRunning  { get; private set; }
      public bool   DownloadAndStart        { get; private set; }
      public bool   StartStgAllowed         { get; private set; }
      public bool   StopStgAllowed          { get; private set; }
      public Dictionary<int,bool>  StimulusDefined { get; private set; }

    }
    public event Action<GuiStateChangedEventArgs> EvtGuiStateChanged;
    protected virtual void OnEvtGuiStateChanged(GuiStateChangedEventArgs obj)
    {
      EvtGuiStateChanged?.Invoke(obj);
    }

    /// <summary>
    /// Redraws every stimulus's sites in its colour, other headstages included, but keeps only
    /// current-headstage entries in currentElectrodeSelection. The site lists are added as they
    /// are, not copied, so both selections share them.
    /// </summary>
    internal void UpdateSelection(ElectrodeSelection stimuliSites)
    {
      grid.ClearElements();
      foreach (var s in stimuliSites.Selection.Keys)
      {
        foreach (var elem in stimuliSites.Selection[s])
        {
          grid.SetElement(new Point(elem.GridX, elem.GridY), GetSelectedElementColor(s), elem.Name);
        }
      }

      currentElectrodeSelection = new ElectrodeSelection();
      foreach (var s in stimuliSites.Selection)
      {
        if (stimulusIDsForHeadstage.Contains(s.Key))
        {
          currentElectrodeSelection.Selection.Add(s.Key, s.Value);
        }
      }
    }
    /// <summary>
    /// Maps an ID to colour slot 1 to NumberOfStimulatorsPerHeadstage. Example: with 3 per
    /// headstage, ID 7 gives ((7 - 1) % 3) + 1 = 1, the same colour as IDs 1 and 4.
    /// </summary>
    private Color GetSelectedElementColor(int stimulusID)
    {
      return Settings.SelectedElementColor[(((stimulusID - 1) % Settings.NumberOfStimulatorsPerHeadstage) + 1)];
    }

    internal void SetToolStripPosition(DockStyle position) 
    {
      toolStrip.Dock = position;
    }

    internal void ShowToolStripButtonDisplayActivityMap(bool visible)
    {
      toolStripButtonDisplayActivityMap.Visible = visible;
    }
    internal void ShowToolStripButtonArtefactSuppression(bool visible)
    {
      toolStripButtonBlanking.Visible = visible;
      toolStripButtonDedicatedStim.Visible = visible;
    }
    internal void ShowToolStripButtonSettings(bool visible)
    {
      toolStripButtonSettings.Visible = visible;
      toolStripSeparator3.Visible     = visible;
    }
    internal void ShowToolStripButtonDefineStimulus(bool visible)
    {
      toolStripButtonDefineSelectedStimulus.Visible = visible;
    }
    /// <summary>
    /// Only changes tooltip wording; the commands sent on click stay the same.
    /// </summary>
    internal void CombineDownloadAndStart(bool combine)
    {
      downloadAndStart = combine;
      UpdateToolbar();
    }

    /// <summary>
    /// Converts sites to (grid position, name) pairs in layout order for SelectionGrid.CreateGrid.
    /// </summary>
    private List<Tuple<Point, string>> GetGridElementsFromLayout(List<InfoSite> l)
    {
      List<Tuple<Point, string>> gridElements = new List<Tuple<Point, string>>();
      foreach (InfoSite infoSite in l)
      {
        gridElements.Add(Tuple.Create(new Point(infoSite.GridX, infoSite.GridY), infoSite.Name));
      }
      return gridElements;
    }

    private void OnGridEvtMouseEnterGridElement(SelectionGrid.MousePositionEventArgs e)
    {
      SetElementPositionLabel(e.Type, e.Position);
    }

    /// <summary>
    /// For an element the matching site's name is shown; if several sites share a position the last
    /// one wins, and if none matches the label keeps its previous text.
    /// </summary>
    private void SetElementPositionLabel(SelectionGrid.enType type, Point position)
    {
      if (type == SelectionGrid.enType.Element)
      {
        foreach (InfoSite site in layout)
        {
          if (site.GridX == position.X && site.GridY == position.Y)
          {
            toolStripLabelCurrentElectrodePosition.Text = site.Name;
          }
        }
      } else if (type == SelectionGrid.enType.Row)
      {
        toolStripLabelCurrentElectrodePosition.Text = "Row (" + position.Y.ToString() + ")";
      } else if (type == SelectionGrid.enType.Column)
      {
        toolStripLabelCurrentElectrodePosition.Text = "Column (" + position.X.ToString() + ")";
      }
    }

    private void OnGridEvtMouseLeaveGridElement(EventArgs obj)
    {
      toolStripLabelCurrentElectrodePosition.Text = "---";
    }

    /// <summary>
    /// The rectangle bounds are inclusive and each cell is matched against the whole layout, so a 3
    /// by 2 drag scans the layout six times. Nothing is built when no one listens. In list mode
    /// SetSitesToPattern runs after the handlers, storing whatever UpdateSelection last put into
    /// currentElectrodeSelection.
    /// </summary>
    private void OnGridEvtSelection(SelectionGrid.SelectEventArgs e)
    {
      if (EvtSelection != null)
      {
        List<InfoSite> selectedInfoSites = new List<InfoSite>();

        for (int x = e.Left; x <= e.Right; x++)
        {
          for (int y = e.Top; y <= e.Bottom; y++)
          {
            foreach (InfoSite info in layout)
            {
              if (info.GridX == x && info.GridY == y)
              {
                selectedInfoSites.Add(info);
              }
            }
          }
        }
        if (listModeActive == true)
        {
          EvtSelection( new SelectionEventArgs(currentSelectionID, selectedInfoSites));
          SetSitesToPattern();
        } else
        {
          EvtSelection(new SelectionEventArgs(currentSelectionID, selectedInfoSites));
        }
      }
    }

    private void OnSettingsViewEvtOutputModeChanged(OutputModeChangedEventArgs obj)
    {
      EvtOutputModeChanged?.Invoke(obj);
    }

    /// <summary>
    /// Mirrors the settings view's choice onto the toolbar. Setting Checked runs
    /// OnToolStripButtonArtefactSuppressionCheckedChanged for each button that changes, so
    /// listeners can receive those values before obj itself is forwarded.
    /// </summary>
    private void OnSettingsViewEvtArtefactSuppressionChanged(ArtefactSuppressionEventArgs obj)
    {
      toolStripButtonBlanking.Checked = obj.ArtefactSuppression == SettingsStimulator.enArtefactSuppression.Blanking || obj.ArtefactSuppression == SettingsStimulator.enArtefactSuppression.DedicatedAndBlanking;
      toolStripButtonDedicatedStim.Checked = obj.ArtefactSuppression == SettingsStimulator.enArtefactSuppression.Dedicated || obj.ArtefactSuppression == SettingsStimulator.enArtefactSuppression.DedicatedAndBlanking;
      if (EvtArtefactSuppression != null)
      {
        EvtArtefactSuppression(obj);
      }
    }

    /// <summary>
    /// The Tag strings "1" to "18" are set on the buttons in InitializeComponent and parsed here to
    /// the stimulus ID.
    /// </summary>
    private void OnToolStripButtonSelectStimulus(object sender, EventArgs e)
    {
      ToolStripButton sendingButton = (ToolStripButton)sender;
      int selectionID = Int32.Parse((string)sendingButton.Tag);
      SetSelection(selectionID);
    }

    /// <summary>
    /// Resets button colours and currentSelectionID without refreshing the toolbar or raising
    /// EvtControl, unlike SetSelection(-1).
    /// </summary>
    public void ClearSelection()
    {
      foreach (KeyValuePair<int, ToolStripButton> item in stimulusButtons)
      {
        item.Value.BackColor = toolStrip.BackColor;
      }
      grid.DragRectangleColor = Settings.UnselectedElementColor;
      currentSelectionID      = -1;
    }

    public void SetNewMeaArray(int stimulatorIndex)
    {
      SetSelection(stimulatorIndex);
    }
    /// <summary>
    /// Choosing the current ID again, or -1, deselects; any other ID highlights its button and
    /// colours the drag rectangle. Either way the toolbar is refreshed and SelectStimulus is raised
    /// with the resulting ID. Example: with 2 current, clicking 2 gives -1 and clicking 3 gives 3.
    /// </summary>
    private void SetSelection(int selectionID)
    {
      if (selectionID == currentSelectionID || selectionID == -1)
      {
        if (currentSelectionID != -1)
        {
          stimulusButtons[currentSelectionID].BackColor = toolStrip.BackColor;
        }
        grid.DragRectangleColor = Settings.UnselectedElementColor;
        currentSelectionID      = -1;
      } else
      {
        foreach (KeyValuePair<int, ToolStripButton> item in stimulusButtons)
        {
          item.Value.BackColor = toolStrip.BackColor;
        }
        stimulusButtons[selectionID].BackColor  = Color.LightGreen;
        grid.DragRectangleColor = GetSelectedElementColor(selectionID);
        currentSelectionID      = selectionID;
      }
      UpdateToolbar();

      if (EvtControl != null)
      {
        List<int> stimulusIDs = new List<int>() { currentSelectionID };
        EvtControl(new ControlEventArgs(stimulusIDs, enCommand.SelectStimulus));
      }
    }

    /// <summary>
    /// Clears the sites of every stimulus on the current headstage, not of all stimulators.
    /// </summary>
    private void OnToolStripButtonClearAllStimuli(object sender, EventArgs e)
    {
      if (EvtControl != null)
      {
        EvtControl(new ControlEventArgs(stimulusIDsForHeadstage, enCommand.ClearSiteSelection));
      }
    }

    private void OnToolStripButtonClearSelectedStimuli(object sender, EventArgs e)
    {
      if (EvtControl != null)
      {
        List<int> stimulusIDs = new List<int>() { currentSelectionID };
        EvtControl(new ControlEventArgs(stimulusIDs, enCommand.ClearSiteSelection));
      }
    }

    private void OnToolStripButtonDefineSelectedStimulus(object sender, EventArgs e)
    {
      if (EvtControl != null)
      {
        List<int> stimulusIDs = new List<int>() { currentSelectionID };
        EvtControl(new ControlEventArgs(stimulusIDs, enCommand.DefineStimulusDlg));
      }
    }

    /// <summary>
    /// Chooses start or stop from the selected stimulus's state at click time; states other than
    /// Idle and Running send nothing.
    /// </summary>
    private void OnToolStripButtonStartStopSingleChannelClick(object sender, EventArgs e)
    {
      if (currentSelectionID == -1)
      {
        return;
      }
      if (EvtControl != null)
      {
        List<int> stimulusIDs = new List<int>() { currentSelectionID };
        if (currentStates[currentSelectionID] == enState.Idle)
        {
          EvtControl(new ControlEventArgs(stimulusIDs, enCommand.StartStimulation));
        } else if (currentStates[currentSelectionID] == enState.Running)
        {
          EvtControl(new ControlEventArgs(stimulusIDs, enCommand.StopStimulation));
        }
      }
    }

    /// <summary>
    /// Walks currentStates in the dictionary's enumeration order: the first Running entry turns
    /// this into a stop of all running stimulators, while a Disconnected entry met before any
    /// Running one ends the click with nothing sent.
    /// </summary>
    private void OnToolStripButtonStartStopAllChannelsClick(object sender, EventArgs e)
    {
      if (EvtControl != null)
      {
        enState state = enState.Idle;
        foreach (enState one in currentStates.Values)
        {
          if (one == enState.Running)
          {
            state = enState.Running;
            break;
          }
          if (one == enState.Disconnected)
          {
            return;
          }
        }
        if (state == enState.Idle)
        {
          List<int> stimulusIDs = MakeStimulusIDsForStart();
          if (EvtControl != null)
          {
            EvtControl(new ControlEventArgs(stimulusIDs, enCommand.StartStimulation));
          }
        } else if (state == enState.Running)
        {
          List<int> stimulusIDs = MakeStimulusIDsForStop();
          if (EvtControl != null)
          {
            EvtControl(new ControlEventArgs(stimulusIDs, enCommand.StopStimulation));
          }
        }
      }
    }

    /// <summary>
    /// The start list holds every stimulator in Manual start mode across the full ID range,
    /// whatever its state or headstage.
    /// </summary>
    internal List<int> MakeStimulusIDsForStart()
    {
      List<int> stimulusIDs = new List<int>();
      foreach (var stimulusID in currentStartModes.Keys)
      {
        if (currentStartModes[stimulusID] == SettingsStimulator.enStartMode.Manual)
        {
          stimulusIDs.Add(stimulusID);
        }
      }

      return stimulusIDs;
    }

    /// <summary>
    /// The stop list holds every Running stimulator across the full ID range.
    /// </summary>
    internal List<int> MakeStimulusIDsForStop()
    {
      List<int> stimulusIDs = new List<int>();
      foreach (var stimulusID in currentStates.Keys)
      {
        if (currentStates[stimulusID] == StimulationTool.enState.Running)
        {
          stimulusIDs.Add(stimulusID);
        }
      }
      return stimulusIDs;
    }

    /// <summary>
    /// Sends NeedBackgroundImage with an empty ID list; the image comes back through
    /// SetGridBackgroundImage if the owner supplies one.
    /// </summary>
    private void OnToolStripButtonDisplayActivityMapClick(object sender, EventArgs e)
    {
      if (EvtControl != null)
      {
        List<int> stimulusIDs = new List<int>();
        EvtControl(new ControlEventArgs(stimulusIDs, enCommand.NeedBackgroundImage));
      }
    }

    /// <summary>
    /// Runs for each button whose Checked changes and always reads both buttons, so the value sent
    /// is the pair at that moment: both checked gives DedicatedAndBlanking, neither gives None.
    /// </summary>
    private void OnToolStripButtonArtefactSuppressionCheckedChanged(object sender, EventArgs e)
    {
      StgSettingsView.SetArtefactSuppression(toolStripButtonBlanking.Checked, toolStripButtonDedicatedStim.Checked);
      SettingsStimulator.enArtefactSuppression artefactSuppression = SettingsStimulator.enArtefactSuppression.None;
      if (toolStripButtonBlanking.Checked && toolStripButtonDedicatedStim.Checked)
      {
        artefactSuppression = SettingsStimulator.enArtefactSuppression.DedicatedAndBlanking;
      } else if (toolStripButtonBlanking.Checked)
      {
        artefactSuppression = SettingsStimulator.enArtefactSuppression.Blanking;
      } else if (toolStripButtonDedicatedStim.Checked)
      {
        artefactSuppression = SettingsStimulator.enArtefactSuppression.Dedicated;
      }
      if (EvtArtefactSuppression != null)
      {
        EvtArtefactSuppression(new ArtefactSuppressionEventArgs(artefactSuppression));
      }
    }
    /// <summary>
    /// The modal dialog works on the shared StgSettingsView, whose change events reach this control
    /// through the handlers wired in the constructor.
    /// </summary>
    private void OnToolStripButtonSettingsClick(object sender, EventArgs e)
    {
      DlgSettings dlg = new DlgSettings(StgSettingsView);
      dlg.ShowDialog();
    }

    /// <summary>
    /// preventControlAction keeps CheckBoxExternalStimulation_CheckedChanged from raising
    /// EvtExternaStimulationEnabled back towards the caller.
    /// </summary>
    public void SetExternalStimulationEnabled(bool enabled)
    {
      preventControlAction          = true;
      CheckBoxExternalStimulation.Checked = enabled;
      preventControlAction          = false;
    }

    private void CheckBoxExternalStimulation_CheckedChanged(object sender, EventArgs e)
    {
      if (preventControlAction == false)
      {
        OnEvtExternaStimulationEnabled(CheckBoxExternalStimulation.Checked);
        UpdateToolbar();
      }
    }

    public event Action<bool> EvtExternaStimulationEnabled;
    private void OnEvtExternaStimulationEnabled(bool obj)
    {
      EvtExternaStimulationEnabled?.Invoke(obj);
    }

    /// <summary>
    /// Setting it refreshes the toolbar, since the dedicated-electrode button and the settings view
    /// depend on it.
    /// </summary>
    public bool DedicatedElectrodesAllowed
    {
      get
      {
        return dedicatedElectrodesAllowed;
      }

      set
      {
        dedicatedElectrodesAllowed = value;
        UpdateToolbar();
      }
    }
    /// <summary>
    /// Stimulus 1 becomes current unless it already is; the check matters because SetSelection with
    /// the current ID deselects. On enable, the first pattern is selected, which raises the
    /// pattern-change events, and the loop count is loaded from ListModeData.
    /// </summary>
    public void SetListModeActive(bool enable)
    {
      ListModePanel.Visible = enable;
      listModeActive        = enable;
      if(currentSelectionID != 1)
      {
        SetSelection(1);
      }

      if (enable == true)
      {
        if (lbListModePatterns.Items.Count > 0)
        {
          btnDownload.Enabled = true;
          btnDownload.BackColor = Color.LightSalmon;
          lbListModePatterns.SelectedIndex = 0;
        } else
        {
          btnDownload.Enabled = false;
          btnDownload.BackColor = SystemColors.Control;
        }

        SetListModeLoopCount();
      }

    }

    /// <summary>
    /// Unchecked Loop gives 0; with Loop checked, combo index 0 ("infinite") gives -1 and indices 1
    /// to 3 give 1 to 3. A checked Loop with no combo selection also gives -1.
    /// </summary>
    private int GetListModeLoopCount()
    {
      int loopCount = -1;
      if (!cbLoop.Checked)
      {
        loopCount = 0;
      } else
      {
        if (cbLoopCount.SelectedIndex == 0)
        {
          loopCount = -1;
        } else if (cbLoopCount.SelectedIndex == 1)
        {
          loopCount = 1;
        } else if (cbLoopCount.SelectedIndex == 2)
        {
          loopCount = 2;
        } else if (cbLoopCount.SelectedIndex == 3)
        {
          loopCount = 3;
        }
      }
      return loopCount;
    }

    /// <summary>
    /// Inverse of GetListModeLoopCount for the combo box only: the Loop check box is not set here,
    /// and counts other than -1, 1, 2 and 3 leave the combo as it was.
    /// </summary>
    private void SetListModeLoopCount()
    {
      int loopCount = ListModeData.LoopCount;
      if (!ListModeData.Loop)
      {
        cbLoopCount.Enabled = false;
        return;
      }
      if (loopCount == -1)
      {
        cbLoopCount.SelectedIndex = 0;
      } else if (loopCount == 1)
      {
        cbLoopCount.SelectedIndex = 1;
      } else if (loopCount == 2)
      {
        cbLoopCount.SelectedIndex = 2;
      } else if (loopCount == 3)
      {
        cbLoopCount.SelectedIndex = 3;
      }
    }
    /// <summary>
    /// Download sends the whole ListModeData; the button then turns grey and disabled until an edit
    /// marks the list as changed again with the LightSalmon colour.
    /// </summary>
    private void btnDownload_Click(object sender, EventArgs e)
    {
      OnEvtListModeCommand(new ListModeCommandArgs(EnListModeCommand.Download, ListModeData, cbLoop.Checked, GetListModeLoopCount()));
      btnDownload.Enabled = false;
      btnDownload.BackColor = SystemColors.Control;
      // Moves the current pattern back to the first one after a download.
      if (lbListModePatterns.Items.Count > 0)
      {
        lbListModePatterns.SelectedIndex = 0;
      }
    }

    private void btnSetPattern_Click(object sender, EventArgs e)
    {
      if (currentSelectionID != -1)
      {
        SetSitesToPattern();
      }
    }

    /// <summary>
    /// With no current pattern a new one named "P" is created from currentElectrodeSelection;
    /// otherwise the current pattern's sites are replaced and its list item reassigned so the list
    /// box shows it again. Download is re-armed only while no stimulator is Disconnected.
    /// </summary>
    private void SetSitesToPattern()
    {
      if (ListModeData.GetCurrentPattern() == null)
      {
        ListModeData.AddPattern("P", currentElectrodeSelection);
        lbListModePatterns.Items.Add(ListModeData.GetCurrentPattern());
      } else
      {
        ListModeData.SetSitesToCurrentPattern(currentElectrodeSelection);
        lbListModePatterns.Items[ListModeData.GetCurrentPatternIndex()] = ListModeData.GetCurrentPattern();
      }
      if (!currentStates.ContainsValue(enState.Disconnected))
      {
        btnDownload.Enabled = true;
        btnDownload.BackColor = Color.LightSalmon;
      }
    }

    /// <summary>
    /// A limit of 0 means unlimited. Example: with a limit of 8 and 8 items in the list, adding is
    /// refused.
    /// </summary>
    private bool IsMaxNumberOfPatterns()
    {
      if (Settings.MaxNumberOfListModePatterns == 0)
      {
        return false;
      }
      if (lbListModePatterns.Items.Count == Settings.MaxNumberOfListModePatterns)
      {
        return true;
      } else
      {
        return false;
      }
    }

    /// <summary>
    /// Needs a selected stimulus. Without a current pattern it acts like Set, creating "P" from
    /// currentElectrodeSelection; otherwise AddClone's result is appended, selected and drawn
    /// through UpdateSelection.
    /// </summary>
    private void btnClone_Click(object sender, EventArgs e)
    {
      if (currentSelectionID != -1)
      {
        if (IsMaxNumberOfPatterns() == true)
        {
          MessageBox.Show(string.Format("Maximum number of patterns ({0}) reached. Cannot add pattern", Settings.MaxNumberOfListModePatterns));
          return;
        }
        if (ListModeData.GetCurrentPattern() == null)
        {
          ListModeData.AddPattern("P", currentElectrodeSelection);
          lbListModePatterns.Items.Add(ListModeData.GetCurrentPattern());
        } else
        {
          var clone = ListModeData.AddClone();
          lbListModePatterns.Items.Add(ListModeData.GetCurrentPattern());
          // SetSelected runs the list box change handler, which moves ListModeData's current index
          // and raises the pattern-change events.
          lbListModePatterns.SetSelected(lbListModePatterns.Items.Count - 1, true);
          UpdateSelection(clone.Sites);
        }
        if (!currentStates.ContainsValue(enState.Disconnected))
        {
          btnDownload.Enabled = true;
          btnDownload.BackColor = Color.LightSalmon;
        }
      }
    }
    protected void OnEvtListModeCommand(ListModeCommandArgs obj)
    {
      EvtListModeCommand?.Invoke(obj);
    }

    /// <summary>
    /// Removes the selected list item and ListModeData's current pattern, which
    /// lbListModePatterns_SelectedIndexChanged sets from the list selection.
    /// </summary>
    private void btnRemove_Click(object sender, EventArgs e)
    {
      if (lbListModePatterns.SelectedIndex != -1)
      {
        int selectedPattern = lbListModePatterns.SelectedIndex;
        lbListModePatterns.Items.RemoveAt(lbListModePatterns.SelectedIndex);
        ListModeData.RemoveCurrentPattern();
        if (lbListModePatterns.Items.Count > 0)
        {
          // The list is rebuilt from ElectrodePatterns so names are shown fresh; removing index 3
          // then selects 2, removing index 0 selects the new index 0.
          int newSelected = selectedPattern == 0 ? 0 : selectedPattern - 1;
          lbListModePatterns.BeginUpdate();
          lbListModePatterns.Items.Clear();
          foreach (var item in ListModeData.ElectrodePatterns)
          {
            lbListModePatterns.Items.Add(item);
          }
          lbListModePatterns.EndUpdate();
          lbListModePatterns.SetSelected(newSelected, true);
        } else
        {
          btnDownload.Enabled = false;
          btnDownload.BackColor = SystemColors.Control;
        }
        // Redraws the grid with the sites of the pattern that is now current, if any remain.
        if (ListModeData.GetCurrentPattern() != null)
        {
          UpdateSelection(ListModeData.GetCurrentPattern().Sites);
        }
      }
    }

    /// <summary>
    /// Index -1, as after clearing the list, is ignored. Otherwise ListModeData's index follows the
    /// list, the owner gets PatternIndexChanged without pattern data, then EvtSwitchSelection with
    /// the pattern itself.
    /// </summary>
    private void lbListModePatterns_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (lbListModePatterns.SelectedIndex != -1)
      {
        ListModeData.SetCurrentPatternIndex(lbListModePatterns.SelectedIndex);
        OnEvtListModeCommand(new ListModeCommandArgs(EnListModeCommand.PatternIndexChanged, null, cbLoop.Checked, GetListModeLoopCount()));
        OnEvtSwitchSelection(ListModeData.GetCurrentPattern());
      }
    }

    /// <summary>
    /// Unlike Clone this does not require a selection: the new pattern "P1" is built from the
    /// current headstage's IDs with an empty site list under currentSelectionID, then selected and
    /// drawn.
    /// </summary>
    private void btnAdd_Click(object sender, EventArgs e)
    {
      if (IsMaxNumberOfPatterns() == true)
      {
        MessageBox.Show(string.Format("Maximum number of patterns ({0}) reached. Cannot add pattern", Settings.MaxNumberOfListModePatterns));
        return;
      }
      ElectrodeSelection selection = new ElectrodeSelection(stimulusIDsForHeadstage);
      selection.Selection[currentSelectionID] = new List<InfoSite>();

      ListModeData.AddPattern("P1", selection);
      lbListModePatterns.Items.Add(ListModeData.GetCurrentPattern());
      lbListModePatterns.SetSelected(lbListModePatterns.Items.Count - 1, true);
      UpdateSelection(ListModeData.GetCurrentPattern().Sites);

      if (!currentStates.ContainsValue(enState.Disconnected))
      {
        btnDownload.Enabled = true;
        btnDownload.BackColor = Color.LightSalmon;
      }
    }

    /// <summary>
    /// Marshals to the UI thread. Setting SelectedIndex also runs the list box change handler, so
    /// the owner receives the pattern-change events for this index; the index has to lie within the
    /// list.
    /// </summary>
    public void UpdateListModeCurrentPatternIndex(int index)
    {
      if (InvokeRequired)
      {
        Invoke(new Action<int>(UpdateListModeCurrentPatternIndex), new object[] { index });
      } else
      {
        if (lbListModePatterns.Items.Count > 0)
        {
          lbListModePatterns.SelectedIndex = index;
          ListModeData.SetCurrentPatternIndex(index);
        }
      }
    }

    /// <summary>
    /// Sends Restart without pattern data, then returns the list to the first pattern.
    /// </summary>
    private void btnRestart_Click(object sender, EventArgs e)
    {
      OnEvtListModeCommand(new ListModeCommandArgs(EnListModeCommand.Restart, null, cbLoop.Checked, GetListModeLoopCount()));
      if(lbListModePatterns.Items.Count >0)
      {
        lbListModePatterns.SelectedIndex = 0;
      }
    }

    /// <summary>
    /// Any loop change marks the list for a new download when no stimulator is Disconnected;
    /// turning looping on defaults the count to "infinite" if none is chosen.
    /// </summary>
    private void cbLoop_CheckedChanged(object sender, EventArgs e)
    {
      if (!currentStates.ContainsValue(enState.Disconnected))
      {
        btnDownload.Enabled = true;
        btnDownload.BackColor = Color.LightSalmon;
      }
      if (cbLoop.Checked)
      {
        cbLoopCount.Enabled = true;
        if (cbLoopCount.SelectedIndex == -1)
        {
          cbLoopCount.SelectedIndex = 0;
        }
      } else
      {
        cbLoopCount.Enabled = false;
      }
    }

    /// <summary>
    /// Re-arms Download whenever patterns exist, without checking stimulator states.
    /// </summary>
    public void ResetListModeAfterDeviceArrival()
    {
      if (lbListModePatterns.Items.Count > 0)
      {
        btnDownload.Enabled = true;
        btnDownload.BackColor = Color.LightSalmon;
      }
    }

    /// <summary>
    /// Write errors are shown in a message box and leave the list as it was.
    /// </summary>
    private void btnSavePattern_Click(object sender, EventArgs e)
    {
      SaveFileDialog sfd = new SaveFileDialog();
      sfd.Filter = "Stimulus files (*.lmp)|*.lmp";
      sfd.Title = "Export List Mode patterns";
      if (!String.IsNullOrEmpty(PathToStimulusPatternFiles))
      {
        sfd.InitialDirectory = PathToStimulusPatternFiles;
      }
      if (sfd.ShowDialog() == DialogResult.OK)
      {
        try
        {
          ListModeData.Write(sfd.FileName);
        } catch (Exception ex)
        {
          MessageBox.Show("Could not write electrode pattern file: " + ex.Message);
        }
      }
    }

    private void btnLoadPattern_Click(object sender, EventArgs e)
    {
      OpenFileDialog ofd = new OpenFileDialog();
      ofd.Filter = "List mode pattern files (*.lmp)|*.lmp";
      ofd.Title = "Import List Mode patterns";
      if (!String.IsNullOrEmpty(PathToStimulusPatternFiles))
      {
        ofd.InitialDirectory = PathToStimulusPatternFiles;
      }
      if (ofd.ShowDialog() == DialogResult.OK)
      {
        try
        {
          // The MEA ID is read first so a file for another layout is refused before Read replaces
          // the patterns; any read failure is shown in a message box.
          string meaID = ListModeData.ReadMeaID(ofd.FileName);
          if (meaID != currentMeaID)
          {
            MessageBox.Show("Could not load  electrode pattern file " + ofd.FileName + ": MEA layouts are not compatible: Current: "+ currentMeaID +", File: "+ meaID);
            return;
          }
          ListModeData.Read(ofd.FileName);
          lbListModePatterns.Items.Clear();
          foreach (var item in ListModeData.ElectrodePatterns)
          {
            lbListModePatterns.Items.Add(item);
          }
          if (lbListModePatterns.Items.Count > 0)
          {
            btnDownload.Enabled = true;
            btnDownload.BackColor = Color.LightSalmon;
            lbListModePatterns.SelectedIndex = 0;
          } else
          {
            btnDownload.Enabled = false;
            btnDownload.BackColor = SystemColors.Control;
          }
        } catch (Exception ex)
        {
          MessageBox.Show("Could not read electrode pattern file " + ofd.FileName + ": " + ex.Message);
        }
      }
    }

    /// <summary>
    /// Refills the list box from ListModeData after the owner changed it, selects the first pattern
    /// and loads the loop controls.
    /// </summary>
    internal void SetListModePatterns()
    {
      lbListModePatterns.Items.Clear();
      foreach (var item in ListModeData.ElectrodePatterns)
      {
        lbListModePatterns.Items.Add(item);
      }
      if (lbListModePatterns.Items.Count > 0)
      {
        btnDownload.Enabled = true;
        btnDownload.BackColor = Color.LightSalmon;
        lbListModePatterns.SelectedIndex = 0;
      } else
      {
        btnDownload.Enabled = false;
        btnDownload.BackColor = SystemColors.Control;
      }
      cbLoopCount.Enabled = ListModeData.Loop;
      SetListModeLoopCount();
    }

    /// <summary>
    /// Any loop-count change re-arms Download, also when the index is set from code by
    /// SetListModeLoopCount or cbLoop_CheckedChanged.
    /// </summary>
    private void cbLoopCount_SelectedIndexChanged(object sender, EventArgs e)
    {
      btnDownload.Enabled = true;
      btnDownload.BackColor = Color.LightSalmon;
    }

    /// <summary>
    /// Disposes the components container when disposing, then the base control with its child
    /// controls.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Builds the toolbar, the grid host panel, the title and external-stimulation strips and the
    /// list-mode panel, and wires their handlers. Select buttons carry Tag "1" to "18"; the
    /// list-mode and external-stimulation panels start hidden; cbLoopCount lists "infinite", "1",
    /// "2", "3" in the index order GetListModeLoopCount expects.
    /// </summary>
    private void InitializeComponent()
    {
      toolStrip = new System.Windows.Forms.ToolStrip();
      toolStripLabelCurrentElectrodePosition = new System.Windows.Forms.ToolStripLabel();
      toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
      toolStripButtonSelectStimulus1 = new System.Windows.Forms.ToolStripButton();
      toolStripButtonSelectStimulus2 = new System.Windows.Forms.ToolStripButton();
      toolStripButtonSelectStimulus3 = new System.Windows.Forms.ToolStripButton();
      toolStripButtonSelectStimulus4 = new System.Windows.Forms.ToolStripButton();
      toolStripButtonSelectStimulus5 = new System.Windows.Forms.ToolStripButton();
      toolStripButtonSelectStimulus6 = new System.Windows.Forms.ToolStripButton();
      toolStripButtonSelectStimulus7 = new System.Windows.Forms.ToolStripButton();
      toolStripButtonSelectStimulus8 = new System.Windows.Forms.ToolStripButton();
      toolStripButtonSelectStimulus9 = new System.Windows.Forms.ToolStripButton();
      toolStripButtonSelectStimulus10 = new System.Windows.Forms.ToolStripButton();
      toolStripButtonSelectStimulus11 = new System.Windows.Forms.ToolStripButton();
      toolStripButtonSelectStimulus12 = new System.Windows.Forms.ToolStripButton();
      toolStripButtonSelectStimulus13 = new System.Windows.Forms.ToolStripButton();
      toolStripButtonSelectStimulus14 = new System.Windows.Forms.ToolStripButton();
      toolStripButtonSelectStimulus15 = new System.Windows.Forms.ToolStripButton();
      toolStripButtonSelectStimulus16 = new System.Windows.Forms.ToolStripButton();
      toolStripButtonSelectStimulus17 = new System.Windows.Forms.ToolStripButton();
      toolStripButtonSelectStimulus18 = new System.Windows.Forms.ToolStripButton();
      toolStripButtonDefineSelectedStimulus = new System.Windows.Forms.ToolStripButton();
      toolStripButtonClearSelectedStimulus = new System.Windows.Forms.ToolStripButton();
      toolStripButtonStartStopSelectedStimulus = new System.Windows.Forms.ToolStripButton();
      toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
      toolStripButtonClearAllStimuli = new System.Windows.Forms.ToolStripButton();
      toolStripButtonBlanking = new System.Windows.Forms.ToolStripButton();
      toolStripButtonDedicatedStim = new System.Windows.Forms.ToolStripButton();
      toolStripButtonDisplayActivityMap = new System.Windows.Forms.ToolStripButton();
      toolStripButtonStartStopAllChannels = new System.Windows.Forms.ToolStripButton();
      toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
      toolStripButtonSettings = new System.Windows.Forms.ToolStripButton();
      MeaLayoutGridPanel = new System.Windows.Forms.Panel();
      MeaLayoutPanel = new System.Windows.Forms.Panel();
      ExternalStimulationPanel = new System.Windows.Forms.Panel();
      CheckBoxExternalStimulation = new System.Windows.Forms.CheckBox();
      MeaLayoutTitlePanel = new System.Windows.Forms.Panel();
      LabelMeaTitle = new System.Windows.Forms.Label();
      ListModePanel = new System.Windows.Forms.Panel();
      cbLoopCount = new System.Windows.Forms.ComboBox();
      btnLoadPattern = new System.Windows.Forms.Button();
      btnSavePattern = new System.Windows.Forms.Button();
      cbLoop = new System.Windows.Forms.CheckBox();
      btnRestart = new System.Windows.Forms.Button();
      btnAdd = new System.Windows.Forms.Button();
      btnRemove = new System.Windows.Forms.Button();
      btnDownload = new System.Windows.Forms.Button();
      btnClone = new System.Windows.Forms.Button();
      btnSetPattern = new System.Windows.Forms.Button();
      lbListModePatterns = new System.Windows.Forms.ListBox();
      toolStrip.SuspendLayout();
      MeaLayoutPanel.SuspendLayout();
      ExternalStimulationPanel.SuspendLayout();
      MeaLayoutTitlePanel.SuspendLayout();
      ListModePanel.SuspendLayout();
      SuspendLayout();
      // 
      // toolStrip
      // 
      toolStrip.BackColor = System.Drawing.SystemColors.Control;
      toolStrip.Dock = System.Windows.Forms.DockStyle.Bottom;
      toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
      toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { toolStripLabelCurrentElectrodePosition, toolStripSeparator1, toolStripButtonSelectStimulus1, toolStripButtonSelectStimulus2, toolStripButtonSelectStimulus3, toolStripButtonSelectStimulus4, toolStripButtonSelectStimulus5, toolStripButtonSelectStimulus6, toolStripButtonSelectStimulus7, toolStripButtonSelectStimulus8, toolStripButtonSelectStimulus9, toolStripButtonSelectStimulus10, toolStripButtonSelectStimulus11, toolStripButtonSelectStimulus12, toolStripButtonSelectStimulus13, toolStripButtonSelectStimulus14, toolStripButtonSelectStimulus15, toolStripButtonSelectStimulus16, toolStripButtonSelectStimulus17, toolStripButtonSelectStimulus18, toolStripButtonDefineSelectedStimulus, toolStripButtonClearSelectedStimulus, toolStripButtonStartStopSelectedStimulus, toolStripSeparator2, toolStripButtonClearAllStimuli, toolStripButtonBlanking, toolStripButtonDedicatedStim, toolStripButtonDisplayActivityMap, toolStripButtonStartStopAllChannels, toolStripSeparator3, toolStripButtonSettings });
      toolStrip.Location = new System.Drawing.Point(0, 351);
      toolStrip.Name = "toolStrip";
      toolStrip.Size = new System.Drawing.Size(520, 31);
      toolStrip.TabIndex = 0;
      toolStrip.Text = "toolStrip";
      // 
      // toolStripLabelCurrentElectrodePosition
      // 
      toolStripLabelCurrentElectrodePosition.AutoSize = false;
      toolStripLabelCurrentElectrodePosition.AutoToolTip = true;
      toolStripLabelCurrentElectrodePosition.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
      toolStripLabelCurrentElectrodePosition.Name = "toolStripLabelCurrentElectrodePosition";
      toolStripLabelCurrentElectrodePosition.Size = new System.Drawing.Size(60, 22);
      toolStripLabelCurrentElectrodePosition.Text = "---";
      toolStripLabelCurrentElectrodePosition.ToolTipText = "View electrode names (move mouse pointer over the MEA)";
      // 
      // toolStripSeparator1
      // 
      toolStripSeparator1.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
      toolStripSeparator1.Name = "toolStripSeparator1";
      toolStripSeparator1.Size = new System.Drawing.Size(6, 31);
      // 
      // toolStripButtonSelectStimulus1
      // 
      toolStripButtonSelectStimulus1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      toolStripButtonSelectStimulus1.Image = Properties.Resources.CMOS_MEA_Control_stim_area_green;
      toolStripButtonSelectStimulus1.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
      toolStripButtonSelectStimulus1.ImageTransparentColor = System.Drawing.Color.Magenta;
      toolStripButtonSelectStimulus1.Name = "toolStripButtonSelectStimulus1";
      toolStripButtonSelectStimulus1.Size = new System.Drawing.Size(28, 28);
      toolStripButtonSelectStimulus1.Tag = "1";
      toolStripButtonSelectStimulus1.Text = "toolStripButton1";
      toolStripButtonSelectStimulus1.ToolTipText = "Select Stimulus 1";
      toolStripButtonSelectStimulus1.Click += OnToolStripButtonSelectStimulus;
      // 
      // toolStripButtonSelectStimulus2
      // 
      toolStripButtonSelectStimulus2.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      toolStripButtonSelectStimulus2.Image = Properties.Resources.CMOS_MEA_Control_stim_area_blue;
      toolStripButtonSelectStimulus2.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
      toolStripButtonSelectStimulus2.ImageTransparentColor = System.Drawing.Color.Magenta;
      toolStripButtonSelectStimulus2.Name = "toolStripButtonSelectStimulus2";
      toolStripButtonSelectStimulus2.Size = new System.Drawing.Size(28, 28);
      toolStripButtonSelectStimulus2.Tag = "2";
      toolStripButtonSelectStimulus2.Text = "toolStripButton2";
      toolStripButtonSelectStimulus2.ToolTipText = "Select Stimulus 2";
      toolStripButtonSelectStimulus2.Click += OnToolStripButtonSelectStimulus;
      // 
      // toolStripButtonSelectStimulus3
      // 
      toolStripButtonSelectStimulus3.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      toolStripButtonSelectStimulus3.Image = Properties.Resources.CMOS_MEA_Control_stim_area_red;
      toolStripButtonSelectStimulus3.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
      toolStripButtonSelectStimulus3.ImageTransparentColor = System.Drawing.Color.Magenta;
      toolStripButtonSelectStimulus3.Name = "toolStripButtonSelectStimulus3";
      toolStripButtonSelectStimulus3.Size = new System.Drawing.Size(28, 28);
      toolStripButtonSelectStimulus3.Tag = "3";
      toolStripButtonSelectStimulus3.Text = "toolStripButton3";
      toolStripButtonSelectStimulus3.ToolTipText = "Select Stimulus 3";
      toolStripButtonSelectStimulus3.Click += OnToolStripButtonSelectStimulus;
      // 
      // toolStripButtonSelectStimulus4
      // 
      toolStripButtonSelectStimulus4.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      toolStripButtonSelectStimulus4.Image = Properties.Resources.CMOS_MEA_Control_stim_area_orange;
      toolStripButtonSelectStimulus4.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
      toolStripButtonSelectStimulus4.ImageTransparentColor = System.Drawing.Color.Magenta;
      toolStripButtonSelectStimulus4.Name = "toolStripButtonSelectStimulus4";
      toolStripButtonSelectStimulus4.Size = new System.Drawing.Size(28, 28);
      toolStripButtonSelectStimulus4.Tag = "4";
      toolStripButtonSelectStimulus4.Text = "toolStripButton4";
      toolStripButtonSelectStimulus4.ToolTipText = "Select Stimulus 4";
      toolStripButtonSelectStimulus4.Click += OnToolStripButtonSelectStimulus;
      // 
      // toolStripButtonSelectStimulus5
      // 
      toolStripButtonSelectStimulus5.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      toolStripButtonSelectStimulus5.Image = Properties.Resources.CMOS_MEA_Control_stim_area_green;
      toolStripButtonSelectStimulus5.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
      toolStripButtonSelectStimulus5.ImageTransparentColor = System.Drawing.Color.Magenta;
      toolStripButtonSelectStimulus5.Name = "toolStripButtonSelectStimulus5";
      toolStripButtonSelectStimulus5.Size = new System.Drawing.Size(28, 28);
      toolStripButtonSelectStimulus5.Tag = "5";
      toolStripButtonSelectStimulus5.Text = "toolStripButton1";
      toolStripButtonSelectStimulus5.ToolTipText = "Select Stimulus 5";
      toolStripButtonSelectStimulus5.Click += OnToolStripButtonSelectStimulus;
      // 
      // toolStripButtonSelectStimulus6
      // 
      toolStripButtonSelectStimulus6.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      toolStripButtonSelectStimulus6.Image = Properties.Resources.CMOS_MEA_Control_stim_area_blue;
      toolStripButtonSelectStimulus6.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
      toolStripButtonSelectStimulus6.ImageTransparentColor = System.Drawing.Color.Magenta;
      toolStripButtonSelectStimulus6.Name = "toolStripButtonSelectStimulus6";
      toolStripButtonSelectStimulus6.Size = new System.Drawing.Size(28, 28);
      toolStripButtonSelectStimulus6.Tag = "6";
      toolStripButtonSelectStimulus6.Text = "toolStripButton1";
      toolStripButtonSelectStimulus6.ToolTipText = "Select Stimulus 6";
      toolStripButtonSelectStimulus6.Click += OnToolStripButtonSelectStimulus;
      // 
      // toolStripButtonSelectStimulus7
      // 
      toolStripButtonSelectStimulus7.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      toolStripButtonSelectStimulus7.Image = Properties.Resources.CMOS_MEA_Control_stim_area_red;
      toolStripButtonSelectStimulus7.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
      toolStripButtonSelectStimulus7.ImageTransparentColor = System.Drawing.Color.Magenta;
      toolStripButtonSelectStimulus7.Name = "toolStripButtonSelectStimulus7";
      toolStripButtonSelectStimulus7.Size = new System.Drawing.Size(28, 28);
      toolStripButtonSelectStimulus7.Tag = "7";
      toolStripButtonSelectStimulus7.Text = "toolStripButton1";
      toolStripButtonSelectStimulus7.ToolTipText = "Select Stimulus 7";
      toolStripButtonSelectStimulus7.Click += OnToolStripButtonSelectStimulus;
      // 
      // toolStripButtonSelectStimulus8
      // 
      toolStripButtonSelectStimulus8.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      toolStripButtonSelectStimulus8.Image = Properties.Resources.CMOS_MEA_Control_stim_area_orange;
      toolStripButtonSelectStimulus8.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
      toolStripButtonSelectStimulus8.ImageTransparentColor = System.Drawing.Color.Magenta;
      toolStripButtonSelectStimulus8.Name = "toolStripButtonSelectStimulus8";
      toolStripButtonSelectStimulus8.Size = new System.Drawing.Size(28, 28);
      toolStripButtonSelectStimulus8.Tag = "8";
      toolStripButtonSelectStimulus8.Text = "toolStripButton1";
      toolStripButtonSelectStimulus8.ToolTipText = "Select Stimulus 8";
      toolStripButtonSelectStimulus8.Click += OnToolStripButtonSelectStimulus;
      // 
      // toolStripButtonSelectStimulus9
      // 
      toolStripButtonSelectStimulus9.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      toolStripButtonSelectStimulus9.Image = Properties.Resources.CMOS_MEA_Control_stim_area_green;
      toolStripButtonSelectStimulus9.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
      toolStripButtonSelectStimulus9.ImageTransparentColor = System.Drawing.Color.Magenta;
      toolStripButtonSelectStimulus9.Name = "toolStripButtonSelectStimulus9";
      toolStripButtonSelectStimulus9.Size = new System.Drawing.Size(28, 28);
      toolStripButtonSelectStimulus9.Tag = "9";
      toolStripButtonSelectStimulus9.Text = "toolStripButton9";
      toolStripButtonSelectStimulus9.ToolTipText = "Select Stimulus 9";
      toolStripButtonSelectStimulus9.Click += OnToolStripButtonSelectStimulus;
      // 
      // toolStripButtonSelectStimulus10
      // 
      toolStripButtonSelectStimulus10.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      toolStripButtonSelectStimulus10.Image = Properties.Resources.CMOS_MEA_Control_stim_area_green;
      toolStripButtonSelectStimulus10.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
      toolStripButtonSelectStimulus10.ImageTransparentColor = System.Drawing.Color.Magenta;
      toolStripButtonSelectStimulus10.Name = "toolStripButtonSelectStimulus10";
      toolStripButtonSelectStimulus10.Size = new System.Drawing.Size(28, 28);
      toolStripButtonSelectStimulus10.Tag = "10";
      toolStripButtonSelectStimulus10.Text = "toolStripButton10";
      toolStripButtonSelectStimulus10.ToolTipText = "Select Stimulus 10";
      toolStripButtonSelectStimulus10.Click += OnToolStripButtonSelectStimulus;
      // 
      // toolStripButtonSelectStimulus11
      // 
      toolStripButtonSelectStimulus11.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      toolStripButtonSelectStimulus11.Image = Properties.Resources.CMOS_MEA_Control_stim_area_green;
      toolStripButtonSelectStimulus11.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
      toolStripButtonSelectStimulus11.ImageTransparentColor = System.Drawing.Color.Magenta;
      toolStripButtonSelectStimulus11.Name = "toolStripButtonSelectStimulus11";
      toolStripButtonSelectStimulus11.Size = new System.Drawing.Size(28, 28);
      toolStripButtonSelectStimulus11.Tag = "11";
      toolStripButtonSelectStimulus11.Text = "toolStripButton11";
      toolStripButtonSelectStimulus11.ToolTipText = "Select Stimulus 11";
      toolStripButtonSelectStimulus11.Click += OnToolStripButtonSelectStimulus;
      // 
      // toolStripButtonSelectStimulus12
      // 
      toolStripButtonSelectStimulus12.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      toolStripButtonSelectStimulus12.Image = Properties.Resources.CMOS_MEA_Control_stim_area_green;
      toolStripButtonSelectStimulus12.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
      toolStripButtonSelectStimulus12.ImageTransparentColor = System.Drawing.Color.Magenta;
      toolStripButtonSelectStimulus12.Name = "toolStripButtonSelectStimulus12";
      toolStripButtonSelectStimulus12.Size = new System.Drawing.Size(28, 28);
      toolStripButtonSelectStimulus12.Tag = "12";
      toolStripButtonSelectStimulus12.Text = "toolStripButton12";
      toolStripButtonSelectStimulus12.ToolTipText = "Select Stimulus 12";
      toolStripButtonSelectStimulus12.Click += OnToolStripButtonSelectStimulus;
      // 
      // toolStripButtonSelectStimulus13
      // 
      toolStripButtonSelectStimulus13.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      toolStripButtonSelectStimulus13.Image = Properties.Resources.CMOS_MEA_Control_stim_area_green;
      toolStripButtonSelectStimulus13.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
      toolStripButtonSelectStimulus13.ImageTransparentColor = System.Drawing.Color.Magenta;
      toolStripButtonSelectStimulus13.Name = "toolStripButtonSelectStimulus13";
      toolStripButtonSelectStimulus13.Size = new System.Drawing.Size(28, 28);
      toolStripButtonSelectStimulus13.Tag = "13";
      toolStripButtonSelectStimulus13.Text = "toolStripButton13";
      toolStripButtonSelectStimulus13.ToolTipText = "Select Stimulus 13";
      toolStripButtonSelectStimulus13.Click += OnToolStripButtonSelectStimulus;
      // 
      // toolStripButtonSelectStimulus14
      // 
      toolStripButtonSelectStimulus14.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      toolStripButtonSelectStimulus14.Image = Properties.Resources.CMOS_MEA_Control_stim_area_green;
      toolStripButtonSelectStimulus14.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
      toolStripButtonSelectStimulus14.ImageTransparentColor = System.Drawing.Color.Magenta;
      toolStripButtonSelectStimulus14.Name = "toolStripButtonSelectStimulus14";
      toolStripButtonSelectStimulus14.Size = new System.Drawing.Size(28, 28);
      toolStripButtonSelectStimulus14.Tag = "14";
      toolStripButtonSelectStimulus14.Text = "toolStripButton14";
      toolStripButtonSelectStimulus14.ToolTipText = "Select Stimulus 14";
      toolStripButtonSelectStimulus14.Click += OnToolStripButtonSelectStimulus;
      // 
      // toolStripButtonSelectStimulus15
      // 
      toolStripButtonSelectStimulus15.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      toolStripButtonSelectStimulus15.Image = Properties.Resources.CMOS_MEA_Control_stim_area_green;
      toolStripButtonSelectStimulus15.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
      toolStripButtonSelectStimulus15.ImageTransparentColor = System.Drawing.Color.Magenta;
      toolStripButtonSelectStimulus15.Name = "toolStripButtonSelectStimulus15";
      toolStripButtonSelectStimulus15.Size = new System.Drawing.Size(28, 28);
      toolStripButtonSelectStimulus15.Tag = "15";
      toolStripButtonSelectStimulus15.Text = "toolStripButton15";
      toolStripButtonSelectStimulus15.ToolTipText = "Select Stimulus 15";
      toolStripButtonSelectStimulus15.Click += OnToolStripButtonSelectStimulus;
      // 
      // toolStripButtonSelectStimulus16
      // 
      toolStripButtonSelectStimulus16.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      toolStripButtonSelectStimulus16.Image = Properties.Resources.CMOS_MEA_Control_stim_area_green;
      toolStripButtonSelectStimulus16.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
      toolStripButtonSelectStimulus16.ImageTransparentColor = System.Drawing.Color.Magenta;
      toolStripButtonSelectStimulus16.Name = "toolStripButtonSelectStimulus16";
      toolStripButtonSelectStimulus16.Size = new System.Drawing.Size(28, 28);
      toolStripButtonSelectStimulus16.Tag = "16";
      toolStripButtonSelectStimulus16.Text = "toolStripButton16";
      toolStripButtonSelectStimulus16.ToolTipText = "Select Stimulus 16";
      toolStripButtonSelectStimulus16.Click += OnToolStripButtonSelectStimulus;
      // 
      // toolStripButtonSelectStimulus17
      // 
      toolStripButtonSelectStimulus17.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      toolStripButtonSelectStimulus17.Image = Properties.Resources.CMOS_MEA_Control_stim_area_green;
      toolStripButtonSelectStimulus17.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
      toolStripButtonSelectStimulus17.ImageTransparentColor = System.Drawing.Color.Magenta;
      toolStripButtonSelectStimulus17.Name = "toolStripButtonSelectStimulus17";
      toolStripButtonSelectStimulus17.Size = new System.Drawing.Size(28, 28);
      toolStripButtonSelectStimulus17.Tag = "17";
      toolStripButtonSelectStimulus17.Text = "toolStripButton17";
      toolStripButtonSelectStimulus17.ToolTipText = "Select Stimulus 17";
      toolStripButtonSelectStimulus17.Click += OnToolStripButtonSelectStimulus;
      // 
      // toolStripButtonSelectStimulus18
      // 
      toolStripButtonSelectStimulus18.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      toolStripButtonSelectStimulus18.Image = Properties.Resources.CMOS_MEA_Control_stim_area_green;
      toolStripButtonSelectStimulus18.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
      toolStripButtonSelectStimulus18.ImageTransparentColor = System.Drawing.Color.Magenta;
      toolStripButtonSelectStimulus18.Name = "toolStripButtonSelectStimulus18";
      toolStripButtonSelectStimulus18.Size = new System.Drawing.Size(28, 28);
      toolStripButtonSelectStimulus18.Tag = "18";
      toolStripButtonSelectStimulus18.Text = "toolStripButton18";
      toolStripButtonSelectStimulus18.ToolTipText = "Select Stimulus 18";
      toolStripButtonSelectStimulus18.Click += OnToolStripButtonSelectStimulus;
      // 
      // toolStripButtonDefineSelectedStimulus
      // 
      toolStripButtonDefineSelectedStimulus.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      toolStripButtonDefineSelectedStimulus.Image = Properties.Resources.CMOS_MEA_Control_stim_settings;
      toolStripButtonDefineSelectedStimulus.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
      toolStripButtonDefineSelectedStimulus.ImageTransparentColor = System.Drawing.Color.Magenta;
      toolStripButtonDefineSelectedStimulus.Name = "toolStripButtonDefineSelectedStimulus";
      toolStripButtonDefineSelectedStimulus.Size = new System.Drawing.Size(28, 28);
      toolStripButtonDefineSelectedStimulus.Text = "toolStripButton1";
      toolStripButtonDefineSelectedStimulus.ToolTipText = "Define Stimulus";
      toolStripButtonDefineSelectedStimulus.Click += OnToolStripButtonDefineSelectedStimulus;
      // 
      // toolStripButtonClearSelectedStimulus
      // 
      toolStripButtonClearSelectedStimulus.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      toolStripButtonClearSelectedStimulus.Image = Properties.Resources.CMOS_MEA_Control_stim_area_clear;
      toolStripButtonClearSelectedStimulus.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
      toolStripButtonClearSelectedStimulus.ImageTransparentColor = System.Drawing.Color.Magenta;
      toolStripButtonClearSelectedStimulus.Name = "toolStripButtonClearSelectedStimulus";
      toolStripButtonClearSelectedStimulus.Size = new System.Drawing.Size(28, 28);
      toolStripButtonClearSelectedStimulus.Text = "toolStripButton1";
      toolStripButtonClearSelectedStimulus.ToolTipText = "Clear selected Stimulus' Sites";
      toolStripButtonClearSelectedStimulus.Click += OnToolStripButtonClearSelectedStimuli;
      // 
      // toolStripButtonStartStopSelectedStimulus
      // 
      toolStripButtonStartStopSelectedStimulus.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      toolStripButtonStartStopSelectedStimulus.Image = Properties.Resources.CMOS_MEA_Control_stim_area_start;
      toolStripButtonStartStopSelectedStimulus.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
      toolStripButtonStartStopSelectedStimulus.ImageTransparentColor = System.Drawing.Color.Magenta;
      toolStripButtonStartStopSelectedStimulus.Name = "toolStripButtonStartStopSelectedStimulus";
      toolStripButtonStartStopSelectedStimulus.Size = new System.Drawing.Size(28, 28);
      toolStripButtonStartStopSelectedStimulus.Text = "toolStripButton1";
      toolStripButtonStartStopSelectedStimulus.ToolTipText = "Start selected Stimulus";
      toolStripButtonStartStopSelectedStimulus.Click += OnToolStripButtonStartStopSingleChannelClick;
      // 
      // toolStripSeparator2
      // 
      toolStripSeparator2.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
      toolStripSeparator2.Name = "toolStripSeparator2";
      toolStripSeparator2.Size = new System.Drawing.Size(6, 31);
      // 
      // toolStripButtonClearAllStimuli
      // 
      toolStripButtonClearAllStimuli.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      toolStripButtonClearAllStimuli.Image = Properties.Resources.CMOS_MEA_Control_delete;
      toolStripButtonClearAllStimuli.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
      toolStripButtonClearAllStimuli.ImageTransparentColor = System.Drawing.Color.Magenta;
      toolStripButtonClearAllStimuli.Name = "toolStripButtonClearAllStimuli";
      toolStripButtonClearAllStimuli.Size = new System.Drawing.Size(28, 28);
      toolStripButtonClearAllStimuli.Text = "toolStripButton1";
      toolStripButtonClearAllStimuli.ToolTipText = "Clear all Stimuli's Sites";
      toolStripButtonClearAllStimuli.Click += OnToolStripButtonClearAllStimuli;
      // 
      // toolStripButtonBlanking
      // 
      toolStripButtonBlanking.CheckOnClick = true;
      toolStripButtonBlanking.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      toolStripButtonBlanking.Image = Properties.Resources.CMOS_MEA_Control_bc_stim_suppression;
      toolStripButtonBlanking.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
      toolStripButtonBlanking.ImageTransparentColor = System.Drawing.Color.Magenta;
      toolStripButtonBlanking.Name = "toolStripButtonBlanking";
      toolStripButtonBlanking.Size = new System.Drawing.Size(28, 28);
      toolStripButtonBlanking.Text = "toolStripButtonBlanking";
      toolStripButtonBlanking.ToolTipText = "Blanking";
      toolStripButtonBlanking.CheckedChanged += OnToolStripButtonArtefactSuppressionCheckedChanged;
      // 
      // toolStripButtonDedicatedStim
      // 
      toolStripButtonDedicatedStim.CheckOnClick = true;
      toolStripButtonDedicatedStim.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      toolStripButtonDedicatedStim.Image = Properties.Resources.CMOS_MEA_Control_dedicated_stim_electrode;
      toolStripButtonDedicatedStim.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
      toolStripButtonDedicatedStim.ImageTransparentColor = System.Drawing.Color.Magenta;
      toolStripButtonDedicatedStim.Name = "toolStripButtonDedicatedStim";
      toolStripButtonDedicatedStim.Size = new System.Drawing.Size(28, 28);
      toolStripButtonDedicatedStim.Text = "toolStripButtonDedicatedStimulationElectrodes";
      toolStripButtonDedicatedStim.ToolTipText = "Dedicated Stimulation Electrodes";
      toolStripButtonDedicatedStim.CheckedChanged += OnToolStripButtonArtefactSuppressionCheckedChanged;
      // 
      // toolStripButtonDisplayActivityMap
      // 
      toolStripButtonDisplayActivityMap.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      toolStripButtonDisplayActivityMap.Image = Properties.Resources.CMOS_MEA_Control_activity_map;
      toolStripButtonDisplayActivityMap.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
      toolStripButtonDisplayActivityMap.ImageTransparentColor = System.Drawing.Color.Magenta;
      toolStripButtonDisplayActivityMap.Name = "toolStripButtonDisplayActivityMap";
      toolStripButtonDisplayActivityMap.Size = new System.Drawing.Size(28, 28);
      toolStripButtonDisplayActivityMap.ToolTipText = "Display Activity Map";
      toolStripButtonDisplayActivityMap.Click += OnToolStripButtonDisplayActivityMapClick;
      // 
      // toolStripButtonStartStopAllChannels
      // 
      toolStripButtonStartStopAllChannels.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      toolStripButtonStartStopAllChannels.Image = Properties.Resources.CMOS_MEA_Control_play_24;
      toolStripButtonStartStopAllChannels.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
      toolStripButtonStartStopAllChannels.ImageTransparentColor = System.Drawing.Color.Magenta;
      toolStripButtonStartStopAllChannels.Name = "toolStripButtonStartStopAllChannels";
      toolStripButtonStartStopAllChannels.Size = new System.Drawing.Size(28, 28);
      toolStripButtonStartStopAllChannels.Text = "Start all stimuli";
      toolStripButtonStartStopAllChannels.ToolTipText = "Start all Stimuli";
      toolStripButtonStartStopAllChannels.Click += OnToolStripButtonStartStopAllChannelsClick;
      // 
      // toolStripSeparator3
      // 
      toolStripSeparator3.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
      toolStripSeparator3.Name = "toolStripSeparator3";
      toolStripSeparator3.Size = new System.Drawing.Size(6, 31);
      // 
      // toolStripButtonSettings
      // 
      toolStripButtonSettings.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      toolStripButtonSettings.Image = Properties.Resources.CMOS_MEA_Control_settings;
      toolStripButtonSettings.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
      toolStripButtonSettings.ImageTransparentColor = System.Drawing.Color.Magenta;
      toolStripButtonSettings.Name = "toolStripButtonSettings";
      toolStripButtonSettings.Size = new System.Drawing.Size(28, 28);
      toolStripButtonSettings.Text = "toolStripButton1";
      toolStripButtonSettings.ToolTipText = "Stimulus Generator Settings";
      toolStripButtonSettings.Click += OnToolStripButtonSettingsClick;
      // 
      // MeaLayoutGridPanel
      // 
      MeaLayoutGridPanel.Dock = System.Windows.Forms.DockStyle.Fill;
      MeaLayoutGridPanel.Location = new System.Drawing.Point(0, 0);
      MeaLayoutGridPanel.Name = "MeaLayoutGridPanel";
      MeaLayoutGridPanel.Size = new System.Drawing.Size(372, 351);
      MeaLayoutGridPanel.TabIndex = 1;
      // 
      // MeaLayoutPanel
      // 
      MeaLayoutPanel.Controls.Add(ExternalStimulationPanel);
      MeaLayoutPanel.Controls.Add(MeaLayoutTitlePanel);
      MeaLayoutPanel.Controls.Add(MeaLayoutGridPanel);
      MeaLayoutPanel.Controls.Add(ListModePanel);
      MeaLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
      MeaLayoutPanel.Location = new System.Drawing.Point(0, 0);
      MeaLayoutPanel.Name = "MeaLayoutPanel";
      MeaLayoutPanel.Size = new System.Drawing.Size(520, 351);
      MeaLayoutPanel.TabIndex = 2;
      // 
      // ExternalStimulationPanel
      // 
      ExternalStimulationPanel.Controls.Add(CheckBoxExternalStimulation);
      ExternalStimulationPanel.Dock = System.Windows.Forms.DockStyle.Top;
      ExternalStimulationPanel.Location = new System.Drawing.Point(0, 31);
      ExternalStimulationPanel.Name = "ExternalStimulationPanel";
      ExternalStimulationPanel.Size = new System.Drawing.Size(372, 31);
      ExternalStimulationPanel.TabIndex = 3;
      ExternalStimulationPanel.Visible = false;
      // 
      // CheckBoxExternalStimulation
      // 
      CheckBoxExternalStimulation.Location = new System.Drawing.Point(7, 4);
      CheckBoxExternalStimulation.Name = "CheckBoxExternalStimulation";
      CheckBoxExternalStimulation.Size = new System.Drawing.Size(200, 24);
      CheckBoxExternalStimulation.TabIndex = 0;
      CheckBoxExternalStimulation.Text = "External Stimulation";
      CheckBoxExternalStimulation.CheckedChanged += CheckBoxExternalStimulation_CheckedChanged;
      // 
      // MeaLayoutTitlePanel
      // 
      MeaLayoutTitlePanel.Controls.Add(LabelMeaTitle);
      MeaLayoutTitlePanel.Dock = System.Windows.Forms.DockStyle.Top;
      MeaLayoutTitlePanel.Location = new System.Drawing.Point(0, 0);
      MeaLayoutTitlePanel.Name = "MeaLayoutTitlePanel";
      MeaLayoutTitlePanel.Size = new System.Drawing.Size(372, 31);
      MeaLayoutTitlePanel.TabIndex = 2;
      // 
      // LabelMeaTitle
      // 
      LabelMeaTitle.Dock = System.Windows.Forms.DockStyle.Fill;
      LabelMeaTitle.Location = new System.Drawing.Point(0, 0);
      LabelMeaTitle.Name = "LabelMeaTitle";
      LabelMeaTitle.Size = new System.Drawing.Size(372, 31);
      LabelMeaTitle.TabIndex = 0;
      LabelMeaTitle.Text = "label1";
      LabelMeaTitle.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      // 
      // ListModePanel
      // 
      ListModePanel.BackColor = System.Drawing.Color.WhiteSmoke;
      ListModePanel.Controls.Add(cbLoopCount);
      ListModePanel.Controls.Add(btnLoadPattern);
      ListModePanel.Controls.Add(btnSavePattern);
      ListModePanel.Controls.Add(cbLoop);
      ListModePanel.Controls.Add(btnRestart);
      ListModePanel.Controls.Add(btnAdd);
      ListModePanel.Controls.Add(btnRemove);
      ListModePanel.Controls.Add(btnDownload);
      ListModePanel.Controls.Add(btnClone);
      ListModePanel.Controls.Add(btnSetPattern);
      ListModePanel.Controls.Add(lbListModePatterns);
      ListModePanel.Dock = System.Windows.Forms.DockStyle.Right;
      ListModePanel.Location = new System.Drawing.Point(372, 0);
      ListModePanel.Name = "ListModePanel";
      ListModePanel.Size = new System.Drawing.Size(148, 351);
      ListModePanel.TabIndex = 4;
      ListModePanel.Visible = false;
      // 
      // cbLoopCount
      // 
      cbLoopCount.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      cbLoopCount.FormattingEnabled = true;
      cbLoopCount.Items.AddRange(new object[] { "infinite", "1", "2", "3" });
      cbLoopCount.Location = new System.Drawing.Point(76, 269);
      cbLoopCount.Name = "cbLoopCount";
      cbLoopCount.Size = new System.Drawing.Size(66, 21);
      cbLoopCount.TabIndex = 7;
      cbLoopCount.SelectedIndexChanged += cbLoopCount_SelectedIndexChanged;
      // 
      // btnLoadPattern
      // 
      btnLoadPattern.Location = new System.Drawing.Point(76, 240);
      btnLoadPattern.Name = "btnLoadPattern";
      btnLoadPattern.Size = new System.Drawing.Size(66, 23);
      btnLoadPattern.TabIndex = 5;
      btnLoadPattern.Text = "Load";
      btnLoadPattern.UseVisualStyleBackColor = true;
      btnLoadPattern.Click += btnLoadPattern_Click;
      // 
      // btnSavePattern
      // 
      btnSavePattern.Location = new System.Drawing.Point(6, 240);
      btnSavePattern.Name = "btnSavePattern";
      btnSavePattern.Size = new System.Drawing.Size(66, 23);
      btnSavePattern.TabIndex = 4;
      btnSavePattern.Text = "Save";
      btnSavePattern.UseVisualStyleBackColor = true;
      btnSavePattern.Click += btnSavePattern_Click;
      // 
      // cbLoop
      // 
      cbLoop.AutoSize = true;
      cbLoop.Location = new System.Drawing.Point(7, 271);
      cbLoop.Name = "cbLoop";
      cbLoop.Size = new System.Drawing.Size(50, 17);
      cbLoop.TabIndex = 6;
      cbLoop.Text = "Loop";
      cbLoop.UseVisualStyleBackColor = true;
      cbLoop.CheckedChanged += cbLoop_CheckedChanged;
      // 
      // btnRestart
      // 
      btnRestart.Location = new System.Drawing.Point(6, 323);
      btnRestart.Name = "btnRestart";
      btnRestart.Size = new System.Drawing.Size(75, 23);
      btnRestart.TabIndex = 9;
      btnRestart.Text = "Restart";
      btnRestart.UseVisualStyleBackColor = true;
      btnRestart.Click += btnRestart_Click;
      // 
      // btnAdd
      // 
      btnAdd.Location = new System.Drawing.Point(76, 183);
      btnAdd.Name = "btnAdd";
      btnAdd.Size = new System.Drawing.Size(66, 23);
      btnAdd.TabIndex = 2;
      btnAdd.Text = "Add New";
      btnAdd.UseVisualStyleBackColor = true;
      btnAdd.Click += btnAdd_Click;
      // 
      // btnRemove
      // 
      btnRemove.Location = new System.Drawing.Point(7, 212);
      btnRemove.Name = "btnRemove";
      btnRemove.Size = new System.Drawing.Size(66, 23);
      btnRemove.TabIndex = 3;
      btnRemove.Text = "Remove";
      btnRemove.UseVisualStyleBackColor = true;
      btnRemove.Click += btnRemove_Click;
      // 
      // btnDownload
      // 
      btnDownload.BackColor = System.Drawing.Color.LightSalmon;
      btnDownload.Location = new System.Drawing.Point(6, 294);
      btnDownload.Name = "btnDownload";
      btnDownload.Size = new System.Drawing.Size(75, 23);
      btnDownload.TabIndex = 8;
      btnDownload.Text = "Download";
      btnDownload.UseVisualStyleBackColor = false;
      btnDownload.Click += btnDownload_Click;
      // 
      // btnClone
      // 
      btnClone.Location = new System.Drawing.Point(7, 183);
      btnClone.Name = "btnClone";
      btnClone.Size = new System.Drawing.Size(66, 23);
      btnClone.TabIndex = 1;
      btnClone.Text = "Clone";
      btnClone.UseVisualStyleBackColor = true;
      btnClone.Click += btnClone_Click;
      // 
      // btnSetPattern
      // 
      btnSetPattern.Location = new System.Drawing.Point(87, 323);
      btnSetPattern.Name = "btnSetPattern";
      btnSetPattern.Size = new System.Drawing.Size(66, 23);
      btnSetPattern.TabIndex = 10;
      btnSetPattern.Text = "Set";
      btnSetPattern.UseVisualStyleBackColor = true;
      btnSetPattern.Visible = false;
      btnSetPattern.Click += btnSetPattern_Click;
      // 
      // lbListModePatterns
      // 
      lbListModePatterns.FormattingEnabled = true;
      lbListModePatterns.Location = new System.Drawing.Point(6, 3);
      lbListModePatterns.Name = "lbListModePatterns";
      lbListModePatterns.Size = new System.Drawing.Size(136, 173);
      lbListModePatterns.TabIndex = 0;
      lbListModePatterns.SelectedIndexChanged += lbListModePatterns_SelectedIndexChanged;
      // 
      // SelectionView
      // 
      AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      Controls.Add(MeaLayoutPanel);
      Controls.Add(toolStrip);
      Name = "SelectionView";
      Size = new System.Drawing.Size(520, 382);
      toolStrip.ResumeLayout(false);
      toolStrip.PerformLayout();
      MeaLayoutPanel.ResumeLayout(false);
      ExternalStimulationPanel.ResumeLayout(false);
      MeaLayoutTitlePanel.ResumeLayout(false);
      ListModePanel.ResumeLayout(false);
      ListModePanel.PerformLayout();
      ResumeLayout(false);
      PerformLayout();

    }

    private System.ComponentModel.IContainer components = null;
    private System.Windows.Forms.ToolStrip toolStrip;
    private System.Windows.Forms.ToolStripLabel toolStripLabelCurrentElectrodePosition;
    private System.Windows.Forms.Panel MeaLayoutGridPanel;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
    private System.Windows.Forms.ToolStripButton toolStripButtonSelectStimulus1;
    private System.Windows.Forms.ToolStripButton toolStripButtonSelectStimulus2;
    private System.Windows.Forms.ToolStripButton toolStripButtonSelectStimulus3;
    private System.Windows.Forms.ToolStripButton toolStripButtonSelectStimulus4;
    private System.Windows.Forms.ToolStripButton toolStripButtonSelectStimulus5;
    private System.Windows.Forms.ToolStripButton toolStripButtonSelectStimulus6;
    private System.Windows.Forms.ToolStripButton toolStripButtonSelectStimulus7;
    private System.Windows.Forms.ToolStripButton toolStripButtonSelectStimulus8;
    private System.Windows.Forms.ToolStripButton toolStripButtonSelectStimulus9;
    private System.Windows.Forms.ToolStripButton toolStripButtonSelectStimulus10;
    private System.Windows.Forms.ToolStripButton toolStripButtonSelectStimulus11;
    private System.Windows.Forms.ToolStripButton toolStripButtonSelectStimulus12;
    private System.Windows.Forms.ToolStripButton toolStripButtonSelectStimulus13;
    private System.Windows.Forms.ToolStripButton toolStripButtonSelectStimulus14;
    private System.Windows.Forms.ToolStripButton toolStripButtonSelectStimulus15;
    private System.Windows.Forms.ToolStripButton toolStripButtonSelectStimulus16;
    private System.Windows.Forms.ToolStripButton toolStripButtonSelectStimulus17;
    private System.Windows.Forms.ToolStripButton toolStripButtonSelectStimulus18;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
    private System.Windows.Forms.ToolStripButton toolStripButtonDefineSelectedStimulus;
    private System.Windows.Forms.ToolStripButton toolStripButtonClearSelectedStimulus;
    private System.Windows.Forms.ToolStripButton toolStripButtonClearAllStimuli;
    private System.Windows.Forms.ToolStripButton toolStripButtonSettings;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
    private System.Windows.Forms.ToolStripButton toolStripButtonStartStopAllChannels;
    private System.Windows.Forms.ToolStripButton toolStripButtonStartStopSelectedStimulus;
    private System.Windows.Forms.ToolStripButton toolStripButtonDisplayActivityMap;
    private System.Windows.Forms.ToolStripButton toolStripButtonBlanking;
    private System.Windows.Forms.ToolStripButton toolStripButtonDedicatedStim;
    private System.Windows.Forms.Panel MeaLayoutPanel;
    private System.Windows.Forms.Panel MeaLayoutTitlePanel;
    private System.Windows.Forms.Panel ExternalStimulationPanel;
    private System.Windows.Forms.Label LabelMeaTitle;
    private System.Windows.Forms.CheckBox CheckBoxExternalStimulation;
    private System.Windows.Forms.Panel ListModePanel;
    private System.Windows.Forms.ListBox lbListModePatterns;
    private System.Windows.Forms.Button btnDownload;
    private System.Windows.Forms.Button btnClone;
    private System.Windows.Forms.Button btnSetPattern;
    private System.Windows.Forms.Button btnRemove;
    private System.Windows.Forms.Button btnAdd;
    private System.Windows.Forms.Button btnRestart;
    private System.Windows.Forms.CheckBox cbLoop;
    private System.Windows.Forms.Button btnLoadPattern;
    private System.Windows.Forms.Button btnSavePattern;
    private System.Windows.Forms.ComboBox cbLoopCount;


    /// <summary>
    /// Commands carried by ControlEventArgs; the view only raises them.
    /// </summary>
    public enum enCommand
    {
      ClearSiteSelection,
      DefineStimulusDlg,
      SelectStimulus,
      StartStimulation,
      StopStimulation,
      NeedBackgroundImage
    }
    /// <summary>
    /// List-mode commands; only Download carries pattern data.
    /// </summary>
    public enum EnListModeCommand
    {      
      PatternIndexChanged,
      Download,
      Restart
    }

    /// <summary>
    /// Skipped entirely while initialize is true, base call included, so no SizeChanged is raised
    /// and no grid placement runs during construction.
    /// </summary>
    protected override void OnSizeChanged(EventArgs e)
    { 
      if (initialize == false)
      {
        base.OnSizeChanged(e);
        ResizeAndPlaceGrid();
      }
    }

    /// <summary>
    /// headerSize reserves 31 pixels for each visible top strip, matching their height, because the
    /// grid host panel fills the whole area beneath them.
    /// </summary>
    private void ResizeAndPlaceGrid()
    {
      int headerSize = 0;
      if(Settings.MeaLayoutTitlePanelVisible == true)
      {
        headerSize += 31;
      }
      if (Settings.ExternalStimulationPanelVisible == true)
      {
        headerSize += 31;
      }

      if (grid.AutoSizeElements == true)
      { 
        // Auto size keeps a 20-pixel margin, rounds the usable area down to whole cells and lets
        // the limiting side decide. Example: panel 372 by 351 with both strips visible gives 352
        // by 269; for 16 by 16 cells w is 352 and h is 256, the grid ratio 1 is not above 1.309,
        // so the grid becomes 256 by 256.
        int width = (MeaLayoutGridPanel.Width) - 20;
        int height = (MeaLayoutGridPanel.Height) - (20+headerSize);
        int w = (width / grid.Columns) * grid.Columns;
        int h = (height / grid.Rows) * grid.Rows;
        double ratioParent       = (double)width / height;

        if ( (double)grid.Columns/(double)grid.Rows > ratioParent)
        {
          grid.Width             = w;
          grid.Height            = (w / grid.Columns) * grid.Rows;
        }
        else
        {
          grid.Width             = (h / grid.Rows) * grid.Columns;
          grid.Height            = h;
        }
      }
      else
      {
        // Fixed size: empty layout rows above the first used row already leave blank space, so
        // each one reduces the header reserve by one element height. Example: reserve 31, element
        // height 20 and two empty top rows give 31 - 40, clamped to 0.
        Dictionary<int, bool> emptyRows = new Dictionary<int, bool>();
        for(int row = 0; row < grid.Rows; row++)
        {
          emptyRows.Add(row, true);
        }
        foreach(var site in layout)
        {
          emptyRows[site.GridY] = false;
        }
        for(int row = 0; row < grid.Rows; row++)
        {
          if(emptyRows[row] == false)
          {
            break;
          }
          headerSize -= Settings.ElementSize.Height;
        }
        headerSize = Math.Max(0, headerSize);
      }

      // Centred horizontally; vertically centred but never above headerSize. Example from the auto
      // case: left (372 - 256) / 2 = 58, top max(47, 62) = 62.
      grid.Left = (MeaLayoutGridPanel.Width - grid.Width) / 2;
      grid.Top  = Math.Max((MeaLayoutGridPanel.Height - grid.Height) / 2, headerSize);
    }
  }
}
