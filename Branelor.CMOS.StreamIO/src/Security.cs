namespace Branelor.CMOS.StreamIO
{
    /// <summary>
    /// Define in this file CMOS-specific 
    /// pipe name and signature strings
    /// </summary>
    public static class Security
    {
        public static string PipeName { get { return "BranelorCMOSNamedPipe"; } }
        public static string ServerSignature { get { return "BranelorCMOSServer"; }  }
        public static string ClientSignature { get { return "BranelorCMOSClient"; } }
    }
}
