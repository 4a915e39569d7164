/*
 * Represents an axial prestress on a list of beams, held as the base magnitude. The parser builds
 * it from three or four fields after the keyword. Export adds a constant IFC single force, with
 * ForceX set to that magnitude, to the list's curve members.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZenviNia.Ifc;
using ZenviNia.Structure;
using ZenviNia.Structure.Elements;
using Rhino.Geometry;

namespace ZenviNia.Structure.StructLoads
{
    public class StructLoadBeamPrestress : StructLoad
    {
        public StructLoadBeamPrestress(string list, int caseID, double load) : base(list, caseID, load)
        {  }         

        internal static StructLoadBeamPrestress Parse(string str, StructureModel.ScaleFactors scale)
        {
            return ParseFields(getFields(str), scale);
        }
        internal static StructLoadBeamPrestress ParseFields(List<string> strValues, StructureModel.ScaleFactors scale)
        {
            if (strValues == null)
                return null;
            // Guards the strValues[0] read below against an empty list.
            if (strValues.Count < 1)
                return null;
            if (string.Compare(FieldParser.GetKeyword(strValues[0]), StringTable.Get(27855), true) == 0)
            {
                // Four fields mean keyword, list, case and magnitude; any other count carries the
                // name second, and fewer than five fields throws.
                if (strValues.Count == 4)
                    return new StructLoadBeamPrestress(strValues[1], int.Parse(strValues[2]), double.Parse(strValues[3], ggBasic.ni))
                    { Tag = FieldParser.GetTag(strValues[0]) };
                else
                    return new StructLoadBeamPrestress(strValues[2], int.Parse(strValues[3]), double.Parse(strValues[4], ggBasic.ni))
                    {
                        Tag = FieldParser.GetTag(strValues[0]),
                        Name = strValues[1]
                    };
            }
            return null;
        }
        internal override void AddToIfcLoadCase(IfcStructuralAnalysisModel model, IfcStructuralLoadCase loadCase)
        {
            double val = Math.Abs(Magnitude);
            const double eps = 1e-8;
            // A magnitude within 1e-8 of zero adds nothing to the case.
            if (val > eps)
            {
                // Only the X component is set, and no moment is given.
                IfcStructuralLoadSingleForce load = new IfcStructuralLoadSingleForce(model.Database) { Name = "Prestress Load", ForceX = Magnitude};
                loadCase.AddCurveLoad(ElementList, GetCurveMembers(), load, true, false, IfcStructuralCurveActivityTypeEnum.CONST, new List<int>());
            }
        }
    }

}
