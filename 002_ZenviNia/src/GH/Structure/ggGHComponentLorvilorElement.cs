/*
 * Abstract base for Grasshopper components that sit under the shared category, in a subcategory
 * ending in "LORVILOR". These components stay hidden from the toolbar and give subclasses an
 * mModel field that starts as null.
 */
using ZenviNia.Structure;


using GH_IO.Serialization;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

namespace ZenviNia.GH.Structure
{
    public abstract class ggGHComponentLorvilorElement : ggGuidCompIFC
    {
        protected StructureAnalysisModel mModel = null;

        /// <summary>
        /// This parameterless form uses fixed "Structure" category names instead of
        /// ComponentResources.
        /// </summary>
        public ggGHComponentLorvilorElement()
            : base("miriNex Component", "miriNex Component", "Description", "Structure", "Structure") { }
        /// <summary>
        /// Category is fixed, and the subcategory gets the suffix LORVILOR.
        /// </summary>
        public ggGHComponentLorvilorElement(string sName, string sAbbreviation, string sDescription)
            : base(sName,sAbbreviation,sDescription, ComponentResources.category, ComponentResources.subCategory + "LORVILOR")
        { }

        public override GH_Exposure Exposure
        {
            get
            {
                // Hidden components stay out of the ribbon but can still be placed by name.
                return GH_Exposure.hidden;
            }
        }
    }
}
