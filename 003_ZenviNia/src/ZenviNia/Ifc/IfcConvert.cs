using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using ZenviNia.Structure;
using ZenviNia.Structure.Elements;
using ZenviNia.Structure.Lorvilor;
using ZenviNia.Structure.Props;

namespace ZenviNia.Ifc
{
	// Reading an IFC structural analysis model into the plug-in's analysis model.
	public partial class IfcProject
	{
		// Nodes from the point connections (in SI units), curve elements with their sections from
		// the curve members, and area elements from the surface members of the chosen analysis model.
		public void extractStructureAnalysis(StructureAnalysisModel model, IfcStructuralAnalysisModel.ConvertFromIfcOptions options)
		{
			IfcStructuralAnalysisModel sam = mDatabase.OfType<IfcStructuralAnalysisModel>().Skip(Math.Max(0, options.ModelIndex - 1)).FirstOrDefault();
			if (sam == null)
				return;
			StructureModelBuilder builder = model.AnalysisModel;
			double scale = mDatabase.ScaleSI;
			Dictionary<IfcStructuralPointConnection, StructNode> nodes = new Dictionary<IfcStructuralPointConnection, StructNode>();
			if (options.Filter.PointConnections || options.Filter.CurveMembers)
				foreach (IfcStructuralPointConnection c in sam.Items<IfcStructuralPointConnection>())
				{
					IfcVertexPoint v = c.Vertex;
					if (v?.VertexGeometry != null)
						nodes[c] = builder.FindOrAddNode(scale * v.VertexGeometry.Location);
				}
			// The curve members also go to the analysis-program file as lines, each section's line
			// geometry assigned to its lines in one analysis case named after the IFC model.
			ExportableAnalysisCase analysisCase = new ExportableAnalysisCase(sam.Name ?? "Analysis");
			Dictionary<StructPropSec, LorvilorGeometryLine> geometries = new Dictionary<StructPropSec, LorvilorGeometryLine>();
			if (options.Filter.CurveMembers)
				foreach (IfcStructuralCurveMember m in sam.Items<IfcStructuralCurveMember>())
				{
					List<StructNode> ends = m.Connections.Where(nodes.ContainsKey).Select(x => nodes[x]).ToList();
					if (ends.Count != 2)
						continue;
					IfcMaterialProfile mp = m.MaterialSelect as IfcMaterialProfile;
					// A material not yet read into the model leaves the section on the default material.
					IfcMaterial material = mp?.Material ?? m.Material;
					StructPropSec section = builder.GetOrAddSection(mp?.Name, mp?.Profile, material?.mStructMaterial == null ? null : material, Guid.Empty);
					StructElem element = new StructElem(builder.Elements.NextFreeId(1), section.Index, new int[] { ends[0].Index, ends[1].Index }) { Guid = m.Guid };
					builder.AddElement(element);
					if (!geometries.ContainsKey(section))
						geometries[section] = new LorvilorGeometryLine(section.Name, section.BaseProperties);
					EdgeLine line = new EdgeLine(element.Index, new LineCurve(ends[0].RawPoint, ends[1].RawPoint), ends[0], ends[1]);
					new LineMemberRelation(analysisCase, geometries[section], line);
				}
			if (geometries.Count > 0)
				model.exportables.Add(analysisCase);
			if (options.Filter.SurfaceMembers)
			{
				int iCase = 1;
				foreach (IfcStructuralSurfaceMember s in sam.Items<IfcStructuralSurfaceMember>())
					s.TryBuildStructuralFaces(model, options, ref iCase);
			}
		}
	}
}
