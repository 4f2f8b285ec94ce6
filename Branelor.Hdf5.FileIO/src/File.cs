/*
 * Flushes buffered HDF5 data for a file ID to disk; global scope flushes the whole virtual file,
 * including any mounted files, not only the file the ID names.
 */
using HDF.PInvoke;
using Branelor.DataStream;
using System;
using System.IO;

namespace Branelor.Hdf5.FileIO
{
    ///<summary>
    /// File helper class https://portal.hdfgroup.org/display/HDF5/H5F_FLUSH
    /// </summary>
    public static class FileHelper
    {

        /// <summary>
        /// https://portal.hdfgroup.org/display/HDF5/H5F_FLUSH
        /// </summary>
        /// <param name="_fileId"></param>
        public static void FlushToFile(Int64 _fileId)
        {

            H5F.flush(_fileId, H5F.scope_t.GLOBAL);
        }
    }
}
