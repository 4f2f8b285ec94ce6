/*
 * A Windows Forms PictureBox that also holds a reference to a primitive.
 */
using System.Windows.Forms;

namespace Branelor.StimulationTool
{
    class PrimitiveItem : PictureBox
    {
        #region Public Properties
        public PrimitiveBaseCore Primitive { get; set; }
        #endregion // Public Properties
    }
}
