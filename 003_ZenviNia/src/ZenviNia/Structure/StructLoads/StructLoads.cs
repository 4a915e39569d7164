/*
 * Declares the 2D direction choice, which defaults to BOTH, and the form-finding method options.
 */
using Rhino.Geometry;
using System.Resources;
using System.Windows.Forms;
using ZenviNia.Structure.StructLoads;
using GS = ZenviNia.Structure.GSA;
namespace ZenviNia.Structure.StructLoads
{
    public enum DIRECTION2d { BOTH, X, Y};
    public enum FORMFINDING { FORM_FIND, SOAP_FORM, FORCE_FORM }
}
