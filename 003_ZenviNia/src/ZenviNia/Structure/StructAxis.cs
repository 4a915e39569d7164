using Rhino.Geometry;

namespace ZenviNia.Structure
{
    public enum DIRECTION { X, Y, Z }
    public enum STRUCTAXISTYPE { CART }
    // A named axis system of the model; loads given in it read its plane.
    public class StructAxis : StructObj
    {
        internal STRUCTAXISTYPE Type;
        internal Plane Plane;
        public StructAxis(int id, string name, STRUCTAXISTYPE type, Plane plane) : base(id, name)
        {
            Type = type;
            Plane = plane;
        }
    }
}
