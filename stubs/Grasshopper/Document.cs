// Plain stand-in for the Grasshopper host: documents solved in dependency order, the document and component servers (the canvas is not rebuilt).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel
{
    public class GH_Document
    {
        public delegate void GH_ScheduleDelegate(GH_Document doc);
        public delegate void SolutionStartEventHandler(object sender, GH_SolutionEventArgs e);
        public delegate void SolutionEndEventHandler(object sender, GH_SolutionEventArgs e);

        private static uint s_runtimeIds;
        private GH_ScheduleDelegate m_scheduled;
        private bool m_solving;

        public GH_Document() { RuntimeID = ++s_runtimeIds; }

        public uint RuntimeID { get; }
        public string FilePath { get; set; }
        public List<IGH_DocumentObject> Objects { get; } = new List<IGH_DocumentObject>();
        public event SolutionStartEventHandler SolutionStart;
        public event SolutionEndEventHandler SolutionEnd;

        public bool AddObject(IGH_DocumentObject obj, bool update, int index)
        {
            if (obj == null || Objects.Contains(obj))
                return false;
            Objects.Insert(Math.Max(0, Math.Min(index, Objects.Count)), obj);
            foreach (GH_DocumentObject part in Parts(obj))
                part.m_document = this;
            return true;
        }

        public bool RemoveObject(IGH_DocumentObject obj, bool update)
        {
            if (!Objects.Remove(obj))
                return false;
            List<IGH_Param> outputs = Outputs(obj).ToList();
            foreach (IGH_DocumentObject other in Objects)
                foreach (IGH_Param input in Inputs(other))
                    foreach (IGH_Param output in outputs)
                        input.Sources.Remove(output);
            foreach (GH_DocumentObject part in Parts(obj))
                part.m_document = null;
            return true;
        }

        /// <summary>
        /// Does nothing in this stub, whereas Grasshopper marks the document as modified and raises
        /// its change events.
        /// </summary>
        public void Modified() { }

        // Outside a solution the scheduled one runs at once; during a solution it runs when the current one ends.
        public void ScheduleSolution(int interval, GH_ScheduleDelegate callback)
        {
            m_scheduled += callback;
            if (!m_solving)
                NewSolution(false);
        }

        // Solves every expired, unlocked object after the objects its inputs are wired to; scheduled callbacks run before each further solution.
        public void NewSolution(bool expireAllObjects)
        {
            if (m_solving)
                return;
            m_solving = true;
            try
            {
                if (expireAllObjects)
                    foreach (GH_DocumentObject obj in Objects.OfType<GH_DocumentObject>())
                        obj.ExpireData();
                do
                {
                    GH_ScheduleDelegate callback = m_scheduled;
                    m_scheduled = null;
                    callback?.Invoke(this);
                    SolutionStart?.Invoke(this, new GH_SolutionEventArgs(this));
                    HashSet<IGH_DocumentObject> visited = new HashSet<IGH_DocumentObject>();
                    foreach (IGH_DocumentObject obj in Objects.ToArray())
                        Solve(obj, visited);
                    SolutionEnd?.Invoke(this, new GH_SolutionEventArgs(this));
                }
                while (m_scheduled != null);
            }
            finally
            {
                m_solving = false;
            }
        }

        private void Solve(IGH_DocumentObject obj, HashSet<IGH_DocumentObject> visited)
        {
            if (!(obj is GH_ActiveObject active) || !visited.Add(obj) || active.Locked || active.Phase == GH_SolutionPhase.Computed)
                return;
            foreach (IGH_Param input in Inputs(obj))
                foreach (IGH_Param source in input.Sources)
                {
                    IGH_DocumentObject upstream = Objects.FirstOrDefault(o => Outputs(o).Contains(source));
                    if (upstream != null)
                        Solve(upstream, visited);
                }
            if (obj is GH_Component component)
                component.ComputeData();
            else if (obj is IGH_Param param)
                param.CollectData();
            active.Phase = GH_SolutionPhase.Computed;
        }

        internal void ExpireDownstream(IGH_DocumentObject obj)
        {
            List<IGH_Param> outputs = Outputs(obj).ToList();
            foreach (GH_ActiveObject other in Objects.OfType<GH_ActiveObject>().ToList())
            {
                if (other.Phase != GH_SolutionPhase.Blank && Inputs(other).Any(input => input.Sources.Any(outputs.Contains)))
                {
                    other.ExpireData();
                    ExpireDownstream(other);
                }
            }
        }

        private static IEnumerable<IGH_Param> Inputs(IGH_DocumentObject obj) => obj is GH_Component component ? component.Params.Input : obj is IGH_Param param ? new[] { param } : new IGH_Param[0];
        private static IEnumerable<IGH_Param> Outputs(IGH_DocumentObject obj) => obj is GH_Component component ? component.Params.Output : obj is IGH_Param param ? new[] { param } : new IGH_Param[0];
        private static IEnumerable<GH_DocumentObject> Parts(IGH_DocumentObject obj) => new[] { obj }.Concat(obj is GH_Component component ? component.Params.Input.Concat(component.Params.Output) : Enumerable.Empty<IGH_DocumentObject>()).OfType<GH_DocumentObject>();
    }

    public class GH_DocumentServer
    {
        public delegate void DocumentAddedEventHandler(GH_DocumentServer sender, GH_Document doc);
        public delegate void DocumentRemovedEventHandler(GH_DocumentServer sender, GH_Document doc);

        private readonly List<GH_Document> m_documents = new List<GH_Document>();

        public event DocumentAddedEventHandler DocumentAdded;
        /// <summary>
        /// Never raised here because documents cannot be removed from this server, whereas
        /// Grasshopper raises it when a document is closed or removed.
        /// </summary>
        public event DocumentRemovedEventHandler DocumentRemoved;

        public void AddDocument(GH_Document doc)
        {
            if (m_documents.Contains(doc))
                return;
            m_documents.Add(doc);
            DocumentAdded?.Invoke(this, doc);
        }
    }

    public class GH_ComponentServer
    {
        private readonly Dictionary<string, string> m_shortNames = new Dictionary<string, string>();
        private readonly Dictionary<string, char> m_symbols = new Dictionary<string, char>();
        private readonly Dictionary<Guid, Type> m_objects = new Dictionary<Guid, Type>();

        public void AddCategoryShortName(string name, string shortName) => m_shortNames[name] = shortName;
        public void AddCategorySymbolName(string name, char symbol) => m_symbols[name] = symbol;

        // Runs the assembly's priority loaders; unless one aborts, prints its library banner (GH_AssemblyInfo) and registers each
        // public document object it can create by its ComponentGuid.
        public bool LoadAssembly(Assembly assembly)
        {
            Type[] types = assembly.GetExportedTypes().Where(t => !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null).ToArray();
            foreach (Type type in types.Where(t => typeof(GH_AssemblyPriority).IsAssignableFrom(t)))
                if (((GH_AssemblyPriority)Activator.CreateInstance(type)).PriorityLoad() == GH_LoadingInstruction.Abort)
                    return false;
            foreach (GH_AssemblyInfo info in types.Where(t => typeof(GH_AssemblyInfo).IsAssignableFrom(t)).Select(t => (GH_AssemblyInfo)Activator.CreateInstance(t)))
                Console.WriteLine("Grasshopper: " + info.Name + " " + info.Version + ", " + info.Description + " (" + info.AuthorName + ", " + info.AuthorContact + ")");
            foreach (Type type in types.Where(t => typeof(GH_DocumentObject).IsAssignableFrom(t)))
            {
                try
                {
                    m_objects[((GH_DocumentObject)Activator.CreateInstance(type)).ComponentGuid] = type;
                }
                catch (TargetInvocationException e)
                {
                    Console.Error.WriteLine("Grasshopper: " + type.FullName + " not loaded: " + e.InnerException?.Message);
                }
            }
            return true;
        }
        public IGH_DocumentObject EmitObject(Guid id) => m_objects.TryGetValue(id, out Type type) ? (IGH_DocumentObject)Activator.CreateInstance(type) : null;
    }
}

// The plug-in's files import this namespace; here it holds the host's iterator that hands data to SolveInstance.
namespace Grasshopper.Kernel.Special
{
    internal sealed class GH_DataAccess : IGH_DataAccess
    {
        private readonly GH_Component m_component;
        private int m_branch;
        private GH_Path m_path;

        internal GH_DataAccess(GH_Component component) { m_component = component; }
        internal int Item { get; set; }

        // Picks this branch of every input (the last one where an input has fewer) and returns the item count of the longest item-access input.
        internal int Start(int branch)
        {
            m_branch = branch;
            m_path = new GH_Path(0);
            int paths = 0, items = 1;
            foreach (IGH_Param input in m_component.Params.Input)
            {
                if (input.VolatileData.Paths.Count > paths)
                {
                    paths = input.VolatileData.Paths.Count;
                    m_path = input.VolatileData.Paths[Math.Min(branch, paths - 1)];
                }
                if (input.Access == GH_ParamAccess.item)
                    items = Math.Max(items, Branch(input)?.Count ?? 0);
            }
            return items;
        }

        public bool GetData<T>(int index, ref T destination)
        {
            IList branch = Branch(m_component.Params.Input[index]);
            if (branch == null || branch.Count == 0 || !Cast(branch[Math.Min(Item, branch.Count - 1)] as IGH_Goo, out T value))
                return false;
            destination = value;
            return true;
        }
        public bool GetDataList<T>(int index, List<T> list)
        {
            IList branch = Branch(m_component.Params.Input[index]);
            if (branch == null || branch.Count == 0)
                return false;
            foreach (IGH_Goo goo in branch)
                if (Cast(goo, out T value))
                    list.Add(value);
            return true;
        }
        public bool SetData(int index, object data)
        {
            IGH_Param output = m_component.Params.Output[index];
            output.AddVolatileData(m_path, output.VolatileData.get_Branch(m_path)?.Count ?? 0, data);
            return true;
        }
        public bool SetDataList(int index, IEnumerable data)
        {
            foreach (object item in data)
                SetData(index, item);
            return true;
        }

        private IList Branch(IGH_Param param)
        {
            IList<GH_Path> paths = param.VolatileData.Paths;
            return paths.Count == 0 ? null : param.VolatileData.get_Branch(paths[Math.Min(m_branch, paths.Count - 1)]);
        }

        // The goo itself, its CastTo, its plain value, a goo of the wanted type cast from it, or a primitive conversion of its value.
        private bool Cast<T>(IGH_Goo goo, out T value)
        {
            value = default(T);
            if (goo == null)
                return false;
            if (goo is T same)
            {
                value = same;
                return true;
            }
            if (goo.CastTo(ref value))
                return true;
            object raw = goo.ScriptVariable();
            if (raw is T plain)
            {
                value = plain;
                return true;
            }
            Type type = typeof(T);
            if (typeof(IGH_Goo).IsAssignableFrom(type) && !type.IsAbstract && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                IGH_Goo target = (IGH_Goo)Activator.CreateInstance(type, true);
                if (target.CastFrom(goo) || target.CastFrom(raw))
                {
                    value = (T)target;
                    return true;
                }
            }
            else if (raw is IConvertible && (type.IsPrimitive || type == typeof(string)))
            {
                try
                {
                    value = (T)Convert.ChangeType(raw, type, CultureInfo.InvariantCulture);
                    return true;
                }
                catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException) { }
            }
            m_component.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Data conversion failed from " + goo.TypeName + " to " + type.Name);
            return false;
        }
    }
}
