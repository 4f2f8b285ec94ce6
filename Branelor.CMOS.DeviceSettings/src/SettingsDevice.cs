/*
 * Holds the device settings (mode, USB identifiers, name, serial and firmware strings, and an ADC
 * shift) and saves or loads them as an XML element named SettingsDevice. Write and Read cover
 * every property. WriteTemplate and ReadTemplate carry only Mode and ADCShift, and ReadTemplate
 * uses the stored mode only as a check. Both readers clear the inherited Notify flag while
 * assigning, so no EvtADCShift fires mid-load. They then set the flag again and raise EvtReset
 * once, so listeners can reread the whole object.
 */
using System;
using System.Xml;

namespace Branelor.CMOS.DeviceSettings
{
    public enum enDeviceMode
    {
        Simulation,
        BranelorDevice
    }

    public class SettingsDevice : Branelor.InstrumentBase.Settings
    {
        #region members

        /// <summary>
        /// Written as the outer element by both writers, and the only outer element the readers
        /// accept; any other name makes them throw FieldAccessException.
        /// </summary>
        private const string name = "SettingsDevice";

        #endregion members

        #region properties

        public string Name { get { return name; } }

        public enDeviceMode Mode { get; set; }

        public int VendorID { get; set; }

        public int ProductID { get; set; }

        public int BCDDevice { get; set; }

        public string DeviceName { get; set; }

        public string SerialNumber { get; set; }

        public string DriverVersion { get; set; }

        public string USBFirmware { get; set; }

        public string FPGAFirmware { get; set; }

        public string HSFirmware { get; set; }

        // adc

        private int adcShift;

        /// <summary>
        /// ADCShiftMax and ADCShiftMin are set only in the constructor, to plus and minus one
        /// million; the ADCShift setter below does not consult them.
        /// </summary>
        public int ADCShiftMax { get; private set; }

        public int ADCShiftMin { get; private set; }

        /// <summary>
        /// Raises EvtADCShift with the new value only while Notify is true, so assignments made by
        /// the constructor and by the readers stay silent.
        /// </summary>
        public int ADCShift
        {
            get
            {
                return adcShift;
            }

            set
            {
                adcShift = value;

                if (Notify)
                    EvtADCShift?.Invoke(new ADCShiftEventArgs(adcShift));
            }
        }

        #endregion properties

        #region eventHandling

        /// <summary>
        /// Raised once at the end of a Read or ReadTemplate that finishes without throwing, after
        /// Notify is restored.
        /// </summary>
        public event Action<ResetEventArgs> EvtReset;

        public event Action<ADCShiftEventArgs> EvtADCShift;

        public class ResetEventArgs: EventArgs
        {
            public SettingsDevice Settings { get; private set; }

            public ResetEventArgs(SettingsDevice settings)
            {
                Settings = settings;
            }
        }

        public class ADCShiftEventArgs: EventArgs
        {
            public int ADCShift { get; private set; }

            public ADCShiftEventArgs(int adcShift)
            {
                ADCShift = adcShift;
            }
        }

        #endregion eventHandling

        #region ctor

        public SettingsDevice()
        {
            Version = 1;    // xml version

            // Notify stays false while the defaults are set, so the ADCShift assignment below
            // raises no event; it is switched back on at the end.
            Notify = false; // Init all values with no events.

            Mode = enDeviceMode.Simulation;

            VendorID = 0x1E26;      // Vendor ID
            ProductID = 0xC5A0;     // Product ID
            // Write stores -1 as 0xFFFFFFFF, and Read turns that back into -1, because
            // Convert.ToInt32 with base 16 accepts the 0x prefix and reads the digits as two's
            // complement.
            BCDDevice = -1;

            DeviceName = "Neurochip";

            SerialNumber = "";
            DriverVersion = "";
            USBFirmware = "";
            FPGAFirmware = "";
            HSFirmware = "";

            ADCShift = 0;
            ADCShiftMax = 1000000;
            ADCShiftMin = -1000000;

            Notify = true;
        }

        #endregion ctor

        #region xml

        /// <summary>
        /// Uses the same element name and Version attribute as Write, so ReadTemplate also accepts
        /// Write's output and ignores the extra elements.
        /// </summary>
        public void WriteTemplate(XmlWriter writer)
        {
            writer.WriteStartElement(name);
            writer.WriteAttributeString("Version", Version.ToString());

            writer.WriteElementString("Mode", Mode.ToString());

            writer.WriteElementString("ADCShift", ADCShift.ToString());

            writer.WriteEndElement();
        }

        public void ReadTemplate(XmlReader reader)
        {
            Notify = false;

            // Read moves onto the first node, and IsStartElement then skips ahead to content such
            // as past whitespace or comments, so reader.Name is the outer element's name when it
            // is checked.
            reader.Read();

            reader.IsStartElement();

            if (name == reader.Name)
            {
                string attr = reader.GetAttribute("Version");

                if (attr != null)
                    Int32.Parse(attr);
            }
            else
                throw new FieldAccessException(String.Format("Cannot read SettingsDevice"));

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name == name)
                {
                    break;
                }

                if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement)
                {
                    if ("Mode" == reader.Name)
                    {
                        enDeviceMode mode = (enDeviceMode)Enum.Parse(typeof(enDeviceMode), reader.ReadString());

                        // The template's mode is never assigned; it only rejects a mismatch while
                        // the device is live. For example, current BranelorDevice with file
                        // Simulation throws, while current Simulation with file BranelorDevice
                        // loads and Mode stays Simulation.
                        if (mode != Mode && Mode == enDeviceMode.BranelorDevice)
                        {
                            // Notify is restored before throwing, so a rejected template does not
                            // leave the object silent.
                            Notify = true;
                            throw new Exception("Template file was created in simulation mode and therefore can not be used.");
                        }
                    }
                    

                    else if ("ADCShift" == reader.Name)
                        ADCShift = Int32.Parse(reader.ReadString());
                }
            }

            Notify = true;

            EvtReset?.Invoke(new ResetEventArgs(this));
        }

        /// <summary>
        /// The three USB identifiers go out as 0x-prefixed hexadecimal, which Read parses back with
        /// base 16; everything else is plain text.
        /// </summary>
        public void Write(XmlWriter writer)
        {
            writer.WriteStartElement(name);
            writer.WriteAttributeString("Version", Version.ToString());

            writer.WriteElementString("Mode", Mode.ToString());

            writer.WriteElementString("DeviceName", DeviceName);

            writer.WriteElementString("VendorID", "0x" + VendorID.ToString("X"));
            writer.WriteElementString("ProductID", "0x" + ProductID.ToString("X"));
            writer.WriteElementString("BCDDevice", "0x" + BCDDevice.ToString("X"));

            writer.WriteElementString("SerialNumber", SerialNumber);
            writer.WriteElementString("DriverVersion", DriverVersion);
            writer.WriteElementString("USBFirmware", USBFirmware);
            writer.WriteElementString("FPGAFirmware", FPGAFirmware);
            writer.WriteElementString("HSFirmware", HSFirmware);

            writer.WriteElementString("ADCShift", ADCShift.ToString());

            writer.WriteEndElement();
        }

        /// <summary>
        /// Unlike ReadTemplate, this assigns Mode from the file. Malformed numbers or unknown Mode
        /// text make Parse or Convert throw.
        /// </summary>
        public void Read(XmlReader reader)
        {
            Notify = false;

            reader.Read();

            reader.IsStartElement();

            if (name == reader.Name)
            {
                string attr = reader.GetAttribute("Version");

                if (attr != null)
                    Int32.Parse(attr);
            }
            else
                throw new FieldAccessException(String.Format("Cannot read SettingsDevice"));

            // Loops until the matching SettingsDevice end element; children may come in any order,
            // unknown ones are ignored, and absent ones keep their current values.
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name == name)
                {
                    break;
                }

                // An empty element such as <SerialNumber/> is skipped, so its property keeps its
                // earlier value rather than being read as an empty string.
                if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement)
                {
                    if ("DeviceName" == reader.Name)
                        DeviceName = reader.ReadString();

                    else if ("Mode" == reader.Name)
                        Mode = (enDeviceMode)Enum.Parse(typeof(enDeviceMode), reader.ReadString());

                    else if ("VendorID" == reader.Name)
                        VendorID = Convert.ToInt32(reader.ReadString(), 16);

                    else if ("ProductID" == reader.Name)
                        ProductID = Convert.ToInt32(reader.ReadString(), 16);

                    else if ("BCDDevice" == reader.Name)
                        BCDDevice = Convert.ToInt32(reader.ReadString(), 16);


                    else if ("SerialNumber" == reader.Name)
                        SerialNumber = reader.ReadString();

                    else if ("DriverVersion" == reader.Name)
                        DriverVersion = reader.ReadString();

                    else if ("USBFirmware" == reader.Name)
                        USBFirmware = reader.ReadString();

                    else if ("FPGAFirmware" == reader.Name)
                        FPGAFirmware = reader.ReadString();

                    else if ("HSFirmware" == reader.Name)
                        HSFirmware = reader.ReadString();


                    else if ("ADCShift" == reader.Name)
                        ADCShift = Int32.Parse(reader.ReadString());
                }
            }

            Notify = true;

            EvtReset?.Invoke(new ResetEventArgs(this));
        }

        #endregion xml
    }
}
