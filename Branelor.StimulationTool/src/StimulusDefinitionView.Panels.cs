/*
 * Builds the definition view's toolbar, stimulus strip and palette from the SettingsStimulator
 * held in settings, and handles the mouse on those panels. UpdateToolStrip reads settings and
 * downloadRequired and sets the offset limits, the loop state, the marker and trigger ports, the
 * start mode, the retrigger choices and the download button, then calls EnableToolStrip.
 * InitializeStimulusPanel adds one PrimitiveItem per primitive in settings order. The chart click
 * handler relies on that order when it turns a time into a control index. Palette items and
 * stimulus items share mouseDownLocation and start a drag once the pointer moves more than 10
 * pixels.
 */
using Branelor.FormsTools;
using Branelor.StimulationTool.Properties;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Steema.TeeChart;
using Steema.TeeChart.Drawing;
using Steema.TeeChart.Functions;
using Steema.TeeChart.Styles;
using Steema.TeeChart.Themes;
namespace Branelor.StimulationTool
{
    public partial class StimulusDefinitionView : UserControl
    {
        #region ControlEvents

        /// <summary>
        /// ToStripUpdating
        /// </summary>
        private void UpdateToolStrip()
        {
            // The amplitude factor is shown as a decimal. Assigning a Value outside the control's
            // Minimum and Maximum makes NumericUpDown throw.
            toolStripNumericUpDownDeltaAmplitude.NumericUpDownControl.Value = new decimal(settings.AmplitudeFactor);

            // The current and voltage branches differ only in the label text. If the mode is
            // neither, the offset control keeps its earlier label, limits and value.
            if (settings.OutputMode == enOutputMode.Current)
            {
                toolStripLabelOffset.Text = "Offset [µA]";
                int limit = 0;
                // The settings range is scaled by 0.001 and truncated to an int. For example, a
                // Range of 2,500,500 gives a limit of 2500, so the control runs from -2500 to
                // 2500.
                limit = (int)(settings.Range * 0.001);
                toolStripNumericUpDownOffset.NumericUpDownControl.Maximum = limit;
                toolStripNumericUpDownOffset.NumericUpDownControl.Minimum = -limit;
                // With a positive-only restriction the lower limit is raised to 0. The upper limit
                // stays at the scaled range.
                if (settings.OutputRestriction == enOutputRestriciton.PositiveRange)
                {
                    toolStripNumericUpDownOffset.NumericUpDownControl.Minimum = 0;
                }
                // The limits are set before the value because NumericUpDown rejects a value
                // outside them. The offset uses the same 0.001 scale and is truncated. For
                // example, an Offset of -1,999 becomes -1.999, which truncates to -1.
                toolStripNumericUpDownOffset.NumericUpDownControl.Value = (decimal)(int)(settings.Offset * 0.001);
            }
            else if (settings.OutputMode == enOutputMode.Voltage)
            {
                toolStripLabelOffset.Text = "Offset [mV]";
                int limit = 0;
                limit = (int)(settings.Range * 0.001);
                toolStripNumericUpDownOffset.NumericUpDownControl.Maximum = limit;
                toolStripNumericUpDownOffset.NumericUpDownControl.Minimum = -limit;
                if (settings.OutputRestriction == enOutputRestriciton.PositiveRange)
                {
                    toolStripNumericUpDownOffset.NumericUpDownControl.Minimum = 0;
                }
                toolStripNumericUpDownOffset.NumericUpDownControl.Value = (decimal)(int)(settings.Offset * 0.001);
            }


            // The loop button shows its on state only by its background colour, green when looping
            // and transparent when not.
            if (settings.Loop)
            {
                toolStripButtonLoop.BackColor = Color.LightGreen;
            }
            else
            {
                toolStripButtonLoop.BackColor = Color.Transparent;
            }

            // FindStringExact returns -1 when no entry has exactly this text. In that case the
            // marker combo falls back to the triggerOutDeactivated entry. If that entry is also
            // absent, SelectedIndex becomes -1 and the combo shows no selection.
            if (-1 != toolStripComboBoxMarkerPort.FindStringExact(settings.MarkerPortID.ToString()))  // stimulus must have available marker port, otherwise default
            {
                toolStripComboBoxMarkerPort.SelectedIndex = toolStripComboBoxMarkerPort.FindStringExact(settings.MarkerPortID.ToString());
            }
            else
            {
                toolStripComboBoxMarkerPort.SelectedIndex = toolStripComboBoxMarkerPort.FindStringExact(triggerOutDeactivated);
            }


            // Exactly the menu item whose text equals the start mode's enum name is checked. If no
            // item matches, none is checked.
            foreach (ToolStripMenuItem menuItem in toolStripDropDownButtonStartStimulusMode.DropDownItems)
            {
                menuItem.Checked = false;
                if (menuItem.ToString() == settings.StartMode.ToString())
                {
                    menuItem.Checked = true;
                }
            }
            // Manual mode hides the trigger port and the retrigger button but leaves the retrigger
            // items unchanged. Each other mode rebuilds the retrigger menu from scratch.
            if (settings.StartMode == SettingsStimulator.enStartMode.Manual)
            {
                toolStripDropDownButtonStartStimulusMode.Image = Resources.CMOS_MEA_Control_manual_trigger;
                toolStripDropDownButtonStartStimulusMode.ToolTipText = toolTips[settings.StartMode.ToString()];
                toolStripLabelStartTriggerPort.Visible = false;
                toolStripComboBoxTriggerPort.Visible = false;
                toolStripDropDownButtonRetriggerAction.Visible = false;
            }
            else if (settings.StartMode == SettingsStimulator.enStartMode.Event)
            {
                toolStripDropDownButtonStartStimulusMode.Image = Resources.CMOS_MEA_Control_digital_trigger;
                toolStripDropDownButtonStartStimulusMode.ToolTipText = toolTips[settings.StartMode.ToString()];
                toolStripLabelStartTriggerPort.Visible = true;
                toolStripComboBoxTriggerPort.Visible = true;
                // For Event start the retrigger menu offers Stop, Ignore and Restart. Each item's
                // tooltip key is the start mode name followed by the action name.
                toolStripDropDownButtonRetriggerAction.DropDownItems.Clear();
                toolStripDropDownButtonRetriggerAction.DropDownItems.Add(SettingsStimulator.enRetriggerAction.Stop.ToString());
                toolStripDropDownButtonRetriggerAction.DropDownItems[0].ToolTipText = toolTips[SettingsStimulator.enStartMode.Event.ToString() + SettingsStimulator.enRetriggerAction.Stop.ToString()];
                toolStripDropDownButtonRetriggerAction.DropDownItems.Add(SettingsStimulator.enRetriggerAction.Ignore.ToString());
                toolStripDropDownButtonRetriggerAction.DropDownItems[1].ToolTipText = toolTips[SettingsStimulator.enStartMode.Event.ToString() + SettingsStimulator.enRetriggerAction.Ignore.ToString()];
                toolStripDropDownButtonRetriggerAction.DropDownItems.Add(SettingsStimulator.enRetriggerAction.Restart.ToString());
                toolStripDropDownButtonRetriggerAction.DropDownItems[2].ToolTipText = toolTips[SettingsStimulator.enStartMode.Event.ToString() + SettingsStimulator.enRetriggerAction.Restart.ToString()];
                // The button tooltip is looked up with the current retrigger action. Only in Event
                // mode is "Trigger" replaced by "Event" in the looked-up text.
                toolStripDropDownButtonRetriggerAction.ToolTipText = toolTips[SettingsStimulator.enStartMode.Event.ToString() + settings.RetriggerAction.ToString()].Replace("Trigger", "Event");
                toolStripDropDownButtonRetriggerAction.Visible = true;
            }
            else if (settings.StartMode == SettingsStimulator.enStartMode.DacqStart)
            {
                toolStripDropDownButtonStartStimulusMode.Image = Resources.CMOS_MEA_Control_dacq_24;
                toolStripDropDownButtonStartStimulusMode.ToolTipText = toolTips[settings.StartMode.ToString()];
                toolStripLabelStartTriggerPort.Visible = false;
                toolStripComboBoxTriggerPort.Visible = false;
                // For DacqStart the retrigger menu offers Ignore, Restart and Gate, with no Stop.
                // The trigger port controls are hidden.
                toolStripDropDownButtonRetriggerAction.DropDownItems.Clear();
                toolStripDropDownButtonRetriggerAction.DropDownItems.Add(SettingsStimulator.enRetriggerAction.Ignore.ToString());
                toolStripDropDownButtonRetriggerAction.DropDownItems[0].ToolTipText = toolTips[SettingsStimulator.enStartMode.DacqStart.ToString() + SettingsStimulator.enRetriggerAction.Ignore.ToString()];
                toolStripDropDownButtonRetriggerAction.DropDownItems.Add(SettingsStimulator.enRetriggerAction.Restart.ToString());
                toolStripDropDownButtonRetriggerAction.DropDownItems[1].ToolTipText = toolTips[SettingsStimulator.enStartMode.DacqStart.ToString() + SettingsStimulator.enRetriggerAction.Restart.ToString()];
                toolStripDropDownButtonRetriggerAction.DropDownItems.Add(SettingsStimulator.enRetriggerAction.Gate.ToString());
                toolStripDropDownButtonRetriggerAction.DropDownItems[2].ToolTipText = toolTips[SettingsStimulator.enStartMode.DacqStart.ToString() + SettingsStimulator.enRetriggerAction.Gate.ToString()];
                toolStripDropDownButtonRetriggerAction.ToolTipText = toolTips[SettingsStimulator.enStartMode.DacqStart.ToString() + settings.RetriggerAction.ToString()];
                toolStripDropDownButtonRetriggerAction.Visible = true;
            }
            else if (settings.StartMode == SettingsStimulator.enStartMode.DigitalInput)
            {
                toolStripDropDownButtonStartStimulusMode.Image = Resources.CMOS_MEA_Control_digital_trigger;
                toolStripDropDownButtonStartStimulusMode.ToolTipText = toolTips[settings.StartMode.ToString()];
                toolStripLabelStartTriggerPort.Visible = true;
                toolStripComboBoxTriggerPort.Visible = true;
                // DigitalInput offers all four retrigger actions, in the order Stop, Ignore,
                // Restart, Gate.
                toolStripDropDownButtonRetriggerAction.DropDownItems.Clear();
                toolStripDropDownButtonRetriggerAction.DropDownItems.Add(SettingsStimulator.enRetriggerAction.Stop.ToString());
                toolStripDropDownButtonRetriggerAction.DropDownItems[0].ToolTipText = toolTips[SettingsStimulator.enStartMode.DigitalInput.ToString() + SettingsStimulator.enRetriggerAction.Stop.ToString()];
                toolStripDropDownButtonRetriggerAction.DropDownItems.Add(SettingsStimulator.enRetriggerAction.Ignore.ToString());
                toolStripDropDownButtonRetriggerAction.DropDownItems[1].ToolTipText = toolTips[SettingsStimulator.enStartMode.DigitalInput.ToString() + SettingsStimulator.enRetriggerAction.Ignore.ToString()];
                toolStripDropDownButtonRetriggerAction.DropDownItems.Add(SettingsStimulator.enRetriggerAction.Restart.ToString());
                toolStripDropDownButtonRetriggerAction.DropDownItems[2].ToolTipText = toolTips[SettingsStimulator.enStartMode.DigitalInput.ToString() + SettingsStimulator.enRetriggerAction.Restart.ToString()];
                toolStripDropDownButtonRetriggerAction.DropDownItems.Add(SettingsStimulator.enRetriggerAction.Gate.ToString());
                toolStripDropDownButtonRetriggerAction.DropDownItems[3].ToolTipText = toolTips[SettingsStimulator.enStartMode.DigitalInput.ToString() + SettingsStimulator.enRetriggerAction.Gate.ToString()];
                toolStripDropDownButtonRetriggerAction.ToolTipText = toolTips[SettingsStimulator.enStartMode.DigitalInput.ToString() + settings.RetriggerAction.ToString()];
                toolStripDropDownButtonRetriggerAction.Visible = true;
            }
            else if (settings.StartMode == SettingsStimulator.enStartMode.Feedback)
            {
                toolStripDropDownButtonStartStimulusMode.Image = Resources.CMOS_MEA_Control_digital_trigger;
                toolStripDropDownButtonStartStimulusMode.ToolTipText = toolTips[settings.StartMode.ToString()];
                toolStripLabelStartTriggerPort.Visible = true;
                toolStripComboBoxTriggerPort.Visible = true;
                // Feedback builds the same four-item menu as DigitalInput. Its tooltips are keyed
                // by the Feedback mode name.
                toolStripDropDownButtonRetriggerAction.DropDownItems.Clear();
                toolStripDropDownButtonRetriggerAction.DropDownItems.Add(SettingsStimulator.enRetriggerAction.Stop.ToString());
                toolStripDropDownButtonRetriggerAction.DropDownItems[0].ToolTipText = toolTips[SettingsStimulator.enStartMode.Feedback.ToString() + SettingsStimulator.enRetriggerAction.Stop.ToString()];
                toolStripDropDownButtonRetriggerAction.DropDownItems.Add(SettingsStimulator.enRetriggerAction.Ignore.ToString());
                toolStripDropDownButtonRetriggerAction.DropDownItems[1].ToolTipText = toolTips[SettingsStimulator.enStartMode.Feedback.ToString() + SettingsStimulator.enRetriggerAction.Ignore.ToString()];
                toolStripDropDownButtonRetriggerAction.DropDownItems.Add(SettingsStimulator.enRetriggerAction.Restart.ToString());
                toolStripDropDownButtonRetriggerAction.DropDownItems[2].ToolTipText = toolTips[SettingsStimulator.enStartMode.Feedback.ToString() + SettingsStimulator.enRetriggerAction.Restart.ToString()];
                toolStripDropDownButtonRetriggerAction.DropDownItems.Add(SettingsStimulator.enRetriggerAction.Gate.ToString());
                toolStripDropDownButtonRetriggerAction.DropDownItems[3].ToolTipText = toolTips[SettingsStimulator.enStartMode.Feedback.ToString() + SettingsStimulator.enRetriggerAction.Gate.ToString()];
                toolStripDropDownButtonRetriggerAction.ToolTipText = toolTips[SettingsStimulator.enStartMode.Feedback.ToString() + settings.RetriggerAction.ToString()];
                toolStripDropDownButtonRetriggerAction.Visible = true;
            }

            // In Feedback mode the port label reads "Feedback". Every other mode takes its labels
            // from SetDigitalIOLabels.
            if (settings.StartMode == SettingsStimulator.enStartMode.Feedback)
            {
                toolStripLabelStartTriggerPort.Text = "Feedback";
            }
            else
            {
                SetDigitalIOLabels(inputTriggerLabel, outputTriggerLabel, feedbackLabel);
            }

            // This runs after the menu was rebuilt above. If the current action is not offered in
            // the new list (for example Stop under DacqStart), no item ends up checked.
            foreach (ToolStripMenuItem menuItem in toolStripDropDownButtonRetriggerAction.DropDownItems)
            {
                menuItem.Checked = false;
                if (menuItem.ToString() == settings.RetriggerAction.ToString())
                {
                    menuItem.Checked = true;
                }
            }


            // The button image follows the current retrigger action even when the button is hidden
            // in Manual mode.
            if (settings.RetriggerAction == SettingsStimulator.enRetriggerAction.Ignore)
            {
                toolStripDropDownButtonRetriggerAction.Image = Resources.CMOS_MEA_Control_ignore_24;
            }
            else if (settings.RetriggerAction == SettingsStimulator.enRetriggerAction.Stop)
            {
                toolStripDropDownButtonRetriggerAction.Image = Resources.CMOS_MEA_Control_stop_24;
            }
            else if (settings.RetriggerAction == SettingsStimulator.enRetriggerAction.Gate)
            {
                toolStripDropDownButtonRetriggerAction.Image = Resources.CMOS_MEA_Control_gate_24;
            }
            else if (settings.RetriggerAction == SettingsStimulator.enRetriggerAction.Restart)
            {
                toolStripDropDownButtonRetriggerAction.Image = Resources.CMOS_MEA_Control_restart_24;
            }

            // The trigger combo is shared. In Feedback mode it selects the feedback port;
            // otherwise it selects the trigger port.
            if (settings.StartMode == SettingsStimulator.enStartMode.Feedback)
            {
                // If the port ID is not among the combo entries, SelectedIndex is not assigned and
                // the previous selection stays.
                if (-1 != toolStripComboBoxTriggerPort.FindStringExact(settings.FeedbackPortID.ToString()))  // stimulus must have available trigger port, otherwise default
                {
                    toolStripComboBoxTriggerPort.SelectedIndex = toolStripComboBoxTriggerPort.FindStringExact(settings.FeedbackPortID.ToString());
                }
            }
            else
            {
                if (-1 != toolStripComboBoxTriggerPort.FindStringExact(settings.TriggerPortID.ToString()))  // stimulus must have available trigger port, otherwise default
                {
                    toolStripComboBoxTriggerPort.SelectedIndex = toolStripComboBoxTriggerPort.FindStringExact(settings.TriggerPortID.ToString());
                }
            }

            // When a download is required, the button is shown unchecked with the red icon.
            // Otherwise it is checked with the normal icon.
            if (downloadRequired)
            {
                toolStripButtonDownload.Checked = false;
                // A toolbar docked at the top or bottom gets the 24 px image. Any other dock style
                // gets the 32 px image.
                if (toolStrip.Dock == DockStyle.Bottom || toolStrip.Dock == DockStyle.Top)
                {
                    toolStripButtonDownload.Image = Resources.CMOS_MEA_Control_set_stimulator_red_24px;
                }
                else
                {
                    toolStripButtonDownload.Image = Resources.CMOS_MEA_Control_set_stimulator_red_32px;
                }
            }
            else
            {
                toolStripButtonDownload.Checked = true;
                if (toolStrip.Dock == DockStyle.Bottom || toolStrip.Dock == DockStyle.Top)
                {
                    toolStripButtonDownload.Image = Resources.CMOS_MEA_Control_set_stimulator_24px;
                }
                else
                {
                    toolStripButtonDownload.Image = Resources.CMOS_MEA_Control_set_stimulator_32px;
                }

            }

            // This runs last, after all the values above are set.
            EnableToolStrip();
        }


        /// <summary>
        /// ChartStimulusClick: Item of Stimulus Panel is selected
        /// <param name="sender"> not used</param>
        /// <param name="s">Series</param>
        /// <param name="valueIndex">not used</param>
        /// <param name="e">MouseEventArgs</param>
        /// </summary>
        private void OnTChartStimulusClickSeries(object sender, Series s, Int32 valueIndex, MouseEventArgs e)
        {
            // The click's pixel X is converted to a value on the series' horizontal axis and
            // scaled by 1000 into a long. For example, an axis value of 2.5 gives t = 2500.
            // GetPrimitiveIndex maps t to a primitive index.
            long t = (long)(s.GetHorizAxis.InternalCalcPosPoint(e.X) * 1000);
            int p = settings.GetPrimitiveIndex(t);
            // The index returned for the settings is used as a position in the stimulus panel.
            // This works only because InitializeStimulusPanel adds one control per primitive in
            // the same order.
            PrimitiveItem item = (PrimitiveItem)flowLayoutPanelStimulus.Controls[p];
            SelectStimulusItem(item);
        }

        #endregion

        #region IODownloadDendrites
        /// <summary>
        /// InitializeStimulusPanel: Initializes Stimulus FlowLayoutPanel with Icons
        /// <param name="settings">StimulationSettings</param>
        /// </summary>
        private void InitializeStimulusPanel(SettingsStimulator settings)
        {
            // Items are appended to whatever the panel already holds. Control i matches primitive
            // i only if the panel was empty before this call.
            int primitveCount = settings.GetPrimitiveCount();
            for (int i = 0; i < primitveCount; i++)
            {
                PrimitiveBaseCore tempPrimitive = settings.GetPrimitive(i);
                PrimitiveItem primitveItem = new PrimitiveItem();
                primitveItem.Primitive = tempPrimitive;
                primitveItem.Name = tempPrimitive.PrimitiveType.ToString();
                // Every item starts at 40x40. Loop start and end markers are later narrowed to
                // 20x40.
                primitveItem.Size = new System.Drawing.Size(40, 40);
                primitveItem.BorderStyle = BorderStyle.FixedSingle;
                primitveItem.BackgroundImageLayout = ImageLayout.Center;
                switch (tempPrimitive.PrimitiveType)
                {
                    case enPrimitiveType.Arbitrary:
                        primitveItem.BackgroundImage = primitiveIcons[enPrimitiveIcon.Arbitrary];
                        break;
                    case enPrimitiveType.BiPhasicPulse:
                        primitveItem.BackgroundImage = primitiveIcons[enPrimitiveIcon.BiPhasicPulse];
                        break;
                    case enPrimitiveType.BiPhasicRamp:
                        primitveItem.BackgroundImage = primitiveIcons[enPrimitiveIcon.BiPhasicRamp];
                        break;
                    case enPrimitiveType.PositivePulse:
                        primitveItem.BackgroundImage = primitiveIcons[enPrimitiveIcon.PositivePulse];
                        break;
                    case enPrimitiveType.Sinus:
                        primitveItem.BackgroundImage = primitiveIcons[enPrimitiveIcon.Sinus];
                        break;
                    case enPrimitiveType.Constant:
                        primitveItem.BackgroundImage = primitiveIcons[enPrimitiveIcon.Constant];
                        break;
                    case enPrimitiveType.Loop:
                        // A loop primitive whose element type is neither Start nor End gets no
                        // image and keeps the 40x40 size. The same holds for any type that falls
                        // into the default case.
                        if (((PrimitiveLoopMarker)tempPrimitive).ElementType == PrimitiveLoopMarker.enLoopElementType.Start)
                        {
                            primitveItem.BackgroundImage = primitiveIcons[enPrimitiveIcon.LoopStart];
                            primitveItem.Size = new System.Drawing.Size(20, 40);
                        }
                        else if (((PrimitiveLoopMarker)tempPrimitive).ElementType == PrimitiveLoopMarker.enLoopElementType.End)
                        {
                            primitveItem.BackgroundImage = primitiveIcons[enPrimitiveIcon.LoopEnd];
                            primitveItem.Size = new System.Drawing.Size(20, 40);
                        }
                        break;
                    default:
                        break;
                }
                flowLayoutPanelStimulus.Controls.Add(primitveItem);
                // The mouse handlers are attached after the item is in the panel. They drive
                // selection and dragging within the stimulus strip.
                primitveItem.MouseDown += new MouseEventHandler(OnStimulusPanelItemMouseDown);
                primitveItem.MouseUp += new MouseEventHandler(OnStimulusPanelItemMouseUp);
                primitveItem.MouseMove += new MouseEventHandler(OnStimulusPanelItemMouseMove);


                // The first item is selected while the panel is still being filled. With no
                // primitives nothing is selected here.
                if (i == 0)
                {
                    SelectStimulusItem(primitveItem);
                }
            }
            // If the selected item is a loop marker, it is selected again once every item is in
            // the panel, so the second call sees the complete strip. The ?. skips the check when
            // no item is selected.
            if (selectedPrimitiveItem?.Primitive.PrimitiveType == enPrimitiveType.Loop)
            {
                SelectStimulusItem(selectedPrimitiveItem);
            }
        }

        /// <summary>
        ///  Initialize FlowLayoutPanel with PrimtiveItems
        /// <param name="primitiveTypes">List</param>
        /// </summary>
        public void InitializePalettePanel(List<enPrimitiveType> primitiveTypes)
        {
            // The four palette handlers are detached before Controls.Clear. Clear removes the
            // controls without disposing them, and detaching stops the old items from calling back
            // into this view.
            for (int i = 0; i < flowLayoutPanelPalette.Controls.Count; i++)
            {
                flowLayoutPanelPalette.Controls[i].MouseDown -= OnPaletteItemMouseDown;
                flowLayoutPanelPalette.Controls[i].MouseMove -= OnPaletteItemMouseMove;
                flowLayoutPanelPalette.Controls[i].MouseEnter -= OnPaletteItemMouseEnter;
                flowLayoutPanelPalette.Controls[i].MouseLeave -= OnPaletteItemMouseLeave;
            }
            flowLayoutPanelPalette.Controls.Clear();
            foreach (enPrimitiveType type in primitiveTypes)
            {
                PrimitiveItem item = new PrimitiveItem();
                // Palette items get no Primitive. Their Name, the enum name, is the only thing
                // that identifies the type.
                item.Name = type.ToString();
                switch (type)
                {
                    case enPrimitiveType.Arbitrary:
                        item.BackgroundImage = primitiveIcons[enPrimitiveIcon.Arbitrary];
                        break;
                    case enPrimitiveType.BiPhasicPulse:
                        item.BackgroundImage = primitiveIcons[enPrimitiveIcon.BiPhasicPulse];
                        break;
                    case enPrimitiveType.PositivePulse:
                        item.BackgroundImage = primitiveIcons[enPrimitiveIcon.PositivePulse];
                        break;
                    case enPrimitiveType.BiPhasicRamp:
                        item.BackgroundImage = primitiveIcons[enPrimitiveIcon.BiPhasicRamp];
                        break;
                    case enPrimitiveType.Sinus:
                        item.BackgroundImage = primitiveIcons[enPrimitiveIcon.Sinus];
                        break;
                    case enPrimitiveType.Constant:
                        item.BackgroundImage = primitiveIcons[enPrimitiveIcon.Constant];
                        break;
                    case enPrimitiveType.Loop:
                        // The palette shows one generic Loop icon. The stimulus strip instead uses
                        // separate start and end icons. A type with no case here gets no image.
                        item.BackgroundImage = primitiveIcons[enPrimitiveIcon.Loop];
                        break;
                }
                item.Size = new System.Drawing.Size(40, 40);
                item.BorderStyle = BorderStyle.FixedSingle;
                item.BackgroundImageLayout = ImageLayout.Center;
                item.MouseDown += new MouseEventHandler(OnPaletteItemMouseDown);
                item.MouseMove += new MouseEventHandler(OnPaletteItemMouseMove);
                item.MouseEnter += new EventHandler(OnPaletteItemMouseEnter);
                item.MouseLeave += new EventHandler(OnPaletteItemMouseLeave);
                flowLayoutPanelPalette.Controls.Add(item);
            }
        }
        #endregion

        #region ModelEvents

        /// <summary>
        /// Responds to settings primitive changed.
        /// </summary>
        /// <param name="obj">The object.</param>
        private void OnSettingsEvtPrimitiveChanged(SettingsStimulator.PrimitiveChangedEventArgs obj)
        {
            // Update chart
            UpdatePrimitiveChart(obj.Primitive);
            // The highlight is updated after the primitive's chart, for the same primitive carried
            // by the event.
            UpdateStimulusChartPrimitiveHighlight(obj.Primitive);
        }

        #endregion

        #region Drag & Drop

        /// <summary>
        /// The press only records the position. A drag starts later, in the move handler, once the
        /// pointer has travelled far enough.
        /// </summary>
        private void OnPaletteItemMouseDown(object sender, MouseEventArgs e)
        {
            mouseDownOnPaletteItem = true;
            mouseDownLocation = e.Location;
        }

        private void OnPaletteItemMouseMove(object sender, MouseEventArgs e)
        {
            if (mouseDownOnPaletteItem)
            {
                // A drag needs a move of more than 10 pixels on either axis, measured in the
                // item's own coordinates. For example, a press at (5,5) followed by a move to
                // (16,5) gives dx = 11 and starts the drag, while a move to (15,5) gives dx = 10
                // and does not.
                if (Math.Abs(e.Location.X - mouseDownLocation.X) > 10 || Math.Abs(e.Location.Y - mouseDownLocation.Y) > 10)
                {
                    // cleared before the drag: under Mono its loop hands further moves to this item, which would start a second drag
                    mouseDownOnPaletteItem = false;
                    ((PrimitiveItem)sender).DoDragDrop((PrimitiveItem)sender, DragDropEffects.Copy);
                }
            }
        }

        /// <summary>
        /// This undoes the hover colour set on mouse enter, leaving the palette item transparent
        /// again.
        /// </summary>
        private void OnPaletteItemMouseLeave(object sender, EventArgs e)
        {
            ((PrimitiveItem)sender).BackColor = Color.Transparent;
        }

        /// <summary>
        /// Palette items are highlighted with colorSelectedItem while the pointer is over them.
        /// </summary>
        private void OnPaletteItemMouseEnter(object sender, EventArgs e)
        {
            ((PrimitiveItem)sender).BackColor = colorSelectedItem;
        }

        private void OnStimulusPanelItemMouseDown(object sender, MouseEventArgs e)
        {
            // Pressing a loop marker turns off dropping on the stimulus panel, so the panel cannot
            // be a drop target while a loop marker is dragged. The item is also selected on press,
            // before any drag begins.
            if (((PrimitiveItem)sender).Primitive is PrimitiveLoopMarker)
            {
                flowLayoutPanelStimulus.AllowDrop = false;
            }
            mouseDownOnPrimitiveItem = true;
            mouseDownLocation = e.Location;
            SelectStimulusItem((PrimitiveItem)sender);
        }

        private void OnStimulusPanelItemMouseMove(object sender, MouseEventArgs e)
        {
            if (mouseDownOnPrimitiveItem)
            {
                // This uses the same 10 pixel threshold as palette items. Stimulus items allow
                // Move as well as Copy, while palette items allow only Copy.
                if (Math.Abs(e.Location.X - mouseDownLocation.X) > 10 || Math.Abs(e.Location.Y - mouseDownLocation.Y) > 10)
                {
                    // cleared before the drag, as for palette items
                    mouseDownOnPrimitiveItem = false;
                    ((PrimitiveItem)sender).DoDragDrop((PrimitiveItem)sender, DragDropEffects.Copy | DragDropEffects.Move);
                    // DoDragDrop returns only when the drag ends, so dropping is turned back on
                    // afterwards. This undoes the loop-marker setting from the press handler.
                    flowLayoutPanelStimulus.AllowDrop = true;
                }
            }
        }
        #endregion

    }
}
