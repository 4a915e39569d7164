using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Rhino.Geometry;
using Xunit;
using ZenviNia.Ifc;

namespace ZenviNia.Tests
{
	public class IfcTests
	{
		static string DataSection(DatabaseIfc db)
		{
			string text = db.ToSTEP("model.ifc");
			return text.Substring(text.IndexOf("DATA;"));
		}

		[Fact]
		public void StructuralModelWrittenToStepReadsBackTheSameEntitiesAndValues()
		{
			DatabaseIfc db = new DatabaseIfc(false, ModelView.Ifc4NotAssigned);
			IfcProject project = new IfcProject(db, "Bridge 'A' \u00e9", IfcUnitAssignment.Length.Millimetre);
			IfcStructuralAnalysisModel sam = new IfcStructuralAnalysisModel(project, "Analysis", IfcAnalysisModelTypeEnum.LOADING_3D);

			IfcBoundaryNodeCondition fixity = new IfcBoundaryNodeCondition(db) { Name = "Pin" };
			fixity.TranslationalStiffnessX = new IfcTranslationalStiffnessSelect(true);
			fixity.TranslationalStiffnessZ = new IfcTranslationalStiffnessSelect(new IfcLinearStiffnessMeasure(2500.5));
			Guid nodeGuid = Guid.NewGuid();
			IfcStructuralPointConnection n1 = new IfcStructuralPointConnection(sam, new IfcVertexPoint(db, new Point3d(0, 0, 0), new List<int>()), 1, new List<int>()) { Guid = nodeGuid, Name = "N1", Description = "1", AppliedCondition = fixity };
			IfcStructuralPointConnection n2 = new IfcStructuralPointConnection(sam, new IfcVertexPoint(db, new Point3d(6000, 0, 1500.25), new List<int>()), 2, new List<int>()) { Name = "N2", Description = "2" };

			IfcIShapeProfileDef profile = new IfcIShapeProfileDef(db, "UB 305x165x40", 303.4, 165, 6, 10.2, 8.9);
			new Pset_ProfileMechanical(profile) { CrossSectionArea = 5130, MomentOfInertiaY = 8.5e7 };
			IfcMaterial steel = new IfcMaterial(db, "S355") { Category = "steel" };
			IfcMaterialProfile materialProfile = new IfcMaterialProfile(db) { Name = "B1", Material = steel, Profile = profile };
			IfcStructuralCurveMember beam = new IfcStructuralCurveMember(sam, n1, new IfcStructuralCurveMember.ExtremityAttributes(), n2,
				new IfcStructuralCurveMember.ExtremityAttributes() { Eccentricity = Tuple.Create(0.0, 0.0, 150.0) }, materialProfile, Vector3d.ZAxis, 7)
			{ Name = "Beam 7", PredefinedType = IfcStructuralCurveMemberTypeEnum.PIN_JOINED_MEMBER };

			IfcStructuralLoadCase loadCase = new IfcStructuralLoadCase(sam, "Dead") { ActionType = IfcActionTypeEnum.PERMANENT_G, ActionSource = IfcActionSourceTypeEnum.DEAD_LOAD_G, SelfWeightVector = new Vector3d(0, 0, -1) };
			loadCase.AddPointLoad("P", new List<IfcStructuralPointConnection>() { n2 }, new IfcStructuralLoadSingleForce(db) { Force = new Vector3d(0, 0, -12.5), Moment = new Vector3d(0.25, 0, 0) }, true, new List<int>());
			loadCase.AddLinearLoad("UDL", new List<IfcStructuralCurveMember>() { beam }, new IfcStructuralLoadLinearForce(db) { LinearForce = new Vector3d(0, 0, -3) }, true, false, new List<int>());

			string path = Path.Combine(Path.GetTempPath(), "zenvinia-ifc-" + Guid.NewGuid().ToString("N") + ".ifc");
			try
			{
				Assert.True(db.WriteFile(path));
				string text = File.ReadAllText(path);
				Assert.StartsWith("ISO-10303-21;", text);
				Assert.Contains("#" + beam.StepId + "=IFCSTRUCTURALCURVEMEMBER(", text);

				DatabaseIfc read = new DatabaseIfc(path);
				Assert.Equal(db.OfType<BaseClassIfc>().Count(), read.OfType<BaseClassIfc>().Count());
				Assert.Equal(DataSection(db), DataSection(read));

				IfcProject p2 = read.Context as IfcProject;
				Assert.Equal("Bridge 'A' \u00e9", p2.Name);
				Assert.Equal(0.001, read.ScaleSI, 9);

				IfcStructuralAnalysisModel sam2 = read.OfType<IfcStructuralAnalysisModel>().Single();
				List<IfcStructuralPointConnection> nodes = read.OfType<IfcStructuralPointConnection>().ToList();
				Assert.Equal(2, nodes.Count);
				IfcStructuralPointConnection r1 = nodes.Single(x => x.Name == "N1"), r2 = nodes.Single(x => x.Name == "N2");
				Assert.Equal(nodeGuid, r1.Guid);
				Assert.Equal(1, r1.ID);
				Assert.Equal(new Point3d(6000, 0, 1500.25), r2.Vertex.VertexGeometry.Location);
				IfcBoundaryNodeCondition bc = (IfcBoundaryNodeCondition)r1.AppliedCondition;
				Assert.Equal("Pin", bc.Name);
				Assert.True(bc.TranslationalStiffnessX.Rigid);
				Assert.Null(bc.TranslationalStiffnessY);
				Assert.Equal(2500.5, bc.TranslationalStiffnessZ.Stiffness);
				Assert.Same(r1.ObjectPlacement, sam2.SharedPlacement);

				IfcStructuralCurveMember b2 = read.OfType<IfcStructuralCurveMember>().Single();
				Assert.Equal(IfcStructuralCurveMemberTypeEnum.PIN_JOINED_MEMBER, b2.PredefinedType);
				Assert.Equal(Vector3d.ZAxis, b2.Axis.Vector);
				Assert.Equal(new[] { r1, r2 }, b2.Connections.ToArray());
				IfcMaterialProfile mp = (IfcMaterialProfile)b2.MaterialSelect;
				Assert.Equal("S355", mp.Material.Name);
				IfcIShapeProfileDef prof = (IfcIShapeProfileDef)mp.Profile;
				Assert.Equal("UB 305x165x40", prof.Name);
				Assert.Equal(303.4, prof.mOverallDepth);
				Assert.Equal(8.9, prof.mFilletRadius);
				Assert.True(double.IsNaN(prof.mFlangeEdgeRadius));
				Assert.Equal(5130, ((IfcAreaMeasure)((IfcPropertySingleValue)prof.HasProperties.Single()["CrossSectionArea"]).NominalValue).Measure);

				IfcStructuralLoadCase lc = (IfcStructuralLoadCase)sam2.LoadedBy.Single();
				Assert.Equal("Dead", lc.Name);
				Assert.Equal(IfcActionTypeEnum.PERMANENT_G, lc.ActionType);
				Assert.Equal(new Vector3d(0, 0, -1), lc.SelfWeightVector);
				IfcStructuralPointAction pa = lc.Activities.OfType<IfcStructuralPointAction>().Single();
				Assert.Same(r2, pa.mAssignedToStructuralItem);
				Assert.Equal(new Vector3d(0, 0, -12.5), ((IfcStructuralLoadSingleForce)pa.AppliedLoad).Force);
				Assert.Equal(new Vector3d(0.25, 0, 0), ((IfcStructuralLoadSingleForce)pa.AppliedLoad).Moment);
				IfcStructuralCurveAction ca = lc.Activities.OfType<IfcStructuralCurveAction>().Single();
				Assert.Same(b2, ca.mAssignedToStructuralItem);
				Assert.Equal(IfcGlobalOrLocalEnum.GLOBAL_COORDS, ca.GlobalOrLocal);
				Assert.True(double.IsNaN(((IfcStructuralLoadLinearForce)ca.AppliedLoad).mLinearMomentX));
				Assert.Equal(new Vector3d(0, 0, -3), ((IfcStructuralLoadLinearForce)ca.AppliedLoad).LinearForce);
			}
			finally
			{
				File.Delete(path);
			}
		}

		[Fact]
		public void ProfileLineParsesOnItsOwn()
		{
			IfcRectangleHollowProfileDef p = ParserIfc.isj("#12= IFCRECTANGLEHOLLOWPROFILEDEF(.AREA.,'SHS 100x5',$,100.,100.,5.,$,7.5)", ReleaseVersion.IFC2x3, null) as IfcRectangleHollowProfileDef;
			Assert.Equal("SHS 100x5", p.Name);
			Assert.Equal(12, p.StepId);
			Assert.Equal(5, p.mWallThickness);
			Assert.True(double.IsNaN(p.mInnerFilletRadius));
			Assert.Equal(7.5, p.mOuterFilletRadius);
			Assert.Null(ParserIfc.isj("#3=IFCNOTANENTITY(1.)", ReleaseVersion.IFC4, null));
		}

		[Fact]
		public void ProfileJsonWrittenAndParsedGivesTheSameProfile()
		{
			DatabaseIfc db = new DatabaseIfc(false, ModelView.Ifc4NotAssigned);
			IfcIShapeProfileDef profile = new IfcIShapeProfileDef(db, "IPE 200", 200, 100, 5.6, 8.5, 12);
			string json = profile.getJson(null, new BaseClassIfc.SetJsonOptions()).ToString();
			IfcIShapeProfileDef back = new DatabaseIfc(false, ModelView.Ifc4NotAssigned).ParseJsonObject<IfcProfileDef>(Newtonsoft.Json.Linq.JObject.Parse(json)) as IfcIShapeProfileDef;
			Assert.Equal("IPE 200", back.Name);
			Assert.Equal(5.6, back.mWebThickness);
			Assert.True(double.IsNaN(back.mFlangeSlope));
		}
	}
}
