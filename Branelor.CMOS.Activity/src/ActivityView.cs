/*
 * Wraps a sensor-array map in a user control with a tool strip for picking an activity measure,
 * setting a threshold factor, and triggering StdDev update, offset-correction and settings
 * actions. Callers on any thread drive the view through the public Enable, Reset, Clear and Set
 * methods, each of which re-enters itself on the UI thread through Invoke before touching
 * controls. User actions travel the other way: the threshold up-down raises EvtActivityThreshold
 * with its current value, and every button, the check box and the activity drop-down raise
 * EvtControl carrying one enCommand. The view holds no data besides its controls and the hosted
 * SensorArrayView, so the host must supply selectable types before SetActivityType can check one
 * of them.
 */
using Branelor.CMOS.GuiTools;
using Branelor.CMOS.Tools;
using Branelor.FormsTools;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Branelor.CMOS.Activity
{
   public class ActivityView : UserControl
   {
      /// <summary>
      /// Commands reported through EvtControl: the three Activity values come from the drop-down,
      /// and the others come from the StdDev button, the offset check box, the offset reset button
      /// and the settings button.
      /// </summary>
      public enum enCommand
      {
         ActivityMaxAmplitude,
         ActivityMeanAmplitude,
         ActivitySpikeCount,
         UpdateStdDev,
         DisplayOffsetCorrection,
         DisplayOffsetCorrectionReset,
         Settings
      }
      /// <summary>
      /// Delegate types used only to marshal the matching public methods onto the UI thread through
      /// Control.Invoke; each signature mirrors the method it wraps.
      /// </summary>
      private delegate void DelegateEnable(bool enable);
      private delegate void DelegateReset();
      private delegate void DelegateClear();
      private delegate void DelegateSetSelectableActivityTypes(List<string> selectableActivityTypes);
      private delegate void DelegateSetActivityType(enActivityType type, decimal threshold);
      private delegate void DelegateSetActivityThreshold(decimal factor);
      private delegate void DelegateSetDisplayOffsetCorrection(bool on);
      /// <summary>
      /// Payload of EvtActivityThreshold; Factor is the up-down's value at the moment it changed,
      /// kept within the control's current Minimum and Maximum.
      /// </summary>
      public class ActivityThresholdEventArgs : EventArgs
      {
         public decimal Factor { get; private set; }
         public ActivityThresholdEventArgs (decimal factor)
         {
            Factor = factor;
         }
      }
      /// <summary>
      /// Payload of EvtControl; it carries only which command was chosen, with no checked state or
      /// value attached.
      /// </summary>
      public class ControlEventArgs : EventArgs
      {
         public enCommand Command { get; private set; }
         public ControlEventArgs (enCommand command)
         {
            Command = command;
         }
      }
      public bool ToolStripVisible { get { return toolStrip.Visible; } set { toolStrip.Visible = value; } }
      public bool ToolStripActivityTypeVisible { get { return toolStripDropDownButtonActivity.Visible; } set { toolStripDropDownButtonActivity.Visible = value; } }
      /// <summary>
      /// Groups the four threshold items so they appear and vanish together; the getter reports
      /// only the up-down's visibility.
      /// </summary>
      public bool ToolStripThresholdVisible
      {
         get { return toolStripNumericUpDownActivityThreshold.Visible; }
         set
         {
            toolStripLabelThreshold.Visible = value;
            toolStripNumericUpDownActivityThreshold.Visible = value;
            toolStripButtonUpdateStdDevMeasure.Visible = value;  
            toolStripSeparatorThreshold.Visible = value;
         }
      }
      /// <summary>
      /// Forwards to the hosted sensor array, so it is only usable after the constructor has
      /// created SensorArray.
      /// </summary>
      public SettingsRois Settings { get { return SensorArray.SettingsRois; } }
      /// <summary>
      /// Map control created in the constructor and placed in the panel; exposed so the host can
      /// work with it directly, while the private setter keeps the instance fixed.
      /// </summary>
      public SensorArrayView SensorArray { get; private set; }
      /// <summary>
      /// Raised when the threshold up-down's value changes, including changes made through
      /// SetActivityThreshold or SetActivityType when the new value differs, since both write Value
      /// on the same control.
      /// </summary>
      public event Action<ActivityThresholdEventArgs> EvtActivityThreshold;
      /// <summary>
      /// Raised for every tool-strip action other than the threshold, each time with a single
      /// enCommand.
      /// </summary>
      public event Action<ControlEventArgs> EvtControl;
      /// <summary>
      /// Builds the designer controls first, then adds the sensor array to the panel and narrows
      /// the threshold up-down to one decimal, steps of 0.1 and a 1.0 to 99 range, overriding the
      /// designer's 0 to 100 integer setup. The ValueChanged handler is attached last, so neither
      /// the designer's initial Value of 1 nor these range changes raise EvtActivityThreshold.
      /// </summary>
      public ActivityView ()
      {
         DoubleBuffered = true;
         Dock = DockStyle.Fill;
         InitializeComponent ();
         SensorArray = new SensorArrayView ();
         SensorArray.ToolStripVisible = true;
         SensorArray.ToolStripRoiVisible = true;
         SensorArray.ToolStripRangeVisible = true;
         SensorArray.ToolStripOpenSettingsDialogVisible = true;
         SensorArray.SensorSelection = MeaField.enSensorSelection.Multiple;
         SensorArray.SiteSelection = MeaField.enSiteSelection.Multiple;
         // Nearest-neighbour scaling draws each enlarged pixel as a sharp block instead of
         // blending neighbouring values.
         SensorArray.BitMapInterpolationMode = InterpolationMode.NearestNeighbor;
         SensorArray.EnableRoiResize = true;
         panel.Controls.Add (SensorArray);
         toolStripNumericUpDownActivityThreshold.NumericUpDownControl.DecimalPlaces = 1;
         toolStripNumericUpDownActivityThreshold.NumericUpDownControl.Increment = (decimal)0.1;
         // Minimum starts at 1.0 here, but SetActivityType lowers it to 0 on its first call and
         // nothing raises it again.
         toolStripNumericUpDownActivityThreshold.NumericUpDownControl.Minimum = (decimal)1.0;
         toolStripNumericUpDownActivityThreshold.NumericUpDownControl.Maximum = (decimal)99;
         toolStripNumericUpDownActivityThreshold.NumericUpDownControl.TextAlign = HorizontalAlignment.Right;
         toolStripNumericUpDownActivityThreshold.NumericUpDownControl.ValueChanged += OnToolStripNumericUpDownActivityThreshold_ValueChanged;
         SensorArray.SetLegend ("Min", "Max", new List<Color> { Color.White });
         
      }
      public void Enable(bool enable)
      {
         // Like every public setter here, calls itself again through Invoke when reached from
         // another thread; Invoke blocks the caller until the UI thread has run it, and the early
         // return keeps the calling thread off the controls.
         if (InvokeRequired)
         {
            Invoke(new DelegateEnable(Enable), enable);
            return;
         }
         Enabled = enable;
         toolStrip.Enabled = enable;
      }
      /// <summary>
      /// Resets only the hosted sensor array; the tool strip, threshold and activity selection stay
      /// as they are.
      /// </summary>
      public void Reset()
      {
         if (InvokeRequired)
         {
            Invoke(new DelegateReset(Reset));
            return;
         }
         SensorArray.Reset();
      }
      /// <summary>
      /// Clears only the sensor array's map; tool-strip state is unchanged.
      /// </summary>
      public void Clear()
      {
         if (InvokeRequired)
         {
            Invoke(new DelegateClear(Clear));
            return;
         }
         SensorArray.ClearMap();
      }
      /// <summary>
      /// Appends one drop-down entry per string without removing existing ones, so a second call
      /// with the same list shows every type twice; a null list throws on Count. Each string must
      /// be an enActivityType name, because the click handler parses the clicked text with
      /// Enum.Parse and SetActivityType matches entries against type.ToString().
      /// </summary>
      public void SetSelectableActivityTypes(List<string> selectableActivityTypes)
      {
         if (InvokeRequired)
         {
            Invoke(new DelegateSetSelectableActivityTypes(SetSelectableActivityTypes), selectableActivityTypes);
            return;
         }
         for (int i = 0; i < selectableActivityTypes.Count; i++)
         {
            this.toolStripDropDownButtonActivity.DropDownItems.Add(selectableActivityTypes[i]);//add items to list
         }
      }
      /// <summary>
      /// Marks the entry whose text equals the enum name, swaps the button icon and tooltip, shows
      /// the threshold group only for SpikeCount, then loads threshold into the up-down. If no
      /// entry matches, for example before SetSelectableActivityTypes has run, every entry ends up
      /// unchecked but the icon and value still change.
      /// </summary>
      public void SetActivityType(enActivityType type, decimal threshold)
      { 
         if (InvokeRequired)
         {
            Invoke(new DelegateSetActivityType(SetActivityType), type, threshold);
            return;
         }

         //ueberprüfen Sie, welches Aktivitätsmeßgrößene selektiert ist
         foreach (ToolStripMenuItem dropDownItem in toolStripDropDownButtonActivity.DropDownItems)
         {
            dropDownItem.Checked = false;//unselect
            if (dropDownItem.ToString() == type.ToString())
            {
               dropDownItem.Checked = true;
            }
         }
         // A type outside these three branches leaves the previous icon, tooltip and threshold
         // visibility in place.
         if (type == enActivityType.MaxAmplitude)
         {
            toolStripDropDownButtonActivity.ToolTipText = "Max Amplitude";
            toolStripDropDownButtonActivity.Image = Properties.Resources.CMOS_MEA_Control_max_amplitude;//passend zur belegten Aktivitätsmeßgröße
            ToolStripThresholdVisible = false;
         }
         else if (type == enActivityType.MeanAmplitude)
         {
            toolStripDropDownButtonActivity.ToolTipText = "Mean Amplitude";
            toolStripDropDownButtonActivity.Image = Properties.Resources.CMOS_MEA_Control_mean_amplitude;//passend zur belegten Aktivitätsmeßgröße
            ToolStripThresholdVisible = false;
         }
         else if (type == enActivityType.SpikeCount)
         {
            toolStripDropDownButtonActivity.ToolTipText = "Spike Count";
            toolStripDropDownButtonActivity.Image = Properties.Resources.CMOS_MEA_Control_spike_count;//passend zur belegten Aktivitätsmeßgröße
            ToolStripThresholdVisible = true;
         }

         // The two branches order the Minimum and Value writes so Value never lies below Minimum
         // while it is assigned, because NumericUpDown throws ArgumentOutOfRangeException for a
         // Value outside Minimum..Maximum. With Minimum 1.0 and threshold 0.5, Minimum drops to 0
         // first and 0.5 is then accepted; with threshold 3.2 the value is set first and Minimum
         // lowered afterwards. Either way Minimum ends at 0, and a threshold above Maximum 99
         // still throws.
         if (threshold < toolStripNumericUpDownActivityThreshold.NumericUpDownControl.Minimum)
         {
            toolStripNumericUpDownActivityThreshold.NumericUpDownControl.Minimum = (decimal)0;
            toolStripNumericUpDownActivityThreshold.NumericUpDownControl.Value = threshold;
         }
         else
         {
            toolStripNumericUpDownActivityThreshold.NumericUpDownControl.Value = threshold;
            toolStripNumericUpDownActivityThreshold.NumericUpDownControl.Minimum = (decimal)0;
         }
      }
      /// <summary>
      /// Writes straight to the up-down, so factor must lie within 1.0..99, or 0..99 once
      /// SetActivityType has lowered Minimum; a changed value raises EvtActivityThreshold back to
      /// the host.
      /// </summary>
      public void SetActivityThreshold(decimal factor)
      {
         if (InvokeRequired)
         {
            Invoke(new DelegateSetActivityThreshold(SetActivityThreshold), factor);
            return;
         }
         toolStripNumericUpDownActivityThreshold.NumericUpDownControl.Value = factor;
      }
      /// <summary>
      /// Sets the check box state shown to the user; the EvtControl wiring is on the box's Click
      /// event, not on its checked state.
      /// </summary>
      public void SetDisplayOffsetCorrection(bool on)
      {
         if (InvokeRequired)
         {
            Invoke(new DelegateSetDisplayOffsetCorrection(SetDisplayOffsetCorrection), on);
            return;
         }
         toolStripCheckBoxDisplayOffsetCorrection.Checked = on;
      }
      /// <summary>
      /// Forwards the new value with its one-decimal precision; fires for user edits and
      /// programmatic Value writes alike.
      /// </summary>
      private void OnToolStripNumericUpDownActivityThreshold_ValueChanged(object sender, EventArgs e)
      {
         EvtActivityThreshold?.Invoke(new ActivityThresholdEventArgs(toolStripNumericUpDownActivityThreshold.NumericUpDownControl.Value));
      }
      private void OnToolStripButtonUpdateStdDevMeasure(object sender, EventArgs e)
      {
         EvtControl?.Invoke(new ControlEventArgs(enCommand.UpdateStdDev));
      }
      /// <summary>
      /// Sends only the DisplayOffsetCorrection command; the box's new checked state is not part of
      /// the event.
      /// </summary>
      private void OnToolStripCheckBoxDisplayOffsetCorrectionClick(object sender, EventArgs e)
      {
         EvtControl?.Invoke(new ControlEventArgs(enCommand.DisplayOffsetCorrection));
      }
      private void OnToolStripButtonDisplayOffsetCorrectionReset(object sender, EventArgs e)
      {
         EvtControl?.Invoke(new ControlEventArgs(enCommand.DisplayOffsetCorrectionReset));
      }
      private void OnToolStripButtonSettingsClick(object sender, EventArgs e)
      {
         EvtControl?.Invoke(new ControlEventArgs(enCommand.Settings));
      }
      /// <summary>
      /// Maps the clicked entry's text back to enActivityType and then to the matching enCommand.
      /// The text must equal an enum name exactly, case included, since Enum.Parse without
      /// ignoreCase throws otherwise. command starts at ActivityMaxAmplitude, so a parsed type
      /// outside the three branches is reported as ActivityMaxAmplitude. Check marks are not
      /// touched here; they change only when the host calls SetActivityType.
      /// </summary>
      private void OnToolStripButtonActivityDropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
      {
         var type = (enActivityType)Enum.Parse(typeof(enActivityType), e.ClickedItem.ToString());//selektierte Aktivitätsmeßgröße

         enCommand command = enCommand.ActivityMaxAmplitude;
         if (type == enActivityType.MaxAmplitude)
         {
            command = enCommand.ActivityMaxAmplitude;
         }
         else if (type == enActivityType.MeanAmplitude)
         {
            command = enCommand.ActivityMeanAmplitude;
         }
         else if (type == enActivityType.SpikeCount)
         {
            command = enCommand.ActivitySpikeCount;
         }
         EvtControl?.Invoke(new ControlEventArgs(command));
      }
      /// <summary>
      /// Disposes the designer container, which owns the activity context menu strip created with
      /// it, before the base class disposes the child controls.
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
      /// Creates and configures every tool-strip item and the panel, giving the starting state that
      /// the constructor partly overrides. Layout is suspended on the strip and the control during
      /// setup and resumed at the end, so the items are laid out once rather than after every
      /// property change.
      /// </summary>
      private void InitializeComponent ()
      {
         this.components = new System.ComponentModel.Container();
         System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ActivityView));
         this.toolStrip = new System.Windows.Forms.ToolStrip();
         // Created with the components container so Dispose releases it; it serves as the activity
         // drop-down's menu.
         this.contextMenuStripActivitySelection = new System.Windows.Forms.ContextMenuStrip(this.components);
         this.toolStripSeparatorThreshold = new System.Windows.Forms.ToolStripSeparator();
         this.toolStripLabelThreshold = new System.Windows.Forms.ToolStripLabel();
         this.toolStripNumericUpDownActivityThreshold = new Branelor.FormsTools.ToolStripNumericUpDown();
         this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
         this.toolStripCheckBoxDisplayOffsetCorrection = new Branelor.FormsTools.ToolStripCheckBox();
         this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
         this.panel = new System.Windows.Forms.Panel();
         this.toolStripDropDownButtonActivity = new System.Windows.Forms.ToolStripDropDownButton();
         this.toolStripButtonUpdateStdDevMeasure = new System.Windows.Forms.ToolStripButton();
         this.toolStripButtonDisplayOffsetCorrectionReset = new System.Windows.Forms.ToolStripButton();
         this.toolStripButtonSettings = new System.Windows.Forms.ToolStripButton();
         this.toolStrip.SuspendLayout();
         this.SuspendLayout();
         // 
         // toolStrip
         // 
         this.toolStrip.BackColor = System.Drawing.SystemColors.Control;
         // Item order here is the left-to-right order on the strip; the threshold separator,
         // label, up-down and StdDev button sit together as the group ToolStripThresholdVisible
         // toggles.
         this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripDropDownButtonActivity,
            this.toolStripSeparatorThreshold,
            this.toolStripLabelThreshold,
            this.toolStripNumericUpDownActivityThreshold,
            this.toolStripButtonUpdateStdDevMeasure,
            this.toolStripSeparator1,
            this.toolStripCheckBoxDisplayOffsetCorrection,
            this.toolStripButtonDisplayOffsetCorrectionReset,
            this.toolStripSeparator2,
            this.toolStripButtonSettings});
         this.toolStrip.Location = new System.Drawing.Point(0, 0);
         this.toolStrip.Name = "toolStrip";
         this.toolStrip.Size = new System.Drawing.Size(525, 35);
         this.toolStrip.TabIndex = 0;
         this.toolStrip.Text = "toolStrip";
         // 
         // contextMenuStripActivitySelection
         // 
         this.contextMenuStripActivitySelection.Name = "contextMenuStripActivitySelection";
         this.contextMenuStripActivitySelection.OwnerItem = this.toolStripDropDownButtonActivity;
         this.contextMenuStripActivitySelection.Size = new System.Drawing.Size(61, 4);
         // Clicks on the selection menu go to OnToolStripButtonActivityDropDownItemClicked; the
         // entries themselves are added at run time by SetSelectableActivityTypes.
         this.contextMenuStripActivitySelection.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.OnToolStripButtonActivityDropDownItemClicked);
         // 
         // toolStripSeparatorThreshold
         // 
         this.toolStripSeparatorThreshold.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
         this.toolStripSeparatorThreshold.Name = "toolStripSeparatorThreshold";
         this.toolStripSeparatorThreshold.Size = new System.Drawing.Size(6, 35);
         // 
         // toolStripLabelThreshold
         // 
         this.toolStripLabelThreshold.Name = "toolStripLabelThreshold";
         this.toolStripLabelThreshold.Size = new System.Drawing.Size(59, 32);
         this.toolStripLabelThreshold.Text = "Threshold";
         // 
         // toolStripNumericUpDownActivityThreshold
         // 
         this.toolStripNumericUpDownActivityThreshold.DecimalPlaces = 0;
         this.toolStripNumericUpDownActivityThreshold.Increment = new decimal(new int[] {
            1,
            0,
            0,
            0});
         this.toolStripNumericUpDownActivityThreshold.Margin = new System.Windows.Forms.Padding(5, 1, 0, 2);
         this.toolStripNumericUpDownActivityThreshold.Maximum = new decimal(new int[] {
            100,
            0,
            0,
            0});
         this.toolStripNumericUpDownActivityThreshold.Minimum = new decimal(new int[] {
            0,
            0,
            0,
            0});
         this.toolStripNumericUpDownActivityThreshold.Name = "toolStripNumericUpDownActivityThreshold";
         this.toolStripNumericUpDownActivityThreshold.Size = new System.Drawing.Size(41, 32);
         this.toolStripNumericUpDownActivityThreshold.Text = "1";
         this.toolStripNumericUpDownActivityThreshold.ToolTipText = "Signal StdDev Factor to define Threshold";
         this.toolStripNumericUpDownActivityThreshold.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
         // 
         // toolStripSeparator1
         // 
         this.toolStripSeparator1.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
         this.toolStripSeparator1.Name = "toolStripSeparator1";
         this.toolStripSeparator1.Size = new System.Drawing.Size(6, 35);
         // 
         // toolStripCheckBoxDisplayOffsetCorrection
         // 
         this.toolStripCheckBoxDisplayOffsetCorrection.Checked = false;
         this.toolStripCheckBoxDisplayOffsetCorrection.Name = "toolStripCheckBoxDisplayOffsetCorrection";
         this.toolStripCheckBoxDisplayOffsetCorrection.Size = new System.Drawing.Size(117, 32);
         this.toolStripCheckBoxDisplayOffsetCorrection.Text = "Offset Correction";
         this.toolStripCheckBoxDisplayOffsetCorrection.ToolTipText = "Display Offset Correction";
         // Reacts on Click; the handler reports only the command, not whether the box is checked.
         this.toolStripCheckBoxDisplayOffsetCorrection.Click += new System.EventHandler(this.OnToolStripCheckBoxDisplayOffsetCorrectionClick);
         // 
         // toolStripSeparator2
         // 
         this.toolStripSeparator2.Name = "toolStripSeparator2";
         this.toolStripSeparator2.Size = new System.Drawing.Size(6, 35);
         // 
         // panel
         // 
         this.panel.Dock = System.Windows.Forms.DockStyle.Fill;
         this.panel.Location = new System.Drawing.Point(0, 35);
         this.panel.Name = "panel";
         this.panel.Size = new System.Drawing.Size(525, 510);
         this.panel.TabIndex = 1;
         // 
         // toolStripDropDownButtonActivity
         // 
         this.toolStripDropDownButtonActivity.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
         // Uses the context menu as its drop-down, so entries added to DropDownItems land in that
         // menu and its ItemClicked handler receives the clicks.
         this.toolStripDropDownButtonActivity.DropDown = this.contextMenuStripActivitySelection;
         this.toolStripDropDownButtonActivity.Image = ((System.Drawing.Image)(resources.GetObject("toolStripDropDownButtonActivity.Image")));
         this.toolStripDropDownButtonActivity.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
         this.toolStripDropDownButtonActivity.ImageTransparentColor = System.Drawing.Color.Magenta;
         this.toolStripDropDownButtonActivity.Name = "toolStripDropDownButtonActivity";
         this.toolStripDropDownButtonActivity.Size = new System.Drawing.Size(29, 32);
         this.toolStripDropDownButtonActivity.Text = "toolStripDropDownButton1";
         // 
         // toolStripButtonUpdateStdDevMeasure
         // 
         this.toolStripButtonUpdateStdDevMeasure.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
         this.toolStripButtonUpdateStdDevMeasure.Image = global::Branelor.CMOS.Activity.Properties.Resources.CMOS_MEA_Control_meassure_std_dev;
         this.toolStripButtonUpdateStdDevMeasure.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
         this.toolStripButtonUpdateStdDevMeasure.ImageTransparentColor = System.Drawing.Color.Magenta;
         this.toolStripButtonUpdateStdDevMeasure.Margin = new System.Windows.Forms.Padding(5, 1, 0, 2);
         this.toolStripButtonUpdateStdDevMeasure.Name = "toolStripButtonUpdateStdDevMeasure";
         this.toolStripButtonUpdateStdDevMeasure.Size = new System.Drawing.Size(28, 32);
         this.toolStripButtonUpdateStdDevMeasure.Text = "Update StdDev Measure";
         this.toolStripButtonUpdateStdDevMeasure.Click += new System.EventHandler(this.OnToolStripButtonUpdateStdDevMeasure);
         // 
         // toolStripButtonDisplayOffsetCorrectionReset
         // 
         this.toolStripButtonDisplayOffsetCorrectionReset.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
         this.toolStripButtonDisplayOffsetCorrectionReset.Image = global::Branelor.CMOS.Activity.Properties.Resources.CMOS_MEA_Control_offset_reset;
         this.toolStripButtonDisplayOffsetCorrectionReset.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
         this.toolStripButtonDisplayOffsetCorrectionReset.ImageTransparentColor = System.Drawing.Color.Magenta;
         this.toolStripButtonDisplayOffsetCorrectionReset.Name = "toolStripButtonDisplayOffsetCorrectionReset";
         this.toolStripButtonDisplayOffsetCorrectionReset.Size = new System.Drawing.Size(28, 32);
         this.toolStripButtonDisplayOffsetCorrectionReset.Text = "toolStripButton1";
         this.toolStripButtonDisplayOffsetCorrectionReset.ToolTipText = "Reset Offsets";
         this.toolStripButtonDisplayOffsetCorrectionReset.Click += new System.EventHandler(this.OnToolStripButtonDisplayOffsetCorrectionReset);
         // 
         // toolStripButtonSettings
         // 
         this.toolStripButtonSettings.AutoSize = false;
         this.toolStripButtonSettings.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
         this.toolStripButtonSettings.Image = global::Branelor.CMOS.Activity.Properties.Resources.CMOS_MEA_Control_settings;
         this.toolStripButtonSettings.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
         this.toolStripButtonSettings.ImageTransparentColor = System.Drawing.Color.Magenta;
         this.toolStripButtonSettings.Name = "toolStripButtonSettings";
         this.toolStripButtonSettings.Size = new System.Drawing.Size(32, 32);
         this.toolStripButtonSettings.Text = "Stimulator Settings";
         this.toolStripButtonSettings.ToolTipText = "Open Settings Dialog";
         this.toolStripButtonSettings.Click += new System.EventHandler(this.OnToolStripButtonSettingsClick);
         // 
         // ActivityView
         // 
         this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         // The panel is added before the strip; WinForms docks controls from the back of the
         // z-order forward, so the strip takes the top edge first and the filled panel gets the
         // rest.
         this.Controls.Add(this.panel);
         this.Controls.Add(this.toolStrip);
         this.DoubleBuffered = true;
         this.Name = "ActivityView";
         this.Size = new System.Drawing.Size(525, 545);
         this.toolStrip.ResumeLayout(false);
         this.toolStrip.PerformLayout();
         this.ResumeLayout(false);
         this.PerformLayout();
      }

      /// <summary>
      /// Container owning the context menu strip; released in Dispose.
      /// </summary>
      private System.ComponentModel.IContainer components;
      private System.Windows.Forms.ToolStrip toolStrip;
      private System.Windows.Forms.ToolStripButton toolStripButtonSettings;
      private System.Windows.Forms.Panel panel;
      /// <summary>
      /// Custom up-down item; its NumericUpDownControl carries the range and value that the
      /// threshold logic reads and writes.
      /// </summary>
      private Branelor.FormsTools.ToolStripNumericUpDown toolStripNumericUpDownActivityThreshold;
      private System.Windows.Forms.ContextMenuStrip contextMenuStripActivitySelection;
      /// <summary>
      /// Part of the threshold group, hidden unless the activity type is SpikeCount.
      /// </summary>
      private System.Windows.Forms.ToolStripButton toolStripButtonUpdateStdDevMeasure;
      private System.Windows.Forms.ToolStripDropDownButton toolStripDropDownButtonActivity;
      private System.Windows.Forms.ToolStripLabel toolStripLabelThreshold;
      private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
      private System.Windows.Forms.ToolStripSeparator toolStripSeparatorThreshold;
      private Branelor.FormsTools.ToolStripCheckBox toolStripCheckBoxDisplayOffsetCorrection;
      private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
      private System.Windows.Forms.ToolStripButton toolStripButtonDisplayOffsetCorrectionReset;
   }
}
