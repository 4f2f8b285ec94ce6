/*
 * Enumerations that label data: the primitive type of raw values, the kind of a stream, and the
 * sub-kinds of segments and spikes. Each has Undefined or Unknown as its first, zero member.
 */
using System;

namespace Branelor.DataStream
{
	public enum enRawDataType
	{
		Undefined,
		SByte,
		Short,
		Int,
		Long,
		Byte,
		UShort,
		UInt,
		ULong,
		Single,
		Double,
		String,
	}
	
	public enum enSegmentSubType
	{
		Unknown,
		Spike,
		Sweep,
		Average,
	}

	public enum enSegmentType
	{
		Undefined,
		Cutout,
		Average,
	}

	public enum enSpikeSubType
	{
		Unknown,
		Single,
	}

	public enum enStreamType
	{
		Undefined,
		Analog,
		Frame,
		Segment,
		Event,	
		TimeStamp,
        Spike,
        TimeValue,
		Marker,
	}
}
