/*
 * Groups Grasshopper components that either create LORVILOR model items, such as nodes and named
 * rigid-link constraints, or attach an attribute to a model member. The three assign components
 * share one flow. Each reads a model wrapped as GH_StructureAnalysisCase, an attribute and a
 * target, builds a relation object from (model, attribute, member), keeps it in a private list and
 * outputs it. Their ClearData walks that list and removes each Member from the set the relation's
 * Aggregate keeps under its Target, so the assignments of one solution are taken back before the
 * next. The point components instead allocate nodes in mModel and release them by index in
 * ClearData, while the create-rigid-link component only wraps a named StructConstraint for the
 * assign component to take in.
 */
using System;
using System.Collections.Generic;

using ZenviNia.Structure;
using ZenviNia.Structure.Lorvilor;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace ZenviNia.GH.Structure
{
    /// <summary>
    /// Records a rigid-link constraint against a node in a LORVILOR model and outputs the assignment,
    /// following the same pattern as the point-support component.
    /// </summary>
    public class seldaFenAssignRigidLink : ggGHCompStructureAttributes
    {
        /// <summary>
        /// Every relation output since the last clear; ClearData undoes the memberships and then
        /// empties it, so it only ever holds the current solution's relations.
        /// </summary>
        private List<ConstraintNodeRelation> maGGsToClear = new List<ConstraintNodeRelation>();
        public seldaFenAssignRigidLink()
            : base(Properties.Resources.sPrefixLorvilor + "Assign Rigid Link", "Assign Rigid Link", "Create/Find StructureGroup")
        {
        }
    public override GH_Exposure Exposure => GH_Exposure.senary;
    /// <summary>
    /// Model, rigid link and node sit at indices 0, 1 and 2, and none is marked optional, so all
    /// three must carry data before SolveInstance does anything.
    /// </summary>
    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            int n = pManager.AddGenericParameter("model", "model", "Structure Analysis Model", GH_ParamAccess.item); //0
            n = pManager.AddGenericParameter("Rigid Link", "Rigid Link", "Structure Rigid Link (e.g. ggRigidLinkAllDOF)", GH_ParamAccess.item);
            n = pManager.AddGenericParameter("Node", "Node", "StructureNode, seldaFenNode or Point3d", GH_ParamAccess.item);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("model", "model", "Structure Analysis Model", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            try
            {
                // The wrapper must hold an ExportableAnalysisCase; any other value type turns
                // model into null, and that is reported only after all three inputs have been
                // read.
                GH_StructureAnalysisCase im = null;
                if (DA.GetData(0, ref im))
                {
                    ExportableAnalysisCase model = im.Value as ExportableAnalysisCase;
                    GH_RigidLink gh0 = null;
                    if (DA.GetData(1, ref gh0))
                    {
                        GH_LorvilorNode gh1 = null;
                        if (DA.GetData(2, ref gh1))
                        {
                            if (model == null)
                            {
                                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Model input currently not of type LorvilorAnalysisModel");
                                return;
                            }
                            // Only a wrapper whose value is a StructNode is accepted; any other
                            // value held by GH_LorvilorNode fails the cast and stops the solve
                            // with an error.
                            StructNode node = gh1.Value as StructNode;
                            if (node == null)
                            {
                                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Could not interpret Node input");
                                return;
                            }
                            // A rigid link is carried as a StructConstraint, which is the type
                            // produced by seldaFenCreateRigidLink.
                            StructConstraint rigidlink = gh0.Value as StructConstraint;
                            // The rigid link is checked last, so a bad model or node is reported
                            // before a bad rigid link.
                            if (rigidlink == null)
                            {
                                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "unable to interpret input Rigid Link");
                                return;
                            }
                            else
                            {
                                // The relation pairs the model, the constraint and the node; it is
                                // both kept for ClearData and sent to the output in place of the
                                // model.
                                ConstraintNodeRelation gg = new(model, rigidlink, node);
                                maGGsToClear.Add(gg);
                                DA.SetData(0, gg);
                            }
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception inside the solve becomes an error message with its stack trace,
                // and since SetData is the last step, no output is set after a failure.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, ex.Message + "\n\n" + ex.StackTrace);
            }
        }
        /// <summary>
        /// base.ClearData runs first, then each recorded relation is undone: if NodesByConstraint
        /// has a set for the relation's Target, its Member is removed; a missing key is skipped,
        /// and HashSet.Remove simply returns false for a member already gone.
        /// </summary>
        public override void ClearData()
        {
            base.ClearData();
            foreach (ConstraintNodeRelation gg in maGGsToClear)
            {
                if (gg.Aggregate.NodesByConstraint.TryGetValue(gg.Target, out HashSet<StructNode> nodes))
                    nodes.Remove(gg.Member);
            }
            maGGsToClear.Clear();
        }
        /// <summary>
        /// Saved Grasshopper definitions refer to a component by this id, so changing it stops
        /// existing files from finding this component.
        /// </summary>
        public override Guid ComponentGuid => new Guid("{88bec202-2c5f-437f-9b3a-7680228c5ad9}");
        
        protected override System.Drawing.Bitmap Icon => Properties.Resources.ZenviNia24_Lorvilor;
    }

    /// <summary>
    /// Records a material against a LORVILOR surface and outputs the assignment object.
    /// </summary>
    public class seldaFenAssignSurfaceMaterial : ggGHCompStructureAttributes
    {
        /// <summary>
        /// Relations output since the last clear, undone in ClearData in the same way as for rigid
        /// links but through SurfacesByMaterial.
        /// </summary>
        private List<MaterialSurfaceRelation> maGGsToClear = new List<MaterialSurfaceRelation>();

        public seldaFenAssignSurfaceMaterial()
            : base(Properties.Resources.sPrefixLorvilor +"Assign Surface Material", "Assign Surface Material", "Assign Surface Material")
        {
        }
    /// <summary>
    /// GH_Exposure.senary places this component in the sixth toolbar section, together with the
    /// other assign and create-rigid-link components here.
    /// </summary>
    public override GH_Exposure Exposure => GH_Exposure.senary;

    /// <summary>
    /// Registers all the input parameters for this component.
    /// </summary>
    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            int n = pManager.AddGenericParameter("model", "model", "Structure Analysis Model", GH_ParamAccess.item); //0
            n = pManager.AddGenericParameter("Material", "Material", "Structure Material (e.g. seldaFenIsotropicMaterial)", GH_ParamAccess.item);
            n = pManager.AddGenericParameter("Area", "Area", "StructureArea (i.e. seldaFenArea) or StructureElement3D", GH_ParamAccess.item);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("model", "model", "Structure Analysis Model", GH_ParamAccess.item);
         }
        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            try
            {
                GH_StructureAnalysisCase im = null;
                if (DA.GetData(0, ref im))
                {
                    ExportableAnalysisCase model = im.Value as ExportableAnalysisCase;
                    GH_StructMaterial gh0 = null;
                    if (DA.GetData(1, ref gh0))
                    {
                        GH_StructArea gh1 = null;
                        if (DA.GetData(2, ref gh1))
                        {
                            if (model == null)
                            {
                                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Model input currently not of type LorvilorAnalysisModel");
                                return;
                            }
                            // Only LorvilorSurface2d areas are accepted, even though the input
                            // description also lists StructureElement3D.
                            AnalysisFace area = gh1.Value as AnalysisFace;
                            if (area == null)
                            {
                                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Could not interpret Area input");
                                return;
                            }
                            // The material is taken from the wrapper without a cast, so this check
                            // only catches a wrapper whose Value is null.
                            StructMaterial mat = gh0.Value;
                            if (mat == null)
                            {
                                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "unable to interpret input Material");
                                return;
                            }
                            else
                            {
                                // As in the other assign components, the relation is recorded
                                // before it is output, so ClearData can later remove the area from
                                // SurfacesByMaterial.
                                MaterialSurfaceRelation gg = new(model, mat, area);
                                maGGsToClear.Add(gg);
                                DA.SetData(0, gg);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, ex.Message + "\n\n" + ex.StackTrace);
            }
        }
        /// <summary>
        /// Removes each recorded area from the SurfacesByMaterial set stored under its material and
        /// then empties the list; a material without a set is skipped, and base.ClearData is called
        /// first here too.
        /// </summary>
        public override void ClearData()
        {
           base.ClearData();
            foreach (MaterialSurfaceRelation gg in maGGsToClear)
            {
                if (gg.Aggregate.SurfacesByMaterial.TryGetValue(gg.Target, out HashSet<AnalysisFace> areas))
                    areas.Remove(gg.Member);
            }
            maGGsToClear.Clear();
        }
        public override Guid ComponentGuid => new Guid("{6191617b-b14b-4428-a5e0-7b5f9332cdbd}");
        
        protected override System.Drawing.Bitmap Icon => Properties.Resources.ZenviNia24_Lorvilor_Al;
    }
    /// <summary>
    /// Records a surface geometry (thickness or section properties) against a LORVILOR surface and
    /// outputs the assignment.
    /// </summary>
    public class seldaFenAssignSurfaceGeometry : ggGHCompStructureAttributes
    {
        /// <summary>
        /// Relations output since the last clear, undone in ClearData through
        /// SurfaceMembersByGeometry.
        /// </summary>
        private List<SurfaceMemberRelation> maGGsToClear = new List<SurfaceMemberRelation>();
        public seldaFenAssignSurfaceGeometry()
            : base(Properties.Resources.sPrefixLorvilor +"Assign Surface Geometry", "Assign Surface Geometry", "Assign Surface Geometry")
        {
        }
    public override GH_Exposure Exposure => GH_Exposure.senary;

    /// <summary>
    /// Registers all the input parameters for this component.
    /// </summary>
    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            int n = pManager.AddGenericParameter("model", "model", "Structure Analysis Model", GH_ParamAccess.item); //0
            n = pManager.AddGenericParameter("Geometry", "Geometry", "Geometry Surface (e.g. seldaFenSurface)", GH_ParamAccess.item);
            n = pManager.AddGenericParameter("Area", "Area", "StructureArea (i.e. seldaFenArea) or StructureElement3D", GH_ParamAccess.item);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("model", "model", "Structure Analysis Model", GH_ParamAccess.item);
         }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            try
            {
                GH_StructureAnalysisCase im = null;
                if (DA.GetData(0, ref im))
                {
                    ExportableAnalysisCase model = im.Value as ExportableAnalysisCase;
                    GH_Struct2dProp gh0 = null;
                    if (DA.GetData(1, ref gh0))
                    {
                        GH_StructArea gh1 = null;
                        if (DA.GetData(2, ref gh1))
                        {
                            if (model == null)
                            {
                                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Model input currently not of type LorvilorAnalysisModel");
                                return;
                            }
                            // With both the area and the geometry wrong, the area error is
                            // reported first and ends the solve, so the geometry message only
                            // appears once the area is valid.
                            AnalysisFace area = gh1.Value as AnalysisFace;
                            if (area == null)
                            {
                                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Could not interpret Area input");
                                return;
                            }
                            // The property wrapper may hold other 2D property types, and only
                            // LorvilorGeometrySurface is accepted here.
                            LorvilorGeometrySurface geometry = gh0.Value as LorvilorGeometrySurface;
                            if (geometry == null)
                            {
                                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "unable to interpret input Geometry");
                                return;
                            }
                            else
                            {

                                // Recording the relation before output lets ClearData remove the
                                // area from the set kept under this geometry.
                                SurfaceMemberRelation gg = new(model,geometry, area);
                                maGGsToClear.Add(gg);
                                DA.SetData(0, gg);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, ex.Message + "\n\n" + ex.StackTrace);
            }
        }
        /// <summary>
        /// Undoes each relation by removing its area from the SurfaceMembersByGeometry set under
        /// the geometry it was assigned to; a geometry without a set is skipped, and the list is
        /// emptied afterwards.
        /// </summary>
        public override void ClearData()
        {
            base.ClearData();
            foreach (SurfaceMemberRelation gg in maGGsToClear)
            {
                if (gg.Aggregate.SurfaceMembersByGeometry.TryGetValue(gg.Target, out HashSet<AnalysisFace> areas))
                    areas.Remove(gg.Member);
            }
            maGGsToClear.Clear();
        }
        public override Guid ComponentGuid => new Guid("{3b7c6e54-fca2-4df4-978b-2decf1585ffd}");
        
        protected override System.Drawing.Bitmap Icon => Properties.Resources.ZenviNia24_Lorvilor_Al;
    }
    /// <summary>
    /// Creates a node at a point, or returns one near it when merging, and outputs it wrapped as
    /// GH_LorvilorNode; the node index is kept in mExistData so that ClearData can release it.
    /// </summary>
    public class seldaFenCreateOrFindPoint : ggGHComponentLorvilorElement
    {
        public seldaFenCreateOrFindPoint()
            : base(Properties.Resources.sPrefixLorvilor +"Create/Find Point", "Create/Find Point", "Create/Find Point")
        {
        }

       /// <summary>
       /// GH_Exposure.tertiary puts this component in the third toolbar section, apart from the
       /// senary group used by the assign components.
       /// </summary>
       public override GH_Exposure Exposure => GH_Exposure.tertiary;

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            int n = pManager.AddGenericParameter("model", "model", "Structure Analysis Model", GH_ParamAccess.item); //0
            pManager.AddPointParameter("Point", "Point", "Point3d to create the node defined within the model", GH_ParamAccess.item);
            // Merge defaults to true, so an unconnected Merge input takes the tolerance branch in
            // SolveInstance.
            n = pManager.AddBooleanParameter("Merge", "M", "If true and node already exist at the location then returns that node else a new node is added.", GH_ParamAccess.item, true);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("LORVILOR Node", "N", "The StructureNode created or found", GH_ParamAccess.item);  //0
        }
        /// <summary>
        /// Releases every node recorded by SolveInstance through ggGHUtil.releaseNode against
        /// mModel, so the model stored by the last solve must be the one holding those nodes; the
        /// list is emptied before the base clear.
        /// </summary>
        public override void ClearData()
        {
            foreach (int key in mExistData)
                ggGHUtil.releaseNode(mModel, key);
            mExistData.Clear();
            base.ClearData();
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            base.SolveInstance(DA);
            GH_StructureAnalysisModel gh0 = null;
            if (DA.GetData(0, ref gh0))
            {
                mModel = gh0.Value;
                // IsValid below also filters out an unset or otherwise invalid point supplied on
                // the input, so no node is allocated for it.
                Point3d pt = Point3d.Unset;
                if (DA.GetData(1, ref pt))
                {
                    if (pt.IsValid)
                    {
                        bool merge = true;
                        if (DA.GetData(2, ref merge))
                        {
                            // pt is in CAD units, so with merge true the model tolerance is scaled
                            // to CAD units before being passed, and with merge false -1 is passed;
                            // for example a tolerance of 0.01 and a scale of 100 give 1.
                            StructNode node = ggGHUtil.allocateNode(pt, null, 1, merge ? mModel.AnalysisModel.ModelTolerance * ZenviNia.SolviFen.SolviFen.mScaleToCAD : -1, true, mModel);
                            // The flag is also stored on the node itself, so the choice travels
                            // with the node that is output.
                            node.mMerge = merge;
                            GH_LorvilorNode ggl = new GH_LorvilorNode(node);
                            // Every returned node index is recorded, whether the node was found or
                            // newly made, so ClearData calls releaseNode for both kinds.
                            mExistData.Add(node.Index);
                            DA.SetData(0, ggl);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Only the base class's data is written; this component adds no state of its own to the
        /// saved file.
        /// </summary>
        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            return base.Write(writer);
        }


        public override Guid ComponentGuid => new Guid("{e871af52-d08a-47e4-aa93-3abaab75a205}");
       
        protected override System.Drawing.Bitmap Icon => Properties.Resources.ZenviNia24_Lorvilor_Node;
        }
    /// <summary>
    /// Repeats the Create/Find Point behaviour under another component id and the nickname ggPoint;
    /// GH_Exposure.hidden keeps it off the component toolbar.
    /// </summary>
    public class seldaFenCreateOrFindPoint_OBSOLETE : ggGHComponentLorvilorElement
    {
        public seldaFenCreateOrFindPoint_OBSOLETE()
            : base(Properties.Resources.sPrefixLorvilor + "Create/Find Point", "ggPoint", "Create/Find Point")
        {
        }

       public override GH_Exposure Exposure => GH_Exposure.hidden;

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Model, point and merge sit at indices 0 to 2, as in the Create/Find Point component,
            // and the optional support and rigid-link inputs follow at 3 and 4.
            int n = pManager.AddGenericParameter("model", "model", "Structure Analysis Model", GH_ParamAccess.item); //0
            n = pManager.AddPointParameter("Point", "Point", "Point3d to create the node defined within the model", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Merge", "M", "If true and node already exist at the location then returns that node else a new node is added.", GH_ParamAccess.item, true);
            n = pManager.AddGenericParameter("Support", "Support", "Structure Support (e.g. seldaFenPointSupportLockAll)", GH_ParamAccess.item);
            pManager[n].Optional = true;
            n = pManager.AddGenericParameter("Rigid Link", "Rigid Link", "Structure Rigid Link (e.g. ggCreateRigidLink)", GH_ParamAccess.item);
            pManager[n].Optional = true;
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("LORVILOR Node", "N", "The StructureNode created or found", GH_ParamAccess.item);  //0
        }
        public override void ClearData()
        {
            foreach (int key in mExistData)
                ggGHUtil.releaseNode(mModel, key);
            mExistData.Clear();
            base.ClearData();
        }
        /// <summary>
        /// Same steps as the Create/Find Point component: a valid point and a merge flag allocate
        /// or find a node, the flag is stored on it and its index is recorded for ClearData.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_StructureAnalysisModel gh0 = null;
            if (DA.GetData(0, ref gh0))
            {
                mModel = gh0.Value;
                Point3d pt = Point3d.Unset;
                if (DA.GetData(1, ref pt))
                {
                    if (pt.IsValid)
                    {
                        bool merge = true;
                        if (DA.GetData(2, ref merge))
                        {
                            StructNode node = ggGHUtil.allocateNode(pt, null, 1, merge ? mModel.AnalysisModel.ModelTolerance * ZenviNia.SolviFen.SolviFen.mScaleToCAD : -1, true, mModel);
                            node.mMerge = merge;
                            GH_LorvilorNode ggl = new GH_LorvilorNode(node);
                            mExistData.Add(node.Index);
                            DA.SetData(0, ggl);
                        }
                    }
                }
            }
        }
        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            return base.Write(writer);
        }


        public override Guid ComponentGuid => new Guid("d4582d78-f5d3-4bb9-80ab-5e4def31ecc5");
       
        protected override System.Drawing.Bitmap Icon => Properties.Resources.ZenviNia24_Lorvilor_Node;
    }
    /// <summary>
    /// Creates an empty named rigid-link constraint, which is later attached to nodes with
    /// seldaFenAssignRigidLink.
    /// </summary>
    public class seldaFenCreateRigidLink : ggGHComponentLorvilorElement
    {
        public seldaFenCreateRigidLink()
            : base(Properties.Resources.sPrefixLorvilor + "Create Rigid Link", "Create Rigid Link", "Create Rigid Link")
        {
        }

        public override GH_Exposure Exposure => GH_Exposure.senary;

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Name", "Name", "Rigid Link Name", GH_ParamAccess.item);
        }
        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Rigid Link", "Rigid Link", "Rigid Link to define the displacement restraints", GH_ParamAccess.item);  //0
        }
        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // The empty default is only replaced when input 0 has data; without a name nothing is
            // output.
            string name = "";
            if (DA.GetData(0, ref name))
            {
                // Only the named StructConstraint is built and wrapped; no model is read or
                // changed here, so this component records nothing and keeps the base ClearData.
                StructConstraint link = new StructConstraint() { Name = name };
                DA.SetData(0, new GH_RigidLink(link));
            }
        }

        public override Guid ComponentGuid => new Guid("53fe5db2-5289-4318-b0e1-95fc33c363cc");
        
        protected override System.Drawing.Bitmap Icon => Properties.Resources.ZenviNia24_Lorvilor;
    }
}
