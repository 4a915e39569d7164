/*
 * Models a two-dimensional structural member of an IFC structural analysis model, carrying a
 * predefined type, a thickness (NaN while unset) and the analysis element indices it is later
 * given. Constructors attach either an axis topology representation built from a face or a body
 * shape representation built from a triangulated face set, and most of them register the member in
 * the model's surface member list. JSON and STEP read and write the type and thickness after the
 * base class fields, in matching order. TryBuildStructuralFaces turns the member into a 2D
 * property plus nodes and reserved element indices in a StructureAnalysisModel. SplitByStoreys and
 * PruneSmallBounds reshape the face geometry before that conversion.
 */
using ZenviNia.STEP;
using ZenviNia.Structure;
using ZenviNia.Structure.Props;
using Newtonsoft.Json.Linq;
using Rhino.Geometry;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace ZenviNia.Ifc
{
    [Serializable]
    public class IfcStructuralSurfaceMember : IfcStructuralMember
    {
        private IfcStructuralSurfaceMemberTypeEnum mPredefinedType;
        /// <summary>
        /// The setter checks the type against the database release, or against IFC4X3 when the
        /// member has no database. Constructors that write mPredefinedType directly skip this
        /// check.
        /// </summary>
        public IfcStructuralSurfaceMemberTypeEnum PredefinedType { get { return mPredefinedType; } set { mPredefinedType = validPredefinedType(value, Database == null ? ReleaseVersion.IFC4X3 : Database.Release); } }
        /// <summary>
        /// NaN means no thickness has been given. TryBuildStructuralFaces tests for NaN before
        /// letting this value override layer or layer set thicknesses.
        /// </summary>
        internal double ThicknessValue = double.NaN;
        public double Thickness { get { return ThicknessValue; } set { ThicknessValue = value; } }
        /// <summary>
        /// Filled only by TryBuildStructuralFaces, one entry per mesh face or per accepted
        /// connected face. Entries are appended and never cleared, and the copy constructor does
        /// not copy them.
        /// </summary>
        internal List<int> FaceIndices = new List<int>();
        public IfcStructuralSurfaceMember() : base() { }
        /// <summary>
        /// Passes a null material to the base class and does not call finalise. The varying
        /// subclass builds on it.
        /// </summary>
        protected IfcStructuralSurfaceMember(IfcStructuralAnalysisModel model, int id) : base(model, null, id) { }
        /// <summary>
        /// The type goes through the property setter, so it is checked against this copy's database
        /// release, not the source's.
        /// </summary>
        internal IfcStructuralSurfaceMember(DatabaseIfc db, IfcStructuralSurfaceMember s, DuplicateOptions options) : base(db, s, options)
        {
            PredefinedType = s.PredefinedType;
            ThicknessValue = s.ThicknessValue;
        }
        /// <summary>
        /// Uses the model's SharedPlacement property and the Axis subcontext. It does not call
        /// finalise, so the member is not added to mSurfaceMembers, and PredefinedType keeps its
        /// default.
        /// </summary>
        public IfcStructuralSurfaceMember(IfcStructuralAnalysisModel sm, IfcFaceSurface f, IfcMaterial material, int id, double thickness) : base(sm, material, id)
        {
            ObjectPlacement = sm.SharedPlacement;
            Representation = new IfcProductDefinitionShape(new IfcTopologyRepresentation(Database.Factory.SubContext(IfcGeometricRepresentationSubContext.SubContextIdentifier.Axis), f));
            ThicknessValue = thickness;
        }
        /// <summary>
        /// No thickness is set, so ThicknessValue stays NaN and the layer's thickness decides
        /// later.
        /// </summary>
        public IfcStructuralSurfaceMember(IfcStructuralAnalysisModel sm, IfcFaceSurface f, IfcMaterialLayer materialLayer, int id) : base(sm, materialLayer, id)
        {
            ObjectPlacement = sm.SharedPlacement;
            Representation = new IfcProductDefinitionShape(new IfcTopologyRepresentation(Database.Factory.SubContext(IfcGeometricRepresentationSubContext.SubContextIdentifier.Axis), f));
        }
        /// <summary>
        /// When parsing fails, TryParse sets its out value to the default. A bad type token
        /// therefore resets the type, and a bad thickness token gives 0 rather than NaN.
        /// </summary>
        internal override void ReadJson(JObject jo)
        {
            base.ReadJson(jo);

            JToken token;
            if (jo.TryGetValue(IfcKeyWordsExt.PredefinedType_IfcStructuralSurfaceMember, out token))
                Enum.TryParse(token.GetValue<string>(), true, out mPredefinedType);

            if (jo.TryGetValue(IfcKeyWordsExt.Thickness_IfcStructuralSurfaceMember, out token))
                Double.TryParse(token.GetValue<string>(), out ThicknessValue);
        }
        protected override void setJSON(JObject obj, BaseClassIfc host, BaseClassIfc.SetJsonOptions options)
        {
            base.setJSON(obj, host, options);
            // NOTDEFINED is left out of the JSON, while thickness is always written, even when it
            // is NaN.
            if (mPredefinedType != IfcStructuralSurfaceMemberTypeEnum.NOTDEFINED)
                obj[IfcKeyWordsExt.PredefinedType_IfcStructuralSurfaceMember] = mPredefinedType.ToString();
            obj[IfcKeyWordsExt.Thickness_IfcStructuralSurfaceMember] = ThicknessValue;
        }
        protected override string BuildStringSTEP(ReleaseVersion release)
        {
            // Fields are appended after the base attributes as the dotted enumeration and then the
            // thickness. Parse must read them back in this same order.
            return base.BuildStringSTEP(release) + ",." + mPredefinedType.ToString() + ".," + ParserSTEP.DoubleOptionalToString(ThicknessValue);
        }
        internal override void Parse(string str, ref int pos, ReleaseVersion release, int index, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            base.Parse(str, ref pos, release, index, dictionary);
            // Dots are removed before the case-insensitive parse, so ".SHELL." is read as SHELL.
            Enum.TryParse(ParserSTEP.StripField(str, ref pos, index).Replace(".", ""), true, out mPredefinedType);
            ThicknessValue = ParserSTEP.StripDouble(str, ref pos, index);
        }
        public IfcStructuralSurfaceMember(IfcStructuralAnalysisModel sm, IfcObjectPlacement placement, IfcFace f, IfcStructuralSurfaceMemberTypeEnum type, IfcMaterialLayerSetUsage m, int id)
          : this(sm, placement, f, type, m, id, new List<int>())
        { }
        /// <summary>
        /// subs receives the StepIds of the new entities in creation order: the member, the axis
        /// representation, then the product definition shape. The type is written straight to the
        /// field after finalise, and the thickness is the total of the layer set usage.
        /// </summary>
        internal IfcStructuralSurfaceMember(IfcStructuralAnalysisModel sm, IfcObjectPlacement placement, IfcFace f, IfcStructuralSurfaceMemberTypeEnum type, IfcMaterialLayerSetUsage m, int id, List<int> subs) : base(sm, m, id)
        {
            subs.Add(StepId);
            ObjectPlacement = placement;
            IfcTopologyRepresentation axis = new IfcTopologyRepresentation(Database.Factory.SubContext(IfcGeometricRepresentationSubContext.SubContextIdentifier.Axis), f);
            subs.Add(axis.StepId);
            Representation = new IfcProductDefinitionShape(axis);
            subs.Add(Representation.StepId);
            finalise(sm, id); ;
            mPredefinedType = type;
            ThicknessValue = m.TotalThickness();
        }
        public IfcStructuralSurfaceMember(IfcStructuralAnalysisModel sm, IfcObjectPlacement placement, IfcTriangulatedFaceSet tfs, IfcStructuralSurfaceMemberTypeEnum type, IfcMaterialLayerSetUsage m, int id)
        : this(sm, placement, tfs, type, m, id, new List<int>())
        { }
        /// <summary>
        /// Same sequence as the face variant, but the middle id in subs belongs to a body shape
        /// representation of the triangulated face set.
        /// </summary>
        internal IfcStructuralSurfaceMember(IfcStructuralAnalysisModel sm, IfcObjectPlacement placement, IfcTriangulatedFaceSet tfs, IfcStructuralSurfaceMemberTypeEnum type, IfcMaterialLayerSetUsage m, int id, List<int> subs) : base(sm, m, id)
        {
            subs.Add(StepId);
            ObjectPlacement = placement;
            IfcShapeRepresentation body = new IfcShapeRepresentation(tfs);
            subs.Add(body.StepId);
            Representation = new IfcProductDefinitionShape(body);
            subs.Add(Representation.StepId);
            finalise(sm, id); ;
            mPredefinedType = type;
            ThicknessValue = m.TotalThickness();
        }
        /// <summary>
        /// Registers the member but sets no thickness, so ThicknessValue stays NaN and the layer's
        /// thickness is used during conversion.
        /// </summary>
        public IfcStructuralSurfaceMember(IfcStructuralAnalysisModel sm, IfcObjectPlacement placement, IfcFace f, IfcStructuralSurfaceMemberTypeEnum type, IfcMaterialLayer layer, int id) : base(sm, layer, id)
        {
            ObjectPlacement = placement;
            IfcTopologyRepresentation axis = new IfcTopologyRepresentation(Database.Factory.SubContext(IfcGeometricRepresentationSubContext.SubContextIdentifier.Axis), f);
            Representation = new IfcProductDefinitionShape(axis);
            finalise(sm, id); ;
            mPredefinedType = type;
        }

        /// <summary>
        /// Placement comes from sm.GetSharedPlacement(), not from the caller.
        /// </summary>
        public IfcStructuralSurfaceMember(IfcStructuralAnalysisModel sm, IfcFace f, IfcStructuralSurfaceMemberTypeEnum type, double thickness, IfcMaterial m, int id)
        : this(sm, f, type, thickness, m, id, new List<int>())
        { }
        /// <summary>
        /// SplitByStoreys uses this overload, passing id 0, for each extra piece it creates.
        /// </summary>
        internal IfcStructuralSurfaceMember(IfcStructuralAnalysisModel sm, IfcFace f, IfcStructuralSurfaceMemberTypeEnum type, double thickness, IfcMaterial m, int id, List<int> subs) : base(sm, m, id)
        {
            subs.Add(StepId);
            ObjectPlacement = sm.GetSharedPlacement();
            IfcTopologyRepresentation axis = new IfcTopologyRepresentation(Database.Factory.SubContext(IfcGeometricRepresentationSubContext.SubContextIdentifier.Axis), f);
            subs.Add(axis.StepId);
            Representation = new IfcProductDefinitionShape(axis);
            subs.Add(Representation.StepId);
            finalise(sm, id); ;
            mPredefinedType = type;
            ThicknessValue = thickness;
        }
        /// <summary>
        /// Records no StepIds and sets no thickness.
        /// </summary>
        public IfcStructuralSurfaceMember(IfcStructuralAnalysisModel sm, IfcTriangulatedFaceSet tfs, IfcStructuralSurfaceMemberTypeEnum type, IfcMaterialLayer materialLayer, int id) : base(sm, materialLayer, id)
        {
            ObjectPlacement = sm.GetSharedPlacement();
            IfcShapeRepresentation body = new IfcShapeRepresentation(tfs);
            Representation = new IfcProductDefinitionShape(body);
            finalise(sm, id);
            mPredefinedType = type;
        }
        public IfcStructuralSurfaceMember(IfcStructuralAnalysisModel sm, IfcTriangulatedFaceSet tfs, IfcStructuralSurfaceMemberTypeEnum type, double thickness, IfcMaterial m, int id)
        : this(sm, tfs, type, thickness, m, id, new List<int>())
        { }

        internal IfcStructuralSurfaceMember(IfcStructuralAnalysisModel sm, IfcTriangulatedFaceSet tfs, IfcStructuralSurfaceMemberTypeEnum type, double thickness, IfcMaterial m, int id, List<int> subs) : base(sm, m, id)
        {
            subs.Add(StepId);
            ObjectPlacement = sm.GetSharedPlacement();
            IfcShapeRepresentation body = new IfcShapeRepresentation(tfs);
            subs.Add(body.StepId);
            Representation = new IfcProductDefinitionShape(body);
            subs.Add(Representation.StepId);
            finalise(sm, id);
            mPredefinedType = type;
            ThicknessValue = thickness;
        }

        /// <summary>
        /// id is ignored. Each call appends this member again, so a member is listed once only if
        /// finalise runs once for it.
        /// </summary>
        private void finalise(IfcStructuralAnalysisModel s, int id)
        {
            s.mSurfaceMembers.Add(this);
        }
        /// <summary>
        /// Resolves a 2D property for the member, then walks the representation items. It returns
        /// true only from the triangulated face set or connected face set branches, each of which
        /// ends the method at the first such item. Plain faces only add nodes and let the loop go
        /// on, and a curved face surface or a mesh that cannot be built returns false.
        /// </summary>
        internal bool TryBuildStructuralFaces(StructureAnalysisModel model, IfcStructuralAnalysisModel.ConvertFromIfcOptions options, ref int iCase)
        {
            IfcElement ifcHost = GetAssignedElement();
            int iProp = 0;
            int iMaterial = 0;
            IfcMaterialSelect ifcAssociatedMaterial = MaterialSelect;
            // A material on the member takes precedence; the host element's material is used only
            // when the member has none.
            if (ifcAssociatedMaterial == null && ifcHost != null)
                ifcAssociatedMaterial = ifcHost.MaterialSelect();
            // Falls back to 1e-5 when there is no database. The thickness test further down reads
            // Database.Tolerance directly.
            double tol = (Database == null ? 0.00001 : Database.Tolerance);
            IfcMaterialLayerSet ifcLayerSet = ifcAssociatedMaterial as IfcMaterialLayerSet;
            // If the layer set already carries a property, its index is kept and the whole
            // material and thickness search is skipped.
            if (ifcLayerSet != null && ifcLayerSet.mProp != null)
                iProp = ifcLayerSet.mProp.Index;
            if (iProp == 0)
            {
                IfcMaterial ifcMaterial = null;
                // Thickness precedence: layer thickness, then Thickness when below tolerance, then
                // the layer set via GetThicknessAndMaterial if the material is still unknown. A set ThicknessValue
                // above tolerance wins last. Example: layer 0.2 and ThicknessValue 0.25 gives
                // 0.25.
                double thickness = ThicknessValue;
                string surfName = "";
                IfcMaterialLayer ifcMatLayer = ifcAssociatedMaterial as IfcMaterialLayer;
                if (ifcMatLayer != null)
                {
                    ifcMaterial = ifcMatLayer.Material;
                    thickness = ifcMatLayer.LayerThickness;
                    surfName = ifcMatLayer.Name;
                }
                if (ifcMaterial == null)
                    ifcMaterial = Material;
                if (thickness < Database.Tolerance)
                    thickness = Thickness;
                if (ifcMaterial == null && ifcLayerSet != null)
                    ifcLayerSet.GetThicknessAndMaterial(out thickness, out ifcMaterial);
                if (!double.IsNaN(ThicknessValue) && ThicknessValue > tol)
                    thickness = ThicknessValue;
                // The thickness is converted to SI only after the final choice; with ScaleSI
                // 0.001, 200 becomes 0.2.
                thickness *= Database.ScaleSI;
                if (ifcMaterial != null)
                {
                    // mStructMaterial must already exist on the chosen material, because its Index
                    // is read without a check.
                    iMaterial = ifcMaterial.mStructMaterial.Index;
                    // Ids run from 1 to Last inclusive, and empty slots come back as null, so the
                    // loop skips them.
                    int count = model.AnalysisModel.Props2D.Last;
                    if (string.IsNullOrEmpty(surfName))
                        surfName = (ifcLayerSet != null ? ifcLayerSet.Name : (ifcMaterial != null ? ifcMaterial.Name + "-" + thickness.ToString() : "SURF"));
                    for (int i = 1; i <= count; i++)
                    {
                        Struct2DProp p = model.AnalysisModel.Props2D[i];
                        if (p != null)
                        {
                            // A property is reused only when all three match: the name
                            // (case-insensitive), the material index, and a thickness within tol.
                            if (string.Compare(surfName, p.Name, true) == 0 && p.mMatIndex == iMaterial && Math.Abs(p.mThickness - thickness) < tol)
                            {
                                iProp = p.Index;
                                break;
                            }
                        }
                    }
                    if (iProp == 0)
                    {
                        // Otherwise a new property is created under the first free id counting
                        // from 1. The "Thk-" name covers a layer set whose name is empty.
                        iProp = model.AnalysisModel.Props2D.NextFreeId(1);
                        if (string.IsNullOrEmpty(surfName))
                            surfName = "Thk-" + iProp.ToString();
                        Struct2DProp prop = new Struct2DProp(iProp, surfName, thickness, ifcMaterial.mStructMaterial, new Struct2DProp.Parameters());
                        model.AnalysisModel.Props2D.Add(prop);
                    }
                }
            }
            StructureModelBuilder spacer = model.AnalysisModel;
            // The items are copied to a list first, so the loop runs over a fixed snapshot.
            foreach (IfcRepresentationItem rep in Representation.Representations.SelectMany(x => x.Items).ToList())
            {
                IfcFace face = rep as IfcFace;
                if (face != null)
                {
                    IfcFaceSurface fs = face as IfcFaceSurface;
                    // A face lying on any surface other than a plane ends the whole conversion
                    // with false.
                    if (fs != null && !(fs.FaceSurface is IfcPlane))
                        return false;
                    // Only the first bound from BoundsOuterFirst is used, so inner bounds get no nodes.
                    IfcFaceBound outer = face.BoundsOuterFirst()[0];
                    List<int> nodes = new List<int>();
                    // Existing nodes are reused only when every loop point leads through a single
                    // vertex, a single representation, a single product definition shape and a
                    // single product to a structural point connection. One break in that chain
                    // discards the list and falls back to geometry.
                    if (outer.Bound is IfcPolyLoop polyLoop)
                    {
                        foreach (IfcCartesianPoint p in polyLoop.Polygon)
                        {
                            if (p.mOfVertex != null && p.mOfVertex.mRepresents.Count == 1)
                            {
                                SET<IfcProductDefinitionShape> setPDS = p.mOfVertex.mRepresents.FirstOrDefault().mOfProductRepresentation;
                                if (setPDS.Count == 1)
                                {
                                    SET<IfcProduct> setProd = setPDS.First().ShapeOfProduct;
                                    if (setProd.Count == 1 && setProd.First() is IfcStructuralPointConnection ifcPointConn)
                                    {
                                        nodes.Add(ifcPointConn.ID);
                                        continue;
                                    }
                                }
                            }
                            nodes = null;
                            break;
                        }
                    }
                    else
                        nodes = null;
                    if (nodes == null)
                    {
                        // The fallback builds a polyline at tol, scales it to SI and skips its
                        // last point, because that point repeats the first. A square gives 5
                        // points and 4 nodes.
                        Polyline poly = outer.Bound.Polyline(tol);
                        // A bound that cannot be turned into a polyline skips this item without
                        // failing the method.
                        if (poly == null)
                            continue;
                        nodes = new List<int>();
                        poly.Transform(Transform.Scale(Point3d.Origin, Database.ScaleSI));
                        foreach (Point3d pPrev in poly.Take(poly.Count - 1))
                        {
                            int iNode = spacer.FindOrAddNode(pPrev).Index;
                            nodes.Add(iNode);
                        }
                    }
                    // Fewer than three nodes cannot span a face, so the item is skipped.
                    if (nodes != null && nodes.Count < 3)
                        continue;
                }
                else
                {
                    IfcTriangulatedFaceSet tfs = rep as IfcTriangulatedFaceSet;
                    if (tfs != null)
                    {
                        Mesh m = tfs.ToMesh();
                        if (m == null)
                            return false;
                        List<int> nodes = new List<int>(m.Vertices.Count);
                        double dScale = Database.ScaleSI;
                        int iCount = 1;
                        // The first free element id from 1 becomes the start for the indices
                        // reserved below.
                        int iStart = model.AnalysisModel.Elements.NextFreeId(1);
                        bool dummy;
                        for (int i = 0; i < m.Vertices.Count; i++)
                        {
                            Point3f p = m.Vertices[i];
                            // Vertices are scaled to SI before lookup; the creation flag returned
                            // through dummy is not used.
                            nodes.Add(spacer.FindOrCreateNode(dScale * new Point3d(p.X, p.Y, p.Z), ref iCount, out dummy).Index);
                        }
                        // Each mesh face records the current iStart and then advances it with NextFreeId.
                        // 4 faces record 4 indices.
                        foreach (MeshFace f in m.Faces)
                        {
                            FaceIndices.Add(iStart);
                            iStart = model.AnalysisModel.Elements.NextFreeId(iStart);
                        }
                        return true;
                    }
                    else
                    {
                        IfcConnectedFaceSet cfs = rep as IfcConnectedFaceSet;
                        if (cfs != null)
                        {
                            // Element ids are reserved starting from the first free id, the same
                            // way as for meshes.
                            int iStart = model.AnalysisModel.Elements.NextFreeId(1);
                            foreach (IfcFace f in cfs.CfsFaces)
                            {
                                Polyline poly = f.BoundsOuterFirst()[0].Bound.Polyline(tol);
                                // A closed polyline repeats its first point, so fewer than 6
                                // points allows at most a quadrilateral. A triangle (4 points) is
                                // accepted; a pentagon (6 points) gets no index.
                                if (poly != null && poly.Count < 6)
                                {
                                    List<int> nodes = new List<int>();
                                    for (int i = 0; i < poly.Count; i++)
                                    {
                                        nodes.Add(spacer.FindOrAddNode(poly[i]).Index);
                                    }
                                    FaceIndices.Add(iStart);
                                    iStart = model.AnalysisModel.Elements.NextFreeId(iStart);
                                }
                            }
                            return true;
                        }
                    }
                }
            }
            // Reached when no item was a triangulated or connected face set.
            return false;
        }

        /// <summary>
        /// Pairs a storey with connected face sets keyed by integer, kept in separate dictionaries
        /// for below and above.
        /// </summary>
        internal class StoreyFaceSets
        {
            internal IfcBuildingStorey Storey;
            internal Dictionary<int, IfcConnectedFaceSet> BelowFaceSets = new Dictionary<int, IfcConnectedFaceSet>();
            internal Dictionary<int, IfcConnectedFaceSet> AboveFaceSets = new Dictionary<int, IfcConnectedFaceSet>();
            internal StoreyFaceSets(IfcBuildingStorey s)
            {
                Storey = s;
            }
        }
        /// <summary>
        /// Acts only when the representation holds a single item that is an IfcFace; the while loop
        /// runs at most once. Storeys are taken in list order, and each storey elevation strictly
        /// inside the face's Z range, shrunk by offset at both ends, cuts the pieces still in play.
        /// The original member keeps the first piece, and every face of the other pieces becomes a
        /// new member.
        /// </summary>
        internal void SplitByStoreys(double offset, BoundingBox ovBox, List<IfcBuildingStorey> storeys, IfcStructuralAnalysisModel sam, ZenviNia.Geometry.NodeOctree ns)
        {
            var pds = Representation;
            while (pds != null)
            {
                if (pds.Representations.Count > 1)
                    break;
                List<IfcRepresentationItem> reps = pds.Representations.SelectMany(x => x.Items).ToList();
                foreach (IfcRepresentationItem rep in reps)
                {
                    if (reps.Count > 1)
                        break;
                    double tol = Database == null ? 0.00001 : Database.Tolerance;
                    if (rep is IfcFace face)
                    {
                        Brep brep = face.ToBrep(new ZenviNia.Ifc.IfcRepresentationItem.GeometryGenerateOptions(Database));
                        if (brep == null)
                            return;
                        List<Brep> lobelow = new List<Brep>();
                        List<Brep> breps = new List<Brep>() { brep };
                        BoundingBox bbox = face.GetBoundingBox(false, tol);
                        foreach (IfcBuildingStorey storey in storeys)
                        {
                            if (breps.Count == 0)
                                break;
                            Plane pl = storey.ElevationPlane;
                            // For example, a face from Z 0 to 6 with offset 0.1 is cut at a storey
                            // at 3, but not at storeys at 0 or 6.
                            if (pl.OriginZ <= bbox.Min.Z + offset || pl.OriginZ >= bbox.Max.Z - offset)
                                continue;
                            // The cutting plane is trimmed to ovBox so that it spans the whole
                            // face.
                            Brep phbrep = ((Surface)PlaneSurface.CreateThroughBox(pl, ovBox)).ToBrep();
                            List<Brep> lonext = new List<Brep>();
                            foreach (Brep b in breps)
                            {
                                Brep[] splits = b.Split(phbrep, Database.Tolerance);
                                if (splits != null && splits.Length > 1)
                                {
                                    foreach (Brep bsplit in splits)
                                    {
                                        BoundingBox bsplbc = bsplit.GetBoundingBox(true);
                                        // A piece whose top lies above the plane plus half the
                                        // offset stays in play for later storeys. Others are set
                                        // aside and are not cut again; in the example the 0–3
                                        // piece has its top at 3, below 3.05, so it is set aside.
                                        if (bsplbc.Max.Z > pl.OriginZ + offset / 2)
                                            lonext.Add(bsplit);
                                        else
                                            lobelow.Add(bsplit);
                                    }
                                }
                                else
                                    lonext.Add(b);
                            }
                            breps = lonext;
                        }
                        // Set-aside pieces go first, so breps[0], which the original member keeps,
                        // is the first piece set aside when any was.
                        breps.InsertRange(0, lobelow);
                        // With a single piece nothing was split, and the representation is left
                        // untouched.
                        if (breps.Count > 1)
                        {
                            IfcElement host = GetAssignedElement();
                            IfcMaterial mat = Material;
                            IfcShapeModel shapeModel = Representation.Representations[0];
                            shapeModel.Items.Clear();
                            // The original's first shape model loses its items and takes the faces
                            // of breps[0].
                            shapeModel.Items.AddRange(IfcConnectedFaceSet.FacesFromBrep(Database, breps[0], new List<int>()));
                            for (int i = 1; i < breps.Count; i++)
                            {
                                foreach (IfcFace cf in IfcConnectedFaceSet.FacesFromBrep(Database, breps[i], new List<int>()))
                                {
                                    cf.MergeBoundPoints(ns);
                                    // Each new member copies the type, thickness and material,
                                    // gets the shared placement, and is registered with sam
                                    // through finalise. It joins the host element only when there
                                    // is one.
                                    IfcStructuralSurfaceMember sm = new IfcStructuralSurfaceMember(sam, cf, mPredefinedType, ThicknessValue, mat, 0);
                                    if (host != null)
                                        host.AddMember(sm);
                                }
                            }
                            return;
                        }
                    }
                }
                pds = null;
            }
        }
        /// <summary>
        /// For each face item with more than one bound, every bound, the outer one included, is
        /// kept only if its bounding box diagonal is longer than minLength. A face with a single
        /// bound keeps it whatever its size. The kept bounds then have their points merged through
        /// the octree before they are added back.
        /// </summary>
        internal void PruneSmallBounds(double faceOffset, double minLength, ZenviNia.Geometry.NodeOctree ns)
        {
            var pds = Representation;
            if (pds != null)
            {
                double tol = Database == null ? 0.00001 : Database.Tolerance;
                foreach (IfcRepresentationItem rep in pds.Representations.SelectMany(x => x.Items))
                {
                    IfcFace face = rep as IfcFace;
                    if (face != null)
                    {
                        List<IfcFaceBound> bounds = new List<IfcFaceBound>();
                        if (face.Bounds.Count > 1)
                        {
                            foreach (IfcFaceBound f in face.Bounds)
                            {
                                BoundingBox bb = f.GetBoundingBox(false, tol);
                                // For example, with minLength 0.05 a 0.02 by 0.02 hole, whose
                                // diagonal is about 0.028, is dropped.
                                if (bb.Diagonal.Length > minLength)
                                    bounds.Add(f);
                            }
                        }
                        else
                            bounds.AddRange(face.Bounds);
                        face.Bounds.Clear();
                        foreach (IfcFaceBound b in bounds)
                        {
                            b.Bound.MergePoints(ns);
                            face.Bounds.Add(b);
                        }
                    }
                }
            }
        }
    }
}
