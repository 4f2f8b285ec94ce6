namespace CMOS_MEA_Control
{
  partial class MainForm
  {
    private System.ComponentModel.IContainer components = null;

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
      this.menuStripMain = new System.Windows.Forms.MenuStrip();
      this.menuFile = new System.Windows.Forms.ToolStripMenuItem();
      this.menuFileOpenTemplate = new System.Windows.Forms.ToolStripMenuItem();
      this.menuFileSaveTemplate = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
      this.menuFileExit = new System.Windows.Forms.ToolStripMenuItem();
      this.menuSettings = new System.Windows.Forms.ToolStripMenuItem();
      this.menuSettingsTools = new System.Windows.Forms.ToolStripMenuItem();
      this.menuSettingsToolsActivity = new System.Windows.Forms.ToolStripMenuItem();
      this.menuSettingsToolsSpike = new System.Windows.Forms.ToolStripMenuItem();
      this.menuSettingsDefaultFolders = new System.Windows.Forms.ToolStripMenuItem();
      this.menuSettingsSaveAsDefaults = new System.Windows.Forms.ToolStripMenuItem();
      this.menuSettingsClearDefault = new System.Windows.Forms.ToolStripMenuItem();
      this.menuSettingsLabbook = new System.Windows.Forms.ToolStripMenuItem();
      this.menuSetup = new System.Windows.Forms.ToolStripMenuItem();
      this.menuSetupDevice = new System.Windows.Forms.ToolStripMenuItem();
      this.menuSetupDeviceBranelorDevice = new System.Windows.Forms.ToolStripMenuItem();
      this.menuSetupDeviceSimulator = new System.Windows.Forms.ToolStripMenuItem();
      this.menuSetupDeviceDataFile = new System.Windows.Forms.ToolStripMenuItem();
      this.menuSetupCMOSChip = new System.Windows.Forms.ToolStripMenuItem();
      this.menuSetupDeviceFilter = new System.Windows.Forms.ToolStripMenuItem();
      this.menuHelp = new System.Windows.Forms.ToolStripMenuItem();
      this.menuHelpOnlineHelp = new System.Windows.Forms.ToolStripMenuItem();
      this.menuHelpCheckForUpdate = new System.Windows.Forms.ToolStripMenuItem();
      this.menuHelpAbout = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMain = new System.Windows.Forms.ToolStrip();
      this.toolStripButtonSetupAutomaticSystemCalibration = new System.Windows.Forms.ToolStripButton();
      this.toolStripButtonSetupSensorOffsetMimimazation = new System.Windows.Forms.ToolStripButton();
      this.toolStripButtonSetupSensorCalibration = new System.Windows.Forms.ToolStripButton();
      this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
      this.splitControlData = new System.Windows.Forms.SplitContainer();
      this.statusStrip1 = new System.Windows.Forms.StatusStrip();
      this.menuStripMain.SuspendLayout();
      this.toolStripMain.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.splitControlData)).BeginInit();
      this.splitControlData.SuspendLayout();
      this.SuspendLayout();
      // 
      // menuStripMain
      // 
      this.menuStripMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuFile,
            this.menuSettings,
            this.menuSetup,
            this.menuHelp});
      this.menuStripMain.Location = new System.Drawing.Point(0, 0);
      this.menuStripMain.Name = "menuStripMain";
      this.menuStripMain.Size = new System.Drawing.Size(984, 24);
      this.menuStripMain.TabIndex = 0;
      this.menuStripMain.Text = "menuStrip1";
      // 
      // menuFile
      // 
      this.menuFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuFileOpenTemplate,
            this.menuFileSaveTemplate,
            this.toolStripSeparator2,
            this.menuFileExit});
      this.menuFile.Name = "menuFile";
      this.menuFile.Size = new System.Drawing.Size(37, 20);
      this.menuFile.Text = "File";
      // 
      // menuFileOpenTemplate
      // 
      this.menuFileOpenTemplate.Name = "menuFileOpenTemplate";
      this.menuFileOpenTemplate.Size = new System.Drawing.Size(155, 22);
      this.menuFileOpenTemplate.Text = "Open Template";
      this.menuFileOpenTemplate.Click += new System.EventHandler(this.OnMenuFileOpenTemplateClick);
      // 
      // menuFileSaveTemplate
      // 
      this.menuFileSaveTemplate.Name = "menuFileSaveTemplate";
      this.menuFileSaveTemplate.Size = new System.Drawing.Size(155, 22);
      this.menuFileSaveTemplate.Text = "Save Template";
      this.menuFileSaveTemplate.Click += new System.EventHandler(this.OnMenuFileSaveTemplateClick);
      // 
      // toolStripSeparator2
      // 
      this.toolStripSeparator2.Name = "toolStripSeparator2";
      this.toolStripSeparator2.Size = new System.Drawing.Size(152, 6);
      // 
      // menuFileExit
      // 
      this.menuFileExit.Name = "menuFileExit";
      this.menuFileExit.Size = new System.Drawing.Size(155, 22);
      this.menuFileExit.Text = "Exit";
      this.menuFileExit.Click += new System.EventHandler(this.OnMenuFileExitClick);
      // 
      // menuSettings
      // 
      this.menuSettings.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuSettingsTools,
            this.menuSettingsDefaultFolders,
            this.menuSettingsSaveAsDefaults,
            this.menuSettingsClearDefault,
            this.menuSettingsLabbook});
      this.menuSettings.Name = "menuSettings";
      this.menuSettings.Size = new System.Drawing.Size(61, 20);
      this.menuSettings.Text = "Settings";
      // 
      // menuSettingsTools
      // 
      this.menuSettingsTools.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuSettingsToolsActivity,
            this.menuSettingsToolsSpike});
      this.menuSettingsTools.Name = "menuSettingsTools";
      this.menuSettingsTools.Size = new System.Drawing.Size(180, 22);
      this.menuSettingsTools.Text = "Tools";
      this.menuSettingsTools.DropDownOpening += new System.EventHandler(this.OnMenuSettingsToolsDropDownOpening);
      // 
      // menuSettingsToolsActivity
      // 
      this.menuSettingsToolsActivity.Name = "menuSettingsToolsActivity";
      this.menuSettingsToolsActivity.Size = new System.Drawing.Size(140, 22);
      this.menuSettingsToolsActivity.Text = "Activity Tool";
      this.menuSettingsToolsActivity.Click += new System.EventHandler(this.OnMenuSettingsToolsActivityClick);
      // 
      // menuSettingsToolsSpike
      // 
      this.menuSettingsToolsSpike.Name = "menuSettingsToolsSpike";
      this.menuSettingsToolsSpike.Size = new System.Drawing.Size(140, 22);
      this.menuSettingsToolsSpike.Text = "Spike Tool";
      this.menuSettingsToolsSpike.Click += new System.EventHandler(this.OnMenuSettingsToolsSpikeClick);
      // 
      // menuSettingsDefaultFolders
      // 
      this.menuSettingsDefaultFolders.Name = "menuSettingsDefaultFolders";
      this.menuSettingsDefaultFolders.Size = new System.Drawing.Size(180, 22);
      this.menuSettingsDefaultFolders.Text = "Application Settings";
      this.menuSettingsDefaultFolders.Click += new System.EventHandler(this.OnMenuSettingsDefaultFolders);
      // 
      // menuSettingsSaveAsDefaults
      // 
      this.menuSettingsSaveAsDefaults.Name = "menuSettingsSaveAsDefaults";
      this.menuSettingsSaveAsDefaults.Size = new System.Drawing.Size(180, 22);
      this.menuSettingsSaveAsDefaults.Text = "Save as Defaults";
      this.menuSettingsSaveAsDefaults.Click += new System.EventHandler(this.OnMenuSettingsSaveAsDefaults);
      // 
      // menuSettingsClearDefault
      // 
      this.menuSettingsClearDefault.Name = "menuSettingsClearDefault";
      this.menuSettingsClearDefault.Size = new System.Drawing.Size(180, 22);
      this.menuSettingsClearDefault.Text = "Reset Defaults";
      this.menuSettingsClearDefault.Click += new System.EventHandler(this.OnMenuSettingsClearDefaults);
      // 
      // menuSettingsLabbook
      // 
      this.menuSettingsLabbook.Name = "menuSettingsLabbook";
      this.menuSettingsLabbook.Size = new System.Drawing.Size(180, 22);
      this.menuSettingsLabbook.Text = "Labbook";
      this.menuSettingsLabbook.Click += new System.EventHandler(this.OnMenuSettingsLabbook);
      // 
      // menuSetup
      // 
      this.menuSetup.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuSetupDevice,
            this.menuSetupCMOSChip,
            this.menuSetupDeviceFilter});
      this.menuSetup.Name = "menuSetup";
      this.menuSetup.Size = new System.Drawing.Size(49, 20);
      this.menuSetup.Text = "Setup";
      // 
      // menuSetupDevice
      // 
      this.menuSetupDevice.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuSetupDeviceBranelorDevice,
            this.menuSetupDeviceSimulator,
            this.menuSetupDeviceDataFile});
      this.menuSetupDevice.Name = "menuSetupDevice";
      this.menuSetupDevice.Size = new System.Drawing.Size(180, 22);
      this.menuSetupDevice.Text = "Device";
      this.menuSetupDevice.DropDownOpening += new System.EventHandler(this.OnMenuSetupDeviceDropDownOpening);
      // 
      // menuSetupDeviceBranelorDevice
      // 
      this.menuSetupDeviceBranelorDevice.Name = "menuSetupDeviceBranelorDevice";
      this.menuSetupDeviceBranelorDevice.Size = new System.Drawing.Size(137, 22);
      this.menuSetupDeviceBranelorDevice.Text = "Vendex Device";
      this.menuSetupDeviceBranelorDevice.Click += new System.EventHandler(this.OnMenuSetupDeviceBranelorDeviceClick);
      // 
      // menuSetupDeviceSimulator
      // 
      this.menuSetupDeviceSimulator.Name = "menuSetupDeviceSimulator";
      this.menuSetupDeviceSimulator.Size = new System.Drawing.Size(137, 22);
      this.menuSetupDeviceSimulator.Text = "Simulator";
      this.menuSetupDeviceSimulator.Click += new System.EventHandler(this.OnMenuSetupDeviceSimulatorClick);
      // 
      // menuSetupDeviceDataFile
      // 
      this.menuSetupDeviceDataFile.Name = "menuSetupDeviceDataFile";
      this.menuSetupDeviceDataFile.Size = new System.Drawing.Size(137, 22);
      this.menuSetupDeviceDataFile.Text = "Data File";
      this.menuSetupDeviceDataFile.Click += new System.EventHandler(this.OnMenuSetupDeviceDataFileClick);
      // 
      // menuSetupCMOSChip
      // 
      this.menuSetupCMOSChip.Name = "menuSetupCMOSChip";
      this.menuSetupCMOSChip.Size = new System.Drawing.Size(180, 22);
      this.menuSetupCMOSChip.Text = "CMOS System";
      this.menuSetupCMOSChip.Click += new System.EventHandler(this.OnMenuSetupCMosSystem);
      // 
      // menuSetupDeviceFilter
      // 
      this.menuSetupDeviceFilter.Name = "menuSetupDeviceFilter";
      this.menuSetupDeviceFilter.Size = new System.Drawing.Size(180, 22);
      this.menuSetupDeviceFilter.Text = "Device Filter";
      this.menuSetupDeviceFilter.Click += new System.EventHandler(this.OnMenuSetupDeviceFilter);
      // 
      // menuHelp
      // 
      this.menuHelp.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuHelpOnlineHelp,
            this.menuHelpCheckForUpdate,
            this.menuHelpAbout});
      this.menuHelp.Name = "menuHelp";
      this.menuHelp.Size = new System.Drawing.Size(44, 20);
      this.menuHelp.Text = "Help";
      // 
      // menuHelpOnlineHelp
      // 
      this.menuHelpOnlineHelp.Name = "menuHelpOnlineHelp";
      this.menuHelpOnlineHelp.Size = new System.Drawing.Size(168, 22);
      this.menuHelpOnlineHelp.Text = "Online Help";
      this.menuHelpOnlineHelp.Click += new System.EventHandler(this.OnMenuHelpOnlineHelp);
      // 
      // menuHelpCheckForUpdate
      // 
      this.menuHelpCheckForUpdate.Name = "menuHelpCheckForUpdate";
      this.menuHelpCheckForUpdate.Size = new System.Drawing.Size(168, 22);
      this.menuHelpCheckForUpdate.Text = "Check For Update";
      this.menuHelpCheckForUpdate.Click += new System.EventHandler(this.OnMenuHelpCheckForUpdate);
      // 
      // menuHelpAbout
      // 
      this.menuHelpAbout.Name = "menuHelpAbout";
      this.menuHelpAbout.Size = new System.Drawing.Size(168, 22);
      this.menuHelpAbout.Text = "About";
      this.menuHelpAbout.Click += new System.EventHandler(this.OnMenuHelpAbout);
      // 
      // toolStripMain
      // 
      this.toolStripMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonSetupAutomaticSystemCalibration,
            this.toolStripButtonSetupSensorOffsetMimimazation,
            this.toolStripButtonSetupSensorCalibration,
            this.toolStripSeparator1});
      this.toolStripMain.Location = new System.Drawing.Point(0, 24);
      this.toolStripMain.Name = "toolStripMain";
      this.toolStripMain.Size = new System.Drawing.Size(984, 31);
      this.toolStripMain.TabIndex = 2;
      this.toolStripMain.Text = "toolStripMain";
      this.toolStripMain.Visible = false;
      // 
      // toolStripButtonSetupAutomaticSystemCalibration
      // 
      this.toolStripButtonSetupAutomaticSystemCalibration.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.toolStripButtonSetupAutomaticSystemCalibration.Image = global::CMOS_MEA_Control.Properties.Resources.CMOS_MEA_Control_calibrate_auto;
      this.toolStripButtonSetupAutomaticSystemCalibration.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
      this.toolStripButtonSetupAutomaticSystemCalibration.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.toolStripButtonSetupAutomaticSystemCalibration.Name = "toolStripButtonSetupAutomaticSystemCalibration";
      this.toolStripButtonSetupAutomaticSystemCalibration.Size = new System.Drawing.Size(28, 28);
      this.toolStripButtonSetupAutomaticSystemCalibration.Text = "toolStripButton1";
      this.toolStripButtonSetupAutomaticSystemCalibration.ToolTipText = "Automatic System Calibarion";
      this.toolStripButtonSetupAutomaticSystemCalibration.Click += new System.EventHandler(this.OnToolStripButtonSetupAutomaticSystemCalibrationClick);
      // 
      // toolStripButtonSetupSensorOffsetMimimazation
      // 
      this.toolStripButtonSetupSensorOffsetMimimazation.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.toolStripButtonSetupSensorOffsetMimimazation.Image = global::CMOS_MEA_Control.Properties.Resources.CMOS_MEA_Control_calibrate_offset;
      this.toolStripButtonSetupSensorOffsetMimimazation.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
      this.toolStripButtonSetupSensorOffsetMimimazation.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.toolStripButtonSetupSensorOffsetMimimazation.Name = "toolStripButtonSetupSensorOffsetMimimazation";
      this.toolStripButtonSetupSensorOffsetMimimazation.Size = new System.Drawing.Size(28, 28);
      this.toolStripButtonSetupSensorOffsetMimimazation.Text = "toolStripButton1";
      this.toolStripButtonSetupSensorOffsetMimimazation.ToolTipText = "Minimize Sensor Signal Offset";
      this.toolStripButtonSetupSensorOffsetMimimazation.Click += new System.EventHandler(this.OnToolStripButtonSetupSensorOffsetMimimazationClick);
      // 
      // toolStripButtonSetupSensorCalibration
      // 
      this.toolStripButtonSetupSensorCalibration.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.toolStripButtonSetupSensorCalibration.Image = global::CMOS_MEA_Control.Properties.Resources.CMOS_MEA_Control_calibrate_sensor;
      this.toolStripButtonSetupSensorCalibration.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
      this.toolStripButtonSetupSensorCalibration.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.toolStripButtonSetupSensorCalibration.Name = "toolStripButtonSetupSensorCalibration";
      this.toolStripButtonSetupSensorCalibration.Size = new System.Drawing.Size(28, 28);
      this.toolStripButtonSetupSensorCalibration.Text = "toolStripButton1";
      this.toolStripButtonSetupSensorCalibration.TextImageRelation = System.Windows.Forms.TextImageRelation.TextBeforeImage;
      this.toolStripButtonSetupSensorCalibration.ToolTipText = "Sensor Calibration";
      this.toolStripButtonSetupSensorCalibration.Click += new System.EventHandler(this.OnToolStripButtonSetupSensorCalibrationClick);
      // 
      // toolStripSeparator1
      // 
      this.toolStripSeparator1.Name = "toolStripSeparator1";
      this.toolStripSeparator1.Size = new System.Drawing.Size(6, 31);
      // 
      // splitControlData
      // 
      this.splitControlData.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.splitControlData.Dock = System.Windows.Forms.DockStyle.Fill;
      this.splitControlData.Location = new System.Drawing.Point(0, 24);
      this.splitControlData.Name = "splitControlData";
      this.splitControlData.Size = new System.Drawing.Size(984, 569);
      this.splitControlData.SplitterDistance = 235;
      this.splitControlData.TabIndex = 3;
      // 
      // statusStrip1
      // 
      this.statusStrip1.Location = new System.Drawing.Point(0, 593);
      this.statusStrip1.Name = "statusStrip1";
      this.statusStrip1.Size = new System.Drawing.Size(984, 22);
      this.statusStrip1.TabIndex = 4;
      this.statusStrip1.Text = "statusStrip1";
      // 
      // MainForm
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(984, 615);
      this.Controls.Add(this.splitControlData);
      this.Controls.Add(this.toolStripMain);
      this.Controls.Add(this.menuStripMain);
      this.Controls.Add(this.statusStrip1);
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.MainMenuStrip = this.menuStripMain;
      this.Name = "MainForm";
      this.Text = "CMOS-MEA-Control";
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnMainFormClosing);
      this.Load += new System.EventHandler(this.OnMainFormLoad);
      this.menuStripMain.ResumeLayout(false);
      this.menuStripMain.PerformLayout();
      this.toolStripMain.ResumeLayout(false);
      this.toolStripMain.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.splitControlData)).EndInit();
      this.splitControlData.ResumeLayout(false);
      this.ResumeLayout(false);
      this.PerformLayout();
    }
    #endregion

    private System.Windows.Forms.MenuStrip menuStripMain;
    private System.Windows.Forms.ToolStripMenuItem menuFile;
    private System.Windows.Forms.ToolStripMenuItem menuFileOpenTemplate;
    private System.Windows.Forms.ToolStripMenuItem menuFileSaveTemplate;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
    private System.Windows.Forms.ToolStripMenuItem menuFileExit;
    private System.Windows.Forms.ToolStripMenuItem menuSettings;
    private System.Windows.Forms.ToolStripMenuItem menuHelp;
    private System.Windows.Forms.ToolStripMenuItem menuHelpOnlineHelp;
    private System.Windows.Forms.ToolStripMenuItem menuHelpAbout;
    private System.Windows.Forms.ToolStrip toolStripMain;
    private System.Windows.Forms.SplitContainer splitControlData;
    private System.Windows.Forms.ToolStripMenuItem menuSetup;
    private System.Windows.Forms.ToolStripMenuItem menuSetupCMOSChip;
    private System.Windows.Forms.ToolStripMenuItem menuSettingsDefaultFolders;
    private System.Windows.Forms.ToolStripMenuItem menuSettingsSaveAsDefaults;
    private System.Windows.Forms.StatusStrip statusStrip1;
    private System.Windows.Forms.ToolStripMenuItem menuSetupDevice;
    private System.Windows.Forms.ToolStripMenuItem menuSetupDeviceBranelorDevice;
    private System.Windows.Forms.ToolStripMenuItem menuSetupDeviceSimulator;
    private System.Windows.Forms.ToolStripMenuItem menuSetupDeviceFilter;
    private System.Windows.Forms.ToolStripButton toolStripButtonSetupAutomaticSystemCalibration;
    private System.Windows.Forms.ToolStripButton toolStripButtonSetupSensorOffsetMimimazation;
    private System.Windows.Forms.ToolStripButton toolStripButtonSetupSensorCalibration;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
    private System.Windows.Forms.ToolStripMenuItem menuSetupDeviceDataFile;
    private System.Windows.Forms.ToolStripMenuItem menuSettingsTools;
    private System.Windows.Forms.ToolStripMenuItem menuSettingsToolsActivity;
    private System.Windows.Forms.ToolStripMenuItem menuSettingsToolsSpike;
    private System.Windows.Forms.ToolStripMenuItem menuHelpCheckForUpdate;
    private System.Windows.Forms.ToolStripMenuItem menuSettingsLabbook;
    private System.Windows.Forms.ToolStripMenuItem menuSettingsClearDefault;
  }
}
