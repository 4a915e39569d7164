/*
 * Tests for the structural analysis model: finding or adding nodes within its tolerance, replacing
 * a node that reuses an index, keeping secondary nodes apart from primary ones, the text of the
 * report file under other cultures and units, and reading a model file into nodes, elements and
 * sections drawn into the active Rhino document. Each test builds its own model, so no state is
 * shared between them.
 */
using System;
using System.IO;
using System.Linq;
using Rhino;
using Rhino.Geometry;
using Xunit;
using ZenviNia.Structure;
using ZenviNia.Structure.Lorvilor;

namespace ZenviNia.Tests
{
    public class ModelTests
    {
        [Fact]
        public void PointsWithinToleranceShareOneNode()
        {
            // A 1 mm tolerance: points 0.4 mm apart share a node, 2 mm apart do not.
            StructureAnalysisModel model = new StructureAnalysisModel(0.001);
            StructNode a = model.AnalysisModel.FindOrAddNode(new Point3d(1, 2, 3));
            // 1.0004 lies 0.0004 from a, inside the 0.001 tolerance, so the same node comes back;
            // 1.002 lies 0.002 away and makes a new one.
            Assert.Same(a, model.AnalysisModel.FindOrAddNode(new Point3d(1.0004, 2, 3)));
            StructNode b = model.AnalysisModel.FindOrAddNode(new Point3d(1.002, 2, 3));
            Assert.NotSame(a, b);
            // Nodes is indexed by node number and can hold null slots, so only non-null entries
            // are counted.
            Assert.Equal(2, model.AnalysisModel.Nodes.Count(n => n != null));
        }

        [Fact]
        public void ManyNodesAtOnePointAndOneApartAreAllIndexed()
        {
            // More coincident nodes than a cell holds, then a distant one: the cell splits once and keeps the stack.
            StructureAnalysisModel model = new StructureAnalysisModel(0.001);
            // Indices 1 to 21 all sit at (1, 2, 3).
            for (int i = 1; i <= 21; i++)
                model.AnalysisModel.AddNode(new StructNode(i, new Point3d(1, 2, 3)));
            model.AnalysisModel.AddNode(new StructNode(22, new Point3d(5, 2, 3)));
            // The distant node at x = 5 is 4 units from the stack, and FindNode must still return
            // it by its index 22.
            Assert.Equal(22, model.AnalysisModel.FindNode(new Point3d(5, 2, 3)).Index);
        }

        [Fact]
        public void NodeAddedAtAnOccupiedIndexTakesTheOldOnesPlace()
        {
            StructureAnalysisModel model = new StructureAnalysisModel(0.001);
            model.AnalysisModel.AddNode(new StructNode(1, new Point3d(1, 0, 0)));
            // A copy builds its index on first use.
            StructureAnalysisModel copy = new StructureAnalysisModel(model);
            StructNode moved = new StructNode(1, new Point3d(2, 0, 0));
            copy.AnalysisModel.AddNode(moved);
            // Index 1 now points to the node at (2, 0, 0) in the copy.
            Assert.Same(moved, copy.AnalysisModel.FindNode(new Point3d(2, 0, 0)));
            // Secondary nodes have an index of their own.
            StructNode first = model.AnalysisModel.FindOrAddSecondaryNode(new Point3d(1, 0, 0));
            model.AnalysisModel.AddSecondaryNode(new StructNode(first.Index, new Point3d(2, 0, 0)));
            // The secondary node at (1, 0, 0) was replaced by one of the same index at (2, 0, 0),
            // so lookup at the old point finds nothing.
            Assert.Null(model.AnalysisModel.FindSecondaryNode(new Point3d(1, 0, 0)));
            // The primary node 1 of the original model is still at (1, 0, 0): neither the copy's
            // change nor the secondary replacement touched it.
            Assert.Equal(1, model.AnalysisModel.FindNode(new Point3d(1, 0, 0)).Index);
        }

        [Fact]
        public void ReportFileHoldsNodesBeamsSectionMaterialAndLoadCase()
        {
            StructureAnalysisModel model = new StructureAnalysisModel(0.001);
            // A portal: columns 3.5 high at x = 0 and 3 high at x = 4, joined by a sloping beam.
            Point3d[] points = { new Point3d(0, 0, 0), new Point3d(0, 0, 3.5), new Point3d(4, 0, 3), new Point3d(4, 0, 0) };
            StructNode[] nodes = points.Select(p => model.AnalysisModel.FindOrAddNode(p)).ToArray();
            LorvilorGeometryLine section = new LorvilorGeometryLine("IPE 300", ZenviNia.Structure.Props.StructBaseProperties.Parse("IPE300x150x11x7"));
            StructMaterialElasticIso material = new StructMaterialElasticIso(1, "S355", 2.1E11, 0.3, 8.1E10, 7850, 1.2E-5, 0);
            ExportableAnalysisCase analysis = new ExportableAnalysisCase("Design");
            for (int i = 0; i < 3; i++)
            {
                // Beams 1 to 3 each join consecutive points, sharing nodes at the corners.
                EdgeLine beam = new EdgeLine(i + 1, new LineCurve(points[i], points[i + 1]), nodes[i], nodes[i + 1]);
                new LineMemberRelation(analysis, section, beam);
                new MaterialLineRelation(analysis, material, beam);
                beam.LorvilorLine = new LorvilorMeshLine("Beam mesh", 0.25, true, LineElementType.ThickBeam);
            }
            // Single requires the four corners to give exactly one face.
            AnalysisFace slab = AnalysisFace.CreateFaces(Brep.CreateFromCornerPoints(new Point3d(0, 0, 3.5), new Point3d(0, 2.5, 3.5), new Point3d(4, 2.5, 3), new Point3d(4, 0, 3), 0.001), model).Single();
            slab.mesh = new LorvilorMeshSurface("Slab mesh", 0.5, true, SurfaceElementType.ThickShell, true, true);
            new SurfaceMemberRelation(analysis, new LorvilorGeometrySurface("Slab", 0.25), slab);
            new NodeGroupRelation(analysis, new LorvilorNodeSupport("Spring", null, new StructNodeSupport(1.5e6, 0, 2.5e6, 0, 0, 0.5)), nodes[0]);
            // The local x axis (0.6, 0.8, 0) already has length 1.
            new AssignLocalCoords(analysis, new LorvilorLocalCoordinateSystem(new Plane(new Point3d(0.5, 0, 3.5), new Vector3d(0.6, 0.8, 0), Vector3d.ZAxis)), nodes[1]);
            analysis.Loads.Add(new LoadCaseExport(1, "Dead"));
            model.exportables.Add(analysis);
            // The file (but its date line) is the same under a comma-decimal culture: every number is written with the dot.
            string Written(string cultureName) => GhDocumentTest.UnderCulture(cultureName, () => string.Join("\n", GhDocumentTest.Report(model).Split('\n').Where(line => !line.StartsWith("# Created"))));
            string text = Written("");
            Assert.Equal(text, Written("de-DE"));
            Assert.Contains(" A = 0.005246", text);
            Assert.Contains("NCLD GEOMETRIC Node_4,XYZ(1,2)=4#", text);
            // Node (4, 0, 3) is written in the model's metres as plain 4, 0 and 3.
            Assert.Contains("#$COORDINATES X=\"4\" Y=\"0\" Z=\"3\"", text);
            Assert.Contains("SURFACE LINE3 ATTACH NAME NODE 3 NODE 4", text);
            Assert.Contains("Title = \"IPE 300\"", text);
            Assert.Contains("S355", text);
            Assert.Contains("FILE CONTENTS LOADID 'Dead' CASE 'Design'", text);
        }

        [Fact]
        public void ReportFileWritesLengthsInTheModelUnits()
        {
            StructureAnalysisModel model = new StructureAnalysisModel(0.001);
            model.AnalysisModel.FindOrAddNode(new Point3d(6, 0, 3.5));
            model.Units = StructureAnalysisModel.ModelUnits.N_mm_t_s_C;
            // In N_mm_t_s_C the node at (6, 0, 3.5) m is written as 6000 and 3500 mm.
            Assert.Contains("#$COORDINATES X=\"6000\" Y=\"0\" Z=\"3500\"", GhDocumentTest.Report(model));
            model.Units = StructureAnalysisModel.ModelUnits.kip_ft_kslug_s_C;
            // In kip_ft_kslug_s_C, 6 m / 0.3048 m per ft = 19.685039... ft.
            Assert.Contains("#$COORDINATES X=\"19.685039", GhDocumentTest.Report(model));
        }

        [Fact]
        public void ModelFileRecordsGiveNodesElementsAndSections()
        {
            string path = Path.GetTempFileName();
            // Tab-separated ELEMENT records, a comma-separated CONTINUE record for section 1, and
            // a last NODE record whose x is not a number.
            File.WriteAllLines(path, new[] {
                "# portal",
                "NODE 1 0 0 0", "NODE 2 0 0 3", "NODE 3 4 0 3",
                string.Join("\t", "ELEMENT", "1", "", "Column", "", "0", "2", "1", "2", "1", "0", "1", "0", "0", "0", "0", "MID", ""),
                string.Join("\t", "ELEMENT", "2", "", "Beam", "", "0", "2", "2", "3", "1", "0", "1", "0", "0", "0", "0", "MID", ""),
                "CONTINUE,1,IPE 300,,,IPE300,YES,ROLLED,0",
                "NODE 4 x 0 0" });
            new BranoRia(null);
            // The same active document takes the read model and is searched for the drawn nodes
            // below.
            RhinoDoc doc = RhinoDoc.ActiveDoc;
            StructureAnalysisModel model = new StructureAnalysisModel();
            Assert.True(model.ReadModel(doc, true, false, path));
            File.Delete(path);
            StructureModelBuilder built = model.AnalysisModel;
            // The NODE record with x given as "x" yields no node, and ReadModel still returned
            // true.
            Assert.Equal(3, built.Nodes.Count(n => n != null));
            Assert.Equal(new Point3d(4, 0, 3), built.Nodes[3].RawPoint);
            // Element 2's record lists nodes 2 and 3 after its leading fields.
            Assert.Equal(new[] { 2, 3 }, built.Elements[2].nodeIds);
            // Reading also links node 3 back to element 2.
            Assert.Contains(2, built.Nodes[3].elementIndices);
            // Section id 1 takes its name from the third field of the CONTINUE record.
            Assert.Equal("IPE 300", built.PropSections[1].Name);
            // Drawn into the document: the nodes on the node layer.
            foreach (StructNode node in built.Nodes.Where(n => n != null))
            {
                // Each node is found in the document by its Guid and must be a point at the node's
                // own location.
                Rhino.DocObjects.RhinoObject drawn = doc.Objects.Find(node.Guid);
                Assert.Equal(node.RawPoint, ((Point)drawn.Geometry).Location);
                Assert.Equal(StructureModel.Exporter.NodeLayer.LayerIndex, drawn.Attributes.LayerIndex);
            }
        }
    }
}
