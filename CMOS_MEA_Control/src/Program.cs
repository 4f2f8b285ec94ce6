/*
 * Starts the program: sets Windows Forms rendering, registers the Syncfusion license keys and runs
 * the main window until it closes. An exception that escapes the message loop is reported by the
 * catch blocks below, after which Main returns and the process ends.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Syncfusion.Licensing;

namespace CMOS_MEA_Control
{
  internal static class Program
  {
    /// <summary>
    /// Der Haupteinstiegspunkt für die Anwendung.
    /// </summary>
    [STAThread]
    static void Main()
    {
      Application.EnableVisualStyles();
      Application.SetCompatibleTextRenderingDefault(false);
      
      // Keys are registered before MainForm is constructed, so the Syncfusion controls it creates
      // find them.
      SyncfusionLicenseProvider.RegisterLicense("YOUR-SYNCFUSION-LICENSE-KEY-1");
      SyncfusionLicenseProvider.RegisterLicense("YOUR-SYNCFUSION-LICENSE-KEY-2");

      try
      {
        Application.Run(new MainForm());
      }
      catch (FileLoadException ex)
      {
        Trace.WriteLine(ex.FileName);
        MessageBox.Show(String.Format("Could not load file {0}", ex.FileName),
                        Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
      catch (FileNotFoundException ex)
      {
        Trace.WriteLine(ex.FileName);
        MessageBox.Show(String.Format("File {0} not found", ex.FileName),
                        Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
      catch (OutOfMemoryException ex)
      {
        // Out-of-memory goes only to the trace output, with no dialog.
        Trace.WriteLine(ex.Message);
      }
      catch (Exception ex)
      {
        MessageBox.Show(String.Format("Exception: {0}", ex.Message),
                        Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }//Main
  }//Program
}
