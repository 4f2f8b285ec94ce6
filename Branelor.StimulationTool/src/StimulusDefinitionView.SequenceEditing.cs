/*
 * Lets the user build a stimulus sequence by dragging blocks from a palette panel into a sequence
 * panel, reordering them there, or dropping them on a trash panel. Each panel item carries a
 * primitive, and every change to the panel is mirrored into the shared settings object at the same
 * index, so control order and settings order must stay aligned. Selecting an item shows a matching
 * parameter editor, shades the item's time ranges on the whole-stimulus chart and draws the item
 * alone on the primitive chart. Tool strip handlers write trigger ports, start mode, retrigger
 * action, looping, offset and amplitude into settings, skipping all writes while the initializing
 * flag is set. Loading and saving go through the settings read and write methods, and save,
 * download and close requests are passed on through EvtControl.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Steema.TeeChart.Styles;
using Steema.TeeChart.Tools;
using Branelor.StimulationTool.Properties;


namespace Branelor.StimulationTool
{
  public partial class StimulusDefinitionView : UserControl
  {
    /// <summary>
    /// Handles a drop on the sequence panel. If the dragged item came from another panel, new items
    /// are created; if it came from this panel, the existing item is moved.
    /// </summary>
    private void OnPanelStimulusDragDrop(object sender, DragEventArgs e)
    {
      // The dragged PrimitiveItem has to be in the drag data, and its Parent is taken as the
      // source panel.
      PrimitiveItem primitiveItem = (PrimitiveItem) e.Data.GetData(typeof (PrimitiveItem));
      FlowLayoutPanel panelDrop = (FlowLayoutPanel) sender;
      FlowLayoutPanel panelDrag = (FlowLayoutPanel) primitiveItem.Parent;
      if (panelDrag != panelDrop)
      {
        // The palette item's Name has to be an exact enPrimitiveType member name, or Enum.Parse
        // throws.
        enPrimitiveType primitiveType = (enPrimitiveType) Enum.Parse(typeof (enPrimitiveType), primitiveItem.Name);

        List<PrimitiveItem> newPrimitiveItems = new List<PrimitiveItem>();
        PrimitiveItem newPrimitiveItem = new PrimitiveItem();
        newPrimitiveItem.Name = primitiveItem.Name;
        newPrimitiveItem.BackgroundImage = primitiveItem.BackgroundImage;
        newPrimitiveItem.Size = new Size(40, 40);
        newPrimitiveItem.BorderStyle = BorderStyle.FixedSingle;
        newPrimitiveItem.BackgroundImageLayout = ImageLayout.Center;
        newPrimitiveItem.MouseDown += OnStimulusPanelItemMouseDown;
        newPrimitiveItem.MouseUp += OnStimulusPanelItemMouseUp;
        newPrimitiveItem.MouseMove += OnStimulusPanelItemMouseMove;
        newPrimitiveItems.Add(newPrimitiveItem);
        // A loop is made of a start marker and an end marker, so it needs a second panel item.
        // Both items get the same handlers so they can be selected and dragged later.
        if (primitiveType == enPrimitiveType.Loop)
        {
          PrimitiveItem newPrimitiveItem2 = new PrimitiveItem();
          newPrimitiveItem2.Name = primitiveItem.Name;
          newPrimitiveItem2.BackgroundImage = primitiveItem.BackgroundImage;
          newPrimitiveItem2.Size = new Size(40, 40);
          newPrimitiveItem2.BorderStyle = BorderStyle.FixedSingle;
          newPrimitiveItem2.BackgroundImageLayout = ImageLayout.Center;
          newPrimitiveItem2.MouseDown += OnStimulusPanelItemMouseDown;
          newPrimitiveItem2.MouseUp += OnStimulusPanelItemMouseUp;
          newPrimitiveItem2.MouseMove += OnStimulusPanelItemMouseMove;
          newPrimitiveItems.Add(newPrimitiveItem2);
        }

       
        // The drop point comes in screen coordinates and is turned into panel coordinates. If it
        // is over an existing item, the new items take that item's index and push it to the right.
        // Over empty space they go to the end. For example, with three items and a drop on the
        // item at index 1, a loop's markers get indexes 1 and 2. A drop on empty space gives them
        // 3 and 4.
        Point oInsertPoint = panelDrop.PointToClient(new Point(e.X, e.Y));
        //determine child control
        Control child = panelDrop.GetChildAtPoint(oInsertPoint);
        int index = panelDrop.Controls.Count;
        if (child != null)
        {
          index = panelDrop.Controls.GetChildIndex(child, false);
        }
        foreach (PrimitiveItem primitiveItemNew in newPrimitiveItems)
        {
          // Add appends at the end, and SetChildIndex then moves each new item to index + i. This
          // keeps a loop's start marker before its end marker.
          panelDrop.Controls.Add(primitiveItemNew);
        }
        for (int i = 0; i < newPrimitiveItems.Count; i++)
        {
          panelDrop.Controls.SetChildIndex(newPrimitiveItems[i], index + i);
        }
        panelDrop.Invalidate();
        panelDrag.Invalidate();

        // Settings inserts the primitive or primitives at the same index, so panel position and
        // settings position stay matched. Each returned primitive is paired with the panel item at
        // the same position in the list.
        List<PrimitiveBaseCore> newPrimitives = settings.AddPrimitive(index, primitiveType);

        for (int i = 0; i < newPrimitives.Count; i++)
        {
          newPrimitiveItems[i].Primitive = newPrimitives[i];
          if (primitiveType == enPrimitiveType.Loop)
          {
            // Loop markers replace the palette icon with a narrower start or end icon, chosen from
            // the marker's element type, so the pair brackets the blocks between them.
            if (((PrimitiveLoopMarker)newPrimitives[i]).ElementType == PrimitiveLoopMarker.enLoopElementType.Start)
            {
              newPrimitiveItems[i].BackgroundImage = primitiveIcons[enPrimitiveIcon.LoopStart];
              newPrimitiveItems[i].Size = new Size(20, 40);
            }
            else if (((PrimitiveLoopMarker)newPrimitives[i]).ElementType == PrimitiveLoopMarker.enLoopElementType.End)
            {
              newPrimitiveItems[i].BackgroundImage = primitiveIcons[enPrimitiveIcon.LoopEnd];
              newPrimitiveItems[i].Size = new Size(20, 40);
            }
          }
        }
        
        // The first new item is selected, which opens its editor and refreshes both charts.
        SelectStimulusItem(newPrimitiveItem);
      }
      else
      {
        // A move within the panel. Over empty space the index defaults to Count - 1, which puts
        // the item last. The settings move uses the same index so the model follows the control
        // order.
        Point oInsertPoint = panelDrop.PointToClient(new Point(e.X, e.Y));
        int index = panelDrop.Controls.Count - 1;
        //determine child control
        Control child = panelDrop.GetChildAtPoint(oInsertPoint);
        if (child != null)
        {
          index = panelDrop.Controls.GetChildIndex(child, false);
        }
        panelDrop.Controls.SetChildIndex(primitiveItem, index);
        panelDrop.Invalidate();
        settings.MovePrimitive(primitiveItem.Primitive, index);
      }
    }


    /// <summary>
    /// Makes the given item the current one. It recolours the sequence panel and fills the editor
    /// panel with the editor that matches the primitive type. Each editor is created for the
    /// selected primitive, using the current output mode and stimulator protocol.
    /// </summary>
    private void SelectStimulusItem(PrimitiveItem primitiveItem)
    {
      selectedPrimitiveItem = primitiveItem;
      // Only one editor is ever shown, so the previous one is removed first.
      for (int i = panelStimulusDefinitionUI.Controls.Count - 1; i >= 0; i--)
        panelStimulusDefinitionUI.Controls[i].Dispose();
      panelStimulusDefinitionUI.Controls.Clear();
      foreach (Control control in flowLayoutPanelStimulus.Controls)
      {
        control.BackColor = Color.Transparent;
        // For a loop marker, the partner marker is also highlighted, found by matching its
        // primitive ID to CounterPartID. A control that is not a PrimitiveItem yields a null guid
        // and never matches.
        if (primitiveItem.Primitive.PrimitiveType == enPrimitiveType.Loop)
        {
          Guid? guid = (control as PrimitiveItem)?.Primitive.ID;
          Guid counterId = ((PrimitiveLoopMarker)primitiveItem.Primitive).CounterPartID;
          if (guid == counterId)
            control.BackColor = colorSelectedItem;
        }
      }
      primitiveItem.BackColor = colorSelectedItem;
      if (primitiveItem.Primitive.PrimitiveType == enPrimitiveType.Constant)
      {
        PrimitiveUIConstant primitiveConstUI = new PrimitiveUIConstant((PrimitiveConstant)primitiveItem.Primitive, settings.OutputMode, settings.StimulatorProtocol);
        primitiveConstUI.SetColorScheme(BackColor, toolStrip.BackColor);
        // Every editor raises EvtSetDefault into the same handler, which stores the edited values
        // as the default for that type.
        primitiveConstUI.EvtSetDefault += this.OnUiEvtSetDefault;
        panelStimulusDefinitionUI.Controls.Add(primitiveConstUI);
      }
      else if (primitiveItem.Primitive.PrimitiveType == enPrimitiveType.BiPhasicPulse)
      {
        PrimitiveUIBiPhasicPulse primitiveBiPhUI = new PrimitiveUIBiPhasicPulse((PrimitiveBiPhasicPulse)primitiveItem.Primitive, settings.OutputMode, settings.StimulatorProtocol);
        primitiveBiPhUI.SetColorScheme(BackColor, toolStrip.BackColor);
        primitiveBiPhUI.EvtSetDefault += this.OnUiEvtSetDefault;
        panelStimulusDefinitionUI.Controls.Add(primitiveBiPhUI);
      }
      else if (primitiveItem.Primitive.PrimitiveType == enPrimitiveType.PositivePulse)
      {
        PrimitiveUIPositivePulse primitivePosUI = new PrimitiveUIPositivePulse((PrimitivePositivePulse)primitiveItem.Primitive, settings.OutputMode, settings.StimulatorProtocol);
        primitivePosUI.SetColorScheme(BackColor, toolStrip.BackColor);
        primitivePosUI.EvtSetDefault += this.OnUiEvtSetDefault;
        panelStimulusDefinitionUI.Controls.Add(primitivePosUI);
      }
      else if (primitiveItem.Primitive.PrimitiveType == enPrimitiveType.BiPhasicRamp)
      {
        PrimitiveUIBiPhasicRamp primitiveBiPhUI2 = new PrimitiveUIBiPhasicRamp((PrimitiveBiPhasicRamp)primitiveItem.Primitive, settings.OutputMode, settings.StimulatorProtocol);
        primitiveBiPhUI2.SetColorScheme(BackColor, toolStrip.BackColor);
        primitiveBiPhUI2.EvtSetDefault += this.OnUiEvtSetDefault;
        panelStimulusDefinitionUI.Controls.Add(primitiveBiPhUI2);
      }
      else if (primitiveItem.Primitive.PrimitiveType == enPrimitiveType.Sinus)
      {
        PrimitiveUISinus primitiveSinusUI = new PrimitiveUISinus((PrimitiveSinus)primitiveItem.Primitive, settings.OutputMode, settings.StimulatorProtocol);
        primitiveSinusUI.SetColorScheme(BackColor, toolStrip.BackColor);
        primitiveSinusUI.EvtSetDefault += this.OnUiEvtSetDefault;
        panelStimulusDefinitionUI.Controls.Add(primitiveSinusUI);
      }
      else if (primitiveItem.Primitive.PrimitiveType == enPrimitiveType.Arbitrary)
      {
        PrimitiveUIArbitrary primitiveArbitraryUI = new PrimitiveUIArbitrary((PrimitiveArbitrary)primitiveItem.Primitive, settings.OutputMode, settings.StimulatorProtocol);
        primitiveArbitraryUI.SetColorScheme(BackColor, toolStrip.BackColor);
        primitiveArbitraryUI.EvtSetDefault += this.OnUiEvtSetDefault;
        panelStimulusDefinitionUI.Controls.Add(primitiveArbitraryUI);
      }
      else if (primitiveItem.Primitive.PrimitiveType == enPrimitiveType.Loop)
      {
        PrimitiveUILoop primitiveUILoop = new PrimitiveUILoop((PrimitiveLoopMarker)primitiveItem.Primitive);
        primitiveUILoop.SetColorScheme(BackColor, toolStrip.BackColor);
        primitiveUILoop.EvtSetDefault += this.OnUiEvtSetDefault;
        panelStimulusDefinitionUI.Controls.Add(primitiveUILoop);
      }
      // Both charts are refreshed for the newly selected primitive.
      UpdateStimulusChartPrimitiveHighlight(primitiveItem.Primitive);
      UpdatePrimitiveChart(primitiveItem.Primitive);
    }

    /// <summary>
    /// Passes the edited primitive to DeepCopy on the settings default object of the same type. The
    /// cast matches the PrimitiveType, so a primitive whose type and class disagree would throw
    /// here.
    /// </summary>
    private void OnUiEvtSetDefault(PrimitiveBaseCore primitive)
    {
      if (primitive.PrimitiveType == enPrimitiveType.Arbitrary)
      {
        settings.DefaultPrimitiveArbitrary.DeepCopy((PrimitiveArbitrary) primitive);
      }
      else if (primitive.PrimitiveType == enPrimitiveType.BiPhasicPulse)
      {
        settings.DefaultPrimitiveBiPhasicPulse.DeepCopy((PrimitiveBiPhasicPulse) primitive);
      }
      else if (primitive.PrimitiveType == enPrimitiveType.PositivePulse)
      {
        settings.DefaultPrimitivePositivePulse.DeepCopy((PrimitivePositivePulse) primitive);
      }
      else if (primitive.PrimitiveType == enPrimitiveType.BiPhasicRamp)
      {
        settings.DefaultPrimitiveBiPhasicRamp.DeepCopy((PrimitiveBiPhasicRamp) primitive);
      }
      else if (primitive.PrimitiveType == enPrimitiveType.Constant)
      {
        settings.DefaultPrimitiveConstant.DeepCopy((PrimitiveConstant) primitive);
      }
      else if (primitive.PrimitiveType == enPrimitiveType.Sinus)
      {
        settings.DefaultPrimitiveSinus.DeepCopy((PrimitiveSinus) primitive);
      }
      else if (primitive.PrimitiveType == enPrimitiveType.Loop)
      {
        settings.DefaultPrimitiveLoop.DeepCopy((PrimitiveLoopMarker) primitive);
      }
    }
    
    /// <summary>
    /// Ends a press on a sequence item and allows drops on the sequence panel again.
    /// </summary>
    private void OnStimulusPanelItemMouseUp(object sender, MouseEventArgs e)
    {
      mouseDownOnPrimitiveItem = false;
      flowLayoutPanelStimulus.AllowDrop = true;
    }

    /// <summary>
    /// Drops on the sequence panel always show the copy cursor, even when they reorder items.
    /// </summary>
    private void OnPanelStimulusDragEnter(object sender, DragEventArgs e)
    {
      e.Effect = DragDropEffects.Copy;
    }

    /// <summary>
    /// Removes the dragged item from whatever panel holds it. For a loop marker, the partner
    /// marker's item is removed from that same panel too.
    /// </summary>
    private void OnPanelTrashDragDrop(object sender, DragEventArgs e)
    {
      PrimitiveItem primitiveItem = (PrimitiveItem) e.Data.GetData(typeof (PrimitiveItem));
      FlowLayoutPanel panel = (FlowLayoutPanel) primitiveItem.Parent;
      panel.Controls.Remove(primitiveItem);
      panel.Invalidate();
      if (primitiveItem.Primitive is PrimitiveLoopMarker)
      {
        Guid counterId = ((PrimitiveLoopMarker) primitiveItem.Primitive).CounterPartID;
        PrimitiveItem counterPartItem = null;
        // The loop resets counterPartItem to null after every item that does not match. After the
        // loop it is therefore non-null only if a marker whose ID equals CounterPartID was found.
        foreach (Control item in panel.Controls)
        {
          counterPartItem = item as PrimitiveItem;
          if (counterPartItem != null)
          {
            if (counterPartItem.Primitive is PrimitiveLoopMarker)
            {
              if (((PrimitiveLoopMarker) counterPartItem.Primitive).ID == counterId)
                break;
            }
          }
          counterPartItem = null;
        }
        if (counterPartItem != null)
        {
          panel.Controls.Remove(counterPartItem);
          panel.Invalidate();
        }
      }
      // After the settings removal, the first remaining primitive is selected. This relies on the
      // first control in the sequence panel holding settings primitive 0. When nothing is left,
      // the primitive chart and editor are cleared.
      settings.RemovePrimitive(primitiveItem.Primitive);
      if (settings.GetPrimitiveCount() > 0)
      {
        UpdateStimulusChartPrimitiveHighlight(settings.GetPrimitive(0));
        UpdatePrimitiveChart(settings.GetPrimitive(0));
        PrimitiveItem item = (PrimitiveItem)flowLayoutPanelStimulus.Controls[0];
        SelectStimulusItem(item);
      }
      else
      {
        tChartPrimitive.Series.Clear(true);
        panelStimulusDefinitionUI.Controls.Clear();
      }
    }

    /// <summary>
    /// Drops on the trash show the move cursor.
    /// </summary>
    private void OnPanelTrashDragEnter(object sender, DragEventArgs e)
    {
      e.Effect = DragDropEffects.Move;
    }
    
    /// <summary>
    /// Shows or hides the start-mode drop-down together with its separator.
    /// </summary>
    internal void ShowToolStripUIStartStimulusMode(bool visible)
    {
      toolStripDropDownButtonStartStimulusMode.Visible = visible;
      toolStripSeparatorStartStimulusMode.Visible = visible;
    }

    internal void SetStartModeEnabled(bool enabled)
    {
      toolStripDropDownButtonStartStimulusMode.Enabled = enabled;
    }
    
    /// <summary>
    /// Docks the tool strip on the given side and lays out the control around it. Nothing changes
    /// when the dock side is already the requested one. For top and bottom, the mover panel loses
    /// the tool strip's height and the control keeps its initial size. For left and right, the
    /// control grows by the tool strip's width instead. The download icon is 24 px for a horizontal
    /// strip and 32 px for a vertical one, and uses its red form while a download is pending.
    /// </summary>
    internal void SetToolStripPosition(DockStyle position)
    {
      if (toolStrip.Dock != position)
      {
        toolStrip.Dock = position;
        switch (position)
        {
          case DockStyle.Top:
            Width = initialWidth;
            Height = initialHeight;
            panelMover.Width = initialWidth;
            panelMover.Height = initialHeight - toolStrip.Height;
            // With the strip on top, the mover panel starts just below it.
            panelMover.Location = new Point(0, toolStrip.Height);
            if (downloadRequired)
              toolStripButtonDownload.Image = Resources.CMOS_MEA_Control_set_stimulator_red_24px;
            else
              toolStripButtonDownload.Image = Resources.CMOS_MEA_Control_set_stimulator_24px;
            break;
          case DockStyle.Bottom:
            Width = initialWidth;
            Height = initialHeight;
            panelMover.Width = initialWidth;
            panelMover.Height = initialHeight - toolStrip.Height;
            panelMover.Location = new Point(0, 0);
            if (downloadRequired)
              toolStripButtonDownload.Image = Resources.CMOS_MEA_Control_set_stimulator_red_24px;
            else
              toolStripButtonDownload.Image = Resources.CMOS_MEA_Control_set_stimulator_24px;
            break;
          case DockStyle.Left:
            Width = initialWidth + toolStrip.Width;
            Height = initialHeight;
            panelMover.Width = initialWidth;
            panelMover.Height = initialHeight;
            // With the strip on the left, the mover panel starts just to the right of it.
            panelMover.Location = new Point(toolStrip.Width, 0);
            if (downloadRequired)
              toolStripButtonDownload.Image = Resources.CMOS_MEA_Control_set_stimulator_red_32px;
            else
              toolStripButtonDownload.Image = Resources.CMOS_MEA_Control_set_stimulator_32px;
            break;
          case DockStyle.Right:
            Width = initialWidth + toolStrip.Width;
            Height = initialHeight;
            panelMover.Width = initialWidth;
            panelMover.Height = initialHeight;
            panelMover.Location = new Point(0, 0);
            if (downloadRequired)
              toolStripButtonDownload.Image = Resources.CMOS_MEA_Control_set_stimulator_red_32px;
            else
              toolStripButtonDownload.Image = Resources.CMOS_MEA_Control_set_stimulator_32px;
            break;
        }
      }
    }
    
    /// <summary>
    /// Imports a stimulus file. The file is first read into a separate SettingsStimulator, only to
    /// compare its output mode with the current one.
    /// </summary>
    private void OnToolStripButtonLoad(object sender, EventArgs e)
    {
      OpenFileDialog dialog = new OpenFileDialog();
      dialog.Filter = ("Stimulus files (*.stsd;*.xml)|*.stsd;*.xml");
      dialog.Title = "Import Stimulus";
      if (!String.IsNullOrEmpty(PathToStimulusPatternFiles))
      {
        dialog.InitialDirectory = PathToStimulusPatternFiles;  
      }
      if (dialog.ShowDialog() == DialogResult.OK)
      {
        SettingsStimulator readTarget = new SettingsStimulator(0);
        readTarget.ReadStimulus(dialog.FileName, true, false);
        // Artefact suppression is saved before the real read and put back after it, so loading a
        // file keeps the current suppression setting.
        SettingsStimulator.enArtefactSuppression suppression = settings.ArtefactSuppression;
        //check compatiiblity of settings with output mode
        if (readTarget.OutputMode == settings.OutputMode)
        {
          // The real read passes the list-mode flag set by SetListModeActive.
          settings.ReadStimulus(dialog.FileName, false, listModeActive);
          settings.ArtefactSuppression = suppression;
        }
        else
        {
          string sCaption = "Incompatible output mode.";
          if (settings.OutputMode == enOutputMode.Current)
          {
            MessageBox.Show("The selected file contains definitions for voltage stimulation." +
              "\nThe currently selected output mode is current stimulation." +
              "\nPlease select a different file or switch output mode.", sCaption);
          }
          else if (settings.OutputMode == enOutputMode.Voltage)
          {
            MessageBox.Show("The selected file contains definitions for current stimulation." +
              "\nThe currently selected output mode is voltage stimulation." +
              "\nPlease select a different file or switch output mode.", sCaption);
          }
          // When the output mode does not match, a message names both modes and the dialog opens
          // again. This repeats until a matching file is chosen or the dialog is cancelled.
          OnToolStripButtonLoad(sender, e);
        }
      }
    }

    /// <summary>
    /// Writes the current settings to the chosen file. The Save command is raised on EvtControl
    /// whether or not the dialog was confirmed.
    /// </summary>
    private void OnToolStripButtonSave(object sender, EventArgs e)
    {
      SaveFileDialog dialog = new SaveFileDialog();
      dialog.Filter = "Stimulus files (*.stsd;*.xml)|*.stsd;*.xml";
      dialog.Title = "Export Stimulus";
      if (!String.IsNullOrEmpty(PathToStimulusPatternFiles))
      {
        dialog.InitialDirectory = PathToStimulusPatternFiles;
      }
      if (dialog.ShowDialog() == DialogResult.OK)
      {
        settings.WriteStimulus(dialog.FileName);
      }
      if (EvtControl != null)
      {
        EvtControl(new ControlEventArgs(EnDefinitionCommand.Save));
      }
    }

    /// <summary>
    /// Removes all primitives from settings, then clears the editor, the sequence panel, the
    /// primitive chart and the stimulus and sync lines.
    /// </summary>
    private void OnToolStripButtonClear(object sender, EventArgs e)
    {
      settings.RemovePrimitives();
      ClearPrimitiveUI();
    }

    private void OnToolStripButtonCloseDialogClick(object sender, EventArgs e)
    {
      if (EvtControl != null)
      {
        EvtControl(new ControlEventArgs(EnDefinitionCommand.CloseDialog));
      }
    }

    /// <summary>
    /// Only acts while a download is pending and someone listens on EvtControl. First it pushes the
    /// shown editor's input control values into its primitive, so values still being typed are
    /// included before Download is raised. The editor is matched by the selected item's type, which
    /// means selectedPrimitiveItem must be set whenever an editor is shown.
    /// </summary>
    private void OnToolStripButtonDownloadClick(object sender, EventArgs e)
    {
      if (downloadRequired)
      {
        if (EvtControl != null)
        {
          foreach (Control stimUIControl in panelStimulusDefinitionUI.Controls)
          {
            if (selectedPrimitiveItem.Primitive.PrimitiveType == enPrimitiveType.Arbitrary)
            {
              if (stimUIControl is PrimitiveUIArbitrary primitiveUiArbitrary)
                primitiveUiArbitrary.UpdateInputControlValues();
            }
            else if (selectedPrimitiveItem.Primitive.PrimitiveType == enPrimitiveType.BiPhasicPulse)
            {
              if (stimUIControl is PrimitiveUIBiPhasicPulse primitiveUiAmplitudeTime)
                primitiveUiAmplitudeTime.UpdateInputControlValues();
            }
            else if (selectedPrimitiveItem.Primitive.PrimitiveType == enPrimitiveType.PositivePulse)
            {
              if (stimUIControl is PrimitiveUIPositivePulse primitiveUiDurationTime)
                primitiveUiDurationTime.UpdateInputControlValues();
            }
            else if (selectedPrimitiveItem.Primitive.PrimitiveType == enPrimitiveType.BiPhasicRamp)
            {
              if (stimUIControl is PrimitiveUIBiPhasicRamp primitiveUiRampDurations)
                primitiveUiRampDurations.UpdateInputControlValues();
            }
            else if (selectedPrimitiveItem.Primitive.PrimitiveType == enPrimitiveType.Sinus)
            {
              if (stimUIControl is PrimitiveUISinus primitiveUiSine)
                primitiveUiSine.UpdateInputControlValues();
            }
            else if (selectedPrimitiveItem.Primitive.PrimitiveType == enPrimitiveType.Constant)
            {
              if (stimUIControl is PrimitiveUIConstant primitiveUiConstInputControl)
                primitiveUiConstInputControl.UpdateInputControlValues();
            }
            else if (selectedPrimitiveItem.Primitive.PrimitiveType == enPrimitiveType.Loop)
            {
              if (stimUIControl is PrimitiveUILoop primitiveUiLoop)
                primitiveUiLoop.UpdateInputControlValues();
            }
          }

          EvtControl(new ControlEventArgs(EnDefinitionCommand.Download));
        }
      }
    }

    /// <summary>
    /// The numeric value is cast to int, which drops any fraction, for example 2.7 becomes 2.
    /// </summary>
    private void OnToolStripDeltaAmplitudeValueChanged(object sender, EventArgs e)
    {
      if (initializing == false)
      {
        settings.AmplitudeFactor = (int)toolStripNumericUpDownDeltaAmplitude.NumericUpDownControl.Value;
      }
    }

    /// <summary>
    /// The entered value is multiplied by 1000 and cast to int, for example 1.5 becomes 1500. Both
    /// output modes use the same scaling. Any other mode leaves Offset unchanged.
    /// </summary>
    private void OnToolStripOffsetValueChanged(object sender, EventArgs e)
    {
      if (initializing == false)
      {
        if (settings.OutputMode == enOutputMode.Voltage)
          settings.Offset = (int) (toolStripNumericUpDownOffset.NumericUpDownControl.Value*1000);
        else if (settings.OutputMode == enOutputMode.Current)
          settings.Offset = (int) (toolStripNumericUpDownOffset.NumericUpDownControl.Value*1000);
      }
    }

    /// <summary>
    /// Turns looping on or off, then redraws the tool strip to show the new state.
    /// </summary>
    private void OnToolStripButtonLoopClick(object sender, EventArgs e)
    {
      if (initializing == false)
      {
        settings.Loop = !settings.Loop;
        UpdateToolStrip();
      }
    }

    /// <summary>
    /// The clicked item's text has to be an enStartMode member name. Starting on data acquisition
    /// with an Ignore retrigger action switches it to Gate. A manual start always forces
    /// Ignore. Other start modes keep the current action.
    /// </summary>
    private void OnToolStripDropDownButtonStartStimulusModeDropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
    {
      if (initializing == false)
      {
        settings.StartMode = (SettingsStimulator.enStartMode)Enum.Parse(typeof(SettingsStimulator.enStartMode), e.ClickedItem.ToString());
        if ((settings.StartMode == SettingsStimulator.enStartMode.DacqStart) && (settings.RetriggerAction == SettingsStimulator.enRetriggerAction.Ignore))
        {
          settings.RetriggerAction = SettingsStimulator.enRetriggerAction.Gate;
        }
        else if (settings.StartMode == SettingsStimulator.enStartMode.Manual)
        {
          settings.RetriggerAction = SettingsStimulator.enRetriggerAction.Ignore;
        }
        UpdateSettings();
      }
    }

    /// <summary>
    /// The deactivated entry is stored as port -1. Any other entry has to be a boxed int, or the
    /// cast throws.
    /// </summary>
    private void OnToolStripComboBoxMarkerPortSelectedIndexChanged(object sender, EventArgs e)
    {
      if (initializing == false)
      {
        if (toolStripComboBoxMarkerPort.SelectedItem.ToString() != triggerOutDeactivated)
        {
          settings.MarkerPortID = (int)toolStripComboBoxMarkerPort.SelectedItem;
        }
        else
        {
          settings.MarkerPortID = -1;
        }
      }
    }

    /// <summary>
    /// Empties the editor, the sequence panel and both charts' data without touching settings.
    /// </summary>
    private void ClearPrimitiveUI()
    {
      panelStimulusDefinitionUI.Controls.Clear();
      flowLayoutPanelStimulus.Controls.Clear();
      tChartPrimitive.Series.Clear(true);
      lineStimulus.Clear();
      lineSync.Clear();
      lineSyncBuffer.Clear();
    }

    /// <summary>
    /// Draws the given primitive on the primitive chart. It adds one line series for each overlay
    /// that settings returns for its ID. Times and values are scaled by 1e-3, so a point (2000,
    /// 500) is drawn at (2.0, 0.5). Both output modes use the same scaling.
    /// </summary>
    private void UpdatePrimitiveChart(PrimitiveBaseCore primitive)
    {
      tChartPrimitive.Series.Clear(true);
      linesPrimitive.Clear();
      List<List<DataPoint>> overlays = settings.ExpandOverlay(primitive.ID);
      for (int i = 0; i < overlays.Count; i++)
      {
        linesPrimitive.Add(new Line());
        linesPrimitive[i].Color = colorStimulusTrace;
        linesPrimitive[i].LinePen.Width = LineWidthPrimitive;
        tChartPrimitive.Series.Add(linesPrimitive[i]);
        for (int j = 0; j < overlays[i].Count; j++)
        {
          if (settings.OutputMode == enOutputMode.Voltage)
          {
            linesPrimitive[i].Add(overlays[i][j].Time * 1e-3, overlays[i][j].Value * 1e-3);
          }
          else if (settings.OutputMode == enOutputMode.Current)
          {
            linesPrimitive[i].Add(overlays[i][j].Time * 1e-3, overlays[i][j].Value * 1e-3);
          }
        }
      }
    }

    /// <summary>
    /// Marks every time range of the given primitive on the whole-stimulus chart. The old bands are
    /// first removed from the chart's tools, because clearing only the list would leave them drawn.
    /// Each (from, to) pair becomes a fixed, half-transparent band on the bottom axis, for example
    /// (1000, 3000) shades 1.0 to 3.0.
    /// </summary>
    private void UpdateStimulusChartPrimitiveHighlight(PrimitiveBaseCore primitive)
    {
      foreach (ColorBand colorBand in primitiveColorBands)
      {
        tChartStimulus.Tools.Remove(colorBand);
      }
      primitiveColorBands.Clear();
      List<Tuple<long, long>> timeStamps = settings.GetPrimitiveTimeStampsFromTo(primitive);
      foreach (var timeStamp in timeStamps)
      {
        ColorBand colorBand = new ColorBand();
        colorBand.Active = true;
        colorBand.Axis = tChartStimulus.Axes.Bottom;
        colorBand.Brush.Color = Color.FromArgb(127, 192, 255, 255);
        colorBand.Brush.Gradient.Transparency = 50;
        colorBand.Pen.Visible = false;
        colorBand.ResizeEnd = false;
        colorBand.ResizeStart = false;
        colorBand.Start = timeStamp.Item1 * 1e-3;
        colorBand.End = timeStamp.Item2 * 1e-3;
        tChartStimulus.Tools.Add(colorBand);
        primitiveColorBands.Add(colorBand);
      }
    }

    /// <summary>
    /// Applies the panel, tool bar and display colours and the grid setting to both charts in the
    /// same way.
    /// </summary>
    internal void SetColorScheme(Color backColorPanel, Color backColorToolBar, Color backColorDisplay, Color foreColorDisplay, bool gridVisible)
    {
      BackColor = backColorPanel;
      toolStrip.BackColor = backColorToolBar;
      tChartPrimitive.Panel.Color = backColorDisplay;
      tChartPrimitive.Axes.Left.Labels.Font.Color = foreColorDisplay;
      tChartPrimitive.Axes.Bottom.Labels.Font.Color = foreColorDisplay;
      for (int i = 0; i < tChartPrimitive.Axes.Count; i++)
      {
        tChartPrimitive.Axes[i].Grid.Visible = gridVisible;
      }
      tChartStimulus.Panel.Color = backColorDisplay;
      tChartStimulus.Axes.Left.Labels.Font.Color = foreColorDisplay;
      tChartStimulus.Axes.Bottom.Labels.Font.Color = foreColorDisplay;
      for (int i = 0; i < tChartStimulus.Axes.Count; i++)
      {
        tChartStimulus.Axes[i].Grid.Visible = gridVisible;
      }
    }

    /// <summary>
    /// Stores the three port labels and puts the trigger labels on the tool strip. The feedback
    /// label is only stored here.
    /// </summary>
    internal void SetDigitalIOLabels(string startTrigger, string outputTrigger, string feedback)
    {
      inputTriggerLabel = startTrigger;
      outputTriggerLabel = outputTrigger;
      feedbackLabel = feedback;
      toolStripLabelMarkerPort.Text = outputTrigger;
      toolStripLabelStartTriggerPort.Text = startTrigger;
    }

    /// <summary>
    /// One combo box serves two settings. It sets the trigger port in digital-input start mode and
    /// the feedback port in feedback start mode. In other modes the selection is ignored. The
    /// selected item has to be a boxed int.
    /// </summary>
    private void OnToolStripComboBoxTriggerPortSelectedIndexChanged(object sender, EventArgs e)
    {
      if (initializing == false)
      {
        if (settings.StartMode == SettingsStimulator.enStartMode.DigitalInput)
          settings.TriggerPortID = (int)toolStripComboBoxTriggerPort.SelectedItem;
        else if (settings.StartMode == SettingsStimulator.enStartMode.Feedback)
          settings.FeedbackPortID = (int)toolStripComboBoxTriggerPort.SelectedItem;
      }
    }

    /// <summary>
    /// The clicked item's text has to be an enRetriggerAction member name, and the tool strip is
    /// redrawn after the change.
    /// </summary>
    private void OnToolStripDropDownButtonRetriggerActionDropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
    {
      if (initializing == false)
      {
        settings.RetriggerAction = (SettingsStimulator.enRetriggerAction)Enum.Parse(typeof(SettingsStimulator.enRetriggerAction), e.ClickedItem.ToString());
        UpdateToolStrip();
      }
    }

    internal void ShowMarkerPort(bool visibile)
    {
      toolStripLabelMarkerPort.Visible = visibile;
      toolStripComboBoxMarkerPort.Visible = visibile;
    }

    /// <summary>
    /// Turning list mode on disables the loop button and switches looping off. The flag is kept for
    /// later file loads.
    /// </summary>
    public void SetListModeActive(bool enabled)
    {
      toolStripButtonLoop.Enabled = !enabled;
      listModeActive = enabled;
      if (enabled)
        settings.Loop = false;
      UpdateToolStrip();
    }
  }
}
