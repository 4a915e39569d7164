/*
 * Holds a beam load that varies between a start vector, handed to the base class, and an end
 * vector kept in EndForce, with StartFactor and EndFactor placing the two ends. The export routine
 * turns the two vectors into IFC linear forces, builds load configurations from the factors, and
 * makes one linear curve action per member id.
 */
using System;
using System.Collections.Generic;
using ZenviNia.Ifc;
using ZenviNia.Structure;
using ZenviNia.Structure.Elements;
using ZenviNia.Structure.StructLoads;
using Rhino.Geometry;

internal class StructLoadBeamDistributed : StructLoadDist
{
    internal double StartFactor = 0;
    internal double EndFactor = 0;
    internal Vector3d EndForce;
    /// <summary>
    /// udlLoad becomes EndForce, the end-side vector; load and the flags go to the base
    /// constructor.
    /// </summary>
    internal StructLoadBeamDistributed(string id, int eqID, bool local, bool isProjected, double startFactor, Vector3d load, double endFactor, Vector3d udlLoad) : base(id, eqID, local, isProjected, load)
    {
        StartFactor = startFactor;
        EndFactor = endFactor;
        EndForce = udlLoad;
    }

    internal static StructLoadBeamDistributed Parse(string str)
    {
        return ParseFields(getFields(str), new StructureModel.ScaleFactors());
    }
    internal static StructLoadBeamDistributed ParseFields(List<string> strValues, StructureModel.ScaleFactors scale)
    {
        if (strValues == null)
            return null;
        if (string.Compare(FieldParser.GetKeyword(strValues[0]), "SPRESP", true) == 0)
            return null;
        return null;
    }

    internal override void AddToIfcLoadCase(IfcStructuralAnalysisModel model, IfcStructuralLoadCase loadCase)
    {
        List<int> ifsMembers = null;
        if (ifsMembers == null)
            return;
        bool globalAxis = true;
        Vector3d load = LoadVector;
        Vector3d loadMoment = Vector3d.Zero;
        Vector3d udLoad = EndForce;
        Vector3d udlMoment = Vector3d.Zero;
        IfcStructuralLoadLinearForce linearForce1 = new IfcStructuralLoadLinearForce(model.Database)
        {
            Name = "Dist Load LINE[" + CaseId.ToString() + "] case:" + ElementList
        };
        // A zero vector leaves the IFC force or moment property unset.
        if(!load.IsZero)
            linearForce1.LinearForce = load;
        if (!loadMoment.IsZero)
            linearForce1.LinearMoment = loadMoment;
        IfcStructuralLoadLinearForce linearForce2 = null;
        // Only lengths are compared, so (0,0,-5) and (0,-5,0) share one IFC force; when force and
        // moment lengths match within 1e-9, both ends use linearForce1.
        if (Math.Abs(load.Length - udLoad.Length) < 1e-9 && (Math.Abs(loadMoment.Length - udlMoment.Length) < 1e-9))
            linearForce2 = linearForce1;
        else
        {
            linearForce2 = new IfcStructuralLoadLinearForce(model.Database)
            {
                Name = "Dist Load LINE[" + CaseId.ToString() + "] case:" + ElementList
            };
            if (!udLoad.IsZero)
                linearForce2.LinearForce = udLoad;
            if (!udlMoment.IsZero)
                linearForce2.LinearMoment = udlMoment;
        }
        IfcStructuralLoadConfiguration loadConfiguration1 = null;
        // With both factors non-negative, one configuration built from the factors as given is
        // shared by every member.
        if ((StartFactor >= 0) && (EndFactor >= 0))
            loadConfiguration1 = new IfcStructuralLoadConfiguration(linearForce1, StartFactor, linearForce2, EndFactor);
        List<IfcStructuralAction> list = new List<IfcStructuralAction>();
        for (int index = 0; index < ifsMembers.Count; ++index)
        {
            IfcStructuralLoadConfiguration loadConfiguration2 = loadConfiguration1;
            StructElem element = Host.AnalysisModel.Elements[ifsMembers[index]];
            // A negative factor has its sign flipped and is scaled by this member's analysis line
            // length: -0.5 on a line of length 6 gives 3.
            if (StartFactor < 0 || EndFactor < 0)
            {
                Line ln = element.GetAnalysisLine();
                double length = ln.Length;
                loadConfiguration2 = new IfcStructuralLoadConfiguration(linearForce1, (-StartFactor * length), linearForce2, (-EndFactor * length));
            }
            // Curve actions use global axes and the LINEAR activity type.
            list.Add(new IfcStructuralCurveAction(loadCase, element.ifcMember as IfcStructuralCurveMember, loadConfiguration2, globalAxis, false, IfcStructuralCurveActivityTypeEnum.LINEAR));
        }
    }    
}
