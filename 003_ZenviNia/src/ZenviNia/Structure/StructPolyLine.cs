/*
 * Stores a flat polyline with a name, an index, a colour, a priority and a line kind. It can be
 * read from a text record or added to the active Rhino document. Parsing checks the keyword, reads
 * the points in one of two field layouts, and builds the object through the constructor that
 * forces z to zero. Both the Polyline getter and AddToDocument copy the geometry and transform the
 * copy to CAD space, so the stored points stay in model units.
 */
using System.Collections.Generic;
using System.Drawing;
using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino;

namespace ZenviNia.Structure
{
    public class StructPolyLine : StructObj
    {
        internal enum LineKind
        {
            Straight = 2,
            Smooth = 3
        }

        internal string name;
        internal Polyline geometry;
        public Polyline Polyline
        {
            get
            {
                // The getter returns a copy scaled about the origin by mScaleToCAD. Changing the
                // returned polyline does not change the stored geometry.
                Polyline x = new Polyline(geometry);
                x.Transform(Transform.Scale(Point3d.Origin, SolviFen.SolviFen.mScaleToCAD));
                return x;
            }
        }

        internal int priority = -1;
        internal LineKind kind = LineKind.Straight;

        public StructPolyLine() { }
        internal StructPolyLine(int num, string name, Polyline p)
        {
            this.Index = num;
            this.name = name;
            // Only X and Y are copied. Every point gets z = 0, so a point (1, 2, 5) is stored as
            // (1, 2, 0).
            geometry = new Polyline();
            for (int i = 0; i < p.Count; i++)
                geometry.Add(p[i].X, p[i].Y, 0);
        }

        internal StructPolyLine(int num, string name, Polyline p, int index, Color col, LineKind type)
        {
            this.Index = num;
            this.name = name;
            priority = index;
            kind = type;
            this.mColour = col;
            geometry = new Polyline();
            for (int i = 0; i < p.Count; i++)
                geometry.Add(p[i].X, p[i].Y, 0);
        }
        internal static StructPolyLine Parse(string str)
        {
            return ParseFields(getFields(str));
        }
        /// <summary>
        /// This calls ParseWithScale with a scale of 1, so the coordinates are kept as read.
        /// </summary>
        internal static StructPolyLine ParseFields(List<string> fields)
        {
            return ParseWithScale(fields, 1);
        }
        internal static StructPolyLine ParseWithScale(List<string> fields, double scale)
        {
            if (fields == null)
                return null;
            int tip = 0;
            string type = FieldParser.GetKeyword(fields[0], ref tip);
            Polyline p = new Polyline();
            // A keyword that does not match (the compare ignores case) returns null. Otherwise the
            // field count picks the layout.
            switch (string.Compare(StringTable.Get(31896), type, true))
            {
                case 0:
                    switch (fields.Count)
                    {
                        // With exactly four fields, all the coordinates are in fields[3]. They are
                        // split into alternating x and y values, and empty parts are dropped. The
                        // scale factor is not applied here.
                        case 4:
                            string delim = StringTable.Get(31954);
                            // The second separator character is added only when it is not the
                            // culture's decimal separator, so the decimal values are not split
                            // apart.
                            if (ggBasic.ni.NumberDecimalSeparator != StringTable.Get(31964))
                                delim += StringTable.Get(31964);
                            string[] xystr = fields[3].Split(delim.ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
                            for (int i = 0; i < xystr.Length; i += 2)
                                p.Add(new Point3d(double.Parse(xystr[i], ggBasic.ni), double.Parse(xystr[i + 1], ggBasic.ni), 0));
                            break;
                        default:
                            // In the long layout, blank fields can come before the point count and
                            // before each coordinate. For example, fields [kw, "5", "A", "", "2",
                            // "1", "", "2", "3", "4"] give a count of 2 and the points (1s, 2s)
                            // and (3s, 4s), where s is the scale.
                            int offset = 3;
                            while (fields[offset] == "") offset++;
                            int num = int.Parse(fields[offset++]);
                            for (int i = 0; i < num;)
                            {
                                for (; fields[offset] == ""; offset++) ;
                                double x = double.Parse(fields[offset++], ggBasic.ni) * scale;
                                for (; fields[offset] == ""; offset++) ;
                                double y = double.Parse(fields[offset++], ggBasic.ni) * scale;
                                Point3d pt = new Point3d(x, y, 0);
                                p.Add(pt);
                                i++;
                            }
                            break;
                    }
                    break;
                default:
                    return null;
            }
            // The new object takes its index from fields[1] and its name from fields[2]. The
            // colour, the priority and the kind keep their defaults.
            return new StructPolyLine(int.Parse(fields[1]), fields[2], p);
        }
        internal bool AddToDocument(int layer)
        {
            // The curve is built from the stored geometry and then transformed by mXformToCAD, so
            // the stored points are not changed.
            PolylineCurve crv = new PolylineCurve(geometry);
            crv.Transform(SolviFen.SolviFen.mXformToCAD);
            ObjectAttributes att = RhinoDoc.ActiveDoc.CreateDefaultAttributes();
            att.Name = name;
            // The object's text from ToString is saved as a user string under the model's element
            // key, together with the name and the layer.
            att.SetUserString(StructureAnalysisModel.ElementUserStringKey, ToString());
            att.LayerIndex = layer;
            RhinoDoc.ActiveDoc.Objects.AddCurve(crv, att);
            return true;
        }
    }
}
