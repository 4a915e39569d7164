/*
 * Modal dialog that shows the license text and returns true only through Accept, and false through
 * Cancel. Accept stays disabled until the acceptance checkbox is ticked. The text is read from a
 * file next to the executing assembly, and a fallback message stays in the text area if that read
 * fails.
 */
using System;
using Eto;
using Eto.Drawing;
using Eto.Forms;

namespace ZenviNia.Forms
{
    class EulaForm : Dialog<bool>
  {
    public EulaForm() : base()
    {
      Padding = new Padding(5);
      // Starting result, so closing the window without pressing either button reports false.
      Result = false; 
      Title = "ZenviNia EULA";
      Height = 600 ; Width = 1000;
      WindowStyle = WindowStyle.Default;
      Padding pad = new Padding(5, 10, 5, 5);
      Size spacing = new Size(5, 5);
      DefaultButton = new Button { Text = "Accept" };
      DefaultButton.Click += (sender, e) => Close(true);
      DefaultButton.Enabled = false ;
      AbortButton = new Button { Text = "Cancel" };
      AbortButton.Click += (sender, e) => Close(false);
      TextArea eulaText = new TextArea { ReadOnly = true, Text = "EULA not found, please review from https://downloads.example/eula" };
      // Any read failure, such as a missing file or denied access, is swallowed and leaves the
      // fallback text shown.
      try
      {
        string location = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
        location = System.IO.Path.Combine(location, "ZenviNia Pty Ltd EULA.txt");
        eulaText.Text = System.IO.File.ReadAllText(location) ;
      }
      catch(Exception ) { }

      TableLayout l = new TableLayout() { Padding = pad, Spacing = spacing,
        Rows = { new TableRow(eulaText) }
      };
      CheckBox acceptEULA = new CheckBox { Text = "I accept the terms in the License Agreement", Checked = false } ;
      acceptEULA.CheckedChanged += Cb_CheckedChanged;
      TableLayout btnLayout = new TableLayout(){ Padding = pad, Spacing = spacing,
        Rows = { new TableRow(DefaultButton, AbortButton, acceptEULA) }
      };
      // Buttons and checkbox sit in the top row and the license text below them.
      Content = new TableLayout() {  Padding = new Padding(5), Spacing = new Size(5, 5),
        Rows = { new TableRow(btnLayout), new TableRow(l)}
      };
    }

    /// <summary>
    /// Enables Accept once the box becomes checked; Checked is nullable and only its Value is read.
    /// </summary>
    void Cb_CheckedChanged(object sender, EventArgs e)
    {
      var cb = sender as CheckBox;
      if(cb != null)
      {
        if(cb.Checked.Value)
          DefaultButton.Enabled = true ;
      }
    }
  }
}
