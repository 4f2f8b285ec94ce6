/*
 * Holds a settings version, which defaults to 1, and a Notify flag, which defaults to true.
 */
using System;

namespace Branelor.InstrumentBase
{
    public class Settings
    {
        public Int32 Version  { get; set; }
        public Boolean Notify { get; set; }

        public Settings()
        {
            Version = 1;
            Notify  = true;
        }
    }
}
