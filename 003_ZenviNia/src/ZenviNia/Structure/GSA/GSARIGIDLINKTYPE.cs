/*
 * Lists rigid link types; ALL is zero and so the default.
 */
using Rhino.Geometry;

namespace ZenviNia.Structure.GSA
{
    public enum GSARIGIDLINKTYPE { ALL, XY, YZ, ZX, PIN, XY_PIN, YZ_PIN, ZX_PIN};
}
