using System;
using System.Collections.Generic;
using Rhino.Geometry;
using Xunit;
using ZenviNia.Ifc;
using ZenviNia.Structure;
using ZenviNia.Structure.Elements;

namespace ZenviNia.Tests
{
    public class ElementTests
    {
        static void Near(Vector3d expected, Vector3d actual)
        {
            Assert.True((expected - actual).Length < 1e-9, $"expected {expected}, got {actual}");
        }

        [Fact]
        public void NodeRecordGivesItsNumberAndPosition()
        {
            StructNode n = StructNode.FromFieldsScaled(null, new List<string> { "NODE", "7", "2500", "-1000", "325" }, 0.001, 1);
            Assert.Equal(7, n.Index);
            Assert.Equal(new Point3d(2.5, -1, 0.325), n.RawPoint);
            Assert.Null(StructNode.FromFields(null, new List<string> { "ELEMENT", "7", "0", "0", "0" }));
        }

        [Fact]
        public void BeamRecordGivesItsFields()
        {
            Guid id = Guid.NewGuid();
            string record = string.Join("\t", "ELEMENT", "12", id.ToString(), "Beam A", "roof", "0", "2", "3", "4", "5", "2", "1", "0", "30",
                "2", "0,0,0.1", "0,0,-0.1", "2", "FFFFFF", "FFFRRR", "MID", "");
            StructElem e = StructElem.Parse(record, null);
            Assert.Equal(12, e.Index);
            Assert.Equal(id, e.Guid);
            Assert.Equal("Beam A", e.Name);
            Assert.Equal(new[] { 3, 4 }, e.nodeIds);
            Assert.Equal(5, e.PropID);
            Assert.Equal(2, e.GroupID);
            Assert.Equal(30, e.RotationAngle);
            Near(new Vector3d(0, 0, -0.1), e.localAxes[1]);
            Assert.False(e.ReleaseA.yy);
            Assert.True(e.ReleaseB.yy && e.ReleaseB.zz && !e.ReleaseB.x);
            Assert.True(e.IsReleased);
            Assert.Equal(IfcCardinalPointReference.MID, e.CardinalPoint);
            Assert.Null(StructElem.Parse("NODE\t1\t0\t0\t0", null));
        }

        static StructElem Beam(Point3d a, Point3d b, out StructureAnalysisModel model)
        {
            model = new StructureAnalysisModel(0.001);
            model.AnalysisModel.Nodes[1] = new StructNode(1, a);
            model.AnalysisModel.Nodes[2] = new StructNode(2, b);
            return new StructElem(1, 1, 1, 2) { Host = model };
        }

        [Fact]
        public void LocalAxisFollowsEndNodesAndOrientation()
        {
            StructElem beam = Beam(new Point3d(0, 0, 0), new Point3d(5, 0, 0), out StructureAnalysisModel model);
            Plane p = beam.OrientationPlane();
            Near(Vector3d.XAxis, p.XAxis);
            Near(Vector3d.ZAxis, p.ZAxis);
            // Rotation of 90 degrees about local x turns local y up.
            beam.RotationAngle = 90;
            Near(Vector3d.ZAxis, beam.OrientationPlane().YAxis);
            // An orientation node turns local z toward it.
            beam.RotationAngle = 0;
            model.AnalysisModel.Nodes[3] = new StructNode(3, new Point3d(2, -1, 0));
            beam.OrientNode = 3;
            Near(new Vector3d(0, -1, 0), beam.OrientationPlane().ZAxis);
            // A column takes local y along global Y.
            StructElem column = Beam(new Point3d(1, 1, 0), new Point3d(1, 1, 3), out _);
            Plane c = column.OrientationPlane();
            Near(Vector3d.ZAxis, c.XAxis);
            Near(Vector3d.YAxis, c.YAxis);
        }
    }
}
