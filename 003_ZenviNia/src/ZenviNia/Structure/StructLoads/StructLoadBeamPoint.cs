/*
 * Represents a single force applied at one position along beam elements. ParseFields reads the
 * element, case, axis and position from a field list. AddToIfcLoadCase turns the load into an IFC
 * single force with zero moment and attaches a discrete curve action to each listed element that
 * has a curve member.
 */
using System.Collections.Generic;
using ZenviNia.Ifc;
using ZenviNia.Structure;
using ZenviNia.Structure.Elements;
using Rhino.Geometry;

namespace ZenviNia.Structure.StructLoads
{
    public class StructLoadBeamPoint : StructLoadDist
    {
        public double Position { get { return positionValue; } set { positionValue = value; } }
        /// <summary>
        /// Defaults to 0.5. At export a negative value is read as a fraction of each beam's length,
        /// and a non-negative one is used as given.
        /// </summary>
        internal double positionValue = 0.5;
        internal StructLoadBeamPoint(int id, int axisID, bool local, double pos, Vector3d load) : base(id.ToString(), axisID, local, false, load)
        {
            positionValue = pos;
        }
        internal static StructLoadBeamPoint Parse(string str)
        {
            return ParseFields(getFields(str), new StructureModel.ScaleFactors());
        }
        internal static StructLoadBeamPoint ParseFields(List<string> strValues, StructureModel.ScaleFactors scale)
        {
            if (strValues == null)
                return null;
            // Eight fields are keyword, element, case, axis, position, X, Y, Z; any other count
            // has the name second. An axis of "Basic" makes the load local.
            if(string.Compare(FieldParser.GetKeyword(strValues[0]), StringTable.Get(27921), true) == 0)
            {
                int i = strValues.Count == 8 ? 1 : 2, axis = 0;
                // ParseAxisReference returns the reference and also sets axis through the ref
                // argument.
                AxisReference reference = ParseAxisReference(strValues[i + 2], ref axis);
                // Fields go in as element id, the next integer, the local flag, the position, then
                // the X, Y and Z force; a count below 9 other than 8 throws.
                StructLoadBeamPoint load = new StructLoadBeamPoint(int.Parse(strValues[i]), int.Parse(strValues[i + 1]), reference == AxisReference.LOCAL, double.Parse(strValues[i + 3], ggBasic.ni),
                    new Vector3d(double.Parse(strValues[i + 4], ggBasic.ni), double.Parse(strValues[i + 5], ggBasic.ni), double.Parse(strValues[i + 6], ggBasic.ni)))
                { Tag = FieldParser.GetTag(strValues[0]), mAxisRef = reference, AxisIndex = axis };
                if (i == 2)
                    load.Name = strValues[1];
                return load;
            }
            return null;
        }
        internal override void AddToIfcLoadCase(IfcStructuralAnalysisModel model, IfcStructuralLoadCase loadCase)
        {
            List<int> ifsMembers = ListIds();
            // A null id list exports nothing.
            if (ifsMembers == null)
                return;
            bool globalAxis = true;
            Vector3d load = LoadVector;
            Vector3d zero1 = Vector3d.Zero;
            IfcStructuralLoadSingleForce singleForce = new IfcStructuralLoadSingleForce(model.Database)
            {
                Name = "Point Load [" + CaseId.ToString() + "] case:" + ElementList,
                Force = load,
                Moment = zero1
            };
            double position = Position;
            IfcStructuralLoadConfiguration loadConfigs = null;
            // A non-negative position gives one configuration shared by all members.
            if (Position >= 0.0)
                loadConfigs = new IfcStructuralLoadConfiguration(singleForce, Position);
            List<IfcStructuralAction> actions = new List<IfcStructuralAction>();
            for (int index = 0; index < ifsMembers.Count; ++index)
            {
                IfcStructuralLoadConfiguration loadConfiguration = loadConfigs;
                StructElem bmElem = Host.AnalysisModel.Elements[ifsMembers[index]];
                IfcStructuralCurveMember owner = bmElem.ifcMember as IfcStructuralCurveMember;
                // Elements whose ifcMember is not an IfcStructuralCurveMember get no action.
                if (owner != null)
                {
                    if (Position < 0.0)
                    {
                        Line ln = bmElem.GetAnalysisLine();
                        // A Position of -0.25 on a beam of length 8 gives 2.
                        position = ln.Length * -Position;
                        loadConfiguration = new IfcStructuralLoadConfiguration(singleForce, position);
                    }
                    // Actions use global axes and the DISCRETE activity type.
                    actions.Add(new IfcStructuralCurveAction(loadCase, owner, loadConfiguration, globalAxis, false, IfcStructuralCurveActivityTypeEnum.DISCRETE));
                }
            }
        }
    }
}
