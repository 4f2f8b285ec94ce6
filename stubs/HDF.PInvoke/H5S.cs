/*
 * Stand-in for HDF.PInvoke's H5S class (dataspaces), which can't be had here;
 * DllImports against Debian's libhdf5_serial.so.103 (HDF5 1.10, hid_t 64-bit).
 */
using System.Runtime.InteropServices;

using hid_t = System.Int64;
using herr_t = System.Int32;
using hsize_t = System.UInt64;

namespace HDF.PInvoke
{
    /// <summary>
    /// Only these dataspace calls are declared here. HDF.PInvoke's H5S also wraps the other H5S
    /// calls, such as H5Sget_simple_extent_npoints and H5Sselect_elements.
    /// </summary>
    public sealed class H5S
    {
        public const hid_t ALL = 0;

        public enum class_t
        {
            NO_CLASS = -1,
            SCALAR = 0,
            SIMPLE = 1,
            NULL = 2
        }

        public enum seloper_t
        {
            NOOP = -1,
            SET = 0,
            OR = 1,
            AND = 2,
            XOR = 3,
            NOTB = 4,
            NOTA = 5,
            APPEND = 6,
            PREPEND = 7,
            INVALID = 8
        }

        [DllImport(Constants.DLLFileName, EntryPoint = "H5Screate", CallingConvention = CallingConvention.Cdecl)]
        public static extern hid_t create(class_t type);

        [DllImport(Constants.DLLFileName, EntryPoint = "H5Screate_simple", CallingConvention = CallingConvention.Cdecl)]
        public static extern hid_t create_simple(int rank, hsize_t[] dims, hsize_t[] maxdims);

        [DllImport(Constants.DLLFileName, EntryPoint = "H5Sclose", CallingConvention = CallingConvention.Cdecl)]
        public static extern herr_t close(hid_t space_id);

        [DllImport(Constants.DLLFileName, EntryPoint = "H5Sget_simple_extent_ndims", CallingConvention = CallingConvention.Cdecl)]
        public static extern int get_simple_extent_ndims(hid_t space_id);

        [DllImport(Constants.DLLFileName, EntryPoint = "H5Sget_simple_extent_dims", CallingConvention = CallingConvention.Cdecl)]
        public static extern int get_simple_extent_dims(hid_t space_id, [Out] hsize_t[] dims, [Out] hsize_t[] maxdims);

        [DllImport(Constants.DLLFileName, EntryPoint = "H5Sselect_hyperslab", CallingConvention = CallingConvention.Cdecl)]
        public static extern herr_t select_hyperslab(hid_t space_id, seloper_t op, hsize_t[] start, hsize_t[] stride, hsize_t[] count, hsize_t[] block);
    }
}
