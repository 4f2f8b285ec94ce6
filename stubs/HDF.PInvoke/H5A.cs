/*
 * Stand-in for HDF.PInvoke's H5A class (attributes), which can't be had here;
 * DllImports against Debian's libhdf5_serial.so.103 (HDF5 1.10, hid_t 64-bit).
 */
using System;
using System.Runtime.InteropServices;

using hid_t = System.Int64;
using herr_t = System.Int32;
using htri_t = System.Int32;
using hsize_t = System.UInt64;

namespace HDF.PInvoke
{
    /// <summary>
    /// Only these attribute calls are declared here. HDF.PInvoke's H5A also wraps the other H5A
    /// calls, such as H5Aget_name and H5Aget_space.
    /// </summary>
    public sealed class H5A
    {
        /// <summary>
        /// H5A_info_t (24 bytes on x86-64).
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct info_t
        {
            public uint corder_valid;
            public uint corder;
            public H5T.cset_t cset;
            public hsize_t data_size;
        }

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate herr_t operator_t(hid_t location_id, IntPtr attr_name, ref info_t ainfo, IntPtr op_data);

        [DllImport(Constants.DLLFileName, EntryPoint = "H5Acreate2", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern hid_t create(hid_t loc_id, string attr_name, hid_t type_id, hid_t space_id, hid_t acpl_id = H5P.DEFAULT, hid_t aapl_id = H5P.DEFAULT);

        [DllImport(Constants.DLLFileName, EntryPoint = "H5Aopen", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern hid_t open(hid_t obj_id, string attr_name, hid_t aapl_id = H5P.DEFAULT);

        [DllImport(Constants.DLLFileName, EntryPoint = "H5Aexists", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern htri_t exists(hid_t obj_id, string attr_name);

        [DllImport(Constants.DLLFileName, EntryPoint = "H5Adelete", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern herr_t delete(hid_t loc_id, string name);

        [DllImport(Constants.DLLFileName, EntryPoint = "H5Aclose", CallingConvention = CallingConvention.Cdecl)]
        public static extern herr_t close(hid_t attr_id);

        [DllImport(Constants.DLLFileName, EntryPoint = "H5Aget_type", CallingConvention = CallingConvention.Cdecl)]
        public static extern hid_t get_type(hid_t attr_id);

        [DllImport(Constants.DLLFileName, EntryPoint = "H5Aread", CallingConvention = CallingConvention.Cdecl)]
        public static extern herr_t read(hid_t attr_id, hid_t type_id, IntPtr buf);

        [DllImport(Constants.DLLFileName, EntryPoint = "H5Awrite", CallingConvention = CallingConvention.Cdecl)]
        public static extern herr_t write(hid_t attr_id, hid_t mem_type_id, IntPtr buf);

        [DllImport(Constants.DLLFileName, EntryPoint = "H5Aiterate2", CallingConvention = CallingConvention.Cdecl)]
        public static extern herr_t iterate(hid_t obj_id, H5.index_t idx_type, H5.iter_order_t order, ref hsize_t n, operator_t op, IntPtr op_data);
    }
}
