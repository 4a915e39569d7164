/*
 * A small form that lets the user pick a name from a combo box, or type one when it is editable.
 * The constructor runs InitializeComponent first and then replaces the designer's button texts and
 * title with the caller's. OK copies the combo text into nomList and closes with DialogResult.OK,
 * while Cancel closes with DialogResult.Cancel.
 */
#region Using Directives
using System;
using System.Windows.Forms;
#endregion

namespace ZenviNia.Structure
{
  public class ListDlg : System.Windows.Forms.Form
  {
    private System.ComponentModel.IContainer components;
    internal System.Windows.Forms.Button OkButton;
    /// <summary>
    /// Hides Form.CancelButton. InitializeComponent also sets base.CancelButton to this button, so
    /// Esc triggers it.
    /// </summary>
    internal new System.Windows.Forms.Button CancelButton;
    internal System.Windows.Forms.ComboBox ItemsCombo;
    public string nomList;

    public ListDlg(string[] listnames, string strOKButton, string strAbortButton, string title, bool editable)
      {
      InitializeComponent();
      ItemsCombo.Items.AddRange(listnames);
      OkButton.Text = strOKButton;
      CancelButton.Text = strAbortButton;
      this.Text = title;

      // In a fixed list only existing entries can be chosen, and the first is preselected. An
      // empty listnames would make SelectedIndex = 0 throw, so this mode needs at least one name.
      if (!editable)
        {
        ItemsCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        ItemsCombo.SelectedIndex = 0;
        }
      else
        {
        ItemsCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDown;
        }
      }

    protected override void Dispose(bool disposing)
      {
      if (disposing)
        {
        if (components != null)
          {
          components.Dispose();
          }
        }
      base.Dispose(disposing);
      }

    private void InitializeComponent()
      {
      this.ItemsCombo = new System.Windows.Forms.ComboBox();
      this.OkButton = new System.Windows.Forms.Button();
      this.CancelButton = new System.Windows.Forms.Button();
      this.SuspendLayout();
      this.ItemsCombo.FormattingEnabled = true;
      this.ItemsCombo.Location = new System.Drawing.Point(22, 31);
      this.ItemsCombo.Name = "comboBox";
      this.ItemsCombo.Size = new System.Drawing.Size(220, 21);
      this.ItemsCombo.TabIndex = 0;
      this.OkButton.Location = new System.Drawing.Point(22, 88);
      this.OkButton.Name = "okbutton";
      this.OkButton.Size = new System.Drawing.Size(98, 23);
      this.OkButton.TabIndex = 1;
      this.OkButton.Text = "OK";
      this.OkButton.UseVisualStyleBackColor = true;
      this.OkButton.Click += new System.EventHandler(this.okbutton_Click);
      this.CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.CancelButton.Location = new System.Drawing.Point(137, 88);
      this.CancelButton.Name = "cancelbutton";
      this.CancelButton.Size = new System.Drawing.Size(105, 23);
      this.CancelButton.TabIndex = 2;
      this.CancelButton.Text = "Cancel";
      this.CancelButton.UseVisualStyleBackColor = true;
      this.CancelButton.Click += new System.EventHandler(this.cancelbutton_Click);
      this.AcceptButton = this.OkButton;
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      base.CancelButton = this.CancelButton;
      this.ClientSize = new System.Drawing.Size(274, 134);
      this.Controls.Add(this.CancelButton);
      this.Controls.Add(this.OkButton);
      this.Controls.Add(this.ItemsCombo);
      this.Name = "ListDlg";
      this.Text = "Defined Lists";
      this.ResumeLayout(false);
      }

    private void cancelbutton_Click(object sender, System.EventArgs e)
      {
      DialogResult = System.Windows.Forms.DialogResult.Cancel;
      Close();
      }

    private void okbutton_Click(object sender, System.EventArgs e)
      {
      // nomList is set only here. After Cancel it keeps its earlier value, null by default, and in
      // editable mode it can hold text that is not in the list.
      nomList = ItemsCombo.Text;
      DialogResult = System.Windows.Forms.DialogResult.OK;
      Close();
      }

    }
  }
