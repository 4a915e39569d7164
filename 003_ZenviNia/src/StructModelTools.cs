/*
 * Moves structural analysis models between the in-memory model and the Rhino document. It
 * serialises a model to text, copies node text to the clipboard, rebuilds a model from scene
 * objects, deletes tagged objects under a layer tree, copies a model without its excluded items
 * and places section geometry. Nodes and elements sit in index-addressed containers whose Last is
 * the highest index, so the loops run up to Last inclusive and skip null slots. Scene objects are
 * tied to model items through their Guid and through the ElementUserStringKey user string, which
 * StructNode.Parse and StructElem.Parse read back.
 */
using System;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Commands;
using ZenviNia.Structure;
using ZenviNia.Structure.Elements;
using ZenviNia.Structure.Props;
using ZenviNia.Ifc;
using System.Globalization;
using System.Collections.Generic;
using static ZenviNia.Structure.StructureAnalysisModel;
using static ZenviNia.ggBasic;
using ZenviNia.SolviFen;
using System.Windows.Forms;


internal static class StructModelTools
{
    /// <summary>
    /// Builds text with the model description first, then one line per node and one per element,
    /// and the display name last with no trailing newline. Node slot 0 is included but element slot
    /// 0 is not, and a container whose Last is 0 adds nothing.
    /// </summary>
    internal static string SerializeModel(StructureAnalysisModel an)
    {
        List<StructNode> nodes = new List<StructNode>();
        List<StructElem> lines = new List<StructElem>();
        int items = 0;
        items = an.AnalysisModel.Nodes.Last;
        if (items > 0)
        {
            for (int j = 0; j <= items; j++)
            {
                StructNode node = an.AnalysisModel.Nodes[j];
                if (node != null)
                    nodes.Add(node);
            }
        }
        items = an.AnalysisModel.Elements.Last;
        if (items > 0)
        {
            for (int j = 1; j <= items; j++)
            {
                StructElem elem = an.AnalysisModel.Elements[j];
                if (elem != null)
                    lines.Add(elem);
            }
        }
        string line = "";
        line = line + an.GetDescription() + "\n";
        if (nodes.Count > 0)
        {
            for (int j = 0; j < nodes.Count; j++)
            {
                StructNode node = nodes[j];
                line = line + node.ToString() + "\n";
            }
        }
        if (lines.Count > 0)
        {
            for (int j = 0; j < lines.Count; j++)
            {
                line = line + lines[j].ToString() + "\n";
            }
        }

        line += an.GetDisplayName();

        return line;
    }

    /// <summary>
    /// Deletes every object with a non-empty element user string from the given layer and,
    /// recursively, from all its child layers; other objects stay in place. The return value is
    /// always false.
    /// </summary>
    internal static bool DeleteLayerObjects(StructureAnalysisModel amc, Layer parent)
    {
        RhinoDoc doc = RhinoDoc.ActiveDoc;
        RhinoObject[] objs = doc.Objects.FindByLayer(parent);
        foreach (RhinoObject ro in objs)
        {
            if (!string.IsNullOrEmpty(ro.Attributes.GetUserString(ElementUserStringKey)))
                doc.Objects.Delete(ro.Id, true);
        }
        Layer[] children = parent.GetChildren();
        for (int i = 0; i < children.Length; i++)
            DeleteLayerObjects(amc, children[i]);
        return false;
    }


    /// <summary>
    /// Returns an array indexed by node index, of length Last + 1 with null where no node exists,
    /// holding each node's index, point and Guid. It then counts element connections per node: for
    /// example, elements with node ids {2, 5} and {5, 7} raise node 5's ConnectionCount by 2 and
    /// nodes 2 and 7 by 1.
    /// </summary>
    internal static SurfaceNode[] BuildNodeArray(StructureAnalysisModel an)
    {
        int items = an.AnalysisModel.Nodes.Last;
        SurfaceNode[] f = new SurfaceNode[items + 1];
        for (int i = 0; i < items + 1; i++)
        {
            StructNode mi = an.AnalysisModel.Nodes[i];
            if (mi != null)
            {
                Point3d t2 = mi.RawPoint;
                f[i] = new SurfaceNode(mi.Index, t2);
                f[i].Guid = mi.Guid;
            }
        }
        int elemCount = an.AnalysisModel.Elements.Last;
        for (int i = 0; i <= elemCount; i++)
        {
            StructElem mi = an.AnalysisModel.Elements[i];
            if (mi == null)
                continue;
            for (int k = 0; k <= mi.nodeIds.GetUpperBound(0); k++)
            {
                int g = mi.nodeIds[k];
                // An id past the last node index would overrun the array, so it is reported and
                // skipped. An id within range that lands on an empty slot is reported and skipped
                // the same way.
                if (g > items)
                {
                    printMessage("Unable to locate Node " + g.ToString() + " for line element " + mi.Index.ToString() + StringTable.ppk(16920));
                    continue;
                }
                SurfaceNode e = f[g];
                if (e == null)
                {
                    printMessage("Unable to locate Node " + g.ToString() + " for line element " + mi.Index.ToString() + StringTable.ppk(16920));
                    continue;
                }
                e.ConnectionCount++;

            }
        }
        return f;
    }


    /// <summary>
    /// Builds a new model holding the source's non-excluded nodes and elements, passing the source
    /// objects themselves to AddNode and AddElement. A node referenced by a kept element is added
    /// even if it was excluded or skipped in the node pass.
    /// </summary>
    internal static StructureAnalysisModel CopyModel(StructureAnalysisModel an)
    {
        StructureAnalysisModel copy = new StructureAnalysisModel();
        int items = an.AnalysisModel.Nodes.Last;
        copy.AnalysisModel.Nodes.resize(items);
        for (int i = 0; i < items + 1; i++)
        {
            StructNode n2 = an.AnalysisModel.Nodes[i];
            if (n2 == null || n2.IsExcluded)
                continue;
            copy.AnalysisModel.AddNode(n2);
        }
        items = an.AnalysisModel.Elements.Last;
        copy.AnalysisModel.Elements.resize(items);
        for (int i = 0; i <= items; i++)
        {
            StructElem n = an.AnalysisModel.Elements[i];
            if (n == null || n.IsExcluded)
                continue;
            copy.AnalysisModel.AddElement(n);
            int lim = n.nodeIds.GetUpperBound(0);
            for (int j = 0; j <= lim; j++)
            {
                int id1 = n.nodeIds[j];
                // The check runs per node id, so a node shared by several elements is added only
                // once.
                if (copy.AnalysisModel.Nodes[id1] == null)
                    copy.AnalysisModel.AddNode(an.AnalysisModel.Nodes[id1]);
            }

        }
        return copy;

    }


    /// <summary>
    /// Returns null if the user cancels the selection; otherwise it returns a new model built from
    /// scene objects whose element user string parses against an. With select on, only the picked
    /// curves are read and their end nodes are created from the curve ends. Without it, every
    /// visible object other than grips, lights and phantoms is parsed.
    /// </summary>
    internal static StructureAnalysisModel ReadModelFromScene(StructureAnalysisModel an, string prompt, bool select)
    {
        StructureAnalysisModel result = new StructureAnalysisModel(0.0001);
        string userString = "";
        RhinoDoc doc = RhinoDoc.ActiveDoc;
        if (select)
        {
            Rhino.Input.Custom.GetObject getOb = new Rhino.Input.Custom.GetObject();
            getOb.SetCommandPrompt(prompt);
            getOb.GeometryFilter = Rhino.DocObjects.ObjectType.Curve;
            getOb.Get();
            if (getOb.CommandResult() != Result.Success)
                return null;
            for (int i = 0; i < getOb.ObjectCount; i++)
            {
                RhinoObject ro = getOb.Object(i).Object();
                userString = ro.Attributes.GetUserString(ElementUserStringKey);
                if (string.IsNullOrEmpty(userString))
                    continue;
                StructElem elem = StructElem.Parse(userString, an);
                // Only curve elements are kept, because nodeIds[0] and nodeIds[1] take their
                // positions from the curve's start and end points below.
                if (elem == null || !elem.IsCurve())
                    continue;
                elem.Guid = ro.Id;
                result.AnalysisModel.AddElement(elem);
                Curve curve = ro.Geometry as Curve;
                int nodeId = elem.nodeIds[0];
                // A node already created from an earlier curve keeps its first position, so shared
                // ends are not duplicated.
                if (result.AnalysisModel.Nodes[nodeId] == null)
                {
                    Point3d start = curve.PointAtStart;
                    result.AnalysisModel.AddNode(new StructNode(nodeId, start));
                }
                nodeId = elem.nodeIds[1];
                if (result.AnalysisModel.Nodes[nodeId] == null)
                {
                    Point3d end = curve.PointAtEnd;
                    result.AnalysisModel.AddNode(new StructNode(nodeId, end));
                }
            }
        }
        else
        {
            ObjectEnumeratorSettings settings = new ObjectEnumeratorSettings();
            settings.IncludeGrips = false;
            settings.IncludeLights = false;
            settings.IncludePhantoms = false;
            foreach (RhinoObject ro in doc.Objects.GetObjectList(settings))
            {
                if (ro.IsHidden)
                    continue;
                userString = ro.Attributes.GetUserString(ElementUserStringKey);
                if (string.IsNullOrEmpty(userString))
                    continue;
                // One user string is tried both as a node and as an element; each parse that
                // succeeds is added, so a single object can supply both.
                StructNode node = StructNode.Parse(an, userString);
                if (node != null)
                {
                    Rhino.Geometry.Point point = ro.Geometry as Rhino.Geometry.Point;
                    // Only point geometry updates the node's position, using the CAD scale factor;
                    // on any other geometry the node keeps its parsed RawPoint.
                    if (point != null)
                        node.RawPoint = point.Location * ZenviNia.SolviFen.SolviFen.mScaleFromCAD;
                    result.AnalysisModel.AddNode(node);
                }
                StructElem elem = StructElem.Parse(userString, an);
                if (elem != null)
                {
                    elem.Guid = ro.Id;
                    result.AnalysisModel.AddElement(elem);
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Writes the model description, one line per node and the display name to the clipboard. It
    /// returns 0 on success, or the command result cast to int if a prompt is cancelled. The
    /// NodePoints toggle chooses between nodes read from points the user selects and model nodes
    /// found in the document.
    /// </summary>
    internal static int CopyModelToClipboard(StructureAnalysisModel amo)
    {
        RhinoDoc doc = RhinoDoc.ActiveDoc;
        Rhino.Input.Custom.GetOption go = new Rhino.Input.Custom.GetOption();
        go.SetCommandPrompt("Nodes to Rhino");
        OptionToggle selectNodes = new OptionToggle(false, "Current", "Select");
        int opt1 = go.AddOptionToggle("NodePoints", ref selectNodes);
        go.AcceptNothing(true);
        // Each option click prompts again, so the loop ends only on Enter, cancel or another
        // non-option result.
        while (go.Get() == GetResult.Option)
            continue;

        bool bPoints = selectNodes.CurrentValue;

        Result res = go.CommandResult();
        if (res != Result.Success)
            return (int)res;

        string line = amo.GetDescription() + "\n";
        int next = 1;
        CultureInfo ci = new CultureInfo("de-ch");

        // Selected points are parsed from their user strings and moved by mXformFromCAD before
        // they are serialised; points without a parsable node string are skipped.
        if (bPoints)
        {
            Rhino.Input.Custom.GetObject getOb = new Rhino.Input.Custom.GetObject();
            getOb.SetCommandPrompt("Select Nodes to Export to Rhino");
            getOb.GeometryFilter = Rhino.DocObjects.ObjectType.Point;
            getOb.GetMultiple(1, 0);
            res = getOb.CommandResult();
            if (res != Result.Success)
                return (int)res;


            int num = getOb.ObjectCount;
            string name = "";

            for (int j = 0; j < num; j++)
            {
                RhinoObject ro = getOb.Object(j).Object();
                name = ro.Attributes.GetUserString(ElementUserStringKey);
                if (string.IsNullOrEmpty(name))
                    continue;
                StructNode n2 = StructNode.Parse(amo, name);
                if (n2 == null)
                    continue;
                if (n2.Index > next)
                    next = n2.Index;
                if (ro.Geometry is Rhino.Geometry.Point point)
                {
                    Point3d pt = point.Location;
                    pt.Transform(ZenviNia.SolviFen.SolviFen.mXformFromCAD);
                    n2.RawPoint = pt;

                    // ni is switched to the current culture's number format only for ToString,
                    // then set back to a clone of the de-ch format.
                    ni = NumberFormatInfo.CurrentInfo;
                    line += n2.ToString() + "\n";
                    ni = (NumberFormatInfo)(ci.NumberFormat.Clone());
                }
            }
            printMessage("Nodes Not Selected on Layer " + ElementUserStringKey + " will be ignored");
        }
        else
        {
            // Every node from index 1 to Last is considered, but a node is written only if its
            // document object is found and is not hidden. A point object also refreshes the node's
            // RawPoint first.
            next = amo.AnalysisModel.Nodes.Last;
            ni = NumberFormatInfo.CurrentInfo;
            for (int id = 1; id <= next; id++)
            {
                StructNode n2 = amo.AnalysisModel.Nodes[id];
                if (n2 == null)
                    continue;
                RhinoObject ro = doc.Objects.Find(n2.Guid);
                if (ro != null)
                {
                    if (ro.Geometry is Rhino.Geometry.Point pt)
                    {
                        Point3d pt1 = pt.Location;
                        pt1.Transform(ZenviNia.SolviFen.SolviFen.mXformFromCAD);
                        n2.RawPoint = pt1;
                    }
                    if (!ro.IsHidden)
                        line += n2.ToString() + "\n";
                }
            }
            ni = (NumberFormatInfo)(ci.NumberFormat.Clone());
            RhinoApp.Write(StringTable.ppk(32552) + ElementUserStringKey + " will be ignored");
        }
        // The display name is also written with the current culture's format before ni is set back
        // to de-ch.
        ni = NumberFormatInfo.CurrentInfo;

        line += amo.GetDisplayName();
        ni = (NumberFormatInfo)(ci.NumberFormat.Clone());
        Clipboard.SetText(line);
        return 0;
    }


    /// <summary>
    /// Returns the Guid of the added object, or Guid.Empty. When createGridel is set and the curve
    /// is linear within atol, the section is placed as an instance of the block named instancename.
    /// Otherwise, a Brep built along the curve is added with attribTOP.
    /// </summary>
    internal static Guid AddSectionObject(GeomXsect gxs, Curve x, Point3d v3, double rot, string instancename, bool createGridel, ObjectAttributes attribTOP, ObjectAttributes attribBOT, double atol, IfcCardinalPointReference crp, bool iseccentric, bool yNegative)
    {
        if (gxs == null)
            return Guid.Empty;
        else if (createGridel)
        {
            double length = 0;
            // This element only supplies the rotation that GetPlane uses to orient the section.
            StructElem elem = new StructElem(0, -1, -2, -3) { RotationAngleCore = rot };
            if (x.IsLinear(atol))
            {

                InstanceDefinition def = RhinoDoc.ActiveDoc.InstanceDefinitions.Find(instancename, false);
                // The block is created once per name: the section Brep is added temporarily,
                // turned into a block on the current layer, and the temporary object is then
                // deleted.
                if (def == null)
                {
                    Brep br2 = gxs.GetBrep(crp, iseccentric, yNegative);
                    if (br2 == null)
                        return Guid.Empty;
                    Guid tempId = RhinoDoc.ActiveDoc.Objects.AddBrep(br2);

                    SolviFen.CreateBlock(RhinoDoc.ActiveDoc.Objects.Find(tempId), instancename, RhinoDoc.ActiveDoc.Layers.CurrentLayerIndex);
                    def = RhinoDoc.ActiveDoc.InstanceDefinitions.Find(instancename, false);
                    RhinoDoc.ActiveDoc.Objects.Delete(tempId, true);
                }
                length = x.GetLength();
                // s is applied first, stretching world X by the curve length, then t maps world XY
                // onto the element plane. For a 5-unit line, the definition is stretched fivefold
                // along X before it is moved onto the line.
                Transform s = Transform.Scale(Plane.WorldXY, length, 1, 1);
                Transform t = Transform.ChangeBasis(elem.GetPlane(x.PointAtStart, x.PointAtEnd, v3), Plane.WorldXY);
                return RhinoDoc.ActiveDoc.Objects.AddInstanceObject(def.Index, t * s);
            }
        }
        // Reached when createGridel is off or the curve is not linear within atol.
        Brep brep = StructPropSec.BuildBrep(gxs, x, v3, rot, atol, crp, iseccentric, yNegative);
        if (brep != null)
            return RhinoDoc.ActiveDoc.Objects.AddBrep(brep, attribTOP);
        return Guid.Empty;
    }
}
