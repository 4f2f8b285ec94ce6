/*
 * Stand-in for HDF.PInvoke's H5P class (property lists), which can't be had here;
 * DllImports against Debian's libhdf5_serial.so.103 (HDF5 1.10, hid_t 64-bit). The class ids are
 * the library's H5P_CLS_*_ID_g globals.
 */
using System.Runtime.InteropServices;

using hid_t = System.Int64;
using herr_t = System.Int32;
using hsize_t = System.UInt64;

namespace HDF.PInvoke
{
    /// <summary>
    /// Only three property-list class ids and these calls are declared here. HDF.PInvoke's H5P also
    /// exposes the other class ids and H5P calls, such as H5Pget_class and H5Pset_fill_value.
    /// </summary>
    public sealed class H5P
    {
        public const hid_t DEFAULT = 0;

        public static hid_t FILE_ACCESS { get { return NativeGlobals.GetHid("H5P_CLS_FILE_ACCESS_ID_g"); } }

        public static hid_t DATASET_CREATE { get { return NativeGlobals.GetHid("H5P_CLS_DATASET_CREATE_ID_g"); } }

        public static hid_t LINK_CREATE { get { return NativeGlobals.GetHid("H5P_CLS_LINK_CREATE_ID_g"); } }

        [DllImport(Constants.DLLFileName, EntryPoint = "H5Pcreate", CallingConvention = CallingConvention.Cdecl)]
        public static extern hid_t create(hid_t cls_id);

        [DllImport(Constants.DLLFileName, EntryPoint = "H5Pclose", CallingConvention = CallingConvention.Cdecl)]
        public static extern herr_t close(hid_t plist);

        [DllImport(Constants.DLLFileName, EntryPoint = "H5Pset_chunk", CallingConvention = CallingConvention.Cdecl)]
        public static extern herr_t set_chunk(hid_t plist_id, int ndims, hsize_t[] dim);

        [DllImport(Constants.DLLFileName, EntryPoint = "H5Pget_chunk", CallingConvention = CallingConvention.Cdecl)]
        public static extern int get_chunk(hid_t plist_id, int max_ndims, [Out] hsize_t[] dims);

        [DllImport(Constants.DLLFileName, EntryPoint = "H5Pset_shuffle", CallingConvention = CallingConvention.Cdecl)]
        public static extern herr_t set_shuffle(hid_t plist_id);

        [DllImport(Constants.DLLFileName, EntryPoint = "H5Pset_deflate", CallingConvention = CallingConvention.Cdecl)]
        public static extern herr_t set_deflate(hid_t plist_id, uint level);

        [DllImport(Constants.DLLFileName, EntryPoint = "H5Pget_layout", CallingConvention = CallingConvention.Cdecl)]
        public static extern H5D.layout_t get_layout(hid_t plist_id);

        [DllImport(Constants.DLLFileName, EntryPoint = "H5Pset_elink_file_cache_size", CallingConvention = CallingConvention.Cdecl)]
        public static extern herr_t set_elink_file_cache_size(hid_t fapl_id, uint efc_size);

        [DllImport(Constants.DLLFileName, EntryPoint = "H5Pset_char_encoding", CallingConvention = CallingConvention.Cdecl)]
        public static extern herr_t set_char_encoding(hid_t plist_id, H5T.cset_t encoding);
    }
}
