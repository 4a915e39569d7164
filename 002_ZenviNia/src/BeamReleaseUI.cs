/*
 * A user control with six check boxes edits a six-flag element release held in mRelease.
 * setRelease loads a release and pushes each flag into its box. Each box's CheckedChanged handler
 * rebuilds the release with only that flag replaced. getRelease hands back the live object.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ZenviNia.GH.Structure;
using ZenviNia.Structure.Elements;

namespace ZenviNia
{
    public class BeamReleaseUI : System.Windows.Forms.UserControl
    {
        private IContainer components;
        private CheckBox checkR1;
        private CheckBox checkR2;
        private CheckBox checkR3;
        private CheckBox checkR4;
        private CheckBox checkR5;
        private CheckBox checkR6;
        /// <summary>
        /// getRelease returns this same reference, so a caller holding it sees every later box
        /// change.
        /// </summary>
        internal GH_ElemRelease mRelease = new GH_ElemRelease();
        public BeamReleaseUI()
        {
            InitializeComponent();
        }
        internal GH_ElemRelease getRelease() { return mRelease;  }
        internal void setRelease(GH_ElemRelease release)
        {
            // mRelease is replaced before any box is set. Each Checked assignment that changes a
            // box fires its handler, which rebuilds the value from mRelease, so the five flags not
            // yet pushed to boxes are read from the incoming release and kept. For example, if box
            // 1 flips to true, releaseChecked1 keeps y..zz as loaded.
            mRelease = new GH_ElemRelease(release);
            checkR1.Checked = mRelease.Value.x;
            checkR2.Checked = mRelease.Value.y;
            checkR3.Checked = mRelease.Value.z;
            checkR4.Checked = mRelease.Value.xx;
            checkR5.Checked = mRelease.Value.yy;
            checkR6.Checked = mRelease.Value.zz;
        }
        /// <summary>
        /// Boxes 1–6 map in order to x, y, z, xx, yy, zz. Each handler builds a new
        /// StructElementRelease from the current value with only its own position taken from the
        /// box.
        /// </summary>
        private void releaseChecked1(object sender, EventArgs e) { mRelease.Value = new StructElementRelease(checkR1.Checked, mRelease.Value.y, mRelease.Value.z, mRelease.Value.xx, mRelease.Value.yy, mRelease.Value.zz); }
        private void releaseChecked2(object sender, EventArgs e) { mRelease.Value = new StructElementRelease(mRelease.Value.x, checkR2.Checked, mRelease.Value.z, mRelease.Value.xx, mRelease.Value.yy, mRelease.Value.zz); }
        private void releaseChecked3(object sender, EventArgs e) { mRelease.Value = new StructElementRelease(mRelease.Value.x, mRelease.Value.y, checkR3.Checked, mRelease.Value.xx, mRelease.Value.yy, mRelease.Value.zz); }
        private void releaseChecked4(object sender, EventArgs e) { mRelease.Value = new StructElementRelease(mRelease.Value.x, mRelease.Value.y, mRelease.Value.z, checkR4.Checked, mRelease.Value.yy, mRelease.Value.zz); }
        private void releaseChecked5(object sender, EventArgs e) { mRelease.Value = new StructElementRelease(mRelease.Value.x, mRelease.Value.y, mRelease.Value.z, mRelease.Value.xx, checkR5.Checked, mRelease.Value.zz); }
        private void releaseChecked6(object sender, EventArgs e) { mRelease.Value = new StructElementRelease(mRelease.Value.x, mRelease.Value.y, mRelease.Value.z, mRelease.Value.xx, mRelease.Value.yy, checkR6.Checked); }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // components is never assigned in InitializeComponent, so the null check is what
                // prevents an exception here.
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// The boxes stack at x=18 about 21–23 pixels apart, and each CheckedChanged is wired to
        /// its matching handler.
        /// </summary>
        private void InitializeComponent()
        {
            this.checkR1 = new System.Windows.Forms.CheckBox();
            this.checkR2 = new System.Windows.Forms.CheckBox();
            this.checkR3 = new System.Windows.Forms.CheckBox();
            this.checkR4 = new System.Windows.Forms.CheckBox();
            this.checkR5 = new System.Windows.Forms.CheckBox();
            this.checkR6 = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // checkR1
            // 
            this.checkR1.AutoSize = true;
            this.checkR1.Location = new System.Drawing.Point(18, 16);
            this.checkR1.Name = "checkR1";
            this.checkR1.Size = new System.Drawing.Size(73, 17);
            this.checkR1.TabIndex = 0;
            this.checkR1.Text = "Release1";
            this.checkR1.UseVisualStyleBackColor = true;
            this.checkR1.CheckedChanged += new System.EventHandler(this.releaseChecked1);
            // 
            // checkR2
            // 
            this.checkR2.AutoSize = true;
            this.checkR2.Location = new System.Drawing.Point(18, 37);
            this.checkR2.Name = "checkR2";
            this.checkR2.Size = new System.Drawing.Size(73, 17);
            this.checkR2.TabIndex = 1;
            this.checkR2.Text = "Release2";
            this.checkR2.UseVisualStyleBackColor = true;
            this.checkR2.CheckedChanged += new System.EventHandler(this.releaseChecked2);
            // 
            // checkR3
            // 
            this.checkR3.AutoSize = true;
            this.checkR3.Location = new System.Drawing.Point(18, 60);
            this.checkR3.Name = "checkR3";
            this.checkR3.Size = new System.Drawing.Size(73, 17);
            this.checkR3.TabIndex = 2;
            this.checkR3.Text = "Release3";
            this.checkR3.UseVisualStyleBackColor = true;
            this.checkR3.CheckedChanged += new System.EventHandler(this.releaseChecked3);
            // 
            // checkR4
            // 
            this.checkR4.AutoSize = true;
            this.checkR4.Location = new System.Drawing.Point(18, 83);
            this.checkR4.Name = "checkR4";
            this.checkR4.Size = new System.Drawing.Size(78, 17);
            this.checkR4.TabIndex = 3;
            this.checkR4.Text = "Release11";
            this.checkR4.UseVisualStyleBackColor = true;
            this.checkR4.CheckedChanged += new System.EventHandler(this.releaseChecked4);
            // 
            // checkR5
            // 
            this.checkR5.AutoSize = true;
            this.checkR5.Location = new System.Drawing.Point(18, 106);
            this.checkR5.Name = "checkR5";
            this.checkR5.Size = new System.Drawing.Size(78, 17);
            this.checkR5.TabIndex = 4;
            this.checkR5.Text = "Release22";
            this.checkR5.UseVisualStyleBackColor = true;
            this.checkR5.CheckedChanged += new System.EventHandler(this.releaseChecked5);
            // 
            // checkR6
            // 
            this.checkR6.AutoSize = true;
            this.checkR6.Location = new System.Drawing.Point(18, 129);
            this.checkR6.Name = "checkR6";
            this.checkR6.Size = new System.Drawing.Size(78, 17);
            this.checkR6.TabIndex = 5;
            this.checkR6.Text = "Release33";
            this.checkR6.UseVisualStyleBackColor = true;
            this.checkR6.CheckedChanged += new System.EventHandler(this.releaseChecked6);
            // 
            // BeamReleaseUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.checkR6);
            this.Controls.Add(this.checkR5);
            this.Controls.Add(this.checkR4);
            this.Controls.Add(this.checkR3);
            this.Controls.Add(this.checkR2);
            this.Controls.Add(this.checkR1);
            this.Name = "BeamReleaseUI";
            this.Size = new System.Drawing.Size(113, 161);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
