using System.Collections.Generic;
using Rhino.DocObjects;
using Rhino.Geometry;

// A row of picked point objects (StructureModelImporter.CreateElementsBetweenPointRows): their
// locations in order along the row, and the object at a location.
class PointObjectSet
{
    internal List<PointObject> Objects;

    internal PointObjectSet(List<PointObject> objects)
    {
        Objects = objects;
    }

    // The locations ordered from one end of the row to the other (the two points farthest apart
    // are its ends); a point within tol of one already taken is left out.
    internal List<Point3d> OrderedPoints(double tol)
    {
        List<Point3d> points = new List<Point3d>();
        foreach (PointObject po in Objects)
        {
            Point3d p = po.PointGeometry.Location;
            if (!points.Exists(x => x.DistanceTo(p) <= tol))
                points.Add(p);
        }
        if (points.Count < 2)
            return points;
        Point3d start = points[0], end = points[1];
        for (int i = 0; i < points.Count; i++)
            for (int j = i + 1; j < points.Count; j++)
                if (points[i].DistanceTo(points[j]) > start.DistanceTo(end))
                {
                    start = points[i];
                    end = points[j];
                }
        Vector3d dir = end - start;
        points.Sort((x, y) => ((x - start) * dir).CompareTo((y - start) * dir));
        return points;
    }

    // The point object nearest to the location, or null when the row is empty.
    internal RhinoObject NearestObject(Point3d location)
    {
        PointObject nearest = null;
        foreach (PointObject po in Objects)
            if (nearest == null || po.PointGeometry.Location.DistanceTo(location) < nearest.PointGeometry.Location.DistanceTo(location))
                nearest = po;
        return nearest;
    }
}
