/*
 * Stand-in for HDF.PInvoke's H5F class (files), which can't be had here;
 * DllImports against Debian's libhdf5_serial.so.103 (HDF5 1.10, hid_t 64-bit).
 */
using System;
using System.Runtime.InteropServices;

using hid_t = System.Int64;
using herr_t = System.Int32;

namespace HDF.PInvoke
{
    public sealed class H5F
    {
        /// <summary>
        /// Only these access and object flags are defined here. HDF5 also defines others, such as
        /// the SWMR access flags.
        /// </summary>
        public const uint ACC_RDONLY = 0x0000u;
        public const uint ACC_RDWR = 0x0001u;
        public const uint ACC_TRUNC = 0x0002u;
        public const uint ACC_EXCL = 0x0004u;

        public const uint OBJ_FILE = 0x0001u;
        public const uint OBJ_DATASET = 0x0002u;
        public const uint OBJ_GROUP = 0x0004u;
        public const uint OBJ_DATATYPE = 0x0008u;
        public const uint OBJ_ATTR = 0x0010u;
        public const uint OBJ_ALL = OBJ_FILE | OBJ_DATASET | OBJ_GROUP | OBJ_DATATYPE | OBJ_ATTR;

        public enum scope_t
        {
            LOCAL = 0,
            GLOBAL = 1
        }

        [DllImport(Constants.DLLFileName, EntryPoint = "H5Fcreate", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern hid_t create(string filename, uint flags, hid_t create_plist = H5P.DEFAULT, hid_t access_plist = H5P.DEFAULT);

        [DllImport(Constants.DLLFileName, EntryPoint = "H5Fopen", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern hid_t open(string filename, uint flags, hid_t plist = H5P.DEFAULT);

        [DllImport(Constants.DLLFileName, EntryPoint = "H5Fclose", CallingConvention = CallingConvention.Cdecl)]
        public static extern herr_t close(hid_t file_id);

        [DllImport(Constants.DLLFileName, EntryPoint = "H5Fflush", CallingConvention = CallingConvention.Cdecl)]
        public static extern herr_t flush(hid_t object_id, scope_t scope);

        [DllImport(Constants.DLLFileName, EntryPoint = "H5Fget_obj_count", CallingConvention = CallingConvention.Cdecl)]
        public static extern nint get_obj_count(hid_t file_id, uint types);

        [DllImport(Constants.DLLFileName, EntryPoint = "H5Fget_obj_ids", CallingConvention = CallingConvention.Cdecl)]
        public static extern nint get_obj_ids(hid_t file_id, uint types, nint max_objs, IntPtr obj_id_list);

        [DllImport(Constants.DLLFileName, EntryPoint = "H5Fclear_elink_file_cache", CallingConvention = CallingConvention.Cdecl)]
        public static extern herr_t clear_elink_file_cache(hid_t file_id);
    }
}
