/*
 * Describes one HDF5 data type: its class, native id, type, size and byte order, plus member types
 * and a member name for compound types. The constructor sets every field to -1, Undefined, None or
 * empty, so an unfilled descriptor can be told apart.
 */
using System.Collections.Generic;
using Branelor.DataStream;

namespace Branelor.Hdf5.FileIO
{
    public class Hdf5DataType
    {
        internal long Id {get; set; }

        public enRawDataTypeClass Class { get; set; }

        internal long NativeTypeId { get; set; }

        public enRawDataType Type { get; set; }

        public int Size { get; set; }

        public Hdf5ByteOrder ByteOrder { get; set; }

        public List<Hdf5DataType> CompoundTypes { get; set; }
        public string CompoundMemberName { get; set; }


        public Hdf5DataType()
        {
            Id = -1;
            this.Class = enRawDataTypeClass.Undefined;
            this.NativeTypeId = -1;
            this.Type = enRawDataType.Undefined;
            this.Size = -1;
            this.ByteOrder = Hdf5ByteOrder.None;
            this.CompoundTypes = new List<Hdf5DataType>();
            this.CompoundMemberName = "";
        }
    }
}
