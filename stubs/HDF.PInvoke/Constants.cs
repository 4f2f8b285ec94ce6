/*
 * Stand-in for HDF.PInvoke (the HDF Group's .NET binding of the HDF5 C library), which can't be had
 * here. Declares only the calls the program makes, against Debian's libhdf5 1.10 (libhdf5_serial.so.103),
 * where hid_t is 64-bit. Library-wide globals (property-list classes, native types) are read with dlsym.
 */
using System;
using System.Runtime.InteropServices;

namespace HDF.PInvoke
{
    internal static class Constants
    {
        public const string DLLFileName = "libhdf5_serial.so.103";
    }

    /// <summary>
    /// Reads the hid_t globals the library exports (H5P_CLS_*_ID_g, H5T_NATIVE_*_g) after H5open.
    /// </summary>
    internal static class NativeGlobals
    {
        private const int RTLD_NOW = 2;

        [DllImport("libdl.so.2")]
        private static extern IntPtr dlopen(string fileName, int flags);

        [DllImport("libdl.so.2")]
        private static extern IntPtr dlsym(IntPtr handle, string symbol);

        private static readonly IntPtr library;

        static NativeGlobals()
        {
            H5.open();
            library = dlopen(Constants.DLLFileName, RTLD_NOW);
        }

        public static long GetHid(string symbol)
        {
            IntPtr address = dlsym(library, symbol);
            if (address == IntPtr.Zero)
            {
                throw new EntryPointNotFoundException(symbol);
            }
            return Marshal.ReadInt64(address);
        }
    }
}
