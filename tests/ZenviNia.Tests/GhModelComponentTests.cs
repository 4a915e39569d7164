/*
 * Solves model-building components inside the Grasshopper document that the GhDocumentTest base
 * supplies, and checks what they put into the StructureAnalysisModel. Each test wires components
 * with the base's Add helper, runs one doc.NewSolution, then reads outputs with Out and the built
 * model with ModelOf. Point, line, surface and volume components register nodes in the model given
 * as their first input. So node indices and counts show whether nearby ends were merged within
 * that model's minimum distance. The millimetre test resets the unit scales to metres in a finally
 * block so later tests start from metres.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Geometry;
using Xunit;
using ZenviNia.GH;
using ZenviNia.GH.Structure;
using ZenviNia.Structure;
using ZenviNia.Structure.Elements;
using ZenviNia.Structure.StructLists;

namespace ZenviNia.Tests
{
    // The model, point, line, group, surface, volume and bake components solved in a Grasshopper document (the rigid link is
    // the README example in GrasshopperTests).
    public class GhModelComponentTests : GhDocumentTest
    {
        /// <summary>
        /// Adds a model component whose four inputs are name "Frame", title "Portal frame",
        /// kN_m_t_s_C units and the given minimum distance. Tests that need other units or titles
        /// call Add directly.
        /// </summary>
        ggCreateLorvilorModel Model(double minimumDistance) => Add(new ggCreateLorvilorModel(), "Frame", "Portal frame", (int)StructureAnalysisModel.ModelUnits.kN_m_t_s_C, minimumDistance);

        /// <summary>
        /// Planar unit square at height z, made from four corners with a 1e-6 corner tolerance.
        /// </summary>
        static Brep Square(double z) => Brep.CreateFromCornerPoints(new Point3d(0, 0, z), new Point3d(1, 0, z), new Point3d(1, 1, z), new Point3d(0, 1, z), 1e-6);

        /// <summary>
        /// Closed unit cube joined from six quads. Single() fails the test unless the join yields
        /// exactly one brep.
        /// </summary>
        static Brep Box()
        {
            // Indices 0–3 are the bottom corners and 4–7 the top corners directly above them.
            Point3d[] p = { new Point3d(0, 0, 0), new Point3d(1, 0, 0), new Point3d(1, 1, 0), new Point3d(0, 1, 0), new Point3d(0, 0, 1), new Point3d(1, 0, 1), new Point3d(1, 1, 1), new Point3d(0, 1, 1) };
            // Each face lists its corners so that it winds outward by the right-hand rule. For
            // example, the bottom face {0,3,2,1} runs clockwise seen from above, giving a normal
            // of −Z.
            int[][] faces = { new[] { 0, 3, 2, 1 }, new[] { 4, 5, 6, 7 }, new[] { 0, 1, 5, 4 }, new[] { 1, 2, 6, 5 }, new[] { 2, 3, 7, 6 }, new[] { 3, 0, 4, 7 } };
            return Brep.JoinBreps(faces.Select(f => Brep.CreateFromCornerPoints(p[f[0]], p[f[1]], p[f[2]], p[f[3]], 1e-6)), 1e-6).Single();
        }

        [Fact]
        public void ModelComponentSetsNameTitleUnitsAndMinimumDistance()
        {
            ggCreateLorvilorModel component = Model(0.25);
            // A second model asks for millimetre units while the document stays in metres.
            ggCreateLorvilorModel wrongUnits = Add(new ggCreateLorvilorModel(), "Other", null, (int)StructureAnalysisModel.ModelUnits.kN_mm_kt_s_C, 0.25);
            doc.NewSolution(false);
            StructureAnalysisModel model = ModelOf(component);
            Assert.Equal("Frame", model.AnalysisModel.Label);
            Assert.Equal("Portal frame", model.Information.Title);
            Assert.Equal(StructureAnalysisModel.ModelUnits.kN_m_t_s_C, model.Units);
            Assert.Equal(0.25, model.AnalysisModel.ModelTolerance);
            // Millimetre units do not fit the document in metres: no model, an error instead.
            Assert.Empty(Out(wrongUnits));
            Assert.Single(wrongUnits.RuntimeMessages(GH_RuntimeMessageLevel.Error));
        }

        [Fact]
        public void PointWithinMinimumDistanceFindsTheNode()
        {
            // Runs the same checks against the current and the obsolete point component, giving
            // each a fresh model so that node indices restart at 1.
            foreach (GH_Component point in new GH_Component[] { new seldaFenCreateOrFindPoint(), new seldaFenCreateOrFindPoint_OBSOLETE() })
            {
                ggCreateLorvilorModel model = Model(0.25);
                // With minimum distance 0.25, (0.2,0,0) lies 0.2 from the origin and reuses its
                // node. The three points therefore give indices 1,1,2 rather than 1,2,3.
                Add(point, model, new object[] { new Point3d(0, 0, 0), new Point3d(0.2, 0, 0), new Point3d(1, 0, 0) });
                // With its last input false, this component does not find node 1 at the origin. It
                // adds node 3 instead, which is why the model ends with three nodes.
                GH_Component unmerged = Add(new seldaFenCreateOrFindPoint(), model, new Point3d(0, 0, 0), false);
                doc.NewSolution(false);
                int[] found = Out(point).Select(g => ((GH_LorvilorNode)g).Value.Index).ToArray();
                Assert.Equal(new[] { 1, 1, 2 }, found);
                Assert.Equal(3, ((GH_LorvilorNode)Out(unmerged).Single()).Value.Index);
                Assert.Equal(3, ModelOf(model).AnalysisModel.Nodes.Count());
            }
        }

        [Fact]
        public void MinimumDistanceInAMillimetreDocumentMergesPointsAndLineEnds()
        {
            // Millimetre model units only fit a millimetre document, as the wrong-units case above
            // shows.
            RhinoDoc.ActiveDoc.ModelUnitSystem = UnitSystem.Millimeters;
            try
            {
                // The minimum distance of 10 is measured in the document's millimetres.
                ggCreateLorvilorModel model = Add(new ggCreateLorvilorModel(), "Frame", null, (int)StructureAnalysisModel.ModelUnits.kN_mm_kt_s_C, 10.0);
                // (5,0,0) is 5 mm from the origin, under 10, so both points come out as node 1.
                GH_Component point = Add(new seldaFenCreateOrFindPoint(), model, new object[] { new Point3d(0, 0, 0), new Point3d(5, 0, 0) });
                // The line starts at (0,0,5), 5 mm from node 1, so that end reuses it. The far end
                // at x = 4000 adds node 2, leaving two nodes in all.
                GH_Component line = Add(new ggCreateLine(), model, new LineCurve(new Point3d(0, 0, 5), new Point3d(4000, 0, 0)));
                doc.NewSolution(false);
                Assert.Equal(new[] { 1, 1 }, Out(point).Select(g => ((GH_LorvilorNode)g).Value.Index));
                Assert.Equal(1, ((EdgeLine)((GH_StructLine)Out(line).Single()).Value).NodeIds[0]);
                Assert.Equal(2, ModelOf(model).AnalysisModel.Nodes.Count());
            }
            finally { SolviFen.SolviFen.setScales(UnitSystem.Meters); }
        }

        [Fact]
        public void TwoLinesSharingAnEndGiveThreeNodes()
        {
            // Checks the current and the obsolete line component, each against its own fresh
            // model.
            foreach (GH_Component line in new GH_Component[] { new ggCreateLine(), new ggCreateLine_OBSOLETE() })
            {
                ggCreateLorvilorModel model = Model(0.01);
                // The lines meet at (4,0,0), so four ends collapse to three nodes: the shared end
                // is counted once.
                Add(line, model, new object[] { new LineCurve(new Point3d(0, 0, 0), new Point3d(4, 0, 0)), new LineCurve(new Point3d(4, 0, 0), new Point3d(4, 0, 3)) });
                doc.NewSolution(false);
                EdgeLine[] lines = Out(line).Select(g => (EdgeLine)((GH_StructLine)g).Value).ToArray();
                StructureModelBuilder built = ModelOf(model).AnalysisModel;
                Assert.Equal(3, built.Nodes.Count());
                // The model's line list holds exactly the output lines, in the same order.
                Assert.Equal(lines, built.Lines.ToArray());
                Assert.Equal(lines[0].NodeIds[1], lines[1].NodeIds[0]);
                // NodeIds index the model's Nodes, and RawPoint keeps the input coordinates of the
                // second line's far end.
                Assert.Equal(new Point3d(4, 0, 3), built.Nodes[lines[1].NodeIds[1]].RawPoint);
            }
        }

        [Fact]
        public void GroupHoldsTheNodesLinesAndFacesGivenFromOneModel()
        {
            ggCreateLorvilorModel model = Model(0.01);
            GH_Component point = Add(new seldaFenCreateOrFindPoint(), model, new Point3d(9, 9, 9));
            GH_Component line = Add(new ggCreateLine(), model, new LineCurve(new Point3d(0, 0, 0), new Point3d(4, 0, 0)));
            GH_Component surface = Add(new ggSAPCreateSurfaces(), model, Square(3));
            ggCreateGroup group = Add(new ggCreateGroup(), "Slab", point);
            // The line and surface outputs become further sources of the second input, the one the
            // point feeds.
            group.Params.Input[1].AddSource(line.Params.Output[0]);
            group.Params.Input[1].AddSource(surface.Params.Output[0]);
            ggCreateGroup mixed = Add(new ggCreateGroup(), "Mixed", point);
            // This point comes from a second, separate model, so the Mixed group spans two models.
            // It yields no list and one error.
            mixed.Params.Input[1].AddSource(Add(new seldaFenCreateOrFindPoint(), Model(0.01), Point3d.Origin).Params.Output[0]);
            doc.NewSolution(false);
            StructList list = (StructList)((GH_List)Out(group).Single()).Value;
            StructureModelBuilder built = ModelOf(model).AnalysisModel;
            Assert.Equal("Slab", list.Name);
            // The group registers its list as the only entry in the model's Lists, and the very
            // same object is returned.
            Assert.Same(list, built.Lists.Single());
            Assert.Same(((GH_LorvilorNode)Out(point).Single()).Value, list.Nodes.Single());
            Assert.Same(((GH_StructLine)Out(line).Single()).Value, list.Members.Single());
            // The surface's face goes into the list's Loads, while the line goes into Members.
            Assert.Same(built.Areas.Single(), list.Loads.Single());
            Assert.Empty(Out(mixed));
            Assert.Single(mixed.RuntimeMessages(GH_RuntimeMessageLevel.Error));
        }

        [Fact]
        public void GroupOfBeamsAndElementsListsTheirLinesAndFacesInTheActiveModel()
        {
            // Builds nodes, lines and a face directly in the active model rather than through
            // components.
            StructureAnalysisModel active = ggGHUtil.ActiveModel;
            StructNode a = active.AnalysisModel.FindOrAddNode(new Point3d(20, 0, 0)), b = active.AnalysisModel.FindOrAddNode(new Point3d(24, 0, 0)), c = active.AnalysisModel.FindOrAddNode(new Point3d(24, 0, 3));
            EdgeLine first = new EdgeLine(1, new LineCurve(a.RawPoint, b.RawPoint), a, b), second = new EdgeLine(1, new LineCurve(b.RawPoint, c.RawPoint), b, c);
            AnalysisFace face = AnalysisFace.CreateFaces(Square(20), active).Single();
            // The second beam is given before the first and mixed with a node and a face.
            IGH_Goo[] members = { new GH_StructBeam(new StructElem(second.Index)), new GH_StructNode(a), new GH_StructBeam(new StructElem(first.Index)), new GH_StructFiniteElement(new StructElem(face.Index)) };
            drariVoCreateGroup group = Add(new drariVoCreateGroup(), "Frame", members);
            doc.NewSolution(false);
            StructList[] lists = Out(group).Select(g => (StructList)((GH_List)g).Value).ToArray();
            // The input produces two lists, both named Frame.
            Assert.Equal(new[] { "Frame", "Frame" }, lists.Select(l => l.Name));
            // The beams come out in the order first, second, although the input gave them
            // reversed.
            Assert.Equal(new[] { first, second }, lists[0].Members);
            Assert.Same(face, lists[1].Loads.Single());
            // Each list is stored in the active model at its own Index.
            Assert.All(lists, l => Assert.Same(l, active.AnalysisModel.Lists[l.Index]));
        }

        [Fact]
        public void SurfacesFromABrepShareEdgesAndNodes()
        {
            ggCreateLorvilorModel model = Model(0.01);
            ggSAPCreateSurfaces surfaces = Add(new ggSAPCreateSurfaces(), model, new object[] { Box() });
            doc.NewSolution(false);
            StructureModelBuilder built = ModelOf(model).AnalysisModel;
            Assert.Equal(6, Out(surfaces).Count);
            Assert.Equal(6, built.Areas.Count());
            // A cube's six faces share corners and edges. The model therefore holds 8 nodes and 12
            // lines instead of 24 of each.
            Assert.Equal(8, built.Nodes.Count());
            Assert.Equal(12, built.Lines.Count());
        }

        [Fact]
        public void VolumeIsBuiltOnTheFacesOfASolidOnly()
        {
            ggCreateLorvilorModel model = Model(0.01);
            seldaFenCreateVolume volume = Add(new seldaFenCreateVolume(), model, Box());
            // An open square encloses nothing, so this volume component gives no output and one
            // error.
            seldaFenCreateVolume open = Add(new seldaFenCreateVolume(), Model(0.01), Square(0));
            doc.NewSolution(false);
            GH_StructObj goo = (GH_StructObj)Out(volume).Single();
            StructVolume solid = (StructVolume)goo.Value;
            // A downstream integer input takes the volume's id in any width.
            short id16 = 0;
            long id64 = 0;
            // Both casts must succeed, and each yields the volume's index.
            Assert.True(goo.CastTo(ref id16) && goo.CastTo(ref id64));
            Assert.Equal(solid.Index, id16);
            Assert.Equal(solid.Index, id64);
            // The volume's faces are exactly the model's areas, so building the volume added the
            // cube's six faces to the model.
            Assert.Equal(ModelOf(model).AnalysisModel.Areas.ToArray(), solid.Faces.ToArray());
            // The volume is kept as the model's only Misc entry.
            Assert.Same(solid, ModelOf(model).AnalysisModel.Misc.Single());
            Assert.Empty(Out(open));
            Assert.Single(open.RuntimeMessages(GH_RuntimeMessageLevel.Error));
        }

        [Fact]
        public void BakeIsRefusedWithoutLicenceAndTheModelIsWrittenBehindIt()
        {
            ggCreateLorvilorModel model = Model(0.01);
            Add(new ggCreateLine(), model, new object[] { new LineCurve(new Point3d(0, 0, 0), new Point3d(4, 0, 0)), new LineCurve(new Point3d(4, 0, 0), new Point3d(4, 0, 3)) });
            // A fresh temporary path, so no earlier file can satisfy or spoil the File.Exists
            // check.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".lsa");
            // The first two bake components get the force input true. The third has no such input.
            GH_Component[] bakes = { Add(new ggBakeModelLORVILOR(), model, path, true), Add(new ggBakeModelLORVILOR2_OBSOLETE(), model, path, true), Add(new ggBakeModelLORVILOR_OBSOLETE(), model, path) };
            doc.NewSolution(false);
            foreach (GH_Component bake in bakes.Take(2))
            {
                // Both outputs stay empty when the bake is refused.
                Assert.Empty(Out(bake, 0).Concat(Out(bake, 1)));
                // The single error carries the bracketed code that BakeParameterReportsTheRefusal
                // also looks for.
                Assert.Contains("[19583]", bake.RuntimeMessages(GH_RuntimeMessageLevel.Error).Single());
            }
            // Without the force input only the button or the menu bakes.
            Assert.Empty(bakes[2].RuntimeMessages(GH_RuntimeMessageLevel.Error));
            // Nothing was written at the path by any of the three components.
            Assert.False(File.Exists(path));
            string text = Report(ModelOf(model));
            // The model still holds Node_3, the second line's far end at (4,0,3).
            Assert.Contains("NCLD GEOMETRIC Node_3,XYZ(1,2)=3#", text);
            Assert.Contains("#$COORDINATES X=\"4\" Y=\"0\" Z=\"3\"", text);
        }

        [Fact]
        public void BakeParameterReportsTheRefusal()
        {
            GH_GGBakeStructure bake = new GH_GGBakeStructure();
            doc.AddObject(bake, false, 0);
            doc.NewSolution(false);
            // Before any bake, the parameter's only value is an empty string.
            Assert.Equal("", ((GH_String)bake.VolatileData.AllData(true).Single()).Value);
            // performBake reports on the console. Console.Out is swapped for a StringWriter and
            // restored in finally, so later tests write to the real console again.
            TextWriter console = Console.Out;
            StringWriter log = new StringWriter();
            Console.SetOut(log);
            try { bake.performBake(); }
            finally { Console.SetOut(console); }
            Assert.Contains("[19583]", log.ToString());
        }
    }
}
