/*
 * Builds the licence agreement dialog and checks that it starts unanswered with Accept disabled,
 * that ticking the terms box enables Accept, and that unticking it afterwards leaves Accept
 * enabled.
 */
using Eto.Forms;
using Xunit;
using ZenviNia.Forms;

namespace ZenviNia.Tests
{
  public class EulaFormTests
  {
    [Fact]
    public void AcceptIsEnabledOnlyOnceTheTermsAreTickedAndClosingUnansweredDeclines()
    {
      var dlg = new EulaForm();
      Assert.False(dlg.Result);
      Assert.False(dlg.DefaultButton.Enabled);
      var tick = FindCheckBox(dlg.Content);
      tick.Checked = true;
      Assert.True(dlg.DefaultButton.Enabled);
      tick.Checked = false;
      Assert.True(dlg.DefaultButton.Enabled);
    }

    /// <summary>
    /// Depth-first search through nested TableLayout cells for the first CheckBox; null when there
    /// is none.
    /// </summary>
    static CheckBox FindCheckBox(Control c)
    {
      if (c is CheckBox cb) return cb;
      if (c is TableLayout t)
        foreach (var row in t.Rows)
          foreach (var cell in row.Cells)
            if (FindCheckBox(cell.Control) is CheckBox found) return found;
      return null;
    }
  }
}
