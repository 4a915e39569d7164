// Plain stand-in for the Grasshopper host (GH_IO): archives of named, indexed chunks and items kept in memory, saved as XML.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using GH_IO.Types;

namespace GH_IO.Types
{
    public class GH_Item
    {
        internal GH_Item(string name, object value) { Name = name; Value = value; }
        public string Name { get; }
        internal object Value { get; }
        public string _string => Convert.ToString(Value, CultureInfo.InvariantCulture);
        public int _int32 => Convert.ToInt32(Value, CultureInfo.InvariantCulture);
    }
}

namespace GH_IO.Serialization
{
    public interface GH_IChunk
    {
        string Name { get; }
        List<GH_Item> Items { get; }
        int ChunkCount { get; }
    }

    public interface GH_IReader : GH_IChunk
    {
        List<GH_IReader> Chunks { get; }
        bool ChunkExists(string name);
        GH_IReader FindChunk(string name);
        GH_IReader FindChunk(string name, int index);
        bool ItemExists(string name);
        int GetInt32(string name);
        string GetString(string name);
        bool TryGetBoolean(string name, ref bool value);
        bool TryGetInt32(string name, ref int value);
    }

    public interface GH_IWriter : GH_IChunk
    {
        GH_IWriterChunk CreateChunk(string name);
        GH_IWriterChunk CreateChunk(string name, int index);
        void SetBoolean(string name, bool value);
        void SetInt32(string name, int value);
        void SetString(string name, string value);
    }

    public interface GH_IWriterChunk : GH_IWriter { }

    public class GH_Chunk : GH_IReader, GH_IWriterChunk
    {
        internal GH_Chunk(string name, int index) { Name = name; Index = index; }
        public string Name { get; }
        internal int Index { get; }
        public List<GH_Item> Items { get; } = new List<GH_Item>();
        public List<GH_IReader> Chunks { get; } = new List<GH_IReader>();
        public int ItemCount => Items.Count;
        public int ChunkCount => Chunks.Count;

        public GH_IWriterChunk CreateChunk(string name) => CreateChunk(name, -1);
        public GH_IWriterChunk CreateChunk(string name, int index)
        {
            GH_Chunk chunk = new GH_Chunk(name, index);
            Chunks.Add(chunk);
            return chunk;
        }
        public bool ChunkExists(string name) => FindChunk(name) != null;
        public GH_IReader FindChunk(string name) => Chunks.FirstOrDefault(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));
        public GH_IReader FindChunk(string name, int index) => Chunks.FirstOrDefault(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase) && ((GH_Chunk)c).Index == index);
        public bool RemoveChunk(string name) => RemoveChunk(FindChunk(name));
        public bool RemoveChunk(GH_IChunk chunk) => chunk is GH_IReader reader && Chunks.Remove(reader);

        public bool ItemExists(string name) => Find(name) != null;
        public int GetInt32(string name) => Item(name)._int32;
        public string GetString(string name) => Item(name)._string;
        public bool TryGetBoolean(string name, ref bool value)
        {
            if (!(Find(name)?.Value is bool found))
                return false;
            value = found;
            return true;
        }
        public bool TryGetInt32(string name, ref int value)
        {
            if (!(Find(name)?.Value is int found))
                return false;
            value = found;
            return true;
        }
        public void SetBoolean(string name, bool value) => Set(name, value);
        public void SetInt32(string name, int value) => Set(name, value);
        public void SetString(string name, string value) => Set(name, value);

        private GH_Item Find(string name) => Items.FirstOrDefault(i => string.Equals(i.Name, name, StringComparison.OrdinalIgnoreCase));
        private GH_Item Item(string name) => Find(name) ?? throw new KeyNotFoundException("Item " + name + " not found in chunk " + Name);
        private void Set(string name, object value)
        {
            Items.RemoveAll(i => string.Equals(i.Name, name, StringComparison.OrdinalIgnoreCase));
            Items.Add(new GH_Item(name, value));
        }
    }

    public class GH_Archive
    {
        public GH_Chunk GetRootNode { get; private set; } = new GH_Chunk("Archive", -1);

        public bool WriteToFile(string path, bool overwrite, bool createBackup)
        {
            if (File.Exists(path))
            {
                if (!overwrite)
                    return false;
                if (createBackup)
                    File.Copy(path, path + ".bak", true);
            }
            new XDocument(ToXml(GetRootNode)).Save(path);
            return true;
        }
        public bool ReadFromFile(string path)
        {
            try
            {
                GetRootNode = FromXml(XDocument.Load(path).Root);
                return true;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is System.Xml.XmlException || e is FormatException)
            {
                return false;
            }
        }

        /// <summary>
        /// Writes this stub's own chunk and item XML, not the Grasshopper archive schema, so files
        /// saved here cannot be opened by Grasshopper and Grasshopper files cannot be read by
        /// ReadFromFile.
        /// </summary>
        private static XElement ToXml(GH_Chunk chunk)
        {
            XElement element = new XElement("chunk", new XAttribute("name", chunk.Name), new XAttribute("index", chunk.Index));
            foreach (GH_Item item in chunk.Items)
                element.Add(new XElement("item", new XAttribute("name", item.Name), new XAttribute("type", item.Value is bool ? "bool" : item.Value is int ? "int" : "string"), item._string));
            foreach (GH_IReader child in chunk.Chunks)
                element.Add(ToXml((GH_Chunk)child));
            return element;
        }
        private static GH_Chunk FromXml(XElement element)
        {
            GH_Chunk chunk = new GH_Chunk((string)element.Attribute("name"), (int)element.Attribute("index"));
            foreach (XElement item in element.Elements("item"))
            {
                string name = (string)item.Attribute("name");
                switch ((string)item.Attribute("type"))
                {
                    case "bool": chunk.SetBoolean(name, bool.Parse(item.Value)); break;
                    case "int": chunk.SetInt32(name, int.Parse(item.Value, CultureInfo.InvariantCulture)); break;
                    default: chunk.SetString(name, item.Value); break;
                }
            }
            foreach (XElement child in element.Elements("chunk"))
                chunk.Chunks.Add(FromXml(child));
            return chunk;
        }
    }
}
