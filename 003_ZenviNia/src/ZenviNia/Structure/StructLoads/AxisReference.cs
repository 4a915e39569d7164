/*
 * Names an axis reference frame; GLOBAL is the default.
 */
using System.Security.Permissions;

namespace ZenviNia.Structure.StructLoads
{
    public enum AxisReference { GLOBAL, LOCAL, ELEMENT, AXIS};
}
