/*
 * Marks the start or end of a loop; two markers of opposite types are paired through
 * SetCounterPart. The loop's cycle count lives on the End marker, and a paired Start marker reads
 * and writes it through that End. Serialization adds CounterPartID, ElementType and Cycles after
 * the base Core element. Read restores only the counterpart's ID, not the object link.
 */
using System;
using System.Xml;

namespace Branelor.StimulationTool
{
    public class PrimitiveLoopMarker : PrimitiveBaseCore
    {
        public enum enLoopElementType
        {
            Undefined = 0,
            Start = 1,
            End = 2
        }

        #region Private Fields

        readonly string name;
        private PrimitiveLoopMarker counterPart;
        /// <summary>
        /// Defaults to 1; the getter reports it only for End markers.
        /// </summary>
        private int cycles = 1;
        #endregion // Private Fields

        #region Public Properties

        public enLoopElementType ElementType { get; set; }
        public Guid CounterPartID { get; private set; }

        /// <summary>
        /// End markers return their own count, and a Start linked to an End returns the End's
        /// count; any other marker returns 1, whatever was stored. Setting on a marker linked to an
        /// End forwards the value, so the change event fires on the End marker.
        /// </summary>
        public int Cycles
        {
            get
            {
                if (ElementType == enLoopElementType.End)
                {
                    return cycles;
                }
                else if (counterPart != null && counterPart.ElementType == enLoopElementType.End)
                {
                    return counterPart.Cycles;
                }
                else
                {
                    return 1;
                }

            }
            set
            {
                if (counterPart != null && counterPart.ElementType == enLoopElementType.End)
                {
                    counterPart.Cycles = value;
                }
                else
                {
                    cycles = value;
                    NotifyChange();
                }
            }
        }

        #endregion

        #region Ctor

        public PrimitiveLoopMarker(enLoopElementType elementType)
        {
            PrimitiveType = enPrimitiveType.Loop;
            ElementType = elementType;
            name = PrimitiveType.ToString();
        }

        #endregion // Ctor

        #region Public Methods

        /// <summary>
        /// Pairs only Start with End; any other combination clears the link and sets CounterPartID
        /// to Guid.Empty. Only this marker is linked, so the other side needs its own call.
        /// </summary>
        public void SetCounterPart(PrimitiveLoopMarker counterPart)
        {
            if ((this.ElementType == enLoopElementType.Start && counterPart.ElementType == enLoopElementType.End) ||
                (this.ElementType == enLoopElementType.End && counterPart.ElementType == enLoopElementType.Start))
            {
                this.counterPart = counterPart;
                this.CounterPartID = counterPart.ID;
            }
            else
            {
                this.counterPart = null;
                CounterPartID = Guid.Empty;
            }
        }

        #endregion // Public Methods

        #region Copy

        /// <summary>
        /// Copies the type and Cycles but neither ElementType nor the counterpart. Cycles goes
        /// through the setter, so if this marker is linked to an End the value lands there.
        /// </summary>
        public override void DeepCopy(PrimitiveBaseCore primitive)
        {
            base.DeepCopy(primitive);

            Notify = false;

            if (primitive is PrimitiveLoopMarker p)
            {
                Cycles = p.Cycles;
            }

            Notify = true;
        }

        #endregion // Copy

        #region I/O

        public override void Write(XmlWriter writer)
        {
            base.Write(writer);

            writer.WriteElementString("CounterPartID", CounterPartID.ToString());
            writer.WriteElementString("ElementType", ElementType.ToString());
            writer.WriteElementString("Cycles", Cycles.ToString());
        }

        public override void Read(XmlReader reader)
        {
            base.Read(reader);

            Notify = false;

            if (reader.Name == name)
            {
                if (reader.GetAttribute("Version") != null)
                {
                    int.Parse(reader.GetAttribute("Version"));
                }
            }

            // Scans until an end tag named after the primitive type. Cycles is assigned through
            // the setter, so for a linked marker it follows the forwarding rule above.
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
                        if ("CounterPartID" == reader.Name)
                        {
                            CounterPartID = Guid.Parse(reader.ReadString());
                        }
                        else if ("ElementType" == reader.Name)
                        {
                            ElementType = (enLoopElementType)Enum.Parse(typeof(enLoopElementType), reader.ReadString());
                        }
                        else if ("Cycles" == reader.Name)
                        {
                            Cycles = int.Parse(reader.ReadString());
                        }
                    }
                }
            }

            Notify = true;
        }

        #endregion // I/O
    }
}
