/*
 * A user control for bake options builds all its designer controls, then removes the name, index,
 * type, list and extra controls, leaving three check boxes shown. The primary and additional boxes
 * write through to static fields. Every instance therefore opens with the last choice made in any
 * instance. The other handlers have empty bodies, and the secondary box's state is not stored.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ZenviNia.Forms
{
    public class BakeUI : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// These flags are static, so they are shared by every BakeUI and persist after a control
        /// is disposed.
        /// </summary>
        internal static bool mOptionChecked = false;
        internal static bool mSecondaryFlag = false;
        internal static bool mDefaultFlag = true;
        internal static bool mPrimaryChecked = false;
        private IContainer components;
        private CheckBox checkPrimary;
        private ComboBox comboType;
        private NumericUpDown numericIndex;
        private Label labelType;
        private Label labelIndex;
        /// <summary>
        /// listItems is still created and reachable through this field after the constructor takes
        /// it out of Controls.
        /// </summary>
        internal ListBox listItems;
        private CheckBox checkSecondary;
        private CheckBox checkOption;
        private TextBox textName;
        private Label labelName;
        private CheckBox checkExtra;
        public BakeUI()
        {
            InitializeComponent();
            // Removal only hides these controls: the fields still reference them, and their event
            // handlers stay attached.
            this.Controls.Remove(labelType);
            this.Controls.Remove(labelIndex);
            this.Controls.Remove(numericIndex);
            this.Controls.Remove(comboType);
            this.Controls.Remove(listItems);
            this.Controls.Remove(labelName);
            this.Controls.Remove(textName);
            this.Controls.Remove(checkExtra);
            // The statics are restored after InitializeComponent so the boxes exist. Setting
            // Checked fires the handlers, which write the same value back.
            checkPrimary.Checked = mPrimaryChecked;
            checkOption.Checked = mOptionChecked;
        }
        private void primaryChecked(object sender, EventArgs e) { mPrimaryChecked = checkPrimary.Checked; }
        private void typeSelected(object sender, EventArgs e) { }
        private void indexChanged(object sender, EventArgs e) { }
        private void controlLeave(object sender, EventArgs e) { }
        private void controlVisibleChanged(object sender, EventArgs e) { }
        private void controlEnter(object sender, EventArgs e) { }
        private void typeValidated(object sender, EventArgs e) { }
        private void typeLeave(object sender, EventArgs e) { }
        private void controlMouseLeave(object sender, EventArgs e) { }
        private void extraChecked(object sender, EventArgs e) { }
        private void itemSelected(object sender, EventArgs e) { }
        private void secondaryChecked(object sender, EventArgs e) { }
        private void optionChecked(object sender, EventArgs e) { mOptionChecked = checkOption.Checked; }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// numericIndex allows 0 to 1,000,000, built from the decimal int-array constructor. Its
        /// BeginInit/EndInit pair brackets the property setup.
        /// </summary>
        private void InitializeComponent()
        {
            this.checkPrimary = new System.Windows.Forms.CheckBox();
            this.comboType = new System.Windows.Forms.ComboBox();
            this.numericIndex = new System.Windows.Forms.NumericUpDown();
            this.labelType = new System.Windows.Forms.Label();
            this.labelIndex = new System.Windows.Forms.Label();
            this.listItems = new System.Windows.Forms.ListBox();
            this.checkSecondary = new System.Windows.Forms.CheckBox();
            this.checkOption = new System.Windows.Forms.CheckBox();
            this.textName = new System.Windows.Forms.TextBox();
            this.labelName = new System.Windows.Forms.Label();
            this.checkExtra = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.numericIndex)).BeginInit();
            this.SuspendLayout();
            // 
            // checkPrimary
            // 
            this.checkPrimary.AutoSize = true;
            this.checkPrimary.Location = new System.Drawing.Point(12, 3);
            this.checkPrimary.Name = "checkPrimary";
            this.checkPrimary.Size = new System.Drawing.Size(128, 17);
            this.checkPrimary.TabIndex = 2;
            this.checkPrimary.Text = "Primary option";
            this.checkPrimary.UseVisualStyleBackColor = true;
            this.checkPrimary.CheckedChanged += new System.EventHandler(this.primaryChecked);
            // 
            // comboType
            // 
            this.comboType.FormattingEnabled = true;
            this.comboType.Location = new System.Drawing.Point(9, 161);
            this.comboType.Name = "comboType";
            this.comboType.Size = new System.Drawing.Size(77, 21);
            this.comboType.TabIndex = 3;
            this.comboType.SelectedIndexChanged += new System.EventHandler(this.typeSelected);
            this.comboType.Leave += new System.EventHandler(this.typeLeave);
            this.comboType.Validated += new System.EventHandler(this.typeValidated);
            // 
            // numericIndex
            // 
            this.numericIndex.Location = new System.Drawing.Point(9, 135);
            this.numericIndex.Maximum = new decimal(new int[] { 1000000, 0, 0, 0 });
            this.numericIndex.Name = "numericIndex";
            this.numericIndex.Size = new System.Drawing.Size(76, 20);
            this.numericIndex.TabIndex = 4;
            this.numericIndex.ValueChanged += new System.EventHandler(this.indexChanged);
            // 
            // labelType
            // 
            this.labelType.AutoSize = true;
            this.labelType.Location = new System.Drawing.Point(91, 164);
            this.labelType.Name = "labelType";
            this.labelType.Size = new System.Drawing.Size(34, 13);
            this.labelType.TabIndex = 5;
            this.labelType.Text = "Type";
            // 
            // labelIndex
            // 
            this.labelIndex.AutoSize = true;
            this.labelIndex.Location = new System.Drawing.Point(91, 137);
            this.labelIndex.Name = "labelIndex";
            this.labelIndex.Size = new System.Drawing.Size(33, 13);
            this.labelIndex.TabIndex = 6;
            this.labelIndex.Text = "Index";
            // 
            // listItems
            // 
            this.listItems.FormattingEnabled = true;
            this.listItems.Location = new System.Drawing.Point(9, 121);
            this.listItems.Name = "listItems";
            this.listItems.Size = new System.Drawing.Size(136, 82);
            this.listItems.TabIndex = 8;
            this.listItems.SelectedIndexChanged += new System.EventHandler(this.itemSelected);
            // 
            // checkSecondary
            // 
            this.checkSecondary.AutoSize = true;
            this.checkSecondary.Location = new System.Drawing.Point(11, 49);
            this.checkSecondary.Name = "checkSecondary";
            this.checkSecondary.Size = new System.Drawing.Size(110, 17);
            this.checkSecondary.TabIndex = 9;
            this.checkSecondary.Text = "Secondary option";
            this.checkSecondary.UseVisualStyleBackColor = true;
            this.checkSecondary.CheckedChanged += new System.EventHandler(this.secondaryChecked);
            // 
            // checkOption
            // 
            this.checkOption.AutoSize = true;
            this.checkOption.Location = new System.Drawing.Point(12, 26);
            this.checkOption.Name = "checkOption";
            this.checkOption.Size = new System.Drawing.Size(136, 17);
            this.checkOption.TabIndex = 10;
            this.checkOption.Text = "Additional option";
            this.checkOption.UseVisualStyleBackColor = true;
            this.checkOption.CheckedChanged += new System.EventHandler(this.optionChecked);
            // 
            // textName
            // 
            this.textName.Location = new System.Drawing.Point(9, 95);
            this.textName.Name = "textName";
            this.textName.Size = new System.Drawing.Size(74, 20);
            this.textName.TabIndex = 11;
            // 
            // labelName
            // 
            this.labelName.AutoSize = true;
            this.labelName.Location = new System.Drawing.Point(91, 98);
            this.labelName.Name = "labelName";
            this.labelName.Size = new System.Drawing.Size(46, 13);
            this.labelName.TabIndex = 12;
            this.labelName.Text = "Name";
            // 
            // checkExtra
            // 
            this.checkExtra.AutoSize = true;
            this.checkExtra.Location = new System.Drawing.Point(12, 72);
            this.checkExtra.Name = "checkExtra";
            this.checkExtra.Size = new System.Drawing.Size(135, 17);
            this.checkExtra.TabIndex = 7;
            this.checkExtra.Text = "Extra option";
            this.checkExtra.UseVisualStyleBackColor = true;
            this.checkExtra.CheckedChanged += new System.EventHandler(this.extraChecked);
            // 
            // BakeUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.labelName);
            this.Controls.Add(this.textName);
            this.Controls.Add(this.checkOption);
            this.Controls.Add(this.checkSecondary);
            this.Controls.Add(this.listItems);
            this.Controls.Add(this.checkExtra);
            this.Controls.Add(this.labelIndex);
            this.Controls.Add(this.labelType);
            this.Controls.Add(this.numericIndex);
            this.Controls.Add(this.comboType);
            this.Controls.Add(this.checkPrimary);
            this.Name = "BakeUI";
            this.Size = new System.Drawing.Size(152, 213);
            this.VisibleChanged += new System.EventHandler(this.controlVisibleChanged);
            this.Enter += new System.EventHandler(this.controlEnter);
            this.Leave += new System.EventHandler(this.controlLeave);
            this.MouseLeave += new System.EventHandler(this.controlMouseLeave);
            ((System.ComponentModel.ISupportInitialize)(this.numericIndex)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
