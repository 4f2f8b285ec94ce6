/*
 * Wraps an already opened object ID in an Hdf5Dataset and opens it, so callers receive a dataset
 * ready for use.
 */
using System;
using HDF.PInvoke;

namespace Branelor.Hdf5.FileIO
{
    ///<summary>
    /// Helper class for loading dataset object.
    /// </summary>
    internal static class DatasetHelper
    {
        public static Hdf5Dataset LoadDataset(Int64 fileId, Int64 datasetId, string fullPath)
        {
            var dataset = new Hdf5Dataset(fileId, datasetId, fullPath);
            dataset.Open();
            return dataset;
        }
    }
}
