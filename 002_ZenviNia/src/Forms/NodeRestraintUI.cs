/*
 * A six-checkbox panel that edits a node restraint: three translation flags and three rotation
 * flags. SetRestraint wraps the given restraint in a new object and pushes its flags into the
 * boxes. Each box's CheckedChanged handler then rebuilds Restraint.Value with only its own flag
 * replaced. GetRestraint hands back the edited object.
 */
using ZenviNia.GH.Structure;
using ZenviNia.Structure;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ZenviNia.Forms
{
    public class NodeRestraintUI : UserControl
    {
        IContainer components;
        private System.Windows.Forms.CheckBox checkX;
        private System.Windows.Forms.CheckBox checkY;
        private System.Windows.Forms.CheckBox checkZ;
        private System.Windows.Forms.CheckBox checkXx;
        private System.Windows.Forms.CheckBox checkYy;
        private System.Windows.Forms.CheckBox checkZz;

        /// <summary>
        /// Starts as a default restraint, so GetRestraint returns an object even if SetRestraint
        /// was never called; the handlers below replace its Value, not the object itself.
        /// </summary>
        internal GH_NodeRestraint Restraint = new GH_NodeRestraint();
        public NodeRestraintUI()
        {
            InitializeComponent();
        }
        internal GH_NodeRestraint GetRestraint()
        {
            return Restraint;
        }
        internal void SetRestraint(GH_NodeRestraint nr)
        {
            // The new object is assigned before any box is set, so the handlers fired by the
            // Checked assignments below write into it.
            Restraint = new GH_NodeRestraint(nr);
            // Setting Checked raises CheckedChanged when the state changes. The handler rebuilds
            // Value from Restraint, which already holds these flags, so the result is the same
            // restraint.
            checkX.Checked = Restraint.Value.X;
            checkY.Checked = Restraint.Value.Y;
            checkZ.Checked = Restraint.Value.Z;
            checkXx.Checked = Restraint.Value.XX;
            checkYy.Checked = Restraint.Value.YY;
            checkZz.Checked = Restraint.Value.ZZ;
        }

        private void checkX_CheckedChanged(object sender, EventArgs e)
        {
            // StructNodeRestraint is rebuilt whole with only X taken from the box. The other five
            // handlers do the same for their own flag, keeping the argument order X, Y, Z, XX, YY,
            // ZZ.
            Restraint.Value = new StructNodeRestraint(checkX.Checked, Restraint.Value.Y, Restraint.Value.Z, Restraint.Value.XX, Restraint.Value.YY, Restraint.Value.ZZ);
        }
        private void checkY_CheckedChanged(object sender, EventArgs e)
        {
            Restraint.Value = new StructNodeRestraint(Restraint.Value.X, checkY.Checked, Restraint.Value.Z, Restraint.Value.XX, Restraint.Value.YY, Restraint.Value.ZZ);
        }
        private void checkZ_CheckedChanged(object sender, EventArgs e)
        {
            Restraint.Value = new StructNodeRestraint(Restraint.Value.X, Restraint.Value.Y, checkZ.Checked, Restraint.Value.XX, Restraint.Value.YY, Restraint.Value.ZZ);
        }
        private void checkXx_CheckedChanged(object sender, EventArgs e)
        {
            Restraint.Value = new StructNodeRestraint(Restraint.Value.X, Restraint.Value.Y, Restraint.Value.Z, checkXx.Checked, Restraint.Value.YY, Restraint.Value.ZZ);
        }
        private void checkYy_CheckedChanged(object sender, EventArgs e)
        {
            Restraint.Value = new StructNodeRestraint(Restraint.Value.X, Restraint.Value.Y, Restraint.Value.Z, Restraint.Value.XX, checkYy.Checked, Restraint.Value.ZZ);
        }
        private void checkZz_CheckedChanged(object sender, EventArgs e)
        {
            Restraint.Value = new StructNodeRestraint(Restraint.Value.X, Restraint.Value.Y, Restraint.Value.Z, Restraint.Value.XX, Restraint.Value.YY, checkZz.Checked);
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)            
                components.Dispose();            
            base.Dispose(disposing);
        }
        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.checkX = new System.Windows.Forms.CheckBox();
            this.checkY = new System.Windows.Forms.CheckBox();
            this.checkZ = new System.Windows.Forms.CheckBox();
            this.checkXx = new System.Windows.Forms.CheckBox();
            this.checkYy = new System.Windows.Forms.CheckBox();
            this.checkZz = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // checkX
            // 
            this.checkX.AutoSize = true;
            this.checkX.Location = new System.Drawing.Point(18, 16);
            this.checkX.Name = "checkX";
            this.checkX.Size = new System.Drawing.Size(78, 17);
            this.checkX.TabIndex = 0;
            this.checkX.Text = "Translate X";
            this.checkX.UseVisualStyleBackColor = true;
            this.checkX.CheckedChanged += new System.EventHandler(this.checkX_CheckedChanged);
            // 
            // checkY
            // 
            this.checkY.AutoSize = true;
            this.checkY.Location = new System.Drawing.Point(18, 37);
            this.checkY.Name = "checkY";
            this.checkY.Size = new System.Drawing.Size(78, 17);
            this.checkY.TabIndex = 1;
            this.checkY.Text = "Translate Y";
            this.checkY.UseVisualStyleBackColor = true;
            this.checkY.CheckedChanged += new System.EventHandler(this.checkY_CheckedChanged);
            // 
            // checkZ
            // 
            this.checkZ.AutoSize = true;
            this.checkZ.Location = new System.Drawing.Point(18, 60);
            this.checkZ.Name = "checkZ";
            this.checkZ.Size = new System.Drawing.Size(78, 17);
            this.checkZ.TabIndex = 2;
            this.checkZ.Text = "Translate Z";
            this.checkZ.UseVisualStyleBackColor = true;
            this.checkZ.CheckedChanged += new System.EventHandler(this.checkZ_CheckedChanged);
            // 
            // checkXx
            // 
            this.checkXx.AutoSize = true;
            this.checkXx.Location = new System.Drawing.Point(18, 83);
            this.checkXx.Name = "checkXx";
            this.checkXx.Size = new System.Drawing.Size(85, 17);
            this.checkXx.TabIndex = 3;
            this.checkXx.Text = "Rotation  XX";
            this.checkXx.UseVisualStyleBackColor = true;
            this.checkXx.CheckedChanged += new System.EventHandler(this.checkXx_CheckedChanged);
            // 
            // checkYy
            // 
            this.checkYy.AutoSize = true;
            this.checkYy.Location = new System.Drawing.Point(18, 106);
            this.checkYy.Name = "checkYy";
            this.checkYy.Size = new System.Drawing.Size(85, 17);
            this.checkYy.TabIndex = 4;
            this.checkYy.Text = "Rotation YY";
            this.checkYy.UseVisualStyleBackColor = true;
            this.checkYy.CheckedChanged += new System.EventHandler(this.checkYy_CheckedChanged);
            // 
            // checkZz
            // 
            this.checkZz.AutoSize = true;
            this.checkZz.Location = new System.Drawing.Point(18, 129);
            this.checkZz.Name = "checkZz";
            this.checkZz.Size = new System.Drawing.Size(85, 17);
            this.checkZz.TabIndex = 5;
            this.checkZz.Text = "Rotation ZZ";
            this.checkZz.UseVisualStyleBackColor = true;
            this.checkZz.CheckedChanged += new System.EventHandler(this.checkZz_CheckedChanged);
            // 
            // ggRestraintUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.checkZz);
            this.Controls.Add(this.checkYy);
            this.Controls.Add(this.checkXx);
            this.Controls.Add(this.checkZ);
            this.Controls.Add(this.checkY);
            this.Controls.Add(this.checkX);
            this.Name = "ggRestraintUI";
            this.Size = new System.Drawing.Size(113, 161);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
