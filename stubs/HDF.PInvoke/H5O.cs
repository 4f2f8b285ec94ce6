/*
 * Stand-in for HDF.PInvoke's H5O class (objects), which can't be had here;
 * DllImports against Debian's libhdf5_serial.so.103 (HDF5 1.10, hid_t 64-bit).
 */
using System.Runtime.InteropServices;

using hid_t = System.Int64;
using herr_t = System.Int32;

namespace HDF.PInvoke
{
    public sealed class H5O
    {
        public enum type_t
        {
            UNKNOWN = -1,
            GROUP = 0,
            DATASET = 1,
            NAMED_DATATYPE = 2,
            NTYPES = 3
        }

        /// <summary>
        /// H5O_info_t of HDF5 1.10 (the v1 layout, 160 bytes on x86-64); only the fields read here are named.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Size = 160)]
        public struct info_t
        {
            [FieldOffset(16)]
            public type_t type;
        }

        [DllImport(Constants.DLLFileName, EntryPoint = "H5Oopen", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern hid_t open(hid_t loc_id, string name, hid_t lapl_id = H5P.DEFAULT);

        [DllImport(Constants.DLLFileName, EntryPoint = "H5Oclose", CallingConvention = CallingConvention.Cdecl)]
        public static extern herr_t close(hid_t object_id);

        [DllImport(Constants.DLLFileName, EntryPoint = "H5Oget_info_by_name1", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern herr_t get_info_by_name(hid_t loc_id, string name, ref info_t oinfo, hid_t lapl_id = H5P.DEFAULT);
    }
}
