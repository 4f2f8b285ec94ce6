/*
 * Subtype enumerations for marker, time stamp, time value, analog, event and frame streams. Only
 * some start with Unknown or Undefined, so for the rest the zero value is a real subtype.
 */
namespace Branelor.DataStream
{
	public enum enMarkerSubType
	{
		Unknown,
	}

	public enum enTimeStampSubType
	{
		NeuralSpike,
	}

	public enum enTimeValueSubType
	{
		Undefined,
		Analyzer,
	}
		
	public enum enAnalogSubType
	{
		Electrode,
		Auxiliary,
		Digital,
		StgWaveform,
		AcquisitionInfo,
		OffsetSubtraction,
	}

	public enum enEventSubType
	{
		UserInput,
		DigitalPort,
		DataBased,
		Timer,
		StgSideband,
		ScuStgSideband,
		Feedback,
		Acquisition,
	}

	public enum enFrameSubType
	{
		Unknown,
		CMosSensor,
	}
}
