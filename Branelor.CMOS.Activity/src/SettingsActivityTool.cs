/*
 * Holds the Activity tool's settings. There is one map creator and one activity extractor per
 * activity type, kept in two dictionaries keyed by that type, and ColorMap and ActivityExtractor
 * resolve through the currently selected ActivityType. Property setters raise change events only
 * while Notify is true. The class also relays events from its frame and analog input streams,
 * swapping subscriptions whenever a stream is replaced. State is copied with Copy and persisted as
 * an XML template through WriteTemplate and ReadTemplate. ReadTemplate rolls the dictionaries back
 * if parsing fails. Binary and H5 serialization throw NotSupportedException.
 */
using Branelor.CMOS.Base;
using Branelor.CMOS.GuiTools;
using Branelor.CMOS.Tools;
using Branelor.DataStream;
using Branelor.Hdf5.FileIO;
using System;
using System.Collections.Generic;
using System.Xml;

namespace Branelor.CMOS.Activity
{
    /// <summary>
    /// Settings class for Activity Tool.
    /// </summary>
    public class SettingsActivityTool : SettingsToolBase
    {
        public static string Type = "SettingsActivityTool";
        /// <summary>
        /// Combined with Type into the Identifier built in the constructor. ID.Type is also the
        /// root element name of the XML template.
        /// </summary>
        public static Guid TypeID = new Guid("3C72B9E3-F040-48D1-9381-967201200249");

        /// <summary>
        /// Returns a new empty list on every call, so the tool offers no export formats.
        /// </summary>
        public override List<string> SelectableExportFormats
        {
            get
            {
                List<string> formats = new List<string>();
                return formats;
            }
        }

        /// <summary>
        /// Also returns a new empty list on every call.
        /// </summary>
        public override List<string> SelectableExport
        {
            get
            {
                List<string> items = new List<string>();
                return items;
            }
        }

        public InfoStreamFrame InputStreamFrame { get; private set; }
        public InfoStreamAnalog InputStreamAnalog { get; private set; }

        protected enActivityType activityType;
        public enActivityType ActivityType { get { return activityType; }
            set { activityType = value; if (Notify) EvtActivityType?.Invoke(); } }

        /// <summary>
        /// Both lookups throw KeyNotFoundException if the current ActivityType has no entry, which
        /// can happen after Copy or ReadTemplate loads fewer entries than there are types.
        /// </summary>
        public SettingsMapCreator ColorMap { get { return mapCreators[ActivityType]; } }
        public SettingsActivityExtractor ActivityExtractor { get { return activityExtractors[ActivityType]; } }

        protected Dictionary<enActivityType, SettingsMapCreator> mapCreators = new Dictionary<enActivityType, SettingsMapCreator>();
        protected Dictionary<enActivityType, SettingsActivityExtractor> activityExtractors = new Dictionary<enActivityType, SettingsActivityExtractor>();

        public List<string> SelectableActivityTypes
        {
            // Builds a new list on every call from the enum names in declaration order.
            // WriteTemplate iterates this order.
            get { return new List<string>(Enum.GetNames(typeof(Tools.enActivityType))); }
        }

        bool displayOffsetCorrection;
        public bool DisplayOffsetCorrection
        {
            get { return displayOffsetCorrection; }
            set { displayOffsetCorrection = value; if (Notify) EvtDisplayOffsetCorrection?.Invoke(); }
        }

        public event Action EvtActivityType;
        /// <summary>
        /// Raises the event regardless of Notify, unlike the property setter.
        /// </summary>
        public event Action EvtDisplayOffsetCorrection; public void SendEvtDisplayOffsetCorrection() { EvtDisplayOffsetCorrection?.Invoke(); }

        public event Action EvtInputStreamFrameSet;
        public event Action EvtInputStreamFrameRemove;
        public event Action EvtInputStreamFrameEntities;
        public event Action EvtInputStreamFrameTick;
        public event Action EvtInputStreamFrameConversionFactors;

        public event Action EvtInputStreamAnalogEntities;
        public event Action EvtInputStreamAnalogTick;

        public SettingsActivityTool(string instance, Guid instanceID)
        {
            ID = new Identifier(Type, TypeID, instance, instanceID);
            Version = 4;
            // Notify is set before any property setter runs, so the DisplayOffsetCorrection
            // assignment below raises its event, which has no subscribers yet.
            Notify = true;

            On = true;

            InputStreamFrame = new InfoStreamFrame();
            InputStreamAnalog = new InfoStreamAnalog();


            // Each map creator is keyed by its own ActivityType, and Dictionary.Add throws if a
            // type is added twice.
            SettingsMapCreator mapCreatorActivityTotal = new SettingsMapCreator("MapCreator")
            {
                ActivityType = enActivityType.MaxAmplitude,
                Min = -10000,
                Max = 10000,
                ColorMap = GuiTools.enColorMap.BlackWhite,
            };
            mapCreators.Add(mapCreatorActivityTotal.ActivityType, mapCreatorActivityTotal);

            mapCreatorActivityTotal = new SettingsMapCreator("MapCreator")
            {
                ActivityType = enActivityType.MeanAmplitude,
                Min = -1000000,
                Max = 1000000,
                ColorMap = GuiTools.enColorMap.BlackWhite,
            };
            mapCreators.Add(mapCreatorActivityTotal.ActivityType, mapCreatorActivityTotal);

            mapCreatorActivityTotal = new SettingsMapCreator("MapCreator")
            {
                ActivityType = enActivityType.SpikeCount,
                Min = 0,
                Max = 20,
                ColorMap = GuiTools.enColorMap.Parula,
            };
            mapCreators.Add(mapCreatorActivityTotal.ActivityType, mapCreatorActivityTotal);

            // The extractors all share the same std-dev window settings. The spike extractor
            // differs in its threshold factor of 5.0 instead of 0.0.
            SettingsActivityExtractor extractorVoltageAmplitude = new SettingsActivityExtractor("ActivityExtractor")
            {
                ActivityType = enActivityType.MaxAmplitude,
                ActivityThresholdFactor = 0.0m,
                MeasureStdDevWindow = 100000,
                MeasureStdDevWindowOffset = 0,
            };
            activityExtractors.Add(extractorVoltageAmplitude.ActivityType, extractorVoltageAmplitude);


            SettingsActivityExtractor extractorZAmplitude = new SettingsActivityExtractor("ActivityExtractor")
            {
                ActivityType = enActivityType.MeanAmplitude,
                MeasureStdDevWindow = 100000,
                MeasureStdDevWindowOffset = 0,
                ActivityThresholdFactor = 0.0m,
            };
            activityExtractors.Add(extractorZAmplitude.ActivityType, extractorZAmplitude);

            SettingsActivityExtractor extractorSpikeDetection = new SettingsActivityExtractor("ActivityExtractor")
            {
                ActivityType = enActivityType.SpikeCount,
                MeasureStdDevWindow = 100000,
                MeasureStdDevWindowOffset = 0,
                ActivityThresholdFactor = 5.0m,
            };
            activityExtractors.Add(extractorSpikeDetection.ActivityType, extractorSpikeDetection);


            DisplayOffsetCorrection = false;
        }

        /// <summary>
        /// Only a stream whose StreamType is Frame is taken. Otherwise the method returns false and
        /// keeps the current stream and its subscriptions.
        /// </summary>
        public bool SetInputStream(InfoStreamFrame stream)
        {
            if (stream.StreamType == enStreamType.Frame)
            {
                // Handlers are removed from the old stream first, so the old stream's events stop
                // reaching this object once it is replaced.
                InputStreamFrame.EvtEntities -= OnInputStreamFrameEvtEntities;
                InputStreamFrame.EvtTick -= OnInputStreamFrameEvtTick;
                InputStreamFrame.EvtConversionFactor -= OnInputStreamFrameEvtConversionFactor;
                


                InputStreamFrame = stream;


                InputStreamFrame.EvtEntities += OnInputStreamFrameEvtEntities;
                InputStreamFrame.EvtTick += OnInputStreamFrameEvtTick;
                InputStreamFrame.EvtConversionFactor += OnInputStreamFrameEvtConversionFactor;
                EvtInputStreamFrameSet?.Invoke();
                return true;
            }
            return false;
        }
        

        /// <summary>
        /// Replaces the stream with a new empty InfoStreamFrame. Only EvtEntities is re-subscribed
        /// on it, not tick or conversion factor.
        /// </summary>
        public void RemoveInputStream()
        {
            InputStreamFrame.EvtEntities -= OnInputStreamFrameEvtEntities;
            InputStreamFrame.EvtTick -= OnInputStreamFrameEvtTick;
            InputStreamFrame.EvtConversionFactor -= OnInputStreamFrameEvtConversionFactor;

            InputStreamFrame = new InfoStreamFrame();

            InputStreamFrame.EvtEntities += OnInputStreamFrameEvtEntities;
            EvtInputStreamFrameRemove?.Invoke();
        }


        /// <summary>
        /// Unlike the frame overload, this accepts any stream, returns nothing and raises no set
        /// event.
        /// </summary>
        public void SetInputStream(InfoStreamAnalog stream)
        {
            InputStreamAnalog.EvtEntities -= OnInputStreamAnalogEvtEntities;
            InputStreamAnalog.EvtTick -= OnInputStreamAnalogEvtTick;
            InputStreamAnalog = stream;
            InputStreamAnalog.EvtEntities += OnInputStreamAnalogEvtEntities;
            InputStreamAnalog.EvtTick += OnInputStreamAnalogEvtTick;
        }

        /// <summary>
        /// Each relay drops the event arguments and raises a parameterless event on this object.
        /// </summary>
        void OnInputStreamFrameEvtEntities(InfoStreamFrame.EntitiesEventArgs obj)
        {
            EvtInputStreamFrameEntities?.Invoke();
        }

        void OnInputStreamFrameEvtConversionFactor()
        {
            EvtInputStreamFrameConversionFactors?.Invoke();
        }

        void OnInputStreamFrameEvtTick()
        {
            EvtInputStreamFrameTick?.Invoke();
        }
        void OnInputStreamAnalogEvtEntities(InfoStreamAnalog.EntitiesEventArgs obj)
        {
            EvtInputStreamAnalogEntities?.Invoke();
        }

        void OnInputStreamAnalogEvtTick()
        {
            EvtInputStreamAnalogTick?.Invoke();
        }

        public override void Copy(SettingsBase copyFrom)
		{
            // Any other settings type is ignored without error.
            if (copyFrom is SettingsActivityTool)
			{
                SettingsActivityTool source = copyFrom as SettingsActivityTool;

                ActivityType = source.ActivityType;

				#region do on creation and load
				// Builds fresh copies, so this object shares no map creator or extractor instances
				// with the source. Entries are keyed by the copied ActivityType, not by the source
				// key.
				mapCreators.Clear();
				foreach (enActivityType key in source.mapCreators.Keys)
                {
                    SettingsMapCreator mapCreLoad = new SettingsMapCreator("MapCreator");
                    mapCreLoad.Copy(source.mapCreators[key]);
                    mapCreators.Add(mapCreLoad.ActivityType, mapCreLoad);
                }
                activityExtractors.Clear();
                foreach (enActivityType key in source.activityExtractors.Keys)
				{
                    SettingsActivityExtractor extractorLoad = new SettingsActivityExtractor("ActivityExtractor");
                    extractorLoad.Copy(source.activityExtractors[key]);
                    activityExtractors.Add(extractorLoad.ActivityType, extractorLoad);
                }

				#endregion

				DisplayOffsetCorrection = source.DisplayOffsetCorrection;

				// Called once after all fields are copied.
				NotifyReset();
			}
		}

        /// <summary>
        /// These binary paths throw NotSupportedException.
        /// </summary>
        public override byte[] ToArray()
        {
            throw new NotSupportedException();
        }

        public override void ToObject(byte[] buffer, int version)
        {
            throw new NotSupportedException();
        }

        public override List<Tuple<string, enRawDataType>> GetH5DataType()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Writes the root element named by ID.Type with a Version attribute, then the On,
        /// ActivityType, Extractor, MapCreator and DisplayOffsetCorrection elements. ReadTemplate
        /// accepts elements in any order.
        /// </summary>
        public void WriteTemplate(XmlWriter writer)
        {
            writer.WriteStartElement(ID.Type);
            writer.WriteAttributeString("Version", Version.ToString());
            writer.WriteElementString("On", On.ToString());

            List<string> activityTypes = SelectableActivityTypes;

            //Activity type
            writer.WriteElementString("ActivityType", ActivityType.ToString());

            //extractors
            writer.WriteStartElement("Extractor");
            // Count is the number of enum names, for example an enum with three names gives
            // Count="3". ReadTemplate reads exactly that many children.
            writer.WriteAttributeString("Count", activityTypes.Count.ToString());
            foreach (string activityTypeStr in activityTypes)
            {
                Tools.enActivityType type = (Tools.enActivityType)Enum.Parse(typeof(Tools.enActivityType), activityTypeStr);
                // Throws KeyNotFoundException if any enum value lacks an extractor. The map
                // creator loop below has the same requirement.
                activityExtractors[type].Write(writer);

            }
            writer.WriteEndElement();

            writer.WriteStartElement("MapCreator");
            writer.WriteAttributeString("Count", activityTypes.Count.ToString());

            foreach (string activityTypeStr in activityTypes)
            {
                Tools.enActivityType type = (Tools.enActivityType)Enum.Parse(typeof(Tools.enActivityType), activityTypeStr);
                mapCreators[type].Write(writer);

            }
            writer.WriteEndElement();


            //display settings
            writer.WriteElementString("DisplayOffsetCorrection", DisplayOffsetCorrection.ToString());


            writer.WriteEndElement();
        }


        public void ReadTemplate(XmlReader reader)
        {
            // Turning Notify off stops the property setters from raising events while values are
            // loaded piecemeal.
            Notify = false;
            // Snapshots both dictionaries so the catch block can restore them. The snapshots hold
            // the same entry objects, not copies.
            Dictionary<enActivityType, SettingsActivityExtractor> oldExtractors = new Dictionary<enActivityType, SettingsActivityExtractor>(activityExtractors);
            Dictionary<enActivityType, SettingsMapCreator> oldMapCreators = new Dictionary<enActivityType, SettingsMapCreator>(mapCreators);
            activityExtractors.Clear();
            mapCreators.Clear();

            try
            {
            reader.Read();


            reader.IsStartElement();
            // If the root element name is not ID.Type, the method throws, which triggers the
            // rollback below.
            if (ID.Type == reader.Name)
            {
                string version = reader.GetAttribute("Version");
                if (version != null)
                {
                    int vers = int.Parse(version);
                }
            }
            else
                throw new System.FieldAccessException("Cannot read " + ID.Type);

            while (reader.Read())
            {
                // Stops at the root's end tag, so later content in the reader is not consumed.
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name == ID.Type)
                    break;
                
                // Empty elements such as <On/> are skipped, so the current value is kept.
                if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement)
                {
                    // Both "Active" and "On" set the On flag.
                    if ("Active" == reader.Name || "On" == reader.Name)
                    {
                        On = bool.Parse(reader.ReadString());
                    }
                    else if ("ActivityType" == reader.Name)
                    {
                        ActivityType = (Tools.enActivityType)Enum.Parse(typeof(Tools.enActivityType), reader.ReadString());
                    }
                    else if ("Extractor" == reader.Name)
					{
                        // A missing Count attribute makes int.Parse throw, which rolls back the
                        // dictionaries. Each child extractor reads itself from the reader.
                        int count = int.Parse(reader.GetAttribute("Count"));
                        for (int idx = 0; idx < count; idx++)
						{
                            SettingsActivityExtractor extractorLoad = new SettingsActivityExtractor("ActivityExtractor");
                            extractorLoad.Read(reader);
                            // A duplicate activity type makes Add throw, which also rolls back.
                            activityExtractors.Add(extractorLoad.ActivityType, extractorLoad);
                        }
                    }
                    else if ("MapCreator" == reader.Name)
                    {
                        int count = int.Parse(reader.GetAttribute("Count"));
                        for (int idx = 0; idx < count; idx++)
                        {
                            SettingsMapCreator mapCreLoad = new SettingsMapCreator("MapCreator");
                            mapCreLoad.Read(reader);
                            mapCreators.Add(mapCreLoad.ActivityType, mapCreLoad);
                        }
                    }
                    else if ("DisplayOffsetCorrection" == reader.Name)
                    {
                        DisplayOffsetCorrection = bool.Parse(reader.ReadString());
                    }
                    
                }
            }

            }
            catch
            {
                // Only the two dictionaries are restored. On, ActivityType and
                // DisplayOffsetCorrection keep any values already read, and the exception is
                // rethrown unchanged.
                activityExtractors = oldExtractors;
                mapCreators = oldMapCreators;
                throw;
            }
            finally
            {
                // Notify is turned back on even when reading fails.
                Notify = true;
            }
            // Reached only when reading succeeds.
            NotifyReset();
        }
    }
}
