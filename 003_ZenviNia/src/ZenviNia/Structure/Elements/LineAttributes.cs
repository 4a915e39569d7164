using System.Xml.Serialization;
using ZenviNia.Structure.GSA;
using SC = System.Drawing.Color;

namespace ZenviNia.Structure.Elements
{
    /// <summary>Class for user for input to assign structural line element properties</summary>
    public class LineAttributes
    {
        /// <summary>Associated local axis of element</summary>
        public int mAxisID = 0;
        /// <summary>Reference to associated section property</summary>
        public int mLoID = 1;
        /// <summary>Reference to associated node</summary>
        public int mLoNodeID = 1;
        /// <summary>Optional name of property</summary>
        public string mName = "";
        /// <summary>Color used in display</summary>
        public SC mCol = SC.Empty;
        /// <summary>Element end restraint</summary>
        public StructNodeRestraint mRestraint = new StructNodeRestraint();
        /// <summary>Element end support</summary>
        public StructNodeSupport mSupport = new StructNodeSupport();
        /// <summary>Node mesh step definition</summary>
        public STEPDEFINITION mStepDefinition;
        /// <summary>Length or Ratio of element at start of beam, initially 1</summary>
        public double mElemLenStart = 1;
        /// <summary>Length or Ratio of element at end of beam, initial is 1</summary>
        public double mElemLenEnd = 1;
        /// <summary>Number of elements, initially 5</summary>
        public int mNumElements = 5;
        /// <summary>Target element size, initially 1</summary>
        public double mSize = 1;
        /// <summary>Target element to subelement ratio, initially 1</summary>
        public double mRatio = 1;
        /// <summary>Optionally define beam will be assigned tie interface properties.</summary>
        public LINETIEDINT mTiedInterface = LINETIEDINT.NO;

        /// <summary>Default Constructor</summary>
        public LineAttributes() { }
        /// <summary>Copy constructor</summary>
        public LineAttributes(LineAttributes atts)
        {
            // Restraint and support are reference types, so the copy and the source share the same
            // restraint and support objects.
            this.mRestraint = atts.mRestraint;
            this.mSupport = atts.mSupport;
            this.mStepDefinition = atts.mStepDefinition;
            this.mElemLenStart = atts.mElemLenStart;
            this.mElemLenEnd = atts.mElemLenEnd;
            // Axis, section, node, name, colour, size and ratio are copied from the source.
            this.mAxisID = atts.mAxisID;
            this.mLoID = atts.mLoID;
            this.mLoNodeID = atts.mLoNodeID;
            this.mName = atts.mName;
            this.mCol = atts.mCol;
            this.mSize = atts.mSize;
            this.mRatio = atts.mRatio;
            this.mNumElements = atts.mNumElements;
            // The tie-interface setting is copied.
            this.mTiedInterface = atts.mTiedInterface;
        }
    }//end class Line atts
}
