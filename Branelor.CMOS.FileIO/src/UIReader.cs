using System.Windows.Forms;

namespace Branelor.CMOS.FileIO
{
    /// <summary>
    /// User interface of the file reader.
    /// </summary>
    public class UIReader : UserControl
    {
    }
}
