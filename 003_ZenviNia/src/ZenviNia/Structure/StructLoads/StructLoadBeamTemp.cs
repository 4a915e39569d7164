/*
 * Represents a beam temperature load with a type of constant, Y gradient or Z gradient, an
 * optional pair of positions and a second load. ParseFields returns null for any list that has a
 * first item. Export adds a constant IFC temperature load to the list's curve members.
 */
using System.Collections.Generic;
using ZenviNia.Ifc;
using ZenviNia.Structure.Elements;
using ZenviNia.Structure;

namespace ZenviNia.Structure.StructLoads
{
    public class StructLoadBeamTemp : StructLoad
    {
        public enum TYPE
        {
            CONS  = 0,
            GradientY = 1,
            GradientZ = 2
        }
        /// <summary>
        /// The short constructor leaves both positions and the second load at 0.
        /// </summary>
        internal TYPE loadType = TYPE.CONS;
        internal double firstPosition = 0;
        internal double secondPosition = 0;
        internal double secondLoad = 0;
        public StructLoadBeamTemp(string list, int caseID, TYPE type, double load) : base(list, caseID, load)
        {
            this.loadType = type;
        }
        /// <summary>
        /// pos_1 and pos_2 place the first and second loads; load goes to the base as the
        /// magnitude.
        /// </summary>
        public StructLoadBeamTemp(string list, int caseID, TYPE type, double pos_1, double load, double pos_2, double load2) : base(list, caseID, load)
        {
            this.loadType = type;
            this.firstPosition = pos_1;
            this.secondPosition = pos_2;
            this.secondLoad = load2;
        }

        internal static StructLoadBeamTemp Parse(string str, StructureModel.ScaleFactors scale)
        {
            return ParseFields(getFields(str), scale);
        }
        internal static StructLoadBeamTemp ParseFields(List<string> strValues, StructureModel.ScaleFactors scale)
        {
            if (strValues == null)
                return null;
            FieldParser.GetKeyword(strValues[0]);
            return null;
        }
        internal override void AddToIfcLoadCase(IfcStructuralAnalysisModel model, IfcStructuralLoadCase loadCase)
        {
            // The temperature is built from Magnitude with the other two values zero, whatever
            // loadType holds.
            IfcStructuralLoadTemperature load = new IfcStructuralLoadTemperature(model.Database, Magnitude, 0, 0) { Name = ElementList };
            loadCase.AddCurveLoad(ElementList, GetCurveMembers(), load, true, false, IfcStructuralCurveActivityTypeEnum.CONST, new List<int>());
        }
    }

}
