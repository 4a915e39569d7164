/*
 * Collects the parts of one structural analysis model in id-indexed arrays: nodes, secondary
 * nodes, lines, elements, materials, sections, load data and the rest. Points are turned into
 * nodes through a spatial index, so a coordinate that already has a node reuses it instead of
 * adding a duplicate. Adding a line or element records it on each node it touches, and flagging it
 * off removes those records. A node is flagged off once no element, member, line or constraint
 * count still refers to it. ResetAll must run before any secondary-node method, because only
 * ResetAll creates the secondary-node index.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using ZenviNia;
using ZenviNia.Ifc;
using ZenviNia.Structure;
using ZenviNia.Structure.Elements;
using ZenviNia.Structure.Props;
using SolviFen = ZenviNia.SolviFen;
using StructLists = ZenviNia.Structure.StructLists;
using StructLoads = ZenviNia.Structure.StructLoads;

internal class StructureModelBuilder
{
	#region Fields
	/// <summary>
	/// Every array registered here is reset by ResetAll. PropSections is not registered, so
	/// ResetAll resets it separately.
	/// </summary>
	internal List<IStructureArray> Arrays;
	internal string Label = "";
	internal string Description = "";
	internal BindListStructProp<StructPropSec> PropSections;
	internal StructureArrayAdvanced<Struct2DProp> Props2D;
	internal StructureAnalysisModel AnalysisModel;
	internal StructureArray<StructElem> Elements;
	/// <summary>
	/// The active Rhino document's absolute tolerance converted by SolviFen.mScaleFromCAD, or 0.001
	/// when no document is open. FindNode gives it to a primary index it creates lazily.
	/// </summary>
	internal double ModelTolerance;
	internal StructureArray<StructGridLine> GridLines;
	internal StructureArray<BuildingStory> Stories;
	internal StructureArrayAdvanced<StructNode> Nodes;
	internal StructureArray<EdgeLine> Lines;
	internal StructureArray<StructNode> SecondaryNodes;
	internal StructureArray<StructPropSpring> Springs;
	internal StructureArray<StructAxis> Axes;
	internal StructureArray<StructGridPlane> GridPlanes;
	internal StructureArray<StructArea> Areas;
	internal StructureArrayAdvanced<StructMaterial> Materials;
	internal BindingList<string> Notices;
	internal BindingList<string> Alerts;
	internal BindingList<string> Remarks;
	internal StructureArray<StructMember> Members;
	internal StructureArray<StructPolyLine> PolyLines;
	internal StructureArray<StructLoads.ResponseSpectra> ResponseSpectra;
	internal StructureArray<StructLoads.StructLoadCase> LoadCases;
	internal StructureArray<StructLoads.StructLoad> Loads;
	internal StructureArrayAdvanced<StructLoads.StructLoadCaseCombination> LoadCaseCombinations;
	internal StructureArray<StructLoads.StructAnalysisCase> AnalysisCases;
	internal StructureArray<StructLoads.StructTask> Tasks;
	internal StructureArray<StructConstraint> Constraints;
	internal StructureArray<StructLists.StructList> Lists;
	internal List<string> Tags;
	internal Units Units;
	internal StructureArray<StructVolume> Misc;
	internal List<MemberRelease> Attachments;
	/// <summary>
	/// Created only in ResetAll, so FindSecondaryNode and the other secondary-node methods need
	/// ResetAll to have run first.
	/// </summary>
	private SpatialIndex secondaryNodeIndex;
	/// <summary>
	/// Created in ResetAll or lazily by the first FindNode, FindNodeNear or AddNode call. It maps
	/// coordinates to ids in Nodes.
	/// </summary>
	private SpatialIndex nodeIndex;
	#endregion

	#region Constructors
	/// <summary>
	/// Registers every array with Arrays so ResetAll can reset them all. Each array starts at
	/// capacity 0 and holds a reference to the owning analysis model.
	/// </summary>
	internal StructureModelBuilder(StructureAnalysisModel model)
	{
		AnalysisModel = model;
		Arrays = new List<IStructureArray>();

		Arrays.Add(Elements = new StructureArray<StructElem>(model, 0));
		Arrays.Add(GridLines = new StructureArray<StructGridLine>(model, 0));
		Arrays.Add(Props2D = new StructureArrayAdvanced<Struct2DProp>(model, 0));
		PropSections = new BindListStructProp<StructPropSec>(model);
		Arrays.Add(Stories = new StructureArray<BuildingStory>(model, 0));
		Arrays.Add(Elements = new StructureArray<StructElem>(model, 0));
		Arrays.Add(Nodes = new StructureArrayAdvanced<StructNode>(model, 0));
		Arrays.Add(Lines = new StructureArray<EdgeLine>(model, 0));
		Arrays.Add(SecondaryNodes = new StructureArray<StructNode>(model, 0));
		Arrays.Add(Springs = new StructureArray<StructPropSpring>(model, 0));
		Arrays.Add(Axes = new StructureArray<StructAxis>(model, 0));
		Arrays.Add(GridPlanes = new StructureArray<StructGridPlane>(model, 0));
		Arrays.Add(Areas = new StructureArray<StructArea>(model, 0));
		Arrays.Add(Materials = new StructureArrayAdvanced<StructMaterial>(model, 0));
		Arrays.Add(Constraints = new StructureArray<StructConstraint>(model, 0));
		Arrays.Add(Members = new StructureArray<StructMember>(model, 0));
		Arrays.Add(PolyLines = new StructureArray<StructPolyLine>(model, 0));
		Arrays.Add(ResponseSpectra = new StructureArray<StructLoads.ResponseSpectra>(model, 0));
		Arrays.Add(LoadCases = new StructureArray<StructLoads.StructLoadCase>(model, 0));
		Arrays.Add(Loads = new StructureArray<StructLoads.StructLoad>(model, 0));
		Arrays.Add(LoadCaseCombinations = new StructureArrayAdvanced<StructLoads.StructLoadCaseCombination>(model, 0));
		Arrays.Add(AnalysisCases = new StructureArray<StructLoads.StructAnalysisCase>(model, 0));
		Arrays.Add(Tasks = new StructureArray<StructLoads.StructTask>(model, 0));
		Arrays.Add(Lists = new StructureArray<StructLists.StructList>(model, 0));
		Arrays.Add(Misc = new StructureArray<StructVolume>(model, 0));
		// Reads the tolerance once at construction, so a later change to the document tolerance
		// does not reach this field.
		ModelTolerance = Rhino.RhinoDoc.ActiveDoc == null ? .001 : Rhino.RhinoDoc.ActiveDoc.ModelAbsoluteTolerance * SolviFen.SolviFen.mScaleFromCAD;
		Notices = new BindingList<string>();
		Alerts = new BindingList<string>();
		Remarks = new BindingList<string>();
		Tags = new List<string>();
		Units = new Units();
		Attachments = new List<MemberRelease>();
	}
	/// <summary>
	/// Builds empty arrays through the main constructor, then fills them from source. Constraints,
	/// Lists and Misc stay empty. PropSections entries are added one at a time because it is not a
	/// StructureArray with CopyFrom.
	/// </summary>
	internal StructureModelBuilder(StructureAnalysisModel model, StructureModelBuilder source) : this(model)
	{
		GridLines.CopyFrom(source.GridLines);
		Stories.CopyFrom(source.Stories);
		Nodes.CopyFrom(source.Nodes);
		Lines.CopyFrom(source.Lines);
		SecondaryNodes.CopyFrom(source.SecondaryNodes);
		Springs.CopyFrom(source.Springs);
		Axes.CopyFrom(source.Axes);
		GridPlanes.CopyFrom(source.GridPlanes);
		Areas.CopyFrom(source.Areas);
		Materials.CopyFrom(source.Materials);
		Props2D.CopyFrom(source.Props2D);
		foreach (StructPropSec element in source.PropSections)
		{
			PropSections.Add(element);
		}
		Elements.CopyFrom(source.Elements);
		Members.CopyFrom(source.Members);
		PolyLines.CopyFrom(source.PolyLines);
		ResponseSpectra.CopyFrom(source.ResponseSpectra);
		LoadCases.CopyFrom(source.LoadCases);
		Loads.CopyFrom(source.Loads);
		LoadCaseCombinations.CopyFrom(source.LoadCaseCombinations);
		AnalysisCases.CopyFrom(source.AnalysisCases);
		Tasks.CopyFrom(source.Tasks);
	}
	#endregion

	#region Methods

	internal void ResetAll(bool reset)
	{
		// Sections are always reset with true, whatever the caller passes for the other arrays.
		PropSections.Reset(this.AnalysisModel, true);
		foreach (IStructureArray element in Arrays)
		{
			element.Reset(this.AnalysisModel, reset);
		}
		// The spatial indexes are rebuilt after the arrays are cleared so they cannot return indices
		// of nodes that no longer exist.
		nodeIndex = new SpatialIndex(this, true);
		// Only the primary index is given the document tolerance here. The secondary index keeps
		// whatever default SpatialIndex has.
		nodeIndex.Tolerance = Rhino.RhinoDoc.ActiveDoc == null ? .001 : Rhino.RhinoDoc.ActiveDoc.ModelAbsoluteTolerance * SolviFen.SolviFen.mScaleFromCAD;
		secondaryNodeIndex = new SpatialIndex(this, false);
	}

	/// <summary>
	/// Always asks NextFreeId starting from 1, so each call scans from the bottom for a free id.
	/// Use CreateNode with a running counter for bulk work.
	/// </summary>
	internal StructNode FindOrAddNode(Rhino.Geometry.Point3d point)
	{
		StructNode node = FindNode(point);
		if (node == null)
		{
			node = new StructNode(Nodes.NextFreeId(1), point);
			AddNode(node);
		}
		return node;
	}
	/// <summary>
	/// A node is matched only at the index tolerance. created tells the caller whether nextId
	/// moved.
	/// </summary>
	internal StructNode FindOrCreateNode(Rhino.Geometry.Point3d point, ref int nextId, out bool created)
	{
		StructNode node = FindNode(point);
		created = false;
		if (node == null)
		{
			created = true;
			node = CreateNode(point, ref nextId);
		}
		return node;
	}
	internal StructNode FindOrCreateNodeWithin(Rhino.Geometry.Point3d point, ref int nextId, double tolerance, out bool created)
	{
		// A negative tolerance skips the lookup and always adds a new node, even on top of an
		// existing one.
		if (tolerance < 0)
		{
			created = true;
			return CreateNode(point, ref nextId);
		}
		StructNode node = FindNodeNear(point, tolerance);
		created = false;
		if (node == null)
		{
			created = true;
			node = CreateNode(point, ref nextId);
		}
		return node;
	}
	
	/// <summary>
	/// Worked example: with nextId 5, if NextFreeId returns 7, the node gets id 7 and the caller's
	/// nextId becomes 8. The next call then starts searching from 8.
	/// </summary>
	internal StructNode CreateNode(Rhino.Geometry.Point3d point, ref int nextId)
	{
		nextId = Nodes.NextFreeId(nextId);
		StructNode node = new StructNode(nextId++, point);
		AddNode(node);
		return node;
	}

	internal StructNode FindNode(Rhino.Geometry.Point3d point)
	{
		if (nodeIndex == null)
		{
			nodeIndex = new SpatialIndex(this, true);
			nodeIndex.Tolerance = ModelTolerance;
		}
		int index = nodeIndex.FindNodeAt(point);
		// Ids in these arrays start at 1, so any index below 1 means no node was found.
		return (index >= 1 ? Nodes[index] : null);
	}

	/// <summary>
	/// If this call creates the index, no tolerance is assigned to it. The explicit tolerance
	/// argument governs this search.
	/// </summary>
	internal StructNode FindNodeNear(Rhino.Geometry.Point3d point, double tolerance)
	{
		if (nodeIndex == null)
		{
			nodeIndex = new SpatialIndex(this, true);
		}
		int index = nodeIndex.FindNodeWithin(point, tolerance);
		return (index >= 1 ? Nodes[index] : null);
	}

	/// <summary>
	/// Mirrors FindOrAddNode but works on SecondaryNodes and their index.
	/// </summary>
	internal StructNode FindOrAddSecondaryNode(Rhino.Geometry.Point3d point)
	{
		StructNode node = FindSecondaryNode(point);
		if (node == null)
		{
			node = new StructNode(SecondaryNodes.NextFreeId(1), point);
			AddSecondaryNode(node);
		}
		return node;
	}
	/// <summary>
	/// A non-negative tolerance only enables the lookup. Matching itself goes through
	/// FindSecondaryNode at the secondary index's own tolerance, not at the tolerance passed in.
	/// </summary>
	internal StructNode FindOrCreateSecondaryNodeWithin(Rhino.Geometry.Point3d point, ref int nextId, double tolerance, out bool created)
	{
		if (tolerance < 0)
		{
			created = true;
			return CreateSecondaryNode(point, ref nextId);
		}
		StructNode node = FindSecondaryNode(point);
		created = false;
		if (node != null)
			return node;

		created = true;
		nextId = SecondaryNodes.NextFreeId(nextId);
		node = new StructNode(nextId, point);
		nextId = SecondaryNodes.NextFreeId(nextId);
		AddSecondaryNode(node);
		return node;
	}
	internal StructNode FindSecondaryNode(Rhino.Geometry.Point3d point)
	{
		int index = secondaryNodeIndex.FindNodeAt(point);
		return (index >= 1 ? SecondaryNodes[index] : null);
	}
	internal StructNode CreateSecondaryNode(Rhino.Geometry.Point3d point, ref int nextId)
	{
		nextId = SecondaryNodes.NextFreeId(nextId);
		StructNode node = new StructNode(nextId++, point);
		AddSecondaryNode(node);
		return node;
	}

	/// <summary>
	/// Returns an existing section with the same name (ignoring case) and the same material index,
	/// or builds and adds a new one.
	/// </summary>
	internal StructPropSec GetOrAddSection(string name, IfcProfileDef profile, IfcMaterial material, Guid guid)
	{
		// Without a profile, the section properties are parsed from the name text. With a profile,
		// they are built from the IFC profile definition.
		StructBaseProperties baseProperties = profile == null ? StructBaseProperties.Parse(name) : StructBaseProperties.CreateFromProfile(profile);
		// Naming falls back in order: the given name, then the profile's name, then a generated
		// name. The generated name is "Unknown Section" plus the next free id, or "IfcProfileDef"
		// plus the profile's step id.
		string sectionName = string.IsNullOrEmpty(name) && profile != null ? profile.Name : name;
		if (string.IsNullOrEmpty(sectionName))
			sectionName = (profile == null ? "Unknown Section " + PropSections.NextFreeId(1).ToString() : "IfcProfileDef " + profile.StepId.ToString());
		StructMaterial structMaterial = null;
		// With no IFC material, every such section shares one default material found by name. It
		// is created with zero elastic constants only the first time it is needed.
		if (material == null)
		{
			string names = "Structure.ErrorCodes.defaultMaterial";
			structMaterial = Materials.getByName(names);
			if (structMaterial == null)
			{
				structMaterial = new StructMaterialElasticIso(Materials.NextFreeId(1), names, 0, 0, 0, 0, 0, 0);
				Materials.Add(structMaterial);
			}
		}
		else
			structMaterial = material.mStructMaterial;
		// Walks ids 1 through Last, skipping gaps. The first match wins, so two sections with the
		// same name but different materials stay separate.
		int count = PropSections.Last + 1;
		for (int i = 1; i < count; i++)
		{
			StructPropSec existing = PropSections[i];
			if (existing != null && string.Compare(existing.Name, sectionName, true) == 0 && existing.mMatIndex == structMaterial.Index)
				return existing;
		}
		StructPropSec section = new StructPropSec(PropSections.NextFreeId(1), sectionName, structMaterial.Name);
		section.mMatIndex = structMaterial.Index;
		section.BaseProperties = baseProperties;
		// ParseOnInit is turned off so the properties set on the lines below are the ones the
		// section keeps.
		section.ParseOnInit = false;
		if (profile != null)
		{
			// Looks for a profile property set whose name matches a string-table entry, ignoring
			// case. Each named value found there then overwrites the matching section property.
			IfcProfileProperties properties = profile.HasProperties.Where(x => string.Compare(x.Name, StringTable.Get(31095), true) == 0).FirstOrDefault();
			if (properties != null)
			{
				IfcPropertySingleValue value = properties["Area"] as IfcPropertySingleValue;
				if (value != null)
					section.BaseProperties.A = Convert.ToDouble(value.NominalValue.ValueString, ggBasic.ci);
				value = properties["ShearareaY"] as IfcPropertySingleValue;
				if (value != null)
					section.BaseProperties.Asy = Convert.ToDouble(value.NominalValue.ValueString, ggBasic.ci);
				value = properties["ShearareaZ"] as IfcPropertySingleValue;
				if (value != null)
					section.BaseProperties.Asz = Convert.ToDouble(value.NominalValue.ValueString, ggBasic.ci);
				value = properties["SecondMomentOfAreaYY"] as IfcPropertySingleValue;
				if (value != null)
					section.BaseProperties.Iyy = Convert.ToDouble(value.NominalValue.ValueString, ggBasic.ci);
				value = properties["SecondMomentOfAreaZZ"] as IfcPropertySingleValue;
				if (value != null)
					section.BaseProperties.Izz = Convert.ToDouble(value.NominalValue.ValueString, ggBasic.ci);
				// This value from the property set is stored as the section's It.
				value = properties["SecondMomentOfAreaXZ"] as IfcPropertySingleValue;
				if (value != null)
					section.BaseProperties.It = Convert.ToDouble(value.NominalValue.ValueString, ggBasic.ci);
			}
		}
		// An empty Guid keeps whatever Guid the new section already has.
		if (guid != Guid.Empty)
			section.Guid = guid;
		PropSections.Add(section);
		return section;
	}


	/// <summary>
	/// Each node the line references gets the line object in its elements list. Ids with no node
	/// are skipped, and the line is added to Lines anyway.
	/// </summary>
	internal bool AddLine(EdgeLine line)
	{
		if (line == null)
			return false;
		if (line.NodeIds != null)
		{
			int upperBound = line.NodeIds.GetUpperBound(0);
			for (int i = 0; i <= upperBound; i++)
			{
				StructNode node = Nodes[line.NodeIds[i]];
				if (node != null)
					node.AddElement(line);
			}
		}
		return Lines.Add(line);
	}
	/// <summary>
	/// Records the element's index on each of its nodes. When the element has an orientation node,
	/// its index is added once to that node's memberIndices, so the node counts as used.
	/// </summary>
	internal bool AddElement(StructElem element)
	{
		if (element == null)
			return false;
		if (element.nodeIds != null)
		{
			int upperBound = element.nodeIds.GetUpperBound(0);
			for (int i = 0; i <= upperBound; i++)
			{
				StructNode node = Nodes[element.nodeIds[i]];
				if (node != null)
				{
					node.AddElementIndex(element.Index);
				}
			}
		}
		int orientationId = element.orientNode;
		if (orientationId > 0)
		{
			StructNode orientationNode = Nodes[orientationId];
			if (orientationNode != null)
			{
				if (!orientationNode.memberIndices.Contains(element.Index))
					orientationNode.memberIndices.Add(element.Index);
			}
		}
		return Elements.Add(element);
	}
	/// <summary>
	/// When a node already sits at this id, its member, element and line references move onto the
	/// new node. The old node's position is dropped from the spatial index, so connectivity
	/// survives replacing a node at the same id.
	/// </summary>
	internal bool AddNode(StructNode node)
	{
		StructNode existing = Nodes[node.Index];
		if (existing != null)
		{
			node.memberIndices.AddRange(existing.memberIndices);
			node.elementIndices.AddRange(existing.elementIndices);
			foreach (EdgeLine element in existing.elements)
			{
				node.elements.Add(element);
			}
			nodeIndex?.RemoveNode(existing);
		}
		if (nodeIndex == null)
			nodeIndex = new SpatialIndex(this, true);
		node.Host = AnalysisModel;
		nodeIndex.InsertNode(node);
		return Nodes.Add(node);
	}
	/// <summary>
	/// Works like AddNode for SecondaryNodes, but uses the secondary index directly and never
	/// creates it.
	/// </summary>
	internal bool AddSecondaryNode(StructNode node)
	{
		StructNode existing = SecondaryNodes[node.Index];
		if (existing != null)
		{
			node.memberIndices.AddRange(existing.memberIndices);
			node.elementIndices.AddRange(existing.elementIndices);
			foreach (EdgeLine element in existing.elements)
				node.elements.Add(element);
			secondaryNodeIndex.RemoveNode(existing);
		}
		secondaryNodeIndex.InsertNode(node);
		return SecondaryNodes.Add(node);
	}
	/// <summary>
	/// Whatever flag is passed, the node leaves the spatial index. Later FindNode and FindNodeNear
	/// calls therefore no longer return it.
	/// </summary>
	internal bool SetNodeFlag(StructNode node, bool flag)
	{
		nodeIndex.RemoveNode(node);
		Nodes.SetFlag(node.Index, flag);
		return true;
	}
	/// <summary>
	/// Returns false when no node has this id. Otherwise it works like SetNodeFlag.
	/// </summary>
	internal bool SetNodeFlagById(int id, bool flag)
	{
		StructNode node = Nodes[id];
		if (node == null)
			return false;
		nodeIndex.RemoveNode(node);
		Nodes.SetFlag(node.Index, flag);
		return true;
	}
	/// <summary>
	/// Works like SetNodeFlag for the secondary array and index.
	/// </summary>
	internal bool SetSecondaryNodeFlag(StructNode node, bool flag)
	{
		secondaryNodeIndex.RemoveNode(node);
		SecondaryNodes.SetFlag(node.Index, flag);
		return true;
	}
	internal bool SetSecondaryNodeFlagById(int id, bool flag)
	{
		StructNode node = SecondaryNodes[id];
		if (node == null)
			return false;
		secondaryNodeIndex.RemoveNode(node);
		SecondaryNodes.SetFlag(node.Index, flag);
		return true;
	}
	/// <summary>
	/// Returns false until this builder's primary index exists. The new tolerance is written to the
	/// indexes reached through AnalysisModel.AnalysisModel; the secondary one is updated only when
	/// this builder's secondary index is not null.
	/// </summary>
	internal bool SetTolerance(double tolerance)
	{
		if (nodeIndex == null)
			return false;
		this.AnalysisModel.AnalysisModel.nodeIndex.Tolerance = tolerance;
		if (secondaryNodeIndex != null)
		{
			this.AnalysisModel.AnalysisModel.secondaryNodeIndex.Tolerance = tolerance;
		}
		return true;
	}
	/// <summary>
	/// constraintGroup is decremented on every call. The node is then flagged off only if no
	/// element index, member index or line refers to it and the count is at most 0.
	/// </summary>
	internal void RemoveNodeIfUnused(StructNode node)
	{
		if (node == null)
			return;
		node.constraintGroup = node.constraintGroup - 1;
		if (node.elementIndices.Count != 0)
			return;
		if (node.memberIndices.Count != 0)
			return;
		if (node.elements.Count != 0)
			return;
		if (node.constraintGroup > 0)
			return;
		SetNodeFlag(node, false);
	}

	/// <summary>
	/// The node ids are copied before SetLineFlag, because that call detaches the line from its
	/// nodes. Worked example: a node with constraintGroup 1 drops to 0 here and to -1 inside
	/// RemoveNodeIfUnused, then is flagged off if nothing else uses it. A node starting at 2 drops
	/// to 1 and is kept.
	/// </summary>
	public void RemoveLine(int index)
	{
		EdgeLine line = Lines[index];
		List<int> nodeIds = new List<int>();
		if (line != null)
		{
			if (line.NodeIds != null)
				nodeIds.AddRange(line.NodeIds);
			SetLineFlag(line, false);
		}
		for (int i = 0; i < nodeIds.Count; i++)
		{
			StructNode node = Nodes[nodeIds[i]];
			if (node != null)
			{
				node.constraintGroup--;
				if (node.constraintGroup <= 0)
					RemoveNodeIfUnused(node);
			}
		}
	}
	/// <summary>
	/// Detaches the line from each node it references, whatever the flag. Returns false when
	/// Lines.SetFlag yields null.
	/// </summary>
	internal bool SetLineFlag(EdgeLine line, bool flag)
	{
		if (line.NodeIds != null)
		{
			int upperBound = line.NodeIds.GetUpperBound(0);
			for (int i = 0; i <= upperBound; i++)
			{
				StructNode node = Nodes[line.NodeIds[i]];
				if (node != null)
					node.RemoveElement(line);
			}
		}
		if (Lines.SetFlag(line.Index, flag) == null)
			return false;
		return true;
	}
	/// <summary>
	/// Searches from the highest id down to 1 and returns the newest match. A line matches when its
	/// type is the same, its third node matches exactly, and its first two nodes match in either
	/// order. Worked example: a line with NodeIds {4, 9, 12} matches a call for nodes 9, 4, 12.
	/// </summary>
	internal EdgeLine FindLine(StructLine.LINETYPE lineType, int firstNode, int secondNode, int thirdNode)
	{
		int index;
		for (index = Lines.Last; index > 0; index--)
		{
			StructLine line = Lines[index];
			if (line != null && Lines[index].LineType == lineType)
			{
				// Every line of the requested type is expected to hold at least three node ids.
				if (line.NodeIds[2] == thirdNode && (line.NodeIds[0] == firstNode && line.NodeIds[1] == secondNode || line.NodeIds[0] == secondNode && line.NodeIds[1] == firstNode))
					break;
			}
		}
		// The loop ends at 0 when nothing matched, which is why 0 means no line.
		if (index < 1)
			return null;
		return Lines[index];
	}
	/// <summary>
	/// Always returns true, whatever GridPlanes.Add reports. A grid plane with index 0 or no axis
	/// gets no construction plane.
	/// </summary>
	internal bool AddGridPlane(StructGridPlane gridPlane)
	{
		bool added = GridPlanes.Add(gridPlane);
		if (gridPlane.gridIndex != 0)
		{
			StructAxis axis = gridPlane.Axis;
			if (axis != null)
			{
				Rhino.Geometry.Plane plane = axis.Plane;
				// Only the origin is scaled into CAD units; the axis directions are copied as they
				// are. An active Rhino document must exist here.
				Rhino.RhinoDoc.ActiveDoc.NamedConstructionPlanes.Add(gridPlane.mLabel, new Rhino.Geometry.Plane(plane.Origin * SolviFen.SolviFen.mScaleToCAD, plane.XAxis, plane.YAxis));
			}
		}
		return true;
	}
	/// <summary>
	/// Nodes are searched before elements, so a Guid present in both returns the node.
	/// </summary>
	internal StructObj FindObjectByGuid(Guid guid)
	{
		int last = Nodes.Last;
		for (int i = 1; i <= last; i++)
		{
			StructNode node = Nodes[i];
			if (node != null && node.Guid == guid)
				return node;
		}
		last = Elements.Last;
		for (int i = 1; i <= last; i++)
		{
			StructElem element = Elements[i];
			if (element != null && element.Guid == guid)
				return element;
		}
		return null;
	}
	internal bool HasDocumentObject(Rhino.RhinoDoc doc, Guid guid)
	{
		return false;
	}
	/// <summary>
	/// Always returns true. The axis plane is transformed into CAD space before it is stored as a
	/// named construction plane in the active document.
	/// </summary>
	internal bool AddAxis(StructAxis axis)
	{
		bool added = Axes.Add(axis);
		Rhino.Geometry.Plane plane = axis.Plane;
		plane.Transform(SolviFen.SolviFen.mXformToCAD);
		Rhino.RhinoDoc.ActiveDoc.NamedConstructionPlanes.Add(axis.Name, plane);
		return true;
	}

	/// <summary>
	/// SetElementFlag and SetElementState do the same thing. Both detach the element from its nodes
	/// whatever the flag.
	/// </summary>
	internal bool SetElementFlag(StructElem element, bool flag)
	{
		DetachElementFromNodes(element, flag);
		if (Elements.SetFlag(element.Index, flag) == null)
			return false;
		return true;
	}
	internal bool SetElementState(StructElem element, bool flag)
	{
		DetachElementFromNodes(element, flag);
		if (Elements.SetFlag(element.Index, flag) == null)
			return false;
		return true;
	}
	/// <summary>
	/// Undoes what AddElement recorded: the element index on each end node and the member index on
	/// the orientation node.
	/// </summary>
	private void DetachElementFromNodes(StructElem element, bool flag)
	{
		if (element == null)
			return;
		if (element.nodeIds != null)
		{
			int upperBound = element.nodeIds.GetUpperBound(0);
			for (int i = 0; i <= upperBound; i++)
			{
				StructNode node = Nodes[element.nodeIds[i]];
				if (node != null)
				{
					node.RemoveElementIndex(element.Index);
				}
			}
		}
		if (element.orientNode > 0)
		{
			StructNode orientationNode = Nodes[element.orientNode];
			if (orientationNode != null)
				orientationNode.memberIndices.Remove(element.Index);
		}
	}

	/// <summary>
	/// The list goes into the Lists array of AnalysisModel.AnalysisModel, not into this builder's
	/// Lists. The method always returns true.
	/// </summary>
	internal bool AddList(StructLists.StructList list)
	{
		bool added = AnalysisModel.AnalysisModel.Lists.Add(list);
		return true;
	}

	/// <summary>
	/// Finds the curve element leaving the given node in the direction closest to the given
	/// direction, within 45 degrees. atEnd reports whether the match was found at that element's
	/// end node rather than its start node. When nothing qualifies, null is returned and atEnd
	/// keeps the caller's value.
	/// </summary>
	internal StructElem FindNearestCollinearElement(Rhino.Geometry.Vector3d direction, Rhino.Geometry.Point3d point, int excludedIndex, int nodeId, ref bool atEnd)
	{
		StructElem result = null;
		double minAngle = ggBasic.DEGREES_TO_RADIANS * 45.0;
		// Unitizing first lets the start-node check take the angle straight from the dot product.
		direction.Unitize();
		double tolerance = Rhino.RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;
		int last = this.Elements.Last;
		for (int i = 1; i <= last; i++)
		{
			StructElem element = this.Elements[i];
			if (element == null || !element.IsCurve() || element.Index == excludedIndex)
				continue;
			Rhino.Geometry.Curve curve = element.ElementCurve;
			// The element qualifies at its start only when its first node id is the given node and
			// its start point lies within the document point tolerance.
			if (element.nodeIds[0] == nodeId && curve.PointAtStart.DistanceTo(point) < StructureModel.DocOptions.PointTolerance)
			{
				Rhino.Geometry.Vector3d tangent = curve.TangentAtStart;
				tangent.Unitize();
				// A near-identical direction sets the minimum to 0, so it wins over every later
				// non-exact candidate. A later exact match still replaces it, because this branch
				// does not compare angles.
				if ((tangent - direction).IsTiny(tolerance))
				{
					minAngle = 0;
					atEnd = false;
					result = element;
					continue;
				}
				// Worked example: direction (1,0,0) and tangent (0.8,0.6,0) give acos(0.8) ≈ 0.644
				// rad ≈ 36.9°. That is under 45°, so the element becomes the current best.
				double angle = Math.Acos(Rhino.Geometry.Vector3d.Multiply(direction, tangent));
				if (angle < minAngle)
				{
					minAngle = angle;
					atEnd = false;
					result = element;
				}
			}
			// End matching needs the second node id to be the given node and the end point to lie
			// within the point tolerance.
			if (element.nodeIds[1] != nodeId || !(curve.PointAtEnd.DistanceTo(point) < StructureModel.DocOptions.PointTolerance))
				continue;
			// At the end node, the comparison uses the chord from end to start rather than the
			// curve's end tangent. This chord is the direction of leaving the node backwards along
			// the element.
			Rhino.Geometry.Vector3d reverse = curve.PointAtStart - curve.PointAtEnd;
			reverse.Unitize();
			if ((reverse - direction).IsTiny(tolerance))
			{
				minAngle = 0;
				atEnd = true;
				result = element;
				continue;
			}
			double endAngle = Math.Acos(Rhino.Geometry.Vector3d.Multiply(direction, reverse) / direction.Length / reverse.Length);
			if (endAngle < minAngle)
			{
				minAngle = endAngle;
				atEnd = true;
				result = element;
			}
		}
		return result;
	}

	#endregion
}
