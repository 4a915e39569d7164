/*
 * Defines a node load that carries a force and a moment on an element list with an axis id, and a
 * displacement variant that reuses those two vectors as translations and rotations. The
 * constructor zeroes tiny or invalid values, the parser reads both vectors from a field list, and
 * export adds an IFC point load. Each class writes its own text record, and the displacement one
 * emits one line per nonzero component.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ZenviNia.Ifc;
using ZenviNia.Structure;
using Rhino.Geometry;

namespace ZenviNia.Structure.StructLoads
{
    /// <summary>
    /// Sends the base a magnitude of 0; the size of the load lives in Force and Moment.
    /// </summary>
    public class StructLoadNode : StructLoad, IStructPointLoad, IStructLoadDirected
    {
        internal int axis;
        internal Vector3d Force;
        internal Vector3d Moment;

        /// <summary>
        /// The node number becomes a one-item list string.
        /// </summary>
        public StructLoadNode(int node, int caseID, int axisID, Vector3d load, Vector3d moment) : this(node.ToString(), caseID, axisID, load, moment)
        {}
        public StructLoadNode(string list, int caseID, int axisID, Vector3d load, Vector3d moment) : base(list, caseID, 0)
        {
            const double eps = 1e-6;
            // An invalid vector becomes zero, and any component smaller than 1e-6 in size is
            // dropped: (1e-7, 3, -2e-7) is stored as (0, 3, 0).
            Force = load.IsValid? new Vector3d(Math.Abs(load.X) < eps ? 0 : load.X, Math.Abs(load.Y) < eps ? 0 : load.Y, Math.Abs(load.Z) < eps ? 0 : load.Z):Vector3d.Zero;
            Moment = moment.IsValid ? new Vector3d(Math.Abs(moment.X) < eps ? 0 : moment.X, Math.Abs(moment.Y) < eps ? 0 : moment.Y, Math.Abs(moment.Z) < eps ? 0 : moment.Z) : Vector3d.Zero;
            axis = axisID;
        }
        internal override void AddToIfcLoadCase(IfcStructuralAnalysisModel model, IfcStructuralLoadCase loadCase)
        {
            double fmag = Force.Length;
            const double eps = 1e-6;
            // A load whose force and moment are both no longer than 1e-6 is not exported.
            if (fmag > eps || Moment.Length > eps)
                loadCase.AddPointLoad(ElementList, GetPointConnections(), new IfcStructuralLoadSingleForce(model.Database) { Force = Force, Moment = Moment }, true, new List<int>());
        }

        /// <summary>
        /// Leaves Force, Moment and axis at their default zero values.
        /// </summary>
        protected StructLoadNode(string list, int caseID) : base(list, caseID, 0)
        { }
        internal static StructLoadNode Parse(string str, StructureModel.ScaleFactors scale)
        {
            return ParseFields(getFields(str), scale);
        }
        internal static StructLoadNode ParseFields(List<string> strValues, StructureModel.ScaleFactors scale)
        {
            if (strValues == null)
                return null;
            // Ten fields are keyword, list, case, axis, force X, Y, Z and moment X, Y, Z; any other
            // count has the name second and every later index shifted by one.
            if (string.Compare(FieldParser.GetKeyword(strValues[0]), StringTable.Get(28205), true) == 0)
            {
                // A count other than 10 but below 11 reads past the end and throws, as do
                // int.Parse and double.Parse on bad text.
                int i = strValues.Count == 10 ? 1 : 2;
                StructLoadNode load = new StructLoadNode(strValues[i], int.Parse(strValues[i + 1]), int.Parse(strValues[i + 2]),
                    new Vector3d(double.Parse(strValues[i + 3], ggBasic.ni), double.Parse(strValues[i + 4], ggBasic.ni), double.Parse(strValues[i + 5], ggBasic.ni)),
                    new Vector3d(double.Parse(strValues[i + 6], ggBasic.ni), double.Parse(strValues[i + 7], ggBasic.ni), double.Parse(strValues[i + 8], ggBasic.ni)))
                { Tag = FieldParser.GetTag(strValues[0]) };
                if (i == 2)
                    load.Name = strValues[1];
                return load;
            }
            return null;
        }
        public override string ToString()
        {
            // Shows the element list and both vectors, but not the axis id.
            return "ForcesNODE N" + ElementList + " " + Force.ToString() + " " + Moment.ToString();
        }

        internal virtual string WriteToFile(TextWriter tw, ModelWriter writer)
        {
            // FileLabel is set here as a side effect and is also the return value.
            FileLabel = StringTable.Get(28382) + ElementList.Replace(StringTable.Get(28465), "");
            tw.WriteLine(StringTable.Get(28608) + FileLabel + StringTable.Get(26661) + ElementList + StringTable.Get(26725) +
                Force.X.ToString(ggBasic.niDOT) + StringTable.Get(26703) +
                Force.Y.ToString(ggBasic.niDOT) + StringTable.Get(26704) +
                Force.Z.ToString(ggBasic.niDOT) + StringTable.Get(26703) +
                Moment.X.ToString(ggBasic.niDOT) + StringTable.Get(26703) +
                Moment.Y.ToString(ggBasic.niDOT) + StringTable.Get(26703) +
                Moment.Z.ToString(ggBasic.niDOT) + StringTable.Get(26712));
            return FileLabel;
        }
    }
    public class StructLoadNodeDisp : StructLoadNode
    {
        /// <summary>
        /// Displacement goes to Force and rotation to Moment, so the base constructor's zeroing
        /// applies; the list is empty and the case and axis are 0.
        /// </summary>
        public StructLoadNodeDisp(Vector3d disp, Vector3d rotation) : base("", 0, 0, disp, rotation)
        { }
        internal override string WriteToFile(TextWriter tw, ModelWriter writer)
        {
            FileLabel = StringTable.Get(28235) + ElementList.Replace(StringTable.Get(28368), "");
            tw.WriteLine(StringTable.Get(28535) + FileLabel + StringTable.Get(28538) + ElementList + StringTable.Get(28587));
            const double eps = 1e-6;
            if (Force.IsValid && !Force.IsZero)
            {
                // Each component is tested on its own: a displacement of (0, 0, -0.01) writes only
                // the Z line.
                if (Math.Abs(Force.X) > eps)
                    tw.WriteLine("DISP NODE N" + FileLabel + " X " + Force.X.ToString(ggBasic.niDOT));
                if (Math.Abs(Force.Y) > eps)
                    tw.WriteLine("DISP NODE N" + FileLabel + " Y " + Force.Y.ToString(ggBasic.niDOT));
                if (Math.Abs(Force.Z) > eps)
                    tw.WriteLine("DISP NODE N" + FileLabel + " Z " + Force.Z.ToString(ggBasic.niDOT));
            }
            // Rotations are written as RX, RY and RZ lines under the same 1e-6 cutoff.
            if (Moment.IsValid && !Moment.IsZero)
            {
                if (Math.Abs(Moment.X) > eps)
                    tw.WriteLine("DISP NODE N" + FileLabel + " RX " + Moment.X.ToString(ggBasic.niDOT));
                if (Math.Abs(Moment.Y) > eps)
                    tw.WriteLine("DISP NODE N" + FileLabel + " RY " + Moment.Y.ToString(ggBasic.niDOT));
                if (Math.Abs(Moment.Z) > eps)
                    tw.WriteLine("DISP NODE N" + FileLabel + " RZ " + Moment.Z.ToString(ggBasic.niDOT));
            }
            return FileLabel;
        }
    }


}
