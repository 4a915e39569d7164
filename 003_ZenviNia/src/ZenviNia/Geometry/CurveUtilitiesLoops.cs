using System.Collections.Generic;
using Rhino.Geometry;

namespace ZenviNia.Geometry
{
    // Loops of element curves (StructureSurfaceBuilder) made into one closed curve or a surface.
    internal static partial class CurveUtilities
    {
        // The loop's curves joined within tol into one closed curve, or null when they do not close.
        internal static Curve CreateLoopCurve(List<Curve> loop, double a, double b, double tol, double c, double angleTol)
        {
            if (loop == null || loop.Count == 0)
                return null;
            Curve[] joined = Curve.JoinCurves(loop, tol);
            if (joined == null || joined.Length != 1 || !joined[0].IsClosed)
                return null;
            return joined[0];
        }
        // A planar face inside a planar loop, else a surface through the loop's edges (up to four).
        internal static Brep CreateLoopBrep(List<Curve> loop, double a, double b, double tol, double c, double d, double angleTol)
        {
            Curve curve = CreateLoopCurve(loop, a, b, tol, c, angleTol);
            if (curve == null)
                return null;
            if (curve.IsPlanar())
            {
                Brep[] planar = Brep.CreatePlanarBreps(curve, tol);
                if (planar != null && planar.Length > 0)
                    return planar[0];
            }
            return loop.Count <= 4 ? Brep.CreateEdgeSurface(loop) : null;
        }
    }
}
