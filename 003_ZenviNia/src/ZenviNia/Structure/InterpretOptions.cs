/*
 * A modal dialog that edits the shared StructureModel.DocOptions object. The constructor creates
 * DocOptions if it is missing and copies each stored interpret setting into a checkbox, radio
 * button or the scale text box. The FormClosing handler copies every control back unless
 * DialogResult is Cancel, so the OK and Cancel buttons decide only whether edits are kept. Three
 * parent checkboxes enable or disable groups of dependent checkboxes. The scale is shown
 * multiplied by SolviFen.mScaleToCAD and stored divided by it.
 */
using System;
using System.Windows.Forms;
using ZenviNia.SolviFen;
using AXIS = ZenviNia.Structure.Elements.StructElem.OrientationAxis.AXIS;

namespace ZenviNia.Structure
{
    public class InterpretOptions : Form
    {
        private System.ComponentModel.IContainer components;
        private CheckBox cbGroupByType;
        private CheckBox cbAssemblies;
        private CheckBox cbGroupByFamily;
        private CheckBox cbCurveContours;
        private CheckBox cbUPlusSections;
        private Button buttonOK;
        private Label label4;
        private CheckBox cbProjectBeams;
        private NumericUpDown numPrecisionAngleDegree;
        private CheckBox cbCoordinateSystems;
        private CheckBox cbGroupRCReinforcementByStandard;
        private CheckBox cbColourBySectionStandard;
        private Button buttonCancel;
        private CheckBox cbMaterials;
        private CheckBox cbReinforcement;
        private CheckBox cbRCSection;
        private CheckBox cbSteelConnect;
        private CheckBox cbMasses;
        private CheckBox cbPlatesSlabs;
        private TabControl tabs;
        private TabPage tabSteel;
        private TabPage tabConcrete;
        private TabPage tabGeneral;
        private CheckBox cbSteelSections;
        private CheckBox cbSteelBeamsColumns;
        private TabPage tabProps;
        private CheckBox cbLORVILOR;
        private GroupBox groupBox1;
        private RadioButton rbAxisX;
        private RadioButton rbAxisY;
        private CheckBox cbScale;
        private TextBox tbScale;
        private Label label1;
        private GroupBox groupBox2;
        private RadioButton rbUp;
        private RadioButton rbDown;
        private CheckBox cbDisplayAsWire;
        private CheckBox cbIgnoreSteelTrusses;

        /// <summary>
        /// The fromFile argument only sets cbSteelConnect.Enabled to true. It has no other effect
        /// on loading or saving.
        /// </summary>
        public InterpretOptions(bool fromFile)
        {
            // This must run first because it creates the controls and wires their CheckedChanged
            // handlers. Each Checked assignment below fires its handler only when the value
            // differs from the designer default. For example, a stored false for GroupByType
            // disables cbPlatesSlabs and cbSteelBeamsColumns, but a stored true leaves them as the
            // designer left them.
            InitializeComponent();
            // The new object becomes the shared DocOptions, so the reads below and the writes in
            // FormClosing both go to it.
            if (StructureModel.DocOptions == null)
                StructureModel.DocOptions = new StructDocOptions("");

            cbGroupByType.Checked = StructureModel.DocOptions.InterpretOptionsGroupByType;
            cbAssemblies.Checked = StructureModel.DocOptions.InterpretOptionsAssemblies;
            cbCurveContours.Checked = StructureModel.DocOptions.InterpretOptionsCurveContour;
            cbGroupByFamily.Checked = StructureModel.DocOptions.InterpretOptionsGroupByFamily;
            cbProjectBeams.Checked = StructureModel.DocOptions.InterpretOptionsProjectBeams;
            cbCoordinateSystems.Checked = StructureModel.DocOptions.InterpretOptionsCoordinateSystems;
            cbGroupRCReinforcementByStandard.Checked = StructureModel.DocOptions.InterpretOptionsGroupRCReinforcementByStandard;
            cbColourBySectionStandard.Checked = StructureModel.DocOptions.InterpretOptionsColourBySectionStandard;
            cbRCSection.Checked = StructureModel.DocOptions.InterpretOptionsRCSection;
            cbReinforcement.Checked = StructureModel.DocOptions.InterpretOptionsRCReinforcement;
            cbMaterials.Checked = StructureModel.DocOptions.InterpretOptionsMaterials;
            cbUPlusSections.Checked = StructureModel.DocOptions.InterpretOptionsUPlusSections;
            cbSteelConnect.Checked = StructureModel.DocOptions.InterpretOptionsSteelConnect;
            cbMasses.Checked = StructureModel.DocOptions.InterpretOptionsMasses;
            cbPlatesSlabs.Checked = StructureModel.DocOptions.InterpretOptionsPlateSlabs;
            cbSteelSections.Checked = StructureModel.DocOptions.InterpretOptionsSteelSections;
            cbSteelBeamsColumns.Checked = StructureModel.DocOptions.InterpretOptionsSteelBeamsColumns;
            cbDisplayAsWire.Checked = StructureModel.DocOptions.InterpretOptionsDisplayAsWire;
            // The value is converted for display and reversed on save. For example, with a stored
            // scale of 0.5 and mScaleToCAD of 1000, the box shows "500". ToString uses the current
            // culture, matching double.Parse on close.
            tbScale.Text = (StructureModel.DocOptions.InterpretOptionsScale * SolviFen.SolviFen.mScaleToCAD).ToString();
            // Enum.Parse throws if PlanarizeAxis is null or is not an AXIS name. Any value other
            // than X leaves rbAxisY checked, as set in the designer.
            if (AXIS.X == (AXIS) Enum.Parse(typeof(AXIS), StructureModel.DocOptions.PlanarizeAxis))
                rbAxisX.Checked = true;
            cbIgnoreSteelTrusses.Checked = StructureModel.DocOptions.InterpretOptionsIgnoreSteelTrusses;
            cbScale.Checked = StructureModel.DocOptions.InterpretOptionsScaleFlag;
            // Exactly one of rbDown and rbUp ends up checked, so saving rbDown.Checked reproduces
            // the stored flag.
            if (StructureModel.DocOptions.InterpretOptionsNegativeZ)
                rbDown.Checked = true;
            else
                rbUp.Checked = true;

            if (fromFile)
                cbSteelConnect.Enabled = true;

            // These controls still show the loaded axis, scale and Z direction but cannot be
            // edited. FormClosing still writes their values back unchanged.
            groupBox1.Enabled = false;
            tbScale.Enabled = false;
            cbScale.Enabled = false;
            rbUp.Enabled = false;
            rbDown.Enabled = false;
        }

        private void InterpretOptions_Shown(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Closing by any route other than a Cancel result saves all fields into DocOptions.
        /// </summary>
        private void InterpretOptions_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (DialogResult != DialogResult.Cancel)
            {
                StructureModel.DocOptions.InterpretOptionsGroupByType = cbGroupByType.Checked;
                StructureModel.DocOptions.InterpretOptionsAssemblies = cbAssemblies.Checked;
                StructureModel.DocOptions.InterpretOptionsCurveContour = cbCurveContours.Checked;
                StructureModel.DocOptions.InterpretOptionsGroupByFamily = cbGroupByFamily.Checked;
                StructureModel.DocOptions.InterpretOptionsProjectBeams = cbProjectBeams.Checked;
                StructureModel.DocOptions.InterpretOptionsCoordinateSystems = cbCoordinateSystems.Checked;
                StructureModel.DocOptions.InterpretOptionsGroupRCReinforcementByStandard = cbGroupRCReinforcementByStandard.Checked;
                StructureModel.DocOptions.InterpretOptionsColourBySectionStandard = cbColourBySectionStandard.Checked;
                StructureModel.DocOptions.InterpretOptionsRCSection = cbRCSection.Checked;
                StructureModel.DocOptions.InterpretOptionsRCReinforcement = cbReinforcement.Checked;
                StructureModel.DocOptions.InterpretOptionsMaterials = cbMaterials.Checked;
                StructureModel.DocOptions.InterpretOptionsUPlusSections = cbUPlusSections.Checked;
                StructureModel.DocOptions.InterpretOptionsSteelConnect = cbSteelConnect.Checked;
                StructureModel.DocOptions.InterpretOptionsMasses = cbMasses.Checked;
                StructureModel.DocOptions.InterpretOptionsPlateSlabs = cbPlatesSlabs.Checked;
                StructureModel.DocOptions.InterpretOptionsSteelSections = cbSteelSections.Checked;
                StructureModel.DocOptions.InterpretOptionsSteelBeamsColumns = cbSteelBeamsColumns.Checked;
                StructureModel.DocOptions.InterpretOptionsIgnoreSteelTrusses = cbIgnoreSteelTrusses.Checked;
                StructureModel.DocOptions.InterpretOptionsScaleFlag = cbScale.Checked;
                StructureModel.DocOptions.InterpretOptionsNegativeZ = rbDown.Checked;
                // Any state other than rbAxisY checked stores X, so PlanarizeAxis always holds one
                // of the two names.
                if(rbAxisY.Checked)
                    StructureModel.DocOptions.PlanarizeAxis = AXIS.Y.ToString();
                else
                    StructureModel.DocOptions.PlanarizeAxis = AXIS.X.ToString();
                // double.Parse uses the current culture and throws FormatException for non-numeric
                // text. In that case the fields assigned above are already saved and DisplayAsWire
                // is not. This is the inverse of the constructor: "500" divided by 1000 stores
                // 0.5.
                StructureModel.DocOptions.InterpretOptionsScale = double.Parse(tbScale.Text) / SolviFen.SolviFen.mScaleToCAD;
                StructureModel.DocOptions.InterpretOptionsDisplayAsWire = cbDisplayAsWire.Checked;
            }
        }
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // Setting DialogResult on a form shown with ShowDialog closes it. FormClosing then
            // sees Cancel and leaves DocOptions untouched.
            DialogResult = DialogResult.Cancel;
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // DialogResult is set before Close so that FormClosing sees OK and saves.
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Four General-tab options can be used only while grouping by family is on. Disabling them
        /// keeps their Checked state, and FormClosing still saves it.
        /// </summary>
        private void cbGroupByFamily_CheckedChanged(object sender, EventArgs e)
        {
            if (cbGroupByFamily.Checked)
            {
                cbProjectBeams.Enabled = true;
                cbCoordinateSystems.Enabled = true;
                cbGroupRCReinforcementByStandard.Enabled = true;
                cbSteelSections.Enabled = true;
            }
            else
            {
                cbProjectBeams.Enabled = false;
                cbCoordinateSystems.Enabled = false;
                cbGroupRCReinforcementByStandard.Enabled = false;
                cbSteelSections.Enabled = false;
            }

        }

        private void cbSteelConnect_CheckedChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Plates/slabs and steel beams/columns can be changed only while group-by-type is checked.
        /// Their checked values persist either way.
        /// </summary>
        private void cbGroupByType_CheckedChanged(object sender, EventArgs e)
        {
            if (cbGroupByType.Checked)
            {
                cbPlatesSlabs.Enabled = true;
                cbSteelBeamsColumns.Enabled = true;
            }
            else
            {
                cbPlatesSlabs.Enabled = false;
                cbSteelBeamsColumns.Enabled = false;
            }
        }

        /// <summary>
        /// Colour-by-standard, curve contours and masses follow the assemblies checkbox the same
        /// way.
        /// </summary>
        private void cbAssemblies_CheckedChanged(object sender, EventArgs e)
        {
            if (cbAssemblies.Checked)
            {
                cbColourBySectionStandard.Enabled = true;
                cbCurveContours.Enabled = true;
                cbMasses.Enabled = true;
            }
            else
            {
                cbColourBySectionStandard.Enabled = false;
                cbCurveContours.Enabled = false;
                cbMasses.Enabled = false;
            }
        }

        private void cbProjectColumns_CheckedChanged(object sender, EventArgs e)
        {
        }

        private void cbProjectBeams_CheckedChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// This releases the designer components container when present, then lets the base Form
        /// dispose the controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// This builds and lays out the controls and wires the event handlers, including
        /// FormClosing. The Checked defaults set here are overridden by the constructor for every
        /// option it loads. Names and captions come from StringTable.ppk lookups by number.
        /// </summary>
        private void InitializeComponent()
        {
            cbGroupByType = new CheckBox();
            cbAssemblies = new CheckBox();
            cbGroupByFamily = new CheckBox();
            cbCurveContours = new CheckBox();
            cbUPlusSections = new CheckBox();
            buttonOK = new Button();
            label4 = new Label();
            cbProjectBeams = new CheckBox();
            numPrecisionAngleDegree = new NumericUpDown();
            cbCoordinateSystems = new CheckBox();
            cbGroupRCReinforcementByStandard = new CheckBox();
            cbColourBySectionStandard = new CheckBox();
            buttonCancel = new Button();
            cbMaterials = new CheckBox();
            cbReinforcement = new CheckBox();
            cbRCSection = new CheckBox();
            cbSteelConnect = new CheckBox();
            cbMasses = new CheckBox();
            cbPlatesSlabs = new CheckBox();
            tabs = new TabControl();
            tabSteel = new TabPage();
            tabConcrete = new TabPage();
            cbSteelBeamsColumns = new CheckBox();
            tabGeneral = new TabPage();
            cbDisplayAsWire = new CheckBox();
            cbSteelSections = new CheckBox();
            tabProps = new TabPage();
            groupBox2 = new GroupBox();
            rbUp = new RadioButton();
            rbDown = new RadioButton();
            label1 = new Label();
            tbScale = new TextBox();
            cbScale = new CheckBox();
            groupBox1 = new GroupBox();
            rbAxisX = new RadioButton();
            rbAxisY = new RadioButton();
            cbLORVILOR = new CheckBox();
            cbIgnoreSteelTrusses = new CheckBox();
            ((System.ComponentModel.ISupportInitialize)numPrecisionAngleDegree).BeginInit();
            tabs.SuspendLayout();
            tabSteel.SuspendLayout();
            tabConcrete.SuspendLayout();
            tabGeneral.SuspendLayout();
            tabProps.SuspendLayout();
            groupBox2.SuspendLayout();
            groupBox1.SuspendLayout();
            SuspendLayout();
            //
            // cbGroupByType
            //
            cbGroupByType.AutoSize = true;
            cbGroupByType.Checked = true;
            cbGroupByType.CheckState = CheckState.Checked;
            cbGroupByType.Location = new System.Drawing.Point(30, 11);
            cbGroupByType.Name = StringTable.ppk(19751);
            cbGroupByType.Size = new System.Drawing.Size(85, 17);
            cbGroupByType.TabIndex = 0;
            cbGroupByType.Text = StringTable.ppk(19719);
            cbGroupByType.UseVisualStyleBackColor = true;
            cbGroupByType.CheckedChanged += new EventHandler(cbGroupByType_CheckedChanged);
            //
            // cbAssemblies
            //
            cbAssemblies.AutoSize = true;
            cbAssemblies.Checked = true;
            cbAssemblies.CheckState = CheckState.Checked;
            cbAssemblies.Location = new System.Drawing.Point(30, 86);
            cbAssemblies.Name = StringTable.ppk(19789);
            cbAssemblies.Size = new System.Drawing.Size(147, 17);
            cbAssemblies.TabIndex = 1;
            cbAssemblies.Text = StringTable.ppk(19875);
            cbAssemblies.UseVisualStyleBackColor = true;
            cbAssemblies.CheckedChanged += new EventHandler(cbAssemblies_CheckedChanged);
            //
            // cbGroupByFamily
            //
            cbGroupByFamily.AutoSize = true;
            cbGroupByFamily.Checked = true;
            cbGroupByFamily.CheckState = CheckState.Checked;
            cbGroupByFamily.Location = new System.Drawing.Point(21, 18);
            cbGroupByFamily.Name = StringTable.ppk(19947);
            cbGroupByFamily.Size = new System.Drawing.Size(133, 17);
            cbGroupByFamily.TabIndex = 2;
            cbGroupByFamily.Text = StringTable.ppk(19952);
            cbGroupByFamily.UseVisualStyleBackColor = true;
            cbGroupByFamily.CheckedChanged += new EventHandler(cbGroupByFamily_CheckedChanged);
            //
            // cbCurveContours
            //
            cbCurveContours.AutoSize = true;
            cbCurveContours.Location = new System.Drawing.Point(48, 109);
            cbCurveContours.Name = StringTable.ppk(19911);
            cbCurveContours.Size = new System.Drawing.Size(179, 17);
            cbCurveContours.TabIndex = 3;
            cbCurveContours.Text = StringTable.ppk(19139);
            cbCurveContours.UseVisualStyleBackColor = true;
            //
            // cbUPlusSections
            //
            cbUPlusSections.AutoSize = true;
            cbUPlusSections.Location = new System.Drawing.Point(34, 46);
            cbUPlusSections.Name = StringTable.ppk(19236);
            cbUPlusSections.Size = new System.Drawing.Size(155, 17);
            cbUPlusSections.TabIndex = 5;
            cbUPlusSections.Text = StringTable.ppk(19255);
            cbUPlusSections.UseVisualStyleBackColor = true;
            //
            // buttonOK
            //
            buttonOK.Location = new System.Drawing.Point(3, 294);
            buttonOK.Name = StringTable.ppk(16796);
            buttonOK.Size = new System.Drawing.Size(178, 23);
            buttonOK.TabIndex = 7;
            buttonOK.Text = StringTable.ppk(16883);
            buttonOK.UseVisualStyleBackColor = true;
            buttonOK.Click += new EventHandler(buttonOK_Click);
            //
            // label4
            //
            label4.AutoSize = true;
            label4.Location = new System.Drawing.Point(6, 185);
            label4.Name = StringTable.ppk(32013);
            label4.Size = new System.Drawing.Size(235, 13);
            label4.TabIndex = 10;
            label4.Text = StringTable.ppk(32099);
            //
            // cbProjectBeams
            //
            cbProjectBeams.AutoSize = true;
            cbProjectBeams.Checked = true;
            cbProjectBeams.CheckState = CheckState.Checked;
            cbProjectBeams.Location = new System.Drawing.Point(45, 41);
            cbProjectBeams.Name = StringTable.ppk(32237);
            cbProjectBeams.Size = new System.Drawing.Size(175, 17);
            cbProjectBeams.TabIndex = 11;
            cbProjectBeams.Text = StringTable.ppk(32253);
            cbProjectBeams.UseVisualStyleBackColor = true;
            //
            // numPrecisionAngleDegree
            //
            numPrecisionAngleDegree.Enabled = false;
            numPrecisionAngleDegree.Location = new System.Drawing.Point(200, 201);
            numPrecisionAngleDegree.Maximum = new decimal(new int[] { 10, 0, 0, 0 });
            numPrecisionAngleDegree.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            numPrecisionAngleDegree.Name = StringTable.ppk(32220);
            numPrecisionAngleDegree.Size = new System.Drawing.Size(36, 20);
            numPrecisionAngleDegree.TabIndex = 12;
            numPrecisionAngleDegree.Value = new decimal(new int[] { 1, 0, 0, 0 });
            //
            // cbCoordinateSystems
            //
            cbCoordinateSystems.AutoSize = true;
            cbCoordinateSystems.Location = new System.Drawing.Point(45, 64);
            cbCoordinateSystems.Name = StringTable.ppk(32301);
            cbCoordinateSystems.Size = new System.Drawing.Size(191, 17);
            cbCoordinateSystems.TabIndex = 13;
            cbCoordinateSystems.Text = StringTable.ppk(32271);
            cbCoordinateSystems.UseVisualStyleBackColor = true;
            //
            // cbGroupRCReinforcementByStandard
            //
            cbGroupRCReinforcementByStandard.AutoSize = true;
            cbGroupRCReinforcementByStandard.Checked = true;
            cbGroupRCReinforcementByStandard.CheckState = CheckState.Checked;
            cbGroupRCReinforcementByStandard.Location = new System.Drawing.Point(45, 87);
            cbGroupRCReinforcementByStandard.Name = StringTable.ppk(32430);
            cbGroupRCReinforcementByStandard.Size = new System.Drawing.Size(160, 17);
            cbGroupRCReinforcementByStandard.TabIndex = 14;
            cbGroupRCReinforcementByStandard.Text = StringTable.ppk(32541);
            cbGroupRCReinforcementByStandard.UseVisualStyleBackColor = true;
            //
            // cbColourBySectionStandard
            //
            cbColourBySectionStandard.AutoSize = true;
            cbColourBySectionStandard.Location = new System.Drawing.Point(48, 131);
            cbColourBySectionStandard.Name = StringTable.ppk(32638);
            cbColourBySectionStandard.Size = new System.Drawing.Size(177, 17);
            cbColourBySectionStandard.TabIndex = 15;
            cbColourBySectionStandard.Text = StringTable.ppk(32587);
            cbColourBySectionStandard.UseVisualStyleBackColor = true;
            //
            // buttonCancel
            //
            buttonCancel.Location = new System.Drawing.Point(187, 294);
            buttonCancel.Name = StringTable.ppk(32693);
            buttonCancel.Size = new System.Drawing.Size(84, 23);
            buttonCancel.TabIndex = 16;
            buttonCancel.Text = StringTable.ppk(27671);
            buttonCancel.UseVisualStyleBackColor = true;
            buttonCancel.Click += new EventHandler(buttonCancel_Click);
            //
            // cbMaterials
            //
            cbMaterials.AutoSize = true;
            cbMaterials.Location = new System.Drawing.Point(34, 23);
            cbMaterials.Name = StringTable.ppk(26038);
            cbMaterials.Size = new System.Drawing.Size(131, 17);
            cbMaterials.TabIndex = 17;
            cbMaterials.Text = StringTable.ppk(25991);
            cbMaterials.UseVisualStyleBackColor = true;
            //
            // cbReinforcement
            //
            cbReinforcement.AutoSize = true;
            cbReinforcement.Checked = true;
            cbReinforcement.CheckState = CheckState.Checked;
            cbReinforcement.Location = new System.Drawing.Point(30, 204);
            cbReinforcement.Name = StringTable.ppk(26067);
            cbReinforcement.Size = new System.Drawing.Size(81, 17);
            cbReinforcement.TabIndex = 18;
            cbReinforcement.Text = StringTable.ppk(7477);
            cbReinforcement.UseVisualStyleBackColor = true;
            //
            // cbRCSection
            //
            cbRCSection.AutoSize = true;
            cbRCSection.Checked = true;
            cbRCSection.CheckState = CheckState.Checked;
            cbRCSection.Location = new System.Drawing.Point(30, 181);
            cbRCSection.Name = StringTable.ppk(7818);
            cbRCSection.Size = new System.Drawing.Size(79, 17);
            cbRCSection.TabIndex = 19;
            cbRCSection.Text = StringTable.ppk(7949);
            cbRCSection.UseVisualStyleBackColor = true;
            //
            // cbSteelConnect
            //
            cbSteelConnect.AutoSize = true;
            cbSteelConnect.Location = new System.Drawing.Point(34, 69);
            cbSteelConnect.Name = StringTable.ppk(6738);
            cbSteelConnect.Size = new System.Drawing.Size(99, 17);
            cbSteelConnect.TabIndex = 20;
            cbSteelConnect.Text = StringTable.ppk(6819);
            cbSteelConnect.UseVisualStyleBackColor = true;
            cbSteelConnect.CheckedChanged += new EventHandler(cbSteelConnect_CheckedChanged);
            //
            // cbMasses
            //
            cbMasses.AutoSize = true;
            cbMasses.Location = new System.Drawing.Point(48, 151);
            cbMasses.Name = StringTable.ppk(6843);
            cbMasses.Size = new System.Drawing.Size(135, 17);
            cbMasses.TabIndex = 15;
            cbMasses.Text = StringTable.ppk(6791);
            cbMasses.UseVisualStyleBackColor = true;
            //
            // cbPlatesSlabs
            //
            cbPlatesSlabs.AutoSize = true;
            cbPlatesSlabs.Location = new System.Drawing.Point(48, 34);
            cbPlatesSlabs.Name = StringTable.ppk(5851);
            cbPlatesSlabs.Size = new System.Drawing.Size(164, 17);
            cbPlatesSlabs.TabIndex = 3;
            cbPlatesSlabs.Text = StringTable.ppk(4224);
            cbPlatesSlabs.UseVisualStyleBackColor = true;
            //
            // tabs
            //
            tabs.Controls.Add(tabSteel);
            tabs.Controls.Add(tabConcrete);
            tabs.Controls.Add(tabGeneral);
            tabs.Controls.Add(tabProps);
            tabs.Location = new System.Drawing.Point(3, 12);
            tabs.Name = StringTable.ppk(4324);
            tabs.SelectedIndex = 0;
            tabs.Size = new System.Drawing.Size(272, 276);
            tabs.TabIndex = 21;
            //
            // tabSteel
            //
            tabSteel.Controls.Add(cbMaterials);
            tabSteel.Controls.Add(cbSteelConnect);
            tabSteel.Controls.Add(cbUPlusSections);
            tabSteel.Location = new System.Drawing.Point(4, 22);
            tabSteel.Name = StringTable.ppk(4492);
            tabSteel.Padding = new Padding(3);
            tabSteel.Size = new System.Drawing.Size(264, 250);
            tabSteel.TabIndex = 0;
            tabSteel.Text = StringTable.ppk(4503);
            tabSteel.UseVisualStyleBackColor = true;
            //
            // tabConcrete
            //
            tabConcrete.Controls.Add(cbSteelBeamsColumns);
            tabConcrete.Controls.Add(cbGroupByType);
            tabConcrete.Controls.Add(cbReinforcement);
            tabConcrete.Controls.Add(cbRCSection);
            tabConcrete.Controls.Add(cbPlatesSlabs);
            tabConcrete.Controls.Add(cbAssemblies);
            tabConcrete.Controls.Add(cbCurveContours);
            tabConcrete.Controls.Add(cbMasses);
            tabConcrete.Controls.Add(cbColourBySectionStandard);
            tabConcrete.Location = new System.Drawing.Point(4, 22);
            tabConcrete.Name = StringTable.ppk(4583);
            tabConcrete.Padding = new Padding(3);
            tabConcrete.Size = new System.Drawing.Size(264, 250);
            tabConcrete.TabIndex = 1;
            tabConcrete.Text = StringTable.ppk(4595);
            tabConcrete.UseVisualStyleBackColor = true;
            //
            // cbSteelBeamsColumns
            //
            cbSteelBeamsColumns.AutoSize = true;
            cbSteelBeamsColumns.Location = new System.Drawing.Point(48, 57);
            cbSteelBeamsColumns.Name = StringTable.ppk(4919);
            cbSteelBeamsColumns.Size = new System.Drawing.Size(125, 17);
            cbSteelBeamsColumns.TabIndex = 20;
            cbSteelBeamsColumns.Text = StringTable.ppk(4973);
            cbSteelBeamsColumns.UseVisualStyleBackColor = true;
            //
            // tabGeneral
            //
            tabGeneral.Controls.Add(cbIgnoreSteelTrusses);
            tabGeneral.Controls.Add(cbDisplayAsWire);
            tabGeneral.Controls.Add(cbSteelSections);
            tabGeneral.Controls.Add(cbGroupByFamily);
            tabGeneral.Controls.Add(cbProjectBeams);
            tabGeneral.Controls.Add(cbGroupRCReinforcementByStandard);
            tabGeneral.Controls.Add(cbCoordinateSystems);
            tabGeneral.Controls.Add(numPrecisionAngleDegree);
            tabGeneral.Controls.Add(label4);
            tabGeneral.Location = new System.Drawing.Point(4, 22);
            tabGeneral.Name = StringTable.ppk(4928);
            tabGeneral.Padding = new Padding(3);
            tabGeneral.Size = new System.Drawing.Size(264, 250);
            tabGeneral.TabIndex = 2;
            tabGeneral.Text = StringTable.ppk(3714);
            tabGeneral.UseVisualStyleBackColor = true;
            //
            // cbDisplayAsWire
            //
            cbDisplayAsWire.AutoSize = true;
            cbDisplayAsWire.Location = new System.Drawing.Point(21, 165);
            cbDisplayAsWire.Name = StringTable.ppk(3823);
            cbDisplayAsWire.Size = new System.Drawing.Size(124, 17);
            cbDisplayAsWire.TabIndex = 16;
            cbDisplayAsWire.Text = StringTable.ppk(3780);
            cbDisplayAsWire.UseVisualStyleBackColor = true;
            //
            // cbSteelSections
            //
            cbSteelSections.AutoSize = true;
            cbSteelSections.Location = new System.Drawing.Point(45, 110);
            cbSteelSections.Name = StringTable.ppk(3842);
            cbSteelSections.Size = new System.Drawing.Size(103, 17);
            cbSteelSections.TabIndex = 15;
            cbSteelSections.Text = StringTable.ppk(3866);
            cbSteelSections.UseVisualStyleBackColor = true;
            //
            // tabProps
            //
            tabProps.Controls.Add(groupBox2);
            tabProps.Controls.Add(label1);
            tabProps.Controls.Add(tbScale);
            tabProps.Controls.Add(cbScale);
            tabProps.Controls.Add(groupBox1);
            tabProps.Controls.Add(cbLORVILOR);
            tabProps.Location = new System.Drawing.Point(4, 22);
            tabProps.Name = StringTable.ppk(3960);
            tabProps.Padding = new Padding(3);
            tabProps.Size = new System.Drawing.Size(264, 250);
            tabProps.TabIndex = 3;
            tabProps.Text = StringTable.ppk(3907);
            tabProps.UseVisualStyleBackColor = true;
            //
            // groupBox2
            //
            groupBox2.Controls.Add(rbUp);
            groupBox2.Controls.Add(rbDown);
            groupBox2.Location = new System.Drawing.Point(26, 145);
            groupBox2.Name = StringTable.ppk(4081);
            groupBox2.Size = new System.Drawing.Size(200, 38);
            groupBox2.TabIndex = 9;
            groupBox2.TabStop = false;
            groupBox2.Text = StringTable.ppk(4093);
            //
            // rbUp
            //
            rbUp.AutoSize = true;
            rbUp.Location = new System.Drawing.Point(110, 15);
            rbUp.Name = StringTable.ppk(2109);
            rbUp.Size = new System.Drawing.Size(83, 17);
            rbUp.TabIndex = 1;
            rbUp.TabStop = true;
            rbUp.Text = StringTable.ppk(2161);
            rbUp.UseVisualStyleBackColor = true;
            //
            // rbDown
            //
            rbDown.AutoSize = true;
            rbDown.Location = new System.Drawing.Point(7, 15);
            rbDown.Name = StringTable.ppk(2141);
            rbDown.Size = new System.Drawing.Size(66, 17);
            rbDown.TabIndex = 0;
            rbDown.TabStop = true;
            rbDown.Text = StringTable.ppk(2198);
            rbDown.UseVisualStyleBackColor = true;
            //
            // label1
            //
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(26, 119);
            label1.Name = StringTable.ppk(2284);
            label1.Size = new System.Drawing.Size(84, 13);
            label1.TabIndex = 8;
            label1.Text = StringTable.ppk(2294);
            //
            // tbScale
            //
            tbScale.Location = new System.Drawing.Point(116, 112);
            tbScale.Name = StringTable.ppk(2263);
            tbScale.Size = new System.Drawing.Size(77, 20);
            tbScale.TabIndex = 7;
            //
            // cbScale
            //
            cbScale.AutoSize = true;
            cbScale.Location = new System.Drawing.Point(29, 90);
            cbScale.Name = StringTable.ppk(2341);
            cbScale.Size = new System.Drawing.Size(140, 17);
            cbScale.TabIndex = 5;
            cbScale.Text = StringTable.ppk(2360);
            cbScale.UseVisualStyleBackColor = true;
            //
            // groupBox1
            //
            groupBox1.Controls.Add(rbAxisX);
            groupBox1.Controls.Add(rbAxisY);
            groupBox1.Location = new System.Drawing.Point(26, 41);
            groupBox1.Name = StringTable.ppk(1365);
            groupBox1.Size = new System.Drawing.Size(133, 43);
            groupBox1.TabIndex = 4;
            groupBox1.TabStop = false;
            groupBox1.Text = StringTable.ppk(1527);
            //
            // rbAxisX
            //
            rbAxisX.AutoSize = true;
            rbAxisX.Location = new System.Drawing.Point(73, 19);
            rbAxisX.Name = StringTable.ppk(886);
            rbAxisX.Size = new System.Drawing.Size(54, 17);
            rbAxisX.TabIndex = 2;
            rbAxisX.Text = StringTable.ppk(15954);
            rbAxisX.UseVisualStyleBackColor = true;
            //
            // rbAxisY
            //
            rbAxisY.AutoSize = true;
            rbAxisY.Checked = true;
            rbAxisY.Location = new System.Drawing.Point(6, 19);
            rbAxisY.Name = StringTable.ppk(14624);
            rbAxisY.Size = new System.Drawing.Size(54, 17);
            rbAxisY.TabIndex = 3;
            rbAxisY.TabStop = true;
            rbAxisY.Text = StringTable.ppk(14637);
            rbAxisY.UseVisualStyleBackColor = true;
            //
            // cbLORVILOR
            //
            cbLORVILOR.AutoSize = true;
            cbLORVILOR.Checked = true;
            cbLORVILOR.CheckState = CheckState.Checked;
            cbLORVILOR.Enabled = false;
            cbLORVILOR.Location = new System.Drawing.Point(29, 18);
            cbLORVILOR.Name = StringTable.ppk(14642);
            cbLORVILOR.Size = new System.Drawing.Size(197, 17);
            cbLORVILOR.TabIndex = 1;
            cbLORVILOR.Text = StringTable.ppk(14595);
            cbLORVILOR.UseVisualStyleBackColor = true;
            //
            // cbIgnoreSteelTrusses
            //
            cbIgnoreSteelTrusses.AutoSize = true;
            cbIgnoreSteelTrusses.Location = new System.Drawing.Point(45, 133);
            cbIgnoreSteelTrusses.Name = StringTable.ppk(13695);
            cbIgnoreSteelTrusses.Size = new System.Drawing.Size(107, 17);
            cbIgnoreSteelTrusses.TabIndex = 17;
            cbIgnoreSteelTrusses.Text = StringTable.ppk(13652);
            cbIgnoreSteelTrusses.UseVisualStyleBackColor = true;
            //
            // InterpretOptions
            //
            AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(274, 322);
            Controls.Add(tabs);
            Controls.Add(buttonCancel);
            Controls.Add(buttonOK);
            Name = StringTable.ppk(13742);
            Text = StringTable.ppk(13697);
            FormClosing += new FormClosingEventHandler(InterpretOptions_FormClosing);
            ((System.ComponentModel.ISupportInitialize)numPrecisionAngleDegree).EndInit();
            tabs.ResumeLayout(false);
            tabSteel.ResumeLayout(false);
            tabSteel.PerformLayout();
            tabConcrete.ResumeLayout(false);
            tabConcrete.PerformLayout();
            tabGeneral.ResumeLayout(false);
            tabGeneral.PerformLayout();
            tabProps.ResumeLayout(false);
            tabProps.PerformLayout();
            groupBox2.ResumeLayout(false);
            groupBox2.PerformLayout();
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            ResumeLayout(false);
        }
    }
}
