/*
 * Tests for the IFC side: a structural analysis model is built in a DatabaseIfc, written to a STEP
 * file, read back and compared, and sections are parsed from a STEP profile line, from a profile's
 * IFC JSON and from a profile's property set. The round trip compares the whole DATA text of both
 * databases first, then picks out single entities to check typed values and that references
 * resolve. The last test runs under a comma-decimal culture to show a profile property value is
 * taken as a number and not through culture-dependent text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Rhino.Geometry;
using Xunit;
using ZenviNia.Ifc;
using ZenviNia.Structure.Props;

namespace ZenviNia.Tests
{
	public class IfcTests
	{
		/// <summary>
		/// Cuts the STEP text at the first "DATA;", so only the entity records are compared and the
		/// header before them is left out; if the marker were missing, IndexOf gives -1 and
		/// Substring throws.
		/// </summary>
		static string DataSection(DatabaseIfc db)
		{
			string text = db.ToSTEP("model.ifc");
			return text.Substring(text.IndexOf("DATA;"));
		}

		[Fact]
		public void StructuralModelWrittenToStepReadsBackTheSameEntitiesAndValues()
		{
			DatabaseIfc db = new DatabaseIfc(false, ModelView.Ifc4NotAssigned);
			// The project name holds single quotes and a non-ASCII letter, so the DATA comparison
			// also covers how such text is written and read back.
			IfcProject project = new IfcProject(db, "Bridge 'A' \u00e9", IfcUnitAssignment.Length.Millimetre);
			IfcStructuralAnalysisModel sam = new IfcStructuralAnalysisModel(project, "Analysis", IfcAnalysisModelTypeEnum.LOADING_3D);

			IfcBoundaryNodeCondition fixity = new IfcBoundaryNodeCondition(db) { Name = "Pin" };
			fixity.TranslationalStiffnessX = new IfcTranslationalStiffnessSelect(true);
			fixity.TranslationalStiffnessZ = new IfcTranslationalStiffnessSelect(new IfcLinearStiffnessMeasure(2500.5));
			Guid nodeGuid = Guid.NewGuid();
			// The vertex lists are empty and n1 is given an explicit Guid, so its Guid must read
			// back unchanged for the DATA sections to match.
			IfcStructuralPointConnection n1 = new IfcStructuralPointConnection(sam, new IfcVertexPoint(db, new Point3d(0, 0, 0), new List<int>()), 1, new List<int>()) { Guid = nodeGuid, Name = "N1", Description = "1", AppliedCondition = fixity };
			IfcStructuralPointConnection n2 = new IfcStructuralPointConnection(sam, new IfcVertexPoint(db, new Point3d(6000, 0, 1500.25), new List<int>()), 2, new List<int>()) { Name = "N2", Description = "2" };

			IfcIShapeProfileDef profile = new IfcIShapeProfileDef(db, "UB 305x165x40", 303.4, 165, 6, 10.2, 8.9);
			new Pset_ProfileMechanical(profile) { CrossSectionArea = 5130, MomentOfInertiaY = 8.5e7 };
			IfcMaterial steel = new IfcMaterial(db, "S355") { Category = "steel" };
			IfcMaterialProfile materialProfile = new IfcMaterialProfile(db) { Name = "B1", Material = steel, Profile = profile };
			// The end extremity carries an eccentricity of 150 along z while the start takes the
			// defaults, so both forms of extremity are written.
			IfcStructuralCurveMember beam = new IfcStructuralCurveMember(sam, n1, new IfcStructuralCurveMember.ExtremityAttributes(), n2,
				new IfcStructuralCurveMember.ExtremityAttributes() { Eccentricity = Tuple.Create(0.0, 0.0, 150.0) }, materialProfile, Vector3d.ZAxis, 7)
			{ Name = "Beam 7", PredefinedType = IfcStructuralCurveMemberTypeEnum.PIN_JOINED_MEMBER };

			IfcStructuralLoadCase loadCase = new IfcStructuralLoadCase(sam, "Dead") { ActionType = IfcActionTypeEnum.PERMANENT_G, ActionSource = IfcActionSourceTypeEnum.DEAD_LOAD_G, SelfWeightVector = new Vector3d(0, 0, -1) };
			loadCase.AddPointLoad("P", new List<IfcStructuralPointConnection>() { n2 }, new IfcStructuralLoadSingleForce(db) { Force = new Vector3d(0, 0, -12.5), Moment = new Vector3d(0.25, 0, 0) }, true, new List<int>());

			// The "N" format gives 32 hex digits without hyphens, so parallel runs never share a
			// file.
			string path = Path.Combine(Path.GetTempPath(), "zenvinia-ifc-" + Guid.NewGuid().ToString("N") + ".ifc");
			try
			{
				// The finally block deletes the file even when an assertion below fails.
				Assert.True(db.WriteFile(path));
				string text = File.ReadAllText(path);
				Assert.StartsWith("ISO-10303-21;", text);
				// The StepId the writer assigned to the beam must appear as a record id in the
				// file.
				Assert.Contains("#" + beam.StepId + "=IFCSTRUCTURALCURVEMEMBER(", text);

				DatabaseIfc read = new DatabaseIfc(path);
				// Every attribute is written from what the entity holds, so a read that lost a value or a
				// reference would write a different DATA section.
				Assert.Equal(DataSection(db), DataSection(read));
				// Single throws unless exactly one node is named N2, so it also checks nodes are
				// not duplicated on read.
				IfcStructuralPointConnection r2 = read.OfType<IfcStructuralPointConnection>().Single(x => x.Name == "N2");
				Assert.Equal(new Point3d(6000, 0, 1500.25), r2.Vertex.VertexGeometry.Location);
				Assert.Equal(2500.5, ((IfcBoundaryNodeCondition)read.OfType<IfcStructuralPointConnection>().Single(x => x.Name == "N1").AppliedCondition).TranslationalStiffnessZ.Stiffness);
				IfcStructuralCurveMember b2 = read.OfType<IfcStructuralCurveMember>().Single();
				// Each cast fails if the material or profile reads back as another type, so this
				// checks types as well as the 303.4 depth.
				Assert.Equal(303.4, ((IfcIShapeProfileDef)((IfcMaterialProfile)b2.MaterialSelect).Profile).mOverallDepth);
				IfcStructuralPointAction pa = read.OfType<IfcStructuralLoadCase>().Single().Members.OfType<IfcStructuralPointAction>().Single();
				// Same compares references: the action read back must point at the node object the
				// reader built, not a copy.
				Assert.Same(r2, pa.mAssignedToStructuralItem);
				Assert.Equal(new Vector3d(0, 0, -12.5), ((IfcStructuralLoadSingleForce)pa.AppliedLoad).Force);
			}
			finally
			{
				File.Delete(path);
			}
		}

		[Fact]
		public void SectionReadFromAStepProfileLine()
		{
			// The web thickness 5 from the line comes back multiplied by mScaleFromCAD, compared
			// to 9 decimals.
			StructRHSProperties p = Assert.IsType<StructRHSProperties>(StructBaseProperties.Parse("#12= IFCRECTANGLEHOLLOWPROFILEDEF(.AREA.,'SHS 100x5',$,100.,100.,5.,$,7.5)"));
			Assert.Equal("SHS 100x5", p.Title);
			Assert.Equal(5 * SolviFen.SolviFen.mScaleFromCAD, p.tw, 9);
			// A profile of no shape the section knows, and not in the catalogue, gives no section.
			Assert.Null(StructBaseProperties.Parse("#13= IFCPROFILEDEF(.AREA.,'Special')"));
		}

		[Fact]
		public void SectionReadFromAnIfcJsonProfile()
		{
			IfcIShapeProfileDef profile = new IfcIShapeProfileDef(new DatabaseIfc(false, ModelView.Ifc4NotAssigned), "IPE 200", 200, 100, 5.6, 8.5, 12);
			// The JSON of an I-shape with web 5.6 gives an I-section whose tw is 5.6 times
			// mScaleFromCAD.
			StructIProperties i = Assert.IsType<StructIProperties>(StructBaseProperties.Parse(profile.getJson(null, new BaseClassIfc.SetJsonOptions()).ToString()));
			Assert.Equal("IPE 200", i.Title);
			Assert.Equal(5.6 * SolviFen.SolviFen.mScaleFromCAD, i.tw, 9);
			// An outline that gives no curve, of a name not in the catalogue, gives no section.
			DatabaseIfc db = new DatabaseIfc(false, ModelView.Ifc4NotAssigned);
			// The outer curve is an empty composite curve, so the outline describes no shape.
			IfcArbitraryClosedProfileDef outline = new IfcArbitraryClosedProfileDef() { Name = "Outline", OuterCurve = new IfcCompositeCurve() };
			db.Add(outline);
			db.Add(outline.OuterCurve);
			Assert.Null(StructBaseProperties.Parse(outline.getJson(null, new BaseClassIfc.SetJsonOptions()).ToString()));
		}

		[Fact]
		public void SectionTakesTheValuesOfItsProfilePropertiesUnderAnyCulture()
		{
			IfcRectangleProfileDef profile = new IfcRectangleProfileDef(new DatabaseIfc(false, ModelView.Ifc4NotAssigned), "Plate", 400, 20);
			// The only source of the area here is the "Area" property of 0.0123 attached to the
			// profile.
			new IfcProfileProperties(StringTable.Get(31095), profile).mProperties.Add(new IfcPropertySingleValue(profile.Database, "Area", new IfcAreaMeasure(0.0123)));
			ZenviNia.Structure.StructureAnalysisModel model = new ZenviNia.Structure.StructureAnalysisModel(0.001);
			// Under de-DE 0.0123 would be written "0,0123", yet the section's A is still 0.0123,
			// so the value is not read through culture text.
			Assert.Equal(0.0123, GhDocumentTest.UnderCulture("de-DE", () => model.AnalysisModel.GetOrAddSection(null, profile, null, Guid.Empty)).BaseProperties.A, 9);
		}
	}
}
