using System;
using System.Linq;
using System.Xml.Serialization;

namespace ZenviNia.Structure.Elements
{
    /// <summary>Object for associating end releases to a structural element</summary>
    public class StructElementRelease
    {
        /// <summary>Release of element end about local x-axis</summary>
        public bool x = false;
        /// <summary>Release of element end about local y-axis</summary>
        public bool y = false;
        /// <summary>Release of element end about local z-axis</summary>
        public bool z = false;
        /// <summary>Release of element end about local xx-axis</summary>
        public bool xx = false;
        /// <summary>Release of element end about local yy-axis</summary>
        public bool yy = false;
        /// <summary>Release of element end about local zz-axis</summary>
        public bool zz = false;
        /// <summary>Stiffness of released degree of freedom. Double.Naan mean no stiffness</summary>
        public double Sx = double.NaN;
        /// <summary>Stiffness of released degree of freedom. Double.Naan mean no stiffness</summary>
        public double Sy = double.NaN;
        /// <summary>Stiffness of released degree of freedom. Double.Naan mean no stiffness</summary>
        public double Sz = double.NaN;
        /// <summary>Stiffness of released degree of freedom. Double.Naan mean no stiffness</summary>
        public double Sxx = double.NaN;
        /// <summary>Stiffness of released degree of freedom. Double.Naan mean no stiffness</summary>
        public double Syy = double.NaN;
        /// <summary>Stiffness of released degree of freedom. Double.Naan mean no stiffness</summary>
        public double Szz = double.NaN;
        /// <summary>Default Constructor</summary>
        public StructElementRelease() { }
        /// <summary>Constructor from release condition</summary>
        public StructElementRelease(bool x, bool y, bool z, bool xx, bool yy, bool zz)
        {
            // Only the six release flags are set here; every stiffness stays NaN, meaning no
            // stiffness, until assigned.
            this.x = x; this.y = y; this.z = z; this.xx = xx; this.yy = yy; this.zz = zz;
        }
        /// <returns>Duplicated object</returns>
        public StructElementRelease Duplicate()
        {
           // The release flags go through the constructor and the six stiffnesses are copied after
           // it, so the duplicate shares no state with this object.
           return new StructElementRelease(x,y,z,xx,yy,zz)
            {
                Sx = this.Sx,
                Sy = this.Sy,
                Sz = this.Sz,
                Sxx = this.Sxx,
                Syy = this.Syy,
                Szz = this.Szz
            };
        }
        /// <returns>String describing release condition</returns>
        public override string ToString()
        {
            // One code per axis in the order x, y, z, xx, yy, zz, picked by whether that axis is
            // released, so the result always has six parts.
            return (x ? StringTable.ppk(26863) : StringTable.ppk(26814)) +
                (y ? StringTable.ppk(26863) : StringTable.ppk(26814)) +
                (z ? StringTable.ppk(26863) : StringTable.ppk(26814)) +
                (xx ? StringTable.ppk(26863) : StringTable.ppk(26814)) +
                (yy ? StringTable.ppk(26863) : StringTable.ppk(26814)) +
                (zz ? StringTable.ppk(26863) : StringTable.ppk(26814));
        }
        /// <summary>Get an array of stiffnesses</summary>
        /// <returns>array listing stiffness in each release direction</returns>
        public double[] getStiffness()
        {
            // A new array starts at zero, so any stiffness left as NaN comes out as 0 rather than
            // NaN.
            double[] ans = new double[6];
            // Index order matches ToString: 0..2 are x, y, z and 3..5 are xx, yy, zz. Sx = NaN, Sy
            // = 5 gives [0, 5, 0, 0, 0, 0].
            if (!double.IsNaN(this.Sx))
                ans[0] = this.Sx;
            if (!double.IsNaN(this.Sy))
                ans[1] = this.Sy;
            if (!double.IsNaN(this.Sz))
                ans[2] = this.Sz;
            if (!double.IsNaN(this.Sxx))
                ans[3] = this.Sxx;
            if (!double.IsNaN(this.Syy))
                ans[4] = this.Syy;
            if (!double.IsNaN(this.Szz))
                ans[5] = this.Szz;
            return ans;
        }
    }
}
