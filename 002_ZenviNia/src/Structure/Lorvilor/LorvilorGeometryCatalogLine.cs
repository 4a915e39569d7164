/*
 * Writes a catalog-section line geometry as text: setIB emits a library record and GEOM records
 * under a counter-based key, then returns that key.
 */
using System.IO;

namespace ZenviNia.Structure.Lorvilor
{
    public class LorvilorGeometryCatalogLine : LorvilorGeometryLine
    {
        private string sectionName = "", materialName = "";
        internal LorvilorGeometryCatalogLine(string section, string material, string type, ZenviNia.Structure.Props.StructBaseProperties pr) : base(type, pr)
        {
            sectionName = section;
            materialName = material;
            deh = pr; 
        }
        internal override string setIB(TextWriter writer, double elementLength, int cnt)
        {
            // For example, cnt 3 gives LINE3, so distinct counts keep keys distinct.
            string key = "LINE" + cnt.ToString();
            // The embedded \r\n plus WriteLine's own newline leaves a blank line after each
            // record.
            writer.WriteLine("LIB /NUM=0 " + key + " " + cxc + " DEFAULT 0 \r\n");

            writer.WriteLine("GEOM  " + key + " DEF  \r\n");
            writer.WriteLine("GEOM  " + key + " PRO /MAT=" + sectionName + "/CUS=" + materialName + "/CUS=" + cxc + "  \r\n");
            writer.WriteLine("GEOM  " + key + " ARC NON \r\n");
            return key;
        }
    }
}
