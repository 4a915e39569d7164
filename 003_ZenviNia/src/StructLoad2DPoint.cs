/*
 * Builds a point load with a 2D direction and an optional eccentricity from records whose first
 * word is APPLIED-TEMPER. Other records return null, and so do null fields. FromFields picks the
 * field layout from what index 4 holds, not from the field count.
 */
using System.Collections.Generic;
using ZenviNia;
using ZenviNia.Ifc;
using ZenviNia.Structure;
using ZenviNia.Structure.StructLoads;
using Rhino.Geometry;
using System;

internal class StructLoad2DPoint : StructLoad
{
	internal DIRECTION2d Direction;
	internal double Eccentricity = double.NaN;
	internal StructLoad2DPoint(string comment, int caseID, DIRECTION2d dir, double loadFactor) : base(comment, caseID, loadFactor) { Direction = dir; }
	internal static StructLoad2DPoint Parse(string str, StructureModel.ScaleFactors scale)
	{
		List<string> fields = StructObj.getFields(str);
		return FromFields(fields, scale);
	}
	internal static StructLoad2DPoint FromFields(List<string> fields, StructureModel.ScaleFactors scale)
	{
		if(fields != null)
		{
			string str = FieldParser.firstWord(fields[0]);
			StructLoad2DPoint ret = null;
			if (string.Compare(str, "APPLIED-TEMPER", true) == 0)
			{
				// Enum.TryParse also accepts numeric text. The integer check therefore treats
				// index 4 as a direction only when it is a name, which marks the layout with a
				// Name at index 1.
				if (Enum.TryParse(fields[4], out DIRECTION2d d) && !long.TryParse(fields[4], out _))
				{
					ret = new StructLoad2DPoint(fields[2], int.Parse(fields[3]), d, double.Parse(fields[5], ggBasic.ni)) { mLinkedID = FieldParser.getLinkedID(fields[0]), Name = fields[1] };
					// A trailing field holds the eccentricity; without it, Eccentricity stays NaN.
					if (fields.Count > 6)
						ret.Eccentricity = double.Parse(fields[6], ggBasic.ni);
				}
				else
				{
					// Without a name, a direction at index 3 that fails to parse leaves d at its
					// default enum value instead of throwing.
					Enum.TryParse(fields[3], out d);
					ret = new StructLoad2DPoint(fields[1], int.Parse(fields[2]), d, double.Parse(fields[4], ggBasic.ni)) { mLinkedID = FieldParser.getLinkedID(fields[0]) };
					if (fields.Count > 5)
						ret.Eccentricity = double.Parse(fields[5], ggBasic.ni);
				}
			}
			return ret;
		}
		return null;
	}
}
