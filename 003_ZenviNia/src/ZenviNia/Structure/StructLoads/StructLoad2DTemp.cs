/*
 * A temperature load on elements. It is constant, a top/bottom pair, or a general set of up to
 * four top/bottom pairs, and the constructor used sets Kind. The first top value is kept as the
 * base Magnitude. Parsing returns null for any input. IFC export sends only Magnitude, as a
 * temperature load on the curve members listed in ElementList.
 */
using System.Collections.Generic;
using ZenviNia.Ifc;
using Rhino.Geometry;
namespace ZenviNia.Structure.StructLoads
{
    public class StructLoad2DTemp : StructLoad
	{
		public enum TYPE { CONS, DZ, GEN };
		internal TYPE Kind;
		/// <summary>
		/// Only Top4 and Bottom4 start as NaN. The other values stay 0 until a constructor sets
		/// them, so the three-pair constructor leaves the fourth pair NaN.
		/// </summary>
		internal double Bottom1, Top2, Bottom2, Top3, Bottom3, Top4 = double.NaN, Bottom4 = double.NaN;

		public StructLoad2DTemp(string list, int caseID, double load) : base(list, caseID, load) { Kind = TYPE.CONS; }
		/// <summary>
		/// A NaN bottom falls back to CONS. For example, (list, 1, 20, NaN) gives CONS, while
		/// (list, 1, 20, 5) gives DZ with Bottom1 = 5.
		/// </summary>
		public StructLoad2DTemp(string list, int caseID, double top, double bottom) : base(list, caseID, top) { Kind = double.IsNaN(bottom) ? TYPE.CONS : TYPE.DZ; Bottom1 = bottom; }
		public StructLoad2DTemp(string list, int caseID, double top1, double bottom1, double top2, double bottom2, double top3, double bottom3) : base(list, caseID, top1)
		{
			Kind = TYPE.GEN;
			Bottom1 = bottom1;
			Top2 = top2;
			Bottom2 = bottom2;
			Top3 = top3;
			Bottom3 = bottom3;
		}
		/// <summary>
		/// Chains to the three-pair constructor, which sets Kind to GEN, then fills the fourth
		/// pair.
		/// </summary>
		public StructLoad2DTemp(string list, int caseID, double top1, double bottom1, double top2, double bottom2, double top3, double bottom3, double top4, double bottom4) : this(list, caseID, top1, bottom1, top2, bottom2, top3, bottom3)
		{
			Top4 = top4;
			Bottom4 = bottom4;
		}
		internal static StructLoad2DTemp Parse(string str, StructureModel.ScaleFactors scale)
		{
			List<string> fields = StructObj.getFields(str);
			return FromFields(fields, scale);
		}
		internal static StructLoad2DTemp FromFields(List<string> fields, StructureModel.ScaleFactors scale)
		{
			return null;
		}
		/// <summary>
		/// Sends Magnitude with two zero arguments, whatever Kind and the other tops and bottoms
		/// hold. The load is added with constant curve activity to the curve members found by
		/// GetCurveMembers.
		/// </summary>
		internal override void AddToIfcLoadCase(IfcStructuralAnalysisModel m, IfcStructuralLoadCase loadCase)
		{
			IfcStructuralLoadTemperature slt = new IfcStructuralLoadTemperature(m.mIFCProject, Magnitude, 0, 0) { Name = Name };
			loadCase.add(Name, GetCurveMembers(), slt, true, false, IfcStructuralCurveActivityTypeEnum.CONST, new List<int>());
		}
	}
}
