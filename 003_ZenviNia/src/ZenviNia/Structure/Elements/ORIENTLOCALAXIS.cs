/*
 * Lists the local axis choices, y or z; the default is y.
 */
using ZenviNia.Structure.Lorvilor;
namespace ZenviNia.Structure.Elements
{
    public enum ORIENTLOCALAXIS { y , z }
}
