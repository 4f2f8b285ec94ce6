/*
 * Maps the program's raw data type enum to HDF5 native type ids and builds compound types whose
 * members sit back to back with no padding. CreateMemoryType turns a list of (name, enum) pairs
 * into such a compound. GetDataTypeFromDataset reads the type a dataset is stored with and
 * rebuilds it as a packed in-memory type, member by member and recursively for nested compounds,
 * then returns that type with its byte size.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Branelor.DataStream;
using HDF.PInvoke;

namespace Branelor.Hdf5.FileIO
{
    ///<summary>
    /// Helper class for HDF5 datatypes. Compound types are packed, so that they match the byte
    /// layouts the ToArray methods write (strings are stored as pointers to variable-length strings).
    /// </summary>
    internal static class TypeHelper
    {
        /// <summary>
        /// Numeric cases return the library's predefined native type ids, but String builds a new
        /// variable-length UTF-8 string type on each call; any other enum value throws.
        /// </summary>
        public static long GetNativeType(enRawDataType dataType)
        {
            if (dataType == enRawDataType.SByte) return H5T.NATIVE_INT8;
            else if (dataType == enRawDataType.Byte) return H5T.NATIVE_UINT8;
            else if (dataType == enRawDataType.Short) return H5T.NATIVE_INT16;
            else if (dataType == enRawDataType.UShort) return H5T.NATIVE_UINT16;
            else if (dataType == enRawDataType.Int) return H5T.NATIVE_INT32;
            else if (dataType == enRawDataType.UInt) return H5T.NATIVE_UINT32;
            else if (dataType == enRawDataType.Long) return H5T.NATIVE_INT64;
            else if (dataType == enRawDataType.ULong) return H5T.NATIVE_UINT64;
            else if (dataType == enRawDataType.Single) return H5T.NATIVE_FLOAT;
            else if (dataType == enRawDataType.Double) return H5T.NATIVE_DOUBLE;
            else if (dataType == enRawDataType.String) return CreateStringType();

            throw new Hdf5UnsupportedDataTypeException();
        }

        public static long CreateMemoryType(List<Tuple<string, enRawDataType>> dataTypes)
        {
            List<Tuple<string, long>> members = new List<Tuple<string, long>>();

            foreach (Tuple<string, enRawDataType> dataType in dataTypes)
            {
                // The order of the input list sets the order of the fields and so their offsets in
                // the packed compound.
                members.Add(new Tuple<string, long>(dataType.Item1, GetNativeType(dataType.Item2)));
            }

            return CreatePackedCompound(members);
        }

        public static Hdf5DataType GetDataTypeFromDataset(long datasetId)
        {
            long fileTypeId = H5D.get_type(datasetId);
            Hdf5DataType dataType = new Hdf5DataType();
            // The file type only describes the stored layout; the memory type built from it is
            // what the returned Id refers to, so the file type can be closed right after.
            dataType.Id = GetMemoryType(fileTypeId);
            dataType.Size = (int)H5T.get_size(dataType.Id);
            H5T.close(fileTypeId);
            return dataType;
        }

        internal static long CreateStringType()
        {
            long typeId = H5T.copy(H5T.C_S1);
            // VARIABLE makes each element a pointer to a separately stored string rather than a
            // fixed run of characters, which is the layout the class summary describes.
            H5T.set_size(typeId, H5T.VARIABLE);
            H5T.set_cset(typeId, H5T.cset_t.UTF8);
            return typeId;
        }

        private static long GetMemoryType(long fileTypeId)
        {
            // Only compounds are rebuilt by hand; any other class is mapped to its native
            // counterpart directly.
            if (H5T.get_class(fileTypeId) != H5T.class_t.COMPOUND)
            {
                return H5T.get_native_type(fileTypeId, H5T.direction_t.DEFAULT);
            }

            List<Tuple<string, long>> members = new List<Tuple<string, long>>();
            int count = H5T.get_nmembers(fileTypeId);

            for (uint i = 0; i < count; i++)
            {
                IntPtr namePtr = H5T.get_member_name(fileTypeId, i);
                long memberTypeId = H5T.get_member_type(fileTypeId, i);
                // The recursive call handles compound members that are themselves compounds; the
                // member type and the name buffer are released once the name has been read into a
                // managed string and the memory type built.
                members.Add(new Tuple<string, long>(Marshal.PtrToStringAnsi(namePtr), GetMemoryType(memberTypeId)));
                H5T.close(memberTypeId);
                H5.free_memory(namePtr);
            }

            return CreatePackedCompound(members);
        }

        /// <summary>
        /// Packing rule: the total size is the sum of the member sizes and each offset is the sum
        /// of the sizes before it, e.g. an int32 then a double gives 12 bytes with offsets 0 and 4,
        /// where an aligned C struct would take 16.
        /// </summary>
        private static long CreatePackedCompound(List<Tuple<string, long>> members)
        {
            long size = 0;

            foreach (Tuple<string, long> member in members)
            {
                size += (long)H5T.get_size(member.Item2);
            }

            long typeId = H5T.create(H5T.class_t.COMPOUND, new IntPtr(size));
            long offset = 0;

            foreach (Tuple<string, long> member in members)
            {
                H5T.insert(typeId, member.Item1, new IntPtr(offset), member.Item2);
                offset += (long)H5T.get_size(member.Item2);
            }

            return typeId;
        }
    }
}
