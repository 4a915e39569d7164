/*
 * Defines a hidden, floating Grasshopper parameter that bakes the model when it is double-clicked
 * or when its Bake menu item is chosen. It also defines the canvas attributes that draw this
 * parameter and an abstract component base with subclasses for each category. Bake options live in
 * the per-document settings that EnsureSettings returns, so the menu toggles, Read and performBake
 * all act on the same flags. The base component checks the use case on every solve and throws
 * unless the check reports Valid. Static helpers walk a document's objects to select, lock, unlock
 * or hide components derived from ggGHComp, then refresh the active canvas.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino;

namespace ZenviNia.GH
{
    /// <summary>
    /// Floating parameter with locally stored string data. It is the bake trigger, and its context
    /// menu edits the bake options and runs the document-wide component helpers.
    /// </summary>
    public class GH_GGBakeStructure : GH_Param<GH_String>, IGH_StateAwareObject
    {
        /// <summary>
        /// Read sets this to the instance being read, so when a document holds several copies, the
        /// last one read is kept.
        /// </summary>
        internal static GH_GGBakeStructure inst = null;
        /// <summary>
        /// CollectVolatileData_Custom wraps this as the single output item on each solve.
        /// </summary>
        internal string state = "";
        // Files copied beside the model on the next bake; a newly observed document starts with none.
        internal static System.Collections.Generic.List<string> sm_copyFiles = null;
        /// <summary>
        /// The name and the nickname each come from a separate call to Triggers.resourceGuid(). The
        /// attributes draw the nickname beside the switch.
        /// </summary>
        public GH_GGBakeStructure() : base(new GH_InstanceDescription(Triggers.resourceGuid(), Triggers.resourceGuid(), "Bake model to active Rhino model.", ggGHInit.tabName, ggGHInit.subCategoryProject)) { }
        public override GH_Exposure Exposure
        {
            // Hidden exposure keeps the parameter off the ribbon panels.
            get { return GH_Exposure.hidden; }
        }
        /// <summary>
        /// Passes the shared document settings' BakeOptions to ggGHUtil.bakeVirtual, so the NewFile
        /// and PlaceInClipboard flags toggled in the menu apply to this bake.
        /// </summary>
        internal void performBake()
        {
            ggGHSettingsDocObject go = ggGHSettingsDocObject.EnsureSettings(this);
            ggGHUtil.bakeVirtual(go.BakeOptions);
        }
        protected override void CollectVolatileData_Custom()
        {
            // Clearing first keeps the output at exactly one item, even if data is left over from
            // an earlier collection.
            m_data.Clear();
            m_data.Append(new GH_String(state));
        }
        public override void CreateAttributes()
        {
            // Replaces the default parameter look with the name-plus-switch capsule drawing.
            m_attributes = new GH_GGBakeSwitchAttributes(this);
        }
        public void LoadState(string state)
        {
            // Passing false expires the parameter without starting a new solution from here.
            ExpireSolution(false);
        }
        public override void AppendAdditionalMenuItems(System.Windows.Forms.ToolStripDropDown menu)
        {
            System.Windows.Forms.ToolStripSeparator tss = GH_DocumentObject.Menu_AppendSeparator(menu);
            ggGHSettingsDocObject go = ggGHSettingsDocObject.EnsureSettings(this);
            // Each toggle shows its current flag as the check mark. The flags are read from the
            // settings every time the menu opens, so values restored by Read appear at once.
            GH_DocumentObject.Menu_AppendItem(menu, "Produce new Rhino model on Bake", NewModelToggle, true, go.BakeOptions.NewFile);
            GH_DocumentObject.Menu_AppendItem(menu, "Place into clipboard", ClipboardToggle, true, go.BakeOptions.PlaceInClipboard);
            GH_DocumentObject.Menu_AppendItem(menu, "Disable platinum license notifications", LicenseToggle, true, ggGHUtil.LicenseSuppression);
            GH_DocumentObject.Menu_AppendSeparator(menu);
            // Unlike the double-click, this item runs performBake only and does not expire the
            // layout or the solution afterwards.
            GH_DocumentObject.Menu_AppendItem(menu, "Bake", Menu_Clicked, true, false);
            // The submenu groups the static helpers that act on every ggGHComp-derived component
            // in this parameter's document.
            System.Windows.Forms.ToolStripMenuItem open = GH_DocumentObject.Menu_AppendItem(menu, "ggSpatialStructureInterface");
            GH_DocumentObject.Menu_AppendItem(open.DropDown, "Select all ggSSI Components", SelectSSI);
            GH_DocumentObject.Menu_AppendItem(open.DropDown, "Enable ggSSI Components", EnableSSI);
            GH_DocumentObject.Menu_AppendItem(open.DropDown, "Disable ggSSI Components", DisableSSI);
            GH_DocumentObject.Menu_AppendItem(open.DropDown, "Show ggSSI preview geometry", EnablePreviewSSI);
            GH_DocumentObject.Menu_AppendItem(open.DropDown, "Hide ggSSI preview geometry", DisablePreviewSSI);
            // Delegates to ggGuidComp.MinimizeUniqueIds for the document that holds this
            // parameter.
            GH_DocumentObject.Menu_AppendItem(menu, "ggGuid set name to minimum unique?", MinimizeUniqueIDs);
        }
        protected void ClipboardToggle(object sender, EventArgs e)
        {
            ggGHSettingsDocObject go = ggGHSettingsDocObject.EnsureSettings(this);
            // Flips the flag in the shared document settings; the next performBake and the next
            // menu check mark both use the new value.
            go.BakeOptions.PlaceInClipboard = !go.BakeOptions.PlaceInClipboard;
        }
        protected void NewModelToggle(object sender, EventArgs e)
        {
            ggGHSettingsDocObject go = ggGHSettingsDocObject.EnsureSettings(this);
            go.BakeOptions.NewFile = !go.BakeOptions.NewFile;
        }
        protected void LicenseToggle(object sender, EventArgs e)
        {
            // This flag is static on ggGHUtil rather than stored in the document settings, so it
            // is shared across documents.
            ggGHUtil.LicenseSuppression = !ggGHUtil.LicenseSuppression;
        }
        protected void Menu_Clicked(object sender, EventArgs e)
        {
            performBake();
        }
        protected void SelectSSI(object sender, EventArgs e)
        {
            ggGHComp.SelectSSI(OnPingDocument());
        }
        protected void DisableSSI(object sender, EventArgs e)
        {
            ggGHComp.enableSSI(OnPingDocument(), false);
        }
        protected void EnableSSI(object sender, EventArgs e)
        {
            ggGHComp.enableSSI(OnPingDocument(), true);
        }
        protected void DisablePreviewSSI(object sender, EventArgs e)
        {
            // Passes hidden = true, so this handler hides the previews; EnablePreviewSSI passes
            // false to show them.
            ggGHComp.previewStatusSSI(OnPingDocument(), true);
        }
        protected void EnablePreviewSSI(object sender, EventArgs e)
        {
            ggGHComp.previewStatusSSI(OnPingDocument(), false);
        }
        protected void MinimizeUniqueIDs(object sender, EventArgs e)
        {
            ggGuidComp.MinimizeUniqueIds(OnPingDocument());
        }
        protected void OpenMenu_Clicked(object sender, EventArgs e)
        {
            System.Windows.Forms.MessageBox.Show("This function is future coding", "ggSpatialControl Options", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
        }
        /// <summary>
        /// Restores the two bake flags into the shared settings. A key that is missing leaves the
        /// current value unchanged, because TryGetBoolean fails and the assignment is skipped.
        /// </summary>
        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            inst = this;
            // The same local is reused for both keys; it is only copied into the settings when the
            // read for that key succeeds.
            bool b = false;
            ggGHSettingsDocObject go = ggGHSettingsDocObject.EnsureSettings(this);
            if(reader.TryGetBoolean("BakeToClipboard", ref b))
                go.BakeOptions.PlaceInClipboard = b;
            if (reader.TryGetBoolean("NewBakeFile", ref b))
                go.BakeOptions.NewFile = b;
            // The base reader restores the parameter's own fields after the bake flags are
            // applied.
            return base.Read(reader);
        }
        public string SaveState()
        {
            // Returns a fixed string whatever the parameter's state.
            return "Generic";
        }
        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            return base.Write(writer);
        }
        public override GH_ParamData DataType
        {
            // Local data type: the parameter holds its own data instead of collecting it from
            // sources.
            get { return GH_ParamData.local; }
        }

        public override GH_ParamKind Kind
        {
            // Floating kind: the parameter stands alone on the canvas and is not owned by a
            // component.
            get { return GH_ParamKind.floating; }
        } 

        public override Guid ComponentGuid
        {
            // This fixed id is how saved files find this type again, so changing it stops existing
            // documents from loading the parameter.
            get { return new Guid("6d5328c5-aedf-463d-b39d-573e26daf1d9"); }
        }
        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.ggBake; }
        }
        /// <summary>
        /// Turning off icon display keeps the nickname-and-switch layout in use whatever the canvas
        /// icon setting is.
        /// </summary>
        public override bool IconCapableUI { get { return false; } }
    }
    /// <summary>
    /// Draws the owner as a text capsule holding its nickname, followed by a switch capsule that
    /// carries the output grip. A left double-click bakes.
    /// </summary>
    public class GH_GGBakeSwitchAttributes : GH_Attributes<GH_GGBakeStructure>
    {
        protected GH_Capsule mNameCapsule;
        protected GH_Capsule mSwitchCapsule;
        private const int SWITCH_DIAMETER = 40;
        /// <summary>
        /// There is an output grip but no input grip, so wires can only leave the parameter.
        /// </summary>
        public override bool HasOutputGrip { get { return true; } }
        public override bool HasInputGrip { get { return false; } }
        public override bool TooltipEnabled => false;
        public GH_GGBakeSwitchAttributes(GH_GGBakeStructure owner)
          : base(owner)
        {
            // Laying out in the constructor gives Bounds a value before the first PrepareForRender
            // reads it.
            PerformLayout();
        }
        public override void ExpireLayout()
        {
            // Disposing and nulling both capsules makes PrepareForRender rebuild them from the new
            // Bounds on the next draw.
            base.ExpireLayout();
            if (mNameCapsule != null)
            {
                mNameCapsule.Dispose();
                mNameCapsule = null;
            }
            if (mSwitchCapsule != null)
            {
                mSwitchCapsule.Dispose();
                mSwitchCapsule = null;
            }
        }
        protected override void Layout()
        {
            Size size = GH_FontServer.MeasureString(Owner.NickName, GH_FontServer.Standard);
            // Bounds include the switch width. For example, a nickname 60 wide gives max(20, 70) +
            // 40 = 110 wide and 20 high; a name shorter than 10 still gets 20 + 40.
            Bounds = new RectangleF(this.Pivot.X, this.Pivot.Y, Math.Max(20F, (float)(size.Width + 10)) + (float)SWITCH_DIAMETER, 20F);
        }
        public override GH_ObjectResponse RespondToMouseDoubleClick(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                // After baking, the layout is expired and the solution is recomputed (true), so
                // the canvas and the output refresh.
                Owner.performBake();
                ExpireLayout();
                Owner.ExpireSolution(true);
                return GH_ObjectResponse.Handled;
            }
            return GH_ObjectResponse.Ignore;
        }
        protected override void PrepareForRender(GH_Canvas iCanvas)
        {
            // ExpireLayout clears both capsules together, so normally both blocks run in one pass.
            // This one must come first, because it shrinks Bounds so that Bounds.Right marks where
            // the switch starts.
            if (mNameCapsule == null)
            {
                RectangleF box = Bounds;
                // Continuing the example: 110 - 40 = 70 wide for the name capsule, and the height
                // is raised from 20 to 26.
                float width = box.Width - (float)SWITCH_DIAMETER;
                box.Width = width;
                box.Height = 26F;
                Bounds = box;
                mNameCapsule = GH_Capsule.CreateTextCapsule(box, box, GH_Palette.Hidden, Owner.NickName);
            }
            if (mSwitchCapsule == null)
            {
                // The switch sits at x = pivot + 70, is 40 by 26, and Bounds is then widened back
                // to 110 so hit-testing covers both capsules.
                RectangleF bounds = new RectangleF(Bounds.Right, Bounds.Y, 40, 26);
                mSwitchCapsule = GH_Capsule.CreateCapsule(bounds, GH_Palette.Normal);
                bounds = Bounds;
                bounds.Width += (float)SWITCH_DIAMETER;
                Bounds = bounds;
                // The grip is added after Bounds are restored, so OutputGrip reflects the final
                // 26-high box, with its centre 13 below the pivot.
                mSwitchCapsule.AddOutputGrip(this.OutputGrip.Y);
            }
        }
        protected override void Render(GH_Canvas canvas, System.Drawing.Graphics graphics, GH_CanvasChannel channel)
        {
            if (channel == GH_CanvasChannel.Objects)
            {
                RectangleF bounds = Bounds;
                // Skips drawing when the bounds, grown by a 10-unit margin, fall outside the
                // viewport.
                if (!canvas.Viewport.IsVisible(ref bounds, 10F))
                    return;
                mNameCapsule.Render(canvas.Graphics, Selected, Owner.Locked, true);
                mSwitchCapsule.Render(canvas.Graphics, Selected, Owner.Locked, false);
                // The icon is only drawn above 0.4 zoom, where a 24-pixel image stays legible.
                if (canvas.Viewport.Zoom > 0.4)
                {
                    Rectangle noPower = new Rectangle();
                    noPower.Width = noPower.Height = 24;
                    // Centres the 24-pixel icon in the switch: a 40-wide box puts it 8 in from the
                    // left and 1 below the top.
                    noPower.X = mSwitchCapsule.Box.X + (mSwitchCapsule.Box.Width - 24) / 2;
                    noPower.Y = mSwitchCapsule.Box.Y + 1;
                    canvas.Graphics.DrawImage(Properties.Resources.ggBake, noPower);
                }
            }
        }
    }
    /// <summary>
    /// Abstract base for the plugin's components. It remembers the Rhino objects from its last bake
    /// and gates each solve on the use-case check.
    /// </summary>
    public abstract class ggGHComp : GH_Component
    {
        private static bool complained = false;
        protected List<int> mExistData = new List<int>();
        /// <summary>
        /// Ids of the Rhino objects from this component's previous bake; BakeGeometry deletes them
        /// before baking again.
        /// </summary>
        internal List<Guid> localGuids = new List<Guid>();
        internal static string NewLine = Environment.NewLine;
        protected string m_strName = "Name", GravityString = "Load", LocalString = "Local", SelfName = "Load";
        public override GH_Exposure Exposure {  get { return GH_Exposure.hidden; } }
        /// <summary>
        /// The parameterless constructor passes the same template string for all five description
        /// fields.
        /// </summary>
        public ggGHComp() : base(ggUtil.MakeFieldString(ggUtil._template), ggUtil.MakeFieldString(ggUtil._template), ggUtil.MakeFieldString(ggUtil._template), ggUtil.MakeFieldString(ggUtil._template), ggUtil.MakeFieldString(ggUtil._template)) { }
        void paramChange(object sender, GH_ParamServerEventArgs e)
        {

            switch(e.ParameterSide)
            {
                default:
                    break;
            }
        }
        public ggGHComp(Grasshopper.Kernel.GH_InstanceDescription description) : base(description.Name, description.NickName, description.Description, description.Category, description.SubCategory) { }
        public ggGHComp(string sName, string sAbbreviation, string sDescription, string sCategory, string sSubCategory) : base(sName, sAbbreviation, sDescription, sCategory, sSubCategory) { }
        /// <summary>
        /// Replaces the previous bake: each earlier id is deleted from doc first. Then the caller's
        /// list reference is kept, so any ids the base call adds to it are the ones the next bake
        /// deletes.
        /// </summary>
        public override void BakeGeometry(RhinoDoc doc, List<Guid> obj_ids)
        {
            for (int i = 0; i < localGuids.Count; i++)
                ggGHUtil.deleteRhinoStructureElement(doc, localGuids[i]);
            localGuids = obj_ids;
            base.BakeGeometry(doc, obj_ids);
        }
            protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager) { }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager) { }

        /// <summary>
        /// Any state other than Valid throws. Error carries only the checker's message; other
        /// states also name the active use case. Grasshopper reports the exception as an error on
        /// the component.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Document doc = OnPingDocument();
            string sMessage = "";
            ggUseCaseManager.UseCaseState eRes = ggUseCaseManager.checkUseCase(ref sMessage);
            switch (eRes)
            {
                case ggUseCaseManager.UseCaseState.Valid:
                    break;
                case ggUseCaseManager.UseCaseState.Error:
                    throw new Exception(sMessage);
                default:
                    throw new Exception(sMessage + System.Environment.NewLine + "Active use case " + ggSpatialControl.ActiveUseCase);
            }
        }
        /// <summary>
        /// Selects every ggGHComp-derived component and leaves the selection of other objects
        /// unchanged.
        /// </summary>
        public static void SelectSSI(GH_Document doc)
        {
            List<GH_Component> components = new List<GH_Component>();
            foreach (IGH_DocumentObject obj in doc.Objects)
            {
                GH_Component c = obj as GH_Component;
                if (c == null)
                    continue;
                if(c is ggGHComp)
                    c.Attributes.Selected = true;
            }
            // The active canvas is null when no editor canvas exists, so the refresh is skipped
            // then.
            GH_Canvas canvas = Grasshopper.Instances.ActiveCanvas;
            if (canvas != null)
                canvas.Refresh();
        }
        public static void enableSSI(GH_Document doc, bool enable)
        {
            // Stores the requested flag in the global ggGHInit settings before the components are
            // changed.
            ggGHInit.Instance.settings.ggLocked = enable;
            List<GH_Component> components = new List<GH_Component>();
            if (enable)
            {
                foreach (IGH_DocumentObject obj in doc.Objects)
                {
                    GH_Component c = obj as GH_Component;
                    if (c == null)
                        continue;
                    if (c is ggGHComp == false)
                        continue;
                    // Unlocked components are expired with recompute so they solve again
                    // immediately.
                    c.Locked = false;
                    c.ExpireSolution(true);
                }
            }
            else
            {
                foreach (IGH_DocumentObject obj in doc.Objects)
                {
                    GH_Component c = obj as GH_Component;
                    if (c == null)
                        continue;
                    if (c is ggGHComp == false)
                        continue;
                    // Locked components are expired without a recompute, since they no longer
                    // solve.
                    c.Locked = true;
                    c.ExpireSolution(false);
                }
            }
            GH_Canvas canvas = Grasshopper.Instances.ActiveCanvas;
            if (canvas != null)
                canvas.Refresh();
        }
        /// <summary>
        /// With hidden true, the preview of every ggGHComp-derived component is hidden; components
        /// already in the requested state are skipped, so only changed ones expire their preview.
        /// </summary>
        public static void previewStatusSSI(GH_Document doc, bool hidden)
        {
            List<GH_Component> components = new List<GH_Component>();
            foreach (IGH_DocumentObject obj in doc.Objects)
            {
                GH_Component c = obj as GH_Component;
                if (c == null)
                    continue;
                ggGHComp comp = c as ggGHComp;
                if (comp == null)
                    continue;
                if (comp.Hidden == hidden)
                    continue;
                comp.Hidden = hidden;
                comp.ExpirePreview(true);
            }
            GH_Canvas canvas = Grasshopper.Instances.ActiveCanvas;
            if (canvas != null)
                canvas.Refresh();
        }
        /// <summary>
        /// True only when the active Rhino document's model units are feet or inches; with no
        /// active document the result is false.
        /// </summary>
        protected bool isActiveRhinoImperial()
        {
            RhinoDoc rd = RhinoDoc.ActiveDoc;
            if (rd != null)
            {
                UnitSystem us = rd.ModelUnitSystem;
                return us == UnitSystem.Feet || us == UnitSystem.Inches;
            }
            return false;
        }
        /// <summary>
        /// Non-throwing counterpart of the check in SolveInstance. It adds an Error runtime message
        /// and returns false, and an empty message is replaced with one naming the active use case.
        /// </summary>
        protected bool validate()
        {
            string sMes = "";
            switch (ggUseCaseManager.checkUseCase(ref sMes))
            {
                case ggUseCaseManager.UseCaseState.Valid:
                    return true;
                default:
                    if (string.IsNullOrEmpty(sMes))
                        sMes = "Error forming use case " + ggSpatialControl.ActiveUseCase;
                    this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, sMes );
                    return false;
            }
        }
    }
    public abstract class ggGHSolveBase : ggGHComp
    {
        /// <summary>
        /// The first call marks startup as done and returns true; every later call returns whether
        /// the last solve succeeded.
        /// </summary>
        internal virtual bool completeStartup() { if (startupComplete) return mLastSolveSuccessful; startupComplete = true; return true; }
        internal bool startupComplete = false, mLastSolveSuccessful = true;
        // A solve component with wired inputs waits in a staged solution until the components
        // feeding it have run.
        internal bool IsStaged() { return Params.Input.Exists(p => p.Sources.Count > 0); }

        public ggGHSolveBase(string sName, string sAbbreviation, string sDescription, string sCategory, string sSubCategory) : base(sName, sAbbreviation, sDescription, sCategory, sSubCategory) { }
        public override void ClearData()
        {
            // Clearing data in the Blank phase marks the last solve as failed, so completeStartup
            // returns false after startup until the flag is set again.
            if (Phase == GH_SolutionPhase.Blank)
                mLastSolveSuccessful = false;
            base.ClearData();
        }
    }
    /// <summary>
    /// Element components derive from ggGuidCompIFC instead of ggGHComp directly and are filed
    /// under the element subcategory of the plugin tab.
    /// </summary>
    public abstract class ggGHCompStructureElement : ggGuidCompIFC
    {
        public ggGHCompStructureElement(string sName, string sAbbreviation, string sDescription) : base(sName, sAbbreviation, sDescription, ggGHInit.tabName, ggGHInit.subCategoryElement) {}
    }
    public abstract class ggGHCompStructureDesign : ggGHComp
    {
        public ggGHCompStructureDesign(string sName, string sAbbreviation, string sDescription) : base(sName, sAbbreviation, sDescription, ggGHInit.tabName, ggGHInit.subCategoryDesign) { }
    }
    public abstract class ggGHCompProject : ggGHComp
    {
        public ggGHCompProject(string sName, string sAbbreviation, string sDescription) : base(sName, sAbbreviation, sDescription, ggGHInit.tabName, ggGHInit.subCategoryProject) { }
    }
    public abstract class ggGHCompStructureAttributes : ggGHComp
    {
        public ggGHCompStructureAttributes(string sName, string sAbbreviation, string sDescription) : base(sName, sAbbreviation, sDescription, ggGHInit.tabName, ggGHInit.subCategoryUtil) { }
    }
    /// <summary>
    /// Reuses the utility subcategory through its base. The constructor is protected, so only
    /// subclasses can call it.
    /// </summary>
    public abstract class ggGHCompStructureAttributeCurve : ggGHCompStructureAttributes
    {
        protected ggGHCompStructureAttributeCurve(string sName, string sAbbreviation, string sDescription) : base(sName, sAbbreviation, sDescription) { }
    }
    public abstract class ggGHCompStructureAttributeMaterial : ggGHComp
    {
        public ggGHCompStructureAttributeMaterial(string sName, string sAbbreviation, string sDescription) : base(sName, sAbbreviation, sDescription, ggGHInit.tabName, ggGHInit.subCategoryMaterial) { }
    }
    public abstract class ggGHCompStructureAttributePoint : ggGHComp
    {

        public ggGHCompStructureAttributePoint(string sName, string sAbbreviation, string sDescription) : base(sName, sAbbreviation, sDescription, ggGHInit.tabName, ggGHInit.subCategoryPoint) { }
    }
}
