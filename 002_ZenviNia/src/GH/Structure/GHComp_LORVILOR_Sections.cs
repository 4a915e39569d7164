/*
 * Three Grasshopper components turn a name, optional catalogue and section strings, and a profile
 * geometry input into LORVILOR line-section objects. Each object is wrapped in GH_StructPropSec
 * for the Props output. Each SolveInstance reads its inputs by index, converts the profile through
 * GH_StructProfileShape.convert, builds the matching Lorvilor geometry line object and writes it
 * to output 0. The reference and catalogue variants also append the new object's Index to
 * mExistData, a collection inherited from ggGHCompStructureAttributes; the parametric variant does
 * not.
 */
using System;
using System.Linq;
using System.Drawing;

using Rhino.Geometry;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

using ZenviNia.Structure;
using ZenviNia.Structure.Lorvilor;
using ZenviNia.Structure.Props;

namespace ZenviNia.GH.Structure
{
    /// <summary>
    /// Grasshopper component that names a LORVILOR line section whose properties come from an existing
    /// profile.
    /// </summary>
    public class seldaFenReferLineProperty : ggGHCompStructureAttributes
    {
        /// <summary>
        /// The parameterless constructor forwards a fixed name, abbreviation and description to the
        /// three-argument overload below.
        /// </summary>
        public seldaFenReferLineProperty()
          : this(Properties.Resources.ComponentPrefix + "LORVILOR_RefProfile", "LUSASprofREF", "Defines a new profile to be used within LORVILOR based on a preexisting profile in the ZenviNia parameters")
        {
        }
        /// <summary>
        /// This overload hands name, abbreviation and description straight to the base, so a caller
        /// can give the same inputs and solve logic different labels.
        /// </summary>
        public seldaFenReferLineProperty(string sName, string sAbbreviation, string sDescription)
          : base(sName, sAbbreviation, sDescription)
        {
        }
        public override GH_Exposure Exposure { get { return GH_Exposure.tertiary; } }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Name", "Name", "LORVILOR Name (for analysis) of the profile to add", GH_ParamAccess.item);
            pManager.AddGeometryParameter("Profile", "Profile", "Profile to be used as a reference which its properties are to be used in LORVILOR", GH_ParamAccess.item);
            // Marking the profile optional lets the component solve with a name alone; GetData on
            // input 1 then returns false and a null profile reaches the LorvilorGeometryLine
            // constructor.
            pManager[1].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Props", "Props", "Profile output to be used in LORVILOR", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string sName = "";
            // Without a name the method returns without setting Props, so downstream components
            // receive no data for this iteration.
            if (DA.GetData(0, ref sName))
            {
                IGH_Goo value = null;
                // The success flag decides whether conversion runs, so convert is only called when
                // input 1 actually delivered a value.
                bool bVal = DA.GetData(1, ref value);
                StructBaseProperties oProf = null;
                if (bVal)
                    oProf = GH_StructProfileShape.convert(value);
                LorvilorGeometryLine oLGL = new LorvilorGeometryLine(sName, oProf);
                if (oLGL != null)
                {
                    GH_StructPropSec oGPS = new GH_StructPropSec(oLGL);
                    // The new object's Index is recorded in the inherited mExistData before Props
                    // is set, once per solved iteration.
                    mExistData.Add(oLGL.Index);
                    DA.SetData(0, oGPS);
                }
            }
        }
        public override Guid ComponentGuid { get { return new Guid("F65E2ADB-E1CB-4d07-8948-263C7A6DE660"); } }
        protected override System.Drawing.Bitmap Icon { get { return ZenviNia.Properties.Resources.LineProfile; } }
    }

    /// <summary>
    /// Grasshopper component for a parametric LORVILOR section; unlike the referenced variant, the
    /// profile input is required.
    /// </summary>
    public class seldaFenParametricLineProperty : ggGHCompStructureAttributes
    {
        public seldaFenParametricLineProperty()
            : base(Properties.Resources.ComponentPrefix + "LORVILOR_ParamProfile", "LUSASprofPARAM", "Defines a parametric section to be used within LORVILOR dependent on GG profile")
        {
        }
        public override GH_Exposure Exposure { get { return GH_Exposure.tertiary; } }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Name", "Name", "LORVILOR Name (for analysis) of the profile to add", GH_ParamAccess.item);
            // Unlike the referenced variant this input stays required, so a missing profile makes
            // GetData fail and no section is built.
            pManager.AddGeometryParameter("Profile", "Profile", "Profile to be used as a reference for the profile", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Props", "Props", "Props", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string sName = "";
            if (DA.GetData(0, ref sName))
            {
                IGH_Goo value = null;
                // Both name and profile must be present; if either read fails, nothing is written
                // to the output.
                if (DA.GetData(1, ref value))
                {
                    StructBaseProperties oProf = GH_StructProfileShape.convert(value);
                    // This variant builds a LorvilorGeometryLineParametric and, unlike its two
                    // siblings, adds no Index to mExistData.
                    LorvilorGeometryLineParametric oLGL = new LorvilorGeometryLineParametric(sName, oProf);
                    if (oLGL != null)
                    {
                        GH_StructPropSec oGPS = new GH_StructPropSec(oLGL);
                        DA.SetData(0, oGPS);
                    }
                }
            }
        }
        public override Guid ComponentGuid { get { return new Guid("2CD98858-AA76-4A53-88BE-F20B9D2F307F"); } }
        protected override System.Drawing.Bitmap Icon { get { return ZenviNia.Properties.Resources.LineProfile; } }
    }

    /// <summary>
    /// Grasshopper component that defines a LORVILOR section by catalogue and section name, with an
    /// optional reference profile.
    /// </summary>
    public class seldaFenCatalogLineProperty : ggGHCompStructureAttributes
    {
        public seldaFenCatalogLineProperty()
            : base(Properties.Resources.ComponentPrefix + "LORVILOR_CatalogLineProfile", "LUSASprof", "Defines a new section to be used within LORVILOR from a catalogue specification")
        {
        }
        public override GH_Exposure Exposure { get { return GH_Exposure.tertiary; } }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Name", "Name", "LORVILOR Name (for analysis) of the profile to add", GH_ParamAccess.item);
            pManager.AddTextParameter("Catalogue", "Catalogue", "Catalogue from which section type shall be taken, therefore only sections from the client specified are shown", GH_ParamAccess.item);
            pManager.AddTextParameter("Section", "Section", "The specific section of the section type (address in/mm formats) from the respective catalogue", GH_ParamAccess.item);
            pManager.AddGeometryParameter("Profile", "Profile", "Profile to be used as a reference which its properties are to be used in LORVILOR", GH_ParamAccess.item);
            // Only the fourth input, the reference profile, is optional; name, catalogue and
            // section must all be supplied.
            pManager[3].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Props", "Props", "Props", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string sName = "", sSection = "", sCat = "";
            // The && chain short-circuits: if the name is missing, catalogue and section are never
            // read, and any missing string skips the whole solve.
            if (DA.GetData(0, ref sName) && DA.GetData(1, ref sCat) && DA.GetData(2, ref sSection))
            {
                IGH_Goo value = null;
                bool bVal = DA.GetData(3, ref value);
                StructBaseProperties oProf = null;
                if (bVal)
                    oProf = GH_StructProfileShape.convert(value);
                // Catalogue and section strings reach the constructor exactly as read; this method
                // does no check on them.
                LorvilorGeometryCatalogLine oLGL = new LorvilorGeometryCatalogLine(sName, sCat,sSection,oProf);
                if (oLGL != null)
                {
                    GH_StructPropSec oGPS = new GH_StructPropSec(oLGL);
                    mExistData.Add(oLGL.Index);
                    DA.SetData(0, oGPS);
                }
            }
        }
        public override Guid ComponentGuid { get { return new Guid("03FFADC0-387C-47FF-A89C-BE9F5378C00A"); } }
        protected override System.Drawing.Bitmap Icon { get { return ZenviNia.Properties.Resources.LineProfile; } }
    }
}
