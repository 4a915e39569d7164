/*
 * Keeps the per-model state of a structural model (tolerances, an instance number, unit scale
 * factors, two text caches and the builder that holds its nodes, elements and lines) and pushes
 * changed parts of it into a Rhino document. UpdateDocument starts from a set of touched nodes and
 * widens it to the elements and members attached to them. It then adds elements with analysis
 * results whose property id is listed, and any index ranges stored in the user strings of their
 * drawn objects. After that it redraws the affected centre lines and element geometry. A lazily
 * created section catalogue, the document options and the layer exporter are static and shared by
 * every model.
 */
using System;
using System.Collections.Generic;

using ZenviNia.Ifc;
using ZenviNia.SectionCatalogue;
using ZenviNia.Structure.Elements;
using Rhino.DocObjects;

namespace ZenviNia.Structure
{
    public class StructureModel
    {
        /// <summary>
        /// Set in the constructor to the cosine of one degree, about 0.99985.
        /// </summary>
        internal double AngleCosineTolerance;
        internal double LengthTolerance;
        /// <summary>
        /// Five degrees expressed in radians, about 0.0873.
        /// </summary>
        internal double AngleTolerance;
        /// <summary>
        /// Taken from the static counter, so each model constructed in the process gets a different
        /// number.
        /// </summary>
        internal ulong InstanceId;
        internal ScaleFactors Scales;
        internal StructureModelBuilder AnalysisModel;
        internal bool NeedsUpdate;
        internal double ScaleFactor;
        internal StructureAnalysisModel.NormalizedTextMap PrimaryCache;
        internal StructureAnalysisModel.NormalizedTextMap SecondaryCache;

        /// <summary>
        /// Counter behind InstanceId; it grows by one per constructed model and nothing shown
        /// resets it.
        /// </summary>
        private static ulong mNextId = 0;
        internal static StructDocOptions DocOptions = new StructDocOptions();
        internal static StructLayerSetup Exporter = new StructLayerSetup();
        private static StructCatalogueCollection mCatalogueCollection = null;

        /// <summary>
        /// Builds the shared catalogue on first read. After resetCatalogue, a reference obtained
        /// earlier still points to the old collection.
        /// </summary>
        public static StructCatalogueCollection mCatalogue
        {
            get
            {
                if (mCatalogueCollection == null)
                    mCatalogueCollection = new StructCatalogueCollection();
                return mCatalogueCollection;
            }
        }
        public static void resetCatalogue()
        {
            mCatalogueCollection = new StructCatalogueCollection();
        }

        /// <summary>
        /// The builder is reset before collapseTol is stored as its ModelTolerance.
        /// </summary>
        protected StructureModel(double collapseTol)
        {
            AngleCosineTolerance = Math.Cos(1.0 / 180 * Math.PI);
            LengthTolerance = 1E-03;
            AngleTolerance = 5.0 / 180 * Math.PI;
            InstanceId = mNextId;
            mNextId++;
            Scales = new ScaleFactors();
            NeedsUpdate = true;
            ScaleFactor = 1.0;
            PrimaryCache = new StructureAnalysisModel.NormalizedTextMap();
            SecondaryCache = new StructureAnalysisModel.NormalizedTextMap();
            // The `as` cast gives null when this instance is not a StructureAnalysisModel.
            AnalysisModel = new StructureModelBuilder(this as StructureAnalysisModel);
            AnalysisModel.ResetAll(false);
            AnalysisModel.ModelTolerance = collapseTol;
        }

        /// <summary>
        /// Several of the passed lists are extended in place: elementIndices gains attached,
        /// result-bearing and range-linked elements, and lineIndices gains every redrawn line. The
        /// method always returns true.
        /// </summary>
        internal bool UpdateDocument(Rhino.RhinoDoc _RhinoDoc, List<StructNode> nodes, List<int> elementIndices, List<int> nodeIndices, List<int> lineIndices, List<int> areaIndices, List<int> loadIndices, List<int> propertyIds)
        {
            // Watching is suspended so the deletes and additions below are not observed as user
            // edits; it is resumed at the end only if it was on when the call began.
            bool wasEnabled = BranoRia.Instance.eventWatcher.IsWatching();
            BranoRia.Instance.eventWatcher.StopWatching();
            List<int> propIds = new List<int>();
            // A null propertyIds leaves propIds empty, so no element is added because of its
            // property.
            if (propertyIds != null)
            {
                foreach (int item in propertyIds)
                {
                    propIds.Add(item);
                }
            }
            List<int> nodeIds = new List<int>(nodes.Count);
            string text = "";
            int Count = nodes.Count;
            for (int item = 0; item < Count; item++)
                nodeIds.Add(nodes[item].Index);
            // Indices missing from the builder's Nodes give null and are skipped; each attached
            // element or member index is added once.
            for (int item = 0; item < Count; item++)
            {
                var structNode_ = AnalysisModel.Nodes[nodes[item].Index];
                if (structNode_ != null)
                {
                    int num_4 = structNode_.elementIndices.Count;
                    for (int num = 0; num < num_4; num++)
                    {
                        if (!elementIndices.Contains(structNode_.elementIndices[num]))
                            elementIndices.Add(structNode_.elementIndices[num]);
                    }
                    num_4 = structNode_.memberIndices.Count;
                    for (int num = 0; num < num_4; num++)
                    {
                        if (!elementIndices.Contains(structNode_.memberIndices[num]))
                            elementIndices.Add(structNode_.memberIndices[num]);
                    }
                }
            }
            // Last is used as an inclusive upper bound, so the loop runs from 0 to Last.
            Count = AnalysisModel.Elements.Last;
            for (int item = 0; item <= Count; item++)
            {
                var Element = AnalysisModel.Elements[item];
                if (Element != null && Element.hasAnalysisResults() && propIds.Contains(Element.propId) && !elementIndices.Contains(Element.Index))
                    elementIndices.Add(Element.Index);
            }
            // Count is fixed here, so indices appended by the range scan below are not scanned
            // again in this loop, though they are still redrawn later.
            Count = elementIndices.Count;
            if (Count > 0)
            {
                if (!Exporter.LayersInitialised)
                    Exporter.BuildLayers(this, true, false);
                int num_temp = Exporter.ElementLayer.LayerIndex;
                for (int i = 0; i < Count; i++)
                {
                    var StructElem_ = AnalysisModel.Elements[elementIndices[i]];
                    if (StructElem_ != null)
                    {
                        if (DocOptions.DeleteElementObjects)
                        {
                            var guid = StructElem_.Guid;
                            // The object is deleted only when DeleteElementObjects is on and
                            // Layer_Name accepts the element layer index.
                            if (StructElem_.Layer_Name(num_temp))
                            {
                                _RhinoDoc.Objects.Delete(guid, true);
                            }
                        }
                        RhinoObject temp_object = _RhinoDoc.Objects.Find(StructElem_.Guid);
                        if (temp_object != null)
                        {
                            text = temp_object.Attributes.GetUserString(AttributeKeys.UserStringKey);
                            if (text != null)
                            {
                                // The user string is split on every character of the table entry,
                                // so any of them acts as a separator.
                                string[] array_temp = text.Split(StringTable.Get(16533).ToCharArray());
                                if (array_temp.Length >= 3)
                                {
                                    // Parts 1 and 2 are an inclusive index range: parts "a", "4"
                                    // and "6" add elements 4, 5 and 6. Non-numeric parts make
                                    // int.Parse throw.
                                    int BArrayStart_temp = int.Parse(array_temp[1]);
                                    int BArrayEnd_temp = int.Parse(array_temp[2]);
                                    for (int index = BArrayStart_temp; index <= BArrayEnd_temp; index++)
                                    {
                                        if (!elementIndices.Contains(index))
                                            elementIndices.Add(index);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            if (DocOptions.UpdateLines)
            {
                Count = AnalysisModel.Lines.Last;
                if (Count > 0)
                {
                    if (!Exporter.LayersInitialised)
                        Exporter.BuildLayers(this, true, false);
                    // Line scanning starts at index 1, so an entry at index 0 is never redrawn.
                    for (int i = 1; i <= Count; i++)
                    {
                        StructLine structLine = AnalysisModel.Lines[i];
                        if (structLine != null)
                        {
                            // A line is redrawn if it was requested directly or if any of its
                            // nodes is among the touched nodes.
                            if (lineIndices.Contains(i))
                            {
                                structLine.AddCentreLineToDocument();
                                lineIndices.Add(i);
                            }
                            else if (structLine.NodeIds != null)
                            {
                                int num2 = structLine.NodeIds.Length;
                                for (int j = 0; j < num2; j++)
                                {
                                    if (nodeIds.Contains(structLine.NodeIds[j]))
                                    {
                                        structLine.AddCentreLineToDocument();
                                        lineIndices.Add(i);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            if (DocOptions.UpdateElements)
            {
                Count = AnalysisModel.Elements.Last;
                for (int i = 0; i <= Count; i++)
                {
                    var Element = AnalysisModel.Elements[i];
                    if (Element != null && elementIndices.Contains(i))
                        i = Element.Add3DRepresentation(_RhinoDoc);
                }
            }
            if (wasEnabled)
                BranoRia.Instance.eventWatcher.SetWatching(true);
            return true;
        }

        /// <summary>
        /// Each factor starts at 1.0 and stays there unless set.
        /// </summary>
        public class ScaleFactors
        {
            internal double Length
            {
                get { return length; }
                set { length = value; }
            }
            internal double Area
            {
                get { return area; }
                set { area = value; }
            }
            internal double Volume
            {
                get { return volume; }
                set { volume = value; }
            }
            internal double Force
            {
                get { return force; }
                set { force = value; }
            }
            internal double Moment
            {
                get { return moment; }
                set { moment = value; }
            }
            private double length = 1.0;
            private double area = 1.0;
            private double volume = 1.0;
            private double force = 1.0;
            private double moment = 1.0;

            public ScaleFactors()
            { }
        }

        /// <summary>
        /// Materials are keyed by name; profile sets and the element types are keyed by integer.
        /// </summary>
        internal class TypeCache
        {
            internal Dictionary<string, IfcMaterial> MaterialsByName = new Dictionary<string, IfcMaterial>();
            internal Dictionary<int, IfcMaterialProfileSet> MaterialProfileSets = new Dictionary<int, IfcMaterialProfileSet>();
            internal Dictionary<int, IfcSlabType> SlabTypes = new Dictionary<int, IfcSlabType>();
            internal Dictionary<int, IfcWallType> WallTypes = new Dictionary<int, IfcWallType>();
            internal Dictionary<int, IfcColumnType> ColumnTypes = new Dictionary<int, IfcColumnType>();
            internal Dictionary<int, IfcBeamType> BeamTypes = new Dictionary<int, IfcBeamType>();
            internal Dictionary<int, IfcMemberType> MemberTypes = new Dictionary<int, IfcMemberType>();

            public TypeCache()
            { }
        }
    }

    /// <summary>
    /// Has no members; constructing it carries no settings.
    /// </summary>
    public class SolveOptions
    {
        public SolveOptions()
        { }
    }
}

internal class AttributeKeys
{
    public AttributeKeys()
    { }
    /// <summary>
    /// Both keys are read from the string table once, when the class is first used.
    /// </summary>
    internal static string TagKey = StringTable.Get(16611);
    internal static string UserStringKey = StringTable.Get(31890);
    // Key of the user string holding the section definition of a drawn element.
    internal static string SectionDefinitionKey = "SectionDefinition";
}
