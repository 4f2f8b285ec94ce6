/*
 * Gives every primitive a Guid identity, a type tag and a change event that the Notify flag can
 * silence. Subclasses extend DeepCopy, Write and Read by calling the base first. Write emits a
 * versioned Core element with ID and PrimitiveType, and Read consumes that element before the
 * subclass reads its own fields.
 */
using System;
using System.Xml;

namespace Branelor.StimulationTool
{
    public abstract class PrimitiveBaseCore
    {
        #region StateEventArgs

        public class StateEventArgs : EventArgs
        {
            #region Internal Properties

            public StateEventArgs(PrimitiveBaseCore primitive)
            {
                Primitive = primitive;
            }

            #endregion

            #region Public Properties

            public PrimitiveBaseCore Primitive { get; private set; }

            #endregion // Public Properties
        }
        #endregion // StateEventArgs

        #region Internal Properties

        const string name = "Core";
        const int writeVersion = 1;

        #endregion // Internal Properties

        #region Events

        /// <summary>
        /// Raised by NotifyChange with the changed primitive wrapped in StateEventArgs.
        /// </summary>
        public event Action<StateEventArgs> EvtState;

        #endregion // Events

        #region Public Properties

        public Guid ID { get; private set; }

        /// <summary>
        /// While false, NotifyChange does nothing; subclasses clear it around bulk updates.
        /// </summary>
        public bool Notify { get; set; }

        public enPrimitiveType PrimitiveType { get; protected set; }

        #endregion // Public Properties

        #region Ctor

        public PrimitiveBaseCore()
        {
            // Each instance starts with a fresh Guid; Read replaces it with the stored one.
            ID = Guid.NewGuid();
            Notify = true;
            PrimitiveType = enPrimitiveType.Undefined;
        }

        #endregion // Ctor

        #region State Management

        public void NotifyChange()
        {
            if (Notify && EvtState != null) EvtState(new StateEventArgs(this));
        }

        /// <summary>
        /// Copies only the type, so the copy keeps its own ID.
        /// </summary>
        public virtual void DeepCopy(PrimitiveBaseCore primitive)
        {
            this.PrimitiveType = primitive.PrimitiveType;
        }

        public virtual void Write(XmlWriter writer)
        {
            writer.WriteStartElement(name);
            writer.WriteAttributeString("Version", writeVersion.ToString());

            writer.WriteElementString("ID", ID.ToString());
            writer.WriteElementString("PrimitiveType", PrimitiveType.ToString());

            writer.WriteEndElement();
        }

        /// <summary>
        /// Advances one node and reads only if that node is a Core element carrying a Version
        /// attribute; otherwise nothing beyond that node is consumed. A non-numeric Version throws
        /// FormatException. Notify ends as true whatever it was on entry.
        /// </summary>
        public virtual void Read(XmlReader reader)
        {
            Notify = false;

            reader.Read();
            reader.IsStartElement();

            if (reader.Name == name && reader.GetAttribute("Version") != null)
            {
                int.Parse(reader.GetAttribute("Version"));

                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.EndElement)
                    {
                        if (reader.Name == name)
                        {
                            break;
                        }
                    }
                    else if (reader.NodeType == XmlNodeType.Element)
                    {
                        if (!reader.IsEmptyElement)
                        {
                            if ("ID" == reader.Name)
                            {
                                // Guid.Parse and Enum.Parse throw on text that is not a valid Guid
                                // or enum name.
                                ID = Guid.Parse(reader.ReadString());
                            }
                            else if ("PrimitiveType" == reader.Name)
                            {
                                PrimitiveType = (enPrimitiveType)Enum.Parse(typeof(enPrimitiveType), reader.ReadString());
                            }
                        }
                    }
                }
            }

            Notify = true;
        }

        #endregion // State Management
    }
}
