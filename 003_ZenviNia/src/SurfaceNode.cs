using System;
using System.Collections.Generic;
using Rhino.Geometry;

// State of the way out of a surface node along one of its links while loops are traced.
internal enum VisitState { Unvisited, Visited, Boundary }

// One way out of a surface node: the node it reaches and the element along it (0 for a link that
// closes a dead end).
internal class NodeLink
{
    internal SurfaceNode Node;
    internal int ElementIndex;
    internal NodeLink(SurfaceNode node, int elementIndex)
    {
        Node = node;
        ElementIndex = elementIndex;
    }
}

// A node of the graph StructureSurfaceBuilder traces loops in. Its links are kept in turning order
// around the node (anticlockwise seen from the side its normal points to, upward first), so a walk
// that leaves each node by the link before the one it came in by goes round one face, the face on
// its left. State, loop centroid and link share one index.
internal class SurfaceNode
{
    internal int Index;
    internal Point3d RawPoint;
    internal Guid Guid;
    internal int ConnectionCount;
    internal bool Visited;
    internal bool IsBoundary;
    internal double Weight;
    internal double MaxNeighbourWeight;
    internal Vector3d Normal = Vector3d.Unset;
    internal Brep TributaryBrep;
    internal List<NodeLink> Links = new List<NodeLink>();
    internal List<VisitState> States = new List<VisitState>();
    internal List<Point3d> LoopCentroids = new List<Point3d>();
    internal SurfaceNode[] BoundaryNeighbours = new SurfaceNode[2];

    internal SurfaceNode(int index, Point3d point)
    {
        Index = index;
        RawPoint = point;
    }

    // A second link to the same node is not added, so an edge shared by two area elements is one
    // link.
    internal bool AddLink(SurfaceNode node, int elementIndex)
    {
        if (node == null || node.Index == Index || Links.Exists(x => x.Node.Index == node.Index))
            return false;
        Links.Add(new NodeLink(node, elementIndex));
        States.Add(VisitState.Unvisited);
        LoopCentroids.Add(Point3d.Unset);
        SortLinks();
        return true;
    }

    // Orders the links by their angle around the plane they span. The plane's normal points up
    // (or along +Y, then +X, for a vertical plane) so neighbouring nodes turn the same way.
    private void SortLinks()
    {
        if (Links.Count < 3)
            return;
        Vector3d x = Links[0].Node.RawPoint - RawPoint, normal = Vector3d.Zero;
        for (int i = 1; i < Links.Count && normal.IsTiny(1e-12); i++)
            normal = Vector3d.CrossProduct(x, Links[i].Node.RawPoint - RawPoint);
        if (normal.IsTiny(1e-12))
            return;
        normal.Unitize();
        if (normal.Z < -1e-9 || (Math.Abs(normal.Z) <= 1e-9 && (normal.Y < -1e-9 || (Math.Abs(normal.Y) <= 1e-9 && normal.X < 0))))
            normal = -normal;
        x.Unitize();
        Vector3d y = Vector3d.CrossProduct(normal, x);
        double[] angles = new double[Links.Count];
        int[] order = new int[Links.Count];
        for (int i = 0; i < Links.Count; i++)
        {
            Vector3d d = Links[i].Node.RawPoint - RawPoint;
            double a = Math.Atan2(d * y, d * x);
            angles[i] = a < 0 ? a + 2 * Math.PI : a;
            order[i] = i;
        }
        Array.Sort(angles, order);
        List<NodeLink> links = new List<NodeLink>();
        List<VisitState> states = new List<VisitState>();
        List<Point3d> centroids = new List<Point3d>();
        foreach (int i in order)
        {
            links.Add(Links[i]);
            states.Add(States[i]);
            centroids.Add(LoopCentroids[i]);
        }
        Links = links;
        States = states;
        LoopCentroids = centroids;
    }

    // The link to take on leaving this node after coming in from node fromIndex: the one before
    // the link back to it in turning order; 0 when no link leads back.
    internal int NextLinkIndex(int fromIndex)
    {
        int i = Links.FindIndex(x => x.Node.Index == fromIndex);
        if (i < 0)
            return 0;
        return (i + Links.Count - 1) % Links.Count;
    }

    // Marks the node as reached by a flood fill and gives the indices of the nodes it links to,
    // or null when it has no link.
    internal List<int> GetNeighbourIds()
    {
        Visited = true;
        if (Links.Count == 0)
            return null;
        return Links.ConvertAll(x => x.Node.Index);
    }
}
