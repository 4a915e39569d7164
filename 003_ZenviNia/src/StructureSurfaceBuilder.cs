/*
 * Turns the nodes and elements of a structural analysis model into a graph of SurfaceNode objects,
 * then walks the closed loops of that graph to produce planar Breps, a mesh, loop curves, edge
 * surfaces and per-node tributary loads. Build fills Nodes with one entry per model node at the
 * same index and links nodes along each element. Every loop-based method calls Build first when
 * IsBuilt is false. All walks share the per-link States of each node: ResetVisitStates clears
 * Visited marks, each walk marks the links it takes, and CreateLoopBreps leaves Boundary marks,
 * ExtraNodes and loop centroids that ComputeNodeWeights and CreateStructLoads read later.
 */
using System;
using System.Collections.Generic;

using Rhino;

using Rhino.DocObjects;
using Rhino.Collections;

using Rhino.Commands;

using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Rhino.Input;
using Rhino.Input.Custom;

using ZenviNia.Geometry;
using ZenviNia.Structure;
using ZenviNia.Structure.Elements;
using ZenviNia.Structure.StructLoads;

internal class StructureSurfaceBuilder
{
    internal Polyline Outline;
    /// <summary>
    /// When set by PromptForOptions, CreateStructLoads snaps the boundary corners of tributary
    /// outlines onto this curve instead of using link midpoints and the node itself.
    /// </summary>
    internal Curve SelectedCurve;
    internal SurfaceNode StartNode;
    internal int PendingCount;
    internal StructureAnalysisModel Model;
    /// <summary>
    /// When false, Build skips elements flagged as released, so they add no links and cannot close
    /// loops.
    /// </summary>
    internal bool IncludeReleased;
    internal Plane WorkingPlane;
    /// <summary>
    /// Set at the start of Build; the loop methods check it so that they build lazily on first use.
    /// </summary>
    internal bool IsBuilt;
    /// <summary>
    /// Read only by CreateStructLoads: when true, it adds each node's tributary outline to the
    /// active document as a planar Brep, or as a curve when no Brep forms.
    /// </summary>
    internal bool CreateBreps;
    internal bool PickElements;
    internal bool PickCurve;
    /// <summary>
    /// When true, Build joins nodes that have a single link to other nodes through LinkDeadEnds
    /// before its final neighbour pass.
    /// </summary>
    internal bool MergeLoops;
    /// <summary>
    /// Upper bound on the number of links in a loop. The curve and geometry walks drop longer
    /// loops, CreateLoopBreps marks them Boundary, and LinkDeadEnds stops searching after this many
    /// steps.
    /// </summary>
    internal double MaxLoopSize;
    /// <summary>
    /// Indexed by model node index, so slot i belongs to node slot i of the analysis model; slots
    /// without a model node stay null. Build replaces the whole array.
    /// </summary>
    internal StructureArray<SurfaceNode> Nodes = new StructureArray<SurfaceNode>(null, 0);
    /// <summary>
    /// Nodes of loops that CreateLoopBreps rejected. A node is added once per rejected loop it lies
    /// on, so it may appear more than once; ComputeNodeWeights measures distances to these nodes.
    /// </summary>
    internal List<SurfaceNode> ExtraNodes = new List<SurfaceNode>();
    /// <summary>
    /// One model unit, scaled to CAD units through mScaleToCAD. PromptForOptions lets the user
    /// change it, and CreateStructLoads draws normal lines of this length when it is positive.
    /// </summary>
    internal double OffsetDistance = 1d * ZenviNia.SolviFen.SolviFen.mScaleToCAD;

    /// <summary>
    /// Works directly on the given model. maxLoopSize is stored as a double, and every loop size is
    /// compared against it.
    /// </summary>
    internal StructureSurfaceBuilder(StructureAnalysisModel model, bool includeReleased, bool build, bool mergeLoops, int maxLoopSize)
    {
        Model = model;
        IncludeReleased = includeReleased;
        MergeLoops = mergeLoops;
        MaxLoopSize = maxLoopSize;
        if (build)
            Build();
    }
    /// <summary>
    /// Builds a separate model with the source model's tolerance, holding only the given beams and
    /// their two end nodes, so loops can only form from these beams.
    /// </summary>
    internal StructureSurfaceBuilder(List<IStructBeam> beams, StructureAnalysisModel model, bool includeReleased, bool build, bool mergeLoops, int maxLoopSize)
    {
        Model = new StructureAnalysisModel(model.AnalysisModel.ModelTolerance);
        IncludeReleased = includeReleased;
        MaxLoopSize = maxLoopSize;
        MergeLoops = mergeLoops;
        for (int i = 0; i < beams.Count; i++)
        {
            // beams[i].Index selects the element in the source model, and that same element object
            // is added to the new model.
            StructElem element = model.AnalysisModel.Elements[beams[i].Index];
            int j = element.nodeIds[0];
            // Each end node is added only when the new model has nothing at that node's index yet.
            if (Model.AnalysisModel.Nodes[j] == null)
                Model.AnalysisModel.Nodes.Add(model.AnalysisModel.Nodes[j]);
            j = element.nodeIds[1];
            if (Model.AnalysisModel.Nodes[j] == null)
                Model.AnalysisModel.Nodes.Add(model.AnalysisModel.Nodes[j]);
            Model.AnalysisModel.Elements.Add(element);
        }
        if (build)
            Build();
    }

    /// <summary>
    /// Asks for the offset distance and two toggles, then optionally for a curve and two node
    /// points, and rebuilds the graph at the end.
    /// </summary>
    internal void PromptForOptions()
    {
        OptionDouble oOffset = new OptionDouble(OffsetDistance);
        GetOption go = new GetOption();
        go.AddOptionDouble(StringTable.Get(28918), ref oOffset);
        OptionToggle oCurve = new OptionToggle(PickCurve, StringTable.Get(28989), StringTable.Get(29024));
        OptionToggle oElements = new OptionToggle(PickElements, StringTable.Get(28999), StringTable.Get(29023));
        go.AddOptionToggle(StringTable.Get(29106), ref oCurve);
        go.AddOptionToggle(StringTable.Get(28999), ref oElements);

        // Get returns Option each time the user changes an option, so the loop keeps prompting
        // until any other result, such as Enter or cancel. The option values are read in either
        // case.
        GetResult res = go.Get();
        while (res == GetResult.Option)
            res = go.Get();
        PickCurve = oCurve.CurrentValue;
        PickElements = oElements.CurrentValue;
        OffsetDistance = oOffset.CurrentValue;
        if (PickCurve)
        {
            // A failed curve pick does not stop the command; SelectedCurve just keeps its earlier
            // value.
            GetObject getCurve = new GetObject();
            getCurve.DisablePreSelect();
            getCurve.SetCommandPrompt(StringTable.Get(29176));
            getCurve.GeometryFilter = ObjectType.Curve;
            getCurve.Get();
            if (getCurve.CommandResult() == Rhino.Commands.Result.Success)
                SelectedCurve = getCurve.Object(0).Curve();
        }
        List<int> pickedNodes = new List<int>();
        if (PickElements)
        {
            // The first point may come from preselection, while the second prompt disables it.
            // Either failed pick returns before Build, leaving the graph as it was.
            GetObject getPoint = new GetObject();
            getPoint.SetCommandPrompt(StringTable.Get(29335));
            getPoint.GeometryFilter = ObjectType.Point;
            getPoint.Get();
            if (getPoint.CommandResult() != Rhino.Commands.Result.Success)
                return;
            // The picked point object carries the node key as a user string under
            // ElementUserStringKey, and StructNode.Parse turns that key back into a node of Model.
            string key = getPoint.Object(0).Object().Attributes.GetUserString(StructureAnalysisModel.ElementUserStringKey);
            StructNode node = StructNode.Parse(Model, key);
            pickedNodes.Add(node.Index);
            getPoint.DisablePreSelect();
            getPoint.SetCommandPrompt(StringTable.Get(29425));
            getPoint.Get();
            if (getPoint.CommandResult() != Rhino.Commands.Result.Success)
                return;
            key = getPoint.Object(0).Object().Attributes.GetUserString(StructureAnalysisModel.ElementUserStringKey);
            node = StructNode.Parse(Model, key);
            pickedNodes.Add(node.Index);
        }
        // Build replaces Nodes, so links, states and centroids left by earlier walks are
        // discarded.
        Build();
    }

    private bool Build()
    {
        IsBuilt = true;
        int lastNode = Model.AnalysisModel.Nodes.Last;
        // Sized one past the highest model node index, so node ids from element nodeIds index it
        // directly.
        Nodes = new StructureArray<SurfaceNode>(null, lastNode + 1);
        for (int i = 0; i <= lastNode; i++)
        {
            StructNode structNode = Model.AnalysisModel.Nodes[i];
            if (structNode != null)
                Nodes[i] = new SurfaceNode(structNode.Index, structNode.RawPoint);
        }
        int lastElement = Model.AnalysisModel.Elements.Last;
        for (int i = 1; i <= lastElement; i++)
        {
            StructElem element = Model.AnalysisModel.Elements[i];
            if (element == null)
                continue;
            if (element.IsReleased && !IncludeReleased)
                continue;
            SurfaceNode first, second;
            int last;
            // A line element links only nodeIds[0] and nodeIds[1], through the shared code below.
            // An area element links each pair of consecutive corners here and leaves last at the
            // final corner, so the code below closes its outline. For a four-node area 10, 11, 12,
            // 13 the links are 10-11, 11-12, 12-13 and then 10-13.
            if (!element.IsArea())
                last = 1;
            else
            {
                for (last = 0; last < element.nodeIds.Length - 1; last++)
                {
                    first = Nodes[element.nodeIds[last]];
                    second = Nodes[element.nodeIds[last + 1]];
                    if (first != null && second != null)
                    {
                        // Links are added in both directions, so each node lists every neighbour
                        // together with the index of the element joining them.
                        first.AddLink(second, element.Index);
                        second.AddLink(first, element.Index);
                    }
                }
            }
            first = Nodes[element.nodeIds[0]];
            second = Nodes[element.nodeIds[last]];
            if (first != null && second != null)
            {
                first.AddLink(second, element.Index);
                second.AddLink(first, element.Index);
            }
        }
        lastNode = Nodes.Last;
        List<int> pending = new List<int>();
        List<int> neighbours = null;
        // Grows pending from each node's neighbour ids. pending is scanned front to back while new
        // ids are appended, and ids already present are not added again, so it gathers the ids
        // reachable through nodes that are neither null nor marked Visited.
        if (MergeLoops)
        {
            for (int i = 0; i <= lastNode; i++)
            {
                SurfaceNode node = Nodes[i];
                if (node == null || node.Visited)
                    continue;
                neighbours = node.GetNeighbourIds();
                if (neighbours == null)
                    continue;
                pending.AddRange(neighbours);
                for (int j = 0; j < pending.Count; j++)
                {
                    node = Nodes[pending[j]];
                    if (node == null || node.Visited)
                        continue;
                    neighbours = node.GetNeighbourIds();
                    if (neighbours == null)
                        continue;
                    for (int k = 0; k < neighbours.Count; k++)
                    {
                        if (!pending.Contains(neighbours[k]))
                            pending.Add(neighbours[k]);
                    }
                }
            }
            // Every node left with exactly one link goes to LinkDeadEnds, and Visited is cleared
            // on all nodes so that the final pass starts over.
            for (int i = 0; i <= lastNode; i++)
            {
                SurfaceNode node = Nodes[i];
                if (node == null)
                    continue;
                if (node.Links.Count == 1)
                    LinkDeadEnds(node, 0);
                node.Visited = false;
            }
        }
        // Same neighbour gathering as the merge pass, run on every build. pending still holds the
        // ids from the merge pass when that pass ran.
        for (int i = 0; i <= lastNode; i++)
        {
            SurfaceNode node = Nodes[i];
            if (node == null || node.Visited)
                continue;
            neighbours = node.GetNeighbourIds();
            if (neighbours == null)
                continue;
            pending.AddRange(neighbours);
            for (int j = 0; j < pending.Count; j++)
            {
                node = Nodes[pending[j]];
                if (node == null || node.Visited)
                    continue;
                neighbours = node.GetNeighbourIds();
                if (neighbours == null)
                    continue;
                for (int k = 0; k < neighbours.Count; k++)
                {
                    if (!pending.Contains(neighbours[k]))
                        pending.Add(neighbours[k]);
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Starting at a dead-end node, walks away through its only neighbour, leaving each node by the
    /// link NextLinkIndex picks. It stops at a node with at most one link, or after more than
    /// MaxLoopSize steps. If the walk ends on another node within the limit, that node is processed
    /// first, unless it is the original dead end, and then the two ends are linked. originIndex
    /// carries the first dead end down the recursion. The node is marked as boundary in every case.
    /// </summary>
    private void LinkDeadEnds(SurfaceNode node, int originIndex)
    {
        SurfaceNode neighbour = node.Links[0].Node;
        int linkIndex = neighbour.NextLinkIndex(node.Index);
        int steps = 1;
        SurfaceNode current = neighbour.Links[linkIndex].Node;
        SurfaceNode previous = neighbour;
        while (current.Links.Count > 1 && steps <= MaxLoopSize)
        {
            steps++;
            linkIndex = current.NextLinkIndex(previous.Index);
            previous = current;
            current = current.Links[linkIndex].Node;
        }
        if (current.Index != node.Index && steps <= MaxLoopSize)
        {
            if (current.Index != originIndex)
            {
                if (originIndex > 0)
                    LinkDeadEnds(current, originIndex);
                else
                    LinkDeadEnds(current, node.Index);
            }
            // Links added here use element index 0, which is why element loops start at 1; loop
            // tracers draw a straight line for such links.
            node.AddLink(current, 0);
            current.AddLink(node, 0);
        }
        node.IsBoundary = true;
    }

    /// <summary>
    /// Turns Visited links back to Unvisited and leaves Boundary marks in place, so loops that
    /// CreateLoopBreps rejected stay out of later walks. The scan starts at index 1, as the walks
    /// do.
    /// </summary>
    internal bool ResetVisitStates()
    {
        int count = Nodes.Last + 1;
        for (int i = 1; i < count; i++)
        {
            SurfaceNode node = Nodes[i];
            if (node == null)
                continue;
            int linkCount = node.Links.Count;
            for (int j = 0; j < linkCount; j++)
            {
                if (node.States[j] == VisitState.Visited)
                    node.States[j] = VisitState.Unvisited;
            }
        }
        return true;
    }

    /// <summary>
    /// Linear search over ExtraNodes that skips null entries, and returns null when no entry is
    /// non-null. The first non-null entry seeds the minimum, and the strict comparison keeps the
    /// earliest of equally close nodes.
    /// </summary>
    private SurfaceNode ClosestExtraNode(Point3d point)
    {
        int count = ExtraNodes.Count;
        int i = 0;
        while (i < count && ExtraNodes[i] == null)
            i++;
        if (i >= count)
            return null;
        SurfaceNode closest = ExtraNodes[i];
        double distance = point.DistanceTo(closest.RawPoint);
        for (; i < count; i++)
        {
            if (ExtraNodes[i] == null)
                continue;
            double d = point.DistanceTo(ExtraNodes[i].RawPoint);
            if (d < distance)
            {
                closest = ExtraNodes[i];
                distance = d;
            }
        }
        return closest;
    }

    /// <summary>
    /// Walks every loop once and turns each accepted loop into a planar Brep, while loops that are
    /// too long or too short become boundary. Besides the returned Breps, it leaves Boundary link
    /// states, IsBoundary flags, BoundaryNeighbours, ExtraNodes and LoopCentroids on the nodes, and
    /// ComputeNodeWeights and CreateStructLoads depend on these.
    /// </summary>
    internal List<Brep> CreateLoopBreps(bool addToDocument)
    {
        if (!IsBuilt)
            Build();
        List<Brep> breps = new List<Brep>();
        // Clearing Visited lets accepted loops be walked again. Boundary marks from an earlier
        // call stay, so loops already rejected are not retried.
        ResetVisitStates();
        int count = Nodes.Last + 1;
        for (int i = 1; i < count; i++)
        {
            SurfaceNode node = Nodes[i];
            if (node == null)
                continue;
            int linkCount = node.Links.Count;
            // Nodes with a single link are not used to start a loop; a loop passing through them
            // is still found from another of its nodes.
            if (linkCount == 1)
                continue;
            for (int j = 0; j < linkCount; j++)
            {
                // A link already taken by an earlier loop, or marked Boundary, is skipped, so each
                // loop is traced once.
                if (node.States[j] != VisitState.Unvisited)
                    continue;
                List<SurfaceNode> loopNodes = new List<SurfaceNode>();
                List<int> loopLinks = new List<int>();
                List<Point3d> points = new List<Point3d>();
                SurfaceNode previous = node;
                points.Add(node.RawPoint);
                SurfaceNode current = node.Links[j].Node;
                node.States[j] = VisitState.Visited;
                int loopSize = 1;
                loopNodes.Add(node);
                loopLinks.Add(j);
                // The walk leaves each node by the link NextLinkIndex picks after the one it
                // arrived on, and it ends on getting back to the start node. loopNodes[k] and
                // loopLinks[k] record which link of which node forms side k.
                while (current.Index != node.Index)
                {
                    points.Add(current.RawPoint);
                    int linkIndex = current.NextLinkIndex(previous.Index);
                    current.States[linkIndex] = VisitState.Visited;
                    loopNodes.Add(current);
                    loopLinks.Add(linkIndex);
                    previous = current;
                    current = current.Links[linkIndex].Node;
                    loopSize++;
                }
                // A loop with more than MaxLoopSize sides, or fewer than two, counts as boundary.
                // With MaxLoopSize 4, a six-sided loop marks all six node-link pairs Boundary and
                // gives each node the nodes before and after it in the walk, wrapping at both
                // ends.
                if (loopSize > MaxLoopSize || loopSize < 2)
                {
                    for (int k = 0; k < loopNodes.Count; k++)
                    {
                        SurfaceNode loopNode = loopNodes[k];
                        loopNode.States[loopLinks[k]] = VisitState.Boundary;
                        loopNode.IsBoundary = true;
                        ExtraNodes.Add(loopNode);
                        loopNode.BoundaryNeighbours[0] = k > 0 ? loopNodes[k - 1] : loopNodes[loopNodes.Count - 1];
                        loopNode.BoundaryNeighbours[1] = k + 1 < loopNodes.Count ? loopNodes[k + 1] : loopNodes[0];
                    }
                }
                else
                {
                    // The start point is repeated to close the outline, and all points are
                    // projected onto the best-fit plane so that CreatePlanarBreps gets a planar
                    // polyline even when the nodes lie slightly out of plane.
                    points.Add(node.RawPoint);
                    Plane plane;
                    Plane.FitPlaneToPoints(points, out plane);
                    for (int k = 0; k < points.Count; k++)
                        points[k] = plane.ClosestPoint(points[k]);
                    Polyline outline = new Polyline(points);
                    // When no Brep forms, the loop leaves neither centroids nor boundary marks.
                    Brep[] planar = Brep.CreatePlanarBreps(new CurveList(new Curve[] { new PolylineCurve(outline) }));
                    if (planar != null)
                    {
                        breps.Add(planar[0]);
                        // The Brep's area centroid is stored against every node-link pair of the
                        // loop; CreateStructLoads uses these centroids as corners of the tributary
                        // outlines.
                        Point3d centroid = AreaMassProperties.Compute(planar[0]).Centroid;
                        for (int k = 0; k < loopNodes.Count; k++)
                            loopNodes[k].LoopCentroids[loopLinks[k]] = centroid;
                        if (addToDocument)
                        {
                            // With addToDocument, every Brep from the call is added, while only
                            // the first one goes into the returned list.
                            foreach (Brep brep in planar)
                                RhinoDoc.ActiveDoc.Objects.AddBrep(brep);
                        }
                    }
                }
            }
        }
        return breps;
    }

    /// <summary>
    /// Gives each non-boundary node a weight from its distance to the nearest node in ExtraNodes,
    /// so CreateLoopBreps must have run first. Distances are divided by the largest one and then
    /// squared: distances 2 and 4 give 0.25 and 1. Returns false before normalising or setting
    /// neighbour maxima when the largest distance is 0, which includes the case of an empty
    /// ExtraNodes.
    /// </summary>
    internal bool ComputeNodeWeights()
    {
        int count = Nodes.Last + 1;
        double maxWeight = 0;
        for (int i = 0; i < count; i++)
        {
            SurfaceNode node = Nodes[i];
            if (node == null || node.IsBoundary)
                continue;
            Point3d point = node.RawPoint;
            SurfaceNode nearest = ClosestExtraNode(point);
            if (nearest == null)
                continue;
            double distance = nearest.RawPoint.DistanceTo(point);
            node.Weight = distance;
            if (distance > maxWeight)
                maxWeight = distance;
        }
        if (maxWeight == 0)
            return false;
        for (int i = 0; i < count; i++)
        {
            // Boundary nodes are scaled as well, although the first pass did not assign them a
            // distance.
            SurfaceNode node = Nodes[i];
            if (node != null)
            {
                node.Weight = node.Weight / maxWeight;
                node.Weight = node.Weight * node.Weight;
            }
        }
        // MaxNeighbourWeight becomes the largest normalised weight among the nodes linked to each
        // node, or 0 when none is positive.
        for (int i = 0; i < count; i++)
        {
            SurfaceNode node = Nodes[i];
            if (node == null)
                continue;
            int linkCount = node.Links.Count;
            node.MaxNeighbourWeight = 0;
            for (int j = 0; j < linkCount; j++)
            {
                double weight = node.Links[j].Node.Weight;
                if (weight > node.MaxNeighbourWeight)
                    node.MaxNeighbourWeight = weight;
            }
        }
        return true;
    }

    /// <summary>
    /// Returns one PolyCurve per loop of at most MaxLoopSize links.
    /// </summary>
    internal List<Curve> GetLoopCurves()
    {
        return TraceLoopCurves();
    }

    /// <summary>
    /// Builds a mesh with one vertex per node and one or two faces per walked loop. Triangles and
    /// quads map straight to faces, five- and six-sided loops are split, and loops of other sizes
    /// add nothing.
    /// </summary>
    internal Mesh CreateMesh()
    {
        Mesh mesh = new Mesh();
        if (!IsBuilt)
            Build();
        ResetVisitStates();
        int count = Nodes.Last + 1;
        // Maps a node index to its vertex index, since null slots in Nodes leave gaps: with nodes
        // at 1, 2 and 4, node 4 gets vertex 2.
        int[] meshID = new int[count];
        for (int i = 1; i < count; i++)
        {
            SurfaceNode node = Nodes[i];
            if (node != null)
            {
                meshID[i] = mesh.Vertices.Count;
                mesh.Vertices.Add(node.RawPoint);
            }
        }
        for (int i = 1; i < count; i++)
        {
            SurfaceNode node = Nodes[i];
            if (node == null)
                continue;
            for (int linkCount = node.Links.Count, j = 0; j < linkCount; j++)
            {
                // l collects vertex indices in walk order and pts the matching positions. Links
                // marked Boundary by an earlier CreateLoopBreps call stay skipped here.
                List<int> l = new List<int>();
                if (node.States[j] != VisitState.Unvisited)
                    continue;
                SurfaceNode previous = node;
                SurfaceNode current = node.Links[j].Node;
                node.States[j] = VisitState.Visited;
                int sides = 1;
                List<Point3d> pts = new List<Point3d>();
                pts.Add(node.RawPoint);
                l.Add(meshID[node.Index]);
                while (current.Index != node.Index)
                {
                    int linkIndex = current.NextLinkIndex(previous.Index);
                    current.States[linkIndex] = VisitState.Visited;
                    l.Add(meshID[current.Index]);
                    pts.Add(current.RawPoint);
                    previous = current;
                    current = current.Links[linkIndex].Node;
                    sides++;
                }
                if (sides == 4)
                    mesh.Faces.AddFace(l[0], l[1], l[2], l[3]);
                else if (sides == 3)
                    mesh.Faces.AddFace(l[0], l[1], l[2]);
                else if (sides == 5)
                {
                    // Side k is the edge from pts[k-1] to pts[k], and side 0 is the closing edge
                    // from pts[4] back to pts[0]; the strict comparison keeps the earlier side on
                    // ties. For side lengths 3, 1, 3, 3, 1, side 1 is chosen.
                    double minLen = pts[0].DistanceTo(pts[pts.Count - 1]);
                    int side = 0;
                    for (int k = 1; k < pts.Count; k++)
                    {
                        double len = pts[k].DistanceTo(pts[k - 1]);
                        if (len < minLen)
                        {
                            minLen = len;
                            side = k;
                        }
                    }
                    // Each case cuts the pentagon along one diagonal into a triangle and a quad.
                    // It picks one of two cuts by which calcAngleBetweenVectors value is larger;
                    // each value is taken at the vertex on one side of the shortest edge, between
                    // the vectors to that edge's two ends.
                    if (side == 0)
                    {
                        double a1 = BasicOpenNurbs.calcAngleBetweenVectors(pts[4] - pts[1], pts[0] - pts[1]);
                        double a2 = BasicOpenNurbs.calcAngleBetweenVectors(pts[4] - pts[3], pts[0] - pts[3]);
                        if (a2 > a1)
                        {
                            mesh.Faces.AddFace(l[0], l[3], l[4]);
                            mesh.Faces.AddFace(l[0], l[1], l[2], l[3]);
                        }
                        else
                        {
                            mesh.Faces.AddFace(l[0], l[1], l[4]);
                            mesh.Faces.AddFace(l[1], l[2], l[3], l[4]);
                        }
                    }
                    else if (side == 1)
                    {
                        double a1 = BasicOpenNurbs.calcAngleBetweenVectors(pts[0] - pts[2], pts[1] - pts[2]);
                        double a2 = BasicOpenNurbs.calcAngleBetweenVectors(pts[0] - pts[4], pts[1] - pts[4]);
                        if (a2 > a1)
                        {
                            mesh.Faces.AddFace(l[1], l[4], l[0]);
                            mesh.Faces.AddFace(l[1], l[2], l[3], l[4]);
                        }
                        else
                        {
                            mesh.Faces.AddFace(l[1], l[2], l[3]);
                            mesh.Faces.AddFace(l[3], l[4], l[0], l[1]);
                        }
                    }
                    else if (side == 2)
                    {
                        double a1 = BasicOpenNurbs.calcAngleBetweenVectors(pts[1] - pts[3], pts[2] - pts[3]);
                        double a2 = BasicOpenNurbs.calcAngleBetweenVectors(pts[1] - pts[0], pts[2] - pts[0]);
                        if (a2 > a1)
                        {
                            mesh.Faces.AddFace(l[2], l[0], l[1]);
                            mesh.Faces.AddFace(l[2], l[3], l[4], l[0]);
                        }
                        else
                        {
                            mesh.Faces.AddFace(l[2], l[3], l[4]);
                            mesh.Faces.AddFace(l[4], l[0], l[1], l[2]);
                        }
                    }
                    else if (side == 3)
                    {
                        double a1 = BasicOpenNurbs.calcAngleBetweenVectors(pts[2] - pts[4], pts[3] - pts[4]);
                        double a2 = BasicOpenNurbs.calcAngleBetweenVectors(pts[2] - pts[1], pts[3] - pts[1]);
                        if (a2 > a1)
                        {
                            mesh.Faces.AddFace(l[3], l[1], l[2]);
                            mesh.Faces.AddFace(l[3], l[4], l[0], l[1]);
                        }
                        else
                        {
                            mesh.Faces.AddFace(l[3], l[4], l[0]);
                            mesh.Faces.AddFace(l[0], l[1], l[2], l[3]);
                        }
                    }
                    else
                    {
                        double a1 = BasicOpenNurbs.calcAngleBetweenVectors(pts[3] - pts[0], pts[4] - pts[0]);
                        double a2 = BasicOpenNurbs.calcAngleBetweenVectors(pts[3] - pts[2], pts[4] - pts[2]);
                        if (a2 > a1)
                        {
                            mesh.Faces.AddFace(l[4], l[2], l[3]);
                            mesh.Faces.AddFace(l[4], l[0], l[1], l[2]);
                        }
                        else
                        {
                            mesh.Faces.AddFace(l[4], l[0], l[1]);
                            mesh.Faces.AddFace(l[1], l[2], l[3], l[4]);
                        }
                    }
                }
                else if (sides == 6)
                {
                    // The outline is closed with a seventh point. If it is not planar, the points
                    // are projected onto a best-fit plane so that a planar Brep, and with it a
                    // centroid, can be made.
                    pts.Add(pts[0]);
                    PolylineCurve outline = new PolylineCurve(pts);
                    if (!outline.IsPlanar())
                    {
                        Plane plane = Plane.WorldXY;
                        if (Plane.FitPlaneToPoints(pts, out plane) != PlaneFitResult.Failure)
                        {
                            for (int k = 0; k < pts.Count; k++)
                                pts[k] = plane.ClosestPoint(pts[k]);
                        }
                        outline = new PolylineCurve(pts);
                    }
                    Brep[] planar = Brep.CreatePlanarBreps(new CurveList(new Curve[] { outline }));
                    // If no planar Brep or area properties come out, the hexagon adds no face.
                    if (planar != null && planar.Length != 0)
                    {
                        AreaMassProperties properties = AreaMassProperties.Compute(planar[0]);
                        if (properties != null)
                        {
                            Point3d centroid = properties.Centroid;
                            // Three cuts into two quads are compared, along diagonals 0-3, 1-4 and
                            // 2-5. Each diagonal is intersected, as an infinite line, with a
                            // second line across the hexagon, and the cut whose crossing point
                            // lies nearest the centroid wins. Cut 0-3 is kept when no crossing is
                            // found.
                            Line first = new Line(pts[0], pts[3]);
                            Line second = new Line(pts[2], pts[4]);
                            double best = double.MaxValue;
                            double ta, tb;
                            int split = 0;
                            if (Intersection.LineLine(first, second, out ta, out tb))
                                best = first.PointAt(ta).DistanceTo(centroid);
                            first = new Line(pts[1], pts[4]);
                            second = new Line(pts[3], pts[5]);
                            if (Intersection.LineLine(first, second, out ta, out tb))
                            {
                                double distance = first.PointAt(ta).DistanceTo(centroid);
                                if (distance < best)
                                {
                                    best = distance;
                                    split = 1;
                                }
                            }
                            first = new Line(pts[2], pts[5]);
                            second = new Line(pts[4], pts[0]);
                            if (Intersection.LineLine(first, second, out ta, out tb))
                            {
                                double distance = first.PointAt(ta).DistanceTo(centroid);
                                if (distance < best)
                                    split = 2;
                            }
                            if (split == 0)
                            {
                                mesh.Faces.AddFace(l[0], l[1], l[2], l[3]);
                                mesh.Faces.AddFace(l[3], l[4], l[5], l[0]);
                            }
                            else if (split == 1)
                            {
                                mesh.Faces.AddFace(l[1], l[2], l[3], l[4]);
                                mesh.Faces.AddFace(l[4], l[5], l[0], l[1]);
                            }
                            else if (split == 2)
                            {
                                mesh.Faces.AddFace(l[2], l[3], l[4], l[5]);
                                mesh.Faces.AddFace(l[5], l[0], l[1], l[2]);
                            }
                        }
                    }
                }
            }
        }
        return mesh;
    }

    /// <summary>
    /// These accessors pass their arguments straight to the private builders.
    /// </summary>
    internal List<Brep> GetBreps(double a, double b, double c, double d)
    {
        return BuildBreps(a, b, c, d);
    }
    internal List<Curve> GetCurves(double a, double b, double c)
    {
        return BuildCurves(a, b, c);
    }
    internal List<GeometryBase> GetGeometry(bool collect, int level, bool surfaces)
    {
        return CollectGeometry(collect, level, surfaces);
    }

    private List<GeometryBase> CollectGeometry(bool collect, int level, bool surfaces)
    {
        return TraceGeometry(collect, level, surfaces);
    }

    /// <summary>
    /// Traces the loops as lists of link curves and lets CurveUtilities.CreateLoopCurve make one
    /// curve per loop, using the active document's absolute and angle tolerances; loops for which
    /// it returns null are left out. a and b go to both TraceLoops and CreateLoopCurve, and c goes
    /// only to CreateLoopCurve.
    /// </summary>
    private List<Curve> BuildCurves(double a, double b, double c)
    {
        double tol = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;
        double angleTol = RhinoDoc.ActiveDoc.ModelAngleToleranceRadians;
        List<Curve> curves = new List<Curve>();
        List<List<Curve>> loops = TraceLoops(a, b);
        for (int i = 0; i < loops.Count; i++)
        {
            Curve curve = CurveUtilities.CreateLoopCurve(loops[i], a, b, tol, c, angleTol);
            if (curve != null)
                curves.Add(curve);
        }
        return curves;
    }

    /// <summary>
    /// Same as BuildCurves but through CurveUtilities.CreateLoopBrep, which also receives d; null
    /// results are left out.
    /// </summary>
    private List<Brep> BuildBreps(double a, double b, double c, double d)
    {
        double tol = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;
        double angleTol = RhinoDoc.ActiveDoc.ModelAngleToleranceRadians;
        List<Brep> breps = new List<Brep>();
        List<List<Curve>> loops = TraceLoops(a, b);
        for (int i = 0; i < loops.Count; i++)
        {
            Brep brep = CurveUtilities.CreateLoopBrep(loops[i], a, b, tol, c, d, angleTol);
            if (brep != null)
                breps.Add(brep);
        }
        return breps;
    }

    /// <summary>
    /// The element curve of a link, or a straight line from the node for a link of element index 0
    /// (one that LinkDeadEnds added).
    /// </summary>
    private Curve LinkCurve(SurfaceNode from, NodeLink link)
    {
        return link.ElementIndex > 0 ? Model.AnalysisModel.Elements[link.ElementIndex].ElementCurve : new LineCurve(from.RawPoint, link.Node.RawPoint);
    }

    /// <summary>
    /// Same loop walk as CreateLoopBreps, collecting each link's curve through LinkCurve in walk
    /// order without reorienting it. Loops longer than MaxLoopSize are dropped; unlike
    /// CreateLoopBreps, a single-link node can start a walk and no lower size limit applies.
    /// </summary>
    private List<List<Curve>> TraceLoops(double a, double b)
    {
        if (!IsBuilt)
            Build();
        ResetVisitStates();
        List<List<Curve>> loops = new List<List<Curve>>();
        int count = Nodes.Last + 1;
        for (int i = 1; i < count; i++)
        {
            SurfaceNode node = Nodes[i];
            if (node == null)
                continue;
            int linkCount = node.Links.Count;
            for (int j = 0; j < linkCount; j++)
            {
                if (node.States[j] != VisitState.Unvisited)
                    continue;
                List<Curve> loop = new List<Curve>();
                SurfaceNode previous = node;
                NodeLink link = node.Links[j];
                SurfaceNode current = link.Node;
                node.States[j] = VisitState.Visited;
                Curve curve = LinkCurve(node, link);
                int loopSize = 1;
                loop.Add(curve);
                while (current.Index != node.Index)
                {
                    int linkIndex = current.NextLinkIndex(previous.Index);
                    current.States[linkIndex] = VisitState.Visited;
                    curve = LinkCurve(current, current.Links[linkIndex]);
                    loop.Add(curve);
                    previous = current;
                    current = current.Links[linkIndex].Node;
                    loopSize++;
                }
                if (loopSize <= MaxLoopSize)
                    loops.Add(loop);
            }
        }
        return loops;
    }

    /// <summary>
    /// Same walk as TraceLoops, but each loop becomes one PolyCurve.
    /// </summary>
    private List<Curve> TraceLoopCurves()
    {
        if (!IsBuilt)
            Build();
        ResetVisitStates();
        List<Curve> curves = new List<Curve>();
        int count = Nodes.Last + 1;
        for (int i = 1; i < count; i++)
        {
            SurfaceNode node = Nodes[i];
            if (node == null)
                continue;
            int linkCount = node.Links.Count;
            for (int j = 0; j < linkCount; j++)
            {
                if (node.States[j] != VisitState.Unvisited)
                    continue;
                PolyCurve polyCurve = new PolyCurve();
                SurfaceNode previous = node;
                NodeLink link = node.Links[j];
                SurfaceNode current = link.Node;
                node.States[j] = VisitState.Visited;
                Curve curve = LinkCurve(node, link).DuplicateCurve();
                int loopSize = 1;
                // Element curves may run either way along a link. Reversing when the start is
                // farther from the node than the end makes each piece begin at the node it leaves,
                // so the pieces join head to tail. Reverse acts on the duplicate, so the element's
                // own curve is left unchanged.
                if (curve.PointAtStart.DistanceTo(node.RawPoint) > curve.PointAtEnd.DistanceTo(node.RawPoint))
                    curve.Reverse();
                polyCurve.Append(curve);
                while (current.Index != node.Index)
                {
                    int linkIndex = current.NextLinkIndex(previous.Index);
                    current.States[linkIndex] = VisitState.Visited;
                    curve = LinkCurve(current, current.Links[linkIndex]).DuplicateCurve();
                    if (curve.PointAtStart.DistanceTo(current.RawPoint) > curve.PointAtEnd.DistanceTo(current.RawPoint))
                        curve.Reverse();
                    polyCurve.Append(curve);
                    previous = current;
                    current = current.Links[linkIndex].Node;
                    loopSize++;
                }
                if (loopSize <= MaxLoopSize)
                    curves.Add(polyCurve);
            }
        }
        return curves;
    }

    /// <summary>
    /// Starts TraceFace from link 0 of every node. TraceFace recurses over neighbouring loops, and
    /// the Visited marks make later starts from already reached links return at once.
    /// </summary>
    private List<GeometryBase> TraceGeometry(bool collect, int level, bool surfaces)
    {
        if (!IsBuilt)
            Build();
        ResetVisitStates();
        List<GeometryBase> geometry = new List<GeometryBase>();
        int count = Nodes.Last + 1;
        for (int i = 1; i < count; i++)
        {
            SurfaceNode node = Nodes[i];
            if (node != null)
                TraceFace(node, 0, collect, level, ref geometry, surfaces);
        }
        return geometry;
    }

    /// <summary>
    /// Walks the loop that starts with the given link and, when collect is true, turns it into
    /// geometry. It then recurses into the loop beginning after each link it passed, and finally
    /// into the node's next link, flipping collect each time, so a loop reached from a collected
    /// loop is skipped and the reverse. A call on a link that is not Unvisited returns at once,
    /// which ends the recursion; level is passed on unchanged.
    /// </summary>
    private void TraceFace(SurfaceNode node, int linkIndex, bool collect, int level, ref List<GeometryBase> geometry, bool surfaces)
    {
        if (node.States[linkIndex] != VisitState.Unvisited)
            return;
        SurfaceNode previous = node;
        NodeLink link = node.Links[linkIndex];
        SurfaceNode current = link.Node;
        node.States[linkIndex] = VisitState.Visited;
        List<SurfaceNode> faceNodes = new List<SurfaceNode>();
        List<int> nextLinks = new List<int>();
        if (collect)
        {
            int loopSize = 1;
            List<Curve> curves = new List<Curve>();
            Curve curve = LinkCurve(node, link);
            curves.Add(curve);
            while (current.Index != node.Index)
            {
                int next = current.NextLinkIndex(previous.Index);
                faceNodes.Add(current);
                // nextLinks[k] is the link after the one taken at faceNodes[k], wrapping from the
                // last link to 0; the recursion below starts the adjacent loop from it.
                if (next == current.Links.Count - 1)
                    nextLinks.Add(0);
                else
                    nextLinks.Add(next + 1);
                current.States[next] = VisitState.Visited;
                curve = LinkCurve(current, current.Links[next]);
                curves.Add(curve);
                previous = current;
                current = current.Links[next].Node;
                loopSize++;
            }
            if (loopSize <= MaxLoopSize)
            {
                if (surfaces)
                {
                    // Loops of up to four curves go straight to CreateEdgeSurface, which takes two
                    // to four edges.
                    if (loopSize < 5)
                    {
                        Brep brep = Brep.CreateEdgeSurface(curves);
                        if (brep != null)
                            geometry.Add(brep);
                    }
                    else
                    {
                        // Longer loops are grouped into four edges. Each edge gets loopSize / 4
                        // curves, the first loopSize % 4 edges get one more, and groups of more
                        // than one curve are joined. Nine curves give edges of 3, 2, 2 and 2
                        // curves; six give 2, 2, 1 and 1.
                        int remainder;
                        int perSide = Math.DivRem(loopSize, 4, out remainder);
                        List<Curve> edges = new List<Curve>();
                        int index = 0;
                        for (int side = 0; side < 4; side++)
                        {
                            int segments = perSide;
                            if (side < remainder)
                                segments++;
                            if (segments < 2)
                                edges.Add(curves[index++]);
                            else
                            {
                                List<Curve> joined = new List<Curve>();
                                for (int k = 0; k < segments; k++)
                                    joined.Add(curves[index++]);
                                // Only the first curve that JoinCurves returns is kept as the
                                // edge.
                                edges.Add(Curve.JoinCurves(joined)[0]);
                            }
                        }
                        Brep brep = Brep.CreateEdgeSurface(edges);
                        if (brep != null)
                            geometry.Add(brep);
                    }
                }
                else
                    geometry.Add(Curve.JoinCurves(curves)[0]);
            }
            for (int k = 0; k < faceNodes.Count; k++)
                TraceFace(faceNodes[k], nextLinks[k], false, level, ref geometry, surfaces);
        }
        else
        {
            while (current.Index != node.Index)
            {
                int next = current.NextLinkIndex(previous.Index);
                faceNodes.Add(current);
                if (next == current.Links.Count - 1)
                    nextLinks.Add(0);
                else
                    nextLinks.Add(next + 1);
                current.States[next] = VisitState.Visited;
                previous = current;
                current = current.Links[next].Node;
            }
            for (int k = 0; k < faceNodes.Count; k++)
                TraceFace(faceNodes[k], nextLinks[k], true, level, ref geometry, surfaces);
        }
        // The node's next link, wrapping to 0, starts the last recursion, again with collect
        // flipped.
        if (linkIndex == node.Links.Count - 1)
            TraceFace(node, 0, !collect, level, ref geometry, surfaces);
        else
            TraceFace(node, linkIndex + 1, !collect, level, ref geometry, surfaces);
    }

    /// <summary>
    /// Adds a line of the given length along an estimated normal at each node with exactly four
    /// links, pairing links 0 with 2 and 1 with 3. Each pair's unit vectors are averaged and
    /// flipped to point up, and the two results are averaged and flipped again. A ridge pair to
    /// (1,0,-1) and (-1,0,-1) from the node averages to a downward vector, which becomes (0,0,1).
    /// </summary>
    internal bool DrawNormals(double length)
    {
        int count = Nodes.Last + 1;
        for (int i = 0; i < count; i++)
        {
            SurfaceNode node = Nodes[i];
            if (node == null)
                continue;
            if (node.Links.Count != 4)
                continue;
            Point3d origin = node.RawPoint;
            Vector3d v0 = node.Links[0].Node.RawPoint - origin;
            Vector3d v2 = node.Links[2].Node.RawPoint - origin;
            Vector3d v1 = node.Links[1].Node.RawPoint - origin;
            Vector3d v3 = node.Links[3].Node.RawPoint - origin;
            v0.Unitize();
            v2.Unitize();
            v1.Unitize();
            v3.Unitize();
            Vector3d first = (v0 + v2) / 2d;
            Vector3d second = (v1 + v3) / 2d;
            first.Unitize();
            second.Unitize();
            if (first.Z < 0)
                first.Reverse();
            if (second.Z < 0)
                second.Reverse();
            Vector3d normal = (first + second) / 2d;
            normal.Unitize();
            if (normal.Z < 0)
                normal.Reverse();
            RhinoDoc.ActiveDoc.Objects.AddCurve(new LineCurve(origin, origin + normal * length));
        }
        return true;
    }

    /// <summary>
    /// Builds a tributary outline around every linked node and turns the heights of load surfaces
    /// into node loads. It first runs CreateLoopBreps, whose loop centroids and Boundary states
    /// shape the outlines. The outline area, times the height found on each surface, times factor,
    /// gives the load, applied along direction when that is valid and along the outline normal
    /// otherwise. outlines is emptied first; each node that gets an outline appends it to outlines
    /// and its area to areas.
    /// </summary>
    internal List<StructLoadNode> CreateStructLoads(List<Brep> surfaces, List<StructLoadCase> loadCases, Plane referencePlane, Plane projectionPlane, Vector3d direction, bool projectArea, double factor, List<Curve> outlines, List<double> areas)
    {
        CreateLoopBreps(false);
        Vector3d loadDirection = direction;
        if (loadDirection.IsValid)
            loadDirection.Unitize();
        int last = Nodes.Last;
        List<StructLoadNode> loads = new List<StructLoadNode>();
        outlines.Clear();
        // The tolerance for the ray and surface intersections is the document tolerance scaled by
        // mScaleFromCAD.
        double tol = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance * ZenviNia.SolviFen.SolviFen.mScaleFromCAD;
        for (int i = 0; i <= last; i++)
        {
            SurfaceNode node = Nodes[i];
            if (node == null || node.Links.Count < 1)
                continue;
            List<Point3d> points = new List<Point3d>();
            Point3d position = node.RawPoint;
            double u = 0, v = 0;
            int linkCount = node.Links.Count;
            // Links are taken in order. An interior link contributes the centroid of the loop that
            // starts with it. A Boundary link contributes its midpoint, the node, and the midpoint
            // towards the next link's node, wrapping to link 0. With links 0 and 1 interior and
            // link 2 Boundary, the points are centroid 0, centroid 1, link 2's midpoint, the node,
            // and the midpoint towards link 0's node.
            for (int j = 0; j < linkCount; j++)
            {
                if (node.States[j] == VisitState.Boundary)
                {
                    Point3d other = node.Links[j].Node.RawPoint;
                    Point3d mid = BasicOpenNurbs.calcMidPoint(position, other);
                    // With a SelectedCurve, each of these points is replaced by the closest point
                    // on that curve.
                    if (SelectedCurve == null)
                    {
                        points.Add(mid);
                        points.Add(position);
                    }
                    else
                    {
                        SelectedCurve.ClosestPoint(mid, out v);
                        points.Add(SelectedCurve.PointAt(v));
                        SelectedCurve.ClosestPoint(position, out v);
                        points.Add(SelectedCurve.PointAt(v));
                    }
                    if (j == linkCount - 1)
                        other = node.Links[0].Node.RawPoint;
                    else
                        other = node.Links[j + 1].Node.RawPoint;
                    mid = BasicOpenNurbs.calcMidPoint(position, other);
                    if (SelectedCurve == null)
                        points.Add(mid);
                    else
                    {
                        SelectedCurve.ClosestPoint(mid, out v);
                        points.Add(SelectedCurve.PointAt(v));
                    }
                }
                else
                    points.Add(node.LoopCentroids[j]);
            }
            // Repeating the first point closes the outline. A node whose points give no best-fit
            // plane is skipped and gets no outline, load or normal.
            points.Add(points[0]);
            Plane fitPlane;
            if (Plane.FitPlaneToPoints(points, out fitPlane) == PlaneFitResult.Failure)
                continue;
            Polyline polyline = new Polyline(points.Count);
            for (int j = 0; j < points.Count; j++)
                polyline.Add(fitPlane.ClosestPoint(points[j]));
            PolylineCurve outline = new PolylineCurve(polyline);
            double area = 0;
            // Without projection, the area is that of the outline itself, and the node is skipped
            // when no area properties result.
            if (!projectArea)
            {
                AreaMassProperties properties = AreaMassProperties.Compute(outline);
                if (properties == null)
                    continue;
                area = properties.Area;
            }
            Plane plane;
            // The plane through the first, second and middle points sets the orientation. When the
            // outline's own plane faces the other way, its Y axis is negated, which reverses its Z
            // axis.
            if (!outline.TryGetPlane(out plane))
                plane = new Plane(points[0], points[1], points[points.Count / 2]);
            else
            {
                Plane check = new Plane(points[0], points[1], points[points.Count / 2]);
                if (check.ZAxis * plane.ZAxis < 0)
                    plane = new Plane(plane.Origin, plane.XAxis, -plane.YAxis);
            }
            Vector3d normal = plane.ZAxis;
            normal.Unitize();
            // With projectArea and a valid direction, the points are flattened onto a plane normal
            // to direction and the area of that shadow is used. With projectArea but no valid
            // direction, the area stays 0.
            if (projectArea && direction.IsValid)
            {
                plane = new Plane(plane.Origin, direction);
                for (int j = 0; j < points.Count; j++)
                    points[j] = plane.ClosestPoint(points[j]);
                outline = new PolylineCurve(new Polyline(points));
                area = Math.Abs(AreaMassProperties.Compute(outline).Area);
            }
            outlines.Add(outline);
            areas.Add(area);
            // The node's parameters on referencePlane locate the matching point on
            // projectionPlane. From there, a unit-length ray runs along that plane's Z axis, and
            // mXformToCAD then moves it into CAD coordinates.
            referencePlane.ClosestParameter(position, out u, out v);
            Point3d projected = projectionPlane.PointAt(u, v);
            Curve ray = new LineCurve(projected, projected + projectionPlane.ZAxis);
            ray.Transform(ZenviNia.SolviFen.SolviFen.mXformToCAD);
            int loadCase = loadCases[0].Index;
            for (int j = 0; j < surfaces.Count; j++)
            {
                Curve[] overlaps;
                Point3d[] hits;
                Point3d hit;
                // When the ray misses a surface, it is extended to the surface from its start,
                // then from its end; a surface reached neither way gives this node no load.
                if (Intersection.CurveBrep(ray, surfaces[j], tol, out overlaps, out hits) && hits.Length >= 1)
                    hit = hits[0];
                else
                {
                    Curve extended = ray.ExtendByLine(CurveEnd.Start, new Brep[] { surfaces[j] });
                    if (extended != null)
                        hit = extended.PointAtStart;
                    else
                    {
                        extended = ray.ExtendByLine(CurveEnd.End, new Brep[] { surfaces[j] });
                        if (extended == null)
                            continue;
                        hit = extended.PointAtEnd;
                    }
                }
                // Surface j uses load case j. Surfaces past the end of loadCases reuse the case
                // assigned last, which is loadCases[0] if none was assigned.
                if (j < loadCases.Count)
                    loadCase = loadCases[j].Index;
                hit.Transform(Transform.ChangeBasis(Plane.WorldXY, projectionPlane));
                // The hit's Z, after the change of basis between world XY and projectionPlane,
                // times factor gives the magnitude. With area 2, Z 3 and factor 0.5, the load
                // vector is 3 times the unit direction.
                double magnitude = hit.Z * factor;
                if (loadDirection.IsValid)
                {
                    // normal was unitized, so this length test only rejects a degenerate normal.
                    if (normal.Length > tol)
                        loads.Add(new StructLoadNode(node.Index, loadCase, 0, new Vector3d(area * magnitude * loadDirection.X, area * magnitude * loadDirection.Y, area * magnitude * loadDirection.Z), new Vector3d()));
                }
                else if (normal.Length > tol)
                    loads.Add(new StructLoadNode(node.Index, loadCase, 0, new Vector3d(area * magnitude * normal.X, area * magnitude * normal.Y, area * magnitude * normal.Z), new Vector3d()));
            }
            // The stored node normal has a non-negative Z, and GetOffsetPoints reads it.
            Vector3d nodeNormal = plane.ZAxis;
            nodeNormal.Unitize();
            if (nodeNormal.Z < 0)
                nodeNormal.Reverse();
            node.Normal = nodeNormal;
            Brep[] planar = null;
            if (CreateBreps)
            {
                planar = Brep.CreatePlanarBreps(new CurveList(new Curve[] { outline }));
                if (planar != null && planar.Length > 0)
                {
                    node.TributaryBrep = planar[0];
                    ObjectAttributes attributes = RhinoDoc.ActiveDoc.CreateDefaultAttributes();
                    // With a positive OffsetDistance, a normal line of that length is drawn, and
                    // the Brep's attributes carry the node index and normal as user strings.
                    if (OffsetDistance > 0)
                    {
                        Point3d start = node.RawPoint;
                        Point3d end = node.RawPoint + nodeNormal * OffsetDistance;
                        RhinoDoc.ActiveDoc.Objects.AddCurve(new LineCurve(start, end));
                        attributes.SetUserString(StringTable.Get(27899), node.Index.ToString());
                        attributes.SetUserString(StringTable.Get(27869), nodeNormal.ToString());
                    }
                    RhinoDoc.ActiveDoc.Objects.AddBrep(planar[0], attributes);
                }
                else
                    RhinoDoc.ActiveDoc.Objects.AddCurve(outline);
            }
        }
        return loads;
    }

    /// <summary>
    /// Returns one point per Nodes slot, moved by distance along the node normal towards +Z, so a
    /// negative distance moves it below. Null slots give Point3d.Unset, and nodes without a valid
    /// normal keep the default point at the origin. With normal (0,0,1) and distance 2, the node is
    /// raised by 2.
    /// </summary>
    internal Point3d[] GetOffsetPoints(double distance)
    {
        int count = Nodes.Last + 1;
        Point3d[] points = new Point3d[count];
        for (int i = 0; i < count; i++)
        {
            SurfaceNode node = Nodes[i];
            if (node == null)
            {
                points[i] = Point3d.Unset;
                continue;
            }
            if (!node.Normal.IsValid)
                continue;
            if (distance > 0)
            {
                // A normal with negative Z is subtracted instead of added, which lands on the same
                // side as its reversed normal would.
                if (node.Normal.Z >= 0)
                    points[i] = node.RawPoint + node.Normal * distance;
                else
                    points[i] = node.RawPoint - node.Normal * distance;
            }
            else
            {
                if (node.Normal.Z >= 0)
                    points[i] = node.RawPoint + node.Normal * distance;
                else
                    points[i] = node.RawPoint - node.Normal * distance;
            }
        }
        return points;
    }

    internal void SetModelData(StructureAnalysisModel model, string name)
    {
    }
}
