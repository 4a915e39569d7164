/*
 * Turns selected Rhino geometry into structural analysis nodes and elements, and collects the text
 * of what it creates. Curve import makes nodes from selected points and splits each selected curve
 * into two-node elements wherever it meets other curves or passes near those points. Mesh import
 * turns vertices into nodes and faces into three- or four-node elements, and row import pairs two
 * rows of points into four-node elements. Node naming writes node definitions into the attributes
 * of existing point objects. Coordinates pass through the shared SolviFen CAD transforms and scale
 * factors, FindNode reuses a node already at a location, and each routine copies its accumulated
 * ToString text to the clipboard at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing; //Point, Color

using Rhino;
using Rhino.Collections;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Geometry.Collections;

class StructureModelImporter
{
    /// <summary>
    /// Target model: curve import and row import add nodes to it, and node lookups by location go
    /// through its AnalysisModel.
    /// </summary>
    internal ZenviNia.Structure.StructureAnalysisModel Model;
    internal string UnitName;
    /// <summary>
    /// Running id counters. NextNodeId and NextElementId are post-incremented by curve import each
    /// time it creates a node or element.
    /// </summary>
    internal int NextNodeId = 1, NextSupportId = 1, NextLoadId = 1, NextLoadCaseId = 1, NextElementId = 1;
    /// <summary>
    /// ModelAngleTolerance is read from RhinoDoc.ActiveDoc when the field initializes, so an active
    /// document must exist when an importer is constructed.
    /// </summary>
    internal double LinearTolerance = 0.001, SnapTolerance = 0.001, ModelAngleTolerance = RhinoDoc.ActiveDoc.ModelAngleToleranceRadians;
    internal int ActiveLayerIndex = RhinoDoc.ActiveDoc.Layers.CurrentLayerIndex, DefaultOrientation = 1;
    /// <summary>
    /// Seeds the id counters from the model's collections through NextFreeId starting at 1, so new
    /// entities continue after those already present.
    /// </summary>
    internal StructureModelImporter(ZenviNia.Structure.StructureAnalysisModel model)
    {
        Model = model;
        NextNodeId = Model.AnalysisModel.Nodes.NextFreeId(1); NextSupportId = Model.AnalysisModel.Nodes.NextFreeId(1);
        NextLoadId = Model.AnalysisModel.Loads.NextFreeId(1); NextLoadCaseId = Model.AnalysisModel.LoadCases.NextFreeId(1); NextElementId = Model.AnalysisModel.Elements.NextFreeId(1);
    }
    /// <summary>
    /// Returns 3 when the license check fails, the Rhino command result when the selection is not
    /// completed, and 0 on success. Curve and point objects are collected first, and every point
    /// becomes or reuses a node. Each curve is then cut at the sorted parameters where it meets the
    /// other selected curves, the optional extra cutter curves, or a selected point. Consecutive
    /// cut nodes are joined by two-node elements added to the model and the document.
    /// </summary>
    internal int ImportCurvesAndPoints(RhinoDoc doc)
    {
        string message = ""; if (LicenseManager.ValidateWithoutRefresh(ref message) != LicenseManager.LicenseStatus.Valid) return 3;
        // scaleTo converts stored option values for display in the prompt, and scaleFrom converts
        // the entered values back. With scaleTo 1000 and scaleFrom 0.001, a stored 0.01 shows as
        // 10, and an entered 20 is stored as 0.02.
        double scaleTo = ZenviNia.SolviFen.SolviFen.mScaleToCAD, scaleFrom = ZenviNia.SolviFen.SolviFen.mScaleFromCAD;
        Transform xto = ZenviNia.SolviFen.SolviFen.mXformToCAD, xfrom = ZenviNia.SolviFen.SolviFen.mXformFromCAD;
        double tolerance = ZenviNia.Structure.StructureModel.DocOptions.agj * scaleTo, pointTolerance = ZenviNia.Structure.StructureModel.DocOptions.agk * scaleTo;
        int defaultProperty = ZenviNia.Structure.StructureModel.DocOptions.ahk, defaultAttribute = ZenviNia.Structure.StructureModel.DocOptions.ahl;
        // Counters are refreshed here, so ids stay clear of entities added since the importer was
        // constructed.
        NextElementId = Model.AnalysisModel.Elements.NextFreeId(1); NextNodeId = Model.AnalysisModel.Nodes.NextFreeId(1);
        OptionInteger iret = new OptionInteger(NextElementId), inode = new OptionInteger(NextNodeId), iiter = new OptionInteger(defaultProperty), idig = new OptionInteger(defaultAttribute);
        OptionDouble ptol = new OptionDouble(pointTolerance), vtol = new OptionDouble(tolerance);
        GetObject pModel = new GetObject();  pModel.SubObjectSelect = false; pModel.GeometryFilter = ObjectType.Point | ObjectType.Curve;
        pModel.SetCommandPrompt(StringTable.ppk(20394));
        pModel.AddOptionDouble(StringTable.ppk(20423), ref vtol, StringTable.ppk(18466)); pModel.AddOptionInteger(StringTable.ppk(18451), ref iiter, StringTable.ppk(18463));
        pModel.AddOptionInteger(StringTable.ppk(18554), ref iret, StringTable.ppk(18503));
        pModel.AddOptionInteger(StringTable.ppk(19015), ref inode, StringTable.ppk(19024));
        pModel.AddOptionDouble(StringTable.ppk(19120), ref ptol, StringTable.ppk(19130));
        OptionToggle toggle = new OptionToggle(ZenviNia.Structure.StructureModel.DocOptions.ahg, StringTable.ppk(19183), StringTable.ppk(19305));
        pModel.AddOptionToggle(StringTable.ppk(19320), ref toggle);
        // Zero minimum and zero maximum allow any number of objects. Choosing an option returns
        // GetResult.Option and re-prompts, and the option objects update their own CurrentValue.
        GetResult result = pModel.GetMultiple(0, 0);
        while (result == GetResult.Option) result = pModel.GetMultiple(0, 0);
        // Options are stored back before the command result is checked, so edited defaults persist
        // even when the selection is cancelled.
        ZenviNia.Structure.StructureModel.DocOptions.agj = vtol.CurrentValue * scaleFrom;
        ZenviNia.Structure.StructureModel.DocOptions.ahk = iiter.CurrentValue; ZenviNia.Structure.StructureModel.DocOptions.ahl = idig.CurrentValue;
        ZenviNia.Structure.StructureModel.DocOptions.agk = ptol.CurrentValue * scaleFrom; ZenviNia.Structure.StructureModel.DocOptions.ahg = toggle.CurrentValue;
        if (pModel.CommandResult() != Result.Success) return (int)pModel.CommandResult();
        List<Curve> extraCurves = new List<Curve>(); int x = 0;
        // When the toggle is on, the extra curves only act as cutters: they add split parameters
        // to the selected curves but produce no elements of their own.
        if (ZenviNia.Structure.StructureModel.DocOptions.ahg)
        {
            GetObject getCurves = new GetObject(); getCurves.SetCommandPrompt(StringTable.ppk(18030)); getCurves.GeometryFilter = ObjectType.Curve;
            // Preselection is disabled, so the objects already picked for the main selection are
            // not taken again as cutters.
            getCurves.DisablePreSelect(); getCurves.GetMultiple(0, 0);
            for (int ct = 0; ct < getCurves.ObjectCount; ct++)
            {
                Curve curve = getCurves.Object(ct).Curve(); curve.Transform(xfrom); extraCurves.Add(curve);
            }
        }
        // Watching is stopped while many nodes and elements are written to the document, and it is
        // paired with the SetWatching call at the end of the method.
        ZenviNia.BranoRia.Instance.eventWatcher.StopWatching();
        // closestTol decides whether a point lies on a curve and whether the last cut is close
        // enough to the curve end. absTol is used for curve-curve intersections.
        double closestTol = vtol.CurrentValue * scaleFrom, absTol = doc.ModelAbsoluteTolerance;
        // Layers are built before the node and element layer indices are read from the Exporter.
        string text = Model.GetDescription(); ZenviNia.Structure.StructureModel.Exporter.BuildLayers(Model, true, true);
        int nodeLayer = ZenviNia.Structure.StructureModel.Exporter.NodeLayer.LayerIndex; int elementLayer = ZenviNia.Structure.StructureModel.Exporter.ElementLayer.LayerIndex;
        List<Curve> curves = new List<Curve>(); List<ObjRef> curveRefs = new List<ObjRef>(); List<Point3d> points = new List<Point3d>(); List<ObjRef> pointRefs = new List<ObjRef>();
        int count = pModel.ObjectCount;
        for (int i = 0; i < count; i++)
        {
            // Each selected object is looked up again by id, so it can be classified as a curve or
            // a point object. Objects of any other kind are ignored.
            RhinoObject obj = RhinoDoc.ActiveDoc.Objects.Find(pModel.Object(i).ObjectId);
            CurveObject curveObject = obj as CurveObject;
            if (curveObject != null)
            {
                // A duplicate is transformed, not the document curve, so the geometry in the
                // document keeps its CAD coordinates.
                Curve duplicate = curveObject.CurveGeometry.DuplicateCurve();
                if (duplicate != null) { duplicate.Transform(xfrom); curves.Add(duplicate); curveRefs.Add(pModel.Object(i)); }
            }
            else
            {
                PointObject pointObject = obj as PointObject;
                if (pointObject != null)
                {
                    Point3d location = pointObject.PointGeometry.Location; location.Transform(xfrom);
                    points.Add(location); pointRefs.Add(pModel.Object(i));
                    // A node already at this location is reused. Otherwise the point gets the next
                    // node id, is added to the model, and is written to the document.
                    ZenviNia.Structure.StructNode node = Model.AnalysisModel.FindNode(location);
                    if (node == null)
                    {
                        node = new ZenviNia.Structure.StructNode(NextNodeId++, location);
                        Model.AnalysisModel.AddNode(node);
                        node.WriteToRhinoDoc(doc);
                        text += node.ToString() + StringTable.ppk(32040);
                    }
                }
            }
        }
        int curveCount = curves.Count, pointCount = points.Count;
        for (int ci = 0; ci < curveCount; ci++)
        {
            Curve curve = curves[ci];
            List<double> parameters = new List<double>();
            // The curve start becomes a node before any splitting, so the first element has a
            // start node.
            Point3d point = curve.PointAtStart; double param = 0;
            ZenviNia.Structure.StructNode start = Model.AnalysisModel.FindNode(point);
            if (start == null)
            {
                start = new ZenviNia.Structure.StructNode(NextNodeId++, point);
                Model.AnalysisModel.AddNode(start);
                start.WriteToRhinoDoc(doc);
                text += start.ToString() + StringTable.ppk(32040);
            }
            x = 0;
            // Every other selected curve is intersected with this one. A point event adds one
            // parameter and an overlap adds both ends, so an overlapping span becomes its own
            // segment.
            for (; x < curveCount; x++)
            {
                if (x != ci)
                {
                    Curve other = curves[x];
                    Rhino.Geometry.Intersect.CurveIntersections intersections = Rhino.Geometry.Intersect.Intersection.CurveCurve(curve, other, absTol, absTol);
                    int eventCount = intersections.Count;
                    for (int k = 0; k < eventCount; k++)
                    {
                        Rhino.Geometry.Intersect.IntersectionEvent ev = intersections[k];
                        if (ev.IsPoint) parameters.Add(ev.ParameterA);
                        else { parameters.Add(ev.OverlapA.Min); parameters.Add(ev.OverlapA.Max); }
                    }
                }
            }
            x = 0;
            for (; x < extraCurves.Count; x++)
            {
                Curve other = extraCurves[x];
                Rhino.Geometry.Intersect.CurveIntersections intersections = Rhino.Geometry.Intersect.Intersection.CurveCurve(curve, other, absTol, absTol);
                int eventCount = intersections.Count;
                for (int k = 0; k < eventCount; k++)
                {
                    Rhino.Geometry.Intersect.IntersectionEvent ev = intersections[k];
                    if (ev.IsPoint) parameters.Add(ev.ParameterA);
                    else { parameters.Add(ev.OverlapA.Min); parameters.Add(ev.OverlapA.Max); }
                }
            }
            x = 0;
            // A selected point within closestTol of the curve adds its closest parameter, so a
            // point lying on a beam splits it there.
            for (; x < pointCount; x++)
            { if (curve.ClosestPoint(points[x], out param, closestTol)) parameters.Add(param); }
            // Sorted parameters run along the curve. For a domain [0,10] crossed at 7 and 3, with
            // a point at 5, the list is [3,5,7], which yields the elements start-3, 3-5 and 5-7,
            // and then 7-end below. A first parameter equal to the domain start is skipped because
            // that location is already the start node.
            parameters.Sort(); int index = 0; point = curve.PointAtStart;
            if (parameters.Count > 0 && parameters[0] == curve.Domain.Min) index = 1;
            start = Model.AnalysisModel.FindNode(point);
            if (start == null)
            {
                start = new ZenviNia.Structure.StructNode(NextNodeId++, point);
                Model.AnalysisModel.AddNode(start);
                start.WriteToRhinoDoc(doc);
                text += start.ToString() + StringTable.ppk(32040);
            }
            int propertyId = defaultProperty;
            int attribute = defaultAttribute;
            double rotation = 0.0;
            int orient = 0;
            // A user string on the source curve may hold an element definition. If it parses, its
            // property, group, rotation and orientation node replace the prompt defaults for every
            // segment of this curve.
            string elementString = curveRefs[ci].Object().Attributes.GetUserString(StringTable.ppk(32009));
            if (!string.IsNullOrEmpty(elementString))
            {
                ZenviNia.Structure.Elements.StructElem struc = ZenviNia.Structure.Elements.StructElem.Parse(elementString, Model);
                if (struc != null)
                {
                    propertyId = struc.propId;
                    attribute = struc.mGroup;
                    rotation = struc.RotationAngleCore;
                    orient = struc.orientNode;
                }
            }
            while (index < parameters.Count)
            {
                point = curve.PointAt(parameters[index]);
                ZenviNia.Structure.StructNode next = Model.AnalysisModel.FindNode(point);
                if (next == null)
                {
                    next = new ZenviNia.Structure.StructNode(NextNodeId++, point);
                    Model.AnalysisModel.AddNode(next);
                    next.WriteToRhinoDoc(doc);
                    text += next.ToString() + StringTable.ppk(32040);
                }
                // Two parameters can resolve to the same node, as with duplicate intersection hits
                // or points within the FindNode match. No zero-length element is created then, but
                // the chain still advances.
                if (next.Index != start.Index)
                {
                    ZenviNia.Structure.Elements.StructElem struc = new ZenviNia.Structure.Elements.StructElem(NextElementId++, propertyId, start.Index, next.Index);
                    struc.OrientNode = orient; struc.RotationAngle = rotation;
                    struc.mGroup = attribute; struc.OrientNode = orient; struc.RotationAngle = rotation;
                    Model.AnalysisModel.AddElement(struc);
                    struc.AddToDocument(elementLayer);
                    text += struc.ToString() + StringTable.ppk(32040);
                }
                start = next;
                index++; 
            }
            // The closing segment is added only when the last cut point is farther than closestTol
            // from the curve end. With closestTol 0.01 and a last cut 0.005 from the end, no extra
            // element is made. A closed curve with no cuts produces no element, because its end
            // equals its start.
            Point3d end = curve.PointAtEnd;
            if (end.DistanceTo(point) > closestTol)
            {
                point = end;
                ZenviNia.Structure.StructNode endNode = Model.AnalysisModel.FindNode(point);
                if (endNode == null)
                {
                    endNode = new ZenviNia.Structure.StructNode(NextNodeId++, point);
                    Model.AnalysisModel.AddNode(endNode);
                    endNode.WriteToRhinoDoc(doc);
                    text += endNode.ToString() + StringTable.ppk(32040);
                }
                if (start.Index != endNode.Index)
                {
                    ZenviNia.Structure.Elements.StructElem struc = new ZenviNia.Structure.Elements.StructElem(NextElementId++, propertyId, start.Index, endNode.Index);
                    struc.mGroup = attribute; struc.OrientNode = orient; struc.RotationAngle = rotation;
                    Model.AnalysisModel.AddElement(struc);
                    struc.AddToDocument(elementLayer);
                    struc.Add3DRepresentation(doc);
                    text += struc.ToString() + StringTable.ppk(32040);
                }
            }
        }
        // The clipboard receives the definitions of every node and element created during this
        // run, separated by the string-table separator.
        System.Windows.Forms.Clipboard.SetText(text);
        ZenviNia.ggBasic.printMessage(StringTable.ppk(32091));
        RhinoDoc.ActiveDoc.Views.Redraw(); ZenviNia.BranoRia.Instance.eventWatcher.SetWatching(false); return 0;
    }
    /// <summary>
    /// Sets both tolerances to 0.001 model units converted by mScaleToCAD. For example, a scale of
    /// 1000 gives 1.0.
    /// </summary>
    private void InitializeUnitTolerances()
    {
        string unitName = StringTable.ppk(32644);
        this.UnitName = unitName;
        LinearTolerance = ZenviNia.SolviFen.SolviFen.mScaleToCAD * 0.001; SnapTolerance = LinearTolerance;
    }
    /// <summary>
    /// Gives each selected point object a node id and stores the node definition in its user string
    /// and name. A fresh, empty StructureAnalysisModel tracks the ids used in this run, so free-id
    /// checks only cover these points. Returns the command result if the selection is not
    /// completed, and 3 as soon as an object is not a point object; points handled before that keep
    /// their new attributes.
    /// </summary>
    internal int AssignNodeNames()
    {
        Transform xfrom = ZenviNia.SolviFen.SolviFen.mXformFromCAD;
        GetObject findnodes = new GetObject(); findnodes.GeometryFilter = ObjectType.Point;
        findnodes.SetCommandPrompt(StringTable.ppk(32744));
        GetResult getresult = findnodes.GetMultiple(0, 0); if (findnodes.CommandResult() != Result.Success) return (int)findnodes.CommandResult();
        ZenviNia.Structure.StructureAnalysisModel sam = new ZenviNia.Structure.StructureAnalysisModel();
        GetInteger i_node = new GetInteger(); i_node.SetCommandPrompt(StringTable.ppk(32735));
        // The default start id is offered from the scratch model, and ids below are taken from
        // what the user enters.
        i_node.SetDefaultInteger(sam.AnalysisModel.Nodes.Last + 1); i_node.Get();
        String text = "";
        int i_num = i_node.Number();
        for (int count = findnodes.ObjectCount, k = 0; k < count; k++)
        {
            PointObject pointObject = RhinoDoc.ActiveDoc.Objects.Find(findnodes.Object(k).ObjectId) as PointObject;
            if (pointObject == null) return 3;
            Point3d location = pointObject.PointGeometry.Location;
            location.Transform(xfrom);
            ObjectAttributes attributes = pointObject.Attributes;
            ZenviNia.Structure.StructNode node = null;
            // An existing definition is reused: only the text before the first separator character
            // is parsed as a node.
            string userString = attributes.GetUserString(ZenviNia.Structure.StructureAnalysisModel.ElementUserStringKey);
            if (!String.IsNullOrEmpty(userString))
            {
                userString = userString.Split(StringTable.ppk(31623).ToCharArray()).First();
                node = ZenviNia.Structure.StructNode.Parse(sam, userString);
            }
            if (node == null)
            {
                userString = attributes.GetUserString(ZenviNia.Structure.StructureAnalysisModel.ElementUserStringKey);
                if (!String.IsNullOrEmpty(userString))
                {
                    userString = userString.Split(StringTable.ppk(31623).ToCharArray()).First();
                    node = ZenviNia.Structure.StructNode.Parse(sam, userString);
                }
            }
            // Fallback for points with no usable user string: a name of the form key, separator,
            // number yields that number as the id. If the number does not parse, TryParse leaves
            // the id at 0.
            if (node == null && attributes.Name.StartsWith(ZenviNia.Structure.StructureAnalysisModel.AnalysisLayerNameKey + StringTable.ppk(31625), true, System.Globalization.CultureInfo.CurrentCulture))
            {
                int iid = 0;
                int.TryParse(attributes.Name.Substring((ZenviNia.Structure.StructureAnalysisModel.AnalysisLayerNameKey + StringTable.ppk(31625)).Length), out iid);
                node = new ZenviNia.Structure.StructNode(iid, location);
            }
            // Ids already in the scratch model are skipped. Starting at 5 with 5 and 6 taken, the
            // node gets 7 and the next search starts at 8.
            if (node == null)
            {
                while (sam.AnalysisModel.Nodes[i_num] != null) //continue trying until find id of node at a free node.
                    i_num++;
                node = new ZenviNia.Structure.StructNode(i_num++, location);
            }
            // The node is tied to the point object's Guid, and both user string and name are
            // rewritten, so a later run parses the same id back through the first branch.
            node.Guid = pointObject.Id;
            userString = node.ToString();
            attributes.SetUserString(ZenviNia.Structure.StructureAnalysisModel.ElementUserStringKey, userString);
            attributes.Name = ZenviNia.Structure.StructureAnalysisModel.AnalysisLayerNameKey + StringTable.ppk(31625) + node.Index.ToString();
            text += userString + StringTable.ppk(31623);
            sam.AnalysisModel.AddNode(node);
            RhinoDoc.ActiveDoc.Objects.ModifyAttributes(pointObject.Id, attributes, true);
        }
        ZenviNia.ggBasic.printMessage(StringTable.ppk(31630));
        System.Windows.Forms.Clipboard.SetText(text); RhinoDoc.ActiveDoc.Views.Redraw();
        return 0;
    }
    /// <summary>
    /// Builds a three-node element, adds it to the model, and places it on the given document
    /// layer.
    /// </summary>
    private ZenviNia.Structure.Elements.StructElem CreateTriangleElement(int elementId, int propertyId, int group, int node1, int node2, int node3, int layerIndex)
    { ZenviNia.Structure.Elements.StructElem element = new ZenviNia.Structure.Elements.StructElem(elementId, propertyId, new int[] { node1, node2, node3 }); Model.AnalysisModel.AddElement(element); element.AddToDocument(layerIndex); return element; }
    /// <summary>
    /// Pairs two rows of selected points into a strip of four-node elements. Nodes missing from the
    /// model are created and added with ids after Nodes.Last, and the node and element definitions
    /// are collected as clipboard text.
    /// </summary>
    internal Result CreateElementsBetweenPointRows()
    {
        GetObject getpts = new GetObject(); getpts.GeometryFilter = ObjectType.Point;
        getpts.SetCommandPrompt(StringTable.ppk(29745));
        // The first row needs at least one point. Non-point objects are dropped by the cast.
        GetResult getresult = getpts.GetMultiple(1, 0); if (getpts.CommandResult() != Result.Success) return getpts.CommandResult();
        List<PointObject> setpts = new List<PointObject>(getpts.ObjectCount);
        for (int i = 0; i < getpts.ObjectCount; i++) { PointObject po = getpts.Object(i).Object() as PointObject; if (po != null) setpts.Add(po); }
        PointObjectSet firstRow = new PointObjectSet(setpts);
        int FirstIDnewElem = Model.AnalysisModel.Elements.Last + 1, propertyId = 1, Elem_reinf_Att = 1;
        GetObject pSubRein = new GetObject();
        pSubRein.GeometryFilter = ObjectType.Point;
        pSubRein.SetCommandPrompt(StringTable.ppk(29793));
        pSubRein.DisablePreSelect();
        OptionInteger oFirstIDnewElem = new OptionInteger(FirstIDnewElem);
        OptionInteger oStarter = new OptionInteger(propertyId);
        OptionInteger oelem_iter = new OptionInteger(Elem_reinf_Att);
        int opt0 = pSubRein.AddOptionInteger(StringTable.ppk(29769), ref oFirstIDnewElem, StringTable.ppk(29778));
        int opt1 = pSubRein.AddOptionInteger(StringTable.ppk(29856), ref oStarter, StringTable.ppk(29863));
        int opt2 = pSubRein.AddOptionInteger(StringTable.ppk(29985), ref oelem_iter, StringTable.ppk(29991));
        // Option picks update the local settings, and the prompt then repeats with preselection
        // enabled and a minimum of zero objects.
        GetResult getResult1 = pSubRein.GetMultiple(1, 0); 
        while(getResult1 == Rhino.Input.GetResult.Option)
        {
            int ip = pSubRein.Option().Index;
            if (ip == opt0) FirstIDnewElem = oFirstIDnewElem.CurrentValue;
            if (ip == opt1) propertyId = oStarter.CurrentValue;
            if (ip == opt2) Elem_reinf_Att = oelem_iter.CurrentValue;
            pSubRein.EnablePreSelect(true, true); getResult1 = pSubRein.GetMultiple(0, 0);
        }
        if (pSubRein.CommandResult() != Result.Success) return pSubRein.CommandResult();
        List<PointObject> setpts2 = new List<PointObject>(pSubRein.ObjectCount);
        for (int i = 0; i < pSubRein.ObjectCount; i++) { PointObject po = pSubRein.Object(i).Object() as PointObject; if (po != null) setpts2.Add(po); }
        PointObjectSet secondRow = new PointObjectSet(setpts2);
        // Both rows are put in OrderedPoints order, using the stored agj value as tolerance.
        List<Point3d> l1 = firstRow.OrderedPoints(ZenviNia.Structure.StructureModel.DocOptions.agj), l2 = secondRow.OrderedPoints(ZenviNia.Structure.StructureModel.DocOptions.agj);
        // Pairing is one-to-one, so rows of different length fail with a message.
        if (l1.Count != l2.Count) { ZenviNia.ggBasic.printMessage(StringTable.ppk(30003)); return Result.Failure; }
        // The second row is reversed if its last point is closer to the first row's start. For
        // example, with l1[0] at 1.0 from l2[0] and 0.5 from the last point of l2, the rows are
        // made to run the same way, which keeps the quads from twisting.
        Point3d ta = l1[0]; double d1 = ta.DistanceTo(l2[0]);
        ta = l1[0]; if(ta.DistanceTo(l2[l2.Count-1]) < d1)
            l2.Reverse();
        int FirstID = Model.AnalysisModel.Nodes.Last + 1;
        ZenviNia.Structure.StructNode n1 = null;
        String s = "";
        List<ZenviNia.Structure.StructNode> ln1 = new List<ZenviNia.Structure.StructNode>(), ln2 = new List<ZenviNia.Structure.StructNode>();
        string sgint = "", key = ZenviNia.Structure.StructureAnalysisModel.ElementUserStringKey;
        for (int i = 0; i < l1.Count; i++)
        {
            n1 = null;
            // NearestObject maps an ordered location back to its point object so an existing node definition
            // stored on it can be reused.
            sgint = ((PointObject)firstRow.NearestObject(l1[i])).Attributes.GetUserString(key);  
            if (!String.IsNullOrEmpty(sgint)) n1 = ZenviNia.Structure.StructNode.Parse(Model, sgint);
            if (n1 == null)
            {
                n1 = new ZenviNia.Structure.StructNode(FirstID++, l1[i]);
                Model.AnalysisModel.AddNode(n1);
                s += n1.ToString() + StringTable.ppk(29980);
            }
            ln1.Add(n1);
        }
        for (int i = 0; i < l2.Count; i++)
        {
            n1 = null;
            sgint = ((PointObject)secondRow.NearestObject(l2[i])).Attributes.GetUserString(key);
            if (!String.IsNullOrEmpty(sgint)) n1 = ZenviNia.Structure.StructNode.Parse(Model, sgint);
            if (n1 == null)
            {
                n1 = new ZenviNia.Structure.StructNode(FirstID++, l2[i]);
                Model.AnalysisModel.AddNode(n1);
                s += n1.ToString() + StringTable.ppk(29980);
            }
            ln2.Add(n1);
        }
        // Nodes are ordered around the quad (i, i+1 on row one, then i+1, i on row two) so the
        // boundary does not cross itself. Rows of 4 points give 3 elements, numbered from
        // FirstIDnewElem.
        for (int i = 0; i + 1 < ln1.Count; i++)
        {
            int[] nodes = new int[] { ln1[i + 0].Index, ln1[i + 1].Index, ln2[i + 1].Index, ln2[i].Index };
            ZenviNia.Structure.Elements.StructElem element = new ZenviNia.Structure.Elements.StructElem(FirstIDnewElem++, propertyId, nodes); element.mGroup = Elem_reinf_Att;
            s += element.ToString() + StringTable.ppk(29980);
        }
        System.Windows.Forms.Clipboard.SetText(s); ZenviNia.ggBasic.printMessage(StringTable.ppk(29982));
        return Result.Success;
    }
    /// <summary>
    /// Converts the first selected mesh into node and element definitions collected for the
    /// clipboard. Returns the command result if selection is not completed, otherwise 0. The prompt
    /// options are saved back to DocOptions.
    /// </summary>
    internal int ImportMeshAsElements()
    {
        double scaleTo = ZenviNia.SolviFen.SolviFen.mScaleToCAD, scaleFrom = ZenviNia.SolviFen.SolviFen.mScaleFromCAD; Transform xto = ZenviNia.SolviFen.SolviFen.mXformToCAD, xfrom = ZenviNia.SolviFen.SolviFen.mXformFromCAD;
        double tolerance = ZenviNia.Structure.StructureModel.DocOptions.agj * scaleTo; int propertyId = ZenviNia.Structure.StructureModel.DocOptions.ahk, attribute = ZenviNia.Structure.StructureModel.DocOptions.ahl;
        OptionInteger oProperty = new OptionInteger(propertyId), pmaxno = new OptionInteger(attribute); OptionDouble oTolerance = new OptionDouble(tolerance);
        GetObject findnodes = new GetObject();
        findnodes.EnablePreSelect(true, true); findnodes.GeometryFilter = ObjectType.Mesh; findnodes.SetCommandPrompt(StringTable.ppk(30148));
        findnodes.AddOptionDouble(StringTable.ppk(30244), ref oTolerance, StringTable.ppk(30258)); findnodes.AddOptionInteger(StringTable.ppk(30307), ref oProperty, StringTable.ppk(30327));
        findnodes.AddOptionInteger(StringTable.ppk(29095), ref pmaxno, StringTable.ppk(29116));
        // A single mesh is taken, and choosing an option re-prompts.
        GetResult getresult = findnodes.Get(); while (getresult == Rhino.Input.GetResult.Option) getresult = findnodes.Get();
        if (findnodes.CommandResult() != Result.Success) return (int)findnodes.CommandResult();
        tolerance = oTolerance.CurrentValue; ZenviNia.Structure.StructureModel.DocOptions.agj = tolerance * scaleFrom;
        propertyId = oProperty.CurrentValue; ZenviNia.Structure.StructureModel.DocOptions.ahk = propertyId;
        attribute = pmaxno.CurrentValue; ZenviNia.Structure.StructureModel.DocOptions.ahl = attribute;
        // When the bDOT setting is off, the shared number format is switched for the text output.
        // The previous format is kept in oldFormat and restored at the end of the method.
        System.Globalization.NumberFormatInfo oldFormat = ZenviNia.ggBasic.ni;
        if (!AppConfig.mSettings.bDOT) ZenviNia.ggBasic.ni = ZenviNia.ggBasic.niCOMMA;
        // The tolerance is converted from display units back to model units, matching how the
        // value is stored just above.
        tolerance *= scaleFrom;
        Mesh mesh1 = findnodes.Object(0).Object().Geometry as Mesh;
        mesh1.Transform(ZenviNia.SolviFen.SolviFen.mXformFromCAD);
        int lc = mesh1.Vertices.Count, nextId = Model.AnalysisModel.Nodes.NextFreeId(1);
        String s = "";
        // linode maps each mesh vertex index to its node id, so faces can be translated by index.
        List<int> linode = new List<int>(lc);
        for (int i = 0; i < lc; i++)
        {
            Point3f vertex = mesh1.Vertices[i];
            Point3d point = new Point3d(vertex.X, vertex.Y, vertex.Z);
            ZenviNia.Structure.StructNode n1 = Model.AnalysisModel.FindNode(point);
            if (n1 == null)
            {
                // Ids for new nodes come from NextFreeId, so numbers already used in the model are
                // skipped.
                n1 = new ZenviNia.Structure.StructNode(nextId, point);
                nextId = Model.AnalysisModel.Nodes.NextFreeId(nextId + 1);
            }
            s += n1.ToString() + StringTable.ppk(29175);
            linode.Add(n1.Index);
        }
        nextId = Model.AnalysisModel.Elements.NextFreeId(1);
        for (int i = 0; i < mesh1.Faces.Count; i++)
        {
            MeshFace face = mesh1.Faces.GetFace(i);
            // Each quad face is tested for flatness. d1 becomes the longest of the four edges, and
            // the distance from the fourth vertex to the plane through the first three is compared
            // with it. Above 1 percent the quad is split into two triangles.
            if (face.IsQuad)
            {
                int[] nodes = new int[4];
                nodes[0] = linode[face.A]; nodes[1] = linode[face.B]; nodes[2] = linode[face.C]; nodes[3] = linode[face.D];
                Point3d p1 = new Point3d(mesh1.Vertices[face.A]), p2 = new Point3d(mesh1.Vertices[face.B]), p3 = new Point3d(mesh1.Vertices[face.C]), p4 = new Point3d(mesh1.Vertices[face.D]);
                double d1 = p1.DistanceTo(p2), d2 = p2.DistanceTo(p3);
                // d1 is raised to the largest of the four edge lengths.
                if (d2 > d1) d1 = d2; d2 = p3.DistanceTo(p4); if (d2 > d1) d1 = d2; d2 = p4.DistanceTo(p1); if (d2 > d1) d1 = d2;
                Rhino.Geometry.Plane plane = new Rhino.Geometry.Plane(p1, p2, p3); Vector3d v = plane.ZAxis;
                Point3d p5 = plane.ClosestPoint(p4);
                // With a longest edge of 2.0 and the fourth vertex 0.05 off the plane, the ratio
                // is 0.025, which is above 0.01, so the face is split. The shorter diagonal is
                // chosen: if B-D is shorter than A-C, the triangles are ABD and BCD, otherwise ABC
                // and CDA.
                if ((p4.DistanceTo(p5)/ d1) > 0.01)
                {
                    if (p2.DistanceTo(p4) < p1.DistanceTo(p3))
                    {
                        ZenviNia.Structure.Elements.StructElem element = new ZenviNia.Structure.Elements.StructElem(nextId, propertyId, new int[] { nodes[0], nodes[1], nodes[3] }); element.mGroup = attribute;
                        s += element.ToString() + StringTable.ppk(29175);
                        nextId = Model.AnalysisModel.Elements.NextFreeId(nextId + 1);
                        element = new ZenviNia.Structure.Elements.StructElem(nextId, propertyId, new int[] { nodes[1], nodes[2], nodes[3] }); element.mGroup = attribute;
                        s += element.ToString() + StringTable.ppk(29175);
                        nextId = Model.AnalysisModel.Elements.NextFreeId(nextId + 1);
                    }
                    else
                    {
                        ZenviNia.Structure.Elements.StructElem element = new ZenviNia.Structure.Elements.StructElem(nextId, propertyId, new int[] { nodes[0], nodes[1], nodes[2] }); element.mGroup = attribute;
                        s += element.ToString() + StringTable.ppk(29175);
                        nextId = Model.AnalysisModel.Elements.NextFreeId(nextId + 1);
                        element = new ZenviNia.Structure.Elements.StructElem(nextId, propertyId, new int[] { nodes[2], nodes[3], nodes[0] }); element.mGroup = attribute;
                        s += element.ToString() + StringTable.ppk(29175);
                        nextId = Model.AnalysisModel.Elements.NextFreeId(nextId + 1);
                    }
                }
                else
                {
                    ZenviNia.Structure.Elements.StructElem quad = new ZenviNia.Structure.Elements.StructElem(nextId, propertyId, nodes);
                    quad.mGroup = attribute; nextId = Model.AnalysisModel.Elements.NextFreeId(nextId + 1);
                    s += quad.ToString() + StringTable.ppk(29175);
                }
            }
            else
            {
                // Triangle faces map directly to three-node elements in vertex order.
                int[] nodes = new int[3];
                nodes[0] = linode[face.A]; nodes[1] = linode[face.B]; nodes[2] = linode[face.C];
                ZenviNia.Structure.Elements.StructElem element = new ZenviNia.Structure.Elements.StructElem(nextId, propertyId, nodes); element.mGroup = attribute; 
                nextId = Model.AnalysisModel.Elements.NextFreeId(nextId + 1);
                s += element.ToString() + StringTable.ppk(29175);
            }
        }
        System.Windows.Forms.Clipboard.SetText(s);
        ZenviNia.ggBasic.printMessage(StringTable.ppk(29238));
        RhinoDoc.ActiveDoc.Views.Redraw(); ZenviNia.BranoRia.Instance.eventWatcher.SetWatching(false); ZenviNia.ggBasic.ni = oldFormat; return 0;
    }
}
