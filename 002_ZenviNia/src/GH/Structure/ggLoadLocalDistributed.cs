/*
 * Grasshopper components that build structural load objects and attach them to load cases. The
 * creating components take a name and load values and output a wrapped load: a GH_DistLoad for
 * lines, a GH_LoadFace for surfaces, or a GH_LoadPoint for a four-point patch. The three surface
 * creators differ only in the AxisReference they tag: global, local or element. The two assign
 * components read a load case, one of those wrapped loads and a target line or area, and emit a
 * relation object. They also keep that relation in a per-instance list. Their ClearData overrides
 * walk the list, remove each relation's member from the load case's BeamLoads or FaceLoads set,
 * and then empty it.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

using ZenviNia.Structure;
using ZenviNia.Structure.StructLoads;
using ZenviNia.Structure.Lorvilor;

namespace ZenviNia.GH.Structure
{
    /// <summary>
    /// Turns a name and a vector into a StructLoadBeamUDL wrapped in GH_DistLoad, the type the
    /// line-assignment component reads from its DistLoad input.
    /// </summary>
    public class ggLoadLocalDistributed : ggGHComp
    {
        public ggLoadLocalDistributed()
          : base(ggGH._ggAreaCategory_ + "Load", "DistributedLoad", "Creates 1D forces in terms of local axes that are applied to structural lines", ggGH._ggSubCategoryStructurePreprocess_, ggGH._ggSubCategoryLoads_)
        { }
        /// <summary>
        /// Secondary exposure places the component in the second group of its subcategory panel.
        /// </summary>
        public override GH_Exposure Exposure { get { return GH_Exposure.secondary; } }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddTextParameter(m_strName, m_strName, "Distributed load name", GH_ParamAccess.item);
            // The Vector3d.Zero default lets the component solve with nothing connected here,
            // giving a zero load, so only the name must be supplied.
            pManager.AddVectorParameter(GravityString, GravityString, "Distributed load values in terms of local coordinate system of structural line", GH_ParamAccess.item, Vector3d.Zero);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter(SelfName + "DistributedLoad", SelfName, "DistributedLoad resulting from user input", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string strName = "";
            // Without a name GetData returns false and no output is set, so nothing reaches
            // downstream assignment.
            if (DA.GetData(0, ref strName))
            {
                Vector3d value = Vector3d.Zero;
                if (DA.GetData(1, ref value))
                {
                    // IsValid fails when a component is unset or not a finite number, e.g. (0,
                    // NaN, -5); that case reports an error and outputs nothing.
                    if (!value.IsValid)
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Only partially processes load input");
                    else
                    {
                        // Name is set in the object initializer, which runs after the constructor,
                        // so the load carries the user's text.
                        StructLoadBeamUDL newLoad = new StructLoadBeamUDL(true, value, Vector3d.Zero, false) { Name = strName };
                        DA.SetData(0, new GH_DistLoad(newLoad));
                    }
                }
            }
        }
        /// <summary>
        /// Saved definitions find this component by its GUID, so changing it breaks documents that
        /// already use it.
        /// </summary>
        public override Guid ComponentGuid { get { return new Guid("acd2dd05-b51a-488e-9ef5-e32238c5503d"); } }
        protected override Bitmap Icon { get { return Properties.Resources.ggDistributedLocalLoad; } }
    }

    /// <summary>
    /// Links one distributed line load to one structural line within a load case and outputs the
    /// resulting BeamUdlRelation, keeping it so ClearData can remove its member from the load case
    /// again.
    /// </summary>
    public class seldaFenAssignDistributedLoadLine : ggGHComp
    {
        /// <summary>
        /// One entry is added for each successful solve; ClearData undoes the entries and empties
        /// the list before the next one.
        /// </summary>
        private List<BeamUdlRelation> m_lRefs = new List<BeamUdlRelation>();
        public seldaFenAssignDistributedLoadLine()
          : base(ggGH._ggAreaCategory_ + "Create", "AssignDistLoadLine", "Assigns a StructuralLoad to either a StructuralLine or a StructuralLine Group", ggGH._ggSubCategoryStructurePreprocess_, ggGH._ggSubCategoryLoads_)
        { }
        public override GH_Exposure Exposure { get { return GH_Exposure.senary; } }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // All three inputs are item access and not optional, so each must be connected before
            // SolveInstance proceeds past its GetData check.
            pManager.AddGenericParameter("LoadCase", "LoadCase", "LoadCase fromseldaFenDefineLoadCase", GH_ParamAccess.item);
            pManager.AddGenericParameter("DistributedLoad", "DistLoad", "StructuralLoad", GH_ParamAccess.item);
            pManager.AddGenericParameter("StructuralLine", "StructLine", "StructuralLine to assign load", GH_ParamAccess.item);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("StructurePointLoadReference", "PointLoadRef", "This is the same structural load mapped to key structure", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Any exception from the casts or the relation constructor is shown as a component
            // error with its stack trace instead of escaping the solve.
            try
            {
                GH_LoadCase loadcase = null;
                if (DA.GetData(0, ref loadcase))
                {
                    GH_DistLoad ghStructDistLoad = null;
                    if (DA.GetData(1, ref ghStructDistLoad))
                    {
                        Grasshopper.Kernel.Types.GH_Goo<IStructLine> ghStructLA = null;
                        if (DA.GetData(2, ref ghStructLA))
                        {
                            // "as" yields null instead of throwing for a wrapped value of another
                            // type, e.g. an IStructLine that is not an EdgeLine. The checks below
                            // then report only the first failure, in the order LoadCase,
                            // StructLine, DistLoad.
                            LoadCaseExport modelA = loadcase.Value as LoadCaseExport;
                            EdgeLine ghStructL = ghStructLA.Value as EdgeLine;
                            StructLoadBeamUDL dist = ghStructDistLoad.Value as StructLoadBeamUDL;
                            if (modelA == null)
                                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input parameter LoadCase failed to collect data");
                            else if (ghStructL == null)
                                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input parameter StructLine failed to collect data");
                            else if (dist == null)
                                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input parameter DistLoad failed to collect data");
                            else
                            {
                                // A relation is stored only when all three casts succeed, and it
                                // is stored before being output.
                                BeamUdlRelation reference = new BeamUdlRelation(modelA, dist, ghStructL);
                                m_lRefs.Add(reference);
                                DA.SetData(0, reference);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The line break puts the stack trace below the message in the error balloon.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, e.Message + "\r\n" + e.StackTrace);
            }
        }
        /// <summary>
        /// Grasshopper calls this before recomputing the component, after which SolveInstance fills
        /// m_lRefs afresh.
        /// </summary>
        public override void ClearData()
        {
            base.ClearData();
            foreach (BeamUdlRelation d in m_lRefs)
            {
                HashSet<EdgeLine> hs = null;
                // A target absent from BeamLoads is skipped. HashSet.Remove on a member that is
                // not present just returns false, so relations whose entries are already gone
                // cause no error.
                if (d.Aggregate.BeamLoads.TryGetValue(d.Target, out hs))
                    hs.Remove(d.Member);
            }
            // Emptying the list keeps a later ClearData from processing the same relations a
            // second time.
            m_lRefs.Clear();
        }
        public override Guid ComponentGuid { get { return new Guid("e38214cf-6663-454f-8d22-9e4fee965621"); } }
        protected override Bitmap Icon { get { return ggGH._ggDefaultIcon_; } }
    }
    /// <summary>
    /// Builds a StructLoad2DFace tagged AxisReference.GLOBAL from a name and three numbers. The
    /// local and element components below repeat these steps and differ only in the tag and their
    /// GUIDs.
    /// </summary>
    public class ggLoadGlobalDistributedSurface : ggGHComp
    {
        public ggLoadGlobalDistributedSurface()
          : base(ggGH._ggAreaCategory_ + "Load", "DistributedLoadSurface", "Creates 2D pressures in terms of global axes that are applied to structural surfaces", ggGH._ggSubCategoryStructurePreprocess_, ggGH._ggSubCategoryLoads_)
        { }
        public override GH_Exposure Exposure { get { return GH_Exposure.quarternary; } }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddTextParameter(m_strName, m_strName, "Surface load name", GH_ParamAccess.item);
            // Each component defaults to 0, so an unconnected direction contributes nothing.
            pManager.AddNumberParameter(LocalString + "X", LocalString + "X", "Surface load in global X-direction", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter(LocalString + "Y", LocalString + "Y", "Surface load in global Y-direction", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter(LocalString + "Z", LocalString + "Z", "Surface load in global Z-direction", GH_ParamAccess.item, 0);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter(SelfName, SelfName, "LoadFace resulting from user input", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string strName = "";
            if (DA.GetData(0, ref strName))
            {
                double x = 0, y = 0, z = 0;
                // The results of these GetData calls are ignored: an empty input keeps its 0. For
                // example, X and Y unconnected with Z = -2.5 give the vector (0, 0, -2.5).
                DA.GetData(1, ref x);
                DA.GetData(2, ref y);
                DA.GetData(3, ref z);
                // The initializer runs after the constructor, replacing the empty name passed in
                // and setting the axis reference that distinguishes this component.
                StructLoad2DFace newLoad = new StructLoad2DFace("", 0, true, false, new Vector3d(x, y, z))
                {
                    Name = strName,
                    mAxisRef = AxisReference.GLOBAL
                };
                DA.SetData(0, new GH_LoadFace(newLoad));
            }
        }
        public override Guid ComponentGuid { get { return new Guid("a06ca941-f03d-4a58-ae02-b34f54cabbfe"); } }
        protected override Bitmap Icon { get { return Properties.Resources.ggDistributedLocalLoad; } }
    }
    /// <summary>
    /// Same flow as the global surface component, but the resulting load is tagged
    /// AxisReference.LOCAL.
    /// </summary>
    public class ggLoadLocalDistributedSurface : ggGHComp
    {
        public ggLoadLocalDistributedSurface()
          : base(ggGH._ggAreaCategory_ + "Load", "DistributedLoadLocalSurface", "Creates 2D loads in terms of local axes that are applied to structural surfaces", ggGH._ggSubCategoryStructurePreprocess_, ggGH._ggSubCategoryLoads_)
        { }
        public override GH_Exposure Exposure { get { return GH_Exposure.quarternary; } }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddTextParameter(m_strName, m_strName, "Surface load name", GH_ParamAccess.item);
            pManager.AddNumberParameter(LocalString + "X", LocalString + "X", "Surface load in local X-direction", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter(LocalString + "Y", LocalString + "Y", "Surface load in local Y-direction", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter(LocalString + "Z", LocalString + "Z", @"Surface load in local \fZ\F-direction", GH_ParamAccess.item, 0);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter(SelfName, SelfName, "LoadFace resulting from user input", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string strName = "";
            if (DA.GetData(0, ref strName))
            {
                double x = 0, y = 0, z = 0;
                DA.GetData(1, ref x);
                DA.GetData(2, ref y);
                DA.GetData(3, ref z);
                // Only the mAxisRef value below separates this load from the global and element
                // variants built from the same inputs.
                StructLoad2DFace newLoad = new StructLoad2DFace("", 0, true, false, new Vector3d(x, y, z))
                {
                    Name = strName,
                    mAxisRef = AxisReference.LOCAL
                };
                DA.SetData(0, new GH_LoadFace(newLoad));
            }
        }
        public override Guid ComponentGuid { get { return new Guid("862675c8-cb55-4eb4-86ad-7a1328c5c364"); } }
        protected override Bitmap Icon { get { return Properties.Resources.ggDistributedLocalLoad; } }
    }

    /// <summary>
    /// Same flow as the other surface components, but the load is tagged AxisReference.ELEMENT, so
    /// its X, Y and Z refer to the element axes.
    /// </summary>
    public class ggLoadFace : ggGHComp
    {
        public ggLoadFace()
          : base(ggGH._ggAreaCategory_ + "Load", "LoadFace", "Creates 2D pressures in terms of element axes that are applied to structural surfaces", ggGH._ggSubCategoryStructurePreprocess_, ggGH._ggSubCategoryLoads_)
        { }
        public override GH_Exposure Exposure { get { return GH_Exposure.quarternary; } }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddTextParameter(m_strName, m_strName, "Surface load name", GH_ParamAccess.item);
            pManager.AddNumberParameter(LocalString + "X", LocalString + "X", "Surface load in element X-direction", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter(LocalString + "Y", LocalString + "Y", "Surface load in element Y-direction", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter(LocalString + "Z", LocalString + "Z", "Surface load in element Z-direction", GH_ParamAccess.item, 0);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter(SelfName, SelfName, "LoadFace resulting from user input", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string strName = "";
            if (DA.GetData(0, ref strName))
            {
                double x = 0, y = 0, z = 0;
                DA.GetData(1, ref x);
                DA.GetData(2, ref y);
                DA.GetData(3, ref z);
                StructLoad2DFace newLoad = new StructLoad2DFace("", 0, true, false, new Vector3d(x, y, z))
                {
                    Name = strName,
                    mAxisRef = AxisReference.ELEMENT
                };
                DA.SetData(0, new GH_LoadFace(newLoad));
            }
        }
        public override Guid ComponentGuid { get { return new Guid("9413eca7-b0ff-4483-85e7-7dadbb217bf3"); } }
        protected override Bitmap Icon { get { return Properties.Resources.ggDistributedLocalLoad; } }
    }

    /// <summary>
    /// Collects four points, a coefficient for each point and two integer face indices, then wraps
    /// a LorvilorLoadPatch built from them in GH_LoadPoint.
    /// </summary>
    public class ggLoadDiscretePatch4PointSurfaceNormal : ggGHComp
    {
        public ggLoadDiscretePatch4PointSurfaceNormal()
          : base(ggGH._ggAreaCategory_ + "Load", "PointLoad", "Creates a force in terms of local StructurePoint axes that is applied to a StructuralLoadCase", ggGH._ggSubCategoryStructurePreprocess_, ggGH._ggSubCategoryLoads_)
        { }
        public override GH_Exposure Exposure { get { return GH_Exposure.quarternary; } }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddTextParameter(m_strName, m_strName, "name", GH_ParamAccess.item);
            pManager.AddPointParameter("P1", "V1", "Patch point 1", GH_ParamAccess.item);
            pManager.AddNumberParameter("X1", "X1", "Coefficient for 1st point", GH_ParamAccess.item);
            pManager.AddPointParameter("P2", "V2", "Patch point 2", GH_ParamAccess.item);
            pManager.AddNumberParameter("X2", "X2", "Coefficient for 2nd point", GH_ParamAccess.item);
            pManager.AddPointParameter("P3", "V3", "Patch point 3", GH_ParamAccess.item);
            pManager.AddNumberParameter("X3", "X3", "Coefficient for 3rd point", GH_ParamAccess.item);
            pManager.AddPointParameter("P4", "V4", "Patch point 4", GH_ParamAccess.item);
            pManager.AddNumberParameter("X4", "X4", " Coefficient for 4th point (Usually Zero)", GH_ParamAccess.item);
            // Only these two integer inputs have defaults (0), so every point and coefficient has
            // to be connected.
            pManager.AddIntegerParameter("Face1", "Face1", "Patch face for positive normal [optional]", GH_ParamAccess.item, 0);
            pManager.AddIntegerParameter("Facet1", "Face2", "Patch facet for negative normal [optional]", GH_ParamAccess.item, 0);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter(SelfName, SelfName, "PointLoad resulting from user input", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string strName = "";
            if (DA.GetData(0, ref strName))
            {
                Point3d x1 = Point3d.Unset, x2 = Point3d.Unset, x3 = Point3d.Unset, x4 = Point3d.Unset;
                double c1 = 0, c2 = 0, c3 = 0, c4 = 0;
                int s1 = 0, s2 = 0;
                if (DA.GetData(1, ref x1))
                {
                    // The && chain stops at the first input without data, so later inputs are not
                    // read and nothing is output. The nested checks around it behave the same way.
                    if (DA.GetData(2, ref c1) && DA.GetData(3, ref x2) && DA.GetData(4, ref c2) && DA.GetData(5, ref x3) && DA.GetData(6, ref c3) && DA.GetData(7, ref x4))
                    {
                        if (DA.GetData(8, ref c4))
                        {
                            // With their 0 defaults, these two reads succeed even when Face1 and
                            // Facet1 are left unconnected.
                            if (DA.GetData(9, ref s1))
                            {
                                if (DA.GetData(10, ref s2))
                                {
                                    // The points are passed first and the coefficients after them,
                                    // not interleaved as the inputs are, so the n-th coefficient
                                    // pairs with the n-th point by position.
                                    LorvilorLoadPatch newLoad = new LorvilorLoadPatch(strName, x1, x2, x3, x4, c1, c2, c3, c4, s1, s2);
                                    DA.SetData(0, new GH_LoadPoint(newLoad));
                                }
                            }
                        }
                    }
                }
            }
        }
        public override Guid ComponentGuid { get { return new Guid("64ec01df-4d57-46e1-a9b2-94edfdfa7385"); } }
        protected override Bitmap Icon { get { return Properties.Resources.ggDistributedLocalLoad; } }
    }
    /// <summary>
    /// Same flow as the line-assignment component, applied to a LoadFace and an AnalysisFace, with
    /// relations removed through FaceLoads in ClearData.
    /// </summary>
    public class seldaFenAssignLoadSurface : ggGHComp
    {
        /// <summary>
        /// Holds one FaceLoadRelation for each successful solve until ClearData processes and
        /// empties it.
        /// </summary>
        private List<FaceLoadRelation> m_lRefs = new List<FaceLoadRelation>();
        public seldaFenAssignLoadSurface()
          : base(ggGH._ggAreaCategory_ + "Create", "AssignLoadFace", "Assigns a StructuralLoad to either a StructuralArea or a StructuralArea Group", ggGH._ggSubCategoryStructurePreprocess_, ggGH._ggSubCategoryLoads_)
        { }
        public override GH_Exposure Exposure { get { return GH_Exposure.senary; } }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("LoadCase", "LoadCase", "LoadCase fromseldaFenDefineLoadCase", GH_ParamAccess.item);
            pManager.AddGenericParameter("LoadFace", "LoadFace", "LoadFace descibing pressures", GH_ParamAccess.item);
            pManager.AddGenericParameter("StructuralArea", "StructArea", "StructuralArea to assign load", GH_ParamAccess.item);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("StructureSurfaceLoadReference", "SurfaceLoadRef", "This is the same structural load mapped to key structure", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            try
            {
                GH_LoadCase loadcase = null;
                if (DA.GetData(0, ref loadcase))
                {
                    GH_LoadFace ghStructLoad = null;
                    if (DA.GetData(1, ref ghStructLoad))
                    {
                        Grasshopper.Kernel.Types.GH_Goo<StructArea> ghStructA = null;
                        if (DA.GetData(2, ref ghStructA))
                        {
                            LoadCaseExport modelA = loadcase.Value as LoadCaseExport;
                            // Only AnalysisFace areas pass this cast. The load needs no cast
                            // because Value is already a StructLoad2DFace, so it is only checked
                            // for null.
                            AnalysisFace ghStructC = ghStructA.Value as AnalysisFace;

                            StructLoad2DFace l2dFace = ghStructLoad.Value;
                            if (modelA == null)
                                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input parameter LoadCase failed to collect data");
                            else if (ghStructC == null)
                                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input parameter StructArea failed to collect data");
                            else if (l2dFace == null)
                                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input parameter LoadFace failed to collect data");
                            else
                            {
                                // As with line loads, a relation is stored before being output and
                                // only when all three inputs pass their checks.
                                FaceLoadRelation reference = new FaceLoadRelation(modelA, l2dFace, ghStructC);
                                m_lRefs.Add(reference);
                                DA.SetData(0, reference);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, e.Message + "\r\n" + e.StackTrace);
            }
        }
        public override void ClearData()
        {
            base.ClearData();
            foreach (FaceLoadRelation d in m_lRefs)
            {
                HashSet<AnalysisFace> hs = null;
                // A missing target or a member no longer in the set is skipped without error, just
                // as for beam loads.
                if (d.Aggregate.FaceLoads.TryGetValue(d.Target, out hs))
                    hs.Remove(d.Member);
            }
            m_lRefs.Clear();
        }
        public override Guid ComponentGuid { get { return new Guid("0ecdc033-94b5-41fc-935f-10d660fa82bb"); } }
        protected override Bitmap Icon { get { return ggGH._ggDefaultIcon_; } }
    }
}
