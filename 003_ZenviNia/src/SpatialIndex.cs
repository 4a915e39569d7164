/*
 * Keeps a point octree over structure nodes so that a position can be matched to an existing node
 * id within a tolerance. SpatialIndex owns the root cell and grows it outward when a point lands
 * outside it. It also remembers the leaf that last took a node, so nearby inserts and lookups can
 * try that leaf first. OctreeCell holds node ids in leaves, redistributes a full leaf into up to
 * eight children through DistributeNodes, and reads coordinates back from Source.Nodes or
 * Source.SecondaryNodes by id. Tolerance lives on SpatialIndex and every cell reads it through
 * mMap, so the value in place at call time governs all containment and distance tests; lookups
 * return 0 when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using Rhino.Collections;

using ZenviNia.Structure;

/// <summary>
/// Entry point over the octree; ids stored in cells index Source.Nodes when UsePrimaryNodes is true
/// and Source.SecondaryNodes otherwise, so all ids in one index refer to the same collection.
/// </summary>
internal class SpatialIndex
{
	/// <summary>
	/// Shared by all cells through their mMap reference; it widens each cell box in ContainsPoint
	/// and sets the match radius in FindNodeId. The lookup methods overwrite it with
	/// Source.ModelTolerance, while InsertNode and RemoveNode use whatever value is current.
	/// </summary>
	internal double Tolerance;
	/// <summary>
	/// Half the edge of the first root cube, so the first node sits at the center of a 100-unit
	/// cube.
	/// </summary>
	internal double RootHalfExtent = 50;
	/// <summary>
	/// Leaf capacity; when a new id reaches a leaf already holding this many, AddNode redistributes
	/// the leaf unless every stored point lies within Tolerance of the new one.
	/// </summary>
	internal int MaxNodesPerCell = 20;
	/// <summary>
	/// Null until the first InsertNode; replaced by a larger parent each time the tree grows
	/// outward.
	/// </summary>
	protected OctreeCell RootCell;
	internal StructureModelBuilder Source;
	internal bool UsePrimaryNodes = true;
	/// <summary>
	/// Leaf that last accepted a new id in AddNode, tried before the root so runs of nearby points
	/// skip the descent. It may since have been subdivided, in which case its FindNodeId and
	/// AddNode recurse into its children.
	/// </summary>
	internal OctreeCell LastCell;

	/// <summary>
	/// isNodes selects whether ids index Source.Nodes (true) or Source.SecondaryNodes (false).
	/// </summary>
	public SpatialIndex(StructureModelBuilder source, bool isNodes)
	{
		Source = source;
		UsePrimaryNodes = isNodes;
		// Starting value only: with no active Rhino document it is 0.001, otherwise the document
		// absolute tolerance scaled by mScaleFromCAD.
		Tolerance = (Rhino.RhinoDoc.ActiveDoc == null ? 0.001 : ZenviNia.SolviFen.SolviFen.mScaleFromCAD * Rhino.RhinoDoc.ActiveDoc.ModelAbsoluteTolerance); // max tolerance between points in tree
	}
	/// <summary>
	/// Returns the id of a node within tol of mid, or within the model tolerance when tol is not
	/// positive; 0 means no match or an empty tree. Tolerance is changed for the search and set
	/// back to Source.ModelTolerance on every return path, not to its value before the call.
	/// </summary>
	internal int FindNodeWithin(Point3d mid, double tol)
	{
		Tolerance = Source.ModelTolerance;
		double orig = Tolerance;
		if (tol > 0)
			Tolerance = tol;
		double x = mid.X, y = mid.Y, z = mid.Z;
		if (RootCell == null)
		{
			Tolerance = orig;
			return 0;
		}
		else if (LastCell != null && LastCell.ContainsPoint(x, y, z))
		{
			// A miss in the cached leaf is not final, because the match may lie across a cell
			// boundary; the search then falls through to the root.
			int res = LastCell.FindNodeId(x, y, z);
			if (res > 0)
			{
				Tolerance = orig;
				return res;
			}
		}
		// Full descent from the root, reached when there is no cached leaf, the point is outside
		// it, or it returned 0.
		int res2 = RootCell.FindNodeId(x, y, z);
		Tolerance = orig;
		return res2;
	}
	/// <summary>
	/// Same lookup as FindNodeWithin but always with Source.ModelTolerance, which stays in
	/// Tolerance afterwards.
	/// </summary>
	internal int FindNodeAt(Point3d p)
	{
		Tolerance = Source.ModelTolerance;
		double x = p.X, y = p.Y, z = p.Z;
		if (RootCell == null)
			return 0;
		else if (LastCell != null && LastCell.ContainsPoint(x, y, z))
		{
			int res = LastCell.FindNodeId(x, y, z);
			if (res > 0)
				return res;
		}
		return RootCell.FindNodeId(x, y, z);
	}
	/// <summary>
	/// Adds n.Index at n.RawPoint. The first node creates the root around itself; a point inside
	/// the cached leaf or the root, each widened by Tolerance, is routed by AddNode; any other
	/// point first makes the root grow outward.
	/// </summary>
	internal void InsertNode(StructNode n)
	{
		Point3d pt = n.RawPoint;
		double x = pt.X, y = pt.Y, z = pt.Z;
		if (RootCell == null)
		{
			// Root cube spans the point plus or minus RootHalfExtent on each axis, e.g. a first
			// point at (10, 0, 5) gives a box from (-40, -50, -45) to (60, 50, 55).
			double xmin = x - RootHalfExtent, xmax = x + RootHalfExtent;
			double ymin = y - RootHalfExtent, ymax = y + RootHalfExtent;
			double zmin = z - RootHalfExtent, zmax = z + RootHalfExtent;
			RootCell = new OctreeCell(xmin, xmax, ymin, ymax, zmin, zmax, this);
			RootCell.AddNode(n.Index, x, y, z);
		}
		else if (LastCell != null && LastCell.ContainsPoint(x, y, z))
			LastCell.AddNode(n.Index, x, y, z);
		else if (RootCell.ContainsPoint(x, y, z))
			RootCell.AddNode(n.Index, x, y, z);
		else
		{// expand root cell
			// Each pass doubles the root edge on all three axes and makes the old root one octant
			// of the new one, so the new center is a corner of the old box and AddNode's center
			// split lines up with it. E.g. a root spanning x 0 to 100 and a point at x = 250 takes
			// two passes, to 0..200 and then 0..400.
			while (!RootCell.ContainsPoint(x, y, z))
			{
				// Edge of the current root along x; the root starts as a cube and each pass grows
				// every axis by this amount, so it serves for all three.
				double size = RootCell.MaxX - RootCell.MinX;
				// A z on MinZ or within Tolerance above it counts as below, so the root grows
				// downward in z even when the point lies just inside; y and x then choose the
				// other two directions the same way.
				if (z <= RootCell.MinZ || z - RootCell.MinZ <= Tolerance)		//below
				{
					if (y <= RootCell.MinY || y - RootCell.MinY <= Tolerance)
					{
						if (x <= RootCell.MinX || x - RootCell.MinX <= Tolerance)
						{
							// Grows toward lower x, y and z; the old root becomes the upper-x,
							// upper-y, upper-z octant, the slot AddNode fills as ChildLowHighHigh.
							OctreeCell tmp = new OctreeCell(RootCell.MinX - size, RootCell.MaxX, RootCell.MinY - size, RootCell.MaxY, RootCell.MinZ - size, RootCell.MaxZ, this)
							{
								ChildLowHighHigh = RootCell,
								IsSubdivided = true
							};
							RootCell = tmp;
						}
						else
						{
							// Grows toward higher x and lower y and z; the old root fills the
							// lower-x, upper-y, upper-z octant, which AddNode fills as
							// ChildHighHighHigh.
							OctreeCell tmp = new OctreeCell(RootCell.MinX, RootCell.MaxX + size, RootCell.MinY - size, RootCell.MaxY, RootCell.MinZ - size, RootCell.MaxZ, this)
							{
								ChildHighHighHigh = RootCell,
								IsSubdivided = true
							};
							RootCell = tmp;
						}
					}
					else if (x <= RootCell.MinX || x - RootCell.MinX <= Tolerance)
					{
						OctreeCell tmp = new OctreeCell(RootCell.MinX - size, RootCell.MaxX, RootCell.MinY, RootCell.MaxY + size, RootCell.MinZ - size, RootCell.MaxZ, this)
						{
							ChildHighLowHigh = RootCell,
							IsSubdivided = true
						};
						RootCell = tmp;
					}
					else
					{
						OctreeCell tmp = new OctreeCell(RootCell.MinX, RootCell.MaxX + size, RootCell.MinY, RootCell.MaxY + size, RootCell.MinZ - size, RootCell.MaxZ, this)
						{
							ChildLowLowHigh = RootCell,
							IsSubdivided = true
						};
						RootCell = tmp;
					}
				}
				else if (z > RootCell.MaxZ)		//above
				{
					if (y <= RootCell.MinY || y - RootCell.MinY <= Tolerance)
					{
						if (x <= RootCell.MinX || x - RootCell.MinX <= Tolerance)
						{
							OctreeCell tmp = new OctreeCell(RootCell.MinX - size, RootCell.MaxX, RootCell.MinY - size, RootCell.MaxY, RootCell.MinZ, RootCell.MaxZ + size, this)
							{
								ChildLowHighLow = RootCell,
								IsSubdivided = true
							};
							RootCell = tmp;
						}
						else
						{
							OctreeCell tmp = new OctreeCell(RootCell.MinX, RootCell.MaxX + size, RootCell.MinY - size, RootCell.MaxY, RootCell.MinZ, RootCell.MaxZ + size, this)
							{
								ChildHighHighLow = RootCell,
								IsSubdivided = true
							};
							RootCell = tmp;
						}
					}
					else if (x <= RootCell.MinX || x - RootCell.MinX <= Tolerance)
					{
						OctreeCell tmp = new OctreeCell(RootCell.MinX - size, RootCell.MaxX, RootCell.MinY, RootCell.MaxY + size, RootCell.MinZ, RootCell.MaxZ + size, this)
						{
							ChildHighLowLow = RootCell,
							IsSubdivided = true
						};
						RootCell = tmp;
					}
					else
					{
						OctreeCell tmp = new OctreeCell(RootCell.MinX, RootCell.MaxX + size, RootCell.MinY, RootCell.MaxY + size, RootCell.MinZ, RootCell.MaxZ + size, this)
						{
							ChildLowLowLow = RootCell,
							IsSubdivided = true
						};
						RootCell = tmp;
					}
				}
				else if (y <= RootCell.MinY || y - RootCell.MinY <= Tolerance)
				{
					// Here z is within the root, yet the new root still grows toward higher z, so
					// the old root takes a low-z octant.
					if (x <= RootCell.MinX || x - RootCell.MinX <= Tolerance)
					{
						OctreeCell tmp = new OctreeCell(RootCell.MinX - size, RootCell.MaxX, RootCell.MinY - size, RootCell.MaxY, RootCell.MinZ, RootCell.MaxZ + size, this)
						{
							ChildLowHighLow = RootCell,
							IsSubdivided = true
						};
						RootCell = tmp;
					}
					else
					{
						OctreeCell tmp = new OctreeCell(RootCell.MinX, RootCell.MaxX + size, RootCell.MinY - size, RootCell.MaxY, RootCell.MinZ, RootCell.MaxZ + size, this)
						{
							ChildHighHighLow = RootCell,
							IsSubdivided = true
						};
						RootCell = tmp;
					}
				}
				else if (y > RootCell.MaxY)
				{
					if (x <= RootCell.MinX || x - RootCell.MinX <= Tolerance)
					{
						OctreeCell tmp = new OctreeCell(RootCell.MinX - size, RootCell.MaxX, RootCell.MinY, RootCell.MaxY + size, RootCell.MinZ, RootCell.MaxZ + size, this)
						{
							ChildHighLowLow = RootCell,
							IsSubdivided = true
						};
						RootCell = tmp;
					}
					else
					{
						OctreeCell tmp = new OctreeCell(RootCell.MinX, RootCell.MaxX + size, RootCell.MinY, RootCell.MaxY + size, RootCell.MinZ, RootCell.MaxZ + size, this)
						{
							ChildLowLowLow = RootCell,
							IsSubdivided = true
						};
						RootCell = tmp;
					}
				}
				else if (x <= RootCell.MinX || x - RootCell.MinX <= Tolerance)
				{
					// Reached when y and z are already inside the widened root, so only x is
					// outside; x on or within Tolerance above MinX grows toward lower x.
					OctreeCell tmp = new OctreeCell(RootCell.MinX - size, RootCell.MaxX, RootCell.MinY, RootCell.MaxY + size, RootCell.MinZ, RootCell.MaxZ + size, this)
					{
						ChildHighLowLow = RootCell,
						IsSubdivided = true
					};
					RootCell = tmp;
				}
				else
				{
					OctreeCell tmp = new OctreeCell(RootCell.MinX, RootCell.MaxX + size, RootCell.MinY, RootCell.MaxY + size, RootCell.MinZ, RootCell.MaxZ + size, this)
					{
						ChildLowLowLow = RootCell,
						IsSubdivided = true
					};
					RootCell = tmp;
				}
			}
			// AddNode descends from the new root by octant and creates the child the point falls
			// in when that slot is still null.
			RootCell.IsSubdivided = true;
			RootCell.AddNode(n.Index, x, y, z);
		}
	}
	/// <summary>
	/// Searches from the root at n.RawPoint, so the node must still sit where it was inserted;
	/// nothing happens when the tree is empty or the point lies outside the root widened by
	/// Tolerance.
	/// </summary>
	internal void RemoveNode(StructNode n)
	{
		Point3d p = n.RawPoint;
		if (RootCell != null && RootCell.ContainsPoint(p.X, p.Y, p.Z))
			RootCell.RemoveNodeId(n.Index, p.X, p.Y, p.Z);
	}
}

/// <summary>
/// One axis-aligned box of the octree: a leaf keeps node ids in NodeIds, and a subdivided cell
/// keeps up to eight children and routes through its center.
/// </summary>
internal class OctreeCell //AABB tree
{
	/// <summary>
	/// Which octant each slot covers is fixed by the bounds passed in AddNode and DistributeNodes,
	/// e.g. ChildHighHighLow spans MinX..CenterX, CenterY..MaxY, MinZ..CenterZ.
	/// </summary>
	internal OctreeCell ChildLowLowLow, ChildHighLowLow, ChildHighHighLow, ChildLowHighLow, ChildLowLowHigh, ChildHighLowHigh, ChildHighHighHigh, ChildLowHighHigh;		// child cells
	/// <summary>
	/// Once set, FindNodeId and RemoveNodeId only descend into children and no longer read this
	/// cell's own NodeIds.
	/// </summary>
	internal bool IsSubdivided = false;
	internal double MinX, MaxX, MinY, MaxY, MinZ, MaxZ,	// XYZ min max bounding box values
					CenterX, CenterY, CenterZ; // used to find point
	/// <summary>
	/// Gives the min corner, the max corner, then the center, each rounded to three decimals.
	/// </summary>
	public override string ToString()
	{
		return "X: " + Math.Round(MinX, 3).ToString() + " to " + Math.Round(MinY, 3).ToString() + " to " + Math.Round(MinZ, 3).ToString() +
				"\t\tY: " + Math.Round(MaxX, 3).ToString() + " to " + Math.Round(MaxY, 3).ToString() + " to " + Math.Round(MaxZ, 3).ToString() +
				"\t\tZ: " + Math.Round(CenterX, 3).ToString() + " to " + Math.Round(CenterY, 3).ToString() + " to " + Math.Round(CenterZ, 3).ToString();
	}
	/// <summary>
	/// Leaf contents; each id indexes Source.Nodes or Source.SecondaryNodes according to
	/// mMap.UsePrimaryNodes.
	/// </summary>
	protected List<int> NodeIds = new List<int>();				// Ids of nodes within octant
	/// <summary>
	/// Owning index, read for Tolerance, MaxNodesPerCell, Source and LastCell.
	/// </summary>
	SpatialIndex mMap;
	/// <summary>
	/// Child slots start null and are filled on demand; centers are cached because every routing
	/// step compares against them.
	/// </summary>
	public OctreeCell(double pxmin, double pxmax, double pymin, double pymax, double pzmin, double pzmax, SpatialIndex m)
	{
		mMap = m;
		ChildLowLowLow = null;
		ChildHighLowLow = null;
		ChildHighHighLow = null;
		ChildLowHighLow = null;
		ChildLowLowHigh = null;
		ChildHighLowHigh = null;
		ChildHighHighHigh = null;
		ChildLowHighHigh = null;

		MinX = pxmin;
		MaxX = pxmax;
		MinY = pymin;
		MaxY = pymax;
		MinZ = pzmin;
		MaxZ = pzmax;
		CenterX = (pxmin + pxmax) / 2;
		CenterY = (pymin + pymax) / 2;
		CenterZ = (pzmin + pzmax) / 2;
	}
	/// <summary>
	/// True when the point lies in the box or at most Tolerance outside any face, e.g. with
	/// Tolerance 0.01 and MaxX 10, x = 10.005 is inside and 10.02 is not.
	/// </summary>
	public bool ContainsPoint(double px, double py, double pz) // box inflated by tolerance
	{
		if (px < MinX && MinX - px > mMap.Tolerance)
			return false; //X outside
		if (px > MaxX && px - MaxX > mMap.Tolerance)
			return false; //X outside
		if (py < MinY && MinY - py > mMap.Tolerance)
			return false; //Y outside
		if (py > MaxY && py - MaxY > mMap.Tolerance)
			return false; //Y outside
		if (pz < MinZ)
		{
			if (MinZ - pz > mMap.Tolerance)
				return false;	//Z outside
		}
		if (pz > MaxZ )
		{
			if (pz - MaxZ > mMap.Tolerance)
				return false;	//Z outside
		}
		return true;
	}

	/// <summary>
	/// Returns the first id found within Tolerance of the point, or 0. A subdivided cell visits
	/// every child whose half on each axis holds the point or whose center plane lies within
	/// Tolerance of it, so a point near a split plane is searched on both sides; children are tried
	/// in a fixed order and the first positive result wins.
	/// </summary>
	internal int FindNodeId(double xpos, double ypos, double zpos)
	{
		if (IsSubdivided)
		{
			if (zpos <= CenterZ || zpos - CenterZ <= mMap.Tolerance)
			{
				if (ypos <= CenterY || ypos - CenterY <= mMap.Tolerance)
				{
					if (xpos <= CenterX || xpos - CenterX <= mMap.Tolerance)
					{
						if (ChildLowLowLow != null)
						{
							int tmp = ChildLowLowLow.FindNodeId(xpos, ypos, zpos);
							if (tmp > 0)
								return tmp;
						}
					}
					if (xpos > CenterX || CenterX - xpos <= mMap.Tolerance)
					{
						if (ChildHighLowLow != null)
						{
							int tmp = ChildHighLowLow.FindNodeId(xpos, ypos, zpos);
							if (tmp > 0)
								return tmp;
						}
					}
				}
				if (ypos > CenterY || CenterY - ypos <= mMap.Tolerance)
				{
					if (xpos <= CenterX || xpos - CenterX <= mMap.Tolerance)
					{
						if (ChildHighHighLow != null)
						{
							int tmp = ChildHighHighLow.FindNodeId(xpos, ypos, zpos);
							if (tmp > 0)
								return tmp;
						}
					}
					if (xpos > CenterX || CenterX - xpos <= mMap.Tolerance)
					{
						if (ChildLowHighLow != null)
						{
							int tmp = ChildLowHighLow.FindNodeId(xpos, ypos, zpos);
							if (tmp > 0)
								return tmp;
						}
					}
				}
			}
			if (zpos > CenterZ || CenterZ - zpos <= mMap.Tolerance)
			{
				if (ypos <= CenterY || ypos - CenterY <= mMap.Tolerance)
				{
					if (xpos <= CenterX || xpos - CenterX <= mMap.Tolerance)
					{
						if (ChildLowLowHigh != null)
						{
							int tmp = ChildLowLowHigh.FindNodeId(xpos, ypos, zpos);
							if (tmp > 0)
								return tmp;
						}
					}
					if (xpos > CenterX || CenterX - xpos <= mMap.Tolerance)
					{
						if (ChildHighLowHigh != null)
						{
							int tmp = ChildHighLowHigh.FindNodeId(xpos, ypos, zpos);
							if (tmp > 0)
								return tmp;
						}
					}
				}
				if (ypos > CenterY || CenterY - ypos <= mMap.Tolerance)
				{
					if (xpos <= CenterX || xpos - CenterX <= mMap.Tolerance)
					{
						if (ChildHighHighHigh != null)
						{
							int tmp = ChildHighHighHigh.FindNodeId(xpos, ypos, zpos);
							if (tmp > 0)
								return tmp;
						}
					}
					if (xpos > CenterX || CenterX - xpos <= mMap.Tolerance)
					{
						if (ChildLowHighHigh != null)
							return ChildLowHighHigh.FindNodeId(xpos, ypos, zpos);
					}
				}
			}
			return 0;
		}

		//find node
		double compare = mMap.Tolerance * mMap.Tolerance;
		// Linear scan over the leaf; ids whose node slot is null are skipped.
		for (int i = 0; i < NodeIds.Count; i++)
		{
			StructNode n;
			if (mMap.UsePrimaryNodes)
				n = mMap.Source.Nodes[NodeIds[i]];
			else
				n = mMap.Source.SecondaryNodes[NodeIds[i]];
			if (n != null)
			{
				Point3d p = n.RawPoint;
				double xFactor = xpos - p.X;
				xFactor *= xFactor;
				// Staged early exit: x alone, then x and y, then all three must stay under the
				// squared radius. E.g. Tolerance 0.01 gives 0.0001, and an offset of (0.006,
				// 0.006, 0.006) passes x (0.000036) and xy (0.000072) but fails at 0.000108.
				if (xFactor < compare)
				{
					double yFactor = ypos - p.Y;
					double r2 = xFactor + (yFactor * yFactor);
					if (r2 < compare)
					{
						double zFactor = zpos - p.Z;
						r2 += (zFactor * zFactor);
						if (r2 < compare)
							return NodeIds[i];
					}
				}
			}
		}

		return 0;
	}
	/// <summary>
	/// A subdivided cell routes strictly by its center, sending values equal to the center to the
	/// lower side with no tolerance, and creates the target child with its octant bounds when null.
	/// At a leaf the id is stored, or the full leaf is redistributed.
	/// </summary>
	public void AddNode(int nodeID, double xpos, double ypos, double zpos)
	{
		if (IsSubdivided)
		{
			if (zpos <= CenterZ)
			{
				if (ypos <= CenterY)
				{
					if (xpos <= CenterX)
					{
						if (ChildLowLowLow == null)
							ChildLowLowLow = new OctreeCell(MinX, CenterX, MinY, CenterY, MinZ, CenterZ, mMap);
						ChildLowLowLow.AddNode(nodeID, xpos, ypos, zpos);
						return;
					}
					else   //xpos > CenterX 
					{
						if (ChildHighLowLow == null)
							ChildHighLowLow = new OctreeCell(CenterX, MaxX, MinY, CenterY, MinZ, CenterZ, mMap);
						ChildHighLowLow.AddNode(nodeID, xpos, ypos, zpos);
						return;
					}
				}
				else	//(ypos > CenterY) 
				{
					if (xpos <= CenterX)
					{
						if (ChildHighHighLow == null)
							ChildHighHighLow = new OctreeCell(MinX, CenterX, CenterY, MaxY, MinZ, CenterZ, mMap);
						ChildHighHighLow.AddNode(nodeID, xpos, ypos, zpos);
						return;
					}
					else //xpos > CenterX 
					{
						if (ChildLowHighLow == null)
							ChildLowHighLow = new OctreeCell(CenterX, MaxX, CenterY, MaxY, MinZ, CenterZ, mMap);
						ChildLowHighLow.AddNode(nodeID, xpos, ypos, zpos);
						return;
					}
				}
			}
			else  //zpos > CenterZ 
			{
				if (ypos <= CenterY)
				{
					if (xpos <= CenterX)
					{
						if (ChildLowLowHigh == null)
							ChildLowLowHigh = new OctreeCell(MinX, CenterX, MinY, CenterY, CenterZ, MaxZ, mMap);
						ChildLowLowHigh.AddNode(nodeID, xpos, ypos, zpos);
						return;
					}
					else   //xpos > CenterX 
					{
						if (ChildHighLowHigh == null)
							ChildHighLowHigh = new OctreeCell(CenterX, MaxX, MinY, CenterY, CenterZ, MaxZ, mMap);
						ChildHighLowHigh.AddNode(nodeID, xpos, ypos, zpos);
						return;
					}
				}
				else	//ypos > CenterY 
				{
					if (xpos <= CenterX)
					{
						if (ChildHighHighHigh == null)
							ChildHighHighHigh = new OctreeCell(MinX, CenterX, CenterY, MaxY, CenterZ, MaxZ, mMap);
						ChildHighHighHigh.AddNode(nodeID, xpos, ypos, zpos);
						return;
					}
					else	//xpos > CenterX 
					{
						if (ChildLowHighHigh == null)
							ChildLowHighHigh = new OctreeCell(CenterX, MaxX, CenterY, MaxY, CenterZ, MaxZ, mMap);
						ChildLowHighHigh.AddNode(nodeID, xpos, ypos, zpos);
						return;
					}
				}
			}
		}
		// An id already in this leaf is ignored and does not update LastCell.
		if (!NodeIds.Contains(nodeID))
		{
			// Recorded before any split, so LastCell can point at a cell that DistributeNodes then
			// subdivides.
			mMap.LastCell = this;
			if (NodeIds.Count < mMap.MaxNodesPerCell)
			{
				NodeIds.Add(nodeID);
				return;
			}
			else
			{ //refit
				// Full leaf: gather the stored nodes and test whether every one lies within
				// Tolerance of the new point. If so, no split could separate them and the id is
				// appended past MaxNodesPerCell; otherwise the stored nodes and the new one are
				// redistributed.
				List<StructNode> pts = new List<StructNode>(NodeIds.Count + 1);
				bool close = true;
				Point3d point = new Point3d(xpos, ypos, zpos);
				if (mMap.UsePrimaryNodes)
				{
					foreach (int i in NodeIds)
					{
						StructNode n = mMap.Source.Nodes[i];
						if (close)
						{
							if (n.RawPoint.DistanceTo(point) > mMap.Tolerance)
								close = false;
						}
						pts.Add(n);
					}
				}
				else
				{
					foreach (int i in NodeIds)
					{
						StructNode n = mMap.Source.SecondaryNodes[i];
						if (close)
						{
							if (n.RawPoint.DistanceTo(point) > mMap.Tolerance)
								close = false;
						}
						pts.Add(n);
					}
				}
				if (close)
					NodeIds.Add(nodeID);
				else
				{
					// The new node is not read from Source; a StructNode is built from the id and
					// the given coordinates so DistributeNodes can place it like the others.
					StructNode n = new StructNode(nodeID, new Point3d(xpos, ypos, zpos));
					pts.Add(n);

					// With MaxNodesPerCell + 1 points this call can subdivide the cell and push
					// every id into new children.
					DistributeNodes(pts);
					NodeIds.Clear();
				}
			}
		}
	}
	/// <summary>
	/// Returns true once some descendant removed the id, trying children in the same order as
	/// FindNodeId and only those the point falls into or lies near. The coordinates must therefore
	/// be the ones the node was stored under; a leaf removes the id by value.
	/// </summary>
	public bool RemoveNodeId(int nodeID, double xpos, double ypos, double zpos)
	{
		if (IsSubdivided)
		{
			if (zpos <= CenterZ || zpos - CenterZ <= mMap.Tolerance)
			{
				if (ypos <= CenterY || ypos - CenterY <= mMap.Tolerance)
				{
					if (xpos <= CenterX || xpos - CenterX <= mMap.Tolerance)
					{
						if (ChildLowLowLow != null && ChildLowLowLow.RemoveNodeId(nodeID, xpos, ypos, zpos))
							return true;
					}
					if (xpos > CenterX || CenterX - xpos <= mMap.Tolerance)
					{
						if (ChildHighLowLow != null && ChildHighLowLow.RemoveNodeId(nodeID, xpos, ypos, zpos))
							return true;
					}
				}
				if (ypos > CenterY || ypos - CenterY <= mMap.Tolerance)
				{
					if (xpos <= CenterX || xpos - CenterX <= mMap.Tolerance)
					{
						if (ChildHighHighLow != null && ChildHighHighLow.RemoveNodeId(nodeID, xpos, ypos, zpos))
							return true;
					}
					if (xpos > CenterX || CenterX - xpos <= mMap.Tolerance)
					{
						if (ChildLowHighLow != null && ChildLowHighLow.RemoveNodeId(nodeID, xpos, ypos, zpos))
							return true;
					}
				}
			}
			if (zpos > CenterZ || CenterZ - zpos <= mMap.Tolerance)
			{
				if (ypos <= CenterY || ypos - CenterY <= mMap.Tolerance)
				{
					if (xpos <= CenterX || xpos - CenterX <= mMap.Tolerance)
					{
						if (ChildLowLowHigh != null && ChildLowLowHigh.RemoveNodeId(nodeID, xpos, ypos, zpos))
							return true;
					}
					if (xpos > CenterX || CenterX - xpos <= mMap.Tolerance)
					{
						if (ChildHighLowHigh != null && ChildHighLowHigh.RemoveNodeId(nodeID, xpos, ypos, zpos))
							return true;
					}
				}
				if (ypos > CenterY || CenterY - ypos <= mMap.Tolerance)
				{
					if (xpos <= CenterX || xpos - CenterX <= mMap.Tolerance)
					{
						if (ChildHighHighHigh != null && ChildHighHighHigh.RemoveNodeId(nodeID, xpos, ypos, zpos))
							return true;
					}
					if (xpos > CenterX || CenterX - xpos <= mMap.Tolerance)
					{
						if (ChildLowHighHigh != null)
							return ChildLowHighHigh.RemoveNodeId(nodeID, xpos, ypos, zpos);
					}
				}
			}
			return false;
		}
		if (NodeIds.Contains(nodeID))
		{
			NodeIds.Remove(nodeID);
			return true;
		}
		return false;
	}
	/// <summary>
	/// Rebuilds this cell from a list of nodes. Fewer than MaxNodesPerCell points, or points all
	/// within Tolerance of the first, stay here as a leaf. Otherwise the cell is subdivided, each
	/// point goes to one octant, and a child is created and recursed into only for a non-empty
	/// octant.
	/// </summary>
	public void DistributeNodes(List<StructNode> pts)
	{
		// Existing children are discarded, so whatever they held is no longer reachable from this
		// cell.
		ChildLowLowLow = null;
		ChildHighLowLow = null;
		ChildHighHighLow = null;
		ChildLowHighLow = null;
		ChildLowLowHigh = null;
		ChildHighLowHigh = null;
		ChildHighHighHigh = null;
		ChildLowHighHigh = null;

		if (pts.Count < mMap.MaxNodesPerCell || AllWithinTolerance(pts))
		{
			// Ids are appended to NodeIds rather than replacing its contents.
			for (int i = 0; i < pts.Count; i++)
				NodeIds.Add(pts[i].Index);
		}
		else //SEGMENTATION
		{
			IsSubdivided = true;
			// pts1 to pts8 go in turn to ChildLowLowLow, ChildHighLowLow, ChildHighHighLow,
			// ChildLowHighLow, ChildLowLowHigh, ChildHighLowHigh, ChildHighHighHigh and
			// ChildLowHighHigh, with the same octant bounds AddNode uses.
			List<StructNode> pts1 = new List<StructNode>(), pts2 = new List<StructNode>(), pts3 = new List<StructNode>(), pts4 = new List<StructNode>(), pts5 = new List<StructNode>(), pts6 = new List<StructNode>(), pts7 = new List<StructNode>(), pts8 = new List<StructNode>();


			for (int i = 0; i < pts.Count; i++)
			{
				Point3d pt = pts[i].RawPoint;
				double x = pt.X, y = pt.Y, z = pt.Z;
				// Each point lands in exactly one list. A coordinate above the center by no more
				// than Tolerance goes to the lower side, unlike AddNode's strict split; e.g. with
				// CenterX 0 and Tolerance 0.01, x = 0.005 goes to a low-x list here.
				if (z <= CenterZ || z - CenterZ <= mMap.Tolerance)
				{
					if (y <= CenterY || y - CenterY <= mMap.Tolerance)
					{
						if (x <= CenterX || x - CenterX <= mMap.Tolerance)
							pts1.Add(pts[i]);
						else	//(x > CenterX) 
							pts2.Add(pts[i]);
					}
					else	//(y > CenterY)
					{
						if (x <= CenterX || x - CenterX <= mMap.Tolerance)
							pts3.Add(pts[i]);
						else	//(x > CenterX) 
							pts4.Add(pts[i]);
					}
				}
				else	//(z > CenterZ) 
				{
					if (y <= CenterY || y - CenterY <= mMap.Tolerance)
					{
						if (x <= CenterX || x - CenterX <= mMap.Tolerance)
							pts5.Add(pts[i]);
						else	//(x > CenterX) 
							pts6.Add(pts[i]);
					}
					else	//(y > CenterY) 
					{
						if (x <= CenterX || x - CenterX <= mMap.Tolerance)
							pts7.Add(pts[i]);
						else	//(x > CenterX)
							pts8.Add(pts[i]);
					}
				}
			}

			if (pts1.Count > 0)
			{
				ChildLowLowLow = new OctreeCell(MinX, CenterX, MinY, CenterY, MinZ, CenterZ, mMap);
				ChildLowLowLow.DistributeNodes(pts1);
			}
			if (pts2.Count > 0)
			{
				ChildHighLowLow = new OctreeCell(CenterX, MaxX, MinY, CenterY, MinZ, CenterZ, mMap);
				ChildHighLowLow.DistributeNodes(pts2);
			}
			if (pts3.Count > 0)
			{
				ChildHighHighLow = new OctreeCell(MinX, CenterX, CenterY, MaxY, MinZ, CenterZ, mMap);
				ChildHighHighLow.DistributeNodes(pts3);
			}
			if (pts4.Count > 0)
			{
				ChildLowHighLow = new OctreeCell(CenterX, MaxX, CenterY, MaxY, MinZ, CenterZ, mMap);
				ChildLowHighLow.DistributeNodes(pts4);
			}
			if (pts5.Count > 0)
			{
				ChildLowLowHigh = new OctreeCell(MinX, CenterX, MinY, CenterY, CenterZ, MaxZ, mMap);
				ChildLowLowHigh.DistributeNodes(pts5);
			}
			if (pts6.Count > 0)
			{
				ChildHighLowHigh = new OctreeCell(CenterX, MaxX, MinY, CenterY, CenterZ, MaxZ, mMap);
				ChildHighLowHigh.DistributeNodes(pts6);
			}
			if (pts7.Count > 0)
			{
				ChildHighHighHigh = new OctreeCell(MinX, CenterX, CenterY, MaxY, CenterZ, MaxZ, mMap);
				ChildHighHighHigh.DistributeNodes(pts7);
			}
			if (pts8.Count > 0)
			{
				ChildLowHighHigh = new OctreeCell(CenterX, MaxX, CenterY, MaxY, CenterZ, MaxZ, mMap);
				ChildLowHighHigh.DistributeNodes(pts8);
			}
		}
	}
	// True when every point lies within Tolerance of the first, so splitting could not separate them.
	private bool AllWithinTolerance(List<StructNode> pts)
	{
		// An empty list counts as coincident.
		if (pts.Count == 0)
			return true;
		Point3d first = pts[0].RawPoint;
		foreach (StructNode n in pts)
		{
			if (n.RawPoint.DistanceTo(first) > mMap.Tolerance)
				return false;
		}
		return true;
	}
	/// <summary>
	/// Square root of SquaredDistanceToNodeBox.
	/// </summary>
	public double DistanceToNodeBox(double xpos, double ypos, double zpos)
	{
		return Math.Sqrt(SquaredDistanceToNodeBox(xpos, ypos, zpos));
	}
	/// <summary>
	/// Squared distance from the point to the box corner farthest from it: on each axis the far
	/// face is taken, or half the edge when the point sits exactly on the center. E.g. a box
	/// spanning 0 to 10 on each axis and the point (2, 5, 12) give 8² + 5² + 12² = 233.
	/// </summary>
	public double SquaredDistanceToNodeBox(double xpos, double ypos, double zpos)
	{
		double dx = CenterX - MinX;
		if (xpos < CenterX)
			dx = MaxX - xpos;
		else if (xpos > CenterX)
			dx = xpos - MinX;
		double dy = CenterY - MinY;
		if (ypos < CenterY)
			dy = MaxY - ypos;
		else if (ypos > CenterY)
			dy = ypos - MinY;
		double dz = CenterZ - MinZ;
		if (zpos < CenterZ)
			dz = MaxZ - zpos;
		else if (zpos > CenterZ)
			dz = zpos - MinZ;
		return dx * dx + dy * dy + dz * dz;
	}
	/// <summary>
	/// Square root of SquaredDistanceToCellBounds.
	/// </summary>
	public double DistanceToCellBounds(double xpos, double ypos, double zpos)
	{
		return Math.Sqrt(SquaredDistanceToCellBounds(xpos, ypos, zpos));
	}
	/// <summary>
	/// Squared distance to the nearest point of the box, 0 inside it; each axis adds only the gap
	/// past the nearer face. E.g. a box spanning 0 to 10 on each axis and the point (12, 5, -3)
	/// give 2² + 0 + 3² = 13.
	/// </summary>
	public double SquaredDistanceToCellBounds(double xpos, double ypos, double zpos)
	{
		double dx = 0, dy = 0, dz = 0;
		if (xpos < MinX)
			dx = MinX - xpos;
		else if (xpos > MaxX)
			dx = xpos - MaxX;
		if (ypos < MinY)
			dy = MinY - ypos;
		else if (ypos > MaxY)
			dy = ypos - MaxY;
		if (zpos < MinZ)
			dz = MinZ - zpos;
		else if (zpos > MaxZ)
			dz = zpos - MaxZ;
		return dx * dx + dy * dy + dz * dz;
	}
}
