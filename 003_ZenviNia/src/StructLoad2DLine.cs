/*
 * Builds a line load with a 2D direction from a text record. Parse splits the string with
 * StructObj.getFields, and FromFields builds the load. Only records whose first word is
 * APPLIED-VECTOR produce a load; null fields or any other first word return null.
 */
using System;
using System.Collections.Generic;
using ZenviNia;
using ZenviNia.Structure;
using ZenviNia.Structure.StructLoads;

internal class StructLoad2DLine : StructLoad
{
	internal DIRECTION2d Direction;
	internal StructLoad2DLine(string comment, int caseID, DIRECTION2d dir, double loadFactor) : base(comment, caseID, loadFactor) { Direction = dir; }
	internal static new StructLoad2DLine Parse(string str)
	{
		List<string> fields = StructObj.getFields(str);
		return FromFields(fields);
	}
	internal static new StructLoad2DLine FromFields(List<string> fields)
	{
		if(fields != null)
		{
			if (string.Compare(FieldParser.firstWord(fields[0]), "APPLIED-VECTOR", true) == 0)
			{
				// Six fields mean a Name at index 1 that shifts the rest by one. Any other count
				// reads comment, case, direction and factor from indexes 1 to 4. A bad number or
				// direction name throws.
				if (fields.Count == 6)
				{
					return new StructLoad2DLine(fields[2], int.Parse(fields[3]), (DIRECTION2d)Enum.Parse(typeof(DIRECTION2d), fields[4]), double.Parse(fields[5], ggBasic.ni)) { mLinkedID = FieldParser.getLinkedID(fields[0]), Name = fields[1] };
				}
				return new StructLoad2DLine(fields[1], int.Parse(fields[2]), (DIRECTION2d)Enum.Parse(typeof(DIRECTION2d), fields[3]), double.Parse(fields[4], ggBasic.ni)) { mLinkedID = FieldParser.getLinkedID(fields[0]) };
			}
		}
		return null;
	}
}
