/*
 * Shows per-module load as progress bars, one per module. Callers pick a bar with an enModul value
 * and set its Maximum or current Value. Both setters can be called from any thread, because each
 * first re-dispatches itself onto the control's UI thread. TraceTool has no bar, so calls with it
 * change nothing.
 */
using System;
using System.Windows.Forms;

using Syncfusion.Windows.Forms.Tools;


namespace CMOS_MEA_Control
{
    public partial class ViewLoad : UserControl
    {
        //-----------------------------------------------------------------------------------
        #region Enum

        public enum enModul { CPU, DiskSpace, DataSource, ActivityTool, TraceTool, SpikeTool, SpikeServerTool, Recorder }

        #endregion
        //-----------------------------------------------------------------------------------
        #region Public Methods

        public ViewLoad()
        {
            // The setters need the bars built here, so they must not run before construction
            // finishes.
            InitializeComponent();
        }

        #endregion
        //-----------------------------------------------------------------------------------
        #region Public Methods

        /// <summary>
        /// Set Maximum of modul
        /// </summary>
        public void SetModulLoadMax(enModul modul, int max)
        {
            // A worker thread must not touch the bars directly, so the call is re-posted to the
            // thread that created the control.
            if (InvokeRequired)
            {
                // Invoke blocks until the UI thread has rerun this method with the same arguments,
                // where InvokeRequired is false.
                Invoke(new DelegateSetModulLoadMax(SetModulLoadMax), new object[] { modul, max });
                // Returning keeps the calling thread from also setting the bar.
                return;
            }

            // At most one branch runs. For example, enModul.Recorder with max 500 fails six tests
            // and sets progressBarAdvRecorder.Maximum to 500.
            if (modul == enModul.CPU)
                this.progressBarAdvCPUUsage.Maximum = max;
            else
                if (modul == enModul.DiskSpace)
                this.progressBarAdvDiskSpace.Maximum = max;
            else
                    if (modul == enModul.DataSource)
                this.progressBarAdvDataSource.Maximum = max;
            else
                        if (modul == enModul.ActivityTool)
                this.progressBarAdvActivityTool.Maximum = max;
            else
                            if (modul == enModul.SpikeTool)
                this.progressBarAdvSpikeTool.Maximum = max;
            else
                                if (modul == enModul.SpikeServerTool)
                this.progressBarAdvSpikeServerTool.Maximum = max;
            else
                                    if (modul == enModul.Recorder)
                this.progressBarAdvRecorder.Maximum = max;
        }

        /// <summary>
        /// Set modul load
        /// </summary>
        public void SetModulLoad(enModul modul, int load)
        {
            if (InvokeRequired)
            {
                Invoke(new DelegateSetModulLoad(SetModulLoad), new object[] { modul, load });
                return;
            }

            // TraceTool matches no branch, so its load is dropped.
            if(modul== enModul.CPU)
                this.progressBarAdvCPUUsage.Value= load;
            else if (modul == enModul.DiskSpace)
                this.progressBarAdvDiskSpace.Value = load;
            else if (modul == enModul.DataSource)
                this.progressBarAdvDataSource.Value = load;
            else if (modul == enModul.ActivityTool)
                this.progressBarAdvActivityTool.Value = load;
            else if (modul == enModul.SpikeTool)
                this.progressBarAdvSpikeTool.Value = load;
            else if (modul == enModul.SpikeServerTool)
                this.progressBarAdvSpikeServerTool.Value = load;
            else if (modul == enModul.Recorder)
                this.progressBarAdvRecorder.Value = load;
        }

        #endregion
        //-----------------------------------------------------------------------------------
        #region Delegates


        private delegate void DelegateSetModulLoad(enModul modul, int load);
        /// <summary>
        /// The second parameter carries the maximum, and the signature must match SetModulLoadMax
        /// to bind.
        /// </summary>
        private delegate void DelegateSetModulLoadMax(enModul modul, int load);

        #endregion
    }
}
