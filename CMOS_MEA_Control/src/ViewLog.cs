/*
 * Shows log lines stamped with the local time in a read-only text box, accepting lines from any
 * thread, and lets the user clear the text or save it to a file.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace CMOS_MEA_Control
{
  public partial class ViewLog : UserControl
  {
    delegate void DelegateAdd(string text);

    public ViewLog()
    {
      InitializeComponent();

      Initialize();
    }

    private void Initialize()
    {
      DoubleBuffered = true;
      BackColor = System.Drawing.SystemColors.Control;
      Dock = DockStyle.Fill;

      textBoxLog.Dock = DockStyle.Fill;
      textBoxLog.BackColor = System.Drawing.Color.White;
      textBoxLog.BorderStyle = BorderStyle.FixedSingle;
      textBoxLog.MaxLength = 1000000;
      textBoxLog.Multiline = true;
      textBoxLog.WordWrap = false;
      textBoxLog.ReadOnly = true;
      textBoxLog.ScrollBars = ScrollBars.Vertical;
      textBoxLog.TabIndex = 0;

    }

    public void Add(string text)
    {
      // Calls from a worker thread are passed to the UI thread with Invoke, which waits until the
      // line has been appended.
      if (InvokeRequired)
      {
        Invoke(new DelegateAdd(Add), new object[] { text });
        return;
      }

      // The T format is the current culture's long time pattern, so the form of the stamp varies
      // by culture.
      textBoxLog.AppendText(" < " + DateTime.Now.ToString("T") + " >  " + text + "\r\n");
    }//Add

    private void OnToolStripButtonSave(object sender, EventArgs e)
    {
      SaveFileDialog roSaveFileDialog = new SaveFileDialog();
      roSaveFileDialog.Filter = "Log files (*.xml)|*.xml";
      if (roSaveFileDialog.ShowDialog() == DialogResult.OK)
      {
        using (StreamWriter sw = new StreamWriter(roSaveFileDialog.FileName, false))
        {
        foreach (string line in textBoxLog.Lines)
        {
          // TrimStart with no characters removes leading whitespace, so each saved line starts at
          // its angle bracket.
          sw.WriteLine(line.TrimStart(new char[] { }));
        }
        sw.Close();
        }
      }
    }

    private void OnToolStripButtonClear(object sender, EventArgs e)
    {
      textBoxLog.Clear();
      textBoxLog.AppendText(" <" + DateTime.Now.ToString("T") + " >  Cleared Log\r\n");
    }

  }
}
