/*
 * Lists area functions and insertion points; DEFAULT is the zero insertion point.
 */
using System.Resources;
using System.Windows.Forms;

namespace ZenviNia.Structure.Props
{
    public enum AreaFunction { SLAB, WALL, SHEET, Other};
    public enum InsertPoint { DEFAULT, CENTROID,TOPLEFT, TOPMID, TOPRIGHT, MIDLEFT, MID, MIDRIGHT, BOTLEFT, BOTMID, BOTRIGHT};
}
