/*
 * Keeps the attribute list of one HDF5 object in step with the file, so that each add, update or
 * delete is applied in HDF5 and reflected in the list. The file root is addressed through its own
 * handle. Any other object is opened by its full path, changed, and its handle is closed again.
 */
using System;
using HDF.PInvoke;

namespace Branelor.Hdf5.FileIO
{
    public class Hdf5Attributes : NamedItemList<Hdf5Attribute>
    {
        /// <summary>
        /// Owner whose Id, FileId and Path decide where every attribute call is sent.
        /// </summary>
        internal Hdf5Object ParentObject { get; private set; }

        internal Hdf5Attributes(Hdf5Object parentObject)
        {
            ParentObject = parentObject;
        }

        /// <summary>
        /// Linear scan using case-sensitive string equality; Add uses it to reject duplicate names.
        /// </summary>
        public bool Exists(string name)
        {
            foreach (Hdf5Attribute attr in this)
            {
                if (attr.Name == name) return true;
            }
            return false;
        }

        /// <summary>
        /// Creates the specified HDF5 attribute.
        /// </summary>
        /// <typeparam name="T">HDF5 datatype equivalent .NET type</typeparam>
        /// <param name="name">The name of the attribute.</param>
        /// <param name="value">The value of the attribute.</param>
        public Hdf5Attribute Add<T>(string name, T value)
        {
            // Duplicates are detected from the in-memory list alone, before any HDF5 call is made.
            if (Exists(name)) throw new Hdf5AttributeAlreadyExistException();
            Hdf5Attribute attribute = null;

            // When the parent is the file itself, its Id equals FileId and the attribute goes on
            // the root handle directly.
            if (this.ParentObject.Id.Equals(this.ParentObject.FileId))
            {
                attribute = AttributeHelper.CreateAttributeAddToList<T>(this.ParentObject.Id, this, name, value);
            }
            else
            {
                // A non-positive id means the open failed; then nothing is created and null is
                // returned.
                long objId = H5O.open(this.ParentObject.FileId, this.ParentObject.Path.FullPath, 0);

                if (objId > 0)
                {
                    attribute = AttributeHelper.CreateAttributeAddToList<T>(objId, this, name, value);
                    H5O.close(objId);
                }
            }

            return attribute;
        }

        public void Update(Hdf5Attribute attribute)
        {
            Int64 Id = this.ParentObject.Id;
            // Same routing as Add; the attribute's current Value is what gets written, so callers
            // assign Value before calling this.
            if (Id.Equals(this.ParentObject.FileId))
            {
                AttributeHelper.UpdateAttribute(ParentObject.Id, attribute);
            }
            else
            {
                long objId = H5O.open(this.ParentObject.FileId, this.ParentObject.Path.FullPath, 0);

                if (objId > 0)
                {
                    AttributeHelper.UpdateAttribute(objId, attribute);
                    H5O.close(objId);
                }
            }
        }

        public void Delete(Hdf5Attribute attribute)
        {
            if (ParentObject.Id.Equals(ParentObject.FileId))
            {
                AttributeHelper.DeleteAttribute(ParentObject.Id, attribute.Name);
            }
            else
            {
                long objId = H5O.open(this.ParentObject.FileId, this.ParentObject.Path.FullPath, 0);

                if (objId > 0)
                {
                    AttributeHelper.DeleteAttribute(objId, attribute.Name);
                    H5O.close(objId);
                }
            }
            // The list entry is removed after the HDF5 delete, whichever branch ran.
            this.Remove(attribute);
        }
    }
}
