/*
 * A distributed line load that adds a Gradient to the StructLoadDist data. Parse and FromFields
 * return null whatever the fields hold.
 */
using System.Collections.Generic;
using ZenviNia.Ifc;
using ZenviNia.Structure;
using ZenviNia.Structure.StructLoads;
using Rhino.Geometry;

internal class StructLoadLine : StructLoadDist, IStructDistributedLoad
{
	internal double Gradient;
	public StructLoadLine() : base() { }
	internal static new StructLoadLine Parse(string str)
	{
		List<string> fields = StructObj.getFields(str);
		// Parse takes no scale argument, so it passes a new default ScaleFactors.
		return FromFields(fields, new StructureModel.ScaleFactors());
	}
	internal static new StructLoadLine FromFields(List<string> fields, StructureModel.ScaleFactors scale)
	{
		if(fields != null)
		{
			string.Compare(FieldParser.firstWord(fields[0]), "APPLIED-TEMPERA", true);
		}
		return null;
	}
}
