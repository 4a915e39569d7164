/*
 * Turns Rhino Brep geometry into analysis areas and edge lines, and writes them and their load
 * cases as text commands. CreateFaces copies a Brep, maps its vertices to model nodes and builds
 * one AnalysisFace per face. All faces share one dictionary keyed by Brep edge index, so an edge
 * between two faces becomes a single EdgeLine whose Faces set holds both. A face counts as flat
 * when its boundary lines rebuild it; otherwise it is exported as a full spline surface with trim
 * curves. WriteFaceData and WriteMember set the Reference strings that WriteLoads prints, so they
 * must run before the loads are written.
 */
using ZenviNia.Structure;
using ZenviNia.Structure.Lorvilor;
using ZenviNia.Structure.StructLoads;
using ZenviNia.Geometry;
using Rhino.Geometry;
using Rhino.Geometry.Collections;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

/// <summary>
/// A structural area built from one Brep face. Its constructor registers it in the model's area
/// list and links it to the EdgeLine of each usable boundary edge.
/// </summary>
internal class AnalysisFace : StructArea
{
  /// <summary>
  /// Surface property set from outside. When present, WriteFaceData writes it and assigns its
  /// material to this area.
  /// </summary>
  internal LorvilorMeshSurface mesh;
  /// <summary>
  /// Edge lines in loop order, one entry per usable trim. The flatness test and ToString read it.
  /// </summary>
  private List<EdgeLine> LineSegments = new List<EdgeLine>();
  /// <summary>
  /// The same edge lines keyed by Brep edge index, so each edge appears once. It feeds the flat
  /// attachment list, the trim lookup and Detach.
  /// </summary>
  private Dictionary<int, EdgeLine> dictionaryEdges = new Dictionary<int, EdgeLine>();
  private BrepFace brepface;
  /// <summary>
  /// True when the boundary lines alone rebuild the face. It stays false for faces with several
  /// loops, more than four edge lines, or an edge surface that could not be built.
  /// </summary>
  private bool bFlat;
  /// <summary>
  /// Writes the area in one of two forms: lines attached to its edge lines when flat, or an
  /// explicit spline surface with its outer trim loop. The mesh and material data follow. It sets
  /// Reference, which load export relies on.
  /// </summary>
  internal void WriteFaceData(TextWriter writer, double unitScale, ModelWriter modelWriter)
  {
    List<Tuple<int, int>> newEdges = new List<Tuple<int, int>>();
    writer.WriteLine("LINE");
    writer.WriteLine("	ITEMS 1 14 MIXED 7 7 1 0 1 1 0 0 0 ALL " + Index.ToString());
    Reference = "LINE" + Index.ToString();
    if (bFlat)
    {
      writer.WriteLine("	ATTACHMENT 2");


      foreach (EdgeLine line in dictionaryEdges.Values)
      {
        writer.WriteLine("		LINE " + line.Index.ToString());
      }
      writer.WriteLine("	END ATTACHMENT");
      writer.WriteLine("	NAME \"\"");
      writer.WriteLine("	RELEASES START TRANSLATION 4 2 1 3 4");
      writer.WriteLine("	RELEASES START ROTATION 3 4 5");
      writer.WriteLine("	RELEASES END TRANSLATION 4 2 1 3 4");
      writer.WriteLine("	SURFACE " + Reference + " XSECTION 1 ");
      writer.WriteLine("	MESH REGULAR TRANSFINITE " + Reference + " " + Index.ToString() + " NONE 2 0 NONE");
    }
    else
    {
      // Uses the face's underlying untrimmed surface; the outer-loop curves written after it carry
      // the trimming.
      NurbsSurface nCurve = brepface.Brep.Surfaces[brepface.SurfaceIndex].ToNurbsSurface();
      writer.WriteLine("	SPLINE SURFACE");
      writer.WriteLine("		PU " + nCurve.Degree(0).ToString() + " DEGREE");
      writer.WriteLine("		PV " + nCurve.Degree(1).ToString() + " DEGREE");
      NurbsSurfaceKnotList knotListU = nCurve.KnotsU;
      for (int i = 0; i < knotListU.Count; ++i)
      {
        double dKnot = knotListU[i];
        int mult = knotListU.KnotMultiplicity(i);
        // The knot list has one fewer entry at each end than the full vector, so the first and
        // last distinct knots get one extra. Example: knots 0,0,0,1,1,1 for a cubic write 0 with
        // multiplicity 4 and 1 with multiplicity 4; an interior 0.5 of multiplicity 1 stays 1.
        bool distinctlast = i == 0 || i + mult == knotListU.Count;
        int multiplicity = mult + (distinctlast ? 1 : 0);
        writer.WriteLine("		PU " + dKnot.ToString(ZenviNia.ggBasic.niDOT) + " MULTIPLICITY " + multiplicity.ToString());
        // Jumps over repeated copies so each distinct value is written once; the loop's ++i then
        // lands on the next distinct knot.
        i += mult - 1; // skip to last multiple
      }
      knotListU = nCurve.KnotsV;
      for (int i = 0; i < knotListU.Count; ++i)
      {
        double dKnot = knotListU[i];
        int mult = knotListU.KnotMultiplicity(i);
        bool distinctlast = i == 0 || i + mult == knotListU.Count;
        int multiplicity = mult + (distinctlast ? 1 : 0);
        writer.WriteLine("		PV " + dKnot.ToString(ZenviNia.ggBasic.niDOT) + " MULTIPLICITY " + multiplicity.ToString());
        i += mult - 1; // skip to last multiple
      }

      NurbsSurfacePointList cv = nCurve.Points;
      int ni = cv.CountU;
      int nj = cv.CountV;
      writer.WriteLine("		CONTROL POINTS " + ni.ToString() + " " + nj.ToString());
      for (int i = 0; i < ni; ++i)
      {
        for (int j = 0; j < nj; ++j)
        {
          ControlPoint point = cv.GetControlPoint(i, j);
          Point3d loc = point.Location * unitScale;
          writer.WriteLine("			POINT " + i.ToString() + " " + j.ToString() + " " + loc.X.ToString(ZenviNia.ggBasic.niDOT) + " " + loc.Y.ToString(ZenviNia.ggBasic.niDOT) + " " + loc.Z.ToString(ZenviNia.ggBasic.niDOT));
        }
      }
      writer.WriteLine("	END SPLINE SURFACE");
      // Writes only outer-loop trims whose edge produced a non-null EdgeLine. Inner loops, closed
      // edges and dropped tiny edges get no curve.
      foreach (BrepTrim trim in brepface.OuterLoop.Trims)
      {
        EdgeLine lusasmeshline = null;
        if (trim.Edge != null)
        {
          if (dictionaryEdges.TryGetValue(trim.Edge.EdgeIndex, out lusasmeshline))
          {
            if (lusasmeshline != null)
            {
              writer.WriteLine("LINE");
              writer.WriteLine("		ITEMS 1");
              writer.WriteLine("			CURVE LINE " + lusasmeshline.Index.ToString() + " 1");
              // The trim curve lies in the surface's parameter space, which is why it is written
              // with a scale of 1 rather than unitScale.
              NurbsCurve trimCurve = trim.TrimCurve.ToNurbsCurve();
              bool bReversed = trim.IsReversed();
              // A reversed trim runs against its edge. Flipping the copy makes it follow the edge,
              // and the flag recorded below keeps the original orientation.
              if (bReversed)
              {
                trimCurve.Reverse();
              }
              EdgeLine.WriteNurbsCurve(writer, 1.0, trimCurve);
              writer.WriteLine("		END CURVE");
              newEdges.Add(new Tuple<int, int>(lusasmeshline.Index, bReversed ? 0 : 1));
            }
          }
        }
      }
      writer.WriteLine("	END LOOP");
      writer.WriteLine("BOUNDARY CONDITIONS");
      writer.WriteLine("	SURFACE " + Index.ToString());
      writer.WriteLine("	ITEMS " + Index.ToString() );
      // Each boundary entry repeats the edge line index and ends with the direction flag: 1 for a
      // forward trim, 0 for a reversed one.
      foreach (Tuple<int,int> edge in newEdges)
      {
        writer.WriteLine("		" + edge.Item1.ToString() + " " + edge.Item1.ToString() + " " + edge.Item2.ToString() );
      }
      writer.WriteLine("	END ITEMS");
      writer.WriteLine("END BOUNDARY CONDITIONS");
      writer.WriteLine("MESH");
      writer.WriteLine("	REGULAR");
      writer.WriteLine("");
      writer.WriteLine("	TRANSFINITE " + Reference + " NONE 2 0 NONE " + Index.ToString());
      writer.WriteLine("");
    }
    writer.WriteLine("END MESH");
    writer.WriteLine("");
    writer.WriteLine("GEOMETRY");
    writer.WriteLine("");
    writer.WriteLine("");
    writer.WriteLine("	MATERIAL 1");
    writer.WriteLine("	ADD REF " + Reference);
    // A face without a surface property gets only the default material line.
    if (mesh != null)
    {
      string sMat = modelWriter.WriteMeshSurface(writer, mesh);
      writer.WriteLine("	MATERIAL " + sMat + " REF " + Reference + " THICKNESS 1");
    }
  }

  /// <summary>
  /// Works on a copy so the caller's Brep is left untouched. Shrinking fits each face's surface
  /// closer to its trims before the spline export reads it.
  /// </summary>
  internal static List<AnalysisFace> CreateFaces(Brep brep, StructureAnalysisModel sam)
  {
    Brep newBrep = brep.DuplicateBrep();
    newBrep.Faces.ShrinkFaces();
    newBrep.Standardize();
    return create(newBrep, sam);
  }

  /// <summary>
  /// Maps each vertex through FindOrAddNode, so vertices at one location can end up on the same
  /// node. The shared createdLines dictionary lets later faces reuse the EdgeLine an earlier face
  /// made for the same edge index.
  /// </summary>
  private static List<AnalysisFace> create(Brep brep, StructureAnalysisModel sam)
  {
    Dictionary<int, StructNode> brepnodes = new Dictionary<int, StructNode>();
    foreach (BrepVertex vertex in brep.Vertices)
    {
      StructNode node = sam.AnalysisModel.FindOrAddNode(vertex.Location);
      brepnodes[vertex.VertexIndex] = node;
    }
    Dictionary<int, EdgeLine> createdLines = new Dictionary<int, EdgeLine>();
    List<AnalysisFace> areas = new List<AnalysisFace>();
    foreach (BrepFace face in brep.Faces)
    {
      areas.Add(new AnalysisFace(face, sam, brepnodes, createdLines));
    }
    return areas;
  }
  private AnalysisFace(BrepFace face, StructureAnalysisModel sam, Dictionary<int, StructNode> brepNodes, Dictionary<int, EdgeLine> lines) : base()
  {
    // Claims the next free area id before registering, so Index is already set when the area is
    // added.
    Index = sam.AnalysisModel.Areas.NextFreeId(1);
    bool added = sam.AnalysisModel.Areas.Add(this);

    double dTol = sam.LengthTolerance;
    brepface = face;
    foreach (var loop in face.Loops)
    {
      foreach (var trim in loop.Trims)
      {
        var edge = trim.Edge;
        if(edge != null)
        {
          var vertexbasise = edge.StartVertex;
          var vertexnd = edge.EndVertex;
          // A closed edge, whose start and end are the same vertex (such as a full circle), has no
          // two distinct end nodes and is skipped.
          if (vertexbasise.VertexIndex != vertexnd.VertexIndex)
          {
            EdgeLine line = null;
            // The first face to meet an edge decides its line. The result is stored, including
            // null for ignored edges, so a neighbouring face reuses it without repeating the
            // checks.
            if (!lines.TryGetValue(edge.EdgeIndex, out line))
            {
              StructNode nodeS = brepNodes[vertexbasise.VertexIndex];
              StructNode nodeE = brepNodes[vertexnd.VertexIndex];
              // Here two distinct vertices were merged onto one node. An edge shorter than the
              // length tolerance is dropped; a longer one contradicts the node merge, and
              // construction throws.
              if (nodeS.Index == nodeE.Index)
              {
                line = null;
                // might be a tiny line - ignore this.
                if (edge.GetLength() < dTol)
                {
                  line = null;
                }
                else
                {
                  throw new System.Exception("Inconsistent data!");
                }
              }
              else
              {
                Curve crv = edge.EdgeCurve;
                // Before creating a line, looks for one already at the start node that ends at the
                // end node and overlaps this edge within tolerance. Reusing it keeps geometry that
                // meets existing members from duplicating them.
                foreach (EdgeLine li in nodeS.elements)
                {
                  if (li.GetOtherNode(nodeS.Index) == nodeE.Index && CurveUtilities.Overlaps(crv, li.CentLine, dTol, true))
                  {
                    line = li;
                    break;
                  }
                }
                if (line == null)
                {
                  int lineid = sam.AnalysisModel.Lines.NextFreeId(1);
                  Curve clone = null;
                  // A near-straight edge becomes a straight segment between the node points, so
                  // its ends coincide exactly with its nodes. Any other edge is kept as a NURBS
                  // copy.
                  if (CurveUtilities.IsLinear(crv, 1e-7))
                  {
                    clone = new LineCurve(nodeS.RawPoint, nodeE.RawPoint);
                  }
                  else
                  {
                    clone = crv.ToNurbsCurve();
                  }
                  // The EdgeLine constructor adds itself to the model's line list.
                  line = new EdgeLine(lineid, clone, nodeS, nodeE);
                }
              }
              lines[edge.EdgeIndex] = line;
            }
            // A dropped edge (null line) adds nothing to this face.
            if (line != null)
            {
              LineSegments.Add(line);
              dictionaryEdges[edge.EdgeIndex] = line;
              line.Faces.Add(this);
            }
          }
        }
      }
    }
    // Tests flatness only for single-loop faces with at most four edge lines, as many curves as an
    // edge surface is built from. Bilinear or planar faces are flat at once.
    if (face.Loops.Count == 1 && LineSegments.Count <= 4)
    {
      Surface brepsurface = face.Brep.Surfaces[face.SurfaceIndex];
      int degU = brepsurface.Degree(0);
      int degV = brepsurface.Degree(1);
      if ((degU == 1 && degV == 1) || face.IsPlanar(dTol))
      {
        bFlat = true;
        return;
      }
      // need to check if the surface is flat through it.
      bool bMagicPoints = false;
      // Builds a surface from the boundary curves alone and compares its interior control points
      // with the real face. If each lies within tolerance of the face, the edges rebuild it and it
      // is treated as flat.
      Brep newBrep = Brep.CreateEdgeSurface(LineSegments.ConvertAll(x => x.BaseCurve));
      // If the edge surface cannot be built or has more than one face, bFlat keeps its default
      // false.
      if(newBrep != null)
      {
        if (newBrep.Faces.Count == 1)
        {
          NurbsSurface nurbssurface = newBrep.Faces[0].ToNurbsSurface();
          // Tests only interior control points, index 1 to Count-2 in each direction. A surface
          // with no interior points, such as a 2 by 2 grid, passes and is marked flat.
          for (int u = 1; u + 1 < nurbssurface.Points.CountU; ++u)
          {
            if (bMagicPoints)
            {
              break;
            }
            for (int v = 1; v + 1 < nurbssurface.Points.CountV; ++v)
            {
              Point3d point = nurbssurface.Points.GetControlPoint(u, v).Location;
              double cu;
              double cv;
              // Projects the control point onto the edge surface, then that surface point onto the
              // face. A distance above tolerance, or a failed projection, marks the face as
              // curved.
              if (nurbssurface.ClosestPoint(point, out cu, out cv))
              {
                Point3d closestPoint = nurbssurface.PointAt(cu, cv);
                double cuD;
                double cvD;
                face.ClosestPoint(closestPoint, out cuD, out cvD);
                Point3d pointOnSurface = face.PointAt(cuD, cvD);
                if (pointOnSurface.DistanceTo(closestPoint) > dTol)
                {
                  bMagicPoints = true;
                  break;
                }
                continue;
              }
              else
              {
                bMagicPoints = true;
                break;
              }
            }
          }
          if (bMagicPoints)
          {
            bFlat = false;
          }
          else
          {
            bFlat = true;
          }
        }
      }
    }
  }

  /// <summary>
  /// Unlinks the area from each of its edge lines, deletes any line left with no faces, then clears
  /// the area's slot in the area list.
  /// </summary>
  internal void Detach()
  {
    foreach (var element in (from v in dictionaryEdges select v.Value))
    {
      bool removed = element.Faces.Remove(this);
      if (element.Faces.Count == 0)
      {
        Host.AnalysisModel.RemoveLine(element.Index);
      }
    }
    Host.AnalysisModel.Areas.removeNullIndex(Index, false);
  }

  /// <summary>
  /// Returns a copy of the face itself; the boundary argument is left unchanged.
  /// </summary>
  internal override Brep CreatePlanarBrep(ref Curve boundary)
  {
    return brepface.DuplicateFace(true);
  }

  /// <summary>
  /// Shows the flatness followed by the edge line indices.
  /// </summary>
  public override string ToString()
  {
    string sType = bFlat ? "Flat" : "Doubly Curved";
    return "AREA: (" + sType + string.Join(" ", LineSegments.Select(x => x.Index));
  }

}

/// <summary>
/// A structural line tied to one Brep edge curve, shared by each AnalysisFace that touches that
/// edge.
/// </summary>
internal class EdgeLine : StructLine
{
  /// <summary>
  /// Geometry used for export, angle measurement and edge surfaces. Whether it is a LineCurve,
  /// ArcCurve or NurbsCurve decides what WriteMember writes.
  /// </summary>
  internal Curve BaseCurve;
  internal LorvilorMeshLine LorvilorLine;
  /// <summary>
  /// NaN until ComputeAngleTo runs; WriteMember writes an orientation only after it has.
  /// </summary>
  internal double AngleDegrees = double.NaN;
  /// <summary>
  /// Faces that use this line. Detach removes the line from the model once this set empties.
  /// </summary>
  internal HashSet<AnalysisFace> Faces = new HashSet<AnalysisFace>();

  /// <summary>
  /// Stores the curve and end node ids and registers itself in the start node's model. Its index is
  /// the next free id from ID on.
  /// </summary>
  internal EdgeLine(int ID, Curve line, StructNode nodeStart, StructNode nodeEnd) : base(ID)
  {
    this.BaseCurve = line;
    this.NodeIds = new int[] { nodeStart.Index, nodeEnd.Index };
    StructureModelBuilder model = nodeStart.Host.AnalysisModel;
    Index = model.Lines.NextFreeId(ID);
    model.AddLine(this);
  }

  /// <summary>
  /// Wraps an existing line and takes its centre line as the curve. It is not added to any model
  /// here.
  /// </summary>
  internal EdgeLine(IStructLine line) : base(line)
  {
    this.BaseCurve = line.CentLine;
  }

  /// <summary>
  /// Measures the angle in degrees of axis in the line's cross-section frame and caches it in
  /// AngleDegrees. For a start tangent along +X, vY is -Y and vZ is +Z, so an axis along -Y gives 0
  /// and one along +Z gives 90. An invalid or tiny axis gives 0.
  /// </summary>
  internal double ComputeAngleTo(Vector3d axis)
  {
    if (axis.IsValid)
    {
      if (!axis.IsTiny())
      {
        Vector3d vecX = BaseCurve.TangentAtStart;
        // IsParallelTo returns nonzero for parallel or antiparallel vectors. A vertical line's
        // cross product with Z would vanish, so its angle is measured from -Y in the world XY
        // plane.
        if (vecX.IsParallelTo(Vector3d.ZAxis) != 0)
        {
          AngleDegrees = Vector3d.VectorAngle(axis, new Vector3d(0, -1, 0), Plane.WorldXY) * 180 / Math.PI;
          return AngleDegrees;
        }
        Vector3d vY = Vector3d.CrossProduct(vecX, Vector3d.ZAxis);
        Vector3d vZ = Vector3d.CrossProduct(vY, vecX);
        AngleDegrees = Vector3d.VectorAngle(axis, vY, new Plane(this.BaseCurve.PointAtStart, vY, vZ)) * 180 / Math.PI;
        return AngleDegrees;
      }
    }
    AngleDegrees = 0;
    return AngleDegrees;
  }

  /// <summary>
  /// Writes the line command. A straight line attaches directly between its two nodes; an arc or
  /// other curve writes its geometry first. It sets Reference, which load export uses.
  /// </summary>
  internal void WriteMember(TextWriter writer, double unitScale, ModelWriter modelWriter)
  {
    writer.WriteLine("LINE");
    LineCurve linecurve = this.BaseCurve as LineCurve;
    ArcCurve arccurve = this.BaseCurve as ArcCurve;
    Reference = "LINE" + this.Index.ToString();
    string sFirstNode = "NODE " + NodeIds[0].ToString();
    string sSecNode = "NODE " + NodeIds[1].ToString();

    if (linecurve == null)
    {
      string sLineType = (arccurve != null ? "CIRCULAR ARC" : "NURBS");
      writer.WriteLine("	ATTACHMENT\n		"+ sLineType + "\n	END ATTACHMENT");
      writer.WriteLine("		POINT " + Index.ToString());
      if (arccurve != null)
      {
        WriteArcCurve(writer, unitScale, arccurve);
      }
      else
      {
        // Writes curve data only when the base curve is a NurbsCurve.
        NurbsCurve crv = this.BaseCurve as NurbsCurve;
        if (crv != null)
        {
          WriteNurbsCurve(writer, unitScale, crv);
        }
      }
      if (arccurve == null)
      {
        writer.WriteLine("	NAME \"\"");
        writer.WriteLine("LINE");
        writer.WriteLine("	RELEASES START TRANSLATION 4 2 1 3 4");
        writer.WriteLine("		CURVE LINE " + Index.ToString());
        writer.WriteLine("		CONNECTIVITY -1 ATTACH " + sFirstNode + " " + sSecNode + " " + Index.ToString());
      }
      writer.WriteLine("	END SURFACE");
      writer.WriteLine("	SURFACE " + Reference + "\n		XSECTION 1 "+ Index.ToString() );
      writer.WriteLine("	RELEASES START ROTATION 3 4 5");
      writer.WriteLine("LINE");
      writer.WriteLine("		POINT " + Index.ToString());
      writer.WriteLine("	RELEASES END TRANSLATION 4 2 1 3 4");
    }
    else
    {
      writer.WriteLine("	SURFACE " + Reference + " ATTACH NAME " + sFirstNode + " " + sSecNode);
    }
    writer.WriteLine("LINE");
    writer.WriteLine("	CURVE");
    writer.WriteLine("	POINT");
    writer.WriteLine("	MESH");
    // The mesh division record depends on whether the base curve is straight.
    if (linecurve != null)
    {
      writer.WriteLine("		TRANSLATION 1");
    }
    else
    {
      writer.WriteLine("		CURVED KC 2");
    }
    writer.WriteLine("	COARSE " + Reference + " ON NONE 1 0 NONE");
    // Writes material and orientation only when a mesh line property has been attached.
    if (LorvilorLine != null)
    {
      string sMat = modelWriter.WriteMeshLine(writer, LorvilorLine);
      if (!double.IsNaN(AngleDegrees))
      {
        // Skips the orientation record for angles within 1e-5 degrees of zero.
        if ((Math.Abs(AngleDegrees) > 1e-5))
        {
          writer.WriteLine("	LOCAL ORIENTATION 1 REF PSTYPE 0 0 1 " + AngleDegrees.ToString(ZenviNia.ggBasic.niDOT));
        }
      }
      writer.WriteLine("	MATERIAL " + sMat + " REF " + Reference + " ORIENT 1");
    }

    writer.WriteLine("");
  }

  /// <summary>
  /// Writes a curve's degree, its distinct knots, its scaled control points and, for a rational
  /// curve, one weight per point. Knots are padded as in the surface export: a degree 2 curve with
  /// knots 0,0,1,1 writes 0 and 1, each with multiplicity 3.
  /// </summary>
  internal static void WriteNurbsCurve(TextWriter writer, double unitScale, NurbsCurve crv)
  {
    var knotList = crv.Knots;
    writer.WriteLine("PARAMETRIC NURBS RATIONAL BASIS " + crv.Degree.ToString() + " POINTS");
    for (int i = 0; i < knotList.Count; ++i)
    {
      double dKnot = knotList[i];
      int mult = knotList.KnotMultiplicity(i);
      bool distinctlast = i == 0 || i + mult == knotList.Count;
      int multiplicity = mult + (distinctlast ? 1 : 0);
      writer.WriteLine("		KNOT " + dKnot.ToString(ZenviNia.ggBasic.niDOT) + " MULTIPLICITY " + multiplicity.ToString());
      i += mult - 1; // skip to last multiple
    }
    foreach (ControlPoint p in crv.Points)
    {
      Point3d ptLoc = p.Location * unitScale;
      writer.WriteLine("		POINT " + ptLoc.X.ToString(ZenviNia.ggBasic.niDOT) + " " + ptLoc.Y.ToString(ZenviNia.ggBasic.niDOT) + " " + ptLoc.Z.ToString(ZenviNia.ggBasic.niDOT));
    }
    if (crv.IsRational)
    {
      foreach (Rhino.Geometry.ControlPoint p in crv.Points)
      {
        writer.WriteLine("		WEIGHT " + p.Weight.ToString(ZenviNia.ggBasic.niDOT));
      }
    }
  }

  /// <summary>
  /// Writes the arc's scaled radius, then three scaled points: start, middle and end.
  /// </summary>
  internal static void WriteArcCurve(TextWriter writer, double unitScale, ArcCurve arccurve)
  {
    Arc arc = arccurve.Arc;
    if (arc.AngleDegrees > 180)
    {
      writer.WriteLine("NURBS BASIS 2 POINTS");
    }
    else
    {
      writer.WriteLine("NURBS BASIS 2 POINTS");
    }
    double radius = arc.Radius * unitScale;
    writer.WriteLine("	INTERPOLATION WEIGHTS 2 POINTS " + radius.ToString(ZenviNia.ggBasic.niDOT) + " " + "1e+012");
    writer.WriteLine("	POINTS 2");
    Point3d pt = arc.StartPoint * unitScale;
    writer.WriteLine("		CEND " + pt.X.ToString(ZenviNia.ggBasic.niDOT) + " " + pt.Y.ToString(ZenviNia.ggBasic.niDOT) + " " + pt.Z.ToString(ZenviNia.ggBasic.niDOT) + " ");
    pt = arc.MidPoint * unitScale;
    writer.WriteLine("		CEND " + pt.X.ToString(ZenviNia.ggBasic.niDOT) + " " + pt.Y.ToString(ZenviNia.ggBasic.niDOT) + " " + pt.Z.ToString(ZenviNia.ggBasic.niDOT) + " ");
    pt = arc.EndPoint * unitScale;
    writer.WriteLine("		CEND " + pt.X.ToString(ZenviNia.ggBasic.niDOT) + " " + pt.Y.ToString(ZenviNia.ggBasic.niDOT) + " " + pt.Z.ToString(ZenviNia.ggBasic.niDOT) + " ");
    writer.WriteLine("	END NURBS ");
  }

  internal override Curve CreateCentreCurve()
  {
    return BaseCurve.DuplicateCurve();
  }

  public override string ToString()
  {
    string lineType = "unknown";
    NurbsCurve nCurve = this.BaseCurve as NurbsCurve;
    if (nCurve != null)
    {
      lineType = "NURBS";
    }
    else if (BaseCurve as ArcCurve != null)
    {
      lineType = "Arc";
    }
    return " - " + lineType + NodeIds[0].ToString() + " , " + NodeIds[1].ToString();
  }
}

/// <summary>
/// A load case for export that gathers, per load definition, the nodes, edge lines and areas it
/// acts on.
/// </summary>
internal class LoadCaseExport : StructLoadCase
{
  /// <summary>
  /// Adds the filtered marker after the file header in WriteLoads.
  /// </summary>
  internal bool isFlagged;
  /// <summary>
  /// Set by the name-only constructor. Such a case writes no file header and shows as Unused.
  /// </summary>
  internal bool IsGeneral;
  /// <summary>
  /// Each key is written once and then applied to each target in its set; a key with an empty set
  /// is skipped.
  /// </summary>
  internal Dictionary<StructLoadNode, HashSet<StructNode>> NodeLoads = new Dictionary<StructLoadNode, HashSet<StructNode>>();
  internal Dictionary<StructLoadBeamUDL, HashSet<EdgeLine>> BeamLoads = new Dictionary<StructLoadBeamUDL, HashSet<EdgeLine>>();
  internal Dictionary<StructLoad2DFace, HashSet<AnalysisFace>> FaceLoads = new Dictionary<StructLoad2DFace, HashSet<AnalysisFace>>();

  internal LoadCaseExport(string name)
  {
    Name = name;
    IsGeneral = true;
  }

  internal LoadCaseExport(int nID, string name) : base(nID , name) { }

  /// <summary>
  /// Puts path into the case header. Loads name lines and areas by their Reference, so
  /// WriteFaceData and WriteMember must run first.
  /// </summary>
  internal void WriteLoads(string path, TextWriter writer, ModelWriter modelWriter)
  {
    if (!IsGeneral)
    {
      writer.WriteLine("FILE CONTENTS LOADID '" + Name + "' CASE '" + path + "'");
      if (isFlagged)
      {
        writer.WriteLine("ADD FILTERED");
        writer.WriteLine("");
      }
      writer.WriteLine("ADD COMMAND");
    }
    writer.WriteLine("POINT LINEAR");
    writer.WriteLine("	CCN 1 NODE " + Name + " FY 1600.000 ");
    writer.WriteLine("END POINT LINEAR ");
    // Skips definitions with no targets, so no unused load is written.
    foreach(KeyValuePair<StructLoadNode, HashSet<StructNode>> kvp in NodeLoads)
    {
      if(kvp.Value.Count == 0)
      {
        continue;
      }
      string name = modelWriter.WriteLoadNode(writer, kvp.Key);
      foreach (StructNode node in kvp.Value)
      {
        writer.WriteLine("ADD COMMAND");
        // A patch load adds an extra block before each node entry.
        if(kvp.Key is LorvilorLoadPatch)
        {
          writer.WriteLine("	POINT LINEAR");
          writer.WriteLine("		CCN 1 NDX");
        }
        writer.WriteLine("		NODE " + name + " NDX " + node.mLabel + "");
      }
    }
    foreach (KeyValuePair<StructLoadBeamUDL, HashSet<EdgeLine>> kvp in BeamLoads)
    {
      if (kvp.Value.Count == 0)
      {
        continue;
      }
      string name = modelWriter.WriteBeamUdl(writer, kvp.Key);
      foreach (EdgeLine line in kvp.Value)
      {
        writer.WriteLine("ADD COMMAND");
        // Names the line by the Reference that WriteMember set.
        writer.WriteLine("		CURVE " + name + " NDX " + line.Reference + "");
      }
    }
    foreach (KeyValuePair<StructLoad2DFace, HashSet<AnalysisFace>> kvp in FaceLoads)
    {
      if (kvp.Value.Count == 0)
      {
        continue;
      }
      string name = modelWriter.WriteLoadFace(writer, kvp.Key);
      foreach (AnalysisFace area in kvp.Value)
      {
        writer.WriteLine("ADD COMMAND");
        // Names the area by the Reference that WriteFaceData set.
        writer.WriteLine("		SURFACE " + name + " NDX " + area.Reference + "");
      }
    }
  }

  public override string ToString()
  {
    return ("LOAD: " + Name + (IsGeneral ? " Unused" : " " +  isFlagged.ToString()));
  }
}
