/*
 * Drives the structure editing screens through their private controls: the restraint and release
 * editors hand back new values and leave the passed-in one unchanged, the bake screen keeps its
 * ticks in statics, and the list picker and import options are shown modally while a callback
 * works them. Modal screens run their checks inside the Shown event or a polling timer; an
 * exception there is stored, the screen is closed with Abort, and the exception is thrown again
 * after ShowDialog returns.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using ZenviNia.Forms;
using ZenviNia.GH.Structure;
using ZenviNia.Structure;
using ZenviNia.Structure.Elements;

namespace ZenviNia.Tests
{
  // The screens are driven through their own controls (run under xvfb-run). The restraint and release
  // editors have no buttons: a host that drops one without reading it back gets nothing, so their
  // "cancel" is the caller's value left as it was. The import options live in a shared static, so these
  // tests run alone.
  [CollectionDefinition("screens", DisableParallelization = true)]
  public class ScreensCollection { }

  [Collection("screens")]
  public class FormTests
  {
    /// <summary>
    /// Reads a private instance field of the screen by name; a wrong name gives a null FieldInfo
    /// and so a NullReferenceException.
    /// </summary>
    static T Control<T>(object screen, string field) =>
      (T)screen.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(screen);

    /// <summary>
    /// One letter per named box, "R" for ticked and "F" for not, in the order given.
    /// </summary>
    static string Boxes(object screen, params string[] fields) =>
      string.Concat(fields.Select(f => Control<CheckBox>(screen, f).Checked ? "R" : "F"));

    [Fact]
    public void RestraintScreenShowsTheNodesRestraintAndGivesBackATickedFlag()
    {
      // The six flags map onto the boxes X, Y, Z, Xx, Yy, Zz in order, giving "RFRFFR".
      var node = new GH_NodeRestraint(new StructNodeRestraint(true, false, true, false, false, true));
      var ui = new NodeRestraintUI();
      ui.SetRestraint(node);
      Assert.Equal("RFRFFR", Boxes(ui, "checkX", "checkY", "checkZ", "checkXx", "checkYy", "checkZz"));

      Control<CheckBox>(ui, "checkYy").Checked = true;
      Control<CheckBox>(ui, "checkX").Checked = false;
      // Ticking Yy and unticking X yields "FFRFRR" from GetRestraint, while the node passed in
      // still reads its old value.
      Assert.Equal("FFRFRR", ui.GetRestraint().Value.ToString());
      Assert.Equal("RFRFFR", node.Value.ToString());
    }

    [Fact]
    public void ReleaseScreenShowsTheElementReleaseAndGivesBackTheSetRelease()
    {
      var end = new GH_ElemRelease();
      end.Value = new StructElementRelease(false, true, false, false, false, true);
      var ui = new BeamReleaseUI();
      ui.setRelease(end);
      Assert.Equal("FRFFFR", Boxes(ui, "checkR1", "checkR2", "checkR3", "checkR4", "checkR5", "checkR6"));

      Control<CheckBox>(ui, "checkR5").Checked = true;
      var r = ui.getRelease().Value;
      // Only yy changes; the goo passed to setRelease keeps yy false.
      Assert.Equal(new[] { false, true, false, false, true, true }, new[] { r.x, r.y, r.z, r.xx, r.yy, r.zz });
      Assert.False(end.Value.yy);
    }

    [Fact]
    public void BakeScreenShowsTheKeptChoicesAndKeepsATickedOption()
    {
      // The screen reads and writes these statics, so they are set before it is built and reset in
      // finally for the tests that follow.
      BakeUI.mPrimaryChecked = true;
      BakeUI.mOptionChecked = false;
      try
      {
        var ui = new BakeUI();
        Assert.True(Control<CheckBox>(ui, "checkPrimary").Checked);
        Assert.False(Control<CheckBox>(ui, "checkOption").Checked);
        Control<CheckBox>(ui, "checkOption").Checked = true;
        Control<CheckBox>(ui, "checkPrimary").Checked = false;
        // Ticking a box updates the static at once, with no OK step, and a new screen then opens
        // with that choice.
        Assert.True(BakeUI.mOptionChecked);
        Assert.False(BakeUI.mPrimaryChecked);
        Assert.True(Control<CheckBox>(new BakeUI(), "checkOption").Checked);
      }
      finally { BakeUI.mPrimaryChecked = false; BakeUI.mOptionChecked = false; }
    }

    // Runs drive on the shown screen; a failure there closes the screen and is thrown once the dialog is back.
    static Exception failed;
    /// <summary>
    /// On failure stores the exception and sets Abort, which closes a modal form so ShowDialog
    /// returns instead of waiting for a user.
    /// </summary>
    static void Drive<T>(T screen, Action<T> drive) where T : Form
    {
      try { drive(screen); }
      catch (Exception e) { failed = e; screen.DialogResult = DialogResult.Abort; }
    }
    /// <summary>
    /// Clears failed before throwing so one failure cannot surface again in a later test.
    /// </summary>
    static void Rethrow()
    {
      var e = failed;
      failed = null;
      if (e != null) throw new Exception("while the screen was shown", e);
    }

    static ListDlg ShowList(bool editable, Action<ListDlg> drive)
    {
      // "Beams", the first item, is what the combo shows on opening; the editable flag lets it
      // accept typed text.
      var dlg = new ListDlg(new[] { "Beams", "Columns" }, "Take", "Drop", "Lists", editable);
      // Shown fires once the dialog is up, inside the loop ShowDialog runs, so the drive works it
      // while it is modal.
      dlg.Shown += (s, e) => Drive(dlg, drive);
      dlg.ShowDialog();
      Rethrow();
      return dlg;
    }

    [Fact]
    public void ListPickerGivesBackThePickedListOnOkAndNothingOnCancel()
    {
      // Picking index 1 and OK gives "Columns"; Cancel after the same pick leaves nomList null.
      var ok = ShowList(false, d => { Assert.Equal("Beams", d.ItemsCombo.Text); d.ItemsCombo.SelectedIndex = 1; d.OkButton.PerformClick(); });
      Assert.Equal(DialogResult.OK, ok.DialogResult);
      Assert.Equal("Columns", ok.nomList);

      var cancel = ShowList(false, d => { d.ItemsCombo.SelectedIndex = 1; d.CancelButton.PerformClick(); });
      Assert.Equal(DialogResult.Cancel, cancel.DialogResult);
      Assert.Null(cancel.nomList);
    }

    [Fact]
    public void EditableListPickerGivesBackATypedName()
    {
      var dlg = ShowList(true, d => { d.ItemsCombo.Text = "Braces"; d.OkButton.PerformClick(); });
      Assert.Equal("Braces", dlg.nomList);
    }

    // Opens the import options the way an interactive import does, on a new model whose options are then
    // set (a new model starts from default options), and drives the screen once it shows.
    static bool Import(Action<InterpretOptions> drive)
    {
      // The model is made before DocOptions is set because a new model starts from default
      // options; setting them afterwards makes the screen show Options().
      var model = new StructureAnalysisModel();
      StructureModel.DocOptions = Options();
      // A Windows Forms timer ticks on the UI thread, which ShowDialog keeps pumping; each 20 ms
      // tick looks for the import screen and stops once it is visible, so the drive runs once.
      var timer = new Timer { Interval = 20 };
      timer.Tick += (s, e) =>
      {
        var screen = Application.OpenForms.OfType<InterpretOptions>().FirstOrDefault();
        if (screen == null || !screen.Visible) return;
        timer.Stop();
        Drive(screen, drive);
      };
      timer.Start();
      bool ok;
      // The result is whether the screen was confirmed; the timer is disposed even if the dialog
      // throws.
      try { ok = model.ShowBakeOptionsDialog(true, true); }
      finally { timer.Dispose(); }
      Rethrow();
      return ok;
    }

    /// <summary>
    /// Materials off, masses on, axis X and scale 0.5: the screen must show these, and OK must
    /// carry them back except where edited.
    /// </summary>
    static StructDocOptions Options() => new StructDocOptions
    {
      InterpretOptionsMaterials = false,
      InterpretOptionsMasses = true,
      PlanarizeAxis = "X",
      InterpretOptionsScale = 0.5,
    };

    [Fact]
    public void ImportOptionsShowTheModelsOptionsAndOkGivesBackTheChangedOne()
    {
      Assert.True(Import(s =>
      {
        Assert.False(Control<CheckBox>(s, "cbMaterials").Checked);
        Assert.True(Control<CheckBox>(s, "cbMasses").Checked);
        Assert.True(Control<RadioButton>(s, "rbAxisX").Checked);
        Control<CheckBox>(s, "cbMaterials").Checked = true;
        Control<Button>(s, "buttonOK").PerformClick();
      }));
      // Only materials was edited; the other values stay as Options() set them.
      Assert.True(StructureModel.DocOptions.InterpretOptionsMaterials);
      Assert.True(StructureModel.DocOptions.InterpretOptionsMasses);
      Assert.Equal("X", StructureModel.DocOptions.PlanarizeAxis);
      Assert.Equal(0.5, StructureModel.DocOptions.InterpretOptionsScale);
    }

    [Fact]
    public void ImportOptionsCancelGivesBackNothing()
    {
      Assert.False(Import(s =>
      {
        Control<CheckBox>(s, "cbMaterials").Checked = true;
        Control<CheckBox>(s, "cbMasses").Checked = false;
        Control<Button>(s, "buttonCancel").PerformClick();
      }));
      // Cancel discards the ticks made on screen, leaving DocOptions as Options() set it.
      Assert.False(StructureModel.DocOptions.InterpretOptionsMaterials);
      Assert.True(StructureModel.DocOptions.InterpretOptionsMasses);
    }
  }
}
