/*
 * Declares nested types of the definition view: event arguments that carry one
 * EnDefinitionCommand, the commands themselves, an icon kind per stimulus primitive, and delegate
 * signatures that take a bool or a stimulator state.
 */
using System;
using System.Windows.Forms;
using Branelor.Usb;
using Branelor.StimulationTool.Properties;

namespace Branelor.StimulationTool
{
	public partial class StimulusDefinitionView : UserControl
	{
		public class ControlEventArgs : EventArgs
		{
			/// <summary>
			/// Set only by the constructor, so a handler cannot change the command it was raised
			/// with.
			/// </summary>
			public EnDefinitionCommand Command { get; private set; }

			public ControlEventArgs(EnDefinitionCommand command)
			{
				Command = command;
			}
		}

		enum enPrimitiveIcon
		{
			Sinus,
			Constant,
			BiPhasicRamp,
			BiPhasicPulse,
			Arbitrary,
			Loop,
			LoopStart,
			LoopEnd,
			PositivePulse
		}

		public enum EnDefinitionCommand
		{
			Load,
			Save,
			Import,
			Download,
			CloseDialog
		}

		delegate void DelegateAllowUserInput(bool allow);
		delegate void DelegateSetDownloadState(bool downloadedToStg);
		delegate void DelegateSetStimulatorState(StimulationTool.enState state);
	}
}
