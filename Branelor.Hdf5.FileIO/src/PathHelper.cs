/*
 * Builds a child path by joining a parent path and a name with the path separator.
 */
using System;

namespace Branelor.Hdf5.FileIO
{
    /// <summary> For appending object path on given path. </summary>
    public static class PathHelper
    {
        /// <returns>New HDF5 path.</returns>
        public static Hdf5Path Append(this Hdf5Path _path, string _childName)
        {
            if (_childName == null) throw new ArgumentNullException("_childName");

            // A null parent or the bare root path gives just the child name. A parent already
            // ending in the separator is joined without adding another; otherwise one separator
            // goes between them.
            if (_path != null && _path.FullPath != Hdf5Path.PathSeparator.ToString())
            {
                string path = _path.FullPath;

                if (path.EndsWith(Hdf5Path.PathSeparator.ToString()))
                    return new Hdf5Path(path + _childName);

                return new Hdf5Path(path + Hdf5Path.PathSeparator + _childName);
            }

            return new Hdf5Path(_childName);
        }
    }
}
