/*
 * Per-trace display settings (ID, label, conversion factor, colour and line width) that copy by
 * value and round-trip through XML. Read follows the same reader pattern as SettingsFastLine,
 * which calls it once per trace block inside its SettingsTrace wrapper element.
 */
using System;
using System.Drawing;

using System.Xml;

namespace Branelor.TChart.FastLine
{
    public class SettingsTrace
    {
        private const string name = "SettingsTrace";
        private const int writeVersion = 1;

        public int ID { get; set; }
        public bool Notify { get; set; }
        public int Version { get; set; }
        public long ConversionFactor { get; set; }
        public Color Color { get; set; }
        public string Label { get; set; }
        public int Width { get; set; }

        public SettingsTrace()
        {
            // These defaults remain for any element Read does not find.
            ID = -1;
            ConversionFactor = 1;
            Color = Color.Black;
            Label = "";
            Width = 1;
        }

        public virtual void Copy(SettingsTrace source)
        {
            ID = source.ID;
            ConversionFactor = source.ConversionFactor;
            Color = source.Color;
            Label = source.Label;
            Width = source.Width;
        }

        public virtual void Write(XmlWriter writer)
        {
            writer.WriteStartElement(name);
            writer.WriteAttributeString("Version", writeVersion.ToString());

            writer.WriteElementString("ID",                 ID.ToString());
            writer.WriteElementString("Label",              Label);
            writer.WriteElementString("ConversionFactor",   ConversionFactor.ToString());
            // The colour is stored as a signed ARGB integer and restored with Color.FromArgb, so
            // named colours come back as unnamed ARGB values.
            writer.WriteElementString("Color",              Color.ToArgb().ToString());
            writer.WriteElementString("Width",              Width.ToString());
            writer.WriteEndElement();
        }

        /// <summary>
        /// Consumes one SettingsTrace element and stops on its end tag; missing or empty children
        /// keep their current values. Notify is toggled, but this class raises no events.
        /// </summary>
        public virtual void Read(XmlReader reader)
        {
            Notify = false;
            // Read plus IsStartElement move onto the next content node, which must be a
            // SettingsTrace element, otherwise an exception is thrown.
            reader.Read();
            reader.IsStartElement();
            if (name == reader.Name)
            {
                string versionString = reader.GetAttribute("Version");
                if (versionString == null) { Version = 1; }
                else { Version = Int32.Parse(versionString); }
            }
            else { throw new System.FieldAccessException("Cannot read SettingsTrace"); }

            while (reader.Read() == true)
            {
                if ((reader.NodeType == XmlNodeType.EndElement) && (reader.Name == name)) { break; }
                if ((reader.NodeType == XmlNodeType.Element) && (!reader.IsEmptyElement))
                {
                    if ("ID" == reader.Name) { ID = Int32.Parse(reader.ReadString()); }
                    else if ("Label" == reader.Name) { Label = reader.ReadString(); }
                    else if ("ConversionFactor" == reader.Name) { ConversionFactor = Int64.Parse(reader.ReadString()); }
                    else if ("Color" == reader.Name) { Color = Color.FromArgb(Int32.Parse(reader.ReadString())); }
                    else if ("Width" == reader.Name) { Width = Int32.Parse(reader.ReadString()); }
                }
            }

            Notify = true;
        }
    }
}
