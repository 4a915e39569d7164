/*
 * Lists element types; BAR is zero and so the default.
 */
using Rhino.Geometry;

namespace ZenviNia.Structure.GSA
{
    public enum ELEMTYPE { BAR, BEAM, CABLE, LINK, SPACER, STRUT, TIE, QUAD4, QUAD8, TRI3, TRI6, MASS, GROUND, SPRING, BRICK8, GRD_SPRING };

}
