/*
 * Deep-copies an object by serializing it with BinaryFormatter into a memory stream and
 * deserializing it back, so every object reachable from the source must be serializable.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace Branelor.Hdf5.FileIO
{
    /// <summary> Class for object copying. </summary>
    public static class ObjectCloner
    {
        /// <summary> Returns a deep copy of the object. </summary>
        public static T Clone<T>(T source)
        {
            // The check uses the declared type T, so a non-serializable T is rejected even when
            // the source is null.
            if (!typeof (T).IsSerializable)
            {
                throw new ArgumentException("The type must be serializable.", "source");
            }

            // Don't serialize a null object, simply return the default for that object
            if (Object.ReferenceEquals(source, null))
            {
                return default(T);
            }

            IFormatter formatter = new BinaryFormatter();
            Stream stream = new MemoryStream();
            using (stream)
            {
                formatter.Serialize(stream, source);
                stream.Seek(0, SeekOrigin.Begin);
                return (T) formatter.Deserialize(stream);
            }
        }
    }
}
