/*
 * Adds no data to StructObj; its constructors pass default, copy and id-and-name arguments to the
 * base.
 */
using ZenviNia.Structure;
using ZenviNia.Ifc;

namespace ZenviNia.Structure.StructLoads
{
    public class ResponseSpectra : StructObj
    {
        public ResponseSpectra() : base()
        {}
        public ResponseSpectra(ResponseSpectra r) : base(r)
        { }
        public ResponseSpectra(int id, string name) : base(id, name)
        { }
    }
}
