// Plain stand-in for the RhinoCommon host (the CAD program is not rebuilt): file options, document archives as a stream of
// chunks, and the .3dm file, which cannot be read here (File3dm.Read returns null: there is no .3dm reader).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Rhino.FileIO
{
  public class FileReadOptions
  {
    public FileReadOptions() { }
  }

  public class FileWriteOptions
  {
    public FileWriteOptions() { }
    public int FileVersion { get; set; } = 8;
    public bool WriteSelectedObjectsOnly { get; set; }
  }

  public class BinaryArchiveWriter
  {
    readonly BinaryWriter writer;
    public BinaryArchiveWriter(Stream stream) { writer = new BinaryWriter(stream, Encoding.UTF8, true); }
    public void Write3dmChunkVersion(int major, int minor) { writer.Write(major); writer.Write(minor); writer.Flush(); }
    public void WriteString(string value) { writer.Write(value ?? ""); writer.Flush(); }
  }

  public class BinaryArchiveReader
  {
    readonly BinaryReader reader;
    public BinaryArchiveReader(Stream stream) { reader = new BinaryReader(stream, Encoding.UTF8, true); }
    public void Read3dmChunkVersion(out int major, out int minor) { major = reader.ReadInt32(); minor = reader.ReadInt32(); }
    public string ReadString() => reader.ReadString();
  }

  public class File3dm
  {
    File3dm() { }
    public static File3dm Read(string path) => null;
    public File3dmSettings Settings { get; } = new File3dmSettings();
    public File3dmObjectTable Objects { get; } = new File3dmObjectTable();
    public IList<Layer> Layers { get; } = new List<Layer>();
  }

  public class File3dmSettings
  {
    internal File3dmSettings() { }
    public double ModelAbsoluteTolerance { get; internal set; } = 0.001;
    public UnitSystem ModelUnitSystem { get; internal set; } = UnitSystem.Meters;
  }

  public class File3dmObject
  {
    internal File3dmObject(GeometryBase geometry, ObjectAttributes attributes) { Geometry = geometry; Attributes = attributes; }
    public GeometryBase Geometry { get; }
    public ObjectAttributes Attributes { get; }
  }

  public class File3dmObjectTable : IEnumerable<File3dmObject>
  {
    readonly List<File3dmObject> objects = new List<File3dmObject>();
    internal File3dmObjectTable() { }
    public IEnumerator<File3dmObject> GetEnumerator() => objects.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }
}
