/*
 * Holds the analysis data model: tasks with result-output flags and analysis cases, load cases,
 * load case combinations, and the base load types. Loads refer to their load case by CaseId and to
 * nodes or elements through the integer ids in their ElementList text. All of these are looked up
 * through Host.AnalysisModel. A load case maps its TYPE to IFC action enums and keeps the
 * IfcStructuralLoadCase it creates; loads then add themselves to a given IFC load case through
 * AddToIfcLoadCase. Combinations parse a definition text into factor and load case pairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using ZenviNia.Ifc;
using Rhino.Geometry;
namespace ZenviNia.Structure.StructLoads
{
    public class StructTask : StructObj
	{
		internal int taskId;
		/// <summary>
		/// Each task starts with the default Result flags.
		/// </summary>
		public Result mResult = new Result();
		internal List<StructAnalysisCase> cases = new List<StructAnalysisCase>();
		public StructTask() : base() { }
		internal StructTask(int ll, string title, int TaskID) : base(ll, title) { taskId = TaskID; }
		internal static StructTask Parse(string str)
		{
			List<string> fields = StructObj.getFields(str);
			return FromFields(fields);
		}
		internal static StructTask FromFields(List<string> fields)
		{
			// Returns null for any fields, so Parse never yields a task.
			return null;
		}
		/// <summary>
		/// Builds a label that starts with a newline and "SOLUTION Type ". Four solutions get fixed
		/// words, and any other uses its enum name; for example, STATIC_PD gives "\nSOLUTION Type
		/// STATIC".
		/// </summary>
		internal string GetSolutionName(SOLUTION solution)
		{
			string solutionType = "\nSOLUTION Type ";
			switch (solution)
			{
				case SOLUTION.MODAL_PD:
					solutionType += "Modal";
					break;
				case SOLUTION.STATIC_NL_PD:
					solutionType += "Static NONLINEAR";
					break;
				case SOLUTION.STATIC_PD:
					solutionType += "STATIC";
					break;
				case SOLUTION.RITZ_PD:
					solutionType += "Nonlinear Ritz";
					break;
				default:
					solutionType += solution.ToString();
					break;
			}
			return solutionType;
		}
	}
	/// <summary>
	/// A set of flags saying which kinds of results a task requests.
	/// </summary>
	public class Result
	{
		internal bool Displacements;
		internal bool Velocities;
		internal bool Accelerations;
		internal bool Reactions;
		internal bool Constraints;
		internal bool Mass;
		internal bool ElementDisplacements;
		internal bool ForcesAndMoments;
		internal bool NDforcesNQAndMoments;
		internal bool S2DStresses;
		internal bool Q2DStressesGlobal;
		internal bool B3DStresses;
		internal bool H3DStressesGlobal;
		internal bool UStrainEnergy;

		/// <summary>
		/// By default nine flags are on; Velocities, Accelerations, Mass, B3DStresses and
		/// H3DStressesGlobal are off.
		/// </summary>
		public Result()
		{
			Displacements = true;
			Velocities = false;
			Accelerations = false;
			Reactions = true;
			Constraints = true;
			Mass = false;
			ElementDisplacements = true;
			ForcesAndMoments = true;
			NDforcesNQAndMoments = true;
			S2DStresses = true;
			Q2DStressesGlobal = true;
			B3DStresses = false;
			H3DStressesGlobal = false;
			UStrainEnergy = true;
		}

		/// <summary>
		/// The parameters share the field names, so each needs "this." except the lower-case
		/// displacements.
		/// </summary>
		public Result(bool displacements, bool Velocities, bool Accelerations, bool Reactions, bool Constraints, bool Mass, bool ElementDisplacements, bool ForcesAndMoments, bool NDforcesNQAndMoments, bool S2DStresses, bool Q2DStressesGlobal, bool B3DStresses, bool H3DStressesGlobal, bool UStrainEnergy)
		{
			Displacements = displacements;
			this.Velocities = Velocities;
			this.Accelerations = Accelerations;
			this.Reactions = Reactions;
			this.Constraints = Constraints;
			this.Mass = Mass;
			this.ElementDisplacements = ElementDisplacements;
			this.ForcesAndMoments = ForcesAndMoments;
			this.NDforcesNQAndMoments = NDforcesNQAndMoments;
			this.S2DStresses = S2DStresses;
			this.Q2DStressesGlobal = Q2DStressesGlobal;
			this.B3DStresses = B3DStresses;
			this.H3DStressesGlobal = H3DStressesGlobal;
			this.UStrainEnergy = UStrainEnergy;
		}

		/// <summary>
		/// Joins a code for each true flag, in a fixed order and with no separator. For example,
		/// the defaults give "DRCEDFMNFS2Q2U". Codes are one or two letters long, so the text is a
		/// summary, not a format meant to be split back.
		/// </summary>
		public override string ToString()
		{
			return (Displacements ? "D" : "") + (Velocities ? "V" : "") + (Accelerations ? "A" : "") + (Reactions ? "R" : "") + (Constraints ? "C" : "") + (Mass ? "M" : "") + (ElementDisplacements ? "ED" : "") + (ForcesAndMoments ? "FM" : "") + (NDforcesNQAndMoments ? "NF" : "") + (S2DStresses ? "S2" : "") + (Q2DStressesGlobal ? "Q2" : "") + (B3DStresses ? "B3" : "") + (H3DStressesGlobal ? "H3" : "") + (UStrainEnergy ? "U" : "");
		}
	}
	/// <summary>
	/// An aggregate that adds the id of its task and a description. The copy constructor copies
	/// both after the base copy.
	/// </summary>
	public class StructAnalysisCase : StructLoadAggregate
	{
		internal int mTaskID;
		internal string Description = "";
		public StructAnalysisCase() : base() { }
		public StructAnalysisCase(StructAnalysisCase c) : base(c)
		{
			Description = c.Description;
			mTaskID = c.mTaskID;
		}
		public StructAnalysisCase(int id, string name, int taskID, string desc) : base(id, name)
		{
			mTaskID = taskID;
			Description = desc;
		}
	}
	/// <summary>
	/// Pairs the axis reference that defines a load direction with the direction itself.
	/// </summary>
	public struct StructLoadDirection
	{
		public AxisReference mDefinedBy;
		public DIRECTION mDir;
		public StructLoadDirection(AxisReference reference, DIRECTION axis)
		{
			mDefinedBy = reference;
			mDir = axis;
		}
	}
	/// <summary>
	/// Common base for load cases, combinations and analysis cases; each constructor only forwards
	/// to StructObj.
	/// </summary>
	public class StructLoadAggregate : StructObj
	{
		public StructLoadAggregate() : base() { }
		public StructLoadAggregate(StructLoadAggregate a) : base(a) { }
		public StructLoadAggregate(int id, string name) : base(id, name) { }
	}
	public class StructLoadCase : StructLoadAggregate
	{
		public enum TYPE { DEAD, IMPOSED, WIND, SNOW, NOTIONAL, SEISMIC, UNDEF };
		public enum TYPE2 { UNDEF, PERM_SELF, PERM_SOIL, PERM_EQUIV, PRESTRESS, VAR_IMP, VAR_ROOF, VAR_WIND, VAR_SNOW, VAR_RAIN, VAR_TEMP, VAR_EQUIV, ACCIDENTAL, EQE_ACC };
		/// <summary>
		/// Drives both IFC mappings used by CreateIfcLoadCase.
		/// </summary>
		public TYPE mType;
		public bool mBridge;
		private string mDescription = "";
		public string Description { get { return mDescription; } set { mDescription = value; } }
		internal List<StructLoad> loads = new List<StructLoad>();
		/// <summary>
		/// Set by CreateIfcLoadCase and returned by it.
		/// </summary>
		internal IfcStructuralLoadCase IfcLoadCase;
		public StructLoadCase() : base() { }
		public StructLoadCase(int caseID, string title, TYPE type, bool bridge) : base(caseID, title)
		{
			mType = type;
			mBridge = bridge;
		}
		/// <summary>
		/// Leaves mType at its default, DEAD (the first enum member), and mBridge false.
		/// </summary>
		protected StructLoadCase(int caseID, string title) : base(caseID, title) { }
		public void retractLists()
		{
		}
		/// <summary>
		/// Scans every load in Host.AnalysisModel.Loads and keeps the non-null ones whose CaseId
		/// equals this case's Index. For each match it also appends the type name after the last
		/// '.' to the caller's list, so the two lists line up by position. For example, a
		/// StructLoad2DFace adds "StructLoad2DFace". types must be non-null, and it is appended to,
		/// not cleared.
		/// </summary>
		public List<StructLoad> getLoads(List<string> types)
		{
			List<StructLoad> result = new List<StructLoad>();
			foreach (StructLoad load in Host.AnalysisModel.Loads)
			{
				if (load == null || Index != load.CaseId)
					continue;
				types.Add(load.GetType().ToString().Split('.').Last());
				result.Add(load);
			}
			return result;
		}
		/// <summary>
		/// Any action source not listed, including USERDEFINED, becomes UNDEF.
		/// </summary>
		internal static TYPE ToLoadCaseType(IfcActionSourceTypeEnum ast)
		{
			switch (ast)
			{
				case IfcActionSourceTypeEnum.DEAD_LOAD_G:
					return TYPE.DEAD;
				case IfcActionSourceTypeEnum.LIVE_LOAD_Q:
					return TYPE.IMPOSED;
				case IfcActionSourceTypeEnum.WIND_W:
					return TYPE.WIND;
				case IfcActionSourceTypeEnum.SNOW_S:
					return TYPE.SNOW;
				case IfcActionSourceTypeEnum.SYSTEM_IMPERFECTION:
					return TYPE.NOTIONAL;
				case IfcActionSourceTypeEnum.EARTHQUAKE_E:
					return TYPE.SEISMIC;
			}
			return TYPE.UNDEF;
		}
		/// <summary>
		/// NOTIONAL and UNDEF both map to USERDEFINED, so NOTIONAL does not survive a round trip.
		/// SYSTEM_IMPERFECTION gives NOTIONAL, then USERDEFINED, and that maps back to UNDEF.
		/// </summary>
		internal static IfcActionSourceTypeEnum ToActionSourceType(TYPE t)
		{
			switch (t)
			{
				case StructLoadCase.TYPE.DEAD:
					return IfcActionSourceTypeEnum.DEAD_LOAD_G;
				case StructLoadCase.TYPE.IMPOSED:
					return IfcActionSourceTypeEnum.LIVE_LOAD_Q;
				case StructLoadCase.TYPE.WIND:
					return IfcActionSourceTypeEnum.WIND_W;
				case StructLoadCase.TYPE.SNOW:
					return IfcActionSourceTypeEnum.SNOW_S;
				case StructLoadCase.TYPE.SEISMIC:
					return IfcActionSourceTypeEnum.EARTHQUAKE_E;
				default:
					return IfcActionSourceTypeEnum.USERDEFINED;
			}
		}
		/// <summary>
		/// Only DEAD is permanent. The four imposed, snow, wind and seismic kinds are variable, and
		/// NOTIONAL and UNDEF are NOTDEFINED.
		/// </summary>
		internal static IfcActionTypeEnum ToActionType(TYPE t)
		{
			switch (t)
			{
				case StructLoadCase.TYPE.DEAD:
					return IfcActionTypeEnum.PERMANENT_G;
				case StructLoadCase.TYPE.IMPOSED:
				case StructLoadCase.TYPE.SNOW:
				case StructLoadCase.TYPE.WIND:
				case StructLoadCase.TYPE.SEISMIC:
					return IfcActionTypeEnum.VARIABLE_Q;
				default:
					return IfcActionTypeEnum.NOTDEFINED;
			}
		}
		/// <summary>
		/// Creates the IFC case from Name, copies Guid, and writes Index as text into the IFC
		/// Description, not this case's Description. It sets both action enums from mType, then
		/// stores the result in IfcLoadCase. Calling it again creates and stores a new IFC case.
		/// </summary>
		internal IfcStructuralLoadCase CreateIfcLoadCase(IfcStructuralAnalysisModel m)
		{
			StructLoadCase slc = this;
			IfcStructuralLoadCase ifc = new IfcStructuralLoadCase(m, Name);
			ifc.Guid = Guid;
			ifc.Description = Index.ToString();
			ifc.ActionType = ToActionType(mType);
			ifc.ActionSource = ToActionSourceType(mType);
			slc.IfcLoadCase = ifc;
			return IfcLoadCase;
		}
	}
	public class StructLoadCaseCombination : StructLoadAggregate
	{
		/// <summary>
		/// The combination definition that Cases parses, such as "1.35A1+1.5A2".
		/// </summary>
		public string mDef = "";
		private IfcStructuralLoadGroup mIfcStructLoadGroup;
		public StructLoadCaseCombination() : base() { }
		public StructLoadCaseCombination(int id, string title, string combination) : base(id, title)
		{
			mDef = combination;
		}
		protected StructLoadCaseCombination(int caseID, string title) : base(caseID, title) { }
		internal static StructLoadCaseCombination Parse(string str)
		{
			List<string> fields = StructObj.getFields(str);
			return FromFields(fields);
		}
		/// <summary>
		/// Needs a first word of "combi" in any case. It reads the id, title and definition from
		/// indexes 1 to 3. Fewer than four fields or a non-integer id throws.
		/// </summary>
		internal static StructLoadCaseCombination FromFields(List<string> fields)
		{
			if(fields != null)
			{
				if (string.Compare(FieldParser.firstWord(fields[0]), "combi", true) == 0)
				{
					return new StructLoadCaseCombination(int.Parse(fields[1]), fields[2], fields[3]);
				}
			}
			return null;
		}
		/// <summary>
		/// Reads mDef one character at a time and collects factor text until an 'A'. The 'A' parses
		/// that text with the current culture as the factor, or 1 if empty or unreadable, then
		/// reads the digits after it as a case id. For example, "1.35A1+1.5A2-A3" gives (1.35, case
		/// 1), (1.5, case 2) and (-1, case 3). Ids whose lookup returns null are skipped, and an
		/// empty mDef gives an empty list.
		/// </summary>
		public List<Tuple<double, StructLoadCase>> Cases()
		{
			List<Tuple<double, StructLoadCase>> ret = new List<Tuple<double, StructLoadCase>>();
			int i = 0, count = mDef.Length;
			while (i < count)
			{
				int sign = 1;
				string str = "";
				while (i < count)
				{
					char c = mDef[i];
					if (c == 'A')
					{
						double factor = 1;
						if (!double.TryParse(str, out factor))
							factor = 1;
						// An 'A' as the last character makes this index run past the end and
						// throw.
						c = mDef[++i];
						str = "";
						while (char.IsDigit(c))
						{
							str += c.ToString();
							if (++i == count)
								break;
							c = mDef[i];
						}
						int caseID = 0;
						if (int.TryParse(str, out caseID))
						{
							StructLoadCase slc = Host.AnalysisModel.LoadCases[caseID];
							if (slc != null)
								ret.Add(new Tuple<double, StructLoadCase>(factor * sign, slc));
						}
						// The sign and factor text reset after each term. The character that ended
						// the digits then goes through the switch below, so a '-' right after a
						// case id sets the sign of the next term.
						sign = 1;
						str = "";
					}
					switch (c)
					{
						case '+':
						case ' ':
							break;
						case '-':
							sign = -1;
							break;
						default:
							// Any other character joins the factor text. So "1.5*A2" gives the
							// unreadable "1.5*" and falls back to factor 1.
							str += c.ToString();
							break;
					}
					++i;
				}
			}
			return ret;
		}
		internal void AttachToModel(IfcStructuralAnalysisModel m, List<int> cases)
		{
		}
	}

	/// <summary>
	/// Base for all loads: the text list of target ids, the id of the owning load case and a
	/// magnitude.
	/// </summary>
	public class StructLoad : StructObj
	{
		internal string ElementList;
		internal int CaseId;
		internal double Magnitude;
		/// <summary>
		/// FileLabel is set by WriteScript to the label it writes.
		/// </summary>
		internal string FileLabel = "", Tag = "";
		internal int mLinkedID;
		public StructLoad() : base() { }
		protected StructLoad(string list, int caseID, double load)
		{
			ElementList = list;
			CaseId = caseID;
			Magnitude = load;
		}
		protected StructLoad(StructLoad sl) : base(sl)
		{
			ElementList = sl.ElementList;
			CaseId = sl.CaseId;
			Magnitude = sl.Magnitude;
		}
		/// <summary>
		/// Looks the case up in Host.AnalysisModel.LoadCases by CaseId.
		/// </summary>
		public StructLoadCase getLoadCase()
		{
			return Host.AnalysisModel.LoadCases[CaseId];
		}
		/// <summary>
		/// Scales the magnitude; for example, 2.5 with a scale factor of 1000 gives 2500.
		/// </summary>
		public double getLoad(double scaleFactor)
		{
			return Magnitude * scaleFactor;
		}
		internal virtual void AddToIfcLoadCase(IfcStructuralAnalysisModel m, IfcStructuralLoadCase loadCase)
		{
		}
		/// <summary>
		/// Treats the listed ids as node indexes and skips ids for which Nodes returns null.
		/// </summary>
		internal List<IfcStructuralPointConnection> GetPointConnections()
		{
			List<int> Points = ListIds();
			List<IfcStructuralPointConnection> ret = new List<IfcStructuralPointConnection>(Points.Count);
			foreach (int nodeIndex in Points)
			{
				StructNode n = Host.AnalysisModel.Nodes[nodeIndex];
				if (n != null)
					ret.Add(n.ifcConnection);
			}
			return ret;
		}
		/// <summary>
		/// Treats the listed ids as element ids and keeps only elements whose ifcMember is a curve
		/// member. GetSurfaceMembers below does the same for surface members.
		/// </summary>
		internal List<IfcStructuralCurveMember> GetCurveMembers()
		{
			return ListIds().Select(i => Host.AnalysisModel.Elements[i]).Where(e => e != null).Select(e => e.ifcMember as IfcStructuralCurveMember).Where(m => m != null).ToList();
		}
		internal List<IfcStructuralSurfaceMember> GetSurfaceMembers()
		{
			return ListIds().Select(i => Host.AnalysisModel.Elements[i]).Where(e => e != null).Select(e => e.ifcMember as IfcStructuralSurfaceMember).Where(m => m != null).ToList();
		}
		// The ids of the element list: whole numbers split by spaces, commas or semicolons.
		internal List<int> ListIds()
		{
			List<int> ids = new List<int>();
			// A null list gives no ids, and tabs also split. Words that are not whole numbers are
			// dropped, so "3, 5;x 7" gives 3 and 5, and a range such as "1-5" gives nothing.
			foreach (string word in (ElementList ?? "").Split(new char[] { ' ', ',', ';', '\t' }, StringSplitOptions.RemoveEmptyEntries))
				if (int.TryParse(word, out int id))
					ids.Add(id);
			return ids;
		}
	}
	/// <summary>
	/// Base for distributed loads, which carry a load vector rather than a single magnitude, plus
	/// the axis reference it is given in.
	/// </summary>
	public abstract class StructLoadDist : StructLoad, IStructLoadDirected, IStructDistributedLoad
	{
		public AxisReference mAxisRef;
		internal int AxisIndex;
		internal Vector3d LoadVector;
		public bool mProjected;
		/// <summary>
		/// Names match in any case, and "Basic" maps to LOCAL. Numeric text gives AXIS with axisID
		/// set to that number. Any other text gives GLOBAL, and int.TryParse has then set axisID to
		/// 0. The three names leave axisID unchanged.
		/// </summary>
		internal static AxisReference ParseAxisReference(string path, ref int axisID)
		{
			if (string.Compare(path, "Global", true) == 0)
				return AxisReference.GLOBAL;
			if (string.Compare(path, "Basic", true) == 0)
				return AxisReference.LOCAL;
			if (string.Compare(path, "Element", true) == 0)
				return AxisReference.ELEMENT;
			if (int.TryParse(path, out axisID))
				return AxisReference.AXIS;
			return AxisReference.GLOBAL;
		}
		public StructLoadDist() : base() { }
		protected StructLoadDist(StructLoadDist ld) : base(ld)
		{
			LoadVector = ld.LoadVector;
			mProjected = ld.mProjected;
			mAxisRef = ld.mAxisRef;
			AxisIndex = ld.AxisIndex;
		}
		/// <summary>
		/// Magnitude is 0 because the vector holds the load. This constructor can only choose LOCAL
		/// or GLOBAL.
		/// </summary>
		protected StructLoadDist(string list, int caseID, bool local, bool projected, Vector3d load) : base(list, caseID, 0)
		{
			LoadVector = load;
			mAxisRef = local ? AxisReference.LOCAL : AxisReference.GLOBAL;
			mProjected = projected;
		}
		public StructAxis StructAxis()
		{
			// Any reference except AXIS gets a new world-XY Cartesian axis; only AXIS reads the
			// model's axis dictionary by AxisIndex.
			if (mAxisRef != AxisReference.AXIS)
				return new StructAxis(0, "TempFromGlobal", STRUCTAXISTYPE.CART, Plane.WorldXY);
			return Host.AnalysisModel.Axes[AxisIndex];
		}
	}
	public class StructLoad2DFace : StructLoadDist
	{
		internal StructLoad2DFace() : base() { }
		internal StructLoad2DFace(string list, int caseID, bool local, bool projected, Vector3d load) : base(list, caseID, local, projected, load) { }
		internal static StructLoad2DFace FromFields(List<string> fields, StructureModel.ScaleFactors scale)
		{
			return null;
		}
		/// <summary>
		/// Each axis reference writes the same lines. The label is "L" plus Name without
		/// semicolons; for example, "Wind;1" gives "LWind1". The NEW_ line names the load case by
		/// Name, and the values use the dot-decimal format. The MEMBERS line follows, and the label
		/// is both stored in FileLabel and returned. A null Name throws.
		/// </summary>
		internal virtual string WriteScript(TextWriter tw, ModelWriter m)
		{
			switch (mAxisRef)
			{
				case AxisReference.ELEMENT:
					FileLabel = "L" + Name.Replace(";", "");
					tw.WriteLine("ADD/LOAD/APPLIED-DISTRIBUTED-FACE NEW_ " + FileLabel + " LOAD_CASE " + Name + "/");
					tw.WriteLine("ADD/LOAD/APPLIED-DISTRIBUTED-FACE " + FileLabel + " DIR PX VAL " + LoadVector.X.ToString(ggBasic.niDOT) + " PY " + LoadVector.Y.ToString(ggBasic.niDOT) + " PZ " + LoadVector.Z.ToString(ggBasic.niDOT) + "/");
					break;
				case AxisReference.LOCAL:
					FileLabel = "L" + Name.Replace(";", "");
					tw.WriteLine("ADD/LOAD/APPLIED-DISTRIBUTED-FACE NEW_ " + FileLabel + " LOAD_CASE " + Name + "/");
					tw.WriteLine("ADD/LOAD/APPLIED-DISTRIBUTED-FACE " + FileLabel + " DIR PX VAL " + LoadVector.X.ToString(ggBasic.niDOT) + " PY " + LoadVector.Y.ToString(ggBasic.niDOT) + " PZ " + LoadVector.Z.ToString(ggBasic.niDOT) + "/");
					break;
				default:
					FileLabel = "L" + Name.Replace(";", "");
					tw.WriteLine("ADD/LOAD/APPLIED-DISTRIBUTED-FACE NEW_ " + FileLabel + " LOAD_CASE " + Name + "/");
					tw.WriteLine("ADD/LOAD/APPLIED-DISTRIBUTED-FACE " + FileLabel + " DIR PX VAL " + LoadVector.X.ToString(ggBasic.niDOT) + " PY " + LoadVector.Y.ToString(ggBasic.niDOT) + " PZ " + LoadVector.Z.ToString(ggBasic.niDOT) + "/");
					break;
			}
			tw.WriteLine("ADD/LOAD/APPLIED-DISTRIBUTED-FACE " + FileLabel + " MEMBERS/");
			return FileLabel;
		}
		/// <summary>
		/// Sends LoadVector as a planar force on the surface members in ElementList. It passes true
		/// for the global flag only when mAxisRef is GLOBAL, along with mProjected.
		/// </summary>
		internal override void AddToIfcLoadCase(IfcStructuralAnalysisModel m, IfcStructuralLoadCase loadCase)
		{
			Vector3d forces = LoadVector;
			loadCase.add(Name, GetSurfaceMembers(), new IfcStructuralLoadPlanarForce(m.mIFCProject) { Name = Name, PlanarForce = forces }, mAxisRef == AxisReference.GLOBAL, mProjected, new List<int>());
		}
	}
}
