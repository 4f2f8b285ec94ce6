using System.Drawing;
using System.Windows.Forms;

namespace CMOS_MEA_Control
{
  /// <summary>
  /// Shows the program's title, version, description, product, copyright and company.
  /// </summary>
  public class DialogAbout : Form
  {
    public DialogAbout(Control control)
    {
      Text = "About " + control.AssemblyTitle;
      FormBorderStyle = FormBorderStyle.FixedDialog;
      StartPosition = FormStartPosition.Manual;
      ClientSize = new Size(360, 190);
      var picture = new PictureBox { Image = Properties.Resources.CMOS_MEA_Control_About_Dialog1, Location = new Point(12, 12), Size = new Size(64, 64), SizeMode = PictureBoxSizeMode.Zoom };
      var label = new Label { Location = new Point(90, 12), Size = new Size(260, 130) };
      label.Text = control.AssemblyProduct + "\r\n" + control.AssemblyTitle + "\r\nVersion " + control.AssemblyVersion
        + "\r\n" + control.AssemblyDescription + "\r\n" + control.AssemblyCopyright + "\r\n" + control.AssemblyCompany;
      var buttonOK = new Button { Text = "OK", Location = new Point(273, 155), DialogResult = DialogResult.OK };
      Controls.AddRange(new System.Windows.Forms.Control[] { picture, label, buttonOK });
      AcceptButton = buttonOK;
    }
  }
}
