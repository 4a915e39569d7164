/*
 * Two Grasshopper components each output a GH_StructMaterial. One builds an isotropic elastic
 * material from a name, elastic modulus, Poisson ratio and density. It adds thermal expansion and
 * a description only when those optional inputs have data. The other creates a bare StructMaterial
 * holding just a name, flagged with mReferByName. Both leave serialization to the base class.
 */
using System; 


using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;

using ZenviNia.Structure; 

namespace ZenviNia.GH.Structure
{
    public class seldaFenCreateEIMaterial : ggGHCompStructureAttributes
    {
        public seldaFenCreateEIMaterial() : base(ggGH._ggAreaCategory_+"Create", "EIMaterial", "Creates a Lorvilor material with specified properties, that can be assigned to Magi surfaces")
        { }
        /// <summary>
        /// Obscure exposure keeps the component off the ribbon, so it is found through search.
        /// </summary>
        public override GH_Exposure Exposure { get { return GH_Exposure.primary | GH_Exposure.obscure; } }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Only Description and α are marked optional. Name, E, v and ρ must all have data, or
            // SolveInstance outputs nothing.
            int index = pManager.AddTextParameter("Name", "Name", "Name of material, if left empty then default name will be supplied", GH_ParamAccess.item);
            int index2 = pManager.AddTextParameter("Description", "Description", "Description to attach to material", GH_ParamAccess.item);
            int index3 = pManager.AddNumberParameter("E", "E (N/m²)", "Elastic modulus", GH_ParamAccess.item);
            pManager.AddNumberParameter("v", "v", "Poisson ratio", GH_ParamAccess.item);
            pManager.AddNumberParameter("ρ", "ρ (N/m³)", "Density", GH_ParamAccess.item);
            int index4 = pManager.AddNumberParameter("α", "α", "Coefficient of thermal expansion", GH_ParamAccess.item);
            pManager[index2].Optional = pManager[index4].Optional = true;
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("StructuralMaterial", "Material", "Resulting Structural Material", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string strName = null;
            if (DA.GetData(0, ref strName))
            {
                string strDescription = "";
                double dE = 0, dV = 0, dRho = 0, alpha = 0;
                // The nested checks stop at the first missing required value. For example, with E
                // = 2.1e11 and v = 0.3 but no ρ, no material is output.
                if (DA.GetData(2, ref dE))
                {
                    if (DA.GetData(3, ref dV))
                    {
                        if (DA.GetData(4, ref dRho))
                        {
                            // α and Description are applied after construction, so when their
                            // inputs are empty the values the constructor set are kept.
                            StructMaterialElasticIso material = new StructMaterialElasticIso(0, strName, dE, dV, double.NaN, dRho, double.NaN, double.NaN); 
                            if (DA.GetData(5, ref alpha))
                                material.α = alpha;
                            if (DA.GetData(1, ref strDescription))
                                material.Description = strDescription;
                            GH_StructMaterial ghMaterial = new GH_StructMaterial(material);
                            DA.SetData(0, ghMaterial);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Adds nothing to what the base class writes.
        /// </summary>
        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            return base.Write(writer);
        }
        
        public override Guid ComponentGuid { get { return new Guid("15ad1805-c9ba-4630-a009-50d84d95610a"); } }
        protected override Bitmap Icon { get { return Properties.Resources.ggCreateIsoMaterialResults; } }
    }
    public class seldaFenReferIsoMaterial : ggGHCompStructureAttributes
    {
        public seldaFenReferIsoMaterial() : base(ggGH._ggAreaCategory_+"Create", "ReferMaterial", "Creates a LORVILOR-Opensees material that can be assigned to Magi StructuralArea")
        { }
        public override GH_Exposure Exposure { get { return GH_Exposure.primary | GH_Exposure.obscure; } }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Name", "Name", "Name of material, should correspond to name in connected Lorvilor model", GH_ParamAccess.item);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("StructuralMaterial", "Material", "Resulting Structural Material", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string strName = null; 
            // Without a name GetData returns false and no material is output.
            if (DA.GetData(0, ref strName))
            {
                // mReferByName tells consumers to look up this material by name instead of using
                // its own properties.
                GH_StructMaterial ghMaterial = new GH_StructMaterial(new StructMaterial(0,strName) { mReferByName = true}); 
                DA.SetData(0, ghMaterial);
            }
        }
        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            return base.Write(writer);
        }
        public override Guid ComponentGuid { get { return new Guid("2871f01b-17d8-4873-94da-c2c5e9a6594f"); } }
        protected override Bitmap Icon { get { return Properties.Resources.ggCreateIsoMaterialResults; } }
    }
}
