/*
 * Stand-in for HDF.PInvoke's H5L class (links), which can't be had here;
 * DllImports against Debian's libhdf5_serial.so.103 (HDF5 1.10, hid_t 64-bit).
 */
using System;
using System.Runtime.InteropServices;

using hid_t = System.Int64;
using herr_t = System.Int32;
using htri_t = System.Int32;
using hsize_t = System.UInt64;
using size_t = System.IntPtr;

namespace HDF.PInvoke
{
    /// <summary>
    /// Only these link calls are declared here. HDF.PInvoke's H5L also wraps the other H5L calls,
    /// such as H5Lcreate_hard, H5Lcreate_soft and H5Lmove.
    /// </summary>
    public sealed class H5L
    {
        public enum type_t
        {
            ERROR = -1,
            HARD = 0,
            SOFT = 1,
            EXTERNAL = 64,
            MAX = 255
        }

        /// <summary>
        /// H5L_info_t (32 bytes on x86-64).
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct info_t
        {
            public type_t type;
            public uint corder_valid;
            public long corder;
            public H5T.cset_t cset;
            public union_t u;
        }

        [StructLayout(LayoutKind.Explicit)]
        public struct union_t
        {
            [FieldOffset(0)]
            public ulong address;
            [FieldOffset(0)]
            public size_t val_size;
        }

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate herr_t iterate_t(hid_t group, IntPtr name, ref info_t info, IntPtr op_data);

        [DllImport(Constants.DLLFileName, EntryPoint = "H5Lexists", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern htri_t exists(hid_t loc_id, string name, hid_t lapl_id = H5P.DEFAULT);

        [DllImport(Constants.DLLFileName, EntryPoint = "H5Ldelete", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern herr_t delete(hid_t loc_id, string name, hid_t lapl_id = H5P.DEFAULT);

        [DllImport(Constants.DLLFileName, EntryPoint = "H5Lcreate_external", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern herr_t create_external(string file_name, string obj_name, hid_t link_loc_id, string link_name, hid_t lcpl_id = H5P.DEFAULT, hid_t lapl_id = H5P.DEFAULT);

        [DllImport(Constants.DLLFileName, EntryPoint = "H5Lget_info", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern herr_t get_info(hid_t loc_id, string name, ref info_t linfo, hid_t lapl_id = H5P.DEFAULT);

        [DllImport(Constants.DLLFileName, EntryPoint = "H5Lget_val", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern herr_t get_val(hid_t loc_id, string name, IntPtr buf, size_t size, hid_t lapl_id = H5P.DEFAULT);

        [DllImport(Constants.DLLFileName, EntryPoint = "H5Literate", CallingConvention = CallingConvention.Cdecl)]
        public static extern herr_t iterate(hid_t grp_id, H5.index_t idx_type, H5.iter_order_t order, ref hsize_t idx, iterate_t op, IntPtr op_data);
    }
}
