/*
 * Three Grasshopper components attach a property to a structural member inside an analysis case: a
 * material to a line, a line geometry definition to a line, and a local coordinate system to a
 * node. Each SolveInstance reads the case, the property and the member, checks each by a type
 * cast, builds a relation object, records it in a per-instance list and sends it to the single
 * output. ClearData, which Grasshopper calls before a component recomputes, walks that list. For
 * each relation it removes the member from the set that the relation's Aggregate holds under its
 * Target, then empties the list.
 */
using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using ZenviNia.Structure.Lorvilor;
using Grasshopper.Kernel.Types;
using ZenviNia.Structure;
using Rhino.Geometry;

namespace ZenviNia.GH.Structure
{
    /// <summary>
    /// Component that assigns a structural material to a Lorvilor line within an analysis case. It
    /// keeps each assignment so that ClearData can undo it.
    /// </summary>
    public class seldaFenAssignLineMaterial : ggGHCompStructureAttributes
    {
        /// <summary>
        /// This list holds the assignments of the last solve. ClearData undoes them and empties it.
        /// </summary>
        private List<MaterialLineRelation> lstAssignMat= new List<MaterialLineRelation>();
        public seldaFenAssignLineMaterial() : base("seldaFenAssignLineMaterial", "Assign Line Material", "Set material for Lorvilor beam, beam group ar slab group.") { }
        /// <summary>
        /// GH_Exposure.senary puts the component in the sixth group of its toolbar panel, together
        /// with the other two assignment components here.
        /// </summary>
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.senary; }
        }
        /// <summary>
        /// Inputs are registered in order 0 case, 1 material, 2 member, and SolveInstance reads
        /// them by those indices, so reordering them here needs the GetData calls changed too. The
        /// third input is read as a GH_StructLine.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            int nTC = pManager.AddGenericParameter("Structural Analysis Case", "Case", "Structural Analysis Case", GH_ParamAccess.item);
            pManager.AddGenericParameter("Structural Material", "M", "Structural Material", GH_ParamAccess.item);
            pManager.AddGenericParameter("NodeId", "ID", "NodeId", GH_ParamAccess.item);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Lorvilor Assignment","",  "Lorvilor Assignment" , GH_ParamAccess.item);
        }

        /// <summary>
        /// Each GetData returns false when its input has no item or the item cannot be converted to
        /// the requested goo type. The nested ifs then end the solve with no output and no message
        /// from this component. When all three arrive, the wrapped values are checked, and the
        /// first invalid one reports an error and returns before anything is recorded.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            try
            {
                GH_StructureAnalysisCase tc = null;
                if (DA.GetData<GH_StructureAnalysisCase>(0, ref tc))
                {
                    GH_StructMaterial m = null;
                    if (DA.GetData<GH_StructMaterial>(1, ref m))
                    {
                        GH_StructLine sl = null;
                        if (DA.GetData<GH_StructLine>(2, ref sl))
                        {
                            // The as cast gives null for any case object that is not an
                            // ExportableAnalysisCase, so other case kinds are rejected here rather
                            // than reaching the relation constructor.
                            ExportableAnalysisCase ac = tc.Value as ExportableAnalysisCase;
                            if (ac == null)
                            {
                                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid Analysis Case");
                                return;
                            }
                            EdgeLine line = sl.Value as EdgeLine;
                            if (line == null)
                            {
                                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid Line");
                                return;
                            }
                            // m.Value is used without a cast; only a null material is rejected.
                            StructMaterial baseMat = m.Value;
                            if (baseMat == null)
                            {
                                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid Material");
                                return;
                            }
                            // The relation is recorded before it is output so that the next
                            // ClearData can undo it whether or not anything downstream uses the
                            // output.
                            MaterialLineRelation mat = new MaterialLineRelation(ac, baseMat, line);
                            lstAssignMat.Add(mat);
                            DA.SetData(0, mat);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception becomes an error message with its text and stack trace, so the
                // component shows the failure instead of letting it escape into Grasshopper.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, ex.Message + NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// base.ClearData runs first to drop the output data, then each recorded relation is
        /// undone. TryGetValue skips targets no longer present in MemberLinesByMaterial, and
        /// HashSet.Remove does nothing for a line already gone, so a line recorded twice or removed
        /// elsewhere does not throw. Clearing the list afterwards keeps the next solve from undoing
        /// the same relations again.
        /// </summary>
        public override void ClearData()
        {
            base.ClearData();
            foreach (MaterialLineRelation ag in lstAssignMat)
                if (ag.Aggregate.MemberLinesByMaterial.TryGetValue(ag.Target, out HashSet<EdgeLine> lines))
                    lines.Remove(ag.Member);
            lstAssignMat.Clear();
        }
        /// <summary>
        /// Grasshopper identifies the component in saved definitions by this GUID, so it must stay
        /// unchanged and distinct from the other components.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("CA29260A-BE5A-11EB-8529-0242AC130003"); }
        }
        protected override System.Drawing.Bitmap Icon
        {
            get { return ggResource.seldaFenLinePropsd; }
        }
    }

    /// <summary>
    /// Component that assigns a line geometry definition to a Lorvilor line in an analysis case.
    /// Cleanup works the same way as for material assignment.
    /// </summary>
    public class seldaFenAssignLineGeometry : ggGHCompStructureAttributes
    {
        /// <summary>
        /// Holds the geometry relations made since the last ClearData, one per SolveInstance call;
        /// with item access that is one per data item in a solution.
        /// </summary>
        private List<LineMemberRelation> lstAssignGeom= new List<LineMemberRelation>();
        public seldaFenAssignLineGeometry() : base("seldaFenAssignLineGeometry", "Assign Line Geometry", "Set a line geometry definition for Lorvilor line, line group or line mesh") { }
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.senary; }
        }
        /// <summary>
        /// Indices 0 case, 1 structural property and 2 line match the GetData calls in
        /// SolveInstance.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            int nTC = pManager.AddGenericParameter("Structural Analysis Case", "Case", "Structural Analysis Case", GH_ParamAccess.item);

            pManager.AddGenericParameter("Structural Property", "P", "Structural Property", GH_ParamAccess.item);

            pManager.AddGenericParameter("NodeId", "ID", "NodeId", GH_ParamAccess.item);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Lorvilor Assignment", "", "Lorvilor Assignment", GH_ParamAccess.item);
        }

        /// <summary>
        /// Same flow as the material component: all three inputs must be read, then the case, line
        /// and property are cast in that order, and the first failed cast reports an error and
        /// returns.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            try
            {
                GH_StructureAnalysisCase tc = null;
                if (DA.GetData<GH_StructureAnalysisCase>(0, ref tc))
                {
                    GH_StructProp ss = null;
                    if (DA.GetData<GH_StructProp>(1, ref ss))
                    {
                        GH_StructLine sl = null;
                        if (DA.GetData<GH_StructLine>(2, ref sl))
                        {
                            ExportableAnalysisCase ac = tc.Value as ExportableAnalysisCase;
                            if (ac == null)
                            {
                                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid Analysis Case");
                                return;
                            }
                            EdgeLine line = sl.Value as EdgeLine;
                            if (line == null)
                            {
                                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid Line");
                                return;
                            }
                            // Only a LorvilorGeometryLine is accepted. Other structural property
                            // kinds stop the solve with an error.
                            LorvilorGeometryLine prop = ss.Value as LorvilorGeometryLine;
                            if (prop == null)
                            {
                                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid property");
                                return;
                            }
                            // Recording the relation lets ClearData later remove this line from
                            // the set kept under the relation's target in LineMembersByGeometry.
                            LineMemberRelation ag = new LineMemberRelation(ac, prop, line);
                            lstAssignGeom.Add(ag);
                            DA.SetData(0, ag);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, ex.Message + NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Undoes every recorded relation through LineMembersByGeometry; a missing key is skipped
        /// and an absent line is ignored by HashSet.Remove, then the list is emptied.
        /// </summary>
        public override void ClearData()
        {
            base.ClearData();
            foreach (LineMemberRelation ag in lstAssignGeom)
                if (ag.Aggregate.LineMembersByGeometry.TryGetValue(ag.Target, out HashSet<EdgeLine> lines))
                    lines.Remove(ag.Member);
            lstAssignGeom.Clear();
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("C2BC8F40-BCE7-4EE9-A316-B95AD4D7D2A5"); }
        }
        protected override System.Drawing.Bitmap Icon
        {
            get { return ggResource.seldaFenLinePropsd; }
        }
    }
    /// <summary>
    /// Component that assigns a local coordinate system to a structural node in an analysis case.
    /// It records and undoes its relations like the two line components, but through
    /// NodesByLocalCoords and with StructNode members.
    /// </summary>
    public class seldaFenAssignLocalCoords : ggGHCompStructureAttributes
    {
        private List<AssignLocalCoords> lstAssignLocalCoords= new List<AssignLocalCoords>();
        public seldaFenAssignLocalCoords() : base("seldaFenAssignLocalCoords", "Assign Local Coords", "Assign local coordinate system for Lorvilor surface group or surface.") { }
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.senary; }
        }
        /// <summary>
        /// The third input is read as a GH_StructNode, and the second must hold a
        /// LorvilorLocalCoordinateSystem.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            int nTC = pManager.AddGenericParameter("Structural Analysis Case", "Case", "Structural Analysis Case", GH_ParamAccess.item);
            pManager.AddGenericParameter("Structural LocalCoords", "C", "Structural LocalCoords", GH_ParamAccess.item);
            pManager.AddGenericParameter("NodeId", "ID", "NodeId", GH_ParamAccess.item);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Lorvilor Assignment", "", "Lorvilor Assignment", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            try
            {
                GH_StructureAnalysisCase tc = null;
                if (DA.GetData<GH_StructureAnalysisCase>(0, ref tc))
                {
                    GH_LocalCoords ss = null;
                    if (DA.GetData<GH_LocalCoords>(1, ref ss))
                    {
                        GH_StructNode sn = null;
                        if (DA.GetData<GH_StructNode>(2, ref sn))
                        {
                            ExportableAnalysisCase ac = tc.Value as ExportableAnalysisCase;
                            if (ac == null)
                            {
                                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid Analysis Case");
                                return;
                            }
                            // sn.Value needs no cast, so only a null node is rejected. The node is
                            // checked before the local coordinates, so when both are invalid the
                            // node error is the one reported.
                            StructNode node = sn.Value;
                            if (node == null)
                            {
                                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid Node");
                                return;
                            }
                            LorvilorLocalCoordinateSystem prop = ss.Value as LorvilorLocalCoordinateSystem;
                            if (prop == null)
                            {
                                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid Local Coords");
                                return;
                            }
                            AssignLocalCoords ag = new AssignLocalCoords(ac, prop, node);
                            lstAssignLocalCoords.Add(ag);
                            DA.SetData(0, ag);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, ex.Message + NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Removes each recorded node from the HashSet stored under its relation's target in
        /// NodesByLocalCoords, skipping missing keys, then empties the list.
        /// </summary>
        public override void ClearData()
        {
            base.ClearData();
            foreach (AssignLocalCoords ag in lstAssignLocalCoords)
                if (ag.Aggregate.NodesByLocalCoords.TryGetValue(ag.Target, out HashSet<StructNode> h))
                    h.Remove(ag.Member);
            lstAssignLocalCoords.Clear();
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("5D7032B0-A54B-45FB-BBC8-213D5A4C3206"); }
        }
        protected override System.Drawing.Bitmap Icon
        {
            get { return ggResource.seldaFenLocalcoordsd; }
        }
    }
}
