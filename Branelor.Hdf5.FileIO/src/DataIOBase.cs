/*
 * Shared base for data blocks that each wrap one HDF5 dataset. A derived class either creates the
 * dataset through CreateDataset or receives an existing one through SetDataset, and every property
 * and method then works on that dataset.
 */
using System;

namespace Branelor.Hdf5.FileIO
{
    /// <summary>
    /// Base class for data block objects.
    /// </summary>
    public abstract class DataIOBase
    {
        #region Members
        /// <summary>
        /// HDF5 dataset to access this DataBlock.
        /// </summary>
        protected Hdf5Dataset dataset;
        protected Identifier identifier;
        /// <summary>
        /// Running start and end times for chunk-wise reading in derived classes; they are separate
        /// from the From and To properties, which belong to the dataset.
        /// </summary>
        protected long from;
        protected long to;

        #endregion

        #region Properties
        public int Version { get; protected set; }
        /// <summary>
        /// Starting point in time for this data block.
        /// </summary>
        public long From
        {
            // Each property throws NullReferenceException until a dataset has been created or set.
            get
            {
                if (dataset != null)
                {
                    return dataset.From;
                }
                else { throw new NullReferenceException(); }
            }
            set
            {
                if (dataset != null)
                {
                    dataset.From = value;
                }
                else { throw new NullReferenceException(); }
            }
        }
        /// <summary>
        /// End point in time for this data block.
        /// </summary>
        public long To
        {
            get
            {
                if (dataset != null)
                {
                    return dataset.To;
                }
                else { throw new NullReferenceException(); }
            }
            set
            {
                if (dataset != null)
                {
                    dataset.To = value;
                } else { throw new NullReferenceException(); }
            }
        }
        /// <summary>
        /// Data block size in bytes.
        /// </summary>
        public long Size
        {
            get
            {
                if (dataset != null)
                {
                    // Bytes are items times element size: 169000 items of 2-byte elements give
                    // 338000 bytes, with both values cast to long before they are multiplied.
                    return (long)dataset.FileSpace.Items * (long)dataset.DataType.Size;
                }
                else { throw new NullReferenceException(); }
            }
        }
        /// <summary>
        /// Count of items inside this data block.
        /// </summary>
        public long Items
        {
            get
            {
                if (dataset != null)
                {
                    return (long)dataset.FileSpace.Items;
                }
                else { throw new NullReferenceException(); }
            }
        }
        #endregion

        /// <summary>
        /// Constructor for data block objects.
        /// </summary>
        public DataIOBase()
        {
            Version = 1;
        }

        /// <summary>
        /// Set the dataset for this block.
        /// </summary>
        /// <param name="dataset">HDF5 dataset object.</param>
        internal void SetDataset(Hdf5Dataset dataset)
        {
            this.dataset = dataset;
        }

        /// <summary>
        /// Close this data block.
        /// </summary>
        internal virtual void Close()
        {
            // A dataset is required here; closing before CreateDataset or SetDataset throws
            // NullReferenceException.
            dataset.Close();
        }

        /// <summary>
        /// Set file pointer to first chunk for reading.
        /// </summary>
        internal void SetFilePosToFirstChunk()
        {
            // Resets the dataset's chunk cursor; call it before the first ReadNextChunk of a
            // sequential read.
            dataset.InitReadNextChunk();
        }

        /// <summary>
        /// Each derived block defines its own shape, chunking and tags when it adds its dataset to
        /// the group.
        /// </summary>
        internal abstract void CreateDataset(Hdf5Group group, string name, System.Collections.Generic.Dictionary<Filter.TypeId, Filter> filterPipeline);
    }
}
