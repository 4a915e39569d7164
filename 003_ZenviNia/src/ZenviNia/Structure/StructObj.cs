using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Rhino.DocObjects;

namespace ZenviNia.Structure
{
    /// <summary>
    /// Base of every object of the analysis model: its number in the model's array, name, label,
    /// description, group, colour, the Rhino object that draws it and the model that holds it.
    /// </summary>
    [Serializable()]
    public class StructObj : IStructObj
    {
        /// <summary>
        /// EXTERNAL marks an object that came from outside the model (Grasshopper input).
        /// </summary>
        public enum STATUS { INTERNAL, EXTERNAL }
        /// <summary>
        /// Record keyword kinds; ToString(ElemType) gives the keyword that starts the record.
        /// </summary>
        protected enum ElemType { ELEMENT }
        /// <summary>
        /// Separator of the fields of one record.
        /// </summary>
        protected const char chsep = '\t';
        /// <summary>
        /// User string key that marks a Rhino object as drawn by this plug-in.
        /// </summary>
        internal static string ObjectTypeKey = "ObjectType";

        /// <summary>
        /// Attributes given to new objects: lowest id to number from, name, group, colour and the
        /// dummy flag.
        /// </summary>
        public class StructAtts
        {
            public int mLowID = 1;
            public string Name = "";
            public int mGroup;
            public Color mColour = Color.Empty;
            public bool mDummy;
            public StructAtts() { }
            public StructAtts(StructAtts atts) : this(atts.mLowID, atts.Name, atts.mGroup, atts.mColour, atts.mDummy) { }
            public StructAtts(int lowID, string name, int group, Color colour, bool dummy)
            {
                mLowID = lowID;
                Name = name;
                mGroup = group;
                mColour = colour;
                mDummy = dummy;
            }
        }

        public int Index { get; set; }
        public string Name { get; set; } = "";
        internal string mLabel = "";
        internal string mDescription = "";
        internal int mGroup;
        internal bool mDummy;
        internal bool mReferByName;
        internal Color mColour = Color.Empty;
        public Guid Guid { get; set; } = Guid.NewGuid();
        internal StructureAnalysisModel Host;
        public STATUS Status { get; set; } = STATUS.INTERNAL;

        public StructObj() { }
        public StructObj(int id) { Index = id; }
        public StructObj(int id, string name) : this(id) { Name = name; }
        /// <summary>
        /// Copies every field; the copy keeps the same Rhino object id and model.
        /// </summary>
        public StructObj(StructObj o)
        {
            Index = o.Index;
            Name = o.Name;
            mLabel = o.mLabel;
            mDescription = o.mDescription;
            mGroup = o.mGroup;
            mDummy = o.mDummy;
            mReferByName = o.mReferByName;
            mColour = o.mColour;
            Guid = o.Guid;
            Host = o.Host;
            Status = o.Status;
        }

        /// <summary>
        /// Splits one text record into its fields: tab separated when the record holds a tab,
        /// comma separated when it holds a comma, otherwise separated by white space. Fields are
        /// trimmed; a null or blank record gives null.
        /// </summary>
        internal static List<string> getFields(string str)
        {
            if (string.IsNullOrWhiteSpace(str))
                return null;
            str = str.Trim();
            string[] parts;
            if (str.IndexOf(chsep) >= 0)
                parts = str.Split(chsep);
            else if (str.IndexOf(',') >= 0)
                parts = str.Split(',');
            else
                parts = str.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            List<string> fields = new List<string>(parts.Length);
            foreach (string p in parts)
                fields.Add(p.Trim());
            return fields;
        }

        /// <summary>
        /// Reads the fields common to all records: keyword, number, then an optional name.
        /// </summary>
        internal static StructObj Parse(string str)
        {
            List<string> fields = getFields(str);
            if (fields == null || fields.Count < 2)
                return null;
            StructObj obj = new StructObj();
            obj.initFromFields(fields);
            return obj;
        }

        protected virtual void initFromFields(List<string> fields)
        {
            Index = int.Parse(fields[1]);
            if (fields.Count > 2)
                Name = fields[2];
        }

        protected static string ToString(ElemType type) { return type.ToString(); }

        public override string ToString() { return genName(); }

        /// <summary>
        /// The name, or else the prefix and the number, e.g. "Beam-12".
        /// </summary>
        public virtual string genName()
        {
            if (!string.IsNullOrEmpty(Name))
                return Name;
            return genNamePref() + "-" + Index.ToString();
        }

        /// <summary>
        /// The name with the number padded to digits + 1 places, so names sort in number order.
        /// </summary>
        protected virtual string genName(int digits)
        {
            return genNamePref() + "_n_" + Index.ToString().PadLeft(digits + 1, '0') + (string.IsNullOrEmpty(Name) ? "" : " " + Name);
        }

        public virtual string genNamePref() { return GetType().Name; }

        /// <summary>
        /// Stores the object's record under the element user string key, so the object can be read
        /// back from the drawing.
        /// </summary>
        internal void setUserStrings(ObjectAttributes attr)
        {
            attr.SetUserString(StructureAnalysisModel.ElementUserStringKey, ToString());
        }

        /// <summary>
        /// Removes the drawn Rhino object, if any. With removeHigher the object also leaves the
        /// model's arrays through the overriding classes.
        /// </summary>
        public virtual bool deleteObj(bool removeHigher) { return deleteObj(); }
        public virtual bool deleteObj()
        {
            Rhino.RhinoDoc doc = Rhino.RhinoDoc.ActiveDoc;
            if (doc == null || Guid == Guid.Empty)
                return false;
            return doc.Objects.Delete(Guid, true);
        }

        /// <summary>
        /// Writes the object's commands to an analysis script and returns the name it was written
        /// under; the base writes nothing.
        /// </summary>
        internal virtual string write(TextWriter tw, double scale, int groupID) { return genName(); }
    }
}
