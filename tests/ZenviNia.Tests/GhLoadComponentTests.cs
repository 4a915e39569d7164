/*
 * Solves small Grasshopper documents of load, load case, analysis case and assignment components
 * and checks the values they output and the text the model then writes. Each test adds components
 * with Add, which wires an input to another component's first output or sets it as data, calls
 * doc.NewSolution and reads one output item with Value. Assignment components put a member into a
 * load case's set for one load. Clearing or expiring them checks that the member is taken out and
 * added back once, and Report writes the whole model so its text can be searched.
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
using ZenviNia.GH.Structure;
using ZenviNia.Structure;
using ZenviNia.Structure.Lorvilor;
using ZenviNia.Structure.StructLoads;

namespace ZenviNia.Tests
{
    // The load, load case, analysis case and load assignment components solved in a Grasshopper document.
    public class GhLoadComponentTests : GhDocumentTest
    {
        /// <summary>
        /// Single throws unless the output holds exactly one item; ScriptVariable gives the object
        /// inside the Grasshopper wrapper, which is then cast.
        /// </summary>
        static T Value<T>(GH_Component component) => (T)Out(component).Single().ScriptVariable();

        /// <summary>
        /// Expected file text is built from string table entries by their keys.
        /// </summary>
        static string K(int key) => StringTable.Get(key);

        /// <summary>
        /// Each model-based test starts from this component; the case and geometry components take
        /// its output as their first input.
        /// </summary>
        ggCreateLorvilorModel Model() => Add(new ggCreateLorvilorModel(), "Frame");

        // The assignment's data is cleared, a second assignment gives the same member, and the next clear of the first leaves it there.
        void KeptAfterTheNextClear<T>(GH_Component assign, GH_Component second, HashSet<T> members, T member)
        {
            // Clearing the first assignment takes the member out; the solution then recomputes
            // both assignments, so each holds it again.
            assign.ClearData();
            doc.NewSolution(false);
            // The second clear of the first must leave the member in the set, since the second
            // assignment still gives it.
            assign.ClearData();
            Assert.Contains(member, members);
        }

        [Fact]
        public void NodeLoadCarriesItsForceAndMomentVectors()
        {
            ggLoadNode node = Add(new ggLoadNode(), "Crane", new Vector3d(1, 2, -10), new Vector3d(0, 0, 4));
            // The settlement's displacement is carried in the same Force property as a node load's
            // force.
            ggLoadPrescribedDisplacement settlement = Add(new ggLoadPrescribedDisplacement(), "Settle", new Vector3d(0, 0, -0.02), Vector3d.Zero);
            doc.NewSolution(false);
            StructLoadNode load = Value<StructLoadNode>(node);
            Assert.Equal(("Crane", new Vector3d(1, 2, -10), new Vector3d(0, 0, 4)), (load.Name, load.Force, load.Moment));
            StructLoadNodeDisp disp = Value<StructLoadNodeDisp>(settlement);
            Assert.Equal(("Settle", new Vector3d(0, 0, -0.02)), (disp.Name, disp.Force));
        }

        [Fact]
        public void DistributedLineLoadIsInLocalOrGlobalAxes()
        {
            // The local load takes one vector; the two global ones take a second, zero for the
            // per-length load and (0,1,0) for the total.
            ggLoadLocalDistributed local = Add(new ggLoadLocalDistributed(), "Wind", new Vector3d(0, 1.5, 0));
            ggLoadGlobalDistributedPerLength perLength = Add(new ggLoadGlobalDistributedPerLength(), "Snow", new Vector3d(0, 0, -2), Vector3d.Zero);
            ggLoadGlobalDistributed total = Add(new ggLoadGlobalDistributed(), "Plant", new Vector3d(0, 0, -5), new Vector3d(0, 1, 0));
            doc.NewSolution(false);
            StructLoadBeamUDL[] loads = { Value<StructLoadBeamUDL>(local), Value<StructLoadBeamUDL>(perLength), Value<StructLoadBeamUDL>(total) };
            Assert.Equal(new[] { AxisReference.LOCAL, AxisReference.GLOBAL, AxisReference.GLOBAL }, loads.Select(l => l.mAxisRef).ToArray());
            Assert.Equal(new[] { "Wind", "Snow", "Plant" }, loads.Select(l => l.Name));
            Assert.Equal(new Vector3d(0, 1.5, 0), loads[0].LoadVector);
            // The per-length and the total beam load differ only in the flag the file carries.
            string sep = K(28377);
            Assert.Contains(K(25957) + K(25983) + K(26093) + "0" + sep + "0" + sep + "-2" + sep, Written(loads[1]));
            Assert.Contains(K(25957) + K(26083) + K(26093) + "0" + sep + "0" + sep + "-5" + sep + "0" + sep + "1" + sep + "0", Written(loads[2]));
        }

        /// <summary>
        /// The load is written to a string, with null for the writer's second argument.
        /// </summary>
        static string Written(StructLoadBeamUDL load)
        {
            StringWriter writer = new StringWriter();
            load.WriteToFile(writer, null);
            return writer.ToString();
        }

        [Fact]
        public void SurfaceLoadsDifferInTheirAxes()
        {
            GH_Component[] components = { new ggLoadGlobalDistributedSurface(), new ggLoadLocalDistributedSurface(), new ggLoadFace() };
            foreach (GH_Component component in components)
                Add(component, "Roof", 0.0, null, -1.5);
            doc.NewSolution(false);
            StructLoad2DFace[] loads = components.Select(Value<StructLoad2DFace>).ToArray();
            // The three components give the same load under the axis references GLOBAL, LOCAL and
            // ELEMENT.
            Assert.Equal(new[] { AxisReference.GLOBAL, AxisReference.LOCAL, AxisReference.ELEMENT }, loads.Select(l => l.mAxisRef).ToArray());
            Assert.All(loads, l => Assert.Equal(("Roof", new Vector3d(0, 0, -1.5)), (l.Name, l.LoadVector)));
        }

        [Fact]
        public void PatchLoadNeedsEveryCornerAndKeepsItsCoefficients()
        {
            // Inputs are the name, four corner points each followed by its coefficient, then the
            // faces 2 and 3.
            object[] corners = { "Tyre", new Point3d(0, 0, 0), 1.0, new Point3d(1, 0, 0), 0.5, new Point3d(1, 1, 0), 0.5, new Point3d(0, 1, 0), 0.0, 2, 3 };
            ggLoadDiscretePatch4PointSurfaceNormal patch = Add(new ggLoadDiscretePatch4PointSurfaceNormal(), corners);
            object[] missing = (object[])corners.Clone();
            // Index 8 is the last corner's coefficient; even with that input marked optional, the
            // component outputs nothing.
            missing[8] = null;
            ggLoadDiscretePatch4PointSurfaceNormal incomplete = Add(new ggLoadDiscretePatch4PointSurfaceNormal(), missing);
            incomplete.Params.Input[8].Optional = true;
            doc.NewSolution(false);
            LorvilorLoadPatch load = Value<LorvilorLoadPatch>(patch);
            Assert.Equal(new Point3d(1, 1, 0), load.Points[2]);
            Assert.Equal(new[] { 1.0, 0.5, 0.5, 0.0 }, load.Coefficients);
            Assert.Equal(new[] { 2, 3 }, load.Faces);
            Assert.Empty(Out(incomplete));
            // Written with a dot under a German locale, as the rest of the file.
            StringWriter writer = new StringWriter();
            // In kN and millimetres the second corner (1,0,0) is written as 1000 0 0, and 0.5
            // keeps its dot under the German culture.
            UnderCulture("de-DE", () => load.WriteToFile(writer, new ModelWriter(StructureAnalysisModel.ModelUnits.kN_mm_kt_s_C)));
            Assert.Contains("Point = 1000 0 0 Coefficient = 0.5;", writer.ToString());
        }

        [Fact]
        public void AnalysisCasesAreAddedOrLinkedOnceAndTakenBackOnRecompute()
        {
            ggCreateLorvilorModel model = Model();
            // With true the case becomes the model's ModelNotesProxy instead of joining
            // exportables, as the asserts show.
            ggCreateStructuralAnalysis added = Add(new ggCreateStructuralAnalysis(), model, "Static", false);
            ggCreateStructuralAnalysis linked = Add(new ggCreateStructuralAnalysis(), model, "Model", true);
            ggReferenceStructuralAnalysis reference = Add(new ggReferenceStructuralAnalysis(), model, "Existing", false);
            ggCreateStructuralAnalysis_OBSOLETE linkedAgain = Add(new ggCreateStructuralAnalysis_OBSOLETE(), model, "Again");
            ggReferenceStructuralAnalysis_OBSOLETE oldReference = Add(new ggReferenceStructuralAnalysis_OBSOLETE(), model, "Old");
            doc.NewSolution(false);
            StructureAnalysisModel sam = ModelOf(model);
            Assert.Same(Value<ModelAnalysisCase>(linked), sam.ModelNotesProxy);
            // Only the added case and the two references are exported, in the order added; the
            // created one is not an all-case, both references are.
            Assert.Equal(new[] { "Static", "Existing", "Old" }, sam.exportables.Select(c => c.Name));
            Assert.Equal(new[] { false, true, true }, sam.exportables.Select(c => c.IsAllCase));
            // A model is linked once: the second link gives an error and no case.
            Assert.Empty(Out(linkedAgain));
            Assert.Single(linkedAgain.RuntimeMessages(GH_RuntimeMessageLevel.Error));
            // Expiring recomputes both components; the count stays 3 and the proxy follows the new
            // value, so each takes back its old case before adding again.
            added.ExpireSolution(true);
            linked.ExpireSolution(true);
            Assert.Equal(3, sam.exportables.Count);
            Assert.Same(Value<ModelAnalysisCase>(linked), sam.ModelNotesProxy);
        }

        [Fact]
        public void LoadCaseWithItsNumberIsInItsAnalysis()
        {
            ggCreateStructuralAnalysis analysis = Add(new ggCreateStructuralAnalysis(), Model(), "Static", false);
            // The load case is numbered 3 and flagged by the last input; a referenced case gives
            // only a name.
            ggCreateLoadCase created = Add(new ggCreateLoadCase(), analysis, "Dead", 3, true);
            ggReferenceLoadCase referenced = Add(new ggReferenceLoadCase(), analysis, "Live");
            doc.NewSolution(false);
            ExportableAnalysisCase analysisCase = Value<ExportableAnalysisCase>(analysis);
            LoadCaseExport dead = Value<LoadCaseExport>(created), live = Value<LoadCaseExport>(referenced);
            Assert.Equal(new[] { dead, live }, analysisCase.Loads);
            Assert.Equal((3, "Dead", true, false), (dead.Index, dead.Name, dead.isFlagged, dead.IsGeneral));
            Assert.True(live.IsGeneral);
            // The recomputed case is removed and added again, so it now follows Live.
            created.ExpireSolution(true);
            Assert.Equal(new[] { live, Value<LoadCaseExport>(created) }, analysisCase.Loads);
        }

        [Fact]
        public void AssignedLineLoadIsWrittenWithTheModel()
        {
            ggCreateLorvilorModel model = Model();
            ggCreateLine line = Add(new ggCreateLine(), model, new LineCurve(new Point3d(0, 0, 0), new Point3d(4, 0, 0)));
            ggCreateStructuralAnalysis analysis = Add(new ggCreateStructuralAnalysis(), model, "Static", false);
            ggCreateLoadCase loadCase = Add(new ggCreateLoadCase(), analysis, "Dead", 1, false);
            ggLoadGlobalDistributed load = Add(new ggLoadGlobalDistributed(), "Plant", new Vector3d(0, 0, -5), Vector3d.Zero);
            // Inputs are the load case, the load and the member, each from another component's
            // output.
            seldaFenAssignDistributedLoadLine assign = Add(new seldaFenAssignDistributedLoadLine(), loadCase, load, line);
            doc.NewSolution(false);
            EdgeLine edge = (EdgeLine)Value<IStructLine>(line);
            BeamUdlRelation relation = Value<BeamUdlRelation>(assign);
            // The load case keeps, for each load, the members it is assigned to.
            Assert.Equal(new[] { edge }, Value<LoadCaseExport>(loadCase).BeamLoads[Value<StructLoadBeamUDL>(load)]);
            Assert.Same(edge, relation.Member);
            // Recomputing the assignment takes the line back out before it is assigned again.
            assign.ClearData();
            Assert.Empty(relation.Aggregate.BeamLoads[relation.Target]);
            assign.ExpireSolution(true);
            // Carriage returns are stripped so the line check below, which ends in \n, holds under
            // either line ending.
            string text = Report(ModelOf(model)).Replace("\r", "");
            string label = K(25822);
            // The load section names its load case and analysis case in quotes.
            Assert.Contains("FILE CONTENTS LOADID 'Dead' CASE 'Static'", text);
            Assert.Contains(K(28288) + label + K(25910), text);
            // Each loaded line is listed on its own line, indented by two tabs, by the edge's
            // Reference.
            Assert.Contains("\t\tCURVE " + label + " NDX " + edge.Reference + "\n", text);
            KeptAfterTheNextClear(assign, Add(new seldaFenAssignDistributedLoadLine(), loadCase, load, line), relation.Aggregate.BeamLoads[relation.Target], edge);
        }

        [Fact]
        public void AssignedNodeLoadPutsTheLoadOnTheNode()
        {
            ggCreateLorvilorModel model = Model();
            seldaFenCreateOrFindPoint point = Add(new seldaFenCreateOrFindPoint(), model, new Point3d(1, 2, 0));
            ggCreateStructuralAnalysis analysis = Add(new ggCreateStructuralAnalysis(), model, "Static", false);
            ggCreateLoadCase loadCase = Add(new ggCreateLoadCase(), analysis, "Dead", 1, false);
            ggLoadNode force = Add(new ggLoadNode(), "Crane", new Vector3d(0, 0, -10), Vector3d.Zero);
            seldaFenAssignPointLoad assign = Add(new seldaFenAssignPointLoad(), loadCase, force, point);
            doc.NewSolution(false);
            StructNode node = Value<StructNode>(point);
            Assert.Equal(new[] { node }, Value<LoadCaseExport>(loadCase).NodeLoads[Value<StructLoadNode>(force)]);
            Assert.Same(node, Value<LoadNodeRelation>(assign).Member);
            string text = Report(ModelOf(model));
            // A node is referred to by its number after Node_.
            Assert.Contains(" NDX Node_" + node.Index, text);
            KeptAfterTheNextClear(assign, Add(new seldaFenAssignPointLoad(), loadCase, force, point), Value<LoadCaseExport>(loadCase).NodeLoads[Value<StructLoadNode>(force)], node);
        }

        [Fact]
        public void AssignedSurfaceLoadPutsTheLoadOnTheFace()
        {
            ggCreateLorvilorModel model = Model();
            ggSAPCreateSurfaces surface = Add(new ggSAPCreateSurfaces(), model, Brep.CreateFromCornerPoints(new Point3d(0, 0, 0), new Point3d(1, 0, 0), new Point3d(1, 1, 0), new Point3d(0, 1, 0), 1e-6));
            ggCreateStructuralAnalysis analysis = Add(new ggCreateStructuralAnalysis(), model, "Static", false);
            ggCreateLoadCase loadCase = Add(new ggCreateLoadCase(), analysis, "Dead", 1, false);
            ggLoadFace pressure = Add(new ggLoadFace(), "Roof", 0.0, 0.0, -1.5);
            seldaFenAssignLoadSurface assign = Add(new seldaFenAssignLoadSurface(), loadCase, pressure, surface);
            doc.NewSolution(false);
            AnalysisFace face = Value<AnalysisFace>(surface);
            // The face load holds the surface's AnalysisFace in its member set, the same way line
            // and node loads do.
            Assert.Equal(new[] { face }, Value<LoadCaseExport>(loadCase).FaceLoads[Value<StructLoad2DFace>(pressure)]);
            Assert.Same(face, Value<FaceLoadRelation>(assign).Member);
            KeptAfterTheNextClear(assign, Add(new seldaFenAssignLoadSurface(), loadCase, pressure, surface), Value<LoadCaseExport>(loadCase).FaceLoads[Value<StructLoad2DFace>(pressure)], face);
        }
    }
}
