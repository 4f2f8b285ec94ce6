/*
 * Stand-in for HDF.PInvoke's H5 class (library-wide calls and enums), which can't be had here;
 * DllImports against Debian's libhdf5_serial.so.103 (HDF5 1.10).
 */
using System;
using System.Runtime.InteropServices;

using herr_t = System.Int32;

namespace HDF.PInvoke
{
    public sealed class H5
    {
        public enum index_t
        {
            UNKNOWN = -1,
            NAME = 0,
            CRT_ORDER = 1,
            N = 2
        }

        public enum iter_order_t
        {
            UNKNOWN = -1,
            INC = 0,
            DEC = 1,
            NATIVE = 2,
            N = 3
        }

        [DllImport(Constants.DLLFileName, EntryPoint = "H5open", CallingConvention = CallingConvention.Cdecl)]
        public static extern herr_t open();

        [DllImport(Constants.DLLFileName, EntryPoint = "H5free_memory", CallingConvention = CallingConvention.Cdecl)]
        public static extern herr_t free_memory(IntPtr buf);
    }
}
