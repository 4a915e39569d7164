/*
 * Declares two abstract ggGuidComp subclasses that add nothing and pass all five description
 * strings to the base; element components derive from ggGuidCompIFC.
 */
namespace ZenviNia.GH
{
    public abstract class ggGuidCompIFC : ggGuidComp
    {
        public ggGuidCompIFC(string sName, string sAbbreviation, string sDescription, string sCategory, string sSubCategory) : base(sName, sAbbreviation, sDescription, sCategory, sSubCategory) { }
    }

    public abstract class ggGuidCompBCF : ggGuidComp
    {
        public ggGuidCompBCF(string sName, string sAbbreviation, string sDescription, string sCategory, string sSubCategory) : base(sName, sAbbreviation, sDescription, sCategory, sSubCategory) { }
    }
}
