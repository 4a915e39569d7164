/*
 * Wraps the structural model's materials, area property types, lists, loads and node support
 * settings as Grasshopper goo values so they can pass between components. Most wrappers hold a
 * model object and report a fixed type name and description, and every wrapper reports itself
 * valid. Three of them save their value as a single string in a named chunk. Write stores the
 * value's text, and Read turns that text back through the type's own Parse method, so a round trip
 * works only if ToString gives text that Parse accepts. GH_List also pushes its list into the
 * active model when setList is called.
 */
using System;
using System.Drawing;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino;
using ZenviNia.Structure.Props;
using ZenviNia.Structure;

namespace ZenviNia.GH.Structure
{
    /// <summary>
    /// Wraps a StructMaterial; a new instance starts with the material's Default value rather than
    /// null.
    /// </summary>
    public class GH_StructMaterial : GH_Goo<ZenviNia.Structure.StructMaterial>
    {
        public GH_StructMaterial()
        {
            this.Value = ZenviNia.Structure.StructMaterial.Default();
        }
        internal GH_StructMaterial(ZenviNia.Structure.StructMaterial a) : base(a) { }
        internal GH_StructMaterial(GH_StructMaterial a) : base(a) { }
        /// <summary>
        /// Returns null instead of throwing when StructMaterial.Parse rejects the text, so callers
        /// get no exception from a bad string.
        /// </summary>
        internal ZenviNia.Structure.StructMaterial Parse(string str)
        {
            try { return ZenviNia.Structure.StructMaterial.Parse(str); } catch (Exception) { }
            return null;
        }
        public override string ToString()
        { return Value.ToString(); }
        public override IGH_Goo Duplicate() { return new GH_StructMaterial(this); }
        public override bool IsValid
        {
            get { return true; }
        }
        public override string TypeDescription
        { get { return "Structural Material"; } }
        public override string TypeName
        { get { return "StructMaterial"; } }
        /// <summary>
        /// Looks for the Structural chunk that Write creates and rebuilds the value from its
        /// Material string. It returns false only when the chunk is absent, and returns true even
        /// if Parse yields null.
        /// </summary>
        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            GH_IO.Serialization.GH_IReader chunk = reader.FindChunk("Structural");
            if (chunk != null)
            {
                string name = chunk.GetString("Material");
                Value = Parse(name);
                return true;
            }
            return false;
        }
        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            // The chunk name and key must match those Read looks up; the stored text is whatever
            // the wrapped material's ToString gives.
            GH_IO.Serialization.GH_IWriter child = writer.CreateChunk("Structural");
            child.SetString("Material", ToString());
            return true;
        }
    }
    /// <summary>
    /// Wraps a StructMaterialFabric; a new instance starts with a freshly constructed fabric
    /// material.
    /// </summary>
    public class GH_StructFabricMaterial : GH_Goo<ZenviNia.Structure.StructMaterialFabric> {
        public GH_StructFabricMaterial()
        {
            this.Value = new ZenviNia.Structure.StructMaterialFabric();
        }
        internal GH_StructFabricMaterial(ZenviNia.Structure.StructMaterialFabric a) : base(a) { }
        public override string TypeDescription
        { get { return "Structural Fabric Material"; } }
        public override string TypeName
        { get { return "GH_StructFabricMaterial"; } }
        internal GH_StructFabricMaterial(GH_StructFabricMaterial a) : base(a) { }
        internal ZenviNia.Structure.StructMaterialFabric Parse(string str)
        {
            return null;
        }
        public override string ToString()
        { return Value.ToString(); }
        public override IGH_Goo Duplicate() { return new GH_StructFabricMaterial(this); }
        public override bool IsValid
        {
            get { return true; }
        }
        /// <summary>
        /// Returns false without looking for any chunk, matching Write, which adds nothing to the
        /// writer.
        /// </summary>
        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            return false;
        }
        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            return true;
        }
    }
    /// <summary>
    /// Wraps a 2D property type enum value; a new instance starts at SHELL.
    /// </summary>
    public class GH_AreaPropType : GH_Goo<ZenviNia.Structure.Props.Struct2DProp.PROP2DTYPE>
    {
        public GH_AreaPropType()
        {
            this.Value = ZenviNia.Structure.Props.Struct2DProp.PROP2DTYPE.SHELL;
        }
        internal GH_AreaPropType(ZenviNia.Structure.Props.Struct2DProp.PROP2DTYPE a) : base(a) { }
        internal GH_AreaPropType(GH_AreaPropType a) : base(a.Value) { }
        /// <summary>
        /// Enum.Parse matches member names case-sensitively and also accepts numeric text. Any text
        /// it rejects falls back to SHELL, so this method never throws; for example, an unknown
        /// name such as "xyz" yields SHELL.
        /// </summary>
        internal ZenviNia.Structure.Props.Struct2DProp.PROP2DTYPE Parse(string str)
        {
            try
            {
                return (ZenviNia.Structure.Props.Struct2DProp.PROP2DTYPE)Enum.Parse(typeof(ZenviNia.Structure.Props.Struct2DProp.PROP2DTYPE), str);
            }
            catch (Exception) { }
            return ZenviNia.Structure.Props.Struct2DProp.PROP2DTYPE.SHELL;
        }
        public override string ToString()
        { return Value.ToString(); }
        public override IGH_Goo Duplicate() { return new GH_AreaPropType(this); }
        public override bool IsValid
        {
            get { return true; }
        }
        public override string TypeDescription
        { get { return "AreaPropType"; } }
        public override string TypeName
        { get { return "GH_AreaPropType"; } }
        /// <summary>
        /// Reads the Prop key from a chunk with the same Structural name the material wrapper uses.
        /// Because Parse never fails, a present chunk always yields an enum value.
        /// </summary>
        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            GH_IO.Serialization.GH_IReader chunk = reader.FindChunk("Structural");
            if (chunk != null)
            {
                string name = chunk.GetString("Prop");
                Value = Parse(name);
                return true;
            }
            return false;
        }
        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            // Writes the enum's text form, which Enum.Parse in Read turns back into the same
            // value.
            GH_IO.Serialization.GH_IWriter child = writer.CreateChunk("Structural");
            child.SetString("Prop", ToString());
            return true;
        }
    }
    /// <summary>
    /// Wraps a structure list; the list type given at construction decides which model objects
    /// setList collects.
    /// </summary>
    public class GH_List : GH_StructObj
    {
        public GH_List() : base() { }
        internal GH_List(ZenviNia.Structure.StructLists.StructList a) : base(a) { }
        /// <summary>
        /// Only the type constructor sets this field; the other constructors leave it at the enum's
        /// default value, which setList then uses.
        /// </summary>
        private ZenviNia.Structure.StructLists.StructListType mType;
        internal GH_List(ZenviNia.Structure.StructLists.StructListType type) : base(new ZenviNia.Structure.StructLists.StructList()) { mType = type; }
        /// <summary>
        /// Names the list and fills it from the active model with the objects of the given numbers:
        /// faces for an AREA list, lines otherwise. The list then joins the model's lists.
        /// </summary>
        internal void setList(string name, int group, System.Collections.Generic.List<int> ids, Color colour)
        {
            // Value comes from the base class and must hold a StructList, or this cast throws.
            ZenviNia.Structure.StructLists.StructList list = (ZenviNia.Structure.StructLists.StructList)Value;
            StructureModelBuilder model = ggGHUtil.ActiveModel.AnalysisModel;
            list.Name = name;
            list.mGroup = group;
            list.mColour = colour;
            // The ids index the builder's Areas for an AREA list and its Lines otherwise. Only
            // area entries that are AnalysisFace objects reach Loads, and only non-null lines
            // reach Members.
            foreach (int id in ids)
            {
                if (mType == ZenviNia.Structure.StructLists.StructListType.AREA)
                {
                    if (model.Areas[id] is AnalysisFace face)
                        list.Loads.Add(face);
                }
                else if (model.Lines[id] != null)
                    list.Members.Add(model.Lines[id]);
            }
            // The index is set before AddList so the list already carries it when it is added to
            // the model.
            list.Index = model.Lists.NextFreeId(1);
            model.AddList(list);
        }
        public override string ToString()
        {
            return Value==null? "" : Value.ToString();
        }
        /// <summary>
        /// Returns this same instance rather than a new wrapper, so every duplicate shares one list
        /// object, and later setList changes show in all of them.
        /// </summary>
        public override Grasshopper.Kernel.Types.IGH_Goo Duplicate() { return this; }
        public override bool IsValid { get { return true; } }
        public override string TypeDescription{get { return "A Load Group"; } }
        public override string TypeName { get { return "GH_List"; } }
    }
    /// <summary>
    /// Wraps a StructLoad; the parameterless constructor leaves Value null, which ToString turns
    /// into an empty string.
    /// </summary>
    public class GH_StructLoad : GH_Goo<ZenviNia.Structure.StructLoads.StructLoad>
    {
        public GH_StructLoad() { }
        public GH_StructLoad(ZenviNia.Structure.StructLoads.StructLoad pl) : base(pl) { }
        public GH_StructLoad(GH_StructLoad pl) : base(pl.Value) { }
        public GH_StructLoad DuplicatePointLoad() { return new GH_StructLoad(this); }
        /// <summary>
        /// Duplicate delegates to DuplicatePointLoad, which builds a new wrapper from this one's
        /// Value.
        /// </summary>
        public override IGH_Goo Duplicate() { return DuplicatePointLoad(); }
        public override bool IsValid { get { return true; } }
        public override string ToString()
        {
            return Value == null ? "" : Value.ToString();
        }
        public override string TypeDescription
        { get { return "Base Class for Distributed and Point Load Case"; } }
        public override string TypeName
        { get { return "GH_StructLoad"; } }
    }
    public class GH_DistLoad : GH_Goo<ZenviNia.Structure.StructLoads.IStructDistributedLoad>
    {
        public GH_DistLoad() { }
        public GH_DistLoad(ZenviNia.Structure.StructLoads.IStructDistributedLoad pl) : base(pl) { }
        /// <summary>
        /// Passes the other wrapper's Value on, so both wrappers refer to the same load object.
        /// </summary>
        public GH_DistLoad(GH_DistLoad pl) : base(pl.Value) { }
        public GH_DistLoad DuplicatePointLoad() { return new GH_DistLoad(this); }
        public override IGH_Goo Duplicate() { return DuplicatePointLoad(); }
        public override bool IsValid { get { return true; } }
        public override string ToString()
        {
            return Value == null ? "" : Value.ToString();
        }
        public override string TypeDescription
        { get { return "Distribuated Load Case"; } }
        public override string TypeName
        { get { return "GH_DistLoad"; } }
    }
    /// <summary>
    /// Has no parameterless constructor, so it is always made around a given point load, which may
    /// still be null, as ToString allows.
    /// </summary>
    public class GH_LoadPoint : GH_Goo<ZenviNia.Structure.StructLoads.IStructPointLoad>
    {
        public GH_LoadPoint(ZenviNia.Structure.StructLoads.IStructPointLoad pl) { this.Value = pl; }
        public GH_LoadPoint(GH_LoadPoint pl) { this.Value = pl.Value; }
        public GH_LoadPoint DuplicatePointLoad() { return new GH_LoadPoint(this); }
        public override IGH_Goo Duplicate() { return DuplicatePointLoad(); }
        public override bool IsValid { get { return true; } }
        public override string ToString()
        {
            return Value == null ? "" : Value.ToString();
        }
        public override string TypeDescription
        { get { return "Point Load Case"; } }
        public override string TypeName
        { get { return "GH_LoadPoint"; } }
    }
    /// <summary>
    /// Like the point-load wrapper, this has no parameterless constructor and tolerates a null face
    /// load in ToString.
    /// </summary>
    public class GH_LoadFace: GH_Goo<ZenviNia.Structure.StructLoads.StructLoad2DFace>
    {
        public GH_LoadFace(ZenviNia.Structure.StructLoads.StructLoad2DFace l) { Value = l; }
        public GH_LoadFace(GH_LoadFace pl) { this.Value = pl.Value; }
        public GH_LoadFace DuplicateFaceLoad() { return new GH_LoadFace(this); }
        public override IGH_Goo Duplicate() { return DuplicateFaceLoad(); }
        public override bool IsValid { get { return true; } }
        public override string ToString()
        {
            return Value == null ? "" : Value.ToString();
        }
        public override string TypeDescription
        { get { return "FaceLoad Case"; } }
        public override string TypeName
        { get { return "GH_LoadFace"; } }
    }
    /// <summary>
    /// Wraps a node restraint, saved as its ToString text and rebuilt through Parse.
    /// </summary>
    public class GH_NodeRestraint : GH_Goo<StructNodeRestraint>
    {
        public GH_NodeRestraint()
        {
            this.Value = new StructNodeRestraint();
        }
        internal GH_NodeRestraint(StructNodeRestraint a) : base(a) { }
        internal GH_NodeRestraint(GH_NodeRestraint a) : base(a) { }
        public GH_NodeRestraint DuplicateNodeRestraint() { return new GH_NodeRestraint(this); }
        /// <summary>
        /// Positions 0 to 5 map to X, Y, Z, XX, YY and ZZ. A position holding 'R' sets that flag,
        /// and any other character leaves it false, so "RRR---" sets X, Y and Z only. Text of any
        /// other length gives a default restraint, and str must not be null.
        /// </summary>
        internal StructNodeRestraint Parse(string str)
        {
            if (str.Length != 6)
                return new StructNodeRestraint();
            StructNodeRestraint restraint = new StructNodeRestraint();
            if (str[0] == 'R')
                restraint.X = true;
            if (str[1] == 'R')
                restraint.Y = true;
            if (str[2] == 'R')
                restraint.Z = true;
            if (str[3] == 'R')
                restraint.XX = true;
            if (str[4] == 'R')
                restraint.YY = true;
            if (str[5] == 'R')
                restraint.ZZ = true;
            return restraint;
        }
        public override string ToString()
        { return Value.ToString(); }
        public override IGH_Goo Duplicate() { return DuplicateNodeRestraint(); }
        public override bool IsValid { get { return true; } }
        public override string TypeDescription { get { return "Node Restraint"; } }
        public override string TypeName { get { return "StructNodeRestraint"; } }
        /// <summary>
        /// Uses its own chunk name, StructNodeRestraint, and the key Type; returns false only when
        /// that chunk is missing.
        /// </summary>
        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            GH_IO.Serialization.GH_IReader chunk = reader.FindChunk("StructNodeRestraint");
            if (chunk != null)
            {
                string name = chunk.GetString("Type");
                Value = Parse(name);
                return true;
            }
            return false;
        }
        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            // Stores ToString's text. Read gets the flags back only if that text is the
            // six-character form Parse expects; otherwise it gets a default restraint.
            GH_IO.Serialization.GH_IWriter chld = writer.CreateChunk("StructNodeRestraint");
            chld.SetString("Type", ToString());
            return true;
        }
    }
    /// <summary>
    /// Wraps a spring stiffness setting for a node; a new instance holds a freshly constructed
    /// StructPropSpring.
    /// </summary>
    public class GH_NodeSpringSupport : GH_Goo<StructPropSpring>
    {
        public GH_NodeSpringSupport()
        {
            this.Value = new StructPropSpring();
        }
        public GH_NodeSpringSupport(StructPropSpring spring) : base(spring) { }
        public GH_NodeSpringSupport(GH_NodeSpringSupport other) : base(other) { }
        /// <summary>
        /// Joins the first six mStiffness entries with commas after a StiffX= prefix, so
        /// stiffnesses 1 to 6 give StiffX=1,2,3,4,5,6. The array needs at least six entries.
        /// </summary>
        public override string ToString()
        { return "StiffX=" + Value.mStiffness[0].ToString() + "," + Value.mStiffness[1].ToString() + "," + Value.mStiffness[2].ToString()
                + "," + Value.mStiffness[3].ToString() + "," + Value.mStiffness[4].ToString() + "," + Value.mStiffness[5].ToString(); }
        public GH_NodeSpringSupport DuplicateNodeSupport() { return new GH_NodeSpringSupport(this); }
        public override bool IsValid
        {
            get { return true; }
        }
        public override IGH_Goo Duplicate() { return DuplicateNodeSupport(); }
        public override string TypeDescription
        { get { return "Spring Support Setting for Node"; } }
        public override string TypeName
        { get { return "StructPropSpring"; } }

    }
    public class GH_NodeSupport : GH_Goo<StructNodeSupport>
    {
        public GH_NodeSupport()
        {
            this.Value = new StructNodeSupport();
        }
        public GH_NodeSupport(StructNodeSupport support) : base(support) { }
        public GH_NodeSupport(GH_NodeSupport other) : base(other) { }
        /// <summary>
        /// Lists the X, Y, Z, XX, YY and ZZ values in that order after an X= prefix.
        /// </summary>
        public override string ToString()
        { return "X=" + Value.X.ToString() + "," + Value.Y.ToString() + "," + Value.Z.ToString() + "," + Value.XX.ToString() + "," + Value.YY.ToString() + "," + Value.ZZ.ToString(); }
        public GH_NodeSupport DuplicateNodeSupport() { return new GH_NodeSupport(this); }
        public override bool IsValid
        {
            get { return true; }
        }
        public override IGH_Goo Duplicate() { return DuplicateNodeSupport(); }
        public override string TypeDescription
        { get { return "Node Support Settings"; } }
        public override string TypeName
        { get { return "StructNodeSupport"; } }

    }
    /// <summary>
    /// Wraps node creation attributes; a new instance holds a freshly constructed
    /// StructNodeAttributes.
    /// </summary>
    public class GH_NodeAtts : GH_Goo<StructNodeAttributes>
    {
        public GH_NodeAtts()
        {
            this.Value = new StructNodeAttributes();
        }
        
        public GH_NodeAtts(GH_NodeAtts na) : base(na) { }
        public GH_NodeAtts(StructNodeAttributes na): base(na) { }
        public override string ToString()
        { return "NodeAttributes";}
        public GH_NodeAtts DuplicateNodeAtts() { return new GH_NodeAtts(this); }
        public override IGH_Goo Duplicate() { return DuplicateNodeAtts(); }
        public override bool IsValid
        {
            get { return true; }
        }
        public override string TypeDescription{ get { return "Attributs for creating a Structural Node"; }    }
        public override string TypeName { get { return "StructNodeAttributes"; } }

        /// <summary>
        /// Reports success without reading anything, and Write stores nothing, so a reloaded
        /// instance keeps only what its constructor set.
        /// </summary>
        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            return true; 
        }
        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            return true;
        }

    }
}
