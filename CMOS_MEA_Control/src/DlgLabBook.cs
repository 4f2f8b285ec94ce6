using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Branelor.Hdf5.FileIO;

namespace CMOS_MEA_Control
{
  /// <summary>
  /// Edits the text entries of the lab book the recorder writes into each file.
  /// "Save as Default" raises EvtSaveDefault after taking the entries.
  /// </summary>
  public class DlgLabBook : Form
  {
    readonly LabBook labBook;
    readonly Dictionary<PropertyInfo, TextBox> entries = new Dictionary<PropertyInfo, TextBox>();
    readonly TextBox textBoxTags;

    public event Action EvtSaveDefault;

    public DlgLabBook(LabBook labBook, bool showSaveDefault)
    {
      this.labBook = labBook;
      Text = "Lab Book";
      FormBorderStyle = FormBorderStyle.FixedDialog;
      StartPosition = FormStartPosition.CenterParent;

      int top = 12;
      foreach (PropertyInfo property in typeof(LabBook).GetProperties().Where(p => p.PropertyType == typeof(string) && p.CanWrite))
      {
        var textBox = new TextBox { Text = (string)property.GetValue(labBook), Location = new Point(120, top), Width = 300 };
        if (property.Name == "Notes")
        {
          textBox.Multiline = true;
          textBox.AcceptsReturn = true;
          textBox.Height = 60;
        }
        Controls.Add(new Label { Text = property.Name, Location = new Point(12, top + 3), AutoSize = true });
        Controls.Add(textBox);
        entries[property] = textBox;
        top += textBox.Height + 6;
      }
      textBoxTags = new TextBox { Text = String.Join(", ", labBook.Tags ?? new List<string>()), Location = new Point(120, top), Width = 300 };
      Controls.Add(new Label { Text = "Tags", Location = new Point(12, top + 3), AutoSize = true });
      Controls.Add(textBoxTags);
      top += 36;

      var buttonOK = new Button { Text = "OK", Location = new Point(264, top) };
      var buttonCancel = new Button { Text = "Cancel", Location = new Point(345, top), DialogResult = DialogResult.Cancel };
      var buttonSaveDefault = new Button { Text = "Save as Default", Location = new Point(12, top), Width = 110, Visible = showSaveDefault };
      buttonOK.Click += (sender, e) => { Take(); DialogResult = DialogResult.OK; };
      buttonSaveDefault.Click += (sender, e) => { Take(); EvtSaveDefault?.Invoke(); };
      Controls.AddRange(new System.Windows.Forms.Control[] { buttonOK, buttonCancel, buttonSaveDefault });
      AcceptButton = buttonOK;
      CancelButton = buttonCancel;
      ClientSize = new Size(432, top + 36);
    }

    void Take()
    {
      foreach (var entry in entries)
        entry.Key.SetValue(labBook, entry.Value.Text);
      labBook.Tags = textBoxTags.Text.Split(',').Select(t => t.Trim()).Where(t => t.Length > 0).ToList();
    }
  }
}
