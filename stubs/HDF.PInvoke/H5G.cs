/*
 * Stand-in for HDF.PInvoke's H5G class (groups), which can't be had here;
 * DllImports against Debian's libhdf5_serial.so.103 (HDF5 1.10, hid_t 64-bit).
 */
using System.Runtime.InteropServices;

using hid_t = System.Int64;
using herr_t = System.Int32;

namespace HDF.PInvoke
{
    /// <summary>
    /// Only group create, open and close are declared here. HDF.PInvoke's H5G also wraps calls such
    /// as H5Gget_info.
    /// </summary>
    public sealed class H5G
    {
        [DllImport(Constants.DLLFileName, EntryPoint = "H5Gcreate2", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern hid_t create(hid_t loc_id, string name, hid_t lcpl_id = H5P.DEFAULT, hid_t gcpl_id = H5P.DEFAULT, hid_t gapl_id = H5P.DEFAULT);

        [DllImport(Constants.DLLFileName, EntryPoint = "H5Gopen2", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern hid_t open(hid_t loc_id, string name, hid_t gapl_id = H5P.DEFAULT);

        [DllImport(Constants.DLLFileName, EntryPoint = "H5Gclose", CallingConvention = CallingConvention.Cdecl)]
        public static extern herr_t close(hid_t group_id);
    }
}
