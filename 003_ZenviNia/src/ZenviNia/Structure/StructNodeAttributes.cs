/*
 * Holds the settings of a structural node: name, colour, constraint axis, lowest id, restraint,
 * support stiffness, point spring property, detection tolerance and mass property. The copy
 * constructor copies every field by assignment. Both internal constructors leave the spring
 * property and mass property at zero, and the shorter one also leaves the tolerance at zero.
 */
using System.Drawing;

namespace ZenviNia.Structure
{
    public class StructNodeAttributes
    {
        public string mName = "";
        public Color mCol;
        public int mAxis;
        /// <summary>
        /// Starts at 1 unless a constructor sets it.
        /// </summary>
        public int mLowID = 1;
        public StructNodeRestraint mRestraint;
        public StructNodeSupport mSpringStiff;
        public int mPointSpringProp;
        public double mDetectionTol;
        public int mMassProperty;
        
        public StructNodeAttributes() { }
        /// <summary>
        /// Copies every field, including the ones the internal constructors leave at zero; colour
        /// and name are read through properties that return the same fields.
        /// </summary>
        public StructNodeAttributes(StructNodeAttributes atts)
        {
            mCol = atts.Color;
            mRestraint = atts.mRestraint;
            mSpringStiff = atts.mSpringStiff;
            mPointSpringProp = atts.mPointSpringProp;
            mName = atts.Name;
            mAxis = atts.mAxis;
            mLowID = atts.mLowID;
            mDetectionTol = atts.mDetectionTol;
            mMassProperty = atts.mMassProperty;
        }
        internal StructNodeAttributes(Color c, StructNodeRestraint r, StructNodeSupport s, string n, int axis, int ll) { mCol = c; mRestraint = r; mSpringStiff = s; mName = n; mAxis = axis; mLowID = ll; }
        internal StructNodeAttributes(Color c, StructNodeRestraint r, StructNodeSupport s, string n, int axis, int ll, double atol ) { mCol = c; mRestraint = r; mSpringStiff = s; mName = n; mAxis = axis; mLowID = ll; mDetectionTol = atol; }

        public Color Color { get { return mCol; } set { mCol = value; } }
        /// <summary>
        /// Exposes mAxis under another name; no range is enforced on set.
        /// </summary>
        public int ConstraintAxis { get { return mAxis; } set { mAxis = value; } }

        public string Name { get { return mName; } set { mName = value; } }

        public StructNodeRestraint Restraint { get { return mRestraint; } set { mRestraint = value; } }
        public StructNodeSupport SupportStiffness { get { return mSpringStiff; } set { mSpringStiff = value; } }
        public int SpringProp { get { return mPointSpringProp; } set { mPointSpringProp = value; } }
    }
}
