/*
 * Declares the enumerations that name the stimulation tool's choices for blanking, output mode and
 * range, signal primitives and protocol shape.
 */
using Branelor.Usb;

namespace Branelor.StimulationTool
{
    public enum enBlankingMode { All, Selected };
    public enum enOutputMode { Voltage, Current };
    public enum enOutputRestriciton { None, PositiveRange }
    public enum enPrimitiveType { Arbitrary, BiPhasicPulse, BiPhasicRamp, Sinus, Constant, Undefined, Loop, PositivePulse }
    public enum enStimulatorProtocol { Step, Ramp };
}
