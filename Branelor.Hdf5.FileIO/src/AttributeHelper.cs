/*
 * Reads, writes and deletes scalar HDF5 attributes through the HDF.PInvoke bindings, and keeps an
 * object's Hdf5Attributes list in step. LoadAttributes collects all attribute names first and then
 * reads each value. Writing maps the value's runtime type to a native HDF5 type, or handles a
 * string through a pointer to an unmanaged ANSI copy. Reading maps the stored class, size and sign
 * back to a .NET type. Updating deletes the attribute and writes it again.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using HDF.PInvoke;

namespace Branelor.Hdf5.FileIO
{
    ///<summary>
    /// Helper class for attributes. Attributes are scalar; a value is read back boxed as the .NET
    /// type it was written with.
    /// </summary>
    internal static class AttributeHelper
    {
        public static void LoadAttributes(Hdf5Attributes attributes)
        {
            // The list is cleared even when the object turns out not to exist in the file yet.
            attributes.Clear();
            Hdf5Object parent = attributes.ParentObject;
            long objId = parent.Id;

            // The file itself is used through its own handle. Any other object is opened again by
            // its full path and closed at the end.
            if (!parent.Id.Equals(parent.FileId))
            {
                // The object may not have been created yet (e.g. a dataset before Initialize).
                if (H5L.exists(parent.FileId, parent.Path.FullPath) <= 0)
                {
                    return;
                }
                objId = H5O.open(parent.FileId, parent.Path.FullPath);
            }

            List<string> names = new List<string>();
            ulong n = 0;
            // The callback only collects names and returns 0 so that iteration continues. Values
            // are read after iteration ends.
            H5A.operator_t cb = delegate(long _locationId, IntPtr _namePtr, ref H5A.info_t _info, IntPtr _data)
            {
                names.Add(Marshal.PtrToStringAnsi(_namePtr));
                return 0;
            };
            H5A.iterate(objId, H5.index_t.NAME, H5.iter_order_t.NATIVE, ref n, cb, IntPtr.Zero);

            foreach (string name in names)
            {
                attributes.Add(new Hdf5Attribute() { Name = name, Value = ReadAttribute(objId, name) });
            }

            if (objId != parent.Id)
            {
                H5O.close(objId);
            }
        }

        public static Hdf5Attribute CreateAttributeAddToList<T>(long objId, Hdf5Attributes attributes, string name, T value)
        {
            WriteAttribute(objId, name, value);
            Hdf5Attribute attribute = new Hdf5Attribute() { Name = name, Value = value };
            attributes.Add(attribute);
            return attribute;
        }

        /// <summary>
        /// The attribute is deleted first because HDF5 does not create an attribute whose name
        /// already exists.
        /// </summary>
        public static void UpdateAttribute(long objId, Hdf5Attribute attribute)
        {
            DeleteAttribute(objId, attribute.Name);
            WriteAttribute(objId, attribute.Name, attribute.Value);
        }

        public static void DeleteAttribute(long objId, string name)
        {
            if (H5A.exists(objId, name) > 0)
            {
                H5A.delete(objId, name);
            }
        }

        private static void WriteAttribute(long objId, string name, object value)
        {
            string text = value as string;
            // Unsupported types throw here, before any HDF5 object is created. A null value fails
            // at GetType.
            long typeId = text != null ? TypeHelper.CreateStringType() : GetNativeType(value.GetType());
            long spaceId = H5S.create(H5S.class_t.SCALAR);
            long attributeId = H5A.create(objId, name, typeId, spaceId);

            Array buffer;
            if (text != null)
            {
                // The string attribute is written as a pointer to an unmanaged ANSI copy of the
                // text.
                buffer = new IntPtr[] { Marshal.StringToHGlobalAnsi(text) };
            }
            else
            {
                buffer = Array.CreateInstance(value.GetType(), 1);
                buffer.SetValue(value, 0);
            }

            // The buffer is pinned so that its address stays fixed while the native write runs.
            GCHandle handle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            H5A.write(attributeId, typeId, handle.AddrOfPinnedObject());
            handle.Free();

            // Only the string copy and the string type are released here. Native types such as
            // H5T.NATIVE_INT32 are library constants.
            if (text != null)
            {
                Marshal.FreeHGlobal((IntPtr)buffer.GetValue(0));
                H5T.close(typeId);
            }
            H5A.close(attributeId);
            H5S.close(spaceId);
        }

        private static object ReadAttribute(long objId, string name)
        {
            long attributeId = H5A.open(objId, name);
            long fileTypeId = H5A.get_type(attributeId);
            long typeId = H5T.get_native_type(fileTypeId, H5T.direction_t.DEFAULT);
            bool isString = H5T.get_class(typeId) == H5T.class_t.STRING;

            Array buffer = isString ? new IntPtr[1] : Array.CreateInstance(GetDotNetType(typeId), 1);
            GCHandle handle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            // For a string, the library stores a pointer to memory it allocated in the one-element
            // buffer.
            H5A.read(attributeId, typeId, handle.AddrOfPinnedObject());
            handle.Free();

            object value = buffer.GetValue(0);
            if (isString)
            {
                value = Marshal.PtrToStringAnsi((IntPtr)buffer.GetValue(0));
                // The copied text no longer needs the native buffer, so it is returned to HDF5's
                // allocator.
                H5.free_memory((IntPtr)buffer.GetValue(0));
            }

            H5T.close(typeId);
            H5T.close(fileTypeId);
            H5A.close(attributeId);
            return value;
        }

        private static long GetNativeType(Type type)
        {
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.SByte: return H5T.NATIVE_INT8;
                case TypeCode.Byte: return H5T.NATIVE_UINT8;
                case TypeCode.Int16: return H5T.NATIVE_INT16;
                case TypeCode.UInt16: return H5T.NATIVE_UINT16;
                case TypeCode.Int32: return H5T.NATIVE_INT32;
                case TypeCode.UInt32: return H5T.NATIVE_UINT32;
                case TypeCode.Int64: return H5T.NATIVE_INT64;
                case TypeCode.UInt64: return H5T.NATIVE_UINT64;
                case TypeCode.Single: return H5T.NATIVE_FLOAT;
                case TypeCode.Double: return H5T.NATIVE_DOUBLE;
            }
            throw new Hdf5UnsupportedDataTypeException();
        }

        private static Type GetDotNetType(long typeId)
        {
            // Maps the native type back to a .NET type. A 4-byte signed integer becomes int, so a
            // value written as int reads back as int.
            int size = (int)H5T.get_size(typeId);

            if (H5T.get_class(typeId) == H5T.class_t.FLOAT)
            {
                // Floats of any size other than 4 are read as double.
                return size == 4 ? typeof(float) : typeof(double);
            }

            if (H5T.get_class(typeId) == H5T.class_t.INTEGER)
            {
                bool signed = H5T.get_sign(typeId) == H5T.sign_t.SGN;

                if (size == 1) return signed ? typeof(sbyte) : typeof(byte);
                if (size == 2) return signed ? typeof(short) : typeof(ushort);
                if (size == 4) return signed ? typeof(int) : typeof(uint);
                if (size == 8) return signed ? typeof(long) : typeof(ulong);
            }
            throw new Hdf5UnsupportedDataTypeException();
        }
    }
}
