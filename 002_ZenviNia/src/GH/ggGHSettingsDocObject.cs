/*
 * A hidden document object that keeps bake options (PlaceInClipboard and NewFile) inside a
 * Grasshopper document, paired with attributes that draw nothing and cannot be picked. Static
 * helpers find, create or remove the object in a document. When there is no document yet,
 * pendingSettings holds an instance, and FinishOpeningDoc later moves it into the opened document
 * if that document has none. Write and Read keep the two flags in a "Settings" chunk and then
 * defer to the base class.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;

using Grasshopper.Kernel;
using Grasshopper.GUI.Canvas;

using Grasshopper.Kernel.Attributes;
using GH_IO.Serialization;

using ZenviNia.Structure;

namespace ZenviNia.GH
{
    /// <summary>
    /// Turns off grips, message balloons, picking, tooltips and menus, so users cannot select or
    /// interact with the settings object on the canvas.
    /// </summary>
    public sealed class ggGHSettingsAttributes : GH_Attributes<ggGHSettingsDocObject>
    {
        public ggGHSettingsAttributes(ggGHSettingsDocObject owner) : base(owner) { }

        public override bool AllowMessageBalloon { get { return false; } }
        public override bool HasInputGrip { get { return false; } }
        public override bool HasOutputGrip { get { return false; } }

        [Obsolete ("V4")]
        public override bool Selected { get { return false; } set { } }

        public override PointF Pivot
        {
            get { return new PointF(-50,-50); }
            set { }
        }
        /// <summary>
        /// A zero-size rectangle at the fixed pivot, so the object takes up no canvas area, and the
        /// setters ignore attempts to move it.
        /// </summary>
        public override RectangleF Bounds { get { return new RectangleF(Pivot, SizeF.Empty); } set { } }

        public override bool IsPickRegion(PointF point) { return false; }
        public override bool IsPickRegion(RectangleF box, GH_PickBox method) { return false; }
        public override bool IsTooltipRegion(PointF point) { return false; }
        public override bool IsMenuRegion(PointF point) { return false; }

        protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel) { } // don't render shit
    }
    public sealed class ggGHSettingsDocObject : GH_DocumentObject
    {
        /// <summary>
        /// Shared across all documents. It is set when FindSettings runs without a document and
        /// cleared by FinishOpeningDoc.
        /// </summary>
        static internal ggGHSettingsDocObject pendingSettings;
        
        public ZenviNia.Structure.StructureAnalysisModel.BakeOptions BakeOptions = new ZenviNia.Structure.StructureAnalysisModel.BakeOptions();

        public ggGHSettingsDocObject() : base("ggGHSettngs", "ggGHSettngs", "ggGHSettngs", string.Empty, string.Empty) { }

        public override void CreateAttributes() { m_attributes = new ggGHSettingsAttributes(this); }

        public override Guid ComponentGuid { get { return new Guid("{F6C2DA37-0770-4d19-87FF-70E7F318016E}"); } }

        public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }

        public override bool Obsolete { get { return true; } }

        public static ggGHSettingsDocObject FindSettings(GH_Document doc)
        {
            // The pending instance is checked first, so while it is set every document, including
            // one that already has its own settings, gets that same object.
            if (pendingSettings != null)
                return pendingSettings;
            if (doc == null)
                return pendingSettings = new ggGHSettingsDocObject();

            // Returns the first settings object in the document, or null when there is none; a
            // null result is what makes EnsureSettings create one.
            foreach (IGH_DocumentObject docObject in doc.Objects)
            {
                ggGHSettingsDocObject docObj = docObject as ggGHSettingsDocObject;
                if (docObj != null)
                    return docObj;
            }

            return null;
        }
        public static ggGHSettingsDocObject EnsureSettings(GH_DocumentObject docObject)
        {
            return EnsureSettings(docObject.OnPingDocument());
        }
        public static ggGHSettingsDocObject EnsureSettings(GH_Document doc)
        {
            ggGHSettingsDocObject settings = FindSettings(doc);
            // With a null document and no pending instance, FindSettings has already created the
            // pending object, so the AddObject call below is only reached with a real document.
            if (settings == null)
            {
                settings = new ggGHSettingsDocObject();
                doc.AddObject(settings, false, int.MaxValue);
            }
            return settings;
        }
        public static void RemoveSettings(GH_Document doc)
        {
            // Takes a snapshot before removing, so the loop never enumerates the collection it is
            // changing.
            IGH_DocumentObject[] docObjects = doc.Objects.ToArray();
            foreach (IGH_DocumentObject docObject in docObjects)
            {
                if (docObject is ggGHSettingsDocObject)
                    doc.RemoveObject(docObject, false);
            }
        }
        public static void FinishOpeningDoc(GH_Document doc)
        {
            ggGHSettingsDocObject obj = pendingSettings;
            if (obj == null)
                return;
            // Clearing the field before the lookup matters: otherwise FindSettings would return
            // the pending object itself and the document would never be searched.
            pendingSettings = null;
            if (FindSettings(doc) == null)
                doc.AddObject(obj, false, int.MaxValue);
        }
        /// <summary>
        /// The flags go into their own chunk before the base writes the rest of the object.
        /// </summary>
        public override bool Write(GH_IWriter writer)
        {
            GH_IWriter chunk = writer.CreateChunk("Settings");
            chunk.SetBoolean("PlaceInClipboard", BakeOptions.PlaceInClipboard);
            chunk.SetBoolean("NewFile", BakeOptions.NewFile);
            return base.Write(writer);
        }
        public override bool Read(GH_IReader reader)
        {
            // A missing chunk or key leaves the current value in place. newValue is reused, but
            // each assignment is guarded by its own TryGetBoolean result.
            GH_IReader chunk = reader.FindChunk("Settings");
            if (chunk != null)
            {
                bool newValue = false;
                if (chunk.TryGetBoolean("PlaceInClipboard", ref newValue))
                    BakeOptions.PlaceInClipboard = newValue;
                if (chunk.TryGetBoolean("NewFile", ref newValue))
                    BakeOptions.NewFile = newValue;
            }
            return base.Read(reader);
        }
    }
}
