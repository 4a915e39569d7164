/*
 * Provides shared Grasshopper parts: an area-unit value type, an integer parameter that stores
 * enum values and converts older saved layouts to integers, component bases that draw one or two
 * push buttons under the component body, a bake component with its context menu, and the assembly
 * info shown in the library banner. The button bases install ggGHButtonComponent_Attributes in
 * CreateAttributes. Mouse-down on a button sets that button's Activate flag and captures the
 * mouse. Mouse-up over the button expires the owner's solution, so SolveInstance can call
 * ButtonActivate or ButtonTwoActivate to tell a click apart from an ordinary recompute.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.ComponentModel;

using Rhino;
using Rhino.Geometry;
using Rhino.Runtime;
using Rhino.Collections;
using Rhino.DocObjects;
using Rhino.Display;
using Rhino.Render;
using Rhino.Commands;
using Rhino.DocObjects.Tables;
using Rhino.Geometry.Intersect;
using Rhino.UI;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Data;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Special;


namespace ZenviNia.GH
{
    public class GH_AreaUnit : GH_SSIEnum<Units.Area>
    {
        /// <summary>
        /// With no argument, the value starts at Units.Area.m2.
        /// </summary>
        public GH_AreaUnit() : base(Units.Area.m2) { }
        public GH_AreaUnit(Units.Area archType) : base(archType) { }
    }

    public class ParameterInsertPoint : ggEnumParam<ZenviNia.Structure.Props.InsertPoint>
    {
        public ParameterInsertPoint() : base() { }

        /// <summary>
        /// Grasshopper matches saved parameters to their class by this Guid, so changing it stops
        /// existing definitions from finding this parameter.
        /// </summary>
        public override Guid ComponentGuid => new Guid("57518E8B-C88C-4DA2-85B1-A9C33D43B626");
    }
    /// <summary>
    /// Stores enum members as plain integers through Param_Integer, and overrides Read so that
    /// older files keeping the member as a name string still load. TEnum is limited to struct and
    /// IConvertible so that Convert.ToInt32 can turn a parsed member into its integer.
    /// </summary>
    public abstract class ggEnumParam<TEnum> : Grasshopper.Kernel.Parameters.Param_Integer where TEnum : struct, IConvertible
    {
        /// <summary>
        /// By default the chunk name and the item name are both the enum's type name, which is the
        /// name Read looks for in the older layouts.
        /// </summary>
        protected ggEnumParam()
        {
            m_chunkname = m_itemName = typeof(TEnum).Name;
        }
        protected ggEnumParam(string chunkName, string itemName)
        {
            m_chunkname = chunkName;
            m_itemName = itemName;
        }
        /// <summary>
        /// Hidden exposure keeps the parameter out of the component tabs; it is only created by
        /// code or by loading a file.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;
        string m_chunkname = "";
        string m_itemName;
        /// <summary>
        /// Read has three cases. A "UniqueName" chunk means the nested per-path layout. Otherwise,
        /// a "VolatileData" chunk holding a single item named after the enum type is parsed as a
        /// member name. Otherwise, base.Read alone handles the data. Enum.TryParse here ignores
        /// case and also accepts numeric strings, so a stored "3" becomes 3 even if no member has
        /// that value.
        /// </summary>
        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            string sName = typeof(TEnum).Name;
            GH_IO.Serialization.GH_IReader chunk = null;
            List<int> recoveredValues = new List<int>();
            if (reader.ChunkExists("UniqueName"))
            {
                // The chunk is removed from the reader before base.Read runs, so the base class
                // never sees the older layout. Its contents are still held in chunk for the
                // rebuild further down.
                chunk = reader.FindChunk("UniqueName");
                if (chunk != null)
                    ((GH_IO.Serialization.GH_Chunk)reader).RemoveChunk("UniqueName");
            }
            else
            {
                // Chunks are scanned from last to first, and every matching "VolatileData" chunk
                // adds one value. Only the first sub-chunk of each is looked at, and only when it
                // has exactly one item.
                for (int i = reader.ChunkCount - 1; i >= 0; i--)
                {
                    if (string.Compare(reader.Chunks[i].Name, "VolatileData", true) == 0 && (reader.Chunks[i] as GH_IO.Serialization.GH_Chunk).ChunkCount > 0)
                    {
                        GH_IO.Serialization.GH_Chunk ch = (reader.Chunks[i] as GH_IO.Serialization.GH_Chunk).Chunks[0] as GH_IO.Serialization.GH_Chunk;
                        if (ch.ItemCount == 1)
                        {
                            GH_IO.Types.GH_Item item = ch.Items[0];
                            if (string.Compare(item.Name, sName, true) == 0)
                            {
                                string type = item._string;
                                if (type != null)
                                {
                                    if (Enum.TryParse(type, true, out TEnum t))
                                        recoveredValues.Add(Convert.ToInt32(t));
                                }

                            }
                        }
                    }
                }
            }
            // Any exception from base.Read is swallowed so the recovery steps below still run.
            // This matters when the stored data is in a layout the integer parameter cannot read.
            try
            {
                base.Read(reader);
            }
            catch (Exception)
            {
            }
            // Recovered values are appended to branch {0} after base.Read has filled
            // PersistentData, and the method returns at once, so the "UniqueName" rebuild below is
            // skipped.
            if (recoveredValues.Count > 0)
            {
                List<GH_Integer> gg = PersistentData.EnsurePath(new GH_Path(0));
                for (int i = 0; i < recoveredValues.Count; i++)
                    gg.Add(new GH_Integer(recoveredValues[i]));
                return true;
            }
            if (chunk != null)
            {
                // The nested layout replaces whatever base.Read produced. If the chunk has no
                // "PathCount", the parameter ends up with no persistent data at all.
                base.PersistentData.Clear();
                int pathCount = 0;
                if (!chunk.TryGetInt32("PathCount", ref pathCount))
                    return true;

                for (int i = 0; i < pathCount; i++)
                {
                    GH_IO.Serialization.GH_IReader pathChunk = chunk.FindChunk("Path", i);
                    string strPath = pathChunk.GetString("BranchPath");
                    GH_Path path = new GH_Path();
                    path.FromString(strPath);
                    List<GH_Integer> lOut = base.PersistentData.EnsurePath(path);
                    // The per-branch item count is also stored under the name "PathCount", here
                    // inside each "Path" chunk.
                    int param = pathChunk.GetInt32("PathCount");
                    for (int j = 0; j < param; j++)
                    {
                        GH_IO.Serialization.GH_IReader itemChunk = pathChunk.FindChunk("Item", j);
                        // A missing "Item" chunk becomes a null entry, so later items keep their
                        // index within the branch.
                        if (itemChunk == null)
                            lOut.Add(null);
                        else
                        {
                            GH_IO.Serialization.GH_IReader itemChunk3 = itemChunk.FindChunk(m_chunkname);
                            if (itemChunk3 != null)
                            {
                                // An item named like the chunk is read as a member name. An
                                // unparsable name becomes a null entry rather than a default
                                // value.
                                if (itemChunk3.ItemExists(m_chunkname))
                                {
                                    if (Enum.TryParse(itemChunk3.GetString(m_chunkname), true, out TEnum result))
                                        lOut.Add(new GH_Integer(Convert.ToInt32(result)));
                                    else
                                        lOut.Add(null);
                                }
                                else
                                {
                                    // Without that named item, each item is tried as a member name
                                    // first and then falls back to its stored 32-bit integer.
                                    foreach (GH_IO.Types.GH_Item item in (itemChunk3 as GH_IO.Serialization.GH_IChunk).Items)
                                    {
                                        if (Enum.TryParse(item._string, true, out TEnum result))
                                            lOut.Add(new GH_Integer(Convert.ToInt32(result)));
                                        else
                                            lOut.Add(new GH_Integer(item._int32));
                                    }
                                }
                            }
                            else
                            {
                                // Items with no sub-chunk named after the enum are taken as plain
                                // integers.
                                foreach (GH_IO.Types.GH_Item item2 in (itemChunk as GH_IO.Serialization.GH_IChunk).Items)
                                    lOut.Add(new GH_Integer(item2._int32));
                            }
                        }
                    }
                }
            }
            return true;
        }
    }

    /// <summary>
    /// A button component that derives directly from GH_Component. getButtonText labels the first
    /// button. Returning a non-empty string from getButtonTextTwo adds a second button, and
    /// returning empty keeps one.
    /// </summary>
    public abstract class ggGHButtonComponentNonSolve : GH_Component
    {
        public abstract string getButtonText();
        public virtual string getButtonTextTwo() { return ""; }
        public ggGHButtonComponentNonSolve() : base("GG button (non solve)", "Button", "GG Button Component non-solve", "Params", "Params")
        {
        }
        public ggGHButtonComponentNonSolve(string sName, string sAbbreviation, string sDescription, string sCategory, string sSubCategory) : base(sName, sAbbreviation, sDescription, sCategory, sSubCategory)
        {
        }
        public override void CreateAttributes()
        {
            // The labels are read once, here, when the attributes are created. Text that changes
            // later is not shown until the attributes are created again.
            m_attributes = new ggGHButtonComponent_Attributes(this, getButtonText(), getButtonTextTwo());
        }
        /// <summary>
        /// Returns false when the attributes are missing or are not button attributes.
        /// </summary>
        protected bool ButtonActivate() { return (m_attributes as ggGHButtonComponent_Attributes)?.Activate ?? false; }
        protected bool ButtonTwoActivate() { return (m_attributes as ggGHButtonComponent_Attributes)?.Activate2 ?? false; }
    }
    /// <summary>
    /// The same button behaviour as ggGHButtonComponentNonSolve, built on ggGHSolveBase instead of
    /// GH_Component.
    /// </summary>
    public abstract class ggGHButtonComponentSolveBase : ggGHSolveBase
    {
        public abstract string getButtonText();
        public virtual string getButtonTextTwo() { return ""; }
        public ggGHButtonComponentSolveBase() : base("GG button (solve)", "Button", "GG Button Component solve", "Params", "Params")
        {
        }
        public ggGHButtonComponentSolveBase(string sName, string sAbbreviation, string sDescription, string sCategory, string sSubCategory) : base(sName, sAbbreviation, sDescription, sCategory, sSubCategory)
        {
        }
        public override void CreateAttributes()
        {
            m_attributes = new ggGHButtonComponent_Attributes(this, getButtonText(), getButtonTextTwo());
        }
        protected bool ButtonActivate() { return (m_attributes as ggGHButtonComponent_Attributes)?.Activate ?? false; }
        protected bool ButtonTwoActivate() { return (m_attributes as ggGHButtonComponent_Attributes)?.Activate2 ?? false; }
    }
    /// <summary>
    /// Component attributes that add one or two 22-pixel button rows under the standard component
    /// body, draw them, and turn left clicks into solution expiries.
    /// </summary>
    public class ggGHButtonComponent_Attributes : GH_ComponentAttributes
    {
        public ggGHButtonComponent_Attributes(GH_Component owner, string buttonText1, string buttonText2) : base(owner)
        {
            m_buttonText1 = buttonText1;
            // A null or empty second label leaves isTwo false. Layout, Render and both mouse
            // handlers then ignore the second button.
            if(!string.IsNullOrEmpty(buttonText2))
            {
                isTwo = true;
                m_buttonText2 = buttonText2;
            }
        }
        string m_buttonText1;
        string m_buttonText2;
        bool isTwo = false;
        Rectangle m_BtnRec1
        {
            get { return btnRec1; }
            set { btnRec1 = value; }
        }
        Rectangle m_BtnRec2
        {
            get { return btnRec2; }
            set { btnRec2 = value; }
        }
        /// <summary>
        /// True from a left press on button one until the next left release. Read through
        /// ButtonActivate during the solve that the release triggers.
        /// </summary>
        public bool Activate;
        public bool Activate2;
        /// <summary>
        /// The bounds grow by 22 per button, and each button takes one row, shrunk by 2 pixels on
        /// every side. For example, a body at Y 0 with height 60 and two buttons grows to height
        /// 104. Button one's row starts at 60, so its rectangle is at Y 62 with height 18. Button
        /// two's row starts at 82, so its rectangle is at Y 84.
        /// </summary>
        protected override void Layout()
        {
            base.Layout();
            Rectangle rectangle1 = GH_Convert.ToRectangle(base.Bounds);
            bool oneLine = !isTwo;
            int num = oneLine ? 1 : 2;
            rectangle1.Height += 22 * num;
            Rectangle rectangle = rectangle1;
            rectangle.Y = rectangle.Bottom - 22 * num;
            rectangle.Height = 22;
            rectangle.Inflate(-2, -2);
            if (isTwo)
            {
                Rectangle rectangle2 = rectangle1;
                rectangle2.Y = rectangle2.Bottom - 22;
                rectangle2.Height = 22;
                rectangle2.Inflate(-2, -2);
                m_BtnRec2 = rectangle2;
            }

            // Bounds must be enlarged after the button rectangles are worked out from them, or the
            // rows would fall outside the component's hit area and outline.
            base.Bounds = rectangle1;
            m_BtnRec1 = rectangle;
        }
        protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
        {
            base.Render(canvas, graphics, channel);
            // Buttons are drawn only on the Objects channel, on top of the base rendering. A
            // button shows grey while it is pressed and black otherwise.
            if (channel == GH_CanvasChannel.Objects)
            {
                if (Activate)
                {
                    GH_Capsule button2 = GH_Capsule.CreateTextCapsule(m_BtnRec1, m_BtnRec1, GH_Palette.Grey, m_buttonText1, 2, 0);
                    button2.Render(graphics, base.Selected, ((IGH_ActiveObject)Owner).Locked, false);
                    // Each capsule is disposed right after it is drawn, because a new one is built
                    // on every render.
                    button2.Dispose();
                }
                else
                {
                    GH_Capsule button2 = GH_Capsule.CreateTextCapsule(m_BtnRec1, m_BtnRec1, GH_Palette.Black, m_buttonText1, 2, 0);
                    button2.Render(graphics, base.Selected, ((IGH_ActiveObject)Owner).Locked, false);
                    button2.Dispose();

                }
                if (isTwo)
                {
                    if (Activate2)
                    {
                        GH_Capsule button2 = GH_Capsule.CreateTextCapsule(m_BtnRec2, m_BtnRec2, GH_Palette.Grey, m_buttonText2, 2, 0);
                        button2.Render(graphics, base.Selected, ((IGH_ActiveObject)Owner).Locked, false);
                        button2.Dispose();
                    }
                    else
                    {
                        GH_Capsule button2 = GH_Capsule.CreateTextCapsule(m_BtnRec2, m_BtnRec2, GH_Palette.Black, m_buttonText2, 2, 0);
                        button2.Render(graphics, base.Selected, ((IGH_ActiveObject)Owner).Locked, false);
                        button2.Dispose();
                    }
                }
            }
        }
        /// <summary>
        /// Only left releases are handled here. A release over button one is checked first, so with
        /// overlapping rectangles button one wins.
        /// </summary>
        public override GH_ObjectResponse RespondToMouseUp(GH_Canvas sender, GH_CanvasMouseEvent e)
        {

            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                RectangleF rec1 = m_BtnRec1;
                if (rec1.Contains(e.CanvasLocation))
                {
                    // The solution is expired while Activate is still true. A solve that runs
                    // inside this call therefore sees ButtonActivate() return true, and the flag
                    // is cleared only afterwards.
                    Owner.ExpireSolution(true);
                    Activate = false;
                    sender.Refresh();
                    return GH_ObjectResponse.Handled;
                }
                else if (isTwo)
                {
                    RectangleF rec2 = m_BtnRec2;
                    if (rec2.Contains(e.CanvasLocation))
                    {
                        Owner.ExpireSolution(true);
                        Activate2 = false;
                        sender.Refresh();
                        return GH_ObjectResponse.Handled;
                    }
                }
                // A release outside both buttons after a press on one of them cancels the click.
                // Both flags are cleared and the mouse capture is released without expiring the
                // solution.
                if (Activate || Activate2)
                {
                    Activate = false;
                    Activate2 = false;
                    sender.Refresh();
                    return GH_ObjectResponse.Release;
                }
            }
            // Other releases fall through to the default handling.
            return base.RespondToMouseUp(sender, e);
        }
        /// <summary>
        /// Capturing the mouse on a button press makes sure the matching release comes back to
        /// these attributes, even if the pointer has moved off the component.
        /// </summary>
        public override GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                RectangleF rec1 = m_BtnRec1;
                if (rec1.Contains(e.CanvasLocation))
                {
                    Activate = true;
                    sender.Refresh();
                    return GH_ObjectResponse.Capture;
                }
                else if (isTwo)
                {
                    RectangleF rec2 = m_BtnRec2;
                    if (rec2.Contains(e.CanvasLocation))
                    {
                        Activate2 = true;
                        sender.Refresh();
                        return GH_ObjectResponse.Capture;
                    }
                }
            }
            // Presses outside the buttons keep the standard behaviour, such as selecting and
            // dragging the component.
            return base.RespondToMouseDown(sender, e);
        }

        Rectangle btnRec1;
        Rectangle btnRec2;
    }

    /// <summary>
    /// The bake component: a single "Bake" button, with a context menu for bake options and for
    /// actions applied across the document.
    /// </summary>
    public abstract class ggBakeModel : ggGHButtonComponentSolveBase, IGH_StateAwareObject
    {
        /// <summary>
        /// Set by Read, so it refers to the instance most recently loaded from a file.
        /// </summary>
        internal static ggBakeModel Current = null;
        internal bool mForceBake = false;

        /// <summary>
        /// A one-shot flag. It is set by the "What's this component?" menu item and consumed by
        /// MenuActivate.
        /// </summary>
        internal bool mGetInfo_;
        public ggBakeModel() : base(ggResources.ProductName + " Bake", "Bake!", ggBakeModel.mDescription_, ggResources.Category, ggResources.SubCategory)
        {
        }
        public override GH_Exposure Exposure => GH_Exposure.secondary;
        private static string mDescription_ = "Bake Model";
        public override string getButtonText()
        {
            return "Bake";
        }
        /// <summary>
        /// Two item outputs: a text log at index 0 and a boolean at index 1.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Log", "Log", "Log information for " + ggGHBasic.GetProductName(), GH_ParamAccess.item);
            pManager.AddBooleanParameter("BIMcollab Zone", "Zone", "BIMcollab Zone", GH_ParamAccess.item);
        }
        /// <summary>
        /// Nothing is saved for document states. Loading a state only expires the solution so that
        /// the component recomputes.
        /// </summary>
        public string SaveState()
        {
            return string.Empty;
        }
        public void LoadState(string state)
        {
            this.ExpireSolution(false);
        }
        public override void AppendAdditionalMenuItems(ToolStripDropDown menu)
        {
            ToolStripSeparator toolStripSeparator1 = Menu_AppendSeparator((ToolStrip)menu);

            ggGHSettingsDocObject dox = ggGHSettingsDocObject.EnsureSettings(this);
            // The check marks show the current values: the per-document setting from
            // ggGHSettingsDocObject, and the shared ggGHUtil.LicenseSuppression flag.
            System.Windows.Forms.ToolStripMenuItem clipboardItem = Menu_AppendItem(menu, "Place in Clipboard", new EventHandler(this.ClipboardToggle), true, dox.BakeOptions.PlaceInClipboard);
            Menu_AppendItem(menu, "Suppress Unlicensed Models", new EventHandler(this.LicenseToggle), true, ggGHUtil.LicenseSuppression);

            Menu_AppendSeparator(menu);
            Menu_AppendItem(menu, "What's this component?", new EventHandler(this.Menu_Clicked), true, false);
            ToolStripMenuItem toolStripMenuItem2 = Menu_AppendItem(menu, ggResources.ProductName + "s");
            Menu_AppendItem(toolStripMenuItem2.DropDown, "Select All in SSI " + ggResources.ProductName + "s", new EventHandler(this.SelectSSI));
            Menu_AppendItem(toolStripMenuItem2.DropDown, "Set All in SSI " + ggResources.ProductName + "s - Active", new EventHandler(this.EnableSSI));
            Menu_AppendItem(toolStripMenuItem2.DropDown, "Set All in SSI " + ggResources.ProductName + "s - Inactive", new EventHandler(this.DisableSSI));
            Menu_AppendItem(toolStripMenuItem2.DropDown, "Set All in SSI " + ggResources.ProductName + "s - Preview On", new EventHandler(this.EnablePreviewSSI));
            Menu_AppendItem(toolStripMenuItem2.DropDown, "Set All in SSI " + ggResources.ProductName + "s - Preview Off", new EventHandler(this.DisablePreviewSSI));
            Menu_AppendItem(menu, "Minimize Unique Ids", new EventHandler(this.MinimizeUniqueIDs));
        }
        protected void ClipboardToggle(Object sender, EventArgs e)
        {
            ggGHSettingsDocObject dox = ggGHSettingsDocObject.EnsureSettings(this);
            dox.BakeOptions.PlaceInClipboard = !dox.BakeOptions.PlaceInClipboard;
        }
        protected void LicenseToggle(Object sender, EventArgs e)
        {
            ggGHUtil.LicenseSuppression = !ggGHUtil.LicenseSuppression;
        }
        /// <summary>
        /// Sets mGetInfo_ and then expires the solution. A solve that calls MenuActivate sees true
        /// once, and every later call sees false until the menu item is clicked again.
        /// </summary>
        protected void Menu_Clicked(Object sender, EventArgs e) { mGetInfo_ = true; ExpireSolution(true); }
        protected bool MenuActivate() { bool f = mGetInfo_; mGetInfo_ = false; return f; }
        protected void SelectSSI(Object sender, EventArgs e) { ggGHComp.SelectSSI(this.OnPingDocument()); }
        protected void DisableSSI(Object sender, EventArgs e) { ggGHComp.enableSSI(this.OnPingDocument(), false); }
        protected void EnableSSI(Object sender, EventArgs e) { ggGHComp.enableSSI(this.OnPingDocument(), true); }
        /// <summary>
        /// The flag passed is true for the "Preview Off" item and false for the "Preview On" item,
        /// the opposite of the enableSSI calls above.
        /// </summary>
        protected void DisablePreviewSSI(Object sender, EventArgs e) { ggGHComp.previewStatusSSI(this.OnPingDocument(), true); }
        protected void EnablePreviewSSI(Object sender, EventArgs e) { ggGHComp.previewStatusSSI(this.OnPingDocument(), false); }
        protected void MinimizeUniqueIDs(Object sender, EventArgs e) { ggGuidComp.MinimizeUniqueIds(this.OnPingDocument()); }
        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            // Reading a bake component from a file makes it the static Current instance.
            Current = this;
            bool res = false;
            ggGHSettingsDocObject dox = ggGHSettingsDocObject.EnsureSettings(this);
            // When "PlaceInClipboard" is absent, the document setting keeps its current value.
            if (reader.TryGetBoolean("PlaceInClipboard", ref res))
                dox.BakeOptions.PlaceInClipboard = res;
            return base.Read(reader);
        }
        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            return base.Write(writer);
        }
        public override System.Guid ComponentGuid => new System.Guid("7B107409-0067-45C8-BF0E-AFAEDB50E232");
        protected override System.Drawing.Bitmap Icon => Properties.Resources.BakeModel;

    }
    /// <summary>
    /// The assembly info Grasshopper shows for this plug-in. Version and AssemblyVersion both
    /// return the string ggUtil builds from the executing assembly.
    /// </summary>
    public class sdrGHBanner : Grasshopper.Kernel.GH_AssemblyInfo
    {
        public override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.GHBanner; }
        }
        public override string Description
        {
            get { return ggConstants.Title; }
        }
        public override string Name => ggUtil.OEMName;
        public override string Version
        {
            get { return ggUtil.GetAssemblyVersionInfo(System.Reflection.Assembly.GetExecutingAssembly()); }
        }
        public override string AssemblyVersion
        {
            get { return ggUtil.GetAssemblyVersionInfo(System.Reflection.Assembly.GetExecutingAssembly()); }
        }
        public override string AuthorContact
        {
            get { return "info@plugin-vendor.example"; }
        }
        public override string AuthorName
        {
            get { return "ZenviNia"; }
        }
    }
}
