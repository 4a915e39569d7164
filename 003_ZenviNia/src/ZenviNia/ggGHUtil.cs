/*
 * Acts as a static gateway between callers and a shared structural analysis model, and most
 * methods read or change ActiveModel.AnalysisModel. Allocate methods create nodes, secondary
 * points, beams, sections, springs, materials, 2D properties and areas, each getting an id from
 * NextFreeId, and release methods take them out again by index. Bake methods add the object to the
 * model if it is missing, build the exporter layers the first time, write the object to a Rhino
 * document and then set the event watcher back to the state it had before. Many allocation methods
 * check the license first and throw if it is invalid. Coordinates move between CAD units and the
 * model's units through the SolviFen scale factors and transforms. A pair of methods starts and
 * stops a Lorvilor application process.
 */
using System;
using System.Collections.Generic;
using Rhino.Geometry;
using ZenviNia.Structure;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using ZenviNia.Structure.Props;
using ZenviNia.Structure.StructLoads;
using ZenviNia.Ifc;
using ZenviNia.Structure.StructLists;
using ZenviNia.SolviFen;
using Rhino;
using ZenviNia.Structure.Elements;
using System.Diagnostics;

namespace ZenviNia
{
    public class ggGHUtil
    {
        /// <summary>
        /// Holds other open analysis models; closeDatabase finds an entry by InstanceId and removes
        /// it.
        /// </summary>
        internal static List<StructureAnalysisModel> StructureModels = new List<StructureAnalysisModel>();
        /// <summary>
        /// The model that almost every method here reads and changes; it starts as an empty model.
        /// </summary>
        internal static StructureAnalysisModel ActiveModel = new StructureAnalysisModel();
        /// <summary>
        /// Stays true until LicenseMessage first runs, so the license dialog is offered at most
        /// once per process.
        /// </summary>
        private static bool mLicenseDialogueOnce = true;
        /// <summary>
        /// Holds the Lorvilor application object; GetLorvilorApp creates it on first use and caches
        /// it here.
        /// </summary>
        private static LorvilorM21_0.LorvilorWinApp mILorvilor = null;
        /// <summary>
        /// Holds the process that GetLorvilorApp found was started when the application object was
        /// created; CloseLorvilor kills only this process.
        /// </summary>
        private static Process mProcessLorvilor = null;

        /// <summary>
        /// The once-only flag is cleared before the suppression setting is checked, so the one
        /// chance is used up even when the dialog is suppressed.
        /// </summary>
        private static void LicenseMessage()
        {
            mLicenseDialogueOnce = false;
            if (!AppConfig.mSettings.bSuppressLicense)
                MessageBox.Show("This plugin (" + AppInfo.LicenseMessage + ")",
                    "Licensing", MessageBoxButtons.OK);
        }
        /// <summary>
        /// Reads and writes the same app setting that LicenseMessage checks.
        /// </summary>
        public static bool LicenseSuppression { get { return AppConfig.mSettings.bSuppressLicense; } set { AppConfig.mSettings.bSuppressLicense = value; } }
        
        public static void changeDatabase(UInt64 id)
        {
        }
        /// <summary>
        /// Only the first model with a matching InstanceId is removed, and its analysis layer is
        /// hidden first; returning at once means the loop never runs over the shifted list. An id
        /// that matches nothing changes nothing.
        /// </summary>
        public static void closeDatabase(UInt64 id)
        {
            for (int i = 0; i < StructureModels.Count; i++)
                if (StructureModels[i].InstanceId == id)
                {
                    StructureModels[i].SetAnalysisLayerVisibility(false);
                    StructureModels.RemoveAt(i);
                    return;
                }
        }

        
        /// <summary>
        /// Uses the validation that does not refresh. On failure it shows the dialog if it has not
        /// been shown yet, then throws with the validator's message in front of the license text,
        /// which stops the calling allocation before it changes the model.
        /// </summary>
        static void LicenseException()
        {
            string message = "";
            LicenseManager.LicenseStatus ret = LicenseManager.ValidateWithoutRefresh(ref message);
            if (ret != LicenseManager.LicenseStatus.Valid)
            {
                if (mLicenseDialogueOnce)
                    LicenseMessage();
                throw new Exception(message + "Invalid ZenviNia License - " + AppInfo.LicenseMessage);
            }
        }
        /// <summary>
        /// Does the same as LicenseException but validates with ValidateLicenseWithRetry; the
        /// transform methods and the geometry-based section allocation use this one.
        /// </summary>
        static void LicenseExceptionIO()
        {
            string message = "";
            LicenseManager.LicenseStatus ret = LicenseManager.ValidateLicenseWithRetry(ref message);
            if (ret != LicenseManager.LicenseStatus.Valid)
            {
                if (mLicenseDialogueOnce)
                    LicenseMessage();
                throw new Exception(message + "Invalid ZenviNia License - " + AppInfo.LicenseMessage);
            }
        }
        #region Structure
        #region Common
        /// <summary>
        /// Returns one plane for each requested index, in the same order; an index with no element
        /// gives Plane.Unset, so the output stays aligned with the input list.
        /// </summary>
        public static List<Plane> getOrientations(List<int> elements)
        {
            List<Plane> ret = new List<Plane>(elements.Count);
            for(int i=0; i<elements.Count; i++)
            {
                StructElem e = ActiveModel.AnalysisModel.Elements[elements[i]];
                Plane pl = e == null ? Plane.Unset : e.OrientationPlane();
                ret.Add(pl);
            }
            return ret;
        }
        /// <summary>
        /// Passes all the lists to ActiveModel.BuildExportTables and returns its tables of strings
        /// unchanged.
        /// </summary>
        public static List<List<string>> ModelDecompose(List<StructNode> nodes, List<IStructBeam> linElems, List<IStructFiniteElement> finElems,
            List<StructMaterial> mats, List<StructPropSec> sps, List<Struct2DProp> aps,
            List<StructList> lists, List<StructLoadCase> tasks, List<StructLoadCaseCombination> combinations)
        { return ActiveModel.BuildExportTables(nodes, linElems, finElems, mats, sps, aps, lists, tasks, combinations); }
        public static StructNode RetrieveNode(int index) { return ActiveModel.AnalysisModel.Nodes[index]; }
        #endregion
        #region IFC
        
        /// <summary>
        /// Builds a structural model from an IFC database and writes it to filePath. It returns
        /// false and fills log when the license is invalid or the context is not an IfcProject.
        /// Otherwise it returns true only when BakeToFile gives back a non-empty string.
        /// </summary>
        public static bool BakeFromIFC(DatabaseIfc db, bool independent, string filePath, IfcStructuralAnalysisModel.ConvertFromIfcOptions options, ref string log)
        {
                if (LicenseManager.ValidateWithoutRefresh(ref log) != LicenseManager.LicenseStatus.Valid)
                    return false;
                // With independent set, the import starts from an empty model; without it, it
                // starts from a copy of ActiveModel, so existing content is written out as well.
                StructureAnalysisModel strModel = independent ? new StructureAnalysisModel() : new StructureAnalysisModel(ActiveModel);
                StructureModelBuilder gl = strModel.AnalysisModel;
                // The tolerance is set before extractStructureAnalysis runs, so it is already in
                // effect while the IFC content is added.
                gl.ModelTolerance = 0.001;
                // The cast gives null when the database context is not a project, which leads to
                // the "Ifc Model not found" result.
                IfcProject project = db.Context as IfcProject;
                if (project == null)
                {
                    log = "Ifc Model not found";
                    return false;
                }
                IfcUnitAssignment unit = db.Context.UnitsInContext;
                if (unit != null)
                {
                    IfcConversionBasedUnit length = unit[IfcUnitEnum.LENGTHUNIT] as IfcConversionBasedUnit;
                    if (length != null)
                    {
                        if (string.Compare(length.Name, "millimetre", true) == 0) { }
                        else if (string.Compare(length.Name, "milimetre", true) == 0) { }
                    }
                }
                project.extractStructureAnalysis(strModel, options);
            // Title and subtitle come from the IFC project's Name and LongName and are set before
            // the file is written, so they are part of the output.
            strModel.backupInformation.Title = project.Name;
            strModel.backupInformation.SubTitle = project.LongName;
            return !String.IsNullOrEmpty(strModel.BakeToFile(new StructureAnalysisModel.BakeOptions() { DocumentPath = filePath }, new List<string>(), new List<string>()));
        }
        #endregion

        /// <summary>
        /// Writes the whole ActiveModel with the given options. Any exception is printed as a
        /// message and not rethrown, so callers cannot tell success from failure.
        /// </summary>
        public static void bakeVirtual(StructureAnalysisModel.BakeOptions options)
        {
            ggBasic.printMessage("Baking structural model");
            try { ActiveModel.BakeToFile(options, new List<string>(), new List<string>()); }
            catch (Exception ex) { ggBasic.printMessage("ggGHUtil.bake(). Error: " + ex.Message); }
        }
        public static void deleteRhinoStructureElement(Rhino.RhinoDoc doc, Guid uuid) { ActiveModel.AnalysisModel.HasDocumentObject(doc, uuid); }

        /// <summary>
        /// Works on ActiveModel; see the overload below.
        /// </summary>
        public static void releaseNode(int id) { releaseNode(ActiveModel, id); }
        /// <summary>
        /// A node that is missing at that index is ignored. Otherwise RemoveNodeIfUnused decides
        /// whether to remove it, so a node still shared by other objects stays in the model.
        /// </summary>
        public static void releaseNode(StructureAnalysisModel model, int id)
        {
            StructNode node = model.AnalysisModel.Nodes[id];
            if (node != null)
                model.AnalysisModel.RemoveNodeIfUnused(node);
        }
        /// <summary>
        /// Copies the model's stored node when one exists under node.Index, so the copy reflects
        /// the model's current state; otherwise it copies the node that was passed in.
        /// </summary>
        public static IStructNode duplicateNode(IStructNode node)
        {
            StructNode n = ActiveModel.AnalysisModel.Nodes[node.Index];
            return n == null ? new StructNode(node) : new StructNode(n);
        }
        /// <summary>
        /// The watcher is stopped while the node is written and then set back to the state it had
        /// before. If the node is missing from the model it is added, and its point is then
        /// overwritten from the argument, so a moved input point updates the stored node before it
        /// is written to the document.
        /// </summary>
        public static Guid bakeNode(Rhino.RhinoDoc rhinoDoc, Structure.IStructNode node)
        {
            bool watching = BranoRia.Instance.eventWatcher.IsWatching();
            BranoRia.Instance.eventWatcher.StopWatching();
            if (!StructureModel.Exporter.LayersInitialised)
                StructureModel.Exporter.BuildLayers(ActiveModel, true, false);
            StructNode n = ActiveModel.AnalysisModel.Nodes[node.Index];
            if (n == null)
            {
                n = new StructNode(node);
                ActiveModel.AnalysisModel.AddNode(n);
            }
            n.Point = node.Point;
            n.WriteToRhinoDoc(rhinoDoc);
            BranoRia.Instance.eventWatcher.SetWatching(watching);
            return n.Guid;
        }
        public static IStructNode Node(int index) { return ActiveModel.AnalysisModel.Nodes[index]; }
        /// <summary>
        /// Each id is removed through removeNullIndex with false, the same call the single-id
        /// overload makes.
        /// </summary>
        public static void releaseConstraint(List<int> ids)
        {
            foreach (int id in ids)
                ActiveModel.AnalysisModel.Constraints.removeNullIndex(id, false);
        }
        public static void releaseConstraint(int id) { ActiveModel.AnalysisModel.Constraints.removeNullIndex(id, false); }


        /// <summary>
        /// Allocates into ActiveModel.
        /// </summary>
        public static StructNode allocateNode(Point3d pt, StructNodeAttributes atts, int loID, double tol, bool scaleToSI)
        {
            return allocateNode(pt, atts, loID, tol, scaleToSI, ActiveModel);
        }
        /// <summary>
        /// Invalid input points fall back to the origin. When scaleToSI is set, both the point and
        /// the tolerance are multiplied by mScaleFromCAD. With a scale of 0.001, the point
        /// (1000,0,0) becomes (1,0,0) and tol 5 becomes 0.005. A negative tol is passed on as -1
        /// whatever the scale.
        /// </summary>
        public static StructNode allocateNode(Point3d pt, StructNodeAttributes atts, int loID, double tol, bool scaleToSI, StructureAnalysisModel model)
        {
            Point3d node = new Point3d();
            if (pt.IsValid)
                node = new Point3d(pt.X, pt.Y, pt.Z) * (scaleToSI ? ZenviNia.SolviFen.SolviFen.mScaleFromCAD : 1);
            // A loID of zero or less becomes 1, so the id search never starts below 1.
            int id = Math.Max(1, loID);
            bool bNew1;
            // FindOrCreateNodeWithin either returns an existing node within the tolerance or
            // creates a new one, and it may change id; bNew1 reports which happened but is not
            // used here.
            StructNode ret = model.AnalysisModel.FindOrCreateNodeWithin(node, ref id, tol < 0 ? -1 : tol * (scaleToSI ? ZenviNia.SolviFen.SolviFen.mScaleFromCAD : 1), out bNew1);
            // constraintGroup goes up on every call, whether the node was found or created, so it
            // counts how many allocations refer to the node; BuildBeamElement lowers it again when
            // it rejects a beam.
            ret.constraintGroup++;
            // Attributes are applied only when given, so a beam end allocated with null keeps
            // whatever the existing node already had.
            if (atts != null)
                ret.ApplyAttributes(atts);
            return ret;
        }
        /// <summary>
        /// The secondary flag is cleared only when no element and no member index still refers to
        /// the point; otherwise the call does nothing.
        /// </summary>
        public static void releasePoint(int id)
        {
            StructNode node = ActiveModel.AnalysisModel.SecondaryNodes[id];
            if (node != null && node.elementIndices.Count == 0 && node.memberIndices.Count == 0)
                ActiveModel.AnalysisModel.SetSecondaryNodeFlag(node, false);
        }

        /// <summary>
        /// Does what duplicateNode does, but looks in SecondaryNodes.
        /// </summary>
        public static IStructNode duplicatePoint(IStructNode node)
        {
            StructNode n = ActiveModel.AnalysisModel.SecondaryNodes[node.Index];
            if (n == null)
            {
                return new StructNode(node);
            }
            else
                return new StructNode(n);
        }
        /// <summary>
        /// Unlike bakeNode, this does not stop the watcher; it only reads the watcher's state and
        /// sets it again afterwards. A missing point is added as a secondary node, and its position
        /// is taken from the argument.
        /// </summary>
        public static Guid bakePoint(Rhino.RhinoDoc rhinoDoc, Structure.IStructNode node)
        {
            bool watching = BranoRia.Instance.eventWatcher.IsWatching();
            StructNode n = ActiveModel.AnalysisModel.SecondaryNodes[node.Index];
            if (n == null)
            {
                n = new StructNode(node);
                ActiveModel.AnalysisModel.AddSecondaryNode(n);
            }
            n.Point = node.Point;
            if (!StructureModel.Exporter.LayersInitialised)
                StructureModel.Exporter.BuildLayers(ActiveModel, true, false);
            n.WriteToRhinoDoc(rhinoDoc);
            BranoRia.Instance.eventWatcher.SetWatching(watching);
            return n.Guid;
        }
        /// <summary>
        /// Converts the point with the full mXformFromCAD transform rather than a scale factor, and
        /// passes tol on unchanged. Invalid input becomes the origin before the transform.
        /// </summary>
        public static IStructNode allocatePoint(Point3d pt, StructNodeAttributes atts, int loID, double tol)
        {
            Point3d node = new Point3d();
            if (pt.IsValid)
                node = new Point3d(pt.X, pt.Y, pt.Z);
            node.Transform(ZenviNia.SolviFen.SolviFen.mXformFromCAD);
            // A loID of zero or less becomes 1, as in allocateNode.
            int id = Math.Max(1, loID);
            bool bNew1;
            StructNode ret = ActiveModel.AnalysisModel.FindOrCreateSecondaryNodeWithin(node, ref id, tol, out bNew1);
            ret.ApplyAttributes(atts);
            return ret;
        }

        /// <summary>
        /// Builds the beam with no orientation node (-1) and an offset of 0; the material index is
        /// set after the element is already in the model.
        /// </summary>
        public static Structure.Elements.IStructBeam allocateBeam(StructElem.StructCurveElemAtts atts, int prop, int material, int nodeIDOne, int nodeIDTwo,
            Point3d nPt1, Point3d nPt2, Curve cl, Point3d ptOrient)
        {
            double offset = 0;
            StructElem st = BuildBeamElement(atts, prop, nodeIDOne, nodeIDTwo, nPt1, nPt2, cl, -1, ptOrient, offset);
            st.materialIndex = material;
            return st;
        }
        /// <summary>
        /// Creates a two-node beam in ActiveModel after a license check. Each end uses an existing
        /// node when its id is above zero, or allocates a node at its point otherwise; a centre
        /// line, when given, decides both ends instead. The gap between each requested point and
        /// the node it merged with is kept in localAxes. The element is added to the model before
        /// its orientation and attributes are set.
        /// </summary>
        internal static StructElem BuildBeamElement(StructElem.StructCurveElemAtts atts,
            int loSecID, int nodeIDOne, int nodeIDTwo, Point3d pt1, Point3d pt2, Curve cl, 
            int orientID, Point3d ptOrient, double loOffset)
        {
            LicenseException();
            // Unit scale that brings the input points into model units; used for the end offsets
            // and for the orientation point.
            double scale = ZenviNia.SolviFen.SolviFen.GetUnitScale();
            // The element gets the first free id at or above atts.mLowID, with 1 as the lowest.
            StructElem ret = new StructElem(ActiveModel.AnalysisModel.Elements.NextFreeId(Math.Max(1, atts.mLowID)), -1, -2, -3);
            ret.Guid = atts.mGlobalID;

            int i1 = nodeIDOne;
            int i2 = nodeIDTwo;
            int or = orientID;
            int loCASENode = Math.Max(1, atts.mLowID);
            // Merge threshold in CAD units; it is multiplied by mScaleFromCAD before being
            // compared with model-unit distances.
            double eps = 0.002;
            Vector3d vO = Vector3d.Unset;
            Vector3d vT = Vector3d.Unset;
            StructNode n1 = null;
            StructNode n2 = null;
            // An id of zero or less means the end is given by pt1. When pt1 is Unset as well, n1
            // stays null and i1 keeps the value passed in.
            if (nodeIDOne <= 0)
            {
                if (pt1 != Point3d.Unset)
                {
                    // The requested point in model units, kept to measure how far the merged node
                    // ended up from it.
                    Point3d pn1 = scale * pt1;
                    // The coincidence tolerance is taken to CAD units here because allocateNode,
                    // with scaleToSI true, multiplies it by mScaleFromCAD again.
                    n1 = allocateNode(pt1, null, loCASENode, atts.coincidenceTolerance*ZenviNia.SolviFen.SolviFen.mScaleToCAD, true);
                    i1 = n1.Index;
                    Point3d v1 = n1.RawPoint;
                    // vO points from the merged node to the requested point. It is recorded only
                    // when the two are more than 0.001 apart, so a node created exactly at the
                    // point leaves vO Unset.
                    if (v1.DistanceTo(pn1) > 0.001)
                        vO = pn1 - v1;
                }
            }
            else
            {
                // An explicit node id is looked up directly, and its constraintGroup is raised so
                // the count matches the route through allocateNode; an unknown id leaves n1 null.
                n1 = ActiveModel.AnalysisModel.Nodes[i1];
                if (n1 != null)
                    n1.constraintGroup++;
            }

            // Same as the first end, using pt2. The offset vT is recorded only when the gap is
            // larger than eps scaled into model units.
            if (nodeIDTwo <= 0)
            {
                if (pt2 != Point3d.Unset)
                {
                    Point3d pn2 = scale * pt2;
                    n2 = allocateNode(pt2, null, loCASENode, atts.coincidenceTolerance * ZenviNia.SolviFen.SolviFen.mScaleToCAD, true);
                    i2 = n2.Index;
                    Point3d v2 = n2.RawPoint;
                    if (v2.DistanceTo(pn2) > eps * ZenviNia.SolviFen.SolviFen.mScaleFromCAD)
                        vT = pn2 - v2;
                }
            }
            else
            {
                n2 = ActiveModel.AnalysisModel.Nodes[i2];
                if (n2 != null)
                    n2.constraintGroup++;
            }
            // Any orientation id of zero or less is stored as 0, meaning the beam has no
            // orientation node.
            if (orientID <= 0)
            {
                or = 0;
            }
            // A centre line replaces both ends with nodes at its start and end points and
            // recalculates both offsets, even when node ids or points were also passed.
            if (cl != null)
            {
                Point3d p = cl.PointAtStart;
                n1 = allocateNode(p, null, loCASENode, atts.coincidenceTolerance * ZenviNia.SolviFen.SolviFen.mScaleToCAD, true);
                i1 = n1.Index;
                Point3d v1 = n1.RawPoint;
                p *= ZenviNia.SolviFen.SolviFen.mScaleFromCAD;
                if (v1.DistanceTo(p) > eps * ZenviNia.SolviFen.SolviFen.mScaleFromCAD)
                    vO = p - v1;
                p = cl.PointAtEnd;
                n2 = allocateNode(p, null, loCASENode, atts.coincidenceTolerance*ZenviNia.SolviFen.SolviFen.mScaleToCAD, true);
                i2 = n2.Index;
                v1 = n2.RawPoint;
                p *= ZenviNia.SolviFen.SolviFen.mScaleFromCAD;
                if (v1.DistanceTo(p) > eps * ZenviNia.SolviFen.SolviFen.mScaleFromCAD)
                    vT = p - v1;
            }
            // A beam whose two ends collapse onto one node is rejected: both use counts are
            // lowered again and the exception reports the node id and, if the node exists, its
            // point.
            if(i1 == i2)
            {
                StructNode n = ActiveModel.AnalysisModel.Nodes[i1];
                string tmp = n == null ? "" : n.RawPoint.ToString();
                n1.constraintGroup--;
                n2.constraintGroup--;
                throw new Exception("Node ID " + i1.ToString() + " and Node Point " + tmp);
            }

            ret.propId = loSecID;
            ret.orientNode = or;

            // An offset counts only when it is valid and longer than the model's length tolerance.
            // It goes into slot 0 for the start and slot 1 for the end, with Zero in the unused
            // slot. If localAxes already exists, the offset is added to the valid entry already
            // there. For example, vO = (0.01,0,0) with tolerance 0.001 and vT Unset gives {
            // (0.01,0,0), Zero }.
            if (vO.IsValid && vO.Length > ActiveModel.LengthTolerance)
            {
                if (vT.IsValid && vT.Length > ActiveModel.LengthTolerance)
                {
                    if (ret.localAxes == null)
                        ret.localAxes = new Vector3d[]{ vO, vT };
                    else
                    {
                        ret.localAxes[0] = vO + (ret.localAxes[0].IsValid ? ret.localAxes[0] : Vector3d.Zero);
                        ret.localAxes[1] = vT + (ret.localAxes[1].IsValid ? ret.localAxes[1] : Vector3d.Zero);
                    }
                }
                else
                {
                    if(ret.localAxes == null)
                        ret.localAxes = new Vector3d[]{ vO, Vector3d.Zero };
                    else
                        ret.localAxes[0] = vO + (ret.localAxes[0].IsValid ? ret.localAxes[0] : Vector3d.Zero);
                }
            }
            else if (vT.IsValid && vT.Length > ActiveModel.LengthTolerance)
            {
                if (ret.localAxes == null)
                    ret.localAxes = new Vector3d[] { Vector3d.Zero, vT };
                else
                    ret.localAxes[1] = vT + (ret.localAxes[1].IsValid ? ret.localAxes[1] : Vector3d.Zero);
            }

            // Node ids are set before AddElement so the model registers the element with both of
            // its ends.
            ret.nodeIds = new int[] { i1, i2 };
            ActiveModel.AnalysisModel.AddElement(ret);
            // A valid orientation point is scaled into model units and used together with
            // loOffset; without one, loOffset alone becomes the rotation angle.
            if (ptOrient.IsValid)
                ret.SetOrientationPoint(ptOrient * scale, loOffset);
            else
                ret.RotationAngleCore = loOffset;
            ret.setAtts(atts);
            return ret;
        }
        /// <summary>
        /// Copies the stored element when it is present under elem.Index, otherwise the element
        /// passed in.
        /// </summary>
        public static Structure.Elements.IStructBeam duplicateBeam(Structure.Elements.IStructBeam elem)
        {
            StructElem e = ActiveModel.AnalysisModel.Elements[elem.Index];
            return e == null ? new StructElem(elem as IStructElement) : new StructElem(e);
        }
        /// <summary>
        /// Takes a model node into CAD space, applies xform, and brings it back. The copy keeps the
        /// node's colour, restraint, support, description and constraint axis, and merges with any
        /// node within tol. The license check sits outside the try, so a license failure still
        /// throws; any other failure, such as a missing node, returns null.
        /// </summary>
        public static StructNode TransformNode(Structure.IStructNode node, int loNode, Transform xform, double tol)
        {
            LicenseExceptionIO();
            try
            {
            StructNode sn = ActiveModel.AnalysisModel.Nodes[node.Index];
            Point3d pt = sn.RawPoint;
            pt.Transform(ZenviNia.SolviFen.SolviFen.mXformToCAD);
            pt.Transform(xform);
            pt.Transform(ZenviNia.SolviFen.SolviFen.mXformFromCAD);
            StructNodeAttributes atts = new StructNodeAttributes(sn.mColour, sn.nodeRestraint, sn.nodeSupport, sn.mDescription, sn.constraintAxis, loNode);
            // scaleToSI is false because the point is already back in model units; tol is passed
            // as given.
            return allocateNode(pt, atts, loNode, tol, false);
            }
            catch (Exception) { }
            return null;
        }
        /// <summary>
        /// Copies an element under a new id at or above loId and moves both of its nodes with
        /// TransformNode, so they merge with existing nodes within tol. A positive group replaces
        /// the copied group. The copy returns null when the source element or either end node is
        /// missing, or when any step throws, including a null result from TransformNode.
        /// </summary>
        public static Structure.Elements.IStructBeam TransformBeam(int id, int loId, int loNode, int group, Transform xform, double tol)
        {
            LicenseExceptionIO();
            try
            {
                StructElem sb = ActiveModel.AnalysisModel.Elements[id];
                if(sb == null)
                    return null;
                StructElem ret = new StructElem(sb);
                ret.Index = ActiveModel.AnalysisModel.Elements.NextFreeId(loId);
                if (group > 0)
                    ret.mGroup = group;
                StructNode sn1 = ActiveModel.AnalysisModel.Nodes[ret.nodeIds[0]];
                if (sn1 == null)
                    return null;

                Point3d pt1 = sn1.RawPoint;
                pt1.Transform(ZenviNia.SolviFen.SolviFen.mXformToCAD);
                pt1.Transform(xform);
                pt1.Transform(ZenviNia.SolviFen.SolviFen.mXformFromCAD);
                // Keeps the transformed start point, which the orientation vector below is
                // measured from.
                Point3d ptO1 = pt1;
                ret.nodeIds[0] = TransformNode(sn1, loNode, xform, tol).Index;

                StructNode sn2 = ActiveModel.AnalysisModel.Nodes[ret.nodeIds[1]];
                if (sn2 == null)
                    return null;
                ret.nodeIds[1] = TransformNode(sn2, loNode, xform, tol).Index;
                // The copy goes into the model once both node ids are set and before its
                // orientation is changed.
                ActiveModel.AnalysisModel.AddElement(ret);

                // An orientation node is moved like the end nodes. Otherwise the orientation is
                // rebuilt from the source plane: the point Origin + ZAxis is moved with xform, and
                // the vector from the moved start point to it becomes the new orientation.
                if (ret.orientNode > 0)
                {
                    StructNode o = ActiveModel.AnalysisModel.Nodes[ret.orientNode];
                    ret.orientNode = TransformNode(o, loNode, xform, tol).Index;
                }
                else
                {
                    Plane pl = sb.OrientationPlane();
                    // Uses the scale factors instead of the full CAD transforms used for the nodes
                    // above.
                    pt1 = ZenviNia.SolviFen.SolviFen.mScaleToCAD * (pl.Origin + pl.ZAxis);
                    pt1.Transform(xform);
                    pt1 = ZenviNia.SolviFen.SolviFen.mScaleFromCAD * pt1;
                    Vector3d v1 = (pt1 - ptO1);
                    ret.SetOrientationVector(v1, 0);
                }
                return ret;
            }
            catch (Exception) { }
            return null;
        }
        /// <summary>
        /// Adds the element to the model if it is missing, then writes it with the watcher stopped.
        /// Each end node is baked only when it is not in the document yet, so nodes already baked
        /// are not written again.
        /// </summary>
        public static Guid bakeElement(Rhino.RhinoDoc rhinoDoc, Structure.Elements.IStructElement elem)
        {
            bool watching = BranoRia.Instance.eventWatcher.IsWatching();
            BranoRia.Instance.eventWatcher.StopWatching();
            StructElem e = ActiveModel.AnalysisModel.Elements[elem.Index];
            if(e == null)
            {
                e = new StructElem(elem);
                ActiveModel.AnalysisModel.AddElement(e);
            }
            if (!StructureModel.Exporter.LayersInitialised)
                StructureModel.Exporter.BuildLayers(ActiveModel, true, false);
            StructNode sn1 = ActiveModel.AnalysisModel.Nodes[e.nodeIds[0]];
            if (sn1 != null && !sn1.isInDocument) { bakeNode(rhinoDoc, sn1); }
            sn1 = ActiveModel.AnalysisModel.Nodes[e.nodeIds[1]];
            if (sn1 != null && !sn1.isInDocument) { bakeNode(rhinoDoc, sn1); }
            e.AddToDocument(StructureModel.Exporter.ElementLayer.LayerIndex);
            // With section-profile baking on, a section missing from the active model is copied
            // from the element's Host model when that model has it under the same propId. This
            // happens before the 3D representation is built, which may need that section.
            if (StructureModel.DocOptions.mbBakeSectionProfiles)
            {
                if(ActiveModel.AnalysisModel.PropSections[e.propId] == null && ((StructObj)elem).Host?.AnalysisModel.PropSections[e.propId] is StructPropSec source)
                {
                    StructPropSec p = new StructPropSec(source);
                    ActiveModel.AnalysisModel.PropSections.Add(p);
                }
                e.Add3DRepresentation(rhinoDoc);
            }
            BranoRia.Instance.eventWatcher.SetWatching(watching);
            return e.Guid;
        }
        /// <summary>
        /// Node ids are collected before the element is switched off. Each node then goes through
        /// releaseNode, which removes it only if nothing else uses it. A missing element releases
        /// nothing.
        /// </summary>
        public static void releaseElement(int id)
        {
            StructElem e = ActiveModel.AnalysisModel.Elements[id];
            List<int> plist = new List<int>();
            if(e != null)
            {
                plist.AddRange(e.nodeIds);
                ActiveModel.AnalysisModel.SetElementState(e, false);
            }
            foreach (int p in plist)
                releaseNode(p);
        }
        /// <summary>
        /// Copies the stored line when present under line.Index, otherwise the line passed in.
        /// </summary>
        public static Structure.IStructLine duplicateLine(Structure.IStructLine line)
        {
            EdgeLine n = ActiveModel.AnalysisModel.Lines[line.Index];
            return n == null ? new EdgeLine(line) : new EdgeLine((Structure.IStructLine)n);
        }
        /// <summary>
        /// Does not stop the watcher. Unlike bakeElement, both end nodes are baked every time,
        /// whether or not they are in the document already.
        /// </summary>
        public static Guid bakeLine(Rhino.RhinoDoc rhinoDoc, Structure.IStructLine elem)
        {
            bool watching = BranoRia.Instance.eventWatcher.IsWatching();
            EdgeLine e = ActiveModel.AnalysisModel.Lines[elem.Index];
            if (e == null)
            {
                e = new EdgeLine(elem);
                ActiveModel.AnalysisModel.AddLine(e);
            }
            if (!StructureModel.Exporter.LayersInitialised)
                StructureModel.Exporter.BuildLayers(ActiveModel, true, false);
            e.AddCentreLineToDocument();
            StructNode sn1 = ActiveModel.AnalysisModel.Nodes[e.NodeIds[0]];
            if (sn1 != null)
                bakeNode(rhinoDoc, sn1);
            sn1 = ActiveModel.AnalysisModel.Nodes[e.NodeIds[1]];
            if (sn1 != null)
                bakeNode(rhinoDoc, sn1);
            BranoRia.Instance.eventWatcher.SetWatching(watching);

            return e.Guid;
        }
        public static void releaseCurve(int id)
        {
            ActiveModel.AnalysisModel.RemoveLine(id);
        }
        /// <summary>
        /// Takes no document argument; sa.AddToDocument decides where the area is written. A
        /// missing area is added to the model first.
        /// </summary>
        public static Guid bakeArea(Structure.IStructArea area)
        {
            bool watching = BranoRia.Instance.eventWatcher.IsWatching();
            StructArea sa = ActiveModel.AnalysisModel.Areas[area.Index];
            if(sa == null)
            {
                sa = new StructArea(area);
                ActiveModel.AnalysisModel.Areas.Add(sa);
            }
            if (!StructureModel.Exporter.LayersInitialised)
                StructureModel.Exporter.BuildLayers(ActiveModel, true, false);
            sa.AddToDocument();
            BranoRia.Instance.eventWatcher.SetWatching(watching);
            return sa.Guid;
        }
        public static void releaseArea(int id)
        {
            // Passes true as the second argument, where the other release methods here pass false.
            ActiveModel.AnalysisModel.Areas.removeNullIndex(id, true);
        }
        /// <summary>
        /// The centre line goes in first, then every node the element refers to, whatever its node
        /// count. The 3D representation depends on mbBakeSectionGeometry, not on the profile option
        /// used by bakeElement.
        /// </summary>
        public static Guid bakeFE(Rhino.RhinoDoc rhinoDoc, IStructFiniteElement elem)
        {
            bool watching = BranoRia.Instance.eventWatcher.IsWatching();
            StructElem e = ActiveModel.AnalysisModel.Elements[elem.Index];
            if(e == null)
            {
                e = new StructElem((IStructElement)elem);
                ActiveModel.AnalysisModel.AddElement(e);
            }
            if (!StructureModel.Exporter.LayersInitialised)
                StructureModel.Exporter.BuildLayers(ActiveModel, true, false);
            e.AddToDocument(StructureModel.Exporter.ElementLayer.LayerIndex);
            for (int i = 0; i <= e.nodeIds.GetUpperBound(0); i++)
            {
                StructNode sn1 = ActiveModel.AnalysisModel.Nodes[e.nodeIds[i]];
                if (sn1 != null)
                    bakeNode(rhinoDoc, sn1);
            }
            if(StructureModel.DocOptions.mbBakeSectionGeometry)
            {
                e.Add3DRepresentation(rhinoDoc);
            }
            BranoRia.Instance.eventWatcher.SetWatching(watching);
            return e.Guid;
        }
        public static void releaseList(int id)
        {
            ActiveModel.AnalysisModel.Lists.removeNullIndex(id, false);
        }

        /// <summary>
        /// Builds tributary-area loads on the given beams from the load breps, after a license
        /// check. A maxFaceEdgeCount of 2 or less means no limit; 4 limits faces to four edges.
        /// Loads are numbered after the model's last load: with Last 12, three loads become 13, 14
        /// and 15. The perimeter curves come back through tribAreaPerims.
        /// </summary>
        public static List<StructLoad> tribAreaLoads(List<IStructBeam> elements, List<Brep> loadings, List<StructLoadCase> cases, Plane StructureReference, Plane loadReference,
            int maxFaceEdgeCount, double SIscale, Vector3d optLoadDir, bool projectedAreas, List<double> areas, List<Curve> tribAreaPerims)
        {
            LicenseException();

            int maxEdgeCount = Int32.MaxValue;
            if (maxFaceEdgeCount > 2)
                maxEdgeCount = maxFaceEdgeCount;
            StructureSurfaceBuilder topo = new StructureSurfaceBuilder(elements, ActiveModel, false, true, true, maxEdgeCount);
            // Only loads are wanted here, so the builder is told not to create breps.
            topo.CreateBreps = false;
            var ret = topo.CreateStructLoads(loadings, cases, StructureReference, loadReference, optLoadDir, projectedAreas, SIscale, tribAreaPerims, areas);
            List<StructLoad> rets = new List<StructLoad>(ret.Count);
            int id = ActiveModel.AnalysisModel.Loads.Last + 1;
            for (int i = 0; i < ret.Count; i++)
            {
                StructLoad e = ret[i];
                e.Index = id++;
                ActiveModel.AnalysisModel.Loads.Add(e);
                rets.Add(e);
            }
            // CreateStructLoads fills tribAreaPerims in model units; each curve is changed in
            // place back to CAD units, and null entries stay null.
            for (int i = 0; i < tribAreaPerims.Count; i++)
            {
                Curve c = tribAreaPerims[i];
                if (c != null)
                {
                    c.Transform(SolviFen.SolviFen.mXformToCAD);
                    tribAreaPerims[i] = c;
                }
            }
            return rets;
        }

        /// <summary>
        /// Clears the whole active model, passing false to ResetAll.
        /// </summary>
        public static void resetDatabase() { ActiveModel.AnalysisModel.ResetAll(false); }
        public static void clearLoads(List<int> existing)
        {
            foreach (int id in existing)
                ActiveModel.AnalysisModel.Loads.removeNullIndex(id, false);
        }
        public static StructPropSec findSection(string name) { return ActiveModel.AnalysisModel.PropSections.getByName(name); }
        public static StructMaterial findMaterial(string name) { return ActiveModel.AnalysisModel.Materials.getByName(name); }
        /// <summary>
        /// Creates a section with an id at or above prms.LoId and the material's index and
        /// description. An empty name takes the profile's title. A name that starts with either
        /// section prefix is parsed and replaced by the title of the parsed profile, if parsing
        /// succeeds. With a profile, the section is stored at once. Without one, it is stored only
        /// if SetProperties succeeds; otherwise the result is null and the model is unchanged.
        /// </summary>
        public static StructPropSec allocateSection(StructBaseProperties profile, string name, StructMaterial material, StructPropSec.Parameters prms)
        {
            LicenseException();
            if (string.IsNullOrEmpty(name))
                name = profile.Title;
            else if (name.StartsWith(StructPropSec.StructuralSectionPrefix) || name.StartsWith(StructPropSec.LibrarySectionPrefix))
            {
                StructBaseProperties visProp = StructBaseProperties.Parse(name);
                if (visProp != null)
                    name = visProp.Title;
            }

            StructPropSec ret = new StructPropSec(ActiveModel.AnalysisModel.PropSections.NextFreeId(prms.LoId), name, material.mDescription) { mColour = prms.Color };
            ret.mMatIndex = material.Index;
            if (profile != null)
            {
                ret.BaseProperties = profile;
                ActiveModel.AnalysisModel.PropSections.Add(ret);
                return ret;
            }
            if (ret.SetProperties(profile, name, 1))
            {
                ActiveModel.AnalysisModel.PropSections.Add(ret);
                return ret;
            }
            return null;
        }
        /// <summary>
        /// Stores a section defined by text with the first free id from 1. The profile text is
        /// parsed only when no visualization is given, and ParseOnInit is false. It returns the new
        /// section after the license check passes.
        /// </summary>
        public static StructPropSec allocateSection(string name, string profile, string libraryName, string libraryType, StructBaseProperties visualization)
        {
            LicenseException();
            int loID = ActiveModel.AnalysisModel.PropSections.NextFreeId(1);
            StructBaseProperties vis = visualization;
            if (vis == null)
                vis = StructBaseProperties.Parse(profile);
            StructPropSec ret = new StructPropSec(loID, name) { definitionText = profile, Label = libraryName, Tag = libraryType, BaseProperties = vis, ParseOnInit = false };
        
            ActiveModel.AnalysisModel.PropSections.Add(ret);
            return ret;
            
        }
        /// <summary>
        /// Works on a duplicate, so the caller's geometry is never changed by
        /// SetPropertiesFromGeometry. A tolerance below 1e-9 is replaced by 0.0001, and the angle
        /// tolerance comes from the active Rhino document. The section is added only on success;
        /// otherwise the result is null.
        /// </summary>
        public static StructPropSec allocateSection(GeometryBase profile, string name, StructMaterial material, StructPropSec.Parameters prms)
        {
            LicenseExceptionIO();
            StructPropSec ret = new StructPropSec(ActiveModel.AnalysisModel.PropSections.NextFreeId(prms.LoId), name, material.mDescription);
            ret.mColour = prms.Color;
            GeometryBase geom = profile.Duplicate();
            double tol = prms.Tolerance < 1e-9 ? 0.0001 : prms.Tolerance;
            if (ret.SetPropertiesFromGeometry(geom, tol, RhinoDoc.ActiveDoc.ModelAngleToleranceRadians))
            {
                ActiveModel.AnalysisModel.PropSections.Add(ret);
                return ret;
            }
            return null;
        }

        /// <summary>
        /// When id equals Count the last entry is removed: with Count 5, id 5 removes position 4.
        /// For any other id, a blank section with that id and bReleasedPreviously set is added.
        /// </summary>
        public static void releaseSectionProperty(int id)
        {
            int i = id;
            int c = ActiveModel.AnalysisModel.PropSections.Count;
            if(i == c)
                ActiveModel.AnalysisModel.PropSections.RemoveAt(id-1);
            else
            {
                StructPropSec rp = new StructPropSec(id);
                rp.bReleasedPreviously = true;
                ActiveModel.AnalysisModel.PropSections.Add(rp);
            }
        }
        /// <summary>
        /// Applies the same rule to each id, reading Count again each time, so the order matters:
        /// with Count 5, [5, 4] takes both from the end, while [4, 5] adds a released entry for 4
        /// first.
        /// </summary>
        public static void releaseSectionProperty(List<int> ids)
        {
            for (int i = 0; i < ids.Count; i++)
            {
                int id = ids[i];
                int c = ActiveModel.AnalysisModel.PropSections.Count;
                if (id == c)
                    ActiveModel.AnalysisModel.PropSections.RemoveAt(id - 1);
                else
                {
                    StructPropSec rp = new StructPropSec(id);
                    rp.bReleasedPreviously = true;
                    ActiveModel.AnalysisModel.PropSections.Add(rp);
                }
            }
        }

        /// <summary>
        /// Every spring overload takes the first free id at or above loid. An empty name becomes a
        /// generated one, for example "Unnamed 7" for id 7.
        /// </summary>
        public static StructObj allocateSpringProp(int loid, string name, System.Drawing.Color col, int axis, StructSpringMatrix matrix, double damping)
        {
            LicenseException();
            int id = ActiveModel.AnalysisModel.Springs.NextFreeId(loid);
            string n = string.IsNullOrEmpty(name) ? "Unnamed " + id.ToString() : name;
            var ret = new StructPropSpring(id, n, col, axis, matrix, damping);
            ActiveModel.AnalysisModel.Springs.Add(ret);
            return ret;
        }
        /// <summary>
        /// Creates a LOCKUP spring; its default name is "Unnamed Lock" followed by the id.
        /// </summary>
        public static StructObj allocateSpringProp(int loid, string name, System.Drawing.Color col, int axis, double posLockUP, double negLockUp, double stiffness, double damping)
        {
            LicenseException();
            int id = ActiveModel.AnalysisModel.Springs.NextFreeId(loid);
            string n = string.IsNullOrEmpty(name) ? "Unnamed Lock " + id.ToString() : name;
            var ret = new StructPropSpring(id, n, col, axis, StructPropSpring.TYPE.LOCKUP, posLockUP, negLockUp, stiffness, damping);
            ActiveModel.AnalysisModel.Springs.Add(ret);
            return ret;
        }
        /// <summary>
        /// TENSION and COMPRESSION map to the spring types of the same name; any other axial type
        /// becomes GENERAL.
        /// </summary>
        public static StructObj allocateSpringProp(int loid, string name, System.Drawing.Color col, int axis, StructPropSpring.AXIALTYPE type, double stiffness, double damping)
        {
            LicenseException();
            int id = ActiveModel.AnalysisModel.Springs.NextFreeId(loid);
            StructPropSpring.TYPE t;
            switch(type)
            {
                case StructPropSpring.AXIALTYPE.TENSION: t = StructPropSpring.TYPE.TENSION; break;
                case StructPropSpring.AXIALTYPE.COMPRESSION: t = StructPropSpring.TYPE.COMPRESSION; break;
                default: t = StructPropSpring.TYPE.GENERAL; break;
            }
            string n = string.IsNullOrEmpty(name) ? "Unnamed " + id.ToString() : name;
            var ret = new StructPropSpring(id, n, col, axis, t, stiffness, damping);
            ActiveModel.AnalysisModel.Springs.Add(ret);
            return ret;
        }
        public static StructObj allocateSpringProp(int loid, string name, System.Drawing.Color col, int axis, bool translational, double x, double y, double z, double damping)
        {
            LicenseException();
            int id = ActiveModel.AnalysisModel.Springs.NextFreeId(loid);
            string n = string.IsNullOrEmpty(name) ? "Unnamed " + id.ToString() : name;
            var ret = new StructPropSpring(id, n, col, axis, translational, 0, x, 0, y, 0, z, damping);
            ActiveModel.AnalysisModel.Springs.Add(ret);
            return ret;
        }
        /// <summary>
        /// Creates a GENERAL spring from three translational and three rotational values; its
        /// default name is "Unnamed General" followed by the id.
        /// </summary>
        public static StructObj allocateSpringPropGeneral(int loid, string name, System.Drawing.Color col, int axis, double x, double y, double z, double xx, double yy, double zz, double damping)
        {
            LicenseException();
            int id = ActiveModel.AnalysisModel.Springs.NextFreeId(loid);
            string n = string.IsNullOrEmpty(name) ? "Unnamed General " + id.ToString() : name;
            var ret = new StructPropSpring(id, n, col, axis, StructPropSpring.TYPE.GENERAL, x, 0, y, 0, z, 0, xx, 0, yy, 0, zz, 0, damping);
            ActiveModel.AnalysisModel.Springs.Add(ret);
            return ret;
        }
        /// <summary>
        /// Changes the caller's spring in place: its Index becomes the first free id at or above
        /// its old index (at least 1), and the same object is stored and returned.
        /// </summary>
        public static StructObj allocateSpringProp(StructPropSpring spring)
        {
            LicenseException();
            StructPropSpring n = spring;
            int id = ActiveModel.AnalysisModel.Springs.NextFreeId(Math.Max(1,spring.Index));
            n.Index = id;
            ActiveModel.AnalysisModel.Springs.Add(spring);
            return spring;
        }
        public static void releaseSpringProperty(int id) { ActiveModel.AnalysisModel.Springs.removeNullIndex(id, false); }
        /// <summary>
        /// An Index of 0 means not yet numbered, and the caller's material gets the first free id
        /// from 1. A material that already has an index keeps it. With isReference, the material is
        /// marked EXTERNAL after it has been added.
        /// </summary>
        public static int allocateMaterial(StructMaterial sm, bool isReference = false)
        {
            LicenseException();
            if(sm.Index == 0)
            {
                StructMaterial mat = sm;
                int id = ActiveModel.AnalysisModel.Materials.NextFreeId(1);
                mat.Index = id;
            }
            ActiveModel.AnalysisModel.Materials.Add(sm);
            if (isReference)
                sm.Status = StructObj.STATUS.EXTERNAL;
            return sm.Index;
        }
        public static void releaseMaterial(int id) { ActiveModel.AnalysisModel.Materials.removeNullIndex(id, false); }
        /// <summary>
        /// Always renumbers p to the first free id at or above loID and returns that id.
        /// </summary>
        public static int allocate2dProp(Struct2DProp p, int loID)
        {
            LicenseException();
            int id = ActiveModel.AnalysisModel.Props2D.NextFreeId(loID);
            p.Index = id;
            ActiveModel.AnalysisModel.Props2D.Add(p);
            return id;
        }
        /// <summary>
        /// Keeps an existing nonzero index; only 0 is replaced by the first free id from 1.
        /// </summary>
        public static void allocate2dProp(Struct2DProp p)
        {
            LicenseException();
            if (p.Index == 0)
                p.Index = ActiveModel.AnalysisModel.Props2D.NextFreeId(1);
            ActiveModel.AnalysisModel.Props2D.Add(p);
        }
        /// <summary>
        /// Adds an empty named 2D property marked EXTERNAL, standing for a property defined outside
        /// this model.
        /// </summary>
        public static Struct2DProp allocate2dPropByRef(string name)
        {
            LicenseException();
            int id = ActiveModel.AnalysisModel.Props2D.NextFreeId(1);
            Struct2DProp ret = new Struct2DProp(id, name);
            ret.Status = StructObj.STATUS.EXTERNAL;
            ActiveModel.AnalysisModel.Props2D.Add(ret);
            return ret;
        }
        public static void release2dProp(int id) { ActiveModel.AnalysisModel.Props2D.removeNullIndex(id,false ); }

        #region Lorvilor
        /// <summary>
        /// Creates the application object only on the first call; later calls return the cached
        /// object and never look at processes again.
        /// </summary>
        internal static LorvilorM21_0.LorvilorWinApp GetLorvilorApp()
        {
            if(mILorvilor == null)
            {
                HashSet<int> sComputerProcessIds = new HashSet<int>();
                foreach (var myProcess in Process.GetProcessesByName("LorvilorCivilWinApp"))
                {
                    // Processes whose Id cannot be read are skipped, not treated as errors.
                    try { sComputerProcessIds.Add(myProcess.Id); }
                    catch (Exception) { }
                }
                // The process-id set is taken before the application object is created and compared after
                // it, so that the one "LorvilorCivilWinApp" process whose id was not present before is
                // remembered in mProcessLorvilor as the process this call started.
                mILorvilor = new LorvilorM21_0.LorvilorWinApp();
                foreach (var myProcess in Process.GetProcessesByName("LorvilorCivilWinApp"))
                {
                    try
                    {
                        // HashSet.Add returns true only for an id not seen before; if several new
                        // processes appear, the last one seen is kept.
                        if(sComputerProcessIds.Add(myProcess.Id))
                            mProcessLorvilor = myProcess;
                    }
                    catch(Exception) { }
                }
            }
            return mILorvilor;
        }
        /// <summary>
        /// Kills the recorded process if it is still running and waits for it to end; WaitForExit
        /// blocks the caller until then.
        /// </summary>
        public static void CloseLorvilor()
        {
            // Nothing is killed unless this class recorded a process in GetLorvilorApp, so a session
            // that was open before the plugin started is left running.
            if (mProcessLorvilor != null)
            {
                foreach (var myProcess in Process.GetProcessesByName("LorvilorCivilWinApp"))
                {
                    if (myProcess.Id == mProcessLorvilor.Id)
                    {
                        myProcess.Kill();
                        myProcess.WaitForExit();
                    }
                }
            }
        }
        #endregion
        #endregion
        /// <summary>
        /// Unlike the other allocate methods, a failed license check returns null here instead of
        /// throwing. The area gets the first free id from 1, is built against ActiveModel, and is
        /// stored through the indexer at that id.
        /// </summary>
        public static StructArea allocateArea(Struct2DProp prop, Rhino.Geometry.Polyline perim)
        {
            string message = "";
            if (LicenseManager.ValidateLicenseWithRetry(ref message) != LicenseManager.LicenseStatus.Valid)
            {
                if (mLicenseDialogueOnce)
                    LicenseMessage();
                return null;
            }
            int id = ActiveModel.AnalysisModel.Areas.NextFreeId(1);
            StructArea ret = new StructArea(id, prop.Index, perim, ActiveModel);
            ActiveModel.AnalysisModel.Areas[id] = ret;
            return ret;
        }
    }
}
