using System;


namespace Branelor.Hdf5.FileIO
{
	public enum Hdf5ByteOrder {LittleEndian, BigEndian, None}

#region Enums for classes
    public enum enRawDataTypeClass
    {
        /** Some class of data that we either don't know or don't have a name for it */
	    Undefined,	
    
	    /** Signed or unsigned integers */
	    Integer,			

	    /** IEEE floating-point numbers */
	    Float,				

	    /** Character strings */
	    String,			

	    /** An collection of members */
	    Compound
	}
#endregion

}
