/*
 * Solves property, mesh, material and assignment components, each in a new GH_Document, and checks
 * the objects they output or the text those objects write. Solve feeds inputs as persistent data
 * through reflection, so no wires are needed, and returns the first output's values; Single then
 * demands exactly one value of the expected type. Assignment tests build a Setup model, solve an
 * assign component against its analysis case and check the text from GhDocumentTest.Report. They
 * then use KeptAfterTheNextClear to check that clearing one component leaves another's assignment
 * of the same member in place. Tests that change unit scales, the document's units or licence
 * suppression put them back in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Xunit;
using ZenviNia.GH.Structure;
using ZenviNia.Structure;
using ZenviNia.Structure.Lorvilor;
using ZenviNia.Structure.Props;

namespace ZenviNia.Tests
{
    /// <summary>
    /// This class does not derive from GhDocumentTest, so every solve builds its own document.
    /// </summary>
    public class GhPropertyComponentTests
    {
        // Puts the component in a document, gives each non-null input as persistent data, solves and returns the first output's values.
        static object[] Solve(GH_Component component, params object[] inputs)
        {
            // A new document per call means components never share state through wires.
            GH_Document doc = new GH_Document();
            doc.AddObject(component, false, 0);
            for (int i = 0; i < inputs.Length; i++)
                if (inputs[i] != null)
                {
                    IGH_Param param = component.Params.Input[i];
                    // SetPersistentData is found by reflection on the parameter's runtime type, so
                    // one loop serves parameters of any data type. The value is passed as a
                    // one-element array.
                    param.GetType().GetMethod("SetPersistentData").Invoke(param, new object[] { new[] { inputs[i] } });
                }
            // Passing true expires all objects before the solve runs.
            doc.NewSolution(true);
            // ScriptVariable unwraps each goo into the object it carries, such as a section or
            // material, so the tests can cast it.
            return component.Params.Output[0].VolatileData.AllData(true).Select(goo => goo.ScriptVariable()).ToArray();
        }

        /// <summary>
        /// Fails unless the first output holds exactly one value assignable to T, then returns that
        /// value.
        /// </summary>
        static T Single<T>(GH_Component component, params object[] inputs) => Assert.IsAssignableFrom<T>(Assert.Single(Solve(component, inputs)));

        static string Report(StructureAnalysisModel model) => GhDocumentTest.Report(model);

        // The component's data is cleared, another component assigns the same member, and the next clear of the first leaves it there.
        static void KeptAfterTheNextClear<T>(GH_Component component, Func<HashSet<T>> members, T member, GH_Component other, params object[] inputs)
        {
            // The first clear drops what this component assigned before. The other component then
            // assigns the same member afresh.
            component.ClearData();
            Solve(other, inputs);
            // This second clear must leave the other component's assignment in place, so the
            // member is still in the set.
            component.ClearData();
            Assert.Contains(member, members());
        }

        // A model with one analysis case, a rectangular face and the line along its first edge.
        class Setup
        {
            /// <summary>
            /// The model is built with a tolerance of 0.001.
            /// </summary>
            internal StructureAnalysisModel Model = new StructureAnalysisModel(0.001);
            internal ExportableAnalysisCase Case = new ExportableAnalysisCase("Design");
            internal StructNode Node;
            internal AnalysisFace Face;
            internal EdgeLine Line;
            internal Setup()
            {
                // The case is added to the model's exportables. Every assign test passes this case
                // to its component.
                Model.exportables.Add(Case);
                // A 4 by 3 face in the XY plane at z = 0.
                Face = AnalysisFace.CreateFaces(Brep.CreateFromCornerPoints(new Point3d(0, 0, 0), new Point3d(4, 0, 0), new Point3d(4, 3, 0), new Point3d(0, 3, 0), 0.001), Model).Single();
                Node = Model.AnalysisModel.FindOrAddNode(new Point3d(0, 0, 0));
                // Line along x at height 5, with end nodes found or added at (0,0,5) and (4,0,5).
                Line = new EdgeLine(100, new LineCurve(new Point3d(0, 0, 5), new Point3d(4, 0, 5)), Model.AnalysisModel.FindOrAddNode(new Point3d(0, 0, 5)), Model.AnalysisModel.FindOrAddNode(new Point3d(4, 0, 5)));
            }
        }

        [Fact]
        public void ReferLinePropertyNamesTheSection()
        {
            LorvilorGeometryLine section = Single<LorvilorGeometryLine>(new seldaFenReferLineProperty(), "Column");
            Assert.Equal("Column", section.Name);
        }

        [Fact]
        public void ParametricLinePropertyWritesItsProfile()
        {
            StringWriter writer = new StringWriter();
            // The first section takes its profile as the text "400x250", which is written back
            // unchanged.
            Single<LorvilorGeometryLineParametric>(new seldaFenParametricLineProperty(), "Beam", "400x250").WriteLorvilorLine(writer, 1, 1);
            // Rectangle(0.001) is drawn 0.3 by 0.2 in metres and comes out as millimetre
            // dimensions: for example, −150 × 0.001 = −0.15 is written as −150.
            Single<LorvilorGeometryLineParametric>(new seldaFenParametricLineProperty(), "Tie", Rectangle(0.001)).WriteLorvilorLine(writer, 1, 2);
            Assert.Contains("Title = \"Beam\" Profile = \"400x250\"", writer.ToString());
            Assert.Contains("Title = \"Tie\" Profile = \"SETDIM mm -150 -100 150 -100 150 100 -150 100", writer.ToString());
        }

        // 300 wide along X, 200 deep along Y in millimetres (drawn in units of the size given), in world XY.
        static Curve Rectangle(double mm) => new PolylineCurve(new[] { new Point3d(-150 * mm, -100 * mm, 0), new Point3d(150 * mm, -100 * mm, 0), new Point3d(150 * mm, 100 * mm, 0), new Point3d(-150 * mm, 100 * mm, 0), new Point3d(-150 * mm, -100 * mm, 0) });

        [Fact]
        public void ProfileCurveDrawnInXYInAMillimetreDocumentIsASectionInMetres()
        {
            // Gives the test its own active Rhino document so the unit change stays out of other
            // documents.
            Rhino.RhinoDoc.ActiveDoc = Rhino.RhinoDoc.Create(null);
            Rhino.RhinoDoc.ActiveDoc.ModelUnitSystem = Rhino.UnitSystem.Millimeters;
            StringWriter writer = new StringWriter();
            // Rectangle(1) is 300 by 200 in document millimetres.
            try { Single<LorvilorGeometryLine>(new seldaFenReferLineProperty(), "Beam", Rectangle(1)).WriteLorvilorLine(writer, 1, 1); }
            finally { Rhino.RhinoDoc.ActiveDoc.ModelUnitSystem = Rhino.UnitSystem.Meters; }
            // Reads the number after " name = " in the written text, parsed with the invariant
            // culture so that a comma locale cannot change it.
            double Value(string name) => double.Parse(System.Text.RegularExpressions.Regex.Match(writer.ToString(), " " + name + " = (\\S+)").Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
            // The area is 0.3 × 0.2 = 0.06 m², so the section has been converted to metres.
            Assert.Equal(0.06, Value("A"), 9);
            // Iyy = b·h³/12 with b = 0.3 along X and h = 0.2 along Y, which gives 0.0002.
            Assert.Equal(0.3 * 0.2 * 0.2 * 0.2 / 12, Value("Iyy"), 12);
            // Izz swaps the sides: 0.2 × 0.3³ / 12 = 0.00045.
            Assert.Equal(0.2 * 0.3 * 0.3 * 0.3 / 12, Value("Izz"), 12);
        }

        [Fact]
        public void CatalogLinePropertyTakesTheSectionByName()
        {
            // The inputs are the property name, the catalogue and the section name. The section
            // keeps the last of these as its Name.
            LorvilorGeometryCatalogLine section = Single<LorvilorGeometryCatalogLine>(new seldaFenCatalogLineProperty(), "Girder", "European", "IPE 300");
            Assert.Equal("IPE 300", section.Name);
            StringWriter writer = new StringWriter();
            section.WriteLorvilorLine(writer, 1, 2);
            // The group is written as line_2 because 2 was passed as the writer's second index.
            Assert.Contains("GROUP \"line_2\" Girder European IPE 300", writer.ToString());
        }

        [Fact]
        public void CreateLinePropertyIsRefusedWithoutLicence()
        {
            // Licence suppression is static, so its old value is saved and put back in finally.
            bool suppression = ggGHUtil.LicenseSuppression;
            ggGHUtil.LicenseSuppression = true;
            try
            {
                seldaFenCreateLineProperty component = new seldaFenCreateLineProperty();
                // With suppression on, the component produces no output at all.
                Assert.Empty(Solve(component, "Section", "Steel section", "A", "TOP"));
                Assert.Contains(component.RuntimeMessages(GH_RuntimeMessageLevel.Error), m => m.Contains("Invalid ZenviNia License"));
            }
            finally
            {
                ggGHUtil.LicenseSuppression = suppression;
            }
        }

        [Fact]
        public void LocalCoordsKeepTheirPlane()
        {
            Plane plane = new Plane(new Point3d(1, 2, 3), Vector3d.YAxis, Vector3d.ZAxis);
            LorvilorLocalCoordinateSystem coords = Single<LorvilorLocalCoordinateSystem>(new seldaFenCreateLocalCoords(), "Wall axes", plane);
            Assert.Equal("Wall axes", coords.Name);
            Assert.Equal(plane.Origin, coords.Plane.Origin);
            // The plane keeps its axes as given: the X axis is world Y.
            Assert.Equal(Vector3d.YAxis, coords.Plane.XAxis);
        }

        [Fact]
        public void LocalCoordsOriginIsWrittenFromDocumentUnits()
        {
            // Millimetre scales make the origin be read as millimetres.
            SolviFen.SolviFen.setScales(Rhino.UnitSystem.Millimeters);
            StringWriter writer = new StringWriter();
            try { Single<LorvilorLocalCoordinateSystem>(new seldaFenCreateLocalCoords(), "Wall axes", new Plane(new Point3d(6000, 0, 4000), Vector3d.XAxis, Vector3d.ZAxis)).WriteLocalCoords(writer, 1, 1); }
            finally { SolviFen.SolviFen.setScales(Rhino.UnitSystem.Meters); }
            // The origin (6000, 0, 4000) in millimetres is written in metres as 6 0 4.
            Assert.Contains("Origin = 6 0 4 ", writer.ToString());
        }

        [Fact]
        public void SupportFixesTheToggledDirections()
        {
            // Only the first direction (false) and the last two toggles (true, true) are given.
            // The other inputs are null and keep the component's own values.
            LorvilorNodeSupport support = Single<LorvilorNodeSupport>(new seldaFenCreateSupport(), "Roller", false, null, null, null, null, true, true);
            Assert.Equal("Roller", support.Name);
            // The restraint prints one letter per direction, R for restrained, as the pin test
            // below shows with RRRFFF.
            Assert.Equal("FRRFFR", support.Restraint.ToString());
            Assert.True(support.Warping);
            Assert.Null(support.Springs);
        }

        [Fact]
        public void SpringSupportTakesItsStiffnesses()
        {
            // Stiffnesses 1.0 and 2.0 go to X and Y, and 6.0 to ZZ. The final 7.0 is the warping
            // stiffness.
            LorvilorNodeSupport support = Single<LorvilorNodeSupport>(new seldaFenCreateSupportSpring(), "Spring", null, null, false, null, null, null, null, null, null, 1.0, 2.0, null, null, null, 6.0, 7.0);
            Assert.Equal("RRFFFF", support.Restraint.ToString());
            // Unset spring directions come out as 0.
            Assert.Equal(new[] { 1.0, 2.0, 0, 0, 0, 6.0 }, new[] { support.Springs.X, support.Springs.Y, support.Springs.Z, support.Springs.XX, support.Springs.YY, support.Springs.ZZ });
            Assert.Equal(7.0, support.WarpingStiffness);
        }

        [Fact]
        public void SurfaceGeometryScalesItsThicknessFromDrawingUnits()
        {
            // The current scale is read here so the expectation follows whatever drawing scale is
            // in force.
            double scale = SolviFen.SolviFen.mScaleFromCAD;
            LorvilorGeometrySurface surface = Single<LorvilorGeometrySurface>(new seldaFenCreateSurfaceGeometry(), "Slab", 250.0);
            Assert.Equal("Slab", surface.Name);
            Assert.Equal(250 * scale, surface.mThickness);
        }

        [Fact]
        public void LineMeshSizeSetsTypeSizeAndIsoparametric()
        {
            LorvilorMeshLine mesh = Single<LorvilorMeshLine>(new seldaFenCreateLineMeshSize(), "Beam mesh", (int)LineElementType.ThinBeam, 0.5, false);
            Assert.Equal(LineElementType.ThinBeam, mesh.elementType);
            // The mesh size is stored scaled from drawing units, like the surface thickness above.
            Assert.Equal(0.5 * SolviFen.SolviFen.mScaleFromCAD, mesh.size);
            Assert.False(mesh.isoParametric);
            Assert.False(mesh.isReference);
        }

        [Fact]
        public void LineMeshDivisionsWritesItsDivisions()
        {
            // The element type is left null, and the mesh is given 4 divisions.
            LorvilorMeshLine mesh = Single<LorvilorMeshLine>(new seldaFenCreateLineMeshDivisions(), "Four", null, 4, false);
            StringWriter writer = new StringWriter();
            mesh.WriteMeshLine(writer, 1, 1);
            Assert.Contains("Divisions = 4 DOF = Quadratic", writer.ToString());
        }

        [Fact]
        public void ReferLineMeshIsUsedByName()
        {
            LorvilorMeshLine mesh = Single<LorvilorMeshLine>(new seldaFenReferLineMesh(), "Existing mesh");
            // For a referenced mesh, WriteMeshLine returns just the mesh's name.
            Assert.Equal("Existing mesh", mesh.WriteMeshLine(new StringWriter(), 1, 1));
        }

        [Fact]
        public void RegularSurfaceMeshKeepsItsFlags()
        {
            LorvilorMeshSurface mesh = Single<LorvilorMeshSurfaceRegular>(new seldaFenCreateRegularSurfaceMesh(), "Fine", (int)SurfaceElementType.ThinShell, 0.25, false, false, true);
            Assert.Equal(SurfaceElementType.ThinShell, mesh.elementType);
            Assert.Equal(0.25 * SolviFen.SolviFen.mScaleFromCAD, mesh.size);
            Assert.False(mesh.linearDOF);
            Assert.False(mesh.reducedIntegration);
            Assert.True(mesh.regular);
        }

        [Fact]
        public void IrregularSurfaceMeshIsNotRegular()
        {
            // With the element type left null, the mesh reports ThickShell.
            LorvilorMeshSurface mesh = Single<LorvilorMeshSurfaceIrregular>(new seldaFenCreateIrregularSurfaceMesh(), "Free", null, 0.5);
            Assert.Equal(SurfaceElementType.ThickShell, mesh.elementType);
            Assert.False(mesh.regular);
        }

        [Fact]
        public void VolumeMeshTakesTypeShapeAndSize()
        {
            LorvilorMeshVolume mesh = Single<LorvilorMeshVolume>(new seldaFenCreateIrregularVolumeMesh(), "Solid", (int)VolumeElementType.TwoPhase, 0.1, (int)VolumeShapeType.Hexahedral, false);
            Assert.Equal(VolumeElementType.TwoPhase, mesh.elementType);
            Assert.Equal(VolumeShapeType.Hexahedral, mesh.shape);
            Assert.Equal(0.1 * SolviFen.SolviFen.mScaleFromCAD, mesh.size);
            Assert.False(mesh.linearDOF);
        }

        [Fact]
        public void ElasticIsotropicMaterialTakesItsConstants()
        {
            StructMaterialElasticIso material = Single<StructMaterialElasticIso>(new seldaFenCreateEIMaterial(), "S355", "Structural steel", 2.1E11, 0.3, 78500.0, 1.2E-5);
            // The constants come out in input order: elastic modulus, ν, ρ and α.
            Assert.Equal(new[] { 2.1E11, 0.3, 78500, 1.2E-5 }, new[] { material.ElasticModulus, material.ν, material.ρ, material.α });
            Assert.Equal("Structural steel", material.Description);
        }

        [Fact]
        public void ReferencedMaterialIsWrittenByNameOnly()
        {
            StructMaterial material = Single<StructMaterial>(new seldaFenReferIsoMaterial(), "C30/37");
            StringWriter writer = new StringWriter();
            new ModelWriter(StructureAnalysisModel.ModelUnits.kN_m_t_s_C).WriteMaterial(writer, material);
            Assert.Contains("C30/37", writer.ToString());
            // A referenced material is written by name alone and leaves out this string-table
            // entry.
            Assert.DoesNotContain(StringTable.ppk(17656), writer.ToString());
        }

        [Fact]
        public void RigidLinkAssignmentReachesTheFile()
        {
            Setup s = new Setup();
            StructConstraint link = new StructConstraint() { Name = "Diaphragm" };
            seldaFenAssignRigidLink assign = new seldaFenAssignRigidLink();
            Solve(assign, s.Case, link, s.Node);
            // The case's Diaphragm set lists the node by its index.
            Assert.Contains("ggSet Type = Diaphragm, Node_" + s.Node.Index + ";", Report(s.Model));
            KeptAfterTheNextClear(assign, () => s.Case.NodesByConstraint[link], s.Node, new seldaFenAssignRigidLink(), s.Case, link, s.Node);
        }

        [Fact]
        public void SurfaceMaterialAssignmentReachesTheFile()
        {
            Setup s = new Setup();
            // Constants this test does not use are passed as NaN.
            StructMaterial material = new StructMaterialElasticIso(1, "C30/37", 3.3E10, 0.2, double.NaN, 25000, double.NaN, double.NaN);
            seldaFenAssignSurfaceMaterial assign = new seldaFenAssignSurfaceMaterial();
            Solve(assign, s.Case, material, s.Face);
            string text = Report(s.Model);
            Assert.Contains("C30/37", text);
            // The face appears in the file through its Reference.
            Assert.Contains(", " + s.Face.Reference + ";", text);
            Assert.Contains(s.Face, s.Case.SurfacesByMaterial[material]);
            KeptAfterTheNextClear(assign, () => s.Case.SurfacesByMaterial[material], s.Face, new seldaFenAssignSurfaceMaterial(), s.Case, material, s.Face);
        }

        [Fact]
        public void SurfaceGeometryAssignmentReachesTheFile()
        {
            Setup s = new Setup();
            LorvilorGeometrySurface geometry = new LorvilorGeometrySurface("Slab 250", 0.25);
            seldaFenAssignSurfaceGeometry assign = new seldaFenAssignSurfaceGeometry();
            Solve(assign, s.Case, geometry, s.Face);
            string text = Report(s.Model);
            // The case's only surface geometry is written as type GeometrySurface1.
            Assert.Contains("ggSet Type = GeometrySurface1, " + s.Face.Reference + ";", text);
            KeptAfterTheNextClear(assign, () => s.Case.SurfaceMembersByGeometry[geometry], s.Face, new seldaFenAssignSurfaceGeometry(), s.Case, geometry, s.Face);
        }

        [Fact]
        public void PointSupportAssignmentReachesTheFile()
        {
            Setup s = new Setup();
            LorvilorNodeSupport support = new LorvilorNodeSupport("Pin", new StructNodeRestraint(true, true, true, false, false, false), null);
            seldaFenAssignPointSupport assign = new seldaFenAssignPointSupport();
            Solve(assign, s.Case, support, s.Node);
            string text = Report(s.Model);
            // Restraint flags (true, true, true, false, false, false) print as RRRFFF.
            Assert.Contains("Title = \"Pin\" Fixity = RRRFFF;", text);
            Assert.Contains("ggSet Type = Support1, Node_" + s.Node.Index + ";", text);
            KeptAfterTheNextClear(assign, () => s.Case.NodesByLoadGroup[support], s.Node, new seldaFenAssignPointSupport(), s.Case, support, s.Node);
        }

        [Fact]
        public void LineMaterialAssignmentReachesTheFile()
        {
            Setup s = new Setup();
            StructMaterial material = new StructMaterialElasticIso(1, "S275", 2.1E11, 0.3, double.NaN, 78500, double.NaN, double.NaN);
            seldaFenAssignLineMaterial assign = new seldaFenAssignLineMaterial();
            Solve(assign, s.Case, material, s.Line);
            string text = Report(s.Model);
            Assert.Contains("S275", text);
            Assert.Contains(", " + s.Line.Reference + ";", text);
            KeptAfterTheNextClear(assign, () => s.Case.MemberLinesByMaterial[material], s.Line, new seldaFenAssignLineMaterial(), s.Case, material, s.Line);
        }

        [Fact]
        public void LineGeometryAssignmentReachesTheFile()
        {
            Setup s = new Setup();
            LorvilorGeometryLine geometry = new LorvilorGeometryLine("HEB 200", null);
            seldaFenAssignLineGeometry assign = new seldaFenAssignLineGeometry();
            Solve(assign, s.Case, geometry, s.Line);
            string text = Report(s.Model);
            Assert.Contains("Title = \"HEB 200\"", text);
            Assert.Contains("ggSet Type = GeometryLine1, " + s.Line.Reference + ";", text);
            KeptAfterTheNextClear(assign, () => s.Case.LineMembersByGeometry[geometry], s.Line, new seldaFenAssignLineGeometry(), s.Case, geometry, s.Line);
        }

        [Fact]
        public void LocalCoordsAssignmentReachesTheFile()
        {
            Setup s = new Setup();
            LorvilorLocalCoordinateSystem coords = new LorvilorLocalCoordinateSystem(Plane.WorldYZ) { Name = "Wall" };
            seldaFenAssignLocalCoords assign = new seldaFenAssignLocalCoords();
            Solve(assign, s.Case, coords, s.Node);
            string text = Report(s.Model);
            // Plane.WorldYZ writes X axis (0,1,0) and Y axis (0,0,1) at the origin.
            Assert.Contains("Title = \"Wall\" Origin = 0 0 0 XAxis = 0 1 0 YAxis = 0 0 1;", text);
            Assert.Contains("ggSet Type = LocalCoords1, Node_" + s.Node.Index + ";", text);
            KeptAfterTheNextClear(assign, () => s.Case.NodesByLocalCoords[coords], s.Node, new seldaFenAssignLocalCoords(), s.Case, coords, s.Node);
        }

        [Fact]
        public void ResolvingDropsTheEarlierAssignment()
        {
            Setup s = new Setup();
            // A second node at the face's far corner.
            StructNode other = s.Model.AnalysisModel.FindOrAddNode(new Point3d(4, 3, 0));
            LorvilorNodeSupport support = new LorvilorNodeSupport("Pin", null, null);
            seldaFenAssignPointSupport component = new seldaFenAssignPointSupport();
            Solve(component, s.Case, support, s.Node);
            // Solving the same component again with another node replaces its earlier assignment,
            // so only the new node remains.
            Solve(component, s.Case, support, other);
            Assert.Equal(new[] { other }, s.Case.NodesByLoadGroup[support]);
        }
    }
}
