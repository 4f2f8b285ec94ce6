/*
 * Abstract base for serializable settings. Derived classes turn themselves into bytes and back for
 * a given version, describe their HDF5 layout as name and raw-type pairs, and copy values from
 * another instance.
 */
using System;
using System.Collections.Generic;
using Branelor.DataStream;
using Branelor.Hdf5.FileIO;

namespace Branelor.CMOS.Base
{
    [Serializable]
    public abstract class SettingsBase
    {    
        public int                    Version { get; protected set; }
        public bool                   Notify  { get; set; }
        public Identifier              ID { get; protected set; }

        public event Action           EvtReset;

        public SettingsBase()
        {
            // Version starts at 1; only derived classes can change it through the protected
            // setter.
            Version = 1;
        }

        public abstract byte[]      ToArray();
        public abstract void        ToObject(byte[] buffer, int version);
        public abstract List<Tuple<string, enRawDataType>> GetH5DataType();

        public abstract void        Copy(SettingsBase copyFrom);

        /// <summary>
        /// Lets derived classes raise EvtReset; with no handler attached the null-conditional call
        /// does nothing.
        /// </summary>
        protected void              NotifyReset()
        {
            EvtReset?.Invoke();
        }
    }
}
