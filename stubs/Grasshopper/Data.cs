// Plain stand-in for the Grasshopper host: data trees, parameter and attribute types (the canvas is not rebuilt).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Data
{
    public class GH_Path : IComparable<GH_Path>, IComparable
    {
        private int[] m_indices;

        public GH_Path() : this(0) { }
        public GH_Path(int index) { m_indices = new[] { index }; }

        public bool FromString(string path)
        {
            string[] parts = (path ?? "").Trim().TrimStart('{').TrimEnd('}').Split(';');
            int[] indices = new int[parts.Length];
            for (int i = 0; i < parts.Length; i++)
                if (!int.TryParse(parts[i].Trim(), out indices[i]))
                    return false;
            m_indices = indices;
            return true;
        }

        public int CompareTo(GH_Path other)
        {
            for (int i = 0; i < Math.Min(m_indices.Length, other.m_indices.Length); i++)
                if (m_indices[i] != other.m_indices[i])
                    return m_indices[i].CompareTo(other.m_indices[i]);
            return m_indices.Length.CompareTo(other.m_indices.Length);
        }
        int IComparable.CompareTo(object obj) => CompareTo((GH_Path)obj);
        public override bool Equals(object obj) => obj is GH_Path other && CompareTo(other) == 0;
        public override int GetHashCode() => m_indices.Aggregate(17, (hash, index) => hash * 31 + index);
        public override string ToString() => "{" + string.Join(";", m_indices) + "}";
    }

    public interface IGH_Structure
    {
        IList<GH_Path> Paths { get; }
        int DataCount { get; }
        IList get_Branch(GH_Path path);
        IEnumerable<IGH_Goo> AllData(bool skipNulls);
    }

    public class GH_Structure<T> : IGH_Structure where T : IGH_Goo
    {
        private readonly SortedList<GH_Path, List<T>> m_branches = new SortedList<GH_Path, List<T>>();

        public IList<GH_Path> Paths => m_branches.Keys;
        public int DataCount => m_branches.Values.Sum(branch => branch.Count);
        public IList get_Branch(GH_Path path) => m_branches.TryGetValue(path, out List<T> branch) ? branch : null;
        public IEnumerable<IGH_Goo> AllData(bool skipNulls) => m_branches.Values.SelectMany(branch => branch).Cast<IGH_Goo>().Where(goo => !skipNulls || goo != null);

        public List<T> EnsurePath(GH_Path path)
        {
            if (!m_branches.TryGetValue(path, out List<T> branch))
                m_branches.Add(path, branch = new List<T>());
            return branch;
        }
        public void Append(T data) => EnsurePath(m_branches.Count == 0 ? new GH_Path(0) : m_branches.Keys[m_branches.Count - 1]).Add(data);
        public void Clear() => m_branches.Clear();
    }
}

namespace Grasshopper.Kernel.Parameters
{
    public class Param_Integer : GH_PersistentParam<GH_Integer>
    {
        private readonly Dictionary<string, int> m_namedValues = new Dictionary<string, int>();

        public Param_Integer() : base(new GH_InstanceDescription("Integer", "Int", "Contains a collection of integer numbers", "Params", "Primitive")) { }

        public override Guid ComponentGuid => new Guid("7c6e9a41-5d0b-4f55-9a3e-1f2b8c4d6e01");
        public void AddNamedValue(string name, int value) => m_namedValues[name] = value;
    }

    // Every other parameter the components register holds any goo; values are converted when a component reads them.
    internal sealed class Param_GenericObject : GH_PersistentParam<IGH_Goo>
    {
        public Param_GenericObject() : base(new GH_InstanceDescription("Generic Data", "Generic", "Contains a collection of generic data", "Params", "Primitive")) { }

        public override Guid ComponentGuid => new Guid("3b1f0c52-8e47-4a6d-b2c9-5d7e0f1a2b03");
    }
}

namespace Grasshopper.Kernel.Attributes
{
    public class GH_ComponentAttributes : GH_Attributes<IGH_Component>
    {
        public GH_ComponentAttributes(IGH_Component component) : base(component) { }

        /// <summary>
        /// Each component gets a fixed 100-pixel width and 20 pixels per parameter row here,
        /// whereas Grasshopper sizes the box from the component's text, icon and grips.
        /// </summary>
        protected override void Layout()
        {
            GH_Component component = Owner as GH_Component;
            int rows = component == null ? 1 : Math.Max(1, Math.Max(component.Params.Input.Count, component.Params.Output.Count));
            Bounds = new RectangleF(Pivot, new SizeF(100f, 20f * rows));
        }
    }
}
