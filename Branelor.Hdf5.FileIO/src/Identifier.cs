/*
 * Holds a four-part tag made of a type name, a type Guid, an instance name and an instance Guid,
 * and moves it onto and off an HDF5 object as four string attributes. Write adds the attributes
 * under the keys ID.Type, ID.TypeID, ID.Instance and ID.InstanceID, and Read restores all four
 * from the same keys. The two Copy methods duplicate a tag between objects. A tag round-trips
 * through Write and Read because each Guid is stored in its standard text form and parsed back
 * with Guid.Parse.
 */
using System;
using System.Linq;

namespace Branelor.Hdf5.FileIO
{
    /// <summary>
    /// 
    /// Usage:
    /// type(instance): ...
    /// sensorstream(0):
    ///     sensordata(segment0):
    ///     sensordata(segment1):
    ///     sensordata(segment2):
    ///     sensorevents(0): 
    ///     sensorevents(1): 
    ///     sensorevents(2): 
    /// sensorstream(1):
    ///     sensordata(segment0):
    ///     sensordata(segment1):
    ///     sensordata(segment2):
    ///     sensorevents(0): 
    ///     sensorevents(1): 
    ///     sensorevents(2): 
    /// sensorstream(2):
    ///     sensordata(segment0):
    ///     sensordata(segment1):
    ///     sensordata(segment2):
    ///     sensorevents(0): 
    ///     sensorevents(1): 
    ///     sensorevents(2): 
    /// 
    /// </summary>
    [Serializable()]
    public class Identifier
    {
        /// <summary>
        /// Type of this identifier
        /// </summary>
        public string Type { get; set; }
        /// <summary>
        /// Type ID of this identifier
        /// </summary>
        public Guid TypeID { get; set; }
        /// <summary>
        /// Instance name of this identifier
        /// </summary>
        public string Instance { get; set; }
        /// <summary>
        /// InstanceID of this instance
        /// </summary>
        public Guid InstanceID { get; set; }

        /// <summary>
        /// Starts with empty names and Guid.Empty for both IDs; writing such a tag still produces
        /// all four attributes, so Read accepts it.
        /// </summary>
        public Identifier()
        {
            Type = "";
            TypeID = Guid.Empty;

            Instance = "";
            InstanceID = Guid.Empty;
        }
        public Identifier(string type, Guid typeID, string instance, Guid instanceID)
        {
            Type = type;
            TypeID = typeID;

            Instance = instance;
            InstanceID = instanceID;
        }
        /// <summary>
        /// Copy properties from <paramref name="source"/> into this object.
        /// </summary>
        /// <param name="source">Source of copy.</param>
        public void Copy(Identifier source)
        {
            // Overwrites all four values of this tag in place; a null source throws
            // NullReferenceException here before anything changes.
            this.Type = source.Type;
            this.TypeID = source.TypeID;

            this.Instance = source.Instance;
            this.InstanceID = source.InstanceID;
        }
        /// <summary>
        /// Create Identifier based on this instance.
        /// </summary>
        /// <returns>Copy of this object</returns>
        public Identifier Copy()
        {
            // Returns a separate object, so later changes to either tag never reach the other; the
            // strings are shared, but strings are immutable.
            return new Identifier()
            {
                Type = this.Type,
                TypeID = this.TypeID,

                Instance = this.Instance,
                InstanceID = this.InstanceID,
            };
        }
        /// <summary>
        /// Write identifier to <paramref name="obj"/> atrributes.
        /// </summary>
        /// <typeparam name="T">Hirarchical object.</typeparam>
        /// <param name="obj"></param>
        public void Write<T>(T obj) where T : IHasAttributes
        {
            // The Guids go in as text, so the object carries four string attributes rather than
            // binary IDs.
            obj.Attributes.Add("ID.Type", Type);
            obj.Attributes.Add("ID.TypeID", TypeID.ToString());

            obj.Attributes.Add("ID.Instance", Instance);
            obj.Attributes.Add("ID.InstanceID", InstanceID.ToString());
        }
        /// <summary>
        /// Read identifier attributes from <paramref name="obj"/>.
        /// </summary>
        /// <typeparam name="T">Hierarchical object type</typeparam>
        /// <param name="obj">Hierarchical object</param>
        /// <exception cref="Hdf5MissingIdentifierException"></exception>
        public void Read<T>(T obj) where T : IHasAttributes
        {
            // All four keys must be present; if any one is missing, nothing is assigned and the
            // method throws, so a partly tagged object never yields a half-filled identifier.
            if (obj.Attributes.Exists("ID.Type") &&
                obj.Attributes.Exists("ID.TypeID") &&
                obj.Attributes.Exists("ID.Instance") &&
                obj.Attributes.Exists("ID.InstanceID"))
            {
                // Each value must be a string or the cast throws InvalidCastException, and each ID
                // must parse as a Guid or Guid.Parse throws FormatException; that happens after
                // the fields before it were already assigned.
                Type = (string)obj.Attributes["ID.Type"].Value;
                TypeID = Guid.Parse((string)obj.Attributes["ID.TypeID"].Value);

                Instance = (string)obj.Attributes["ID.Instance"].Value;
                InstanceID = Guid.Parse((string)obj.Attributes["ID.InstanceID"].Value);
            }
            else
            {
                throw new Hdf5MissingIdentifierException("Missing identifier attributes");
            }
        }
    }
}
