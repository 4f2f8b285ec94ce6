using Branelor.CMOS.Base;
using Branelor.DataStream;
using Branelor.Hdf5.FileIO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Branelor.CMOS.SensorArrayTool {
    /// <summary>
    /// Sensor array tool settings.
    /// </summary>
    public class SettingsSensorArrayTool : SettingsToolBase {
        /// <summary>
        /// Type.
        /// </summary>
        public static string Type = "SettingsSensorArrayTool";
        /// <summary>
        /// Type id.
        /// </summary>
        public static Guid TypeID = new Guid("3696B503-BB79-46E1-A3AC-16245D763E08");

        /// <summary>
        /// Reset event arguments.
        /// </summary>
        public class ResetEventArgs : EventArgs {
            /// <summary>
            /// Settings.
            /// </summary>
            public SettingsSensorArrayTool Settings { get; private set; }

            /// <summary>
            /// Constructor.
            /// </summary>
            /// <param name="settings"></param>
            public ResetEventArgs(SettingsSensorArrayTool settings) {
                this.Settings = settings;
            }
        }

        /// <summary>
        /// Tick event arguments.
        /// </summary>
        public class TickEventArgs : EventArgs {
            /// <summary>
            /// Tick.
            /// </summary>
            public long Tick { get; private set; }

            /// <summary>
            /// Constructor.
            /// </summary>
            /// <param name="tick"></param>
            public TickEventArgs(long tick) {
                this.Tick = tick;
            }
        }

        /// <summary>
        /// Tools.
        /// </summary>
        public enum enTool {
            /// <summary>
            /// Calibration.
            /// </summary>
            Calibration,
            /// <summary>
            /// Sensor selection.
            /// </summary>
            SensorSelection,
            /// <summary>
            /// Sensor reset.
            /// </summary>
            SensorReset,
        }
        /// <summary>
        /// ROI sizes.
        /// </summary>
        public enum enSensorAutoSelectionRoiSize {
            /// <summary>
            /// 3x3.
            /// </summary>
            Size3x3,
            /// <summary>
            /// 5x5.
            /// </summary>
            Size5x5,
        }

        private enTool activeTool;
        private enSensorAutoSelectionRoiSize sensorAutoSelectionRoiSize;

        public override List<string> SelectableExportFormats {
            get {
                return new List<string>();
            }
        }

        public override List<string> SelectableExport {
            get {
                return new List<string>();
            }
        }

        /// <summary>
        /// Input stream.
        /// </summary>
        public InfoStreamFrame InputStream { get; private set; }
        /// <summary>
        /// Emits when the input stream changes.
        /// </summary>
        public event Action<ResetEventArgs> EvtSetInputStream;
        /// <summary>
        /// Emits when the input stream is removed.
        /// </summary>
        public event Action<ResetEventArgs> EvtRemoveInputStream;
        /// <summary>
        /// Emits when the input stream receives entities.
        /// </summary>
        public event Action<ResetEventArgs> EvtInputStreamEntities;
        /// <summary>
        /// Emits when the input stream updates ticks.
        /// </summary>
        public event Action<TickEventArgs> EvtTick;

        /// <summary>
        /// Seletable tools.
        /// </summary>
        public List<string> SelecatbleTools {
            get {
                return new List<string>(Enum.GetNames(typeof(enTool)));
            }
        }
        /// <summary>
        /// Active tool.
        /// </summary>
        public enTool ActiveTool {
            get {
                return this.activeTool;
            }
            set {
                this.activeTool = value;
                this.EvtActiveTool?.Invoke(new ResetEventArgs(this));
            }
        }
        /// <summary>
        /// Emits when the active tool changes.
        /// </summary>
        public event Action<ResetEventArgs> EvtActiveTool;

        /// <summary>
        /// Selectable sensor auto selection ROI sizes.
        /// </summary>
        public List<string> SelecatbleSensorAutoSelectionRoiSizes {
            get {
                return new List<string>(Enum.GetNames(typeof(enSensorAutoSelectionRoiSize)));
            }
        }
        /// <summary>
        /// Sensor auto selection ROI size.
        /// </summary>
        public enSensorAutoSelectionRoiSize SensorAutoSelectionRoiSize {
            get {
                return this.sensorAutoSelectionRoiSize;
            }
            set {
                this.sensorAutoSelectionRoiSize = value;
                if(this.Notify) {
                    this.EvtSensorAutoSelectionRoiSize?.Invoke(new ResetEventArgs(this));
                }
            }
        }
        /// <summary>
        /// Emits when the sensor auto selection ROI size changes.
        /// </summary>
        public event Action<ResetEventArgs> EvtSensorAutoSelectionRoiSize;
        /// <summary>
        /// Reset duration in µs.
        /// </summary>
        public long ResetDuration { get; set; }
        /// <summary>
        /// If true, repeat the reset sequence.
        /// </summary>
        public bool ResetRepeat { get; set; }
        /// <summary>
        /// Interval for repeating the reset sequence in µs.
        /// </summary>
        public long ResetRepeatInterval { get; set; }
        /// <summary>
        /// If true, turn off the input and software filter during reset.
        /// </summary>
        public bool ResetFilterOff { get; set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="instance"></param>
        /// <param name="instanceID"></param>
        public SettingsSensorArrayTool(string instance, Guid instanceID) {
            this.ID = new Identifier(Type, TypeID, instance, instanceID);
            this.Version = 1;
            this.Notify = true;
            this.On = true;
            this.SensorAutoSelectionRoiSize = enSensorAutoSelectionRoiSize.Size3x3;
            this.ActiveTool = enTool.Calibration;
            this.ResetDuration = 200; // µs
            this.ResetRepeat = false;
            this.ResetRepeatInterval = 1000000; // µs
            this.ResetFilterOff = true;
            this.InputStream = new InfoStreamFrame();
        }

        /// <summary>
        /// Sets the input stream.
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        public bool SetInputStream(InfoStreamFrame stream) {
            if(stream.StreamType == enStreamType.Frame) {
                this.InputStream.EvtEntities -= this.OnInputStreamEvtEntities;
                this.InputStream.EvtTick -= this.OnInputStreamEvtTick;
                this.InputStream = stream;
                this.InputStream.EvtEntities += this.OnInputStreamEvtEntities;
                this.InputStream.EvtTick += this.OnInputStreamEvtTick;
                this.EvtSetInputStream?.Invoke(new ResetEventArgs(this));
                return true;
            }
            return false;
        }
        private void OnInputStreamEvtTick() {
            this.EvtTick?.Invoke(new TickEventArgs(((InfoBaseAnalog)this.InputStream.Entities.First()).Tick));
        }
        /// <summary>
        /// Removes the input stream.
        /// </summary>
        public void RemoveInputStream() {
            this.InputStream.EvtEntities -= this.OnInputStreamEvtEntities;
            this.InputStream.EvtTick -= this.OnInputStreamEvtTick;
            this.InputStream = new InfoStreamFrame();
            this.InputStream.EvtEntities += this.OnInputStreamEvtEntities;
            if(this.EvtRemoveInputStream != null) {
                this.EvtRemoveInputStream(new ResetEventArgs(this));
            }
        }
        private void OnInputStreamEvtEntities(InfoStreamBase.EntitiesEventArgs obj) {
            this.EvtInputStreamEntities?.Invoke(new ResetEventArgs(this));
        }

        /// <summary>
        /// Copy from.
        /// </summary>
        /// <param name="copyFrom"></param>
        public override void Copy(SettingsBase copyFrom) {
            if(copyFrom is SettingsSensorArrayTool) {
                SettingsSensorArrayTool b = copyFrom as SettingsSensorArrayTool;
                this.SensorAutoSelectionRoiSize = b.SensorAutoSelectionRoiSize;
                this.ActiveTool = b.ActiveTool;
                this.ResetDuration = b.ResetDuration;
                this.ResetRepeat = b.ResetRepeat;
                this.ResetRepeatInterval = b.ResetRepeatInterval;
                this.ResetFilterOff = b.ResetFilterOff;
                base.NotifyReset();
            }
        }
        /// <summary>
        /// Writes a xml template.
        /// </summary>
        /// <param name="writer"></param>
        public void WriteTemplate(XmlWriter writer) {
            writer.WriteStartElement(this.ID.Type);
            writer.WriteAttributeString("Version", this.Version.ToString());
            writer.WriteElementString("ActiveTool", this.ActiveTool.ToString());
            writer.WriteElementString("SensorAutoSelectionRoiSize", this.SensorAutoSelectionRoiSize.ToString());
            writer.WriteElementString("ResetDuration", this.ResetDuration.ToString());
            writer.WriteElementString("ResetRepeat", this.ResetRepeat.ToString());
            writer.WriteElementString("ResetRepeatInterval", this.ResetRepeatInterval.ToString());
            writer.WriteElementString("ResetFilterOff", this.ResetFilterOff.ToString());
            writer.WriteEndElement();
        }
        /// <summary>
        /// Reads a xml template.
        /// </summary>
        /// <param name="reader"></param>
        public void ReadTemplate(XmlReader reader) {
            base.Notify = false;
            reader.Read();
            reader.IsStartElement();
            if(this.ID.Type == reader.Name) {
                string attributeValue = reader.GetAttribute("Version");
                if(attributeValue != null) {
                    int.Parse(attributeValue);
                }
            }
            else {
                base.Notify = true;
                throw new FieldAccessException("Cannot read " + base.ID.Type);
            }
            while(reader.Read()) {
                if(reader.NodeType == XmlNodeType.EndElement && reader.Name == this.ID.Type) {
                    break;
                }
                if(reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement) {
                    if("ActiveTool" == reader.Name) {
                        this.ActiveTool = (enTool)Enum.Parse(typeof(enTool), reader.ReadString());
                    }
                    else if("SensorAutoSelectionRoiSize" == reader.Name) {
                        this.SensorAutoSelectionRoiSize = (enSensorAutoSelectionRoiSize)Enum.Parse(typeof(enSensorAutoSelectionRoiSize), reader.ReadString());
                    }
                    else if("ResetDuration" == reader.Name) {
                        this.ResetDuration = long.Parse(reader.ReadString());
                    }
                    else if("ResetRepeat" == reader.Name) {
                        this.ResetRepeat = bool.Parse(reader.ReadString());
                    }
                    else if("ResetRepeatInterval" == reader.Name) {
                        this.ResetRepeatInterval = long.Parse(reader.ReadString());
                    }
                    else if("ResetFilterOff" == reader.Name) {
                        this.ResetFilterOff = bool.Parse(reader.ReadString());
                    }
                }
            }
            base.Notify = true;
            base.NotifyReset();
        }

        /// <summary>
        /// Converts this to an array stream.
        /// </summary>
        /// <returns></returns>
        public override byte[] ToArray() {
            throw new NotImplementedException();
        }
        /// <summary>
        /// Copies a stream array to this.
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="version"></param>
        public override void ToObject(byte[] buffer, int version) {
            throw new NotImplementedException();
        }
        /// <summary>
        /// Gets the H5 data type.
        /// </summary>
        /// <returns></returns>
        public override List<System.Tuple<string, enRawDataType>> GetH5DataType() {
            throw new NotImplementedException();
        }
    }
}
