/*
 * Represents a settlement load with a magnitude and a DIRECTION on an element list. ParseFields
 * reads the keyword and then returns null for any list that has a first item, so parsing never
 * yields a settlement.
 */
using System.Collections.Generic;
using ZenviNia.Ifc;
using ZenviNia.Structure;
using Rhino.Geometry;

namespace ZenviNia.Structure.StructLoads
{
    public class StructLoadSettlement : StructLoad
    {
        internal DIRECTION Direction;

        public StructLoadSettlement(string list, int caseID, DIRECTION dir, double load) : base(list, caseID, load)
        {
            Direction = dir;
        }

        internal static StructLoadSettlement Parse(string str, StructureModel.ScaleFactors scale)
        {
            return ParseFields(getFields(str), scale);
        }
        internal static StructLoadSettlement ParseFields(List<string> strValues, StructureModel.ScaleFactors scale)
        {
            if (strValues == null)
                return null;
            FieldParser.GetKeyword(strValues[0]);
            return null;
        }

    }
}
