/*
 * Holds the option enums for mesh generation and region definition. Several of them are YES/NO
 * flags, and in each of those YES is the zero default.
 */
using System.Windows.Forms;
using System.Resources;
using Rhino.Geometry;

namespace ZenviNia.Structure.GSA
{
    public enum MESHGENBANDWIDTH { YES, NO };
    public enum MESHGENCAD {  YES, NO };
    public enum MESHGENDENSITY {   FINE, DENSE, SPARSE};
    public enum MESHGENMEMB {    YES, NO };
    public enum MESHGENOFFSET {   YES, NO};
    public enum MESHGENSPEED {   FAST, RIGOROUS};
    public enum MESHGENSS {  YES, NO};
    public enum MESHGENSTEP {  CONSTANT, LINEAR };
    public enum MESHGenElem { QUAD4, QUAD8, QUAD9};
    /// <summary>
    /// UNDEF comes last here, so the default value is SIMPLE, not UNDEF.
    /// </summary>
    public enum MESHINGOPTION { SIMPLE, QUAD_BUILD, UNDEF };
    public enum REGIONTYPE { UNDEF, GENERAL, TWOD_MESH, RIGID };
    public enum STEPDEFINITION { USE_REGION_STEP_SIZE, STEP_SIZE, NUM_SEGMENTS };
}
