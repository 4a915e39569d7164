/*
 * Three Grasshopper components build LORVILOR support objects. One pairs a reference name with a
 * plane as a LorvilorLocalCoordinateSystem, one sets restraint flags on a LorvilorNodeSupport, and
 * one adds spring stiffnesses to those same flags. The support components read each input by fixed
 * index and copy it onto the support only when GetData succeeds, so a field keeps whatever its
 * constructor gave it when an input yields nothing. Results are wrapped in
 * GH_LORVILORLocalCoordSys or GH_Support. The indices used in SolveInstance must stay in step with
 * the order of registration in RegisterInputParams.
 */
using System;
using System.Drawing;

using Rhino.Geometry;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

using ZenviNia.Structure;
using ZenviNia.Structure.Lorvilor;

namespace ZenviNia.GH.Structure
{
    /// <summary>
    /// Grasshopper component that pairs a reference name with a plane to produce a LORVILOR local
    /// coordinate system for the model.
    /// </summary>
    public class seldaFenCreateLocalCoords : ggGHCompStructureAttributes
    {
        public seldaFenCreateLocalCoords()
            : base(Properties.Resources.ComponentPrefix + "LORVILORLocalCoordSys", "LORVILORCrOS", "LORVILORLocalCoordSys")
        {
        }
        public override GH_Exposure Exposure { get { return GH_Exposure.secondary; } }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Ref", "Ref", "Reference (Name) to be used for the coordinate system", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Base Plane", "Plane", "The plane defining the local origin and orientation", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Coordinate System", "OCs", "Defines and associated reference name to a local coordinate system", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string sRef = "";
            if (DA.GetData(0, ref sRef))
            {
                // Plane.Unset is only a starting value; the coordinate system is built only when
                // GetData on input 1 succeeds.
                Plane oPL = Plane.Unset;
                if (DA.GetData(1, ref oPL))
                {
                    LorvilorLocalCoordinateSystem oCs = new LorvilorLocalCoordinateSystem(oPL);
                    // The name is assigned after construction because the constructor takes only
                    // the plane.
                    oCs.Name = sRef;
                    DA.SetData(0, new GH_LORVILORLocalCoordSys(oCs));
                }
            }
        }
        public override Guid ComponentGuid { get { return new Guid("{4C83081C-F86A-4871-AE36-C3EA1E1809C7}"); } }
        protected override System.Drawing.Bitmap Icon { get { return Properties.Resources.LocalCoordSupport; } }
    }

    /// <summary>
    /// Grasshopper component that builds a LorvilorNodeSupport from a reference name and nine
    /// boolean inputs for translational, rotational, warping, local-axis and partial flags.
    /// </summary>
    public class seldaFenCreateSupport : ggGHCompStructureAttributes
    {
        public seldaFenCreateSupport()
            : base(Properties.Resources.ComponentPrefix + "LORVILORSupport", "LUSASnodeSupp", "LORVILORSupport")
        {
        }
        public override GH_Exposure Exposure { get { return GH_Exposure.secondary; } }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Ref", "Ref", "Reference value to be used in model", GH_ParamAccess.item);
            // Translational inputs default to true and the rotational, warping, local and partial
            // inputs to false, so with only Ref connected the support gets X, Y and Z set true and
            // every other flag false.
            pManager.AddBooleanParameter("X", "X", "Toggles whether translational restraints in X are required", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Y", "Y", "Toggles whether translational restraints in Y are required", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Z", "Z", "Toggles whether translational restraints in Z are required", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("XX", "XX", "Toggles whether rotational restraints in X are required", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("YY", "YY", "Toggles whether rotational restraints in Y are required", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("ZZ", "ZZ", "Toggles whether rotational restraints in Z are required", GH_ParamAccess.item, false);
            // Warping, Local and Partial have empty nicknames, unlike the six restraint inputs
            // above.
            pManager.AddBooleanParameter("Warping", "", "Toggles whether warping restraints is applicable", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Local", "", "Toggles whether LORVILOR local axes as location are used", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Partial", "", "If true then all current flags are false (allows for partial restraints of 1 or 2 DOFs)", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Support", "OSup", "Support", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string sRef = "";
            if (DA.GetData(0, ref sRef))
            {
                // Both trailing constructor arguments are null here; the spring variant passes a
                // new StructNodeSupport as the third.
                LorvilorNodeSupport oSup = new LorvilorNodeSupport(sRef, null, null);
                oSup.Name = sRef;
                // bTemp is reused for every flag, but each assignment sits behind its own GetData,
                // so a value left over from an earlier input is never written to a later field.
                bool bTemp = false;
                if(DA.GetData(1, ref bTemp))
                    oSup.Restraint.X = bTemp;
                if (DA.GetData(2, ref bTemp))
                    oSup.Restraint.Y = bTemp;
                if (DA.GetData(3, ref bTemp))
                    oSup.Restraint.Z = bTemp;
                if (DA.GetData(4, ref bTemp))
                    oSup.Restraint.XX = bTemp;
                if (DA.GetData(5, ref bTemp))
                    oSup.Restraint.YY = bTemp;
                if (DA.GetData(6, ref bTemp))
                    oSup.Restraint.ZZ = bTemp;
                // Inputs 7 to 9 (Warping, Local, Partial) map to Warping, LocalAxes and Partial in that order;
                // keep this mapping aligned with the registration above.
                if (DA.GetData(7, ref bTemp))
                    oSup.Warping = bTemp;
                if (DA.GetData(8, ref bTemp))
                    oSup.LocalAxes = bTemp;
                if (DA.GetData(9, ref bTemp))
                    oSup.Partial = bTemp;
                // The support is always output once Ref is read, even if every boolean read fails.
                DA.SetData(0, new GH_Support(oSup));
            }
        }
        public override Guid ComponentGuid { get { return new Guid("56FBE054-766C-47c1-80A9-0DA2D7B76A83"); } }
        protected override System.Drawing.Bitmap Icon { get { return Properties.Resources.LocalCoordSupport; } }
    }

    /// <summary>
    /// Grasshopper component that takes the same restraint inputs as the plain support and adds
    /// eight optional numeric inputs, written to Springs, WarpingStiffness and LocalStiffness.
    /// </summary>
    public class seldaFenCreateSupportSpring : ggGHCompStructureAttributes
    {
        public seldaFenCreateSupportSpring()
            : base(Properties.Resources.ComponentPrefix + "LORVILORSupportSpring", "LUSASnodeSprg", "LORVILORSupportSpring")
        {
        }
        public override GH_Exposure Exposure { get { return GH_Exposure.secondary; } }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Ref", "Ref", "Reference value to be used in model", GH_ParamAccess.item);
            pManager.AddBooleanParameter("X", "X", "Toggles whether translational restraints in X are required", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Y", "Y", "Toggles whether translational restraints in Y are required", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Z", "Z", "Toggles whether translational restraints in Z are required", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("XX", "XX", "Toggles whether rotational restraints in X are required", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("YY", "YY", "Toggles whether rotational restraints in Y are required", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("ZZ", "ZZ", "Toggles whether rotational restraints in Z are required", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Warping", "", "Toggles whether warping restraints is applicable", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Local", "", "Toggles whether LORVILOR local axes as location are used", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Partial", "", "If true then all current flags are false (allows for partial restraints of 1 or 2 DOFs)", GH_ParamAccess.item, false);

            // The stiffness inputs have no defaults; they occupy indices 10 to 17 and are made
            // optional below, so an unconnected one leaves the matching support value as the
            // constructor set it.
            pManager.AddNumberParameter("Kx", "Kx", "Spring stiffness surrounding X", GH_ParamAccess.item);
            pManager.AddNumberParameter("Ky", "Ky", "Spring stiffness surrounding Y", GH_ParamAccess.item);
            pManager.AddNumberParameter("Kz", "Kz", "Spring stiffness surrounding Z", GH_ParamAccess.item);
            pManager.AddNumberParameter("Kxx", "Kxx", "Spring stiffness surrounding X X", GH_ParamAccess.item);
            pManager.AddNumberParameter("Kyy", "Kyy", "Spring stiffness surrounding Y Y", GH_ParamAccess.item);
            pManager.AddNumberParameter("Kzz", "Kzz", "Spring stiffness surrounding Z Z", GH_ParamAccess.item);
            pManager.AddNumberParameter("Kw", "Kw", "Spring stiffness of warping", GH_ParamAccess.item);
            // This second Local input is numeric and feeds LocalStiffness, separate from the
            // boolean Local at index 8.
            pManager.AddNumberParameter("Local", "", "Toggles whether LORVILOR local axes as location are used", GH_ParamAccess.item);
            // These index lookups rely on exactly ten inputs being registered before Kx; inserting
            // an input earlier would shift every index and make the wrong parameters optional.
            IGH_Param oParam = pManager[10] as IGH_Param;
            oParam.Optional = true;
            oParam = pManager[11] as IGH_Param;
            oParam.Optional = true;
            oParam = pManager[12] as IGH_Param;
            oParam.Optional = true;
            oParam = pManager[13] as IGH_Param;
            oParam.Optional = true;
            oParam = pManager[14] as IGH_Param;
            oParam.Optional = true;
            oParam = pManager[15] as IGH_Param;
            oParam.Optional = true;
            oParam = pManager[16] as IGH_Param;
            oParam.Optional = true;
            oParam = pManager[17] as IGH_Param;
            oParam.Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Support", "OSup", "Support", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string sRef = "";
            if (DA.GetData(0, ref sRef))
            {
                // Passes a new StructNodeSupport as the third argument, where the restraint-only
                // component passes null.
                LorvilorNodeSupport oSup = new LorvilorNodeSupport(sRef, null, new StructNodeSupport());
                oSup.Name = sRef;
                bool bTemp = false;
                if (DA.GetData(1, ref bTemp))
                    oSup.Restraint.X = bTemp;
                if (DA.GetData(2, ref bTemp))
                    oSup.Restraint.Y = bTemp;
                if (DA.GetData(3, ref bTemp))
                    oSup.Restraint.Z = bTemp;
                if (DA.GetData(4, ref bTemp))
                    oSup.Restraint.XX = bTemp;
                if (DA.GetData(5, ref bTemp))
                    oSup.Restraint.YY = bTemp;
                if (DA.GetData(6, ref bTemp))
                    oSup.Restraint.ZZ = bTemp;
                if (DA.GetData(7, ref bTemp))
                    oSup.Warping = bTemp;
                if (DA.GetData(8, ref bTemp))
                    oSup.LocalAxes = bTemp;
                if (DA.GetData(9, ref bTemp))
                    oSup.Partial = bTemp;
                // d is shared like bTemp: if Kx is connected and Ky is not, d still holds the Kx
                // value, but Springs.Y is left alone because its GetData returned false.
                double d = 0;
                if (DA.GetData(10, ref d))
                    oSup.Springs.X = d;
                if (DA.GetData(11, ref d))
                    oSup.Springs.Y = d;
                if (DA.GetData(12, ref d))
                    oSup.Springs.Z = d;
                if (DA.GetData(13, ref d))
                    oSup.Springs.XX = d;
                if (DA.GetData(14, ref d))
                    oSup.Springs.YY = d;
                if (DA.GetData(15, ref d))
                    oSup.Springs.ZZ = d;
                // Inputs 16 and 17 (Kw and the numeric Local) map to WarpingStiffness and LocalStiffness.
                if (DA.GetData(16, ref d))
                    oSup.WarpingStiffness = d;
                if (DA.GetData(17, ref d))
                    oSup.LocalStiffness = d;
                // As in the plain support, output is set whenever Ref is present, whatever the
                // other reads return.
                DA.SetData(0, new GH_Support(oSup));
            }
        }
        public override Guid ComponentGuid { get { return new Guid("2D6921C9-7FCF-46a4-A338-A127B95BC5C9"); } }
        protected override System.Drawing.Bitmap Icon { get { return Properties.Resources.LocalCoordSupport; } }
    }
}
