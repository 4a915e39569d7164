/*
 * Creates or finds the Rhino layer tree that displays a structural analysis model: a root layer
 * with child layers for nodes, elements, members, loads, releases, groups and details. BuildLayers
 * fills every Layer field from the model's contents and the document display options.
 * ResolveRootLayer can replace RootLayer on its own. ModelLayer uses RootLayer as its parent, so
 * it depends on one of those two having set RootLayer.
 */
using System.Drawing;
using Rhino;
using Rhino.DocObjects;
using ZenviNia.Structure;
using ZenviNia.SolviFen;

internal class StructLayerSetup
{
    internal Layer RootLayer;
    internal Layer MemberLayer;
    internal Layer ElementLayer;
    internal Layer NodeLayer;
    internal Layer ReleaseLayer;
    internal Layer LoadLayer;
    internal Layer GroupLayer;
    internal Layer DetailLayer;
    /// <summary>
    /// Set to true by BuildLayers when it runs with either display flag on; it is never reset here.
    /// </summary>
    internal bool LayersInitialised;

    /// <summary>
    /// Creates a detail layer under RootLayer only while DetailLayer is still null; otherwise it
    /// returns whatever DetailLayer holds, including the layer BuildLayers assigned. The new
    /// layer's name is the analysis key followed by the same StringTable suffix twice.
    /// </summary>
    internal Layer ModelLayer
    {
        get
        {
            string name = StructureAnalysisModel.AnalysisLayerNameKey + StringTable.ppk(16828);
            if (DetailLayer == null)
                DetailLayer = SolviFen.CreateLayer(name + StringTable.ppk(16828), RootLayer, Color.AntiqueWhite);
            return DetailLayer;
        }
    }

    internal StructLayerSetup() { }

    internal bool BuildLayers(StructureModel model, bool showObjects, bool forceVisible)
    {
        // This is a non-short-circuit OR, so either flag marks the layers as initialised even when
        // nothing ends up visible.
        if (showObjects | forceVisible)
            LayersInitialised = true;

        string name = StructureAnalysisModel.AnalysisLayerNameKey;
        // When the option is set, each model gets its own root layer, named by the key, a
        // separator and the model label.
        if (StructureModel.DocOptions.AppendModelName)
            name = StructureAnalysisModel.AnalysisLayerNameKey + StringTable.ppk(16881) + model.AnalysisModel.Label;

        RootLayer = SolviFen.findLayer(name, null, showObjects);
        Color color = Color.FromArgb(200, 0, 0);

        // forceVisible overrides the content checks for the node, element and member layers only.
        // Each of the other four layers depends on showObjects, on having content and, except for
        // releases, on its own display option.
        bool visible = forceVisible || showObjects && model.AnalysisModel.Nodes.Last > 0 && StructureModel.DocOptions.ShowNodes;
        NodeLayer = SolviFen.findLayer(name + StringTable.ppk(17102), RootLayer, visible, color);

        // Elements are shown on this layer only when they are not shown as members; in that case
        // the member layer below becomes visible instead.
        visible = forceVisible || showObjects && model.AnalysisModel.Elements.Last > 0 && StructureModel.DocOptions.ShowElements && !StructureModel.DocOptions.ShowElementsAsMembers;
        ElementLayer = SolviFen.findLayer(name + StringTable.ppk(17159), RootLayer, visible, color);

        visible = forceVisible || showObjects && model.AnalysisModel.Elements.Last > 0 && (StructureModel.DocOptions.ShowMembers || StructureModel.DocOptions.ShowElementsAsMembers);
        // Nodes and elements share the red colour and members switch to green. The later layers
        // are created without a colour argument.
        color = Color.FromArgb(0, 200, 0);
        MemberLayer = SolviFen.findLayer(name + StringTable.ppk(17234), RootLayer, visible, color);

        visible = showObjects && model.AnalysisModel.Loads.Last > 0 && StructureModel.DocOptions.ShowLoads;
        LoadLayer = SolviFen.findLayer(name + StringTable.ppk(17238), RootLayer, visible);

        visible = showObjects && model.AnalysisModel.Attachments.Count > 0;
        ReleaseLayer = SolviFen.findLayer(name + StringTable.ppk(17319), RootLayer, visible);

        visible = showObjects && model.AnalysisModel.Lists.Last > 0 && StructureModel.DocOptions.ShowGroups;
        GroupLayer = SolviFen.findLayer(name + StringTable.ppk(17333), RootLayer, visible);

        visible = showObjects && model.AnalysisModel.Misc.Last > 0 && StructureModel.DocOptions.ShowDetails;
        DetailLayer = SolviFen.findLayer(name + StringTable.ppk(17338), RootLayer, visible);
        return true;
    }

    internal Layer ResolveRootLayer(string name, bool visible)
    {
        // If no layer is found, the active document's current layer is used instead; with no
        // active document the result stays null.
        RootLayer = SolviFen.findLayer(name, null, visible);
        if (RootLayer == null)
        {
            RhinoDoc doc = RhinoDoc.ActiveDoc;
            if (doc != null)
                RootLayer = doc.Layers.CurrentLayer;
        }
        return RootLayer;
    }
}
