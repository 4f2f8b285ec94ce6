/*
 * Chart control that wraps mouse move and mouse down handling in the shared paint mutex, so those
 * handlers wait while series are being changed. An exception during painting is written to the
 * console and the mutex is released instead of the exception propagating.
 */
using System;
using System.Threading;
using System.Windows.Forms;

namespace Branelor.TChart.FastLine
{
    /// <summary>
    /// TeeChart subclass that uses a Mutex to prevent <see cref="OnPaint"/> calls while removing series.
    /// </summary>
    public class TChartWithMutex : Steema.TeeChart.TChart
    {
        /// <summary>
        /// When null, no locking takes place.
        /// </summary>
        public Mutex PaintRemoveMutex { get; set; }

        protected override void OnPaint(PaintEventArgs pe)
        {
            try
            {
                base.OnPaint(pe);
            }
            catch(Exception ex)
            {
                Console.WriteLine("Exception: " + ex.Message);
                PaintRemoveMutex?.ReleaseMutex();
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            PaintRemoveMutex?.WaitOne();
            base.OnMouseMove(e);
            PaintRemoveMutex?.ReleaseMutex();
        }
        protected override void OnMouseDown(MouseEventArgs e)
        {
            PaintRemoveMutex?.WaitOne();
            base.OnMouseDown(e);
            PaintRemoveMutex?.ReleaseMutex();
        }
    }
}
