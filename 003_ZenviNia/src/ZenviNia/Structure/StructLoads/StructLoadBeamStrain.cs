/*
 * Represents an axial strain on a list of beams, held as the base magnitude. The parser reads
 * list, case and magnitude, with an optional name. Export adds a constant IFC single displacement
 * whose X component is that magnitude to the list's curve members.
 */
using System;
using System.Collections.Generic;
using ZenviNia.Ifc;
using ZenviNia.Structure;
using ZenviNia.Structure.Elements;
using Rhino.Geometry;

namespace ZenviNia.Structure.StructLoads
{
    public class StructLoadBeamStrain : StructLoad
    {
        public StructLoadBeamStrain(string list, int caseID, double load) : base(list, caseID, load)
        {  }         

        internal static StructLoadBeamStrain Parse(string str, StructureModel.ScaleFactors scale)
        {
            return ParseFields(getFields(str), scale);
        }
        internal static StructLoadBeamStrain ParseFields(List<string> strValues, StructureModel.ScaleFactors scale)
        {
            if (strValues == null)
                return null;
            // An empty list throws here, since strValues[0] is read with no count check.
            if (string.Compare(FieldParser.GetKeyword(strValues[0]), StringTable.Get(28028), true) == 0)
            {
                // Four fields mean keyword, list, case and magnitude; any other count carries the
                // name second, and fewer than five fields throws.
                if (strValues.Count == 4)
                    return new StructLoadBeamStrain(strValues[1], int.Parse(strValues[2]), double.Parse(strValues[3], ggBasic.ni))
                    { Tag = FieldParser.GetTag(strValues[0]) };
                else
                    return new StructLoadBeamStrain(strValues[2], int.Parse(strValues[3]), double.Parse(strValues[4], ggBasic.ni))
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
            // A magnitude within 1e-8 of zero adds nothing; 0.002 gives a displacement of (0.002,
            // 0, 0).
            if (val > eps)
            {
                IfcStructuralLoadSingleDisplacement load = new IfcStructuralLoadSingleDisplacement(model.Database) { Name = "Strain Load",
                    Displacement = new Vector3d(Magnitude, 0, 0)
                };
                loadCase.AddCurveLoad(ElementList, GetCurveMembers(), load, true, false, IfcStructuralCurveActivityTypeEnum.CONST, new List<int>());
            }
        }
    }

}
