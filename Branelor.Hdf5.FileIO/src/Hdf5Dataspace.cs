/*
 * Mirrors a dataset's dataspace. Update fetches a new space handle with its rank and its current
 * and maximum extents, and Close releases that handle, so Update must follow any Close before the
 * values are used again. Until Update runs, Id and Rank are -1. Items multiplies the extents for
 * rank 1 to 3 and throws otherwise.
 */
using System;
using HDF.PInvoke;

namespace Branelor.Hdf5.FileIO
{
    public class Hdf5Dataspace
    {
        public Hdf5Dataspace()
        {
            Id = -1;
            Rank = -1;
        }

        internal long Id { get; private set; }

        public int Rank { get; private set; }

        public ulong[] Dims { get; private set; }

        public ulong[] MaxDims { get; private set; }

        public ulong Items
        {
            get
            {
                if (Dims.Length == 1)
                    return Dims[0];
                else if (Dims.Length == 2)
                    return (Dims[0] * Dims[1]);
                else if (Dims.Length == 3)
                    return (Dims[0] * Dims[1] * Dims[2]);

                throw new Exception();
            }
        }

        internal void Update(long datasetId)
        {
            this.Id = H5D.get_space(datasetId);
            Rank = H5S.get_simple_extent_ndims(Id);
            Dims = new ulong[Rank];
            MaxDims = new ulong[Rank];
            H5S.get_simple_extent_dims(Id, Dims, MaxDims);
        }

        internal void Close()
        {
            H5S.close(Id);
        }
    }
}
