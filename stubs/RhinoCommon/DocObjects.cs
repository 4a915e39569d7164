// Plain stand-in for the RhinoCommon host (the CAD program is not rebuilt): document objects, their attributes, layers and
// the document's tables, all held in memory.
using System;
using System.Collections.Generic;
using Color = System.Drawing.Color;
using System.Linq;
using Rhino.Geometry;

namespace Rhino.DocObjects
{
  [Flags]
  public enum ObjectType : uint { None = 0, Point = 1, Curve = 4, Surface = 8, Brep = 16, Mesh = 32, Extrusion = 1073741824 }

  public enum ObjectColorSource { ColorFromLayer = 0, ColorFromObject = 1, ColorFromMaterial = 2, ColorFromParent = 3 }

  public class ObjectAttributes
  {
    Dictionary<string, string> userStrings = new Dictionary<string, string>();
    public ObjectAttributes() { }
    public string Name { get; set; } = "";
    public int LayerIndex { get; set; }
    public Color ObjectColor { get; set; } = Color.Black;
    public ObjectColorSource ColorSource { get; set; }
    internal bool Visible { get; set; } = true;
    public ObjectAttributes Duplicate()
    {
      var a = (ObjectAttributes)MemberwiseClone();
      a.userStrings = new Dictionary<string, string>(userStrings);
      return a;
    }
    public string GetUserString(string key) => key != null && userStrings.TryGetValue(key, out var v) ? v : null;
    public bool SetUserString(string key, string value)
    {
      if (string.IsNullOrEmpty(key)) return false;
      if (value == null) userStrings.Remove(key); else userStrings[key] = value;
      return true;
    }
  }

  public class RhinoObject
  {
    internal RhinoObject(Guid id, GeometryBase geometry, ObjectAttributes attributes) { Id = id; Geometry = geometry; Attributes = attributes; }
    internal static RhinoObject Create(Guid id, GeometryBase g, ObjectAttributes a)
      => g is Curve ? new CurveObject(id, g, a) : g is Point ? new PointObject(id, g, a) : new RhinoObject(id, g, a);
    public Guid Id { get; }
    public GeometryBase Geometry { get; internal set; }
    public ObjectAttributes Attributes { get; internal set; }
    public bool IsHidden => !Attributes.Visible;
    internal bool IsSelected { get; set; }
    internal ObjectType ObjectType
      => Geometry is Point ? ObjectType.Point : Geometry is Curve ? ObjectType.Curve : Geometry is Brep ? ObjectType.Brep
        : Geometry is Mesh ? ObjectType.Mesh : Geometry is Extrusion ? ObjectType.Extrusion : Geometry is Surface ? ObjectType.Surface : ObjectType.None;
  }

  public class CurveObject : RhinoObject
  {
    internal CurveObject(Guid id, GeometryBase g, ObjectAttributes a) : base(id, g, a) { }
    public Curve CurveGeometry => Geometry as Curve;
  }

  public class PointObject : RhinoObject
  {
    internal PointObject(Guid id, GeometryBase g, ObjectAttributes a) : base(id, g, a) { }
    public Point PointGeometry => Geometry as Point;
  }

  public class ObjRef
  {
    readonly RhinoObject obj;
    internal ObjRef(RhinoObject obj) { this.obj = obj; }
    public Guid ObjectId => obj.Id;
    public RhinoObject Object() => obj;
    public Curve Curve() => obj.Geometry as Curve;
  }

  public class ObjectEnumeratorSettings
  {
    // The stand-in document holds no grips, lights or phantoms, so these only record the caller's wish.
    public ObjectEnumeratorSettings() { }
    public bool IncludeGrips { get; set; }
    public bool IncludeLights { get; set; }
    public bool IncludePhantoms { get; set; }
  }

  public class Layer
  {
    internal Layer(int index, string name, Guid parentId) { LayerIndex = index; Name = name; ParentLayerId = parentId; }
    public Layer() { LayerIndex = -1; }
    public Guid Id { get; } = Guid.NewGuid();
    public Guid ParentLayerId { get; set; }
    internal RhinoDoc Document { get; set; }
    public int LayerIndex { get; internal set; }
    public string Name { get; set; }
    public System.Drawing.Color Color { get; set; } = System.Drawing.Color.Black;
    public bool IsVisible { get; set; } = true;
    public Layer[] GetChildren()
    {
      var r = Document?.Layers.All.Where(l => l.ParentLayerId == Id).ToArray();
      return r != null && r.Length > 0 ? r : null;
    }
  }

  public class InstanceDefinition
  {
    internal InstanceDefinition(int index, string name) { Index = index; Name = name; }
    public int Index { get; }
    internal string Name { get; }
    internal Point3d BasePoint;
    internal GeometryBase[] Geometry;
    internal ObjectAttributes[] Attributes;
  }

  public class ConstructionPlane
  {
    internal ConstructionPlane(string name, Plane plane) { Name = name; Plane = plane; }
    internal string Name { get; }
    public Plane Plane { get; set; }
  }
}

namespace Rhino.DocObjects.Tables
{
  public class ObjectTable
  {
    readonly RhinoDoc doc;
    readonly List<RhinoObject> objects = new List<RhinoObject>();
    internal ObjectTable(RhinoDoc doc) { this.doc = doc; }
    Guid Add(GeometryBase g, ObjectAttributes a)
    {
      if (g == null || !g.IsValid) return Guid.Empty;
      var o = RhinoObject.Create(Guid.NewGuid(), g.Duplicate(), a?.Duplicate() ?? doc.CreateDefaultAttributes());
      objects.Add(o);
      return o.Id;
    }
    public Guid Add(GeometryBase geometry) => Add(geometry, null);
    public Guid AddBrep(Brep brep) => Add(brep, null);
    public Guid AddBrep(Brep brep, ObjectAttributes attributes) => Add(brep, attributes);
    public Guid AddCurve(Curve curve) => Add(curve, null);
    public Guid AddCurve(Curve curve, ObjectAttributes attributes) => Add(curve, attributes);
    public Guid AddExtrusion(Extrusion extrusion) => Add(extrusion, null);
    public Guid AddExtrusion(Extrusion extrusion, ObjectAttributes attributes) => Add(extrusion, attributes);
    public Guid AddMesh(Mesh mesh) => Add(mesh, null);
    public Guid AddMesh(Mesh mesh, ObjectAttributes attributes) => Add(mesh, attributes);
    public Guid AddPoint(Point3d point, ObjectAttributes attributes) => point.IsValid ? Add(new Point(point), attributes) : Guid.Empty;
    public Guid AddInstanceObject(int instanceDefinitionIndex, Transform instanceXform)
    {
      // A reference to a block definition; the stand-in keeps it as an object without geometry of its own.
      if (doc.InstanceDefinitions.Get(instanceDefinitionIndex) == null || !instanceXform.IsValid) return Guid.Empty;
      var o = new RhinoObject(Guid.NewGuid(), null, doc.CreateDefaultAttributes());
      objects.Add(o);
      return o.Id;
    }
    public RhinoObject Find(Guid objectId) => objects.FirstOrDefault(o => o.Id == objectId);
    public RhinoObject[] FindByLayer(Layer layer) => layer == null ? new RhinoObject[0] : objects.Where(o => o.Attributes.LayerIndex == layer.LayerIndex).ToArray();
    /// <summary>
    /// The settings are ignored, so every object in the table comes back, including hidden ones and
    /// block references without geometry; RhinoCommon instead filters the list by the settings.
    /// </summary>
    public RhinoObject[] GetObjectList(ObjectEnumeratorSettings settings) => objects.ToArray();
    internal IEnumerable<RhinoObject> All => objects;
    public bool Delete(Guid objectId, bool quiet) => objects.RemoveAll(o => o.Id == objectId) > 0;
    public bool ModifyAttributes(RhinoObject obj, ObjectAttributes newAttributes, bool quiet) => obj != null && ModifyAttributes(obj.Id, newAttributes, quiet);
    public bool ModifyAttributes(Guid objectId, ObjectAttributes newAttributes, bool quiet)
    {
      var o = Find(objectId);
      if (o == null || newAttributes == null) return false;
      o.Attributes = newAttributes.Duplicate();
      return true;
    }
    public bool Select(Guid objectId)
    {
      var o = Find(objectId);
      if (o == null || o.IsHidden) return false;
      o.IsSelected = true;
      return true;
    }
    public int UnselectAll()
    {
      int n = objects.Count(o => o.IsSelected);
      foreach (var o in objects) o.IsSelected = false;
      return n;
    }
    public bool Show(Guid objectId, bool ignoreLayerMode) => Show(Find(objectId), ignoreLayerMode);
    public bool Show(RhinoObject obj, bool ignoreLayerMode)
    {
      if (obj == null || !objects.Contains(obj)) return false;
      obj.Attributes.Visible = true;
      return true;
    }
    public Guid Transform(Guid objectId, Transform xform, bool deleteOriginal)
    {
      // With deleteOriginal the object is moved in place and keeps its id; otherwise a moved copy is added.
      var o = Find(objectId);
      if (o == null || o.Geometry == null) return Guid.Empty;
      var g = o.Geometry.Duplicate();
      if (!g.Transform(xform)) return Guid.Empty;
      if (deleteOriginal) { o.Geometry = g; return o.Id; }
      return Add(g, o.Attributes);
    }
  }

  public class LayerTable
  {
    readonly List<Layer> layers = new List<Layer>();
    internal LayerTable(RhinoDoc doc) { this.doc = doc; layers.Add(new Layer(0, "Default", Guid.Empty) { Document = doc }); }
    readonly RhinoDoc doc;
    internal IEnumerable<Layer> All => layers;
    public Layer this[int index] => layers[index];
    public Layer FindName(string layerName) => layers.FirstOrDefault(l => string.Equals(l.Name, layerName, StringComparison.OrdinalIgnoreCase));
    public int Add(Layer layer)
    {
      layer.LayerIndex = layers.Count; layer.Document = doc;
      layers.Add(layer);
      return layer.LayerIndex;
    }
    public int CurrentLayerIndex { get; internal set; }
    public Layer CurrentLayer => layers[CurrentLayerIndex];
  }

  public class ViewTable
  {
    internal ViewTable() { }
    // There are no viewports in the stand-in host, so a redraw has nothing to draw.
    public void Redraw() { }
  }

  public class NamedConstructionPlaneTable
  {
    readonly List<ConstructionPlane> planes = new List<ConstructionPlane>();
    internal NamedConstructionPlaneTable() { }
    public int Add(string name, Plane plane)
    {
      if (string.IsNullOrEmpty(name) || !plane.IsValid) return -1;
      int i = Find(name);
      if (i >= 0) { planes[i].Plane = plane; return i; }
      planes.Add(new ConstructionPlane(name, plane));
      return planes.Count - 1;
    }
    public int Find(string name) => planes.FindIndex(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
    public bool Delete(int index)
    {
      if (index < 0 || index >= planes.Count) return false;
      planes.RemoveAt(index);
      return true;
    }
    public ConstructionPlane this[int index] => index >= 0 && index < planes.Count ? planes[index] : null;
  }

  public class InstanceDefinitionTable
  {
    readonly List<InstanceDefinition> definitions = new List<InstanceDefinition>();
    internal InstanceDefinitionTable() { }
    internal InstanceDefinition Get(int index) => index >= 0 && index < definitions.Count ? definitions[index] : null;
    public int Add(string name, string description, Point3d basePoint, IEnumerable<GeometryBase> geometry, IEnumerable<ObjectAttributes> attributes)
    {
      if (Find(name, true) != null) return -1;
      var def = new InstanceDefinition(definitions.Count, name) { BasePoint = basePoint, Geometry = geometry.Select(g => g.Duplicate()).ToArray(), Attributes = attributes.ToArray() };
      definitions.Add(def);
      return def.Index;
    }
    /// <summary>
    /// The flag is ignored because this table has no way to delete a definition, so there is
    /// nothing to skip; RhinoCommon leaves deleted definitions out when the flag is true.
    /// </summary>
    public InstanceDefinition Find(string instanceDefinitionName, bool ignoreDeletedInstanceDefinitions)
      => definitions.FirstOrDefault(d => string.Equals(d.Name, instanceDefinitionName, StringComparison.OrdinalIgnoreCase));
  }
}
