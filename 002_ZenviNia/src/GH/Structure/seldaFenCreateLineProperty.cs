/*
 * A Grasshopper component that reads a name, description, MATX, an optional SVAL and an optional
 * geometry input, turns the geometry into a profile and passes them all to
 * ggGHUtil.allocateSection. The resulting section is wrapped in GH_StructSectionProperty and
 * output. Its Index is stored in mExistData so ClearData can release every section this component
 * allocated before the next solve.
 */
using System;
using Grasshopper.Kernel;

namespace ZenviNia.GH.Structure
{
	public class seldaFenCreateLineProperty : ggGHCompStructureAttributes
	{
	    public seldaFenCreateLineProperty () : base("Lorvilor Line Pr", "LusLineProp", "Create a Structure 1D LorvilorLineProperty") { }
		public seldaFenCreateLineProperty(string sName, string sAbbreviation, string sDescription) : base(sName, sAbbreviation, sDescription) { }
        public override GH_Exposure Exposure { get { return GH_Exposure.tertiary; } }

		public override void ClearData()
		{
			// Clearing the list after releasing means an index is never released twice by a later
			// ClearData.
			foreach (int i in mExistData)
				ggGHUtil.releaseSectionProperty(i);
			mExistData.Clear();
			base.ClearData();
		}
		protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
		{
			pManager.AddTextParameter("Name", "n", "Name of the LorvilorLineProperty if not specified", GH_ParamAccess.item);
			pManager.AddTextParameter("Description", "d", "Description of the LorvilorLineProperty", GH_ParamAccess.item);
			pManager.AddTextParameter("MATX", "Mx", "Matrix (one of, A, I, IX, Y or WX)", GH_ParamAccess.item);
			pManager.AddTextParameter("SVAL", "Sv", "Side Value of MATX (one of, TOP, BOT, LFT or RHT) if not specified", GH_ParamAccess.item);
			pManager.AddGeometryParameter("StructuralSize", "ss", "Curve,list of Points, ON_BrepRegion, StructSectionProperty or StructBaseProfile", GH_ParamAccess.item);

			// Only SVAL and StructuralSize may be left unconnected; the first three inputs are
			// required.
			pManager[3].Optional = pManager[4].Optional = true;
		}
		protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
		{
			pManager.AddGenericParameter("LorvilorLineProperty", "LusLinePr", "ZenviNia LorvilorLineProperty", GH_ParamAccess.item);
		}
		protected override void SolveInstance(IGH_DataAccess DA)
		{
			string sMATX = "", sName = "", sDescr = "", sSVAL = "";
			// If any of the first three inputs is missing, nothing is allocated and no output is
			// set.
			if (DA.GetData(0, ref sName) && DA.GetData(1, ref sDescr) && DA.GetData(2, ref sMATX))
			{
				// Without SVAL, the description text is passed as the side value.
				if(!DA.GetData(3, ref sSVAL))
					sSVAL = sDescr;
				Grasshopper.Kernel.Types.IGH_Goo profile = null;
				ZenviNia.Structure.Props.StructBaseProperties prof = null;
				// Without geometry, prof stays null and allocateSection receives null.
				if (DA.GetData(4, ref profile))
					prof = GH_StructProfileShape.convert(profile);
				ZenviNia.Structure.Props.StructPropSec section = ggGHUtil.allocateSection(sSVAL, sDescr, sMATX, sName, prof);
				// A failed allocation returns before recording an index, so ClearData has nothing
				// to release for it.
				if (section == null)
					return;
				GH_StructSectionProperty res = new GH_StructSectionProperty(section);
				mExistData.Add(section.Index);
				DA.SetData(0, res);
			}
		}
		public override Guid ComponentGuid
		{
			// Grasshopper identifies the component type by this fixed GUID.
			get { return new Guid("3da9bf15-7046-468c-88ed-57bf8f64e862"); }
		}
		protected override System.Drawing.Bitmap Icon
		{
			get
			{
				return ZenviNia.Properties.Resources.CreateLineProperty;
			}
		}
	}
}
