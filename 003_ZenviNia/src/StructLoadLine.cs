using System.Collections.Generic;
using ZenviNia;
using ZenviNia.Ifc;
using ZenviNia.Structure;
using ZenviNia.Structure.StructLoads;
using Rhino.Geometry;

internal class StructLoadLine : StructLoadDist, IStructDistributedLoad
{
	internal double Gradient;
	public StructLoadLine() : base() { }
	/// <summary>
	/// Parses with default scale factors.
	/// </summary>
	internal static new StructLoadLine Parse(string str)
	{
		List<string> fields = StructObj.getFields(str);
		return FromFields(fields, new StructureModel.ScaleFactors());
	}
	internal static new StructLoadLine FromFields(List<string> fields, StructureModel.ScaleFactors scale)
	{
		if(fields != null)
		{
			// Eight fields are keyword, list, case, axis, X, Y, Z, gradient; any other count has
			// the name second.
			if (string.Compare(FieldParser.firstWord(fields[0]), "APPLIED-TEMPERA", true) == 0)
			{
				int i = fields.Count == 8 ? 1 : 2, axis = 0;
				StructLoadLine load = new StructLoadLine() { ElementList = fields[i], CaseId = int.Parse(fields[i + 1]), mLinkedID = FieldParser.getLinkedID(fields[0]) };
				load.mAxisRef = ParseAxisReference(fields[i + 2], ref axis);
				load.AxisIndex = axis;
				load.LoadVector = new Vector3d(double.Parse(fields[i + 3], ggBasic.ni), double.Parse(fields[i + 4], ggBasic.ni), double.Parse(fields[i + 5], ggBasic.ni));
				load.Gradient = double.Parse(fields[i + 6], ggBasic.ni);
				if (i == 2)
					load.Name = fields[1];
				return load;
			}
		}
		return null;
	}
}
