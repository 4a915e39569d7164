/*
 * Writes a line whose section comes from a catalog as four ASSIGN ATTRIBUTE _USER_1 commands on
 * one numbered group.
 */
using ZenviNia.Structure.Props;
using System.IO;

#pragma warning disable CA1822
namespace ZenviNia.Structure.Lorvilor
{
	public class LorvilorGeometryCatalogLine : LorvilorGeometryLine
	{
		private readonly string _mattype = "", _catalog = "";
		internal LorvilorGeometryCatalogLine(string mattype, string catalog, string name, StructBaseProperties sect) : base(name, sect) { _mattype = mattype; _catalog = catalog; _props = sect; }
		internal override string write(TextWriter tw, double scale, int groupID)
		{
			// For groupID 3 this gives GROUP "line_3". All four commands target it, and it is
			// returned so the caller can refer to the same group.
			string ans = "GROUP \"line_" + groupID.ToString() + "\"";
			tw.WriteLine("ASSIGN ATTRIBUTE _USER_1 "+ ans + " " + _title + " /");
			tw.WriteLine("ASSIGN ATTRIBUTE _USER_1 " + ans + " ");
			// The material type, catalog and title are joined with single spaces.
			tw.WriteLine("ASSIGN ATTRIBUTE _USER_1 " + ans + " " + _mattype + " " + _catalog + " " + _title + " ");
			tw.WriteLine("ASSIGN ATTRIBUTE _USER_1 " + ans + " 0 ");
			return ans;
		}
	}
}
