/*
 * Checks that structural nodes and elements read their text records, work out their local axes and
 * draw themselves into the active Rhino document. The parsing tests hand StructNode and StructElem
 * field lists or tab-separated records. The axis tests place nodes in a fresh
 * StructureAnalysisModel and read OrientationPlane from an element whose Host is that model. The
 * drawing test replaces RhinoDoc.ActiveDoc, the unit scales and StructureModel.DocOptions for each
 * case, and its finally block reassigns the saved options and the metre scales.
 */
using System;
using System.Collections.Generic;
using Rhino;
using Rhino.Geometry;
using Xunit;
using ZenviNia.Ifc;
using ZenviNia.Structure;
using ZenviNia.Structure.Elements;
using ZenviNia.Structure.Props;

namespace ZenviNia.Tests
{
    public class ElementTests
    {
        /// <summary>
        /// Vectors count as equal when their difference is shorter than 1e-9, which leaves room for
        /// rounding in the axis and rotation maths; a failure prints both.
        /// </summary>
        static void Near(Vector3d expected, Vector3d actual)
        {
            Assert.True((expected - actual).Length < 1e-9, $"expected {expected}, got {actual}");
        }

        [Fact]
        public void NodeRecordGivesItsNumberAndPosition()
        {
            // The coordinate fields are multiplied by 0.001, so 2500, -1000 and 325 become 2.5, -1
            // and 0.325, while the second field gives the node number.
            StructNode n = StructNode.FromFieldsScaled(null, new List<string> { "NODE", "7", "2500", "-1000", "325" }, 0.001, 1);
            Assert.Equal(7, n.Index);
            Assert.Equal(new Point3d(2.5, -1, 0.325), n.RawPoint);
            Assert.Null(StructNode.FromFields(null, new List<string> { "ELEMENT", "7", "0", "0", "0" }));
            // The record a node writes reads back under a culture with the decimal comma.
            Assert.Equal(n.RawPoint, GhDocumentTest.UnderCulture("de-DE", () => StructNode.Parse(null, n.ToString())).RawPoint);
        }

        [Fact]
        public void BeamRecordGivesItsFields()
        {
            Guid id = Guid.NewGuid();
            // The asserts below show what this record yields: number 12, the guid, the name, nodes
            // 3 and 4, property 5, group 2, angle 30, and the second of the two comma-separated
            // vectors as local axis 1.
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
            // In the release codes an R frees a degree of freedom at that end: end A, all F, keeps
            // yy fixed, while FFFRRR frees yy and zz at end B but not x.
            Assert.False(e.ReleaseA.yy);
            Assert.True(e.ReleaseB.yy && e.ReleaseB.zz && !e.ReleaseB.x);
            Assert.True(e.IsReleased);
            Assert.Equal(IfcCardinalPointReference.MID, e.CardinalPoint);
            Assert.Null(StructElem.Parse("NODE\t1\t0\t0\t0", null));
            // With two nodes the element is a CURVE; the slab record below, with four nodes and an
            // empty guid field, is an AREA.
            Assert.Equal(StructElem.ELEMTYPE.CURVE, e.Type);
            StructElem area = StructElem.Parse(string.Join("\t", "ELEMENT", "13", "", "Slab", "", "0", "4", "1", "2", "3", "4", "1", "0", "0", "0", "0",
                "0", "0", "MID", ""), null);
            Assert.Equal(StructElem.ELEMTYPE.AREA, area.Type);
        }

        /// <summary>
        /// Builds element 1 between nodes 1 and 2 in a new model; setting Host lets the element
        /// turn those node numbers into the points a and b.
        /// </summary>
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
            // The node at (2,-1,0) lies one unit off the beam on the -Y side, so local z points
            // along (0,-1,0), from the axis toward it.
            model.AnalysisModel.Nodes[3] = new StructNode(3, new Point3d(2, -1, 0));
            beam.OrientNode = 3;
            Near(new Vector3d(0, -1, 0), beam.OrientationPlane().ZAxis);
            // A column takes local y along global Y.
            StructElem column = Beam(new Point3d(1, 1, 0), new Point3d(1, 1, 3), out _);
            Plane c = column.OrientationPlane();
            Near(Vector3d.ZAxis, c.XAxis);
            Near(Vector3d.YAxis, c.YAxis);
            // A wall facing -X with axes from global: x up, y along Y.
            model.AnalysisModel.Props2D[1] = new Struct2DProp(1, "Wall") { mLocalAxesFromGlobal = true };
            // The corners lie in the plane x = 0; with x along global Z and y along global Y, the
            // right-handed z is Z × Y = -X, the facing the asserts expect.
            Point3d[] corners = { new Point3d(0, 0, 0), new Point3d(0, 0, 1), new Point3d(0, 1, 1), new Point3d(0, 1, 0) };
            for (int i = 0; i < 4; i++)
                model.AnalysisModel.Nodes[10 + i] = new StructNode(10 + i, corners[i]);
            Plane w = new StructElem(2, 1, new[] { 10, 11, 12, 13 }) { Host = model }.OrientationPlane();
            Assert.True(w.IsValid);
            Near(Vector3d.ZAxis, w.XAxis);
            Near(Vector3d.YAxis, w.YAxis);
            Near(-Vector3d.XAxis, w.ZAxis);
        }

        [Fact]
        public void MembersAndSlabsAreDrawnAsSolids()
        {
            StructDocOptions options = StructureModel.DocOptions;
            try
            {
                // Draws the first element (two nodes: a 400x250 member whose section has the title; four: a 0.2 slab).
                StructElem Draw(string title, UnitSystem units, bool meshes, params int[][] elements)
                {
                    RhinoDoc.ActiveDoc = RhinoDoc.Create(null);
                    RhinoDoc.ActiveDoc.ModelUnitSystem = units;
                    // The scales follow the document units: in millimetres the same node
                    // coordinates are drawn 1000 times larger, so a column reaching 3.2 ends at
                    // 3200.
                    SolviFen.SolviFen.setScales(units);
                    StructureAnalysisModel model = new StructureAnalysisModel(0.001);
                    StructureModel.DocOptions.aho = meshes;
                    StructureModel.Exporter.BuildLayers(model, true, false);
                    // Node numbers are index plus one: 1 (0,0,0), 2 (0,0,3), 3 (3,0,0), 4 (6,0,0),
                    // 5 (4,0,0), 6 (4,3,0), 7 (0,3,0), 8 (6,3,0).
                    Point3d[] points = { new Point3d(0, 0, 0), new Point3d(0, 0, 3), new Point3d(3, 0, 0), new Point3d(6, 0, 0), new Point3d(4, 0, 0), new Point3d(4, 3, 0), new Point3d(0, 3, 0), new Point3d(6, 3, 0) };
                    for (int i = 0; i < points.Length; i++)
                        model.AnalysisModel.AddNode(new StructNode(i + 1, points[i]));
                    model.AnalysisModel.Props2D[1] = new Struct2DProp(1, "Slab", 0.2, null, null);
                    // Two-node elements below take property 2, the number this section record
                    // carries after CONTINUE; the title field is what the cases vary.
                    model.AnalysisModel.PropSections.Add(StructPropSec.Parse("CONTINUE,2," + title + ",,,400x250,YES,ROLLED,0"));
                    for (int i = 0; i < elements.Length; i++)
                        model.AnalysisModel.AddElement(new StructElem(i + 1, elements[i].Length == 4 ? 1 : 2, elements[i]));
                    StructElem first = model.AnalysisModel.Elements[1];
                    first.Add3DRepresentation(RhinoDoc.ActiveDoc);
                    return first;
                }
                BoundingBox Drawn(string title, UnitSystem units, bool meshes, params int[][] elements)
                {
                    StructElem first = Draw(title, units, meshes, elements);
                    return RhinoDoc.ActiveDoc.Objects.Find(first.Guid).Geometry.GetBoundingBox(true);
                }
                int[] column = { 1, 2 };
                Assert.Equal(3, Drawn("400x250", UnitSystem.Meters, false, column).Max.Z, 9);
                // TAPER0.2 lets the column solid reach 0.2 past its top node at 3, while its foot
                // stays at 0.
                BoundingBox tapered = Drawn("400x250 TAPER0.2", UnitSystem.Meters, false, column);
                Assert.Equal(0, tapered.Min.Z, 9);
                Assert.Equal(3.2, tapered.Max.Z, 9);
                // START0.4 adds 0.4 below the foot; in millimetres the span from -0.4 to 3.2
                // becomes -400 to 3200.
                tapered = Drawn("400x250 START0.4 TAPER0.2", UnitSystem.Millimeters, false, column);
                Assert.Equal(-400, tapered.Min.Z, 6);
                Assert.Equal(3200, tapered.Max.Z, 6);
                // Nodes 1, 5, 6 and 7 span 4 by 3 in plan, and the 0.2 slab is centred on them,
                // from -0.1 to 0.1.
                BoundingBox slab = Drawn("400x250", UnitSystem.Meters, false, new[] { 1, 5, 6, 7 });
                Assert.Equal(new Point3d(0, 0, -0.1), slab.Min);
                Assert.Equal(new Point3d(4, 3, 0.1), slab.Max);
                // Two collinear members drawn as one mesh along both.
                BoundingBox run = Drawn("400x250", UnitSystem.Meters, true, new[] { 1, 3 }, new[] { 3, 4 });
                // The first element runs only from x 0 to 3, yet its object spans 0 to 6, so it
                // stands for the whole run.
                Assert.Equal(0, run.Min.X, 9);
                Assert.Equal(6, run.Max.X, 9);
                // The run's end is cut on the bisector of its last member and the member that turns from it.
                StructElem cut = Draw("400x250 REGION", UnitSystem.Meters, false, new[] { 1, 3 }, new[] { 3, 4 }, new[] { 4, 8 });
                // Member 4–8 turns from +X to +Y at (6,0,0), so the end plane's normal lies along
                // (1,1,0), between the two directions; IsParallelTo gives 0 only when the vectors
                // are not parallel.
                Assert.NotEqual(0, ((Extrusion)RhinoDoc.ActiveDoc.Objects.Find(cut.Guid).Geometry).MiterPlaneNormalAtEnd.IsParallelTo(new Vector3d(1, 1, 0)));
                // A member that runs straight on into the next one has no end cut.
                Assert.Null(Draw("400x250", UnitSystem.Meters, false, new[] { 1, 3 }, new[] { 3, 4 }).GetEndCut(false));
                // A member whose section is unknown is left undrawn as a mesh.
                StructElem unknown = Draw("400x250", UnitSystem.Meters, true, column);
                unknown.Host.AnalysisModel.PropSections.Add(StructPropSec.Parse("CONTINUE,2,Unknown,,,ZZZ,YES,ROLLED,0"));
                Assert.Equal(1, unknown.Add3DRepresentation(RhinoDoc.ActiveDoc));
                // The axis is set and read in document units.
                SolviFen.SolviFen.setScales(UnitSystem.Millimeters);
                // After the switch to millimetres a 3000-long axis reads back as 3000, so the
                // setter and the getter convert alike.
                unknown.Curve = new LineCurve(new Point3d(0, 0, 0), new Point3d(3000, 0, 0));
                Assert.Equal(3000, unknown.Curve.PointAtEnd.X, 9);
                // A section drawn as a mesh has no solid.
                StructElem meshed = Draw("400x250", UnitSystem.Meters, false, column);
                meshed.Host.AnalysisModel.PropSections[meshed.propId].Mesh = true;
                Assert.Null(meshed.GetBrep(true));
            }
            finally
            {
                StructureModel.DocOptions = options;
                SolviFen.SolviFen.setScales(UnitSystem.Meters);
            }
        }
    }
}
