/*
 * A load that holds only a comment, a case id and a magnitude. Its Parse and FromFields return
 * null whatever the input, so no record becomes this type through them.
 */
using System.Collections.Generic;
using ZenviNia.Ifc;
using ZenviNia.Structure;
using ZenviNia.Structure.StructLoads;
using Rhino.Geometry;

internal class StructLoadGeneric : StructLoad
{
	/// <summary>
	/// Hands its values straight to StructLoad, which stores them as ElementList, CaseId and
	/// Magnitude.
	/// </summary>
	internal StructLoadGeneric(string comment, int caseID, double load) : base(comment, caseID, load) { }
	internal static new StructLoadGeneric Parse(string str, StructureModel.ScaleFactors scale)
	{
		List<string> fields = StructObj.getFields(str);
		return FromFields(fields, scale);
	}
	internal static new StructLoadGeneric FromFields(List<string> fields, StructureModel.ScaleFactors scale)
	{
		return null;
	}
}
