/*
 * Wraps an enum value as Grasshopper data and saves it by name. The chunk and its single string
 * entry are both keyed by the enum type's name, and Read turns the stored text back into a value
 * with Enum.Parse.
 */
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Rhino.DocObjects;
using System;
using System.Data;
using System.Drawing.Drawing2D;
using Grasshopper.GUI;
using GH_IO.Serialization;

namespace ZenviNia.GH
{
    public abstract class GH_SSIEnum<T> : Grasshopper.Kernel.Types.GH_Goo<T>
    {
        protected string mName = "GH_SSIEnum";
        public GH_SSIEnum(T t) : base(t)
        {
            // The key comes from the enum type's name, so renaming that type changes which chunk
            // Read looks for.
            mName = typeof(T).Name;
        }
        public override string ToString()
        {
            return Value.ToString();
        }
        public override IGH_Goo Duplicate()
        {
            return this;
        }
        public override bool IsValid => true;
        public override string TypeDescription => mName;
        public override string TypeName => mName;
        public override bool Read(GH_IReader reader)
        {
            GH_IReader chunk = reader.FindChunk(mName);
            try
            {
                // A missing chunk, or text that is not a member name of T, leaves Value as it was;
                // Read returns true either way.
                if (chunk != null)
                    Value = (T)Enum.Parse(typeof(T), chunk.GetString(mName));
            }
            catch (Exception) { }
            return true;
        }
        public override bool Write(GH_IWriter writer)
        {
            GH_IWriterChunk chunk = writer.CreateChunk(mName);
            chunk.SetString(mName, Value.ToString());
            return true;
        }
    }
}
