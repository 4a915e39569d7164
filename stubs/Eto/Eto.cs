// Plain stand-in for Eto.Forms/Eto.Drawing: Eto.Forms is served but none of its platforms is, so this holds only
// what the EULA dialog uses and shows it as a real Windows Forms dialog.
using System;
using System.Collections.ObjectModel;
using WF = System.Windows.Forms;

namespace Eto.Drawing
{
  public struct Padding
  {
    public int Left, Top, Right, Bottom;
    public Padding(int all) : this(all, all, all, all) { }
    public Padding(int left, int top, int right, int bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
    internal WF.Padding ToWinForms() => new WF.Padding(Left, Top, Right, Bottom);
  }

  public struct Size
  {
    public int Width, Height;
    public Size(int width, int height) { Width = width; Height = height; }
  }
}

namespace Eto.Forms
{
  using Eto.Drawing;

  public enum WindowStyle { Default, None, Utility }

  public abstract class Control
  {
    internal abstract WF.Control Native { get; }
    public bool Enabled { get => Native.Enabled; set => Native.Enabled = value; }
    public int Width { get => Native.Width; set => Native.Width = value; }
    public int Height { get => Native.Height; set => Native.Height = value; }
  }

  public abstract class TextControl : Control
  {
    public string Text { get => Native.Text; set => Native.Text = value; }
  }

  public class Button : TextControl
  {
    readonly WF.Button button = new WF.Button { AutoSize = true };
    internal override WF.Control Native => button;
    public event EventHandler<EventArgs> Click;
    public Button() { button.Click += (s, e) => Click?.Invoke(this, e); }
  }

  public class CheckBox : TextControl
  {
    readonly WF.CheckBox box = new WF.CheckBox { AutoSize = true };
    internal override WF.Control Native => box;
    public event EventHandler<EventArgs> CheckedChanged;
    public CheckBox() { box.CheckedChanged += (s, e) => CheckedChanged?.Invoke(this, e); }
    public bool? Checked { get => box.Checked; set => box.Checked = value ?? false; }
  }

  public class TextArea : TextControl
  {
    readonly WF.TextBox box = new WF.TextBox { Multiline = true, ScrollBars = WF.ScrollBars.Vertical, Dock = WF.DockStyle.Fill };
    internal override WF.Control Native => box;
    public bool ReadOnly { get => box.ReadOnly; set => box.ReadOnly = value; }
  }

  public class TableCell
  {
    public Control Control;
    public static implicit operator TableCell(Control control) => new TableCell { Control = control };
  }

  public class TableRow
  {
    public Collection<TableCell> Cells { get; } = new Collection<TableCell>();
    public TableRow(params TableCell[] cells) { foreach (var c in cells) Cells.Add(c); }
  }

  public class TableLayout : Control
  {
    readonly WF.TableLayoutPanel panel = new WF.TableLayoutPanel { Dock = WF.DockStyle.Fill, AutoSize = true };
    internal override WF.Control Native { get { Lay(); return panel; } }
    public Padding Padding { get; set; }
    public Size Spacing { get; set; }
    public Collection<TableRow> Rows { get; } = new Collection<TableRow>();

    void Lay()
    {
      // The panel is filled on the first read of Native only, so rows or cells added afterwards
      // never appear, unlike Eto, which lays out later changes too.
      if (panel.Controls.Count > 0) return;
      panel.Padding = Padding.ToWinForms();
      panel.RowCount = Rows.Count;
      for (int r = 0; r < Rows.Count; r++)
      {
        var cells = Rows[r].Cells;
        panel.ColumnCount = Math.Max(panel.ColumnCount, cells.Count);
        // The last row takes the remaining height, as a text area under a button row does.
        panel.RowStyles.Add(r == Rows.Count - 1 ? new WF.RowStyle(WF.SizeType.Percent, 100) : new WF.RowStyle(WF.SizeType.AutoSize));
        for (int c = 0; c < cells.Count; c++)
        {
          var native = cells[c].Control.Native;
          native.Margin = new WF.Padding(Spacing.Width / 2, Spacing.Height / 2, Spacing.Width / 2, Spacing.Height / 2);
          panel.Controls.Add(native, c, r);
        }
      }
    }
  }

  public abstract class Window : Control
  {
    internal readonly WF.Form form = new WF.Form { StartPosition = WF.FormStartPosition.CenterScreen };
    internal override WF.Control Native => form;
    public string Title { get => form.Text; set => form.Text = value; }
    public bool Topmost { get => form.TopMost; set => form.TopMost = value; }
    /// <summary>
    /// Only stored here and never applied to the form, whereas in Eto the style changes the
    /// window's frame (None gives a borderless window).
    /// </summary>
    public WindowStyle WindowStyle { get; set; }
    public Padding Padding { get => new Padding(form.Padding.Left, form.Padding.Top, form.Padding.Right, form.Padding.Bottom); set => form.Padding = value.ToWinForms(); }
    Control content;
    public Control Content
    {
      get => content;
      set { content = value; form.Controls.Clear(); var n = value.Native; n.Dock = WF.DockStyle.Fill; form.Controls.Add(n); }
    }
  }

  public abstract class Dialog : Window
  {
    /// <summary>
    /// Both buttons are only stored here, so Enter and Escape do not press them as they do in Eto.
    /// </summary>
    public Button DefaultButton { get; set; }
    public Button AbortButton { get; set; }
  }

  public class Dialog<T> : Dialog
  {
    public T Result { get; set; }

    public Dialog() { }

    public void Close(T result)
    {
      Result = result;
      form.Close();
    }

    /// Shows the dialog modally; closing the window by other means keeps the Result set so far.
    public T ShowModal(Control owner)
    {
      form.ShowDialog(owner?.Native as WF.IWin32Window);
      return Result;
    }
  }
}
