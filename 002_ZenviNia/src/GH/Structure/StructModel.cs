/*
 * Wraps structural analysis settings in a Grasshopper data type so that a model can pass between
 * components. StructModelContainer holds the bake and solve options plus the baked and analysed
 * flags, and GH_StructModel carries one container as its value.
 */
using Grasshopper.Kernel.Types;
using GH_IO.Serialization;

using ZenviNia.Structure;

namespace ZenviNia.GH.Structure
{
	public class StructModelContainer
	{
		public StructureAnalysisModel.BakeOptions mBakeOptions = null;
		public SolveOptions mSolveOptions = null;
		/// <summary>
		/// Both flags start false, and no constructor sets mAnalysed or mSolveOptions, so those are
		/// set by assigning the public fields.
		/// </summary>
		public bool mBaked = false;
		public bool mAnalysed = false;
		public StructModelContainer()
		{
		}
		public StructModelContainer(bool baked)
		{
			mBaked = baked;
		}
		public StructModelContainer(bool baked, StructureAnalysisModel.BakeOptions bakeOptions)
		{
			mBaked = baked;
			mBakeOptions = bakeOptions;
		}
	}
	public class GH_StructModel: GH_Goo<StructModelContainer> 
	{
		public GH_StructModel():base(new StructModelContainer()) { }
		public GH_StructModel(StructModelContainer a) : base(a) { }
		public GH_StructModel(GH_StructModel a) : base(a.Value) { }
		/// <summary>
		/// Refuses every conversion by resetting target to its default and returning false.
		/// </summary>
		public override bool CastTo<T>(ref T target)	{ target = default(T); return false; }
		public override string ToString() { return Value.ToString(); }
		/// <summary>
		/// Goes through the copy constructor, which hands the same container object to the base.
		/// </summary>
		public override IGH_Goo Duplicate()	{ return new GH_StructModel(this);	}
		public override bool IsValid { get { return true; } }
		public override string TypeDescription { get { return "ZenviNia Structural Model"; } }
		public override string TypeName { get { return "Structure GUMS Model"; } }
		public override bool Read(GH_IO.Serialization.GH_IReader reader) { return false; }
		public override bool Write(GH_IO.Serialization.GH_IWriter writer) { return true; }
	}
}
