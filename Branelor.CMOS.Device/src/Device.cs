/*
 * Coordinates one CMOS multi-electrode recording system. It works either with a USB device taken
 * from the bus enumeration and filtered to one fixed vendor and product ID, or with a simulator or
 * recorded data file. A single device handle is created once and handed to the data source,
 * stimulator and filter objects, while Device itself handles connecting, chip power, digital
 * marker outputs and the calibration tasks. Set must be called first: it picks the mode and runs
 * Reset, which connects, and each successful connect initializes hardware and leaves the chip
 * unpowered until SetChipPowerOn is called. Calibration tasks run on worker threads and poll two
 * shared flags, terminateAutoAdjust and skipCurrentTask, which are set by the calibration dialog,
 * by AdjustSensorOffsetBreak or by device errors. Progress is published through EvtTaskState and
 * log messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Branelor.Usb;
using Branelor.MathTools;
using Branelor.DataStream;
using Branelor.CMOS.DeviceSettings;
using System.Threading;
using System.IO;
using System.Windows.Forms;
using System.Threading.Tasks;
using Branelor.UsbUpdateNetDll;
using System.Drawing;

namespace Branelor.CMOS.Device
{
    /// <summary>
    /// Owns the only CCMOSMeaDeviceNet handle and the helper objects built on it. It routes their
    /// events to the user interface and to its own public events. Several of its methods run on
    /// background threads and share the flag fields with the UI thread.
    /// </summary>
    public class Device
    {
        /// <summary>
        /// DeviceAllowed admits a USB entry only when its vendor and product match these two
        /// constants. Any other device in the enumeration never reaches deviceList, so it can never
        /// be listed or connected.
        /// </summary>
        const VendorIdEnumNet neuroChipVendorID = VendorIdEnumNet.BRANELOR080;
        const ProductIdEnumNet neuroChipProductID = ProductIdEnumNet.CMOSMEA_ADC_8CH;
        /// <summary>
        /// Passed unchanged to device.Connect as its lock argument on every hardware connect.
        /// </summary>
        const int deviceLockMask = 0x0001;

        //devices
        CBranelorUsbListNet usbList = null;
        /// <summary>
        /// The list entry of the unit currently opened through Connect(string). It is set only on a
        /// successful connect and cleared when no entry matched or when that unit is unplugged.
        /// SelectedDeviceName reads it in device mode.
        /// </summary>
        CBranelorUsbListEntryNet connectedDevice = null;

        /// <summary>
        /// Created once in the constructor and reused across every connect and disconnect. The same
        /// instance is given to DataSource, Stimulator and Filter, so all of them act on whatever
        /// unit is currently open.
        /// </summary>
        CCMOSMeaDeviceNet device = null;

        /// <summary>
        /// The chip power state that IsChipPowerOn reports in simulation mode. SetChipPowerOn sets
        /// it true after a successful simulated power-up, and SetChipPowerOff sets it false.
        /// </summary>
        bool simulateChipPowerOn = false;
        /// <summary>
        /// True only while FirmwareUpdate is running DoFirmwareUpdate. While it is true, both USB
        /// arrival and removal handlers return at once, so the re-enumeration during flashing does
        /// not start a reconnect or a disconnect.
        /// </summary>
        bool updatingFirmware = false;

        //Threads (backgrounds tasks)
        Thread systemCalibrationThread = null;
        /// <summary>
        /// Each call to CalibrateSensors or AdjustSensorOffset assigns its newly started worker
        /// thread to one of these fields.
        /// </summary>
        Thread calibrateSensorsThread = null;
        Thread sensorOffsetAdjustmentThread = null;

        //Statics
        const int outlier = 1;

        //State of device
        enTaskState taskState = enTaskState.Idle;

        //flags
        bool terminateAutoAdjust = false;
        /// <summary>
        /// terminateAutoAdjust is set by the StopAutoAdjust command and by device error events. It
        /// is cleared when a new automatic calibration starts and when DoAutomaticSystemCalibration
        /// ends. skipCurrentTask is set by the SkipCurrentTask command or AdjustSensorOffsetBreak.
        /// Each task that honours it resets it to false on exit, so that only the running step is
        /// skipped.
        /// </summary>
        bool skipCurrentTask = false;

        //
        // Forms
        //
        DlgMonitorSystemCalibration dlgMonitorSystemCalibration = null;
        /// <summary>
        /// Stops OpenDlgSetupCMosSystem from creating a second modeless setup dialog. The dialog's
        /// FormClosed handler resets it.
        /// </summary>
        bool dlgSetupCMosSystemIsOpen = false;

        /// <summary>
        /// The device handle is built before DataSource, Stimulator and Filter because each of them
        /// takes it as a constructor argument. The first SettingsCMosMea.Reset runs before the
        /// EvtResetChip handler is attached and before DataSource exists, so any chip-reset event
        /// it raises is not forwarded. The USB list is created last, so arrival or removal
        /// callbacks only find fully wired objects. No connection is made here; that waits for Set.
        /// </summary>
        public Device()
        {
            SkipChipDetection = false;
            EnforceChipType = enChipType.Unknown;

            // Field initializers run before the constructor body, so digitalOutBits already holds
            // its sixteen entries when this copy is made.
            FreeDigitalOutBits = new List<int>(digitalOutBits);
            UsedDigitalOutBits = new List<int>();

            // Device-level error callbacks go to OnDeviceDataSourceErrorEvent. That handler also
            // sets terminateAutoAdjust, which aborts any running calibration loop.
            device = new CCMOSMeaDeviceNet();
            device.ErrorEvent += OnDeviceDataSourceErrorEvent;

            UserInterface = new UIDevice();
            UserInterface.EvtControl += OnUserInterfaceEvtControlAsync;

            SettingsDevice = new SettingsDevice();
            SettingsDevice.EvtReset += OnSettingsDeviceEvtReset;
            SettingsDevice.EvtADCShift += OnSettingsDeviceEvtADCShift;

            SettingsCMosMea = new SettingsCMOSMea();
            SettingsCMosMea.EvtReset += OnSettingsCMOSMeaEvtReset;
            SettingsCMosMea.Reset(enChipType.Unknown, enChipType.Unknown.ToString(), "");
            SettingsCMosMea.EvtResetChip += OnSettingsCMOSMeaEvtResetChip;

            DataSource = new DataSource(device);
            DataSource.SettingsCMOSMea = SettingsCMosMea;
            DataSource.EvtState += OnDataSourceEvtState;
            DataSource.EvtTimeStamp += OnDataSourceEvtTick;
            DataSource.EvtFrameDataBlock += OnDataSourceEvtFrameDataBlock;

            Calibration = new Calibration();

            Stimulator = new Stimulator(device);
            Stimulator.EvtDownloadState += OnStimulatorEvtDownloadState;

            Filter = new Filter(device);
            Filter.EvtFilterChanged += OnFilterEvtFilterChanged;

            deviceList = new List<CBranelorUsbListEntryNet>();
            // Arrival and removal are attached after the list exists. Before Set is called they
            // still run, but they only act when Mode is the hardware device mode.
            usbList = new CBranelorUsbListNet(DeviceEnumNet.BRANELOR_MEAUsbDevice);
            usbList.DeviceArrival += OnUsbList_DeviceArrival;
            usbList.DeviceRemoval += OnUsbList_DeviceRemoval;
        }

        /// <summary>
        /// Pad indices 0 through 15. ClearDigitalOutSources switches each of them off, and
        /// FreeDigitalOutBits starts as a copy of this list.
        /// </summary>
        List<int> digitalOutBits = new List<int> { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 };
        /// <summary>
        /// When true, SetChipPowerOn does not query the chip. It takes EnforceChipType as the chip
        /// type and uses "Enforced Type" as the serial number.
        /// </summary>
        public bool SkipChipDetection { get; set; }
        public enChipType EnforceChipType { get; set; }
        public List<int> FreeDigitalOutBits { get; private set; }
        /// <summary>
        /// Holds the zero-based output pads currently routed to a stimulator marker.
        /// SetStimulatorMarkerDigitalOutputBit refuses any pad already in this list.
        /// </summary>
        public List<int> UsedDigitalOutBits { get; private set; }
        public UIDevice UserInterface { get; private set; }
        public SettingsDevice SettingsDevice { get; private set; }
        public SettingsCMOSMea SettingsCMosMea { get; private set; }
        public DataSource DataSource { get; private set; }
        public Stimulator Stimulator { get; private set; }
        public Calibration Calibration { get; private set; }
        public Filter Filter { get; private set; }

        List<CBranelorUsbListEntryNet> deviceList = new List<CBranelorUsbListEntryNet>();
        /// <summary>
        /// Each name is built as DeviceName, a space, then SerialNumber, which is the format
        /// Connect(string) expects to find. It reflects deviceList as of the last UpdateDeviceList.
        /// Simulation mode yields the single simulator name, and any other mode yields an empty
        /// list.
        /// </summary>
        public List<string> AvailableDeviceNames
        {
            get
            {
                List<string> availableDevices = new List<string>();
                if (Mode == enDeviceMode.BranelorDevice)
                {
                    for (int i = 0; i < deviceList.Count; i++)
                    {
                        availableDevices.Add(deviceList[i].DeviceName + " " + deviceList[i].SerialNumber);
                    }
                }
                else if (Mode == enDeviceMode.Simulation)
                {
                    availableDevices.Add("Simulator 0001");
                }

                return availableDevices;
            }
        }

        /// <summary>
        /// Uses the same name format as AvailableDeviceNames. It is an empty string in device mode
        /// while nothing is connected, and also in any other mode.
        /// </summary>
        public string SelectedDeviceName
        {
            get
            {
                string selectedName = "";
                if (Mode == enDeviceMode.BranelorDevice)
                {
                    if (connectedDevice != null)
                    {
                        selectedName = connectedDevice.DeviceName + " " + connectedDevice.SerialNumber;
                    }
                }
                else if (Mode == enDeviceMode.Simulation)
                {
                    selectedName = "Simulator 0001";
                }

                return selectedName;
            }
        }

        /// <summary>
        /// There is no field of its own: every mode check in this class reads SettingsDevice.Mode
        /// live, so changing it there changes behaviour everywhere at once.
        /// </summary>
        public enDeviceMode Mode
        {
            get
            {
                return SettingsDevice.Mode;
            }
        }

        /// <summary>
        /// The &amp;&amp; short-circuits, so the chip is only queried on an open handle. Modes
        /// other than device and simulation report false.
        /// </summary>
        public bool IsChipPowerOn
        {
            get
            {
                if (Mode == enDeviceMode.BranelorDevice)
                {
                    return device.IsConnected() && device.CMosMea.IsChipPowered() == true;
                }
                else if (Mode == enDeviceMode.Simulation)
                {
                    return simulateChipPowerOn;
                }

                return false;
            }
        }

        /// <summary>
        /// Has no simulation branch. It reads false whenever the handle is closed, including the
        /// whole of simulation mode.
        /// </summary>
        public bool IsChipGateFloating
        {
            get
            {
                return device.IsConnected() && device.CMosMea.IsGateFloating() == true;
            }
        }

        /// <summary>
        /// Builds a new CFilterConfigurationNet on the handle for every read, so each call queries
        /// the high-pass enable state again. When disconnected it is false without any query.
        /// </summary>
        public bool IsFilterOn
        {
            get
            {
                return device.IsConnected() && (new CFilterConfigurationNet(device)).GetHighpassFilterEnable();
            }
        }

        /// <summary>
        /// Raised by SendState with DateTime.Now.Ticks for connect and disconnect, and with tick 0
        /// for device errors. USB exceptions raise it directly, without updating the UI.
        /// </summary>
        public event Action<StateEventArgs> EvtState;
        public class StateEventArgs : EventArgs
        {
            public StateEventArgs(long dateTimeTick, enState state, string message)
            {
                DateTimeTick = dateTimeTick;
                State = state;
                Message = message;
            }
            public long DateTimeTick { get; private set; }
            public enState State { get; private set; }

            public string Message { get; private set; }
        }

        /// <summary>
        /// Unmanaged device states
        /// </summary>
        public enum enState
        {
            DeviceArrived = 0,
            DeviceRemoved = 1,
            DeviceConnected = 2,
            DeviceDisconnected = 3,
            DeviceError = 4,
        }

        /// <summary>
        /// Every SendTaskState call passes tick 0. During calibration this is raised from worker
        /// threads, so subscribers can be called off the UI thread.
        /// </summary>
        public event Action<TaskStateEventArgs> EvtTaskState;
        public class TaskStateEventArgs : EventArgs
        {
            public TaskStateEventArgs(long dateTimeTick, enTaskState state, string message)
            {
                DateTimeTick = dateTimeTick;
                State = state;
                Message = message;
            }
            public long DateTimeTick { get; private set; }
            public enTaskState State { get; private set; }
            public string Message { get; private set; }
        }

        /// <summary>
        /// Managed device task states
        /// </summary>
        public enum enTaskState
        {
            /// <summary>
            /// The Start and Finished values come in pairs. A Finished value is also sent when a
            /// step was skipped or interrupted; only the message text tells these apart.
            /// </summary>
            Idle = 0,
            StartAutomaticSystemCalibration,
            FinishedAutomaticSystemCalibration,
            StartMonitorSensorDrift,
            FinishedMonitorSensorDrift,
            StartSetSensorOperatingPoint,
            FinishedSetSensorOperatingPoint,
            StartSensorOffsetAdjustment,
            FinishedSensorOffsetAdjustment,
            StartCalibrateSensors,
            FinishedCalibrateSensors,
            StartBathStimulation,
            FinishedBathStimulation,
            StartSensorReset,
            FinishedSensorReset,
            EstimateADCInputOffset,
            FinishedEstimateADCInputOffset,
            SetCurrentChip,
            StopChip,
        }

        /// <summary>
        /// alreadyConnected means the open handle already belongs to the requested entry. In that
        /// case Connect(string) does not initialize again and returns false.
        /// </summary>
        private enum ConnectState
        {
            successful = 0,
            alreadyConnected = 1,
            failed = 2,
        }

        private enum enProcessState
        {
            Idle = 0,
            Succeeded = 1,
            Failed = 2,
            Cancelled = 3,
        }

        /// <summary>
        /// Raised through SendCMOSChipEvent on every power-up and power-down outcome. On power-down
        /// it is raised even when power-down failed.
        /// </summary>
        public event Action<CMOSChipEventArgs> EvtCMOSChip;
        public class CMOSChipEventArgs : EventArgs
        {
            public CMOSChipEventArgs(bool on, SettingsCMOSMea settings)
            {
                this.On = on;
                this.Settings = settings;
            }

            public bool On { get; private set; }
            public SettingsCMOSMea Settings { get; private set; }
        }

        public event Action<DeviceErrorArgs> EvtError;
        public class DeviceErrorArgs : EventArgs
        {
            public DeviceErrorArgs(long dateTimeTick, enError error, string message)
            {
                this.DateTimeTick = dateTimeTick;
                this.Error = error;
                this.Message = message;
            }

            public long DateTimeTick { get; private set; }
            public enError Error { get; private set; }
            public string Message { get; private set; }
        }

        public enum enError
        {
            Unknown = 0
        }

        public event Action<LogMessageEventArgs> EvtLogMessage;
        public class LogMessageEventArgs : EventArgs
        {
            public string Message { get; private set; }
            public LogMessageEventArgs(string message)
            {
                this.Message = message;
            }
        }

        /// <summary>
        /// Raised only at the end of DoCalibrateSensors, with Guid.Empty and timestamp 0. The block
        /// holds every calibration sample of the chip frame.
        /// </summary>
        public event Action<CalibrationDataBlockEventArgs> EvtCalibration;
        public class CalibrationDataBlockEventArgs
        {
            public CalibrationDataBlockEventArgs(Guid stream, long timeStamp, DataBlock<short> data)
            {
                this.Stream = stream;
                this.TimeStamp = timeStamp;
                this.Data = data;
            }
            public Guid Stream { get; private set; }
            public long TimeStamp { get; private set; }
            public DataBlock<short> Data { get; private set; }
        }

        /// <summary>
        /// The entry point that selects mode and data source. The toolstrip is disabled for
        /// data-file playback and enabled otherwise. Reset then connects according to the new mode,
        /// so the source type must be stored before Reset runs.
        /// </summary>
        public void Set(enDeviceMode deviceMode, enSourceType dataSourceType)
        {
            SettingsDevice.Mode = deviceMode;
            DataSource.Settings.SourceType = dataSourceType;
            
            if (dataSourceType == enSourceType.DataFile)
            {
                UserInterface.EnableToolStrip(false);
            }
            else
            {
                UserInterface.EnableToolStrip(true);
            }

            Reset();
        }

        /// <summary>
        /// Also runs whenever SettingsDevice raises EvtReset. In device mode it only tries to
        /// connect when the handle is closed, and it applies the stored ADC shift only once the
        /// connection has succeeded. In simulation it closes any open hardware handle first, so the
        /// simulator never shares the handle with a live unit.
        /// </summary>
        private void Reset()
        {
            Stimulator.Mode = SettingsDevice.Mode;
            Filter.Mode = SettingsDevice.Mode;

            if (SettingsDevice.Mode == enDeviceMode.BranelorDevice)
            {
                LogMessage("Device in BRANELOR device mode.");
                if (!device.IsConnected())
                {
                    TryConnectDevice();
                    if (device.IsConnected())
                    {
                        SetADCShift(SettingsDevice.ADCShift);
                    }
                }
            }
            else if (SettingsDevice.Mode == enDeviceMode.Simulation)
            {
                if (device.IsConnected())
                {
                    device.Disconnect();
                }
                LogMessage("Device in simulation mode.");
                // Connect splits this on the space into the name "Simulator" and the serial
                // "0001".
                Connect("Simulator 0001");
            }
        }

        /// <summary>
        /// Connect simulated device or real BRANELOR device.
        /// </summary>
        /// <param name="deviceName">
        /// Simulated device name "Simulator 0001"
        /// or real device name with serial number e.g. "MEA256 ABCD.0000"
        /// </param>
        /// <returns></returns>
        public bool Connect(string deviceName)
        {
            // In device mode, an entry matches when its DeviceName and its SerialNumber each occur
            // somewhere in deviceName; the first match in deviceList order wins. A successful
            // connect stops acquisition and records the unit's identity. The shared initialization
            // below runs only for a fresh connect. An entry that was already connected returns
            // false without initializing again.
            ConnectState connectState = ConnectState.failed;

            if (Mode == enDeviceMode.BranelorDevice)
            {
                bool connected = false;

                for (int i = 0; i < deviceList.Count; i++)
                {
                    if (deviceName.Contains(deviceList[i].DeviceName) && deviceName.Contains(deviceList[i].SerialNumber))
                    {
                        connectState = Connect(deviceList[i]);

                        if (connectState == ConnectState.alreadyConnected)
                        {
                            connected = true;
                            break;
                        }
                        else if (connectState == ConnectState.successful)
                        {
                            // Acquisition is stopped right after opening, so hardware
                            // initialization and DataSource.Initialize start from an idle stream.
                            device.StopDacq();

                            connectedDevice = deviceList[i];
                            if (connectedDevice == null) break;

                            // These identity fields are what TryConnectDevice and the removal
                            // handler compare against, to reconnect to the same unit or to notice
                            // that it was unplugged.
                            SettingsDevice.VendorID = (int)connectedDevice.DeviceId.IdVendor;
                            SettingsDevice.ProductID = (int)connectedDevice.DeviceId.IdProduct;
                            SettingsDevice.BCDDevice = connectedDevice.DeviceId.BcdDevice;
                            SettingsDevice.DeviceName = connectedDevice.DeviceName;
                            SettingsDevice.SerialNumber = connectedDevice.SerialNumber;

                            connected = true;
                            break;
                        }
                    }
                }
                
                if (!connected)
                {
                    connectedDevice = null;
                }
            }
            else if (Mode == enDeviceMode.Simulation)
            {
                // The name must contain a space. "Simulator 0001" gives DeviceName "Simulator" and
                // SerialNumber "0001". A name with no space throws IndexOutOfRangeException at
                // nameSplit[1].
                string[] nameSplit = deviceName.Split(' ');

                // In simulation the USB identifiers are set to -1, so no hardware entry can match
                // them in TryConnectDevice.
                SettingsDevice.BCDDevice = -1;
                SettingsDevice.DeviceName = nameSplit[0];
                SettingsDevice.ProductID = -1;
                SettingsDevice.SerialNumber = nameSplit[1];
                SettingsDevice.VendorID = -1;

                connectState = ConnectState.successful;
            }

            // Order after connecting: clear the digital outputs, initialize the data source and
            // stimulator, announce DeviceConnected, start stimulator status polling, then power
            // the chip down and tie the gates to VOP. A successful connect therefore always leaves
            // the chip unpowered, and SetChipPowerOn must follow.
            if (connectState == ConnectState.successful)
            {
                InitializeHardware();

                DataSource.Initialize();
                Stimulator.Initialize();

                SendState(DateTime.Now.Ticks, enState.DeviceConnected, deviceName);

                Stimulator.StartPollStatus();

                if (IsChipPowerOn)
                {
                    device.CMosMea.PowerChip(false);
                }
                // SetSensorGatesFloating does nothing while disconnected, so this only affects
                // real hardware.
                SetSensorGatesFloating(false);

                return true;
            }

            return false;
        }

        public void EnableUI(bool enable)
        {
            UserInterface.Enable(enable);
        }

        /// <summary>
        /// Runs synchronously for every command except stop. The settings dialog is modal and
        /// blocks until closed. Stopping acquisition is moved onto a thread-pool task, so the UI
        /// event returns before DataSource.StopAcq completes. The pause command has no action.
        /// </summary>
        private void OnUserInterfaceEvtControlAsync(UIDevice.ControlEventArgs obj)
        {
            if (obj.Command == UIDevice.enCommand.DeviceSettings)
            {
                DlgSettingsDevice dlgSettingsDevice = new DlgSettingsDevice(this);
                dlgSettingsDevice.Location = Control.MousePosition;
                dlgSettingsDevice.ShowDialog();
            }
            else if (obj.Command == UIDevice.enCommand.CMOSPowerOn)
            {
                SetChipPowerOn(true);
            }
            else if (obj.Command == UIDevice.enCommand.CMOSPowerOff)
            {
                SetChipPowerOff();
            }
            else if (obj.Command == UIDevice.enCommand.AcquisitionStart)
            {
                DataSource.StartAcq();
            }
            else if (obj.Command == UIDevice.enCommand.AcquisitionPause)
            {
            }
            else if (obj.Command == UIDevice.enCommand.AcquisitionStop)
            {
                Task.Run(() => DataSource.StopAcq());
            }
        }

        /// <summary>
        /// Maps the data source's Start and Finished states onto the toolstrip acquisition state
        /// and logs each change. Other states are ignored.
        /// </summary>
        private void OnDataSourceEvtState(DataSource.StateEventArgs obj)
        {
            if (obj.State == DataSource.enState.Start)
            {
                LogMessage("Data Acquisition started");
                UserInterface.SetAcquisitionState(UIDevice.enAcquisitionState.Running);
            }
            else if (obj.State == DataSource.enState.Finished)
            {
                LogMessage("Data Acquisition stopped");
                UserInterface.SetAcquisitionState(UIDevice.enAcquisitionState.Idle);
            }
        }

        /// <summary>
        /// Forwards the start time of each time-stamp event to the UI display.
        /// </summary>
        private void OnDataSourceEvtTick(DataSource.TimeStampEventArgs obj)
        {
            UserInterface.SetTimeStamp(obj.From);
        }

        /// <summary>
        /// Reported with tick 0. Setting terminateAutoAdjust makes every running calibration loop
        /// stop at its next flag check. The action argument is not used.
        /// </summary>
        private void OnDeviceDataSourceErrorEvent(string msg, int action)
        {
            SendState(0, enState.DeviceError, "Device Error: " + msg);
            terminateAutoAdjust = true;
        }

        /// <summary>
        /// Each filter change is applied to the frame channel group of the acquisition
        /// configuration.
        /// </summary>
        private void OnFilterEvtFilterChanged(Filter.FilterChangedEventArgs obj)
        {
            DataSource.UpdateFilterConfiguration(DacqGroupChannelEnumNet.Frame, obj.Configuration);
        }

        /// <summary>
        /// Once a stimulus is downloaded, that stimulator's waveform and sideband channels are
        /// added to acquisition. When it is cleared they are removed again, keyed by the same
        /// StimulatorID.
        /// </summary>
        private void OnStimulatorEvtDownloadState(Stimulator.DownloadStateEventArgs obj)
        {
            if (obj.State == Stimulator.enDownloadState.Downloaded)
            {
                DataSource.Settings.SelectStgWaveformChannel(obj.StimulatorID);
                DataSource.Settings.SelectStgSidebandChannel(obj.StimulatorID);
            }
            else if (obj.State == Stimulator.enDownloadState.Cleared)
            {
                DataSource.Settings.RemoveStgWaveformChannel(obj.StimulatorID);
                DataSource.Settings.RemoveStgSidebandChannel(obj.StimulatorID);
            }
        }

        /// <summary>
        /// Modal. While it is open the field is non-null, so LogMessage mirrors every message into
        /// the dialog and the calibration thread can update its task display. After it closes the
        /// dialog is disposed and the field set to null. The ?. calls elsewhere then skip it even
        /// if a worker thread is still running.
        /// </summary>
        public void OpenDlgSystemCalibration()
        {
            dlgMonitorSystemCalibration = new DlgMonitorSystemCalibration();
            dlgMonitorSystemCalibration.Location = Control.MousePosition;
            dlgMonitorSystemCalibration.EvtControl += OnDlgMonitorSystemCalibrationEvtControl;
            dlgMonitorSystemCalibration.ShowDialog();
            dlgMonitorSystemCalibration.Dispose();
            dlgMonitorSystemCalibration = null;
        }

        /// <summary>
        /// Modeless, so this returns at once. The flag allows only one instance until FormClosed
        /// clears it.
        /// </summary>
        public void OpenDlgSetupCMosSystem()
        {
            if (dlgSetupCMosSystemIsOpen == false)
            {
                dlgSetupCMosSystemIsOpen = true;
                DlgSetupCMosSystem dlgSetup = new DlgSetupCMosSystem(this);
                dlgSetup.Location = Control.MousePosition;
                dlgSetup.FormClosed += OnDlgSetupCMosSystem_FormClosed;
                dlgSetup.Show();
            }
        }

        private void OnDlgSetupCMosSystem_FormClosed(object sender, FormClosedEventArgs e)
        {
            dlgSetupCMosSystemIsOpen = false;
        }

        private void OnSettingsDeviceEvtReset(SettingsDevice.ResetEventArgs obj)
        {
            Reset();
        }

        /// <summary>
        /// Applies an ADC shift reported by SettingsDevice to the hardware. SetADCShift is a no-op
        /// when disconnected.
        /// </summary>
        private void OnSettingsDeviceEvtADCShift(SettingsDevice.ADCShiftEventArgs obj)
        {
            SetADCShift(obj.ADCShift);
        }

        private void OnSettingsCMOSMeaEvtReset(SettingsCMOSMea.ResetEventArgs obj)
        {
        }

        /// <summary>
        /// After a chip reset in the settings, the data source gets the new chip type and sensor
        /// frame and the stimulator gets the new stimulus sites.
        /// </summary>
        private void OnSettingsCMOSMeaEvtResetChip(SettingsCMOSMea.ResetEventArgs obj)
        {
            DataSource.Settings.ResetChip(obj.Settings.Type, obj.Settings.SensorFrame);
            Stimulator.Reset(obj.Settings.StimulusSiteInfos);
        }

        /// <summary>
        /// Only hardware mode touches the digital outputs; the simulator has no pads.
        /// </summary>
        private void InitializeHardware()
        {
            if (Mode == enDeviceMode.BranelorDevice)
            {
                ClearDigitalOutSources();
            }
        }

        /// <summary>
        /// Sets all sixteen output pads to DigitalOff with a marker bit of 0. This leaves no pad
        /// routed to a stimulator source after a connect.
        /// </summary>
        private void ClearDigitalOutSources()
        {
            foreach (int outBit in digitalOutBits)
            {
                device.SetDigitalSource<DigitalSourceEnumNet>(DigitalTargetEnumNet.DigitalOutPad, outBit, new DigitalSource<DigitalSourceEnumNet>(DigitalSourceEnumNet.DigitalOff), 0);
            }
        }

        /// <summary>
        /// In device mode it powers an unpowered chip on an open handle, identifies the chip and,
        /// if power is still on, configures bath mode, reads the supply voltages and resets the
        /// chip settings. Unknown or unsupported chips are powered down again. In simulation the
        /// chip comes from the simulator or from a data file. The filter notifications and the
        /// return value run on every path: if the chip was already powered it does nothing else and
        /// returns true.
        /// </summary>
        public bool SetChipPowerOn(bool startAutoAdjust)
        {
            if (Mode == enDeviceMode.BranelorDevice)
            {
                if (!IsChipPowerOn)
                {
                    if (device.IsConnected())
                    {
                        device.CMosMea.PowerChip(true);
                        // Defaults for when detection is skipped without an enforced type, or when
                        // the chip turns out to be unknown.
                        enChipType chipType = enChipType.Unknown;
                        string serialNumber = "unknown";

                        if (SkipChipDetection)
                        {
                            chipType = EnforceChipType;
                            serialNumber = "Enforced Type";
                        }
                        else
                        {
                            // Detection runs after power is applied. Each supported chip maps to
                            // one enChipType. For an unknown or unsupported result the user is
                            // told, and the chip is switched off again before continuing.
                            enCMosMeaChipType chipTypeNet = device.CMosMea.DetectChipType();
                            if (chipTypeNet == enCMosMeaChipType.CHIP_Unknown)
                            {
                                MessageBox.Show("Unknown ChipType. Chip will be powered down.");
                                device.CMosMea.PowerChip(false);
                            }
                            else if (chipTypeNet == enCMosMeaChipType.CHIP_CMOS_1EL)
                            {
                                chipType = enChipType.CMOS_1EL;
                            }
                            else if (chipTypeNet == enCMosMeaChipType.CHIP_CMOS_3EL)
                            {
                                chipType = enChipType.CMOS_3EL;
                            }
                            else if (chipTypeNet == enCMosMeaChipType.CHIP_TestCMOS_1EL)
                            {
                                chipType = enChipType.Test_CMOS_1EL;
                            }
                            else if (chipTypeNet == enCMosMeaChipType.CHIP_MEA2K_10US)
                            {
                                chipType = enChipType.MEA2K_10us;
                            }
                            else
                            {
                                chipType = enChipType.Unknown;
                                MessageBox.Show("ChipType " + chipTypeNet.ToString() + " not supported. Chip will be powered down.");
                                device.CMosMea.PowerChip(false);
                            }
                        }

                        // Re-reads the power state instead of assuming it, because detection may
                        // have just powered the chip down. That path ends in "Chip power up
                        // failed." with no settings reset.
                        if (IsChipPowerOn)
                        {
                            device.CMosMea.SetBathMode(CMOSMeaBathModeEnumNet.BathModeOn);
                            ReadChipVoltages();

                            // The supply voltages were read into SettingsCMosMea just above. The
                            // log line below reads them back from it after this reset.
                            SettingsCMosMea.Reset(chipType, chipType.ToString(), serialNumber);

                            string type = "\r\n Type = " + SettingsCMosMea.Type.ToString();
                            string sn = " SN = " + SettingsCMosMea.SerialNumber;
                            string gnd = "\r\n Grnd = " + (SettingsCMosMea.GroundVoltage / 1000).ToString() + "µV"; ;
                            string vddi = "  VDDI = " + (SettingsCMosMea.VDDIVoltage / 1000).ToString() + "µV"; ;
                            string vdd3i = " VDD3I = " + (SettingsCMosMea.VDD3IVoltage / 1000).ToString() + "µV"; ;
                            LogMessage("Chip powered up. " + type + sn + gnd + vddi + vdd3i);
                            SendCMOSChipEvent(IsChipPowerOn, SettingsCMosMea);

                            // With startAutoAdjust true, the modal calibration dialog opens from
                            // here. SetChipPowerOn then does not return until that dialog closes.
                            if (startAutoAdjust)
                            {
                                OpenDlgSystemCalibration();
                            }
                        }
                        else
                        {
                            LogMessage("Chip power up failed.");
                        }
                    }
                }
            }
            else if (Mode == enDeviceMode.Simulation)
            {
                // Simulator source: a fixed single-electrode chip with serial "0001".
                // CalibrateSensors in simulation fills random conversion factors synchronously, so
                // they exist before the chip-on event is sent.
                if (DataSource.Settings.SourceType == enSourceType.Simulator)
                {
                    SettingsCMosMea.Reset(enChipType.CMOS_1EL, "Simulated " + enChipType.CMOS_1EL.ToString(), "0001");
                    CalibrateSensors();
                    LogMessage("Simulated Chip powered up.");
                    SendCMOSChipEvent(true, SettingsCMosMea);
                    simulateChipPowerOn = true;
                }
                else if (DataSource.Settings.SourceType == enSourceType.DataFile)
                {
                    // The chip type comes from the opened file. Unknown means no file was loaded,
                    // so the simulated chip stays off and an off event is sent.
                    enChipType fileChipType = DataSource.OpenDataFile();
                    if (fileChipType == enChipType.Unknown)
                    {
                        LogMessage("Simulated Chip powered up failed because no raw data file was loaded.");
                        SendCMOSChipEvent(false, SettingsCMosMea);
                        simulateChipPowerOn = false;
                    }
                    else
                    {
                        SettingsCMosMea.Reset(fileChipType, "FileData " + fileChipType.ToString(), "0001");
                        UserInterface.EnableToolStrip(DataSource.AllowRoiSelection);
                        DataSource.DataFileUpdate();
                        LogMessage("Simulated Chip powered up.");
                        SendCMOSChipEvent(true, SettingsCMosMea);
                        simulateChipPowerOn = true;
                    }
                }
            }

            // Runs on every path, including paths where nothing was powered, so both filter bands
            // are re-announced after each power-up attempt.
            Filter.NotifyConfiguration(FilterBandEnumNet.FILTER_BAND_HIGH_PASS);
            Filter.NotifyConfiguration(FilterBandEnumNet.FILTER_BAND_LOW_PASS);

            return IsChipPowerOn;
        }

        /// <summary>
        /// powerOff starts true. When the handle is closed or the chip is already off, it still
        /// reports success, resets the chip settings to Unknown and sends the off event. It returns
        /// false only when PowerChip(false) leaves the chip powered.
        /// </summary>
        public bool SetChipPowerOff()
        {
            bool powerOff = true;

            if (Mode == enDeviceMode.BranelorDevice)
            {
                if (IsChipPowerOn)
                {
                    if (device.IsConnected())
                    {
                        device.CMosMea.PowerChip(false);
                        powerOff = !IsChipPowerOn;
                    }
                }
            }
            else if (Mode == enDeviceMode.Simulation)
            {
                if (DataSource.Settings.SourceType == enSourceType.Simulator)
                {
                }
                else if (DataSource.Settings.SourceType == enSourceType.DataFile)
                {
                    // Closing the data file ends file playback. The simulator source needs no
                    // action.
                    DataSource.CloseDataFile();
                }
                simulateChipPowerOn = false;
            }
            if (powerOff)
            {
                SettingsCMosMea.Reset(enChipType.Unknown, enChipType.Unknown.ToString(), "");
                LogMessage("Chip powered down.");
            }
            else
            {
                LogMessage("Chip power down failed.");
            }
            // Sent in both outcomes, always with on set to false.
            SendCMOSChipEvent(false, SettingsCMosMea);
            return powerOff;
        }

        /// <summary>
        /// A no-op when disconnected, so calibration steps that toggle the filter have no effect in
        /// simulation.
        /// </summary>
        public void SetHighPassFilter(bool on)
        {
            if (device.IsConnected())
            {
                Filter.EnableFilter(FilterBandEnumNet.FILTER_BAND_HIGH_PASS, on);
                if (on)
                {
                    LogMessage("Filter on.");
                }
                else
                {
                    LogMessage("Filter off.");
                }
            }
        }

        /// <summary>
        /// A single reset pulse: a repeat interval of 0 to the VOPS timer. With filterOff, 200 is
        /// passed as the high-pass override, otherwise 0. Start and Finished are sent back to back
        /// because the timer runs on the device. A negative duration wraps when cast to uint.
        /// </summary>
        public void ResetSensors(long resetDuration, bool filterOff)
        {
            uint overwriteHighpass = 0;
            if (filterOff)
            {
                overwriteHighpass = 200;
            }

            SendTaskState(0, enTaskState.StartSensorReset, "Reset sensors");
            device.CMosMea.VOPSTimerSetResetTimes((uint)resetDuration, 0, overwriteHighpass);
            SendTaskState(0, enTaskState.FinishedSensorReset, "Finished SensorReset");
        }

        /// <summary>
        /// Starts repeated resets with the given interval. No Finished state is sent until
        /// ResetSensorsStop writes all zeros to the same timer.
        /// </summary>
        public void ResetSensorsStart(long resetDuration, long repeatInterval, bool filterOff)
        {
            uint overwriteHighpass = 0;
            if (filterOff)
            {
                overwriteHighpass = 200;
            }

            SendTaskState(0, enTaskState.StartSensorReset, "Start repeated SensorReset");
            device.CMosMea.VOPSTimerSetResetTimes((uint)resetDuration, (uint)repeatInterval, overwriteHighpass);
        }

        public void ResetSensorsStop()
        {
            SendTaskState(0, enTaskState.FinishedSensorReset, "Stop repeated SensorReset");
            device.CMosMea.VOPSTimerSetResetTimes(0, 0, 0);
        }

        // Frequency for calibration during system calibration.
        int calibrationSampleRate = 10000;

        /// <summary>
        /// Runs on systemCalibrationThread. The steps are: conversion factors to 1, calibration
        /// sample rate, filter off, sensor operating point, floating gates, ADC offset sweep, drift
        /// monitoring, offset adjustment, filter on, sensor calibration. terminateAutoAdjust is
        /// checked only after drift monitoring and after offset adjustment. Every exit restores the
        /// sample rate and the filter state and resets the dialog to Idle. A skip flag is consumed
        /// by the step it interrupts and the sequence continues.
        /// </summary>
        private void DoAutomaticSystemCalibration()
        {
            SendTaskState(0, enTaskState.StartAutomaticSystemCalibration, "Start automatic system calibration");

            // Reset the ConversionFactors to 1. 
            DataSource.Settings.ResetConversionFactors(1);

            // During calibration set the sample rate to lower one. To guarantee enough samples to obtain enough real time samples per second.
            // Save the current sampling rate here before setting the automatic one for calibration.
            int sampleRate = -1;
            // -1 means the rate was already the calibration rate and nothing needs restoring.
            if (calibrationSampleRate != DataSource.Settings.SampleRate)
            {
                sampleRate = DataSource.Settings.SampleRate;

                DataSource.Settings.SampleRate = calibrationSampleRate;
            }

            // Turn the Filter Off during system calibration.
            // Save the current state here before turning off later.
            bool filterOn = IsFilterOn;
            // After switching the filter off it waits one second before the next hardware step.
            if (IsFilterOn)
            {
                SetHighPassFilter(false);
                Thread.Sleep(1000);
            }

            SetSensorOperatingPoint();
            Thread.Sleep(1000);

            // The chip gates must be floating so the measured change in the sensor signals must reflect the sensor operating point drifting.
            SetSensorGatesFloating(true);

            // The sweep goes from -300000 to 300000 in steps of 20000, which is 31 measurement
            // points of 50000 each unless a flag breaks early. The shift with the smallest
            // absolute median offset is written to the hardware.
            SetADCShift(EstimateADCInputOffset(-300000, 300000, 20000));

            // Blocks until the drift average settles or a flag is set. A terminate request set
            // during it is acted on just below.
            DoMonitorSensorDrift();

            // The first task in this automatic calibration has been cancelled. So cancel the others too.
            if (terminateAutoAdjust)
            {
                // Cleared here, so the next auto adjust or standalone task starts with the flag
                // down.
                terminateAutoAdjust = false;

                // Switch back to initial filter state.
                if (filterOn != IsFilterOn)
                {
                    SetHighPassFilter(filterOn);
                }

                if (sampleRate != -1)
                {
                    DataSource.Settings.SampleRate = sampleRate;
                }

                dlgMonitorSystemCalibration?.SetTask(DlgMonitorSystemCalibration.enTask.Idle);
                SendTaskState(0, enTaskState.FinishedAutomaticSystemCalibration, "Interrupted automatic system calibration");
                return;
            }

            Thread.Sleep(1000);
            // Runs on this same thread, so its own Start and Finished states appear nested inside
            // this automatic calibration.
            DoAdjustSensorOffset();

            // The last task in this automatic calibration has been cancelled. So stop here.
            if (terminateAutoAdjust)
            {
                terminateAutoAdjust = false;

                // Switch back to initial filter state.
                if (filterOn != IsFilterOn)
                {
                    SetHighPassFilter(filterOn);
                }

                if (sampleRate != -1)
                {
                    DataSource.Settings.SampleRate = sampleRate;
                }

                dlgMonitorSystemCalibration?.SetTask(DlgMonitorSystemCalibration.enTask.Idle);
                SendTaskState(0, enTaskState.FinishedAutomaticSystemCalibration, "Interrupted automatic system calibration");
                return;
            }

            // High pass filter must be on for Calibration because bath stimulation should not add an offset to the sensor signal.
            SetHighPassFilter(true);
            Thread.Sleep(1000);

            // This rate was already set to calibrationSampleRate above, so DoCalibrateSensors
            // saves -1 and leaves the rate restore to this method. DoCalibrateSensors also leaves
            // acquisition stopped.
            DoCalibrateSensors();
            
            // System calibration finished, so switch back to previously set sample Rate.
            if (sampleRate != -1)
            {
                DataSource.Settings.SampleRate = sampleRate;
            }

            // Switch back to initial filter state.
            if (filterOn != IsFilterOn)
            {
                SetHighPassFilter(filterOn);
            }

            // Also covers a terminate request that arrived during sensor calibration, which does
            // not poll the flag.
            terminateAutoAdjust = false;

            dlgMonitorSystemCalibration?.SetTask(DlgMonitorSystemCalibration.enTask.Idle);
            SendTaskState(0, enTaskState.FinishedAutomaticSystemCalibration, "Finished automatic system calibration");
        }

        /// <summary>
        /// Start at start µV and measure AvgBaseline for ADCShift in steps up to stop µV.
        /// Increase in µV as defined by step. The input offset shift for minimum
        /// baseline offset is returned in µV.
        /// </summary>
        /// <returns></returns>
        private int EstimateADCInputOffset(int start, int stop, int step)
        {
            // Measures the median offset at each shift from start to stop and keeps the shift with
            // the smallest absolute value. The <= comparison lets later shifts win ties: if -20000
            // and 20000 both give magnitude 5, it returns 20000. Because minimum starts at
            // int.MaxValue the first point is always taken, so an immediate break returns start.
            // If start is greater than stop the loop never runs and 0 is returned.
            SendTaskState(0, enTaskState.EstimateADCInputOffset, "Estimate ADC input offset");

            // Switch on Data Acquisition if it's currently off.
            bool isRunning = DataSource.IsRunning;
            // Turn the Filter Off during measurement.
            // Save the current state here before turning off later.
            bool filterOn = IsFilterOn;

            // GetSensorOffsetMedian reads raw packets from the stream, so acquisition must be
            // running. It is stopped again at the end only if this method started it.
            if (!DataSource.IsRunning)
            {
                DataSource.StartAcq();
            }
            if (IsFilterOn)
            {
                SetHighPassFilter(false);
                Thread.Sleep(1000);
            }

            // The gates are left floating when this method returns.
            SetSensorGatesFloating(true);

            int minimum = int.MaxValue;
            int shift = 0;
            for (int adcShift = start; adcShift <= stop; adcShift += step)
            {
                int avBaseline = GetSensorOffsetMedian(50000, adcShift);
                LogMessage(String.Format("Median Sensor Offset [ADC values] = {0}", avBaseline));

                // Check if positive value is smaller than the current minimum.
                if (Math.Abs(avBaseline) <= minimum)
                {
                    minimum = Math.Abs(avBaseline);
                    shift = adcShift;
                }

                // Exit loop immediately...
                if (terminateAutoAdjust || skipCurrentTask)
                {
                    break;
                }
            }
            // Consumes a skip request so that only this sweep is cut short.
            skipCurrentTask = false;

            // Switch back to initial filter state.
            if (filterOn != IsFilterOn)
            {
                SetHighPassFilter(filterOn);
            }

            // Switch off Data Acquisition if it wasn't running before.
            if (DataSource.IsRunning && (isRunning == false))
            {
                DataSource.StopAcq();
            }

            // Integer division, so a shift of 15000 is logged as 15mV and 999 as 0mV.
            LogMessage(String.Format("Estimated ADC Input Offset = {0}mV", (shift / 1000)));
            SendTaskState(0, enTaskState.FinishedEstimateADCInputOffset, "Finished estimating ADC input offset");

            return shift;
        }

        /// <summary>
        /// Start runs the full calibration on a new thread in device mode. In simulation it only
        /// sets every conversion factor to 2000, sending Start and Finished at once. Stop and Skip
        /// only set the flags that running loops poll.
        /// </summary>
        private void OnDlgMonitorSystemCalibrationEvtControl(DlgMonitorSystemCalibration.ControlEventArgs obj)
        {
            if (obj.Command == DlgMonitorSystemCalibration.enCommand.StartAutoAdjust)
            {
                if (Mode == enDeviceMode.BranelorDevice)
                {
                    // The dialog shows the task before the thread starts, and the flag is cleared
                    // so a leftover terminate cannot abort the new run at once.
                    dlgMonitorSystemCalibration.SetTask(DlgMonitorSystemCalibration.enTask.AutoAdjust);

                    terminateAutoAdjust = false;
                    systemCalibrationThread = new Thread(DoAutomaticSystemCalibration);
                    systemCalibrationThread.Name = "Device.AutoAdjust";
                    systemCalibrationThread.Start();
                }
                else if (Mode == enDeviceMode.Simulation)
                {
                    SendTaskState(0, enTaskState.StartAutomaticSystemCalibration, "Start automatic system calibration");
                    DataSource.Settings.ResetConversionFactors(2000);
                    SendTaskState(0, enTaskState.FinishedAutomaticSystemCalibration, "Finished automatic system calibration");
                }
            }
            else if (obj.Command == DlgMonitorSystemCalibration.enCommand.StopAutoAdjust)
            {
                terminateAutoAdjust = true;
            }
            else if (obj.Command == DlgMonitorSystemCalibration.enCommand.SkipCurrentTask)
            {
                skipCurrentTask = true;    
            }
        }

        /// <summary>
        /// Writes the source-drain, source-gate, source-bulk and gate voltages from SettingsCMosMea
        /// to the chip, then logs two of them in mV using integer division by 1000.
        /// </summary>
        public void SetSensorOperatingPoint()
        {
            LogMessage("Optimize sensor operating point.");

            SetSensorVoltages();

            String strSourceDrain = "Source-Drain voltage = " + (SettingsCMosMea.SensorSourceDrainVoltage / 1000).ToString() + "mV";
            String strSourceGate = "Source-Gate voltage = " + (SettingsCMosMea.SensorSourceGateVoltage / 1000).ToString() + "mV";

            LogMessage(strSourceDrain);
            LogMessage(strSourceGate);

            LogMessage("Optimize sensor operating point finished.");
        }

        /// <summary>
        /// Only writes two log lines; it sets no chip values.
        /// </summary>
        public void OptimizeGateVoltage()
        {
            LogMessage("Optimize gate voltage.");

            LogMessage("Optimize gate voltage finished."); 
        }

        /// <summary>
        /// Each pass takes the median drift over 100000 of measurement, then sleeps 900 ms. The
        /// flags are checked after the sleep. From the tenth pass on, the oldest queued median is
        /// dropped before averaging, so the window slides by one each pass. The loop ends when the
        /// magnitude of that mean is below 20 ADC units per second. There is no pass limit, so only
        /// settling or a flag ends it.
        /// </summary>
        private void DoMonitorSensorDrift()
        {
            SendTaskState(0, enTaskState.StartMonitorSensorDrift, "Start monitoring sensor drift");

            // Switch on Data Acquisition if it's currently off.
            bool isRunning = DataSource.IsRunning;
            // Turn the Filter Off during measurement.
            // Save the current state here before turning off later.
            bool filterOn = IsFilterOn;

            // GetSensorDriftMedian needs live raw data. Acquisition is started if needed and
            // stopped at the end only if it was started here.
            if (!DataSource.IsRunning)
            {
                DataSource.StartAcq();
            }
            if (IsFilterOn)
            {
                SetHighPassFilter(false);
                Thread.Sleep(1000);
            }

            Queue<double> sensorDriftMedian = new Queue<double>();

            do
            {
                double sensorDrift = GetSensorDriftMedian(100000);
                sensorDriftMedian.Enqueue(sensorDrift);
            
                if (sensorDriftMedian.Count >= 10)
                {
                    sensorDriftMedian.Dequeue();

                    double average = sensorDriftMedian.ToArray().Average();
                    LogMessage("Median Sensor Drift [ADC units/s] = " + (sensorDrift).ToString("F1") + "  Mean of 10 samples = " + (average).ToString("F1"));
                    // Example: queued means of 25, 22, 18 and so on average to about 19, which is
                    // below 20, so monitoring ends at once.
                    if (Math.Abs(average) < 20.0) break;
                }
                else
                {
                    LogMessage("Median Sensor Drift [ADC units/s] = " + (sensorDrift).ToString("F1"));
                }

                // Wait 1s, if not terminateAutoAdjust.
                Thread.Sleep(900);

            } while (!terminateAutoAdjust && !skipCurrentTask);

            // Switch back to initial filter state.
            if (filterOn != IsFilterOn)
            {
                SetHighPassFilter(filterOn);
            }

            // Switch off Data Acquisition if it wasn't running before.
            if (DataSource.IsRunning && (isRunning == false))
            {
                DataSource.StopAcq();
            }

            // Check if current task was skipped instead of cancelled.
            if (skipCurrentTask)
            {
                // A skip is consumed here, so the automatic calibration carries on with the next
                // step. A terminate stays set for the caller to act on.
                SendTaskState(0, enTaskState.FinishedMonitorSensorDrift, "Skipped monitoring sensor drift");
                skipCurrentTask = false;
            }
            else if (terminateAutoAdjust)
            {
                SendTaskState(0, enTaskState.FinishedMonitorSensorDrift, "Interrupted monitoring sensor drift");
            }
            else
            {
                SendTaskState(0, enTaskState.FinishedMonitorSensorDrift, "Finished monitoring sensor drift");
            }
        }

        /// <summary>
        /// Runs DoAdjustSensorOffset on its own named thread and returns at once.
        /// AdjustSensorOffsetBreak stops it through the skip flag.
        /// </summary>
        public void AdjustSensorOffset()
        {
            sensorOffsetAdjustmentThread = new Thread(DoAdjustSensorOffset);
            sensorOffsetAdjustmentThread.Name = "Device.SensorOffsetAdjustment";
            sensorOffsetAdjustmentThread.Start();
        }

        public void AdjustSensorOffsetBreak()
        {
            skipCurrentTask = true;
        }

        /// <summary>
        /// Adjust sensor offset by the use of the golden section search. See W.Press Numerical recipes 10.2 p.397
        /// The golden section search is based on observing the behaviour of the golden mean proportions.
        /// The golden mean proportion is characterised by three numbers x1, x2, x3 which are in ratios: 
        /// 1) x2-x1 / x3-x2 = x1 / x2;
        /// 2) x3-x2 / x2-x1 = x1 / x2 = g =:= 0.61803398989 (golden mean ~ 0.618...)
        /// 
        /// Explanation:
        /// Use Silvermans formula: x2 = x1 + g * (x3 - x1)
        /// x3 = ax, x1 = bx, x2 = cx, bx < cx < ax, ax - cx > bx - cx
        /// 4 cases: f(ax), f(bx), f(cx), f(x) 
        /// Case 1: all known and bx < cx < ax
        /// Case 2: replace a with b and b with c
        /// Case 3: replace b with a and a with c
        /// case 4: c with d also maintain order: bx < cx < x < ax
        /// </summary>
        /// <returns></returns>
        private void DoAdjustSensorOffset()
        {
            // The search starts from the ADCShiftMin and ADCShiftMax settings and the current
            // ADCShift as a middle point, and narrows in with GoldenSectionSearch. It retries
            // after 30-second pauses until a search succeeds, a flag is set or the retry limit is
            // passed. Filter and acquisition state are restored afterwards. On success the result
            // is stored in SettingsDevice.ADCShift; on interruption the starting shift is put back
            // there.
            SendTaskState(0, enTaskState.StartSensorOffsetAdjustment, "Start sensor shift adjustment");

            // Switch on Data Acquisition if it's currently off.
            bool isRunning = DataSource.IsRunning;
            // Turn the Filter Off during measurement.
            // Save the current state here before turning off later.
            bool filterOn = IsFilterOn;
            // Save the current ADCShift.
            int predefinedADCShift = SettingsDevice.ADCShift;

            if (!DataSource.IsRunning)
            {
                DataSource.StartAcq();
            }

            if (IsFilterOn)
            {
                SetHighPassFilter(false);
                Thread.Sleep(1000);
            }

            // set repeat to true.
            bool repeat = true;
            int sensorOffsetAdjustCounter = 0;

            do
            {
                LogMessage("Start finding initial values");

                // Start with ADCShift predefined by property window. 
                int ax = SettingsDevice.ADCShiftMin;
                int cx = SettingsDevice.ADCShiftMax;
                int bx = predefinedADCShift;

                // Each median sets the hardware ADC shift to the probed value first, so the
                // hardware keeps the last shift probed.
                int sensorOffsetAx = Math.Abs(GetSensorOffsetMedian(100000, ax));
                LogMessage("Sensor offset median = " + sensorOffsetAx.ToString() + " ADC units");

                int sensorOffsetCx = Math.Abs(GetSensorOffsetMedian(100000, cx));
                LogMessage("Sensor offset median = " + sensorOffsetCx.ToString() + " ADC units");

                int sensorOffsetBx = 0;
                Random rnd = new Random();

                do
                {
                    // The middle measurement is padded by 1000 before the comparison. For example,
                    // end offsets of 3000 and 2500 with a middle of 1200 give 2200, which is below
                    // both, so the loop stops. A middle of 2000 gives 3000, which exceeds both
                    // ends, and the loop draws a random new middle point and measures again.
                    sensorOffsetBx = Math.Abs(GetSensorOffsetMedian(100000, bx));
                    LogMessage("Sensor offset median = " + sensorOffsetBx.ToString() + " ADC units");
                    sensorOffsetBx += 1000;

                    // Exit loop immediately...
                    if (terminateAutoAdjust || skipCurrentTask)
                    {
                        repeat = false;
                        break; // exit after do/while loop
                    }

                    // The upper bound of Random.Next is exclusive, so draws fall in ADCShiftMin up
                    // to ADCShiftMax minus one.
                    bx = rnd.Next(ax, cx);
                }
                while ((sensorOffsetBx > sensorOffsetAx) && (sensorOffsetBx > sensorOffsetCx));

                // Exit after do/while loop
                if (terminateAutoAdjust || skipCurrentTask)
                {
                    break;
                }

                LogMessage("Finished finding initial values");
                LogMessage("Start searching minimum");
                // End finding initial values

                // Start finding minimum using golden mean search
                // min point x0 = cx or bx, whichever has been found by measurement using f0(cx) or f0(bx),
                // min point f(x0).

                double xThreshold = 0.001; // Acceptable difference between measured shift variables!
                int fxThreshold = 50;
                // The search stops when the bracket is narrower than 0.001 of the summed interior
                // magnitudes, or when a newly measured offset falls below 50 ADC units. Only the
                // second case counts as success.
                GoldenSearchResult gsr = GoldenSectionSearch(ax, bx, cx, xThreshold, fxThreshold);

                // Exit after golden search if task was terminated.
                if (gsr.Interruped)
                {
                    // An interrupted search restores the shift saved at entry in the settings and
                    // ends the retry loop.
                    SettingsDevice.ADCShift = predefinedADCShift;
                    repeat = false;
                    break; // exit from do/while loop
                }

                // Check if successful and exit loop.
                if (gsr.Successful)
                {
                    LogMessage("Finished searching minimum");
                    SettingsDevice.ADCShift = gsr.ADCShift;
                    repeat = false;
                    break; // exit from do/while loop
                }

                if (repeat)
                {
                    // The counter runs 1 to 5, each followed by a 30-second wait and another
                    // search. When it reaches 6, "Can not adjust sensor offset." is logged and the
                    // loop ends.
                    sensorOffsetAdjustCounter++;
                    LogMessage("Sensor offset adjustment failed. Trial " + sensorOffsetAdjustCounter.ToString() + " of 5.");                    

                    // Don't repeat more than 5 times.
                    if (sensorOffsetAdjustCounter > 5)
                    {
                        LogMessage("Can not adjust sensor offset.");
                        repeat = false;
                    }
                    else
                    {
                        LogMessage("Waiting 30s to repeat sensor offset adjustment.");

                        // Wait 30s before repeating sensor offset adjustment...
                        for (int seconds = 0; seconds < 30; seconds++)
                        {
                            // The flags are checked once per second, so a stop or skip during the
                            // wait takes effect within about a second.
                            if (terminateAutoAdjust || skipCurrentTask)
                            {
                                repeat = false;
                                break;
                            }
                            Thread.Sleep(1000);
                        }
                    }

                } //Repeat              
            }
            while (repeat);

            // Switch back to initial filter state.
            if (filterOn != IsFilterOn)
            {
                SetHighPassFilter(filterOn);
            }

            // Switch off Data Acquisition if it wasn't running before.
            if (DataSource.IsRunning && (isRunning == false))
            {
                DataSource.StopAcq();
            }

            // Consumes a skip request so that an enclosing automatic calibration continues. A
            // terminate stays set for DoAutomaticSystemCalibration to see.
            if (skipCurrentTask)
            {
                SendTaskState(0, enTaskState.FinishedSensorOffsetAdjustment, "Skipped sensor offset adjustment");
                skipCurrentTask = false;
            }
            else if (terminateAutoAdjust)
            {
                SendTaskState(0, enTaskState.FinishedSensorOffsetAdjustment, "Interrupted sensor offset adjustment");
            }
            else
            {
                SendTaskState(0, enTaskState.FinishedSensorOffsetAdjustment, "Finished sensor offset adjustment");
            }
        }

        /// <summary>
        /// Rotates values left. Shft3(x0, x1, x2, d) leaves x0 with the old x1, x1 with the old x2,
        /// and x2 with d. Shft2 does the same for two values.
        /// </summary>
        private void Shft2(ref double a, ref double b, double c)
        {
            a = b;
            b = c;
        }
        private void Shft3(ref double a, ref double b, ref double c, double d)
        {
            a = b;
            b = c;
            c = d;
        }

        /// <summary>
        /// Interruped is true only when the search loop ended through a flag rather than through
        /// one of its two tests.
        /// </summary>
        internal class GoldenSearchResult
        {
            public bool Interruped { get; set; }
            public bool Successful { get; set; }
            public int ADCShift { get; set; }
            public int SensorOffset { get; set; }
        }

        /// <summary>
        /// One minus this value, about 0.382, is the fraction used to place each new interior probe
        /// inside the larger subinterval.
        /// </summary>
        const double goldenMean = 0.61803399;

        /// <summary>
        /// Search for minimum in an interval. 
        /// Result = GoldenSearchResult. For initial data see Input Parameters below.
        /// This method was adjusted using W.Press Numerical recipes 10.2 p.397.
        /// All calculations are based on adcInputOffset in uV.
        /// There is no need to convert back to mV afterwards as ADC Offset is supplied in uV.
        /// The golden section search is based on observing the behaviour of the golden mean proportions.
        /// The golden mean proportion is characterised by three numbers x1, x2, x3 which are in ratios: 
        /// 1) x2-x1 / x3-x2 = x1 / x2;
        /// 2) x3-x2 / x2-x1 = x1 / x2 = g =:= 0.61803398989 (golden mean ~ 0.618...)
        /// 
        /// Explanation:
        /// Use Silvermans formula: x2 = x1 + g * (x3 - x1)
        /// x3 = ax, x1 = bx, x2 = cx, bx < cx < ax, ax - cx > bx - cx
        /// Use Brents formula: x = c + (c - b)
        /// Use Silvermans formula: c = (x1 + gx2)/(g + 1)
        /// 3 cases: f(ax), f(bx), (f(cx), f(x))
        /// Case1: x > c, x1 = c, x2 = b, x3 = x
        /// Case2: x < b, x1 = x, x2 = b, x3 = c
        /// Case3 ax - cx > bx - cx: x1 = c, x2 = x, x3 = a
        /// Case4 ax - cx < bx - cx: x1 = b, x2 = x, x3 = c
        /// </summary>
        /// <param name="ax">X position of initial point a.</param>
        /// <param name="bx">X position of initial point b.</param>
        /// <param name="cx">X position of initial point c, from where bracket shall be found.</param>
        /// <param name="xThreshold">Outcome shall have a distance between two xPositions < xUncertainty.</param>
        /// <param name="fxThreshold">Golden search algorithm shall be finished if at minimum xPosition the function result value is < fxUncertainty.</param>
        /// <returns>adcInputOffset at minimum in f(ax) = f(bx) = f(cx).</returns>
        private GoldenSearchResult GoldenSectionSearch(double ax, double bx, double cx, double xThreshold, double fxThreshold)
        {
            // x0 and x3 hold the outer bracket and x1 and x2 the two interior probes, with f1 and
            // f2 their absolute median offsets. Example: ax -300000, bx 0, cx 300000 gives equal
            // halves, so x2 = 0 and x1 = 0 - 0.382 * 300000, about -114590. Each pass drops the
            // outer point on the worse side and makes one new measurement. The probe shift is
            // truncated to int before it is applied.
            double f1, f2, x0, x1, x2, x3;
            bool successful = true;
            bool interrupted = false;
            bool finished = false;

            x0 = ax;
            x3 = cx;
            if (Math.Abs(cx - bx) > Math.Abs(bx - ax))
            {
                x1 = bx;
                x2 = bx + (1.0 - goldenMean) * (cx - bx);
            }
            else
            {
                x2 = bx;
                x1 = bx - (1.0 - goldenMean) * (bx - ax);
            }

            // Iteration 1 results: x1 < x3 < x2 && f1 < f2
            //                      x3 < x1 < x2 && f2 < f1
            f1 = Math.Abs(GetSensorOffsetMedian(100000, (int)(x1)));
            LogMessage("Sensor offset median = " + f1.ToString() + " ADC units");

            f2 = Math.Abs(GetSensorOffsetMedian(100000, (int)(x2)));
            LogMessage("Sensor offset median = " + f2.ToString() + " ADC units");

            do
            {
                double f = 0;

                // When the right probe is lower, the bracket moves right. x0 takes x1, x1 takes
                // x2, and a new x2 is placed 0.382 of the way from x2 to x3 and then measured.
                if (f2 < f1)
                {
                    Shft3(ref x0, ref x1, ref x2, goldenMean * x2 + (1.0 - goldenMean) * x3);    // shift 3.
                    f = Math.Abs(GetSensorOffsetMedian(100000, (int)(x2)));
                    LogMessage("Sensor offset median = " + f.ToString() + " ADC units");
                    Shft2(ref f1, ref f2, f);                                                 // shift 2.
                }
                else
                {
                    // Mirror case: x3 takes x2, x2 takes x1, and a new x1 is placed 0.382 of the
                    // way from x1 toward x0.
                    Shft3(ref x3, ref x2, ref x1, goldenMean * x1 + (1.0 - goldenMean) * x0);    // shift 3.
                    f = Math.Abs(GetSensorOffsetMedian(100000, (int)(x1)));
                    LogMessage("Sensor offset median = " + f.ToString() + " ADC units");
                    Shft2(ref f2, ref f1, f);                                                 // shift 2.
                }

                // Check if complete by comparing x0 & x3
                if (Math.Abs(x3 - x0) <=
                    xThreshold * (Math.Abs(x1) + Math.Abs(x2)))
                {
                    successful = false;
                    finished = true;
                    break;
                }
                else
                // Check if complete by comparing result f to an upper threshold absolute ADC value "fxThreshold".
                {
                    if (f < fxThreshold)
                    {
                        successful = true;
                        finished = true;
                        break;
                    }
                }
            } while (!terminateAutoAdjust && !skipCurrentTask);

            if (!finished)
            {
                interrupted = true;
                successful = false;
            }

            GoldenSearchResult result = new GoldenSearchResult();
            result.Successful = successful;
            result.Interruped = interrupted;

            // Returns whichever interior probe has the lower offset. Ties go to x2.
            if (f1 < f2)
            {
                result.ADCShift = (int)x1;
                result.SensorOffset = (int)f1;
            }
            else
            {
                result.ADCShift = (int)x2;
                result.SensorOffset = (int)f2;
            }

            return result;
        }

        /// <summary>
        /// In device mode this starts DoCalibrateSensors on a new thread and returns. For the
        /// simulator source, each sensor of the chip frame gets a random factor from 800 to 1199,
        /// except row 5, which gets 1. For a data file nothing is changed.
        /// </summary>
        public void CalibrateSensors()
        {
            if (Mode == enDeviceMode.BranelorDevice)
            {
                calibrateSensorsThread = new Thread(DoCalibrateSensors);
                calibrateSensorsThread.Name = "Device.CalibrateSensors";
                calibrateSensorsThread.Start();
            }
            else if (Mode == enDeviceMode.Simulation)
            {
                if (DataSource.Settings.SourceType == enSourceType.Simulator)
                {
                    int chipFrameID = DataSource.Settings.ChipFrameID;
                    InfoFrame frameChipInfo = DataSource.Settings.InputStreamFrame.Entities[chipFrameID];

                    long[,] conversionFactors = new long[frameChipInfo.Frame.Width, frameChipInfo.Frame.Height];
                    Random rnd = new Random();
                    for (int x = 0; x < frameChipInfo.Frame.Width; x++)
                    {
                        for (int y = 0; y < frameChipInfo.Frame.Height; y++)
                        {
                            if (y == 5)
                                conversionFactors[x, y] = 1;
                            else
                                conversionFactors[x, y] = 800 + rnd.Next(400);
                        }
                    }
                    DataSource.Settings.SetConversionFactors(conversionFactors);
                }
                else if (DataSource.Settings.SourceType == enSourceType.DataFile)
                {
                }
            }
        }

        /// <summary>
        /// Stops acquisition, clears the conversion factors and selects the whole chip frame as
        /// ROI. In device mode it floats the gates, drives a sine wave through the bath stimulator
        /// in compensation mode and records MeasureDuration of data. It then restores the
        /// stimulator, bath mode and gate state, and fits one conversion factor per sensor.
        /// Acquisition is left stopped, and the ROI stays on the whole chip frame.
        /// </summary>
        private void DoCalibrateSensors()
        { 
            if (DataSource.IsRunning)
            {
                DataSource.StopAcq();
            }
            SendTaskState(0, enTaskState.StartCalibrateSensors, "Start calibrating sensor signals");

            // Reset the ConversionFactors to 1.
            DataSource.Settings.ResetConversionFactors(1);

            // During calibration set the sample rate to lower one. To guarantee enough samples to obtain enough real time samples per second.
            // Save the current sampling rate here before setting the automatic one for calibration.
            int sampleRate = -1;
            // When called from DoAutomaticSystemCalibration the rate already equals
            // calibrationSampleRate, so sampleRate stays -1 and that caller restores it.
            if (calibrationSampleRate != DataSource.Settings.SampleRate)
            {
                sampleRate = DataSource.Settings.SampleRate;

                DataSource.Settings.SampleRate = calibrationSampleRate;
            }

            // Set AllSensors region
            Dictionary<int, Frame> frames = new Dictionary<int, Frame>();
            // The only ROI is the full chip frame, so every sensor is recorded.
            frames.Add(DataSource.Settings.ChipFrameID, DataSource.Settings.InputStreamFrame.Entities[DataSource.Settings.ChipFrameID].Frame);
            DataSource.Settings.SelectRois(frames);
            
            // Saved so the gate state from before calibration can be restored at the end.
            bool isChipGateFloating = IsChipGateFloating;

            //
            // Measurement
            //
            Dictionary<int, RawDataPacket<short>> result;
            if (Mode == enDeviceMode.BranelorDevice)
            {
                // The chip gates must be floating so the measured change in the sensor signals must reflect the potential step in bath stimulation.
                if (!IsChipGateFloating)
                {
                    SetSensorGatesFloating(true);
                }

                // The bath stimulator must be set to output a sinewave in [-250mV, 250mV].
                Stimulus stim = Calibration.GetSineWave();

                // Same sequence as StartBathStimulation: prepare, download, switch bath mode to
                // stimulus compensation, then start. The waveform comes from
                // Calibration.GetSineWave.
                Stimulator.PrepareStimulus(Stimulator.Settings.BathStimulatorID, stim.Duration, stim.Value, true);
                Stimulator.DownloadPreparedStimulus(Stimulator.Settings.BathStimulatorID);
                device.CMosMea.SetBathMode(CMOSMeaBathModeEnumNet.BathModeStimulusCompensation);
                Stimulator.StartStimulus(new List<int>() { Stimulator.Settings.BathStimulatorID });

                // Open Data Acquisition closed by GetRawDataPacket.
                DataSource.StartAcq();
            }
            else if (Mode == enDeviceMode.Simulation)
            {
                // The simulator produces a sine signal for the recording and switches back to
                // spikes afterwards.
                DataSource.Settings.SimulatorSignalType = enSimulatorSignalType.Sinus;
            }

            // Thread.Sleep takes milliseconds, so MeasureWaitStart is divided by 1000. A setting
            // of 2000000 gives a 2000 ms wait.
            Thread.Sleep((int)(Calibration.Settings.MeasureWaitStart/1000));
            result = DataSource.GetRawDataPacket(Calibration.Settings.MeasureDuration);

            if (Mode == enDeviceMode.BranelorDevice)
            {
                //
                // Restore previous device settings
                //
                DataSource.StopAcq();

                // Switch bath stimulator Off.
                // Restore to original waveform stored in flash ram.
                Stimulator.StopStimulus(new List<int>() { Stimulator.Settings.BathStimulatorID });
                // Stop comes before clear, and bath mode is set back to plain on only after the
                // stimulator is cleared.
                Stimulator.ClearStimulus(Stimulator.Settings.BathStimulatorID);
                device.CMosMea.SetBathMode(CMOSMeaBathModeEnumNet.BathModeOn);
                SetSensorGatesFloating(isChipGateFloating);
            }
            else if (Mode == enDeviceMode.Simulation)
            {
                DataSource.Settings.SimulatorSignalType = enSimulatorSignalType.Spike;
            }

            //
            // Calculate conversion factors of the MEA sensors
            //
            if (result.ContainsKey(DataSource.Settings.ChipFrameID))
            {
                // If the result lacks the chip frame, this block is skipped: the factors stay at 1
                // and no EvtCalibration is raised.
                int frameIDMEA = DataSource.Settings.ChipFrameID;
                int nSamples = result[frameIDMEA].Data.Count;

                InfoFrame frameMEAInfo = DataSource.Settings.InputStreamFrame.Entities[frameIDMEA];
                long[,] conversionFactors = new long[frameMEAInfo.Frame.Width, frameMEAInfo.Frame.Height];
                for (int x = 0; x < frameMEAInfo.Frame.Width; x++)
                {
                    for (int y = 0; y < frameMEAInfo.Frame.Height; y++)
                    {
                        // Frame coordinates are local to the ROI; adding Left and Top gives the
                        // absolute sensor position that GetSensorInfo expects.
                        int sensorX = frameMEAInfo.Frame.Left + x;
                        int sensorY = frameMEAInfo.Frame.Top + y;

                        // Get sensor ID at coordinate x,y in ROI coordinates
                        int meaSensorID = SettingsCMosMea.GetSensorInfo(sensorX, sensorY).ID;


                        // Get position in signal frame from sensor ID
                        int dataIndex = SettingsCMosMea.GetFrameDataIndex(frameMEAInfo.Frame, meaSensorID);

                        // Get analog signal for sensor ID from MEA ROI
                        double[] sig = new double[nSamples];
                        for (int j = 0; j < nSamples; j++)
                        {
                            // Collects one sensor's value from every sample into sig.
                            // Calibration.ConversionFactor then turns it into that sensor's
                            // factor, using the frame tick.
                            sig[j] = result[frameIDMEA].Data[j].Data[dataIndex];
                        }

                        // Calculate the conversion factor for a sensor.
                        conversionFactors[x, y] = (long)Calibration.ConversionFactor(sig, frameMEAInfo.Tick);
                    }
                }
                // These fitted factors replace the value 1 written at the start.
                DataSource.Settings.SetConversionFactors(conversionFactors);

                //
                // Create Group entity holding calibration data.
                //
                DataBlockMeta meta = new DataBlockMeta();
                meta.From = 0;
                // The block covers the recorded span with its start moved to 0, and it carries its
                // own copy of the chip frame.
                meta.To = result[frameIDMEA].To - result[frameIDMEA].From;
                meta.Tick = frameMEAInfo.Tick;
                meta.Region = new Frame(frameMEAInfo.Frame);

                meta.SensorID = new int[frameMEAInfo.Frame.Width, frameMEAInfo.Frame.Height];
                meta.ConversionFactor = conversionFactors;
                for (int x = 0; x < frameMEAInfo.Frame.Width; x++)
                {
                    for (int y = 0; y < frameMEAInfo.Frame.Height; y++)
                    {
                        meta.SensorID[x, y] = SettingsCMosMea.GetSensorInfo(frameMEAInfo.Frame.Left + x, frameMEAInfo.Frame.Top + y).ID;
                    }
                }

                // Create Group component holding calibration data
                DataBlock<short> component = new DataBlock<short>(new int[] { nSamples, meta.Region.Width, meta.Region.Height }, meta);
                // Each sample's whole frame array is stored at sample index j in a samples by
                // width by height block.
                for (int j = 0; j < nSamples; j++)
                {
                    component.Set(j, result[frameIDMEA].Data[j].Data);
                }

                // Create Group entity holding calibration data
                EvtCalibration?.Invoke(new CalibrationDataBlockEventArgs(Guid.Empty, 0, component));
            }

            if (sampleRate != -1)
            {
                DataSource.Settings.SampleRate = sampleRate;
            }

            SendTaskState(0, enTaskState.FinishedCalibrateSensors, "Finished calibrating sensor signals");
        }

        private void OnDataSourceEvtFrameDataBlock(DataSource.FrameDataBlockEventArgs obj)
        {
        }

        /// <summary>
        /// Shared by both StartBathStimulation overloads to build their stimulus.
        /// </summary>
        BathStimulus stimulation = new BathStimulus();

        /// <summary>
        /// Hardware mode only. The sine is built from offset, peak-to-peak amplitude and frequency,
        /// then prepared, downloaded and started with the bath in stimulus compensation mode.
        /// StopBathStimulation undoes this.
        /// </summary>
        public void StartBathStimulation(int offset, int ppAmplitude, decimal frequency)
        {
            if (Mode == enDeviceMode.BranelorDevice)
            {
                Stimulus stim = stimulation.GetSineWave(offset, ppAmplitude, frequency);
                Stimulator.PrepareStimulus(Stimulator.Settings.BathStimulatorID, stim.Duration, stim.Value, true);
                Stimulator.DownloadPreparedStimulus(Stimulator.Settings.BathStimulatorID);
                device.CMosMea.SetBathMode(CMOSMeaBathModeEnumNet.BathModeStimulusCompensation);
                Stimulator.StartStimulus(new List<int>() { Stimulator.Settings.BathStimulatorID });
            }
        }

        /// <summary>
        /// Same sequence as the sine overload, but with a constant offset stimulus.
        /// </summary>
        public void StartBathStimulation(int offset)
        {
            if (Mode == enDeviceMode.BranelorDevice)
            {
                Stimulus stim = stimulation.GetOffset(offset);
                Stimulator.PrepareStimulus(Stimulator.Settings.BathStimulatorID, stim.Duration, stim.Value, true);
                Stimulator.DownloadPreparedStimulus(Stimulator.Settings.BathStimulatorID);
                device.CMosMea.SetBathMode(CMOSMeaBathModeEnumNet.BathModeStimulusCompensation);
                Stimulator.StartStimulus(new List<int>() { Stimulator.Settings.BathStimulatorID });
            }
        }

        /// <summary>
        /// Puts the bath back to plain on mode before stopping and clearing the stimulus, which is
        /// the reverse of the start order.
        /// </summary>
        public void StopBathStimulation()
        {
            if (Mode == enDeviceMode.BranelorDevice)
            {
                device.CMosMea.SetBathMode(CMOSMeaBathModeEnumNet.BathModeOn);
                Stimulator.StopStimulus(new List<int>() { Stimulator.Settings.BathStimulatorID });
                Stimulator.ClearStimulus(Stimulator.Settings.BathStimulatorID);
            }
        }

        /// <summary>
        /// Applies the shift when connected, waits 200 ms, averages each channel over
        /// measureDuration, then takes the upper median. For the sorted values [-3, 1, 2, 7], index
        /// 4/2 = 2 gives 2. The cast truncates toward zero. An empty channel set throws
        /// IndexOutOfRangeException.
        /// </summary>
        private int GetSensorOffsetMedian(long measureDuration, int adcInputOffset)
        {
            if (device.IsConnected())
            {
                SetADCShift(adcInputOffset);
            };
            Thread.Sleep(200);

            double[] sensorOffset = GetSensorOffset(measureDuration);
            double sensorOffsetMedian = 0.0;

            Array.Sort(sensorOffset);
            sensorOffsetMedian = sensorOffset[sensorOffset.Length / 2]; //Median
                                                                        
            return (int)sensorOffsetMedian;
        }

        /// <summary>
        /// Same measurement as GetSensorOffsetMedian, but it returns TBUtil.Ave of the per-channel
        /// means instead of their median.
        /// </summary>
        private AveResult GetSensorOffsetMean(long measureDuration, int adcInputOffset)
        {
            if (device.IsConnected())
            {
                SetADCShift(adcInputOffset);
            }
            Thread.Sleep(200);

            double[] sensorOffset = GetSensorOffset(measureDuration);
            AveResult sensoroffsettAvgStdDev = TBUtil.Ave(sensorOffset);                                                        
            return sensoroffsettAvgStdDev;
        }

        /// <summary>
        /// Concatenates every channel of every returned frame key into one array and averages each
        /// channel over its samples. Example: keys with 3 and 5 channels give 8 entries, the first
        /// key filling indices 0 to 2 and the second 3 to 7. The offset advances by the previous
        /// key's channel count, held in i. Each key must hold at least one sample, because its
        /// channel count is read from Data[0].
        /// </summary>
        private double[] GetSensorOffset(long measureDuration)
        {
            // SignalType unused sensors don't measure. Therefore Count == 0.

            Dictionary<int, RawDataPacket<short>> res = DataSource.GetRawDataPacket(measureDuration);

            int count = 0;
            foreach (int key in res.Keys)
            {
                count += res[key].Data[0].Data.Length;
            }

            double[] sensorOffsetResult = new double[count];
            int[] counter = new int[count];

            int i = 0;
            int lenArr = 0;
            foreach (int key in res.Keys)
            {
                lenArr += i;
                for (int j = 0; j < res[key].Data.Count; j++)
                {
                    i = 0;
                    for (; i < res[key].Data[j].Data.Length; i++)
                    {
                        sensorOffsetResult[lenArr + i] += res[key].Data[j].Data[i];
                        counter[lenArr + i]++;
                    }
                }
            }
            for (int i2 = 0; i2 < sensorOffsetResult.Length; i2++)
            {
                // Each counter equals that key's sample count, so this is the per-channel mean
                // offset in ADC units.
                sensorOffsetResult[i2] = sensorOffsetResult[i2] / counter[i2];
            }
            return sensorOffsetResult;
        }

        /// <summary>
        /// Upper median of the per-channel drift slopes, chosen the same way as in
        /// GetSensorOffsetMedian.
        /// </summary>
        private double GetSensorDriftMedian(long measureDuration)
        {
            double[] sensorDrift = GetSensorDrift(measureDuration);
            Array.Sort(sensorDrift);            

            return sensorDrift[sensorDrift.Length/2];
        }

        /// <summary>
        /// Fits a line to each channel against time and returns the slopes in ADC units per second,
        /// in the same channel order as GetSensorOffset. Times use the settings tick divided by
        /// 1000000; a tick of 100 gives 0, 0.0001, 0.0002 s. The same tick is used for every frame
        /// key.
        /// </summary>
        private double[] GetSensorDrift(long measureDuration)
        {
            // SignalType unused sensors don't measure. Therefore nSignals == 0.
            Dictionary<int, RawDataPacket<short>> res = DataSource.GetRawDataPacket(measureDuration);
            long tick = DataSource.Settings.Tick;

            int count = 0;
            foreach (int key in res.Keys)
            {
                count += res[key].Data[0].Data.Length;
            }

            double[] result = new double[count];

            int i = 0;
            foreach (int key in res.Keys)
            {
                int nSignals = res[key].Data[0].Data.Length;
                int nSamples = res[key].Data.Count;

                double[] times = new double[nSamples];
                double[] sig = new double[nSamples];
                for (int j = 0; j < nSamples; j++)
                {
                    // [s]
                    times[j] = j * tick / 1000000.0;
                }

                // For each signal i.e. channel from a specific file or from chip channel group
                for (int j = 0; j < nSignals; j++)
                {
                    for (int k = 0; k < nSamples; k++)
                    {
                        sig[k] = res[key].Data[k].Data[j];
                    }
                    LinearFitResult fit = TBUtil.LineFit(times, sig);
                    result[i] = fit.slope;
                    i++;
                }                
            }
            return result;
        }

        /// <summary>
        /// Rebuilds the device list, then prefers the unit whose vendor, product and serial are
        /// stored in SettingsDevice, and otherwise takes the first allowed unit. connected is set
        /// whatever Connect returns, so DeviceDisconnected with "No Device" is sent only when the
        /// list is empty.
        /// </summary>
        private void TryConnectDevice()
        {
            if (Mode == enDeviceMode.BranelorDevice)
            {
                bool connected = false;

                UpdateDeviceList();

                foreach (CBranelorUsbListEntryNet device in deviceList)
                {
                    if (SettingsDevice.VendorID == (int)device.DeviceId.IdVendor && SettingsDevice.ProductID == (int)device.DeviceId.IdProduct && SettingsDevice.SerialNumber == device.SerialNumber)
                    {
                        Connect(device.DeviceName + " " + device.SerialNumber);
                        connected = true;
                        break;
                    }
                }

                // Connect to any BRANELOR Device if the one the program was configured to work with is missing.
                if (!connected && (deviceList.Count > 0))
                {
                    Connect(deviceList[0].DeviceName + " " + deviceList[0].SerialNumber);
                    connected = true;
                }

                if (!connected)
                {
                    SendState(DateTime.Now.Ticks, enState.DeviceDisconnected, "No Device");
                }
            }
        }

        /// <summary>
        /// A unit already open returns alreadyConnected from Connect, so a new arrival does not
        /// reinitialize it.
        /// </summary>
        private void OnUsbList_DeviceArrival(CBranelorUsbListEntryNet entry)
        {
            if (Mode == enDeviceMode.BranelorDevice)
            {
                if (updatingFirmware)
                {
                    // Don't disturb connect sequence when updating firmware.
                    return;
                }

                TryConnectDevice();
            }
        }

        /// <summary>
        /// Only removal of the unit recorded in SettingsDevice tears down the session. It closes
        /// the handle, clears connectedDevice and stops acquisition. SetChipPowerOff then sees a
        /// closed handle, keeps powerOff true, resets the chip settings and sends the off event.
        /// Any other removal is only reported.
        /// </summary>
        private void OnUsbList_DeviceRemoval(CBranelorUsbListEntryNet entry)
        {
            if (Mode == enDeviceMode.BranelorDevice)
            {
                if (updatingFirmware)
                {
                    // Don't disturb connect sequence when updating firmware.
                    return;
                }

                UpdateDeviceList();

                if (SettingsDevice.VendorID == (int)entry.DeviceId.IdVendor && SettingsDevice.ProductID == (int)entry.DeviceId.IdProduct && SettingsDevice.SerialNumber == entry.SerialNumber)
                {
                    //current Device was removed
                    Disconnect();
                    connectedDevice = null;

                    if (DataSource.IsRunning)
                    {
                        DataSource.StopAcq();
                    }
                    SetChipPowerOff();

                    SendState(DateTime.Now.Ticks, enState.DeviceDisconnected, "Selected Device was removed from computer");
                }
                else
                {
                    SendState(DateTime.Now.Ticks, enState.DeviceRemoved, "Compatible Device was removed from computer");
                }
            }
        }

        /// <summary>
        /// Rebuilds deviceList from scratch from the USB enumeration, keeping only entries that
        /// pass DeviceAllowed, in enumeration order.
        /// </summary>
        private void UpdateDeviceList()
        {
            deviceList.Clear();
            for (uint usbIndex = 0; usbIndex < usbList.Count; usbIndex++)
            {
                if (DeviceAllowed(usbList.GetUsbListEntry(usbIndex).DeviceId.IdVendor, usbList.GetUsbListEntry(usbIndex).DeviceId.IdProduct))
                {
                    deviceList.Add(usbList.GetUsbListEntry(usbIndex));
                }
            }
        }

        /// <summary>
        /// Both enums are compared as integers against the vendor and product constants; both must
        /// match.
        /// </summary>
        private bool DeviceAllowed(VendorIdEnumNet vendorID, ProductIdEnumNet productID)
        {
            if ((int)vendorID == (int)neuroChipVendorID && (int)productID == (int)neuroChipProductID)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Opens the handle and then checks it. It must be a super-speed link, and the root hub
        /// vendor value must equal the one tested below. Old firmware of one destination gets its
        /// permanent filter erased, and a firmware update is checked and run if needed. Any failed
        /// check closes the handle again and returns failed. Success records the firmware version
        /// strings in SettingsDevice.
        /// </summary>
        private ConnectState Connect(CBranelorUsbListEntryNet selectedDevice)
        {
            if (Mode == enDeviceMode.BranelorDevice)
            {
                if (selectedDevice != null)
                {
                    try
                    {
                        if (IsConnected(selectedDevice))
                        {
                            return ConnectState.alreadyConnected;
                        }
                        else
                        {
                            // A return of 0 means the open succeeded. Any other value closes the
                            // handle and ends as failed.
                            if (device.Connect(selectedDevice, deviceLockMask) == 0)
                            {
                                BranelorUsbSpeedEnumNet speed = device.GetDeviceSpeed();
                                UsbVendorIdEnumNet rootHubVendorId = device.GetDeviceRootHubVendorEnum();

                                // Test for high speed connection: Formerly a low speed connection to at least USB V2.0.
                                if (speed != BranelorUsbSpeedEnumNet.BranelorUsbSpeed3_super)
                                {
                                    MessageBox.Show("Device is connected to USB 2 port. Please switch device of and connect to a USB 3.0 port.", "CMOS-MEA-Control USB Port Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    device.Disconnect();
                                    return ConnectState.failed;
                                }

                                // Test root hub vendor id not Intel compared vid value directly as it worked after reboot while cast didn't. (if (rootHubVendorId != UsbVendorIdEnumNet.VendorIntel))
                                if ((int)rootHubVendorId != 0x8086)
                                {
                                    MessageBox.Show("Connected USB port is not comparible with CMOS-MEA5000-System. Please switch device of and connect to a USB port using an Intel chip set.", "CMOS-MEA-Control USB Port Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    device.Disconnect();
                                    return ConnectState.failed;
                                }

                                DriverVersionNet firmwareversion = device.GetVersion();
                                for (uint i = 0; i < firmwareversion.GetNumEntries(); i++)
                                {
                                    string destination = firmwareversion.GetDestinationName(i);
                                    uint major = firmwareversion.GetMajor(i);
                                    uint minor = firmwareversion.GetMinor(i);
                                    if (destination == "Altera")
                                    {
                                        // Only major version 0 with minor below 38 triggers the
                                        // erase: 0.37 erases, while 0.38 and 1.0 do not.
                                        if (major == 0 && minor < 38)
                                        {
                                            Filter.ErasePermanentFilter();
                                        }
                                    }
                                }

                                // After a firmware update the handle is closed and the user is
                                // asked to power cycle the unit. The connect reports failed, so
                                // the caller skips initialization. A later DeviceArrival runs
                                // TryConnectDevice again.
                                if (FirmwareUpdate(device))
                                {
                                    device.Disconnect();
                                    MessageBox.Show("Please make sure to power cycle the device before you press the OK button!");
                                    return ConnectState.failed;
                                }

                                LogMessage("Connected Device " + selectedDevice.DeviceName + " Serial Number " + selectedDevice.SerialNumber);
                                DriverVersionNet firmwareVersion_new = device.GetVersion();

                                // Versions are read again after any update. They are stored by
                                // destination name as the USB, FPGA and HS firmware strings.
                                for (uint i = 0; i < firmwareVersion_new.GetNumEntries(); i++)
                                {
                                    string destination = firmwareVersion_new.GetDestinationName(i);
                                    string version = firmwareVersion_new.GetVersionString(i);
                                    if (destination == "USB")
                                    {
                                        SettingsDevice.USBFirmware = version;
                                    }
                                    if (destination == "Altera")
                                    {
                                        SettingsDevice.FPGAFirmware = version;
                                    }
                                    if (destination == "FPGA2")
                                    {
                                        SettingsDevice.HSFirmware = version;
                                    }
                                }
                                return ConnectState.successful;
                            }
                            else
                            {
                                device.Disconnect();
                            }
                        }
                    }
                    catch (CUsbExceptionNet ex)
                    {
                        // USB exceptions go directly to EvtState as DeviceError with tick 0,
                        // bypassing the UI state update in SendState.
                        EvtState?.Invoke(new StateEventArgs(0, enState.DeviceError, ex.Message));
                    }
                }
                return ConnectState.failed;
            }
            return ConnectState.failed;
        }

        /// <summary>
        /// Looks for firmware in a "Firmware" folder beside the executable. It returns true only
        /// when an update ran without throwing. Any exception is shown to the user and false is
        /// returned, so the connect continues on the current firmware. updatingFirmware is cleared
        /// on both paths.
        /// </summary>
        private bool FirmwareUpdate(CCMOSMeaDeviceNet device)
        {
            bool restart = false;

            string path = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "Firmware");
            using (CheckForFirmwareUpdate checkFirmwareUpdate = new CheckForFirmwareUpdate(device))
            {
                checkFirmwareUpdate.SetFirmwarePath(path);
                try
                {
                    checkFirmwareUpdate.GetNewFirmwareFromIniFile();

                    if (checkFirmwareUpdate.CheckFirmwareUpdateNeeded())
                    {
                        // Set for the duration of the flash so that the USB handlers ignore the
                        // re-enumeration it causes.
                        updatingFirmware = true;
                        checkFirmwareUpdate.DoFirmwareUpdate(false);
                        restart = true;
                        updatingFirmware = false;
                    }
                }
                catch (Exception ex)
                {
                    updatingFirmware = false;
                    MessageBox.Show(ex.ToString(), "Firmware update check failed", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
            return restart;
        }

        /// <summary>
        /// Stimulus polling stops before the handle closes. A USB exception is reported as
        /// DeviceError rather than thrown. Simulation mode does nothing.
        /// </summary>
        private void Disconnect()
        {
            if (Mode == enDeviceMode.BranelorDevice)
            {
                try
                {
                    device.Stimulus.StopPoll();
                    device.Disconnect();
                    LogMessage("Device disconnected.");
                }
                catch (CUsbExceptionNet ex)
                {
                    EvtState?.Invoke(new StateEventArgs(0, enState.DeviceError, ex.Message));
                }
            }
        }

        public bool IsConnected()
        {
            return device.IsConnected();
        }

        /// <summary>
        /// A handle counts as connected to the entry when manufacturer, product and serial number
        /// all match. If the handle is closed, the result is false without comparing.
        /// </summary>
        private bool IsConnected(CBranelorUsbListEntryNet selectedDevice)
        {
            if (device.IsConnected())
            {
                if ((device.GetUsbListEntry().Manufacturer == selectedDevice.Manufacturer) &&
                   (device.GetUsbListEntry().Product == selectedDevice.Product) &&
                   (device.GetUsbListEntry().SerialNumber == selectedDevice.SerialNumber))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Maps each stimulator ID to the zero-based output pad carrying its marker. A stimulator
        /// holds at most one pad.
        /// </summary>
        Dictionary<int, int> mapStimulatorID2DigitalBitOut = new Dictionary<int, int>();

        /// <summary>
        /// If the stimulator has a pad, the pad is switched off, released from UsedDigitalOutBits
        /// and the mapping removed. Without a mapping nothing happens.
        /// </summary>
        public void ClearStimulatorMarkerDigitalOutBit(int stimulatorID)
        {
            // remove possibly existing previous stimulator output bit
            if (mapStimulatorID2DigitalBitOut.ContainsKey(stimulatorID))
            {
                // clear device output 
                device.SetDigitalSource<DigitalSourceEnumNet>(DigitalTargetEnumNet.DigitalOutPad, mapStimulatorID2DigitalBitOut[stimulatorID], new DigitalSource<DigitalSourceEnumNet>(DigitalSourceEnumNet.DigitalOff), 0);
                UsedDigitalOutBits.Remove(mapStimulatorID2DigitalBitOut[stimulatorID]);
                // clear parameter
                mapStimulatorID2DigitalBitOut.Remove(stimulatorID);
            }
        }

        /// <summary>
        /// -1 releases the stimulator's pad. Any other value is one-based, so 3 selects pad 2. A
        /// pad already in use returns false and changes nothing, even when the same stimulator
        /// holds it. Otherwise the old pad is released, the new one recorded, and the pad routed to
        /// that stimulator's source with its marker sideband bit. IDs outside the three cases are
        /// recorded without routing.
        /// </summary>
        public bool SetStimulatorMarkerDigitalOutputBit(int stimulatorID, int digitalOutBit)
        {
            //STG OUT 1 = OUT 2
            //STG OUT 2 = OUT 3
            //STG OUT 3 = OUT 4

            // User input. If empty set to -1.
            if (digitalOutBit == -1) //no digital output bit selected
            {
                ClearStimulatorMarkerDigitalOutBit(stimulatorID);
                return true; // observed by caller to update UI.
            }
            else // digitalOutBit != -1
            {
                // BRANELOR Device "OUT x" are 0 based. Subtract 1 from user input.
                int outBit = digitalOutBit - 1;

                if (!UsedDigitalOutBits.Contains(outBit))
                {
                    // remove possibly existing previous stimulator output bit
                    if (mapStimulatorID2DigitalBitOut.ContainsKey(stimulatorID))
                    {
                        ClearStimulatorMarkerDigitalOutBit(stimulatorID);
                    }

                    // set device output 
                    mapStimulatorID2DigitalBitOut.Add(stimulatorID, outBit);
                    UsedDigitalOutBits.Add(mapStimulatorID2DigitalBitOut[stimulatorID]);
                    switch (stimulatorID)
                    {
                        case (int)Stimulator.enBathStimulatorID.Stim1:
                            device.SetDigitalSource<DigitalSourceEnumNet>(DigitalTargetEnumNet.DigitalOutPad, mapStimulatorID2DigitalBitOut[stimulatorID], new DigitalSource<DigitalSourceEnumNet>(DigitalSourceEnumNet.DigitalStim1), Stimulator.Settings.Stimulators[stimulatorID].MarkerSidebandBit);
                            break;
                        case (int)Stimulator.enBathStimulatorID.Stim2:
                            device.SetDigitalSource<DigitalSourceEnumNet>(DigitalTargetEnumNet.DigitalOutPad, mapStimulatorID2DigitalBitOut[stimulatorID], new DigitalSource<DigitalSourceEnumNet>(DigitalSourceEnumNet.DigitalStim2), Stimulator.Settings.Stimulators[stimulatorID].MarkerSidebandBit);
                            break;
                        case (int)Stimulator.enBathStimulatorID.Stim3:
                            device.SetDigitalSource<DigitalSourceEnumNet>(DigitalTargetEnumNet.DigitalOutPad, mapStimulatorID2DigitalBitOut[stimulatorID], new DigitalSource<DigitalSourceEnumNet>(DigitalSourceEnumNet.DigitalStim3), Stimulator.Settings.Stimulators[stimulatorID].MarkerSidebandBit);
                            break;
                    }
                    return true; // observed by caller to update UI to remove selection from list.
                }
                else
                {
                    return false; // observed by caller to update UI to keep selection of list.
                }
            }
        }

        #region Logging and Event Publishing

        /// <summary>
        /// Publish log message.
        /// </summary>
        private void LogMessage(string message)
        {
            // Sends each message to the calibration dialog when it is open, and to EvtLogMessage.
            // It can be called from worker threads.
            dlgMonitorSystemCalibration?.Add(message);
            EvtLogMessage?.Invoke(new LogMessageEventArgs(message));
        }

        /// <summary>
        /// The UI device state is updated before subscribers are notified.
        /// </summary>
        private void SendState(long dateTimeTick, enState state, string message)
        {
            UserInterface.SetDeviceState(state, message);
            EvtState?.Invoke(new StateEventArgs(dateTimeTick, state, message));
        }

        private void SendTaskState(long dateTimeTick, enTaskState state, string message)
        {
            // Every task state is stored, published and also logged, so the log shows each step's
            // start and finish.
            taskState = state;
            EvtTaskState?.Invoke(new TaskStateEventArgs(dateTimeTick, state, message));
            LogMessage(message);
        }

        private void SendCMOSChipEvent(bool on, SettingsCMOSMea settings)
        {
            UserInterface.SetCMOSMea(on, settings.ChipName, settings.SerialNumber);
            EvtCMOSChip?.Invoke(new CMOSChipEventArgs(on, SettingsCMosMea));
            // The chip event is followed by a SetCurrentChip or StopChip task state, which is also
            // logged.
            SendTaskState(0, on ? enTaskState.SetCurrentChip : enTaskState.StopChip, on ? "Chip set" : "Chip stopped");
        }

        #endregion

        /// <summary>
        /// A no-op when disconnected. The log uses integer division: 20000 logs 20mV, -15000 logs
        /// -15mV, and 999 logs 0mV.
        /// </summary>
        public void SetADCShift(int adcInputOffset)
        {
            if (device.IsConnected())
            {
                device.CMosMea.SetADCInputOffset(adcInputOffset);

                LogMessage("Set ADC offset voltage = " + (adcInputOffset / 1000).ToString() + "mV ");
            }
        }

        /// <summary>
        /// Floating gates are needed for drift and offset measurements. The other state ties the
        /// gates to VOP, which every connect sets.
        /// </summary>
        public void SetSensorGatesFloating(bool floating)
        {
            if (device.IsConnected())
            {
                if (floating)
                {
                    device.CMosMea.SetGateFloating();
                }
                else
                {
                    device.CMosMea.SetGateToVOP();
                }
            }
        }

        /// <summary>
        /// The three supply readings are stored in SettingsCMosMea, where SetChipPowerOn reads them
        /// for its log line. Nothing is read when disconnected.
        /// </summary>
        public void ReadChipVoltages()
        {
            if (device.IsConnected())
            {
                SettingsCMosMea.VDDIVoltage = device.CMosMea.GetVDDI();
                SettingsCMosMea.VDD3IVoltage = device.CMosMea.GetVDD3I();
                SettingsCMosMea.GroundVoltage = device.CMosMea.GetGNDI();
            }
        }

        /// <summary>
        /// All four values default to 0 and are set only within this assembly.
        /// </summary>
        public class SensorVoltages
        {
            public SensorVoltages()
            {
                SourceDrainVoltage = 0;
                SourceGateVoltage = 0;
                SourceBulkVoltage = 0;
                GateVoltage = 0;
            }

            public int SourceDrainVoltage { get; internal set; }
            public int SourceGateVoltage { get; internal set; }
            public int SourceBulkVoltage { get; internal set; }
            public int GateVoltage { get; internal set; }
        }

        /// <summary>
        /// Check if device is powered. If transistors are powered only get their voltage level else calculate voltage levels from ChipInfo.
        /// </summary>
        /// <returns></returns>
        public SensorVoltages ReadSensorVoltages()
        {
            // Returns all zeros when disconnected. Otherwise it holds the four transistor voltages
            // read from the chip.
            SensorVoltages voltages = new SensorVoltages();

            if (device.IsConnected())
            {
                voltages.SourceDrainVoltage = device.CMosMea.GetSourceDrain();
                voltages.SourceGateVoltage = device.CMosMea.GetSourceGate();
                voltages.SourceBulkVoltage = device.CMosMea.GetSourceBulk();
                voltages.GateVoltage = device.CMosMea.GetGate();
            }

            return voltages;
        }

        /// <summary>
        /// Floating gates are first tied to VOP, then the four voltages from SettingsCMosMea are
        /// written and applied with UpdateTransistorVoltages. The gates are floated again only if
        /// they were floating on entry. Nothing happens when disconnected.
        /// </summary>
        public void SetSensorVoltages()
        {
            if (device.IsConnected())
            {
                bool isGateFloating = IsChipGateFloating;

                if (IsChipGateFloating)
                {
                    device.CMosMea.SetGateToVOP();
                }

                device.CMosMea.SetSourceDrain(SettingsCMosMea.SensorSourceDrainVoltage);
                device.CMosMea.SetSourceGate(SettingsCMosMea.SensorSourceGateVoltage);
                device.CMosMea.SetSourceBulk(SettingsCMosMea.SensorSourceBulkVoltage);
                device.CMosMea.SetGate(SettingsCMosMea.GateVoltage);
                device.CMosMea.UpdateTransistorVoltages();

                if (isGateFloating)
                {
                    device.CMosMea.SetGateFloating();
                }
            }
        }
    }
}
