using System;
using System.Windows.Forms;
using Branelor.MeaTrace;


namespace Branelor.CMOS.SpikeTool
{
    /// <summary>
    /// Traces of the sensors selected with ROI cursors: continuous data with spike markers
    /// or overlaid spike waveforms.
    /// </summary>
    public partial class SpikeToolTraceView : UserControl
    {
        /// <summary>
        /// Requested by the view
        /// </summary>
        public enum enCommand { Close }
        public event Action<ControlEventArgs> EvtControl;

        /// <summary>
        /// Trace grid
        /// </summary>
        public MeaTraces Traces { get; private set; }

        public SpikeToolTraceView()
        {
            InitializeComponent();

            Traces = new MeaTraces();
            Traces.ToolStripVisible = true;
            Traces.Dock = DockStyle.Fill;

            panel.Controls.Add(Traces);
        }

        //+
        public void Enable(bool enable)
        {
            if (this.InvokeRequired)
            {
                Invoke(new DelegateEnable(Enable), new object[] { enable });
            }
            else
            {
                Enabled = enable;
                Traces.Enabled = enable;
            }
        }
        private delegate void DelegateEnable(bool enable);

        //+
        public void Clear()
        {
            if (this.InvokeRequired)
            {
                Invoke(new DelegateClear(Clear));
            }
            else
            {
                Traces.ClearData();
            }
        }
        private delegate void DelegateClear();

        /// <summary>
        /// Control event
        /// </summary>
        public class ControlEventArgs : EventArgs
        {
            /// <summary>
            /// Command
            /// </summary>
            public enCommand Command { get; private set; }

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="command"></param>
            public ControlEventArgs(enCommand command)
            {
                this.Command = command;
            }
        }
    }
}
