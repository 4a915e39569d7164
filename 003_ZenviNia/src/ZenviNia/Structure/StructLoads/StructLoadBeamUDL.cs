/*
 * Represents a uniform load on beams with an optional moment and a total flag. Export makes an IFC
 * linear force on the list's curve members, using global axes unless the reference is local, and
 * passes the projected flag through. ToString and WriteToFile each have a local form that gives
 * only the load vector and a global form that adds the moment. The global file record also writes
 * one of two words chosen by the total flag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ZenviNia.Ifc;
using ZenviNia.Structure;
using ZenviNia.Structure.Elements;
using Rhino.Geometry;

namespace ZenviNia.Structure.StructLoads
{
    public class StructLoadBeamUDL : StructLoadDist
    {
        private bool _IsTotal;
        private Vector3d _MomentUDL = Vector3d.Zero;

        /// <summary>
        /// Leaves the total flag false and the moment zero.
        /// </summary>
        public StructLoadBeamUDL()
        { }
        /// <summary>
        /// The base gets an empty list string, 0, and projection off.
        /// </summary>
        public StructLoadBeamUDL(bool local, Vector3d load, Vector3d moment, bool total) : base("", 0, local, false,load)
        {
            _MomentUDL = moment;
            _IsTotal = total;
        }

        internal override void AddToIfcLoadCase(IfcStructuralAnalysisModel model, IfcStructuralLoadCase loadCase)
        {
            bool globalAxis = mAxisRef != AxisReference.LOCAL;
            Vector3d mload = LoadVector;
            Vector3d mMoment = _MomentUDL;
            IfcStructuralLoadLinearForce linearForce = new IfcStructuralLoadLinearForce(model.Database)
            {
                Name = ElementList
            };
            // A zero load leaves LinearForce unset.
            if(!mload.IsZero)
                linearForce.LinearForce = mload;
            // The exported moment is the stored UDL moment.
            if (!mMoment.IsZero)
                linearForce.LinearMoment = mMoment;
            // mProjected is passed through as the projection flag of the linear load.
            loadCase.AddLinearLoad(ElementList, GetCurveMembers(), linearForce, globalAxis, mProjected, new List<int>());
        }


        public override string ToString()
        {
            if (mAxisRef == AxisReference.LOCAL)
                return StringTable.Get(28080) + ElementList + " " + LoadVector.ToString();
            return "UDLBEAM L" + ElementList + " " + LoadVector.ToString() + " " + _MomentUDL.ToString();
        }

        internal string WriteToFile(TextWriter tw, ModelWriter writer)
        {
            if (mAxisRef == AxisReference.LOCAL)
            {
                // FileLabel is set as a side effect and returned.
                FileLabel = StringTable.Get(28257) + ElementList.Replace(StringTable.Get(28233), "");
                tw.WriteLine(StringTable.Get(28288) + FileLabel + StringTable.Get(28300) + ElementList + StringTable.Get(28408) +
                    LoadVector.X.ToString(ggBasic.niDOT) + StringTable.Get(28377) +
                    LoadVector.Y.ToString(ggBasic.niDOT) + StringTable.Get(28377) +
                    LoadVector.Z.ToString(ggBasic.niDOT) + StringTable.Get(27204));
            }
            else
            {
                FileLabel = StringTable.Get(25822) + ElementList.Replace(StringTable.Get(28233), "");
                // The total flag picks between two table strings placed before the force and
                // moment components.
                tw.WriteLine(StringTable.Get(28288) + FileLabel + StringTable.Get(25910) + ElementList + StringTable.Get(25957) +
                    (_IsTotal ? StringTable.Get(26083) : StringTable.Get(25983)) + StringTable.Get(26093) +
                    LoadVector.X.ToString(ggBasic.niDOT) + StringTable.Get(28377) +
                    LoadVector.Y.ToString(ggBasic.niDOT) + StringTable.Get(28377) +
                    LoadVector.Z.ToString(ggBasic.niDOT) + StringTable.Get(28377) +
                    _MomentUDL.X.ToString(ggBasic.niDOT) + StringTable.Get(28377) +
                    _MomentUDL.Y.ToString(ggBasic.niDOT) + StringTable.Get(28377) +
                    _MomentUDL.Z.ToString(ggBasic.niDOT) + StringTable.Get(26097));
            }
            return FileLabel;
        }
    }
}
