/*
 * Two Grasshopper components produce LORVILOR attributes. One builds a surface property from a
 * name and thickness. The other builds a line mesh setting from a name, element type, mesh size
 * and isoparametric flag. Both multiply their length input by SolviFen.SolviFen.mScaleFromCAD
 * before construction and report any exception as an Error runtime message with its stack trace.
 */
using System;
using System.Linq;
using System.Drawing;

using Rhino.Geometry;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;

using ZenviNia.Structure;
using ZenviNia.Structure.Lorvilor;

namespace ZenviNia.GH.Structure
{
    /// <summary>
    /// Grasshopper component that produces a LORVILOR surface property with a name and thickness.
    /// </summary>
    public class seldaFenCreateSurfaceGeometry : ggGHCompStructureAttributes
    {
        public seldaFenCreateSurfaceGeometry()
            : base(Properties.Resources.ComponentPrefix + "LORVILORSurface", "LUSASsurf", "LORVILORSurface")
        {
        }
        public override GH_Exposure Exposure { get { return GH_Exposure.quarternary; } }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Name", "Name", "Lorvilor name of the surface", GH_ParamAccess.item);
            pManager.AddNumberParameter("Thick", "Thick", "Thickness of the surface", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Out","Out","Output to LORVILOR surface", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            try
            {
                // iCount++ reads the name at index 0 and then the thickness at index 1, so the
                // read order must match the registration order.
                int iCount = 0;
                string sName = "";
                if (DA.GetData(iCount++, ref sName))
                {
                    double dThickness = 0;
                    if (DA.GetData(iCount++, ref dThickness))
                    {
                        // Thickness is scaled before construction; an input of 200 is stored as
                        // 200 times mScaleFromCAD.
                        GH_Struct2dProp g2dP = new GH_Struct2dProp(new LorvilorGeometrySurface(sName, dThickness * SolviFen.SolviFen.mScaleFromCAD));
                        DA.SetData(0, g2dP);
                    }
                }
            }
            catch (Exception oEx)
            {
                // On any exception no output is set, and the message and stack trace appear on the
                // component.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, oEx.Message + "\n" + oEx.StackTrace);
            }
        }
        public override Guid ComponentGuid { get { return new Guid("28cf1e70-1f9a-466f-b47c-73fe8d3db1dc"); } }
        protected override System.Drawing.Bitmap Icon { get { return Properties.Resources.CreateSurfaceGeometry; } }
    }


    /// <summary>
    /// Grasshopper component that creates a LorvilorMeshLine, giving a line its own mesh size,
    /// element type and isoparametric choice.
    /// </summary>
    public class seldaFenCreateLineMeshSize : ggGHCompStructureAttributes
    {
        public seldaFenCreateLineMeshSize()
            : base(Properties.Resources.ComponentPrefix + "LORVILORLinesMeshSize", "LUSASlinMesh", "Creates a LORVILOR reference to be used by a line within a connected model for mesh so size is not taken from default")
        {
        }
        public override GH_Exposure Exposure { get { return GH_Exposure.tertiary; } }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Name", "Name", "Lorvilor Name", GH_ParamAccess.item);
            string[] elementTypes = Enum.GetNames(typeof(LineElementType));
            // Element type is an integer defaulting to 0, labelled through AddNamedValues with the
            // names from Enum.GetNames, so the labels follow LineElementType's declaration order.
            pManager.AddIntegerParameter("Element Type", "Element Type", "Element Type" + ggGHBasic.enumDescription(elementTypes), GH_ParamAccess.item,0);
            ggGHBasic.AddNamedValues((pManager[1] as Param_Integer), elementTypes);
            pManager.AddNumberParameter("Mesh Size", "Mesh Size", "Mesh Size", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Isoparametric Mesh", "Isoparametric Mesh", "Toggle to use an isoparametric mesh within LORVILOR", GH_ParamAccess.item, true);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Out", "Out","Out",GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            try
            {
                string sName = "";
                if (DA.GetData(0, ref sName))
                {
                    int iTemp = 0;
                    double value = 0;
                    // None stays the element type only when input 1 yields no data.
                    LineElementType etPref = LineElementType.None;
                    if (DA.GetData(1, ref iTemp))
                    {
                        try { etPref = (LineElementType)iTemp; }
                        catch { }
                    }
                    // Mesh size has no default, so without it nothing is output even when the name
                    // and element type are present.
                    if (DA.GetData(2, ref value))
                    {
                        // The return value of this GetData is ignored; bIsoParam stays true when
                        // nothing is read, which matches the input's default.
                        bool bIsoParam = true;
                        DA.GetData(3, ref bIsoParam);
                        // Mesh size is scaled like the surface thickness; a size of 50 is passed
                        // on as 50 times mScaleFromCAD.
                        LorvilorMeshLine oLML = new LorvilorMeshLine(sName, value * SolviFen.SolviFen.mScaleFromCAD, bIsoParam, etPref);
                        DA.SetData(0, new GH_LineMesh(oLML));
                    }
                }
            }
            catch (Exception oEx)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, oEx.Message + "\n" + oEx.StackTrace);
            }
        }
        public override Guid ComponentGuid { get { return new Guid("1d4cccc0-6c4c-4862-8da6-2b2ac01a6cd2"); } }
        protected override System.Drawing.Bitmap Icon { get { return Properties.Resources.CreateLineMeshSize; } }
    }
}
