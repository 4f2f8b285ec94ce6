/*
 * Stand-in for HDF.PInvoke's H5T class (datatypes), which can't be had here;
 * DllImports against Debian's libhdf5_serial.so.103 (HDF5 1.10, hid_t 64-bit). The predefined
 * types are the library's H5T_*_g globals.
 */
using System;
using System.Runtime.InteropServices;

using hid_t = System.Int64;
using herr_t = System.Int32;
using size_t = System.IntPtr;

namespace HDF.PInvoke
{
    public sealed class H5T
    {
        public static readonly size_t VARIABLE = new IntPtr(-1);

        public enum class_t
        {
            NO_CLASS = -1,
            INTEGER = 0,
            FLOAT = 1,
            TIME = 2,
            STRING = 3,
            BITFIELD = 4,
            OPAQUE = 5,
            COMPOUND = 6,
            REFERENCE = 7,
            ENUM = 8,
            VLEN = 9,
            ARRAY = 10,
            NCLASSES
        }

        public enum cset_t
        {
            ERROR = -1,
            ASCII = 0,
            UTF8 = 1
        }

        public enum sign_t
        {
            ERROR = -1,
            NONE = 0,
            SGN = 1,
            NSGN = 2
        }

        public enum direction_t
        {
            DEFAULT = 0,
            ASCEND = 1,
            DESCEND = 2
        }

        public static hid_t NATIVE_INT8 { get { return NativeGlobals.GetHid("H5T_NATIVE_INT8_g"); } }
        public static hid_t NATIVE_UINT8 { get { return NativeGlobals.GetHid("H5T_NATIVE_UINT8_g"); } }
        public static hid_t NATIVE_INT16 { get { return NativeGlobals.GetHid("H5T_NATIVE_INT16_g"); } }
        public static hid_t NATIVE_UINT16 { get { return NativeGlobals.GetHid("H5T_NATIVE_UINT16_g"); } }
        public static hid_t NATIVE_INT32 { get { return NativeGlobals.GetHid("H5T_NATIVE_INT32_g"); } }
        public static hid_t NATIVE_UINT32 { get { return NativeGlobals.GetHid("H5T_NATIVE_UINT32_g"); } }
        public static hid_t NATIVE_INT64 { get { return NativeGlobals.GetHid("H5T_NATIVE_INT64_g"); } }
        public static hid_t NATIVE_UINT64 { get { return NativeGlobals.GetHid("H5T_NATIVE_UINT64_g"); } }
        public static hid_t NATIVE_FLOAT { get { return NativeGlobals.GetHid("H5T_NATIVE_FLOAT_g"); } }
        public static hid_t NATIVE_DOUBLE { get { return NativeGlobals.GetHid("H5T_NATIVE_DOUBLE_g"); } }
        public static hid_t C_S1 { get { return NativeGlobals.GetHid("H5T_C_S1_g"); } }

        [DllImport(Constants.DLLFileName, EntryPoint = "H5Tcopy", CallingConvention = CallingConvention.Cdecl)]
        public static extern hid_t copy(hid_t type_id);

        [DllImport(Constants.DLLFileName, EntryPoint = "H5Tclose", CallingConvention = CallingConvention.Cdecl)]
        public static extern herr_t close(hid_t type_id);

        [DllImport(Constants.DLLFileName, EntryPoint = "H5Tcreate", CallingConvention = CallingConvention.Cdecl)]
        public static extern hid_t create(class_t type, size_t size);

        [DllImport(Constants.DLLFileName, EntryPoint = "H5Tinsert", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern herr_t insert(hid_t parent_id, string name, size_t offset, hid_t member_id);

        [DllImport(Constants.DLLFileName, EntryPoint = "H5Tset_size", CallingConvention = CallingConvention.Cdecl)]
        public static extern herr_t set_size(hid_t type_id, size_t size);

        [DllImport(Constants.DLLFileName, EntryPoint = "H5Tset_cset", CallingConvention = CallingConvention.Cdecl)]
        public static extern herr_t set_cset(hid_t type_id, cset_t cset);

        [DllImport(Constants.DLLFileName, EntryPoint = "H5Tget_class", CallingConvention = CallingConvention.Cdecl)]
        public static extern class_t get_class(hid_t type_id);

        [DllImport(Constants.DLLFileName, EntryPoint = "H5Tget_size", CallingConvention = CallingConvention.Cdecl)]
        public static extern size_t get_size(hid_t type_id);

        [DllImport(Constants.DLLFileName, EntryPoint = "H5Tget_sign", CallingConvention = CallingConvention.Cdecl)]
        public static extern sign_t get_sign(hid_t type_id);

        [DllImport(Constants.DLLFileName, EntryPoint = "H5Tget_native_type", CallingConvention = CallingConvention.Cdecl)]
        public static extern hid_t get_native_type(hid_t type_id, direction_t direction);

        [DllImport(Constants.DLLFileName, EntryPoint = "H5Tget_nmembers", CallingConvention = CallingConvention.Cdecl)]
        public static extern int get_nmembers(hid_t type_id);

        [DllImport(Constants.DLLFileName, EntryPoint = "H5Tget_member_name", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr get_member_name(hid_t type_id, uint membno);

        [DllImport(Constants.DLLFileName, EntryPoint = "H5Tget_member_type", CallingConvention = CallingConvention.Cdecl)]
        public static extern hid_t get_member_type(hid_t type_id, uint membno);
    }
}
