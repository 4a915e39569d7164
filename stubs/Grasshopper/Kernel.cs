// Plain stand-in for the Grasshopper host (Grasshopper.Kernel): document objects, components and parameters (the canvas is not rebuilt).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GH_IO.Serialization;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Grasshopper.Kernel
{
    [Flags]
    public enum GH_Exposure { hidden = -1, primary = 2, secondary = 4, tertiary = 8, quarternary = 16, quinary = 32, senary = 64, septenary = 128, obscure = 65536 }
    public enum GH_ParamAccess { item, list }
    public enum GH_DataMapping { None, Flatten }
    public enum GH_ParamData { local }
    public enum GH_ParamKind { floating }
    public enum GH_ParameterSide { Input, Output }
    /// <summary>
    /// Only the Error level exists in this stub, whereas Grasshopper also defines Blank, Remark and
    /// Warning.
    /// </summary>
    public enum GH_RuntimeMessageLevel { Error }
    public enum GH_SolutionPhase { Blank, Computed }
    public enum GH_LoadingInstruction { Proceed, Abort }

    public interface IGH_InstanceDescription
    {
        string Name { get; }
        string NickName { get; }
        string Description { get; }
        string Category { get; }
        string SubCategory { get; }
    }

    public interface IGH_DocumentObject
    {
        void ExpireSolution(bool recompute);
    }

    public interface IGH_ActiveObject : IGH_DocumentObject
    {
        bool Locked { get; set; }
    }

    public interface IGH_Component : IGH_ActiveObject { }

    public interface IGH_Param : IGH_ActiveObject
    {
        GH_ParamAccess Access { get; set; }
        bool Optional { get; set; }
        GH_DataMapping DataMapping { get; set; }
        IList<IGH_Param> Sources { get; }
        IGH_Structure VolatileData { get; }
        void AddSource(IGH_Param source);
        void AddVolatileData(GH_Path path, int index, object data);
        void CollectData();
    }

    public interface IGH_Attributes
    {
        bool Selected { get; set; }
    }

    public interface IGH_DataAccess
    {
        bool GetData<T>(int index, ref T destination);
        bool GetDataList<T>(int index, List<T> list);
        bool SetData(int index, object data);
        bool SetDataList(int index, IEnumerable data);
    }

    public interface IGH_BakeAwareData
    {
        bool BakeGeometry(RhinoDoc doc, ObjectAttributes att, out Guid obj_guid);
    }

    public interface IGH_PreviewData
    {
        BoundingBox ClippingBox { get; }
        void DrawViewportWires(GH_PreviewWireArgs args);
        void DrawViewportMeshes(GH_PreviewMeshArgs args);
    }

    public interface IGH_StateAwareObject
    {
        string SaveState();
        void LoadState(string state);
    }

    public class GH_PreviewWireArgs
    {
        public DisplayPipeline Pipeline { get; set; }
        public Color Color { get; set; }
        public int Thickness { get; set; }
    }

    public class GH_PreviewMeshArgs
    {
        public DisplayPipeline Pipeline { get; set; }
        public DisplayMaterial Material { get; set; }
    }

    public class GH_SolutionEventArgs : EventArgs
    {
        internal GH_SolutionEventArgs(GH_Document document) { Document = document; }
        public GH_Document Document { get; }
    }

    public class GH_ParamServerEventArgs : EventArgs
    {
        public GH_ParameterSide ParameterSide { get; set; }
    }

    public static class GH_TypeLib
    {
        public static readonly Type t_gh_int = typeof(GH_Integer);
        public static readonly Type t_gh_plane = typeof(GH_Plane);
        public static readonly Type t_int16 = typeof(short);
        public static readonly Type t_int32 = typeof(int);
        public static readonly Type t_int64 = typeof(long);
        public static readonly Type t_rc_plane = typeof(Plane);
    }

    public static class GH_Convert
    {
        public static Rectangle ToRectangle(RectangleF rectangle) => Rectangle.Round(rectangle);
    }

    public abstract class GH_AssemblyPriority
    {
        public abstract GH_LoadingInstruction PriorityLoad();
    }

    public abstract class GH_AssemblyInfo
    {
        public virtual Bitmap Icon => null;
        public virtual string Name => GetType().Assembly.GetName().Name;
        public virtual string Description => "";
        public virtual string Version => GetType().Assembly.GetName().Version.ToString();
        public virtual string AssemblyVersion => Version;
        public virtual string AuthorName => "";
        public virtual string AuthorContact => "";
    }

    public class GH_InstanceDescription : IGH_InstanceDescription
    {
        public GH_InstanceDescription(string name, string nickname, string description, string category, string subCategory)
        {
            Name = name;
            NickName = nickname;
            Description = description;
            Category = category;
            SubCategory = subCategory;
        }
        public string Name { get; set; }
        public string NickName { get; set; }
        public string Description { get; set; }
        public string Category { get; set; }
        public string SubCategory { get; set; }
    }

    public abstract class GH_DocumentObject : GH_InstanceDescription, IGH_DocumentObject
    {
        internal GH_Document m_document;
        protected IGH_Attributes m_attributes;

        protected GH_DocumentObject(string name, string nickname, string description, string category, string subCategory) : base(name, nickname, description, category, subCategory) { }
        protected GH_DocumentObject(IGH_InstanceDescription tag) : this(tag.Name, tag.NickName, tag.Description, tag.Category, tag.SubCategory) { }

        public abstract Guid ComponentGuid { get; }
        public Guid InstanceGuid { get; private set; } = Guid.NewGuid();
        public virtual GH_Exposure Exposure => GH_Exposure.primary;
        public virtual bool Obsolete => false;
        public virtual bool IconCapableUI => true;
        protected virtual Bitmap Icon => null;
        public IGH_Attributes Attributes
        {
            get
            {
                if (m_attributes == null)
                    CreateAttributes();
                return m_attributes;
            }
        }

        public abstract void CreateAttributes();
        public virtual void AppendAdditionalMenuItems(ToolStripDropDown menu) { }
        public GH_Document OnPingDocument() => m_document;
        /// <summary>
        /// The body is empty here, so no preview is expired and no redraw is requested; in
        /// Grasshopper this call invalidates the object's viewport preview and can trigger a
        /// redraw.
        /// </summary>
        public void ExpirePreview(bool redraw) { }

        public virtual void ExpireSolution(bool recompute)
        {
            ExpireData();
            m_document?.ExpireDownstream(this);
            if (recompute)
                m_document?.NewSolution(false);
        }
        internal virtual void ExpireData() { }

        public virtual bool Write(GH_IWriter writer)
        {
            writer.SetString("InstanceGuid", InstanceGuid.ToString());
            writer.SetString("Name", Name);
            writer.SetString("NickName", NickName);
            return true;
        }
        public virtual bool Read(GH_IReader reader)
        {
            if (reader.ItemExists("InstanceGuid"))
                InstanceGuid = new Guid(reader.GetString("InstanceGuid"));
            if (reader.ItemExists("Name"))
                Name = reader.GetString("Name");
            if (reader.ItemExists("NickName"))
                NickName = reader.GetString("NickName");
            return true;
        }

        public static ToolStripMenuItem Menu_AppendItem(ToolStrip menu, string text) => Menu_AppendItem(menu, text, null, true, false);
        public static ToolStripMenuItem Menu_AppendItem(ToolStrip menu, string text, EventHandler click) => Menu_AppendItem(menu, text, click, true, false);
        public static ToolStripMenuItem Menu_AppendItem(ToolStrip menu, string text, EventHandler click, bool enabled, bool @checked)
        {
            ToolStripMenuItem item = new ToolStripMenuItem(text) { Enabled = enabled, Checked = @checked };
            if (click != null)
                item.Click += click;
            menu.Items.Add(item);
            return item;
        }
        public static ToolStripSeparator Menu_AppendSeparator(ToolStrip menu)
        {
            ToolStripSeparator separator = new ToolStripSeparator();
            menu.Items.Add(separator);
            return separator;
        }
    }

    public abstract class GH_ActiveObject : GH_DocumentObject, IGH_ActiveObject
    {
        private readonly List<string> m_messages = new List<string>();

        protected GH_ActiveObject(string name, string nickname, string description, string category, string subCategory) : base(name, nickname, description, category, subCategory) { }
        protected GH_ActiveObject(IGH_InstanceDescription tag) : base(tag) { }

        public bool Locked { get; set; }
        public GH_SolutionPhase Phase { get; set; }

        /// <summary>
        /// The level is dropped and only the text is kept in a single shared list, unlike
        /// Grasshopper, which stores each message together with its level.
        /// </summary>
        public void AddRuntimeMessage(GH_RuntimeMessageLevel level, string text) => m_messages.Add(text);
        /// <summary>
        /// Every stored message is returned whatever level is asked for, whereas Grasshopper
        /// returns only the messages of the requested level.
        /// </summary>
        public IList<string> RuntimeMessages(GH_RuntimeMessageLevel level) => m_messages.AsReadOnly();
        public virtual void ClearData() => m_messages.Clear();
        internal override void ExpireData()
        {
            ClearData();
            Phase = GH_SolutionPhase.Blank;
        }
    }

    public class GH_ComponentParamServer
    {
        public List<IGH_Param> Input { get; } = new List<IGH_Param>();
        public List<IGH_Param> Output { get; } = new List<IGH_Param>();
    }

    public abstract class GH_Component : GH_ActiveObject, IGH_Component
    {
        protected GH_Component(string name, string nickname, string description, string category, string subCategory) : base(name, nickname, description, category, subCategory)
        {
            RegisterInputParams(new GH_InputParamManager(this));
            RegisterOutputParams(new GH_OutputParamManager(this));
        }

        public GH_ComponentParamServer Params { get; } = new GH_ComponentParamServer();
        public bool Hidden { get; set; }

        protected abstract void RegisterInputParams(GH_InputParamManager pManager);
        protected abstract void RegisterOutputParams(GH_OutputParamManager pManager);
        protected abstract void SolveInstance(IGH_DataAccess DA);

        public override void CreateAttributes() => m_attributes = new GH_ComponentAttributes(this);

        public override void ClearData()
        {
            base.ClearData();
            foreach (IGH_Param param in Params.Input.Concat(Params.Output))
                ((GH_ActiveObject)param).ClearData();
        }

        // Collects the inputs, then runs SolveInstance once per branch and, within it, once per item of the longest item-access input.
        internal void ComputeData()
        {
            foreach (IGH_Param param in Params.Input)
                param.CollectData();
            if (Params.Input.Any(p => !p.Optional && p.VolatileData.DataCount == 0))
                return;
            Special.GH_DataAccess access = new Special.GH_DataAccess(this);
            int branches = Math.Max(1, Params.Input.Select(p => p.VolatileData.Paths.Count).DefaultIfEmpty(0).Max());
            for (int branch = 0; branch < branches; branch++)
            {
                for (int item = 0, count = access.Start(branch); item < count; item++)
                {
                    access.Item = item;
                    try
                    {
                        SolveInstance(access);
                    }
                    catch (Exception e)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, e.Message);
                    }
                }
            }
        }

        public virtual void BakeGeometry(RhinoDoc doc, List<Guid> obj_ids)
        {
            foreach (IGH_Param param in Params.Output)
                foreach (IGH_BakeAwareData data in param.VolatileData.AllData(true).OfType<IGH_BakeAwareData>())
                    if (data.BakeGeometry(doc, new ObjectAttributes(), out Guid id))
                        obj_ids.Add(id);
        }

        public override bool Write(GH_IWriter writer)
        {
            for (int i = 0; i < Params.Input.Count; i++)
                ((GH_DocumentObject)Params.Input[i]).Write(writer.CreateChunk("param_input", i));
            return base.Write(writer);
        }
        public override bool Read(GH_IReader reader)
        {
            for (int i = 0; i < Params.Input.Count; i++)
            {
                GH_IReader chunk = reader.FindChunk("param_input", i);
                if (chunk != null)
                    ((GH_DocumentObject)Params.Input[i]).Read(chunk);
            }
            return base.Read(reader);
        }

        private static int Register<T>(List<IGH_Param> list, GH_PersistentParam<T> param, string name, string nickname, string description, GH_ParamAccess access, params object[] defaults) where T : class, IGH_Goo
        {
            param.Name = name;
            param.NickName = nickname;
            param.Description = description;
            param.Access = access;
            if (defaults.Length > 0)
                param.SetPersistentData(defaults);
            list.Add(param);
            return list.Count - 1;
        }

        public class GH_InputParamManager
        {
            private readonly List<IGH_Param> m_list;
            internal GH_InputParamManager(GH_Component owner) { m_list = owner.Params.Input; }
            public IGH_Param this[int index] => m_list[index];
            public IGH_Param Param(int index) => m_list[index];
            /// <summary>
            /// Every typed input here except the integer one is built as a generic object
            /// parameter, so values are not converted to the named type on the way in; Grasshopper
            /// creates the matching typed parameter for boolean, Brep, curve, geometry, number,
            /// plane, point, text and vector inputs.
            /// </summary>
            public int AddBooleanParameter(string name, string nickname, string description, GH_ParamAccess access, bool @default) => Register(m_list, new Param_GenericObject(), name, nickname, description, access, @default);
            public int AddBrepParameter(string name, string nickname, string description, GH_ParamAccess access) => Register(m_list, new Param_GenericObject(), name, nickname, description, access);
            public int AddCurveParameter(string name, string nickname, string description, GH_ParamAccess access) => Register(m_list, new Param_GenericObject(), name, nickname, description, access);
            public int AddGenericParameter(string name, string nickname, string description, GH_ParamAccess access) => Register(m_list, new Param_GenericObject(), name, nickname, description, access);
            public int AddGeometryParameter(string name, string nickname, string description, GH_ParamAccess access) => Register(m_list, new Param_GenericObject(), name, nickname, description, access);
            public int AddIntegerParameter(string name, string nickname, string description, GH_ParamAccess access, int @default) => Register(m_list, new Param_Integer(), name, nickname, description, access, @default);
            public int AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access) => Register(m_list, new Param_GenericObject(), name, nickname, description, access);
            public int AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access, double @default) => Register(m_list, new Param_GenericObject(), name, nickname, description, access, @default);
            public int AddPlaneParameter(string name, string nickname, string description, GH_ParamAccess access) => Register(m_list, new Param_GenericObject(), name, nickname, description, access);
            public int AddPointParameter(string name, string nickname, string description, GH_ParamAccess access) => Register(m_list, new Param_GenericObject(), name, nickname, description, access);
            public int AddTextParameter(string name, string nickname, string description, GH_ParamAccess access) => Register(m_list, new Param_GenericObject(), name, nickname, description, access);
            public int AddTextParameter(string name, string nickname, string description, GH_ParamAccess access, string @default) => Register(m_list, new Param_GenericObject(), name, nickname, description, access, @default);
            public int AddVectorParameter(string name, string nickname, string description, GH_ParamAccess access) => Register(m_list, new Param_GenericObject(), name, nickname, description, access);
            public int AddVectorParameter(string name, string nickname, string description, GH_ParamAccess access, Vector3d @default) => Register(m_list, new Param_GenericObject(), name, nickname, description, access, @default);
        }

        public class GH_OutputParamManager
        {
            private readonly List<IGH_Param> m_list;
            internal GH_OutputParamManager(GH_Component owner) { m_list = owner.Params.Output; }
            /// <summary>
            /// As with the inputs, each typed output here is a generic object parameter, unlike the
            /// typed output parameters that Grasshopper creates.
            /// </summary>
            public int AddBooleanParameter(string name, string nickname, string description, GH_ParamAccess access) => Register(m_list, new Param_GenericObject(), name, nickname, description, access);
            public int AddGenericParameter(string name, string nickname, string description, GH_ParamAccess access) => Register(m_list, new Param_GenericObject(), name, nickname, description, access);
            public int AddGeometryParameter(string name, string nickname, string description, GH_ParamAccess access) => Register(m_list, new Param_GenericObject(), name, nickname, description, access);
            public int AddTextParameter(string name, string nickname, string description, GH_ParamAccess access) => Register(m_list, new Param_GenericObject(), name, nickname, description, access);
        }
    }

    public abstract class GH_Param<T> : GH_ActiveObject, IGH_Param where T : class, IGH_Goo
    {
        protected GH_Structure<T> m_data = new GH_Structure<T>();

        protected GH_Param(IGH_InstanceDescription tag) : base(tag) { }

        public GH_ParamAccess Access { get; set; }
        public bool Optional { get; set; }
        public GH_DataMapping DataMapping { get; set; }
        public virtual GH_ParamKind Kind => GH_ParamKind.floating;
        public virtual GH_ParamData DataType => GH_ParamData.local;
        public IList<IGH_Param> Sources { get; } = new List<IGH_Param>();
        public GH_Structure<T> VolatileData => m_data;
        IGH_Structure IGH_Param.VolatileData => m_data;

        public override void CreateAttributes() => m_attributes = new GH_Attributes<IGH_Param>(this);
        public void AddSource(IGH_Param source) => Sources.Add(source);

        public void AddVolatileData(GH_Path path, int index, object data)
        {
            List<T> branch = m_data.EnsurePath(path);
            while (branch.Count < index)
                branch.Add(null);
            if (index < branch.Count)
                branch[index] = ToGoo(data);
            else
                branch.Add(ToGoo(data));
        }

        public void CollectData()
        {
            m_data.Clear();
            if (Sources.Count == 0)
                CollectVolatileData_Custom();
            foreach (IGH_Param source in Sources)
                foreach (GH_Path path in source.VolatileData.Paths)
                    foreach (object item in source.VolatileData.get_Branch(path))
                        m_data.EnsurePath(path).Add(ToGoo(item));
            if (DataMapping == GH_DataMapping.Flatten)
            {
                List<T> all = m_data.AllData(false).Cast<T>().ToList();
                m_data.Clear();
                m_data.EnsurePath(new GH_Path(0)).AddRange(all);
            }
        }
        protected virtual void CollectVolatileData_Custom() { }

        public override void ClearData()
        {
            base.ClearData();
            m_data.Clear();
        }

        // Wraps a value as this parameter's goo: a goo of the type is kept, a concrete goo type casts the value in, otherwise it is wrapped.
        internal static T ToGoo(object data)
        {
            if (data == null || data is T)
                return (T)data;
            if (typeof(T).IsAbstract || typeof(T).IsInterface)
                return (data as IGH_Goo ?? new GH_ObjectWrapper(data)) as T;
            T goo = (T)Activator.CreateInstance(typeof(T), true);
            return goo.CastFrom(data) || (data is IGH_Goo other && goo.CastFrom(other.ScriptVariable())) ? goo : null;
        }
    }

    public abstract class GH_PersistentParam<T> : GH_Param<T> where T : class, IGH_Goo
    {
        protected GH_PersistentParam(IGH_InstanceDescription tag) : base(tag) { }

        public GH_Structure<T> PersistentData { get; } = new GH_Structure<T>();

        public void SetPersistentData(params object[] values)
        {
            PersistentData.Clear();
            foreach (object value in values)
                PersistentData.Append(ToGoo(value));
        }

        protected override void CollectVolatileData_Custom()
        {
            foreach (GH_Path path in PersistentData.Paths)
                m_data.EnsurePath(path).AddRange(PersistentData.EnsurePath(path));
        }

        // Persistent data is saved per branch and item; only concrete goo types can be read back.
        public override bool Write(GH_IWriter writer)
        {
            GH_IWriter data = writer.CreateChunk("PersistentData");
            data.SetInt32("Count", PersistentData.Paths.Count);
            for (int i = 0; i < PersistentData.Paths.Count; i++)
            {
                List<T> items = PersistentData.EnsurePath(PersistentData.Paths[i]);
                GH_IWriter branch = data.CreateChunk("Branch", i);
                branch.SetString("Path", PersistentData.Paths[i].ToString());
                branch.SetInt32("Count", items.Count);
                for (int j = 0; j < items.Count; j++)
                    items[j]?.Write(branch.CreateChunk("Item", j));
            }
            return base.Write(writer);
        }
        public override bool Read(GH_IReader reader)
        {
            GH_IReader data = reader.FindChunk("PersistentData");
            if (data != null && !typeof(T).IsAbstract && !typeof(T).IsInterface)
            {
                PersistentData.Clear();
                for (int i = 0; i < data.GetInt32("Count"); i++)
                {
                    GH_IReader branch = data.FindChunk("Branch", i);
                    GH_Path path = new GH_Path();
                    path.FromString(branch.GetString("Path"));
                    List<T> items = PersistentData.EnsurePath(path);
                    for (int j = 0; j < branch.GetInt32("Count"); j++)
                    {
                        GH_IReader chunk = branch.FindChunk("Item", j);
                        T goo = chunk == null ? null : (T)Activator.CreateInstance(typeof(T), true);
                        items.Add(goo != null && goo.Read(chunk) ? goo : null);
                    }
                }
            }
            return base.Read(reader);
        }
    }

    public class GH_Attributes<T> : IGH_Attributes where T : IGH_DocumentObject
    {
        public GH_Attributes(T owner) { Owner = owner; }

        public T Owner { get; }
        public virtual RectangleF Bounds { get; set; }
        public virtual PointF Pivot { get; set; }
        public virtual bool Selected { get; set; }
        public virtual bool HasInputGrip => true;
        public virtual bool HasOutputGrip => true;
        public virtual bool TooltipEnabled => true;
        public virtual bool AllowMessageBalloon => true;
        public PointF OutputGrip => new PointF(Bounds.Right, Bounds.Top + Bounds.Height / 2f);

        public virtual void ExpireLayout() { }
        public void PerformLayout() => Layout();
        protected virtual void Layout() => Bounds = new RectangleF(Pivot, new SizeF(50f, 20f));
        protected virtual void PrepareForRender(GH_Canvas canvas) { }
        protected virtual void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel) { }

        public virtual GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e) => GH_ObjectResponse.Ignore;
        public virtual GH_ObjectResponse RespondToMouseUp(GH_Canvas sender, GH_CanvasMouseEvent e) => GH_ObjectResponse.Ignore;
        public virtual GH_ObjectResponse RespondToMouseDoubleClick(GH_Canvas sender, GH_CanvasMouseEvent e) => GH_ObjectResponse.Ignore;
        public virtual bool IsPickRegion(PointF point) => Bounds.Contains(point);
        public virtual bool IsPickRegion(RectangleF box, GH_PickBox method) => box.Contains(Bounds);
        public virtual bool IsTooltipRegion(PointF point) => Bounds.Contains(point);
        public virtual bool IsMenuRegion(PointF point) => Bounds.Contains(point);
    }
}
