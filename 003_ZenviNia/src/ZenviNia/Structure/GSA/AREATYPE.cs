/*
 * Lists area types, with UNDEF as the zero default value.
 */
using Rhino.Geometry;
using System.Resources;

namespace ZenviNia.Structure.GSA
{
    public enum AREATYPE { UNDEF, VOID, ONE_WAY, TWO_WAY, MULTI_WAY};
}
