using System.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;

namespace CMOS_MEA_Control
{
  /// <summary>
  /// The left panel of the main window: hosts the data source, recorder, server, log and load views.
  /// </summary>
  public class DockControl : UserControl
  {
    public DockControl()
    {
      DockingManager = new DockingManager { HostControl = this };
    }

    public DockingManager DockingManager { get; private set; }
  }

  /// <summary>
  /// The right panel of the main window: hosts the views of the tools that show the data.
  /// </summary>
  public class DockData : UserControl
  {
    public DockData()
    {
      DockingManager = new DockingManager { HostControl = this };
    }

    public DockingManager DockingManager { get; private set; }
  }
}
