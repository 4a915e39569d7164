/*
 * Declares a YES/NO flag in which YES is the zero default.
 */
using System.Security.Permissions;
using System.Windows.Forms;
namespace ZenviNia.Structure.GSA
{
    public enum LINETIEDINT { YES, NO }
}
