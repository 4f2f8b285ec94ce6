/*
 * Describes a unit by ID, sensor ID, label and selection flag. Equals, GetHashCode, == and != all
 * compare by value over the same four fields. Invalid is a shared instance with ID and sensor ID
 * -1.
 */
using System.Xml.Serialization;

namespace Branelor.CMOS.Base
{
    public class UnitInfo
    {
        public static UnitInfo Invalid = new UnitInfo(-1, -1, "Invalid", false);

        public UnitInfo(int id)
        {
            // Single-ID form: the sensor ID equals the ID, the label is built from it (5 gives
            // "Sensor 5") and the unit starts selected.
            this.ID       = id;
            this.SensorID = id;
            this.Label    = "Sensor " + id.ToString();
            this.Selected = true;
        }

        public UnitInfo(int id, int sensorID, string label, bool selected = true)
        {
            this.ID       = id;
            this.SensorID = sensorID;
            this.Label    = label;
            this.Selected = selected;
        }

        public int ID { get; set; }
        public int SensorID { get; set; }
        public string Label { get; set; }

        public bool Selected { get; set; }

        public override string ToString()
        {
            return this.Label;
        }

        public UnitInfo Copy()
        {
            // Returns a new instance holding the same four values, so changing the copy leaves the
            // original untouched.
            return new UnitInfo(ID, SensorID, Label, Selected);
        }

        #region Compare for equalty

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Requires an exact type match, so an instance of a derived type is never equal to a
            // plain UnitInfo.
            if (obj.GetType() != typeof(UnitInfo))
            {
                return false;
            }

            return this.Equals((UnitInfo) obj);
        }

        private bool Equals(UnitInfo other)
        {
            return ID == other.ID &&
                   SensorID == other.SensorID &&
                   Label == other.Label &&
                   Selected == other.Selected ;
        }

        public override int GetHashCode()
        {
            // Uses the same fields as Equals, so equal units hash alike; Selected contributes
            // through bool's own hash.
            var hashCode = ID;
            hashCode = (hashCode * 397) ^ SensorID;
            hashCode = (hashCode * 397) ^ Label.GetHashCode();
            hashCode = (hashCode * 397) ^ Selected.GetHashCode();

            return hashCode;
        }

        public static bool operator ==(UnitInfo x, UnitInfo other)
        {
            // The same reference, including both null, is equal. Exactly one null is unequal.
            // Otherwise the four fields are compared as in Equals.
            if (ReferenceEquals(x, other))
            {
                return true;
            }

            if (ReferenceEquals(x, null))
            {
                return false;
            }

            if (ReferenceEquals(other, null))
            {
                return false;
            }

            return x.ID == other.ID &&
                   x.SensorID == other.SensorID &&
                   x.Label == other.Label &&
                   x.Selected == other.Selected;
        }

        public static bool operator !=(UnitInfo x, UnitInfo other)
        {
            // The reference check only short-cuts the same-object case; everything else is the
            // negation of ==.
            if (ReferenceEquals(x, other))
            {
                return false;
            }
            return !(x == other);
        }
        #endregion

    }
}
