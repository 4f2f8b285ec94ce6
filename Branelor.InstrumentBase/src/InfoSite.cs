/*
 * Holds a site's ID, name, position and grid coordinates, and saves or loads them as one
 * "InfoSite" XML element. Write emits a Version attribute and one child element per property. Read
 * checks that the current element is InfoSite and then fills the properties from the matching
 * children. Copy gives a separate instance with the same values.
 */
namespace Branelor.InstrumentBase
{
    using System;
    using System.Xml;

    public class InfoSite
	{
        /// <summary>
        /// Used as the element name by both Write and Read, so changing it stops Read from
        /// accepting XML written earlier.
        /// </summary>
        private const string name = "InfoSite";
        public int ID       { get; set; } = 0;
        public string Name  { get; set; } = null;
        public int X        { get; set; } = 0;
        public int Y        { get; set; } = 0;
        public int GridX    { get; set; } = 0;
        public int GridY    { get; set; } = 0;

        // current version
        private const Int32 writeVersion = 1;

        public InfoSite Copy()
        {
            // String.Copy gives a new string instance with the same text, and a null Name stays
            // null.
            return (new InfoSite() { ID = ID, Name = (Name == null) ? null : String.Copy(Name), X = X, Y = Y, GridX = GridX, GridY = GridY });
        }

        public void Write(XmlWriter writer)
        {
            writer.WriteStartElement(name);

            // write version
            writer.WriteAttributeString("Version", writeVersion.ToString());

            writer.WriteElementString("ID", ID.ToString());
            // A null or empty Name is written as an empty element, and Read skips empty elements,
            // so the Name of the object being read is left unchanged.
            writer.WriteElementString("Name", Name);
            writer.WriteElementString("X", X.ToString());
            writer.WriteElementString("Y", Y.ToString());
            writer.WriteElementString("GridX", GridX.ToString());
            writer.WriteElementString("GridY", GridY.ToString());

            writer.WriteEndElement();
        }

        public void Read(XmlReader reader)
        {
            // read first element
            reader.Read();

            // move to the content
            reader.IsStartElement();

            // the current node must be an element with given Name
            if (reader.Name != name)
            {
                // Reading aborts when the first element is not InfoSite, so no properties are
                // changed.
                throw (new FieldAccessException("Cannot read InfoSite"));
            }
            // Reads until the matching InfoSite end element. Unknown child elements are ignored,
            // and elements with a non-numeric value make Int32.Parse throw partway through,
            // leaving the properties read so far already set.
            while (reader.Read())
            {
                // if the current node is an end element with name
                if ((reader.NodeType == XmlNodeType.EndElement) && (reader.Name == name))
                {
                    break;
                }
                if ((reader.NodeType == XmlNodeType.Element) && (reader.IsEmptyElement == false))
                {
                    if ("ID" == reader.Name)
                    {
                        ID = Int32.Parse(reader.ReadString());
                    }
                    else if ("Name" == reader.Name)
                    {
                        Name = reader.ReadString();
                    }
                    else if ("X" == reader.Name)
                    {
                        X = Int32.Parse(reader.ReadString());
                    }
                    else if ("Y" == reader.Name)
                    {
                        Y = Int32.Parse(reader.ReadString());
                    }
                    else if ("GridX" == reader.Name)
                    {
                        GridX = Int32.Parse(reader.ReadString());
                    }
                    else if ("GridY" == reader.Name)
                    {
                        GridY = Int32.Parse(reader.ReadString());
                    }
                }
            }
        }
    }
}
