/*
 * Gives IfcCardinalPointReference values a Grasshopper wrapper through GH_SSIEnum; the
 * parameterless constructor starts from DEFAULT.
 */
namespace ZenviNia.GH
{
    public class GH_StructPropInsertPoint : GH_SSIEnum<Ifc.IfcCardinalPointReference>
    {
        public GH_StructPropInsertPoint(Ifc.IfcCardinalPointReference a) : base(a) { }
        public GH_StructPropInsertPoint() : base(Ifc.IfcCardinalPointReference.DEFAULT)  { }
    }
}
