/*
 * Wraps an IStructPointLoad in Grasshopper goo so point loads can pass between components;
 * duplication and text come from the wrapped load.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using ZenviNia.Structure.StructLoads;

using ggsl = ZenviNia.Structure.StructLoads;
namespace ZenviNia.GH.Structure
{
    public class GH_PointLoad : GH_Goo<ggsl.IStructPointLoad>
    {
        public GH_PointLoad(ggsl.IStructPointLoad pl)
        {
            Value = pl;
        }
        public GH_PointLoad(GH_PointLoad pl)
        {
            // Only the reference is assigned, so a duplicate shares the same load object, and
            // changes to it show through both wrappers.
            Value = pl.Value;
        }
        public GH_PointLoad DuplicatePointLoad()
        {
            return new GH_PointLoad(this);
        }
        public override IGH_Goo Duplicate() { return DuplicatePointLoad(); }

        public override bool IsValid
        {
            // Reports valid without checking, even when Value is null.
            get
            {
                return true;
            }
        }

        public override string ToString()
        {
            // A null Value gives an empty string instead of throwing.
            if (Value != null)
                return Value.ToString();
            return "";
        }

        public override string TypeDescription
        {
            get
            {
                return "GGHLUSAS";
            }
        }

        public override string TypeName
        {
            get
            {
                return "GGHLUSAS";
            }
        }
    }
}
