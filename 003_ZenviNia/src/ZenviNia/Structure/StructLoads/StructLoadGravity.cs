/*
 * Represents a gravity acceleration vector on an element list. The parser accepts three field
 * layouts. Export writes the vector to the load case's self-weight vector instead of adding an
 * action.
 */
using System.Collections.Generic;
using ZenviNia.Ifc;
using ZenviNia.Structure;
using Rhino.Geometry;

namespace ZenviNia.Structure.StructLoads
{
    public class StructLoadGravity : StructLoad
    {
        internal Vector3d Gravity;
        /// <summary>
        /// The base magnitude is 0; the load lives in Gravity.
        /// </summary>
        public StructLoadGravity(string list, int caseID, Vector3d load) : base(list, caseID, 0)
        {
            Gravity = load;
        }

        internal static StructLoadGravity Parse(string str, StructureModel.ScaleFactors scale)
        {
            return ParseFields(getFields(str), scale);
        }
        internal static StructLoadGravity ParseFields(List<string> strValues, StructureModel.ScaleFactors scale)
        {
            if (strValues == null)
                return null;
            int pos = 0;
            if (string.Compare(FieldParser.GetKeyword(strValues[0], ref pos), StringTable.Get(28164), true) == 0)
            {
                // When GetKeyword reports a pos of 3 or more, the list is at index 1, the case at
                // 4 and the vector at 5 to 7; indexes 2 and 3 are skipped.
                if (pos >= 3)
                    return new StructLoadGravity(strValues[1], int.Parse(strValues[4]), new Vector3d(double.Parse(strValues[5], ggBasic.ni), double.Parse(strValues[6], ggBasic.ni), double.Parse(strValues[7], ggBasic.ni)))
                    { Tag = FieldParser.GetTag(strValues[0]) };
                // Six fields mean keyword, list, case and X, Y, Z; any other count has the name
                // second.
                if (strValues.Count == 6)
                    return new StructLoadGravity(strValues[1], int.Parse(strValues[2]), new Vector3d(double.Parse(strValues[3], ggBasic.ni), double.Parse(strValues[4], ggBasic.ni), double.Parse(strValues[5], ggBasic.ni))) { Tag = FieldParser.GetTag(strValues[0]) };
                // This layout needs at least seven fields; fewer throws.
                return new StructLoadGravity(strValues[2], int.Parse(strValues[3]), new Vector3d(double.Parse(strValues[4], ggBasic.ni), double.Parse(strValues[5], ggBasic.ni), double.Parse(strValues[6], ggBasic.ni)))
                {
                    Tag = FieldParser.GetTag(strValues[0]),
                    Name = strValues[1]
                };
            }
            return null;
        }

        internal override void AddToIfcLoadCase(IfcStructuralAnalysisModel model, IfcStructuralLoadCase loadCase)
        {
            loadCase.SelfWeightVector = Gravity;
        }
    }
}
