/*
 * Base for HDF5 items: the native handle, the owning file's handle, and the path inside the file.
 */
using System;

namespace Branelor.Hdf5.FileIO
{
    public abstract class Hdf5Object
    {
        internal Int64 Id { get; set; }
        internal Int64 FileId { get; set; }
        internal Hdf5Path Path { get; set; }

        protected Hdf5Object() { }
    }
}
