/*
 * Defines section profiles by their dimensions or by perimeter points. Each class derives from
 * StructBaseProperties and builds its outline as point loops with GeomXsect.Loop or Ellipse, some
 * moved by Centred so that the centroid lies at the origin. computeAttributes fills A, Iyy and Izz
 * from those loops through GeomXsect.SetProperties, or from closed forms for circles and ellipses,
 * and then sets It and, in some classes, Asy and Asz. genGeomXSect turns the same loops into
 * curves for calcXSectFromCurve, passing a sharp-cornered set where the shape has radii. scale
 * makes a new instance with every length multiplied, and its constructor recomputes the values.
 * Constructors that take dimensions call computeAttributes; copy constructors do not.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using Rhino.Geometry;

namespace ZenviNia.Structure.Props
{
    // Section shapes. Dimensions are in metres; y runs across the width, z up the depth, so Iyy is the second
    // moment about the horizontal axis (b h^3/12 for a rectangle) and Izz about the vertical one. Areas and
    // second moments come from the outline (GeomXsect.Integrate); torsion constants and shear areas use the
    // closed forms of solid, thin-walled open (sum of b t^3/3) and thin-walled closed (4 Am^2 / sum(s/t)) sections.
    public class StructRectProperties : StructBaseProperties
    {
        /// <summary>
        /// h is the depth along z and b the width along y.
        /// </summary>
        internal double h, b;
        internal StructRectProperties(string name, double h, double b) : base(name) { this.h = h; this.b = b; computeAttributes(); }
        internal StructRectProperties(StructRectProperties s) : base(s) { h = s.h; b = s.b; }
        internal virtual List<List<Point3d>> Outline(bool fillets)
        {
            // Corners run counter-clockwise from the bottom left, centred on the origin.
            return new List<List<Point3d>>() { GeomXsect.Loop(new[] { -b / 2, -h / 2, b / 2, -h / 2, b / 2, h / 2, -b / 2, h / 2 }, null) };
        }
        /// <summary>
        /// Both outlines are passed; here they match, but the StructRectCircProperties override
        /// rounds only the first.
        /// </summary>
        public override void genGeomXSect(bool forceSecCentroid, double tol) { mGeom = calcXSectFromCurve(GeomXsect.ToCurves(Outline(true)), GeomXsect.ToCurves(Outline(false)), forceSecCentroid, tol); }
        public override void computeAttributes()
        {
            // A, Iyy and Izz come from the outline, so the override in StructRectCircProperties
            // gives rounded areas here.
            GeomXsect.SetProperties(this, Outline(true));
            // Solid rectangle, long side l and short side s: It = l s^3 (1/3 - 0.21 s/l (1 - s^4/(12 l^4))).
            double l = Math.Max(h, b), s = Math.Min(h, b);
            // Example: h = 0.4 and b = 0.2 give l = 0.4, s = 0.2 and It = 0.0032 · (1/3 − 0.21 ·
            // 0.5 · 0.9948) ≈ 0.000732. When l is 0 the result is 0, which avoids a division by
            // zero.
            It = l > 0 ? l * s * s * s * (1.0 / 3 - 0.21 * s / l * (1 - Math.Pow(s / l, 4) / 12)) : 0;
            Asy = Asz = A * 5 / 6;
        }
        public override StructBaseProperties scale(double scale) { return new StructRectProperties(mName, h * scale, b * scale); }
    }
    public class StructRectCircProperties : StructRectProperties
    {
        internal double r;
        /// <summary>
        /// The default radius is half the smaller side, which rounds the short sides into full
        /// half-circles because Loop caps each fillet at half an edge.
        /// </summary>
        internal StructRectCircProperties(string name, double h, double b) : this(name, h, b, Math.Min(h, b) / 2) { }
        /// <summary>
        /// The base constructor has already run computeAttributes with r still 0; the second call
        /// recomputes with the real radius.
        /// </summary>
        internal StructRectCircProperties(string name, double h, double b, double r) : base(name, h, b) { this.r = r; computeAttributes(); }
        internal StructRectCircProperties(StructRectCircProperties s) : base(s) { r = s.r; }
        internal override List<List<Point3d>> Outline(bool fillets)
        {
            // Without fillets the outline is the plain rectangle, so width and depth stay h and b.
            return new List<List<Point3d>>() { GeomXsect.Loop(new[] { -b / 2, -h / 2, b / 2, -h / 2, b / 2, h / 2, -b / 2, h / 2 }, fillets ? new[] { r, r, r, r } : null) };
        }
        public override StructBaseProperties scale(double scale) { return new StructRectCircProperties(mName, h * scale, b * scale, r * scale); }
    }
    public class StructCircProperties : StructBaseProperties
    {
        internal double d;
        internal StructCircProperties(string name, double d) : base(name) { this.d = d; computeAttributes(); }
        internal StructCircProperties(StructCircProperties s) : base(s) { d = s.d; }
        /// <summary>
        /// The 64-point polygon is used only for geometry; the properties use the exact circle
        /// below.
        /// </summary>
        internal virtual List<List<Point3d>> Outline() { return new List<List<Point3d>>() { GeomXsect.Ellipse(d / 2, d / 2) }; }
        /// <summary>
        /// No fillet-free curves are given, so the same curves are sampled for both loop sets.
        /// </summary>
        public override void genGeomXSect(bool forceSecCentroid, double tol) { mGeom = calcXSectFromCurve(GeomXsect.ToCurves(Outline()), null, forceSecCentroid, tol); }
        public override void computeAttributes()
        {
            // It is the polar moment 2I. Example: d = 0.1 gives A ≈ 0.007854 and Iyy = Izz ≈
            // 4.909e-6.
            A = Math.PI * d * d / 4; Iyy = Izz = Math.PI * Math.Pow(d, 4) / 64; It = 2 * Iyy;
            Asy = Asz = 0.9 * A;
        }
        public override StructBaseProperties scale(double scale) { return new StructCircProperties(mName, d * scale); }
    }
    public class StructCHSProperties : StructCircProperties
    {
        internal double t;
        /// <summary>
        /// The base constructor calls this class's computeAttributes while t is still 0, giving
        /// zero area; this second call sets the real values.
        /// </summary>
        internal StructCHSProperties(string name, double d, double t) : base(name, d) { this.t = t; computeAttributes(); }
        internal StructCHSProperties(StructCHSProperties s) : base(s) { t = s.t; }
        // Designations such as "CHS 168.3x6.3" or "168.3x6.3": outside diameter and wall in millimetres.
        internal static StructCHSProperties TryParse(string name)
        {
            // Example: "CHS 168.3x6.3" gives d = 0.1683 and t = 0.0063. The result is null with
            // fewer than two numbers or when either fails to parse.
            string[] dims = Numbers(name);
            if (dims.Length < 2 || !double.TryParse(dims[0], NumberStyles.Any, CultureInfo.InvariantCulture, out double od) || !double.TryParse(dims[1], NumberStyles.Any, CultureInfo.InvariantCulture, out double thk))
                return null;
            return new StructCHSProperties(name, od * 1e-3, thk * 1e-3);
        }
        // The 'x'-separated numbers after the leading letters of a designation.
        internal static string[] Numbers(string name)
        {
            int i = 0;
            while (i < name.Length && !char.IsDigit(name[i])) i++;
            // Spaces are removed and the text lowercased so "X" also separates. Example: "RHS 200
            // X 100 X 5" gives "200", "100" and "5"; a name without digits gives an empty array.
            return name.Substring(i).Replace(" ", "").ToLower().Split('x').Where(s => s != "").ToArray();
        }
        /// <summary>
        /// The second loop is the bore, d/2 − t across, and is subtracted as a hole.
        /// </summary>
        internal override List<List<Point3d>> Outline() { return new List<List<Point3d>>() { GeomXsect.Ellipse(d / 2, d / 2), GeomXsect.Ellipse(d / 2 - t, d / 2 - t) }; }
        public override void computeAttributes()
        {
            double di = d - 2 * t;
            A = Math.PI * (d * d - di * di) / 4; Iyy = Izz = Math.PI * (Math.Pow(d, 4) - Math.Pow(di, 4)) / 64; It = 2 * Iyy;
            // Half the ring's area is taken as the shear area in each direction.
            Asy = Asz = A / 2;
        }
        public override StructBaseProperties scale(double scale) { return new StructCHSProperties(mName, d * scale, t * scale); }
    }
    public class StructEllipseProperties : StructBaseProperties
    {
        internal double ry, rz;
        internal StructEllipseProperties(string name, double semiAxisY, double semiAxisZ) : base(name) { ry = semiAxisY; rz = semiAxisZ; computeAttributes(); }
        internal StructEllipseProperties(StructEllipseProperties s) : base(s) { ry = s.ry; rz = s.rz; }
        public override void genGeomXSect(bool forceSecCentroid, double tol) { mGeom = calcXSectFromCurve(GeomXsect.ToCurves(new List<List<Point3d>>() { GeomXsect.Ellipse(ry, rz) }), null, forceSecCentroid, tol); }
        public override void computeAttributes()
        {
            // Iyy is about the horizontal axis, so it takes rz cubed; Asy and Asz are not set
            // here.
            A = Math.PI * ry * rz; Iyy = Math.PI * ry * Math.Pow(rz, 3) / 4; Izz = Math.PI * Math.Pow(ry, 3) * rz / 4;
            // It = π ry³ rz³ / (ry² + rz²), and 0 when both semi-axes are 0.
            It = ry + rz > 0 ? Math.PI * Math.Pow(ry * rz, 3) / (ry * ry + rz * rz) : 0;
        }
        public override StructBaseProperties scale(double scale) { return new StructEllipseProperties(mName, ry * scale, rz * scale); }
    }
    public class StructDiamProperties : StructBaseProperties
    {
        internal double h, b;
        internal StructDiamProperties(string name, double h, double b) : base(name) { this.h = h; this.b = b; computeAttributes(); }
        internal StructDiamProperties(StructDiamProperties s) : base(s) { h = s.h; b = s.b; }
        /// <summary>
        /// Rhombus with vertices at the bottom, right, top and left, so A = b h / 2 and Iyy = b h³
        /// / 48; It is not set.
        /// </summary>
        List<List<Point3d>> Outline() { return new List<List<Point3d>>() { GeomXsect.Loop(new[] { 0, -h / 2, b / 2, 0, 0, h / 2, -b / 2, 0 }, null) }; }
        public override void genGeomXSect(bool forceSecCentroid, double tol) { mGeom = calcXSectFromCurve(GeomXsect.ToCurves(Outline()), null, forceSecCentroid, tol); }
        public override void computeAttributes() { GeomXsect.SetProperties(this, Outline()); }
        public override StructBaseProperties scale(double scale) { return new StructDiamProperties(mName, h * scale, b * scale); }
    }
    // Trapezium of depth h, top width bt and bottom width bb.
    public class StructTaperProperties : StructBaseProperties
    {
        internal double h, bt, bb;
        internal StructTaperProperties(string name, double h, double bt, double bb) : base(name) { this.h = h; this.bt = bt; this.bb = bb; computeAttributes(); }
        internal StructTaperProperties(StructTaperProperties s) : base(s) { h = s.h; bt = s.bt; bb = s.bb; }
        /// <summary>
        /// Drawn with the bottom edge at z = 0, then centred. Example: bb = 0.3, bt = 0.1 and h =
        /// 0.3 put the centroid 0.3 · 0.5 / 1.2 = 0.125 above the bottom, so the bottom edge ends
        /// at z = −0.125.
        /// </summary>
        List<List<Point3d>> Outline() { return GeomXsect.Centred(GeomXsect.Loop(new[] { -bb / 2, 0, bb / 2, 0, bt / 2, h, -bt / 2, h }, null)); }
        public override void genGeomXSect(bool forceSecCentroid, double tol) { mGeom = calcXSectFromCurve(GeomXsect.ToCurves(Outline()), null, forceSecCentroid, tol); }
        public override void computeAttributes() { GeomXsect.SetProperties(this, Outline()); }
        public override StructBaseProperties scale(double scale) { return new StructTaperProperties(mName, h * scale, bt * scale, bb * scale); }
    }
    public class StructIProperties : StructBaseProperties
    {
        internal double h, b, tw, tf, r;
        internal StructIProperties(string name, double h, double b, double tw, double tf, double r) : base(name) { this.h = h; this.b = b; this.tw = tw; this.tf = tf; this.r = r; computeAttributes(); }
        internal StructIProperties(StructIProperties s) : base(s) { h = s.h; b = s.b; tw = s.tw; tf = s.tf; r = s.r; }
        List<List<Point3d>> Outline(bool fillets)
        {
            // y is the half width, w the half web, z the half depth and zf the inner face of each
            // flange.
            double y = b / 2, w = tw / 2, z = h / 2, zf = h / 2 - tf, f = fillets ? r : 0;
            // Twelve corners counter-clockwise from the bottom left; only the four web-to-flange
            // corners (3, 4, 9 and 10) take the root radius.
            return new List<List<Point3d>>() { GeomXsect.Loop(new[] { -y, -z, y, -z, y, -zf, w, -zf, w, zf, y, zf, y, z, -y, z, -y, zf, -w, zf, -w, -zf, -y, -zf },
                new[] { 0, 0, 0, f, f, 0, 0, 0, 0, f, f, 0 }) };
        }
        public override void genGeomXSect(bool forceSecCentroid, double tol) { mGeom = calcXSectFromCurve(GeomXsect.ToCurves(Outline(true)), GeomXsect.ToCurves(Outline(false)), forceSecCentroid, tol); }
        public override void computeAttributes()
        {
            GeomXsect.SetProperties(this, Outline(true));
            // Thin-walled open section: two flanges of b tf³/3 plus the web between them.
            It = (2 * b * Math.Pow(tf, 3) + (h - 2 * tf) * Math.Pow(tw, 3)) / 3;
            // Asz is the greater of the area left after removing the flanges except a (tw + 2r)
            // strip, and the clear web area; Asy is the area of both flanges.
            Asz = Math.Max(A - 2 * b * tf + (tw + 2 * r) * tf, (h - 2 * tf) * tw);
            Asy = 2 * b * tf;
        }
        public override StructBaseProperties scale(double scale) { return new StructIProperties(mName, h * scale, b * scale, tw * scale, tf * scale, r * scale); }
    }
    public class StructINUFlange : StructIProperties
    {
        /// <summary>
        /// Only a copy constructor is defined, so values come from the section copied.
        /// </summary>
        internal StructINUFlange(StructINUFlange s) : base(s) { }
    }
    // I section with different flanges: top width bt and thickness tft, bottom width bb and thickness tfb.
    public class StructAsymmetricIProperties : StructBaseProperties
    {
        internal double h, bt, bb, tw, tft, tfb, erb;
        internal StructAsymmetricIProperties(string name, double h, double bt, double bb, double tw, double tft, double tfb) : base(name)
        { this.h = h; this.bt = bt; this.bb = bb; this.tw = tw; this.tft = tft; this.tfb = tfb; computeAttributes(); }
        List<List<Point3d>> Outline()
        {
            double w = tw / 2;
            // Drawn from the bottom face at z = 0 and then centred, so the origin is the centroid
            // rather than mid-depth.
            return GeomXsect.Centred(GeomXsect.Loop(new[] { -bb / 2, 0, bb / 2, 0, bb / 2, tfb, w, tfb, w, h - tft, bt / 2, h - tft, bt / 2, h, -bt / 2, h, -bt / 2, h - tft, -w, h - tft, -w, tfb, -bb / 2, tfb }, null));
        }
        public override void genGeomXSect(bool forceSecCentroid, double tol) { mGeom = calcXSectFromCurve(GeomXsect.ToCurves(Outline()), null, forceSecCentroid, tol); }
        public override void computeAttributes()
        {
            GeomXsect.SetProperties(this, Outline());
            // Sum of b t³/3 over both flanges and the web between them.
            It = (bt * Math.Pow(tft, 3) + bb * Math.Pow(tfb, 3) + (h - tft - tfb) * Math.Pow(tw, 3)) / 3;
        }
        /// <summary>
        /// erb is not used by the outline; the object initializer carries it over, scaled.
        /// </summary>
        public override StructBaseProperties scale(double scale) { return new StructAsymmetricIProperties(mName, h * scale, bt * scale, bb * scale, tw * scale, tft * scale, tfb * scale) { erb = erb * scale }; }
    }
    // I section whose web thickness runs from tw1 under the top flange to tw2 over the bottom flange.
    public class StructTapIProperties : StructBaseProperties
    {
        internal double h, bt, bb, tw1, tw2, tft, tfb;
        internal StructTapIProperties(string name, double h, double bt, double bb, double tw1, double tw2, double tft, double tfb) : base(name)
        { this.h = h; this.bt = bt; this.bb = bb; this.tw1 = tw1; this.tw2 = tw2; this.tft = tft; this.tfb = tfb; computeAttributes(); }
        internal StructTapIProperties(StructTapIProperties s) : base(s) { h = s.h; bt = s.bt; bb = s.bb; tw1 = s.tw1; tw2 = s.tw2; tft = s.tft; tfb = s.tfb; }
        List<List<Point3d>> Outline()
        {
            double w1 = tw1 / 2, w2 = tw2 / 2;
            // The web faces slope from ±tw2/2 at the top of the bottom flange to ±tw1/2 under the
            // top flange.
            return GeomXsect.Centred(GeomXsect.Loop(new[] { -bb / 2, 0, bb / 2, 0, bb / 2, tfb, w2, tfb, w1, h - tft, bt / 2, h - tft, bt / 2, h, -bt / 2, h, -bt / 2, h - tft, -w1, h - tft, -w2, tfb, -bb / 2, tfb }, null));
        }
        public override void genGeomXSect(bool forceSecCentroid, double tol) { mGeom = calcXSectFromCurve(GeomXsect.ToCurves(Outline()), null, forceSecCentroid, tol); }
        public override void computeAttributes()
        {
            GeomXsect.SetProperties(this, Outline());
            // A plate of length L whose thickness varies linearly from t1 to t2: L (t1 + t2)(t1^2 + t2^2) / 12.
            It = (bt * Math.Pow(tft, 3) + bb * Math.Pow(tfb, 3)) / 3 + (h - tft - tfb) * (tw1 + tw2) * (tw1 * tw1 + tw2 * tw2) / 12;
        }
        public override StructBaseProperties scale(double scale) { return new StructTapIProperties(mName, h * scale, bt * scale, bb * scale, tw1 * scale, tw2 * scale, tft * scale, tfb * scale); }
    }
    // T section, flange of width b and thickness tf on top, web thickness tw1 at the flange and tw2 at the toe.
    public class StructTapTeeProperties : StructBaseProperties
    {
        internal double h, b, tw1, tw2, tf;
        internal StructTapTeeProperties(string name, double h, double b, double tw1, double tw2, double tf) : base(name)
        { this.h = h; this.b = b; this.tw1 = tw1; this.tw2 = tw2; this.tf = tf; computeAttributes(); }
        internal StructTapTeeProperties(StructTapTeeProperties s) : base(s) { h = s.h; b = s.b; tw1 = s.tw1; tw2 = s.tw2; tf = s.tf; }
        List<List<Point3d>> Outline()
        {
            // Toe at z = 0, tw2 wide, widening to tw1 under the flange; centred afterwards.
            return GeomXsect.Centred(GeomXsect.Loop(new[] { -tw2 / 2, 0, tw2 / 2, 0, tw1 / 2, h - tf, b / 2, h - tf, b / 2, h, -b / 2, h, -b / 2, h - tf, -tw1 / 2, h - tf }, null));
        }
        public override void genGeomXSect(bool forceSecCentroid, double tol) { mGeom = calcXSectFromCurve(GeomXsect.ToCurves(Outline()), null, forceSecCentroid, tol); }
        public override void computeAttributes()
        {
            GeomXsect.SetProperties(this, Outline());
            // The flange as b tf³/3 plus the tapered web over its length h − tf.
            It = b * Math.Pow(tf, 3) / 3 + (h - tf) * (tw1 + tw2) * (tw1 * tw1 + tw2 * tw2) / 12;
        }
        public override StructBaseProperties scale(double scale) { return new StructTapTeeProperties(mName, h * scale, b * scale, tw1 * scale, tw2 * scale, tf * scale); }
    }
    // Angle: vertical leg h by tw, horizontal leg b by tf, root radius r and toe radius er.
    public class StructAngleProperties : StructBaseProperties
    {
        internal double h, b, tw, tf, r, er;
        /// <summary>
        /// Zero root and toe radii.
        /// </summary>
        internal StructAngleProperties(string name, double h, double b, double tw, double tf) : this(name, h, b, tw, tf, 0, 0) { }
        internal StructAngleProperties(string name, double h, double b, double tw, double tf, double r, double er) : base(name)
        { this.h = h; this.b = b; this.tw = tw; this.tf = tf; this.r = r; this.er = er; computeAttributes(); }
        internal StructAngleProperties(StructAngleProperties s) : base(s) { h = s.h; b = s.b; tw = s.tw; tf = s.tf; r = s.r; er = s.er; }
        // Designations such as "L 100x75x8" (legs and thickness) or "L 100x8" (equal legs), in millimetres.
        internal StructAngleProperties(string name) : base(name)
        {
            // Example: "L 100x75x8" gives h = 0.1, b = 0.075 and tw = tf = 0.008, and "L 100x8"
            // gives equal legs of 0.1. A number that fails to parse becomes 0, and fewer than two
            // numbers leave all sizes 0.
            double[] v = StructCHSProperties.Numbers(name).Select(s => double.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out double x) ? x * 1e-3 : 0).ToArray();
            if (v.Length >= 3) { h = v[0]; b = v[1]; tw = tf = v[2]; }
            else if (v.Length == 2) { h = b = v[0]; tw = tf = v[1]; }
            computeAttributes();
        }
        List<List<Point3d>> Outline(bool fillets)
        {
            double f = fillets ? r : 0, e = fillets ? er : 0;
            // Heel at the origin and the vertical leg along y from 0 to tw; the two inner toe
            // corners (2 and 4) take er and the root corner (3) takes r.
            return GeomXsect.Centred(GeomXsect.Loop(new[] { 0, 0, b, 0, b, tf, tw, tf, tw, h, 0, h }, new[] { 0, 0, e, f, e, 0 }));
        }
        public override void genGeomXSect(bool forceSecCentroid, double tol) { mGeom = calcXSectFromCurve(GeomXsect.ToCurves(Outline(true)), GeomXsect.ToCurves(Outline(false)), forceSecCentroid, tol); }
        public override void computeAttributes()
        {
            // With no depth or width the outline would be empty, so the values are left as they
            // were.
            if (h <= 0 || b <= 0)
                return;
            GeomXsect.SetProperties(this, Outline(true));
            // The vertical leg over its full height plus the rest of the horizontal leg.
            It = (h * Math.Pow(tw, 3) + (b - tw) * Math.Pow(tf, 3)) / 3;
        }
        public override StructBaseProperties scale(double scale) { return new StructAngleProperties(mName, h * scale, b * scale, tw * scale, tf * scale, r * scale, er * scale); }
    }
    public class StructAngleDoubleProperties : StructAngleProperties
    {
        /// <summary>
        /// Only a copy constructor is defined.
        /// </summary>
        internal StructAngleDoubleProperties(StructAngleDoubleProperties s) : base(s) { }
    }
    // Angle whose vertical leg runs from thickness tw1 at the root to tw2 at the toe.
    public class StructTapAngProperties : StructBaseProperties
    {
        internal double h, b, tw1, tw2, tf;
        internal StructTapAngProperties(string name, double h, double b, double tw1, double tw2, double tf) : base(name)
        { this.h = h; this.b = b; this.tw1 = tw1; this.tw2 = tw2; this.tf = tf; computeAttributes(); }
        internal StructTapAngProperties(StructTapAngProperties s) : base(s) { h = s.h; b = s.b; tw1 = s.tw1; tw2 = s.tw2; tf = s.tf; }
        /// <summary>
        /// The vertical leg's inner face runs from tw1 at the root to tw2 at the top; centred
        /// afterwards.
        /// </summary>
        List<List<Point3d>> Outline() { return GeomXsect.Centred(GeomXsect.Loop(new[] { 0, 0, b, 0, b, tf, tw1, tf, tw2, h, 0, h }, null)); }
        public override void genGeomXSect(bool forceSecCentroid, double tol) { mGeom = calcXSectFromCurve(GeomXsect.ToCurves(Outline()), null, forceSecCentroid, tol); }
        public override void computeAttributes()
        {
            GeomXsect.SetProperties(this, Outline());
            // The flange as b tf³/3 plus the tapered leg over its length h − tf.
            It = b * Math.Pow(tf, 3) / 3 + (h - tf) * (tw1 + tw2) * (tw1 * tw1 + tw2 * tw2) / 12;
        }
        public override StructBaseProperties scale(double scale) { return new StructTapAngProperties(mName, h * scale, b * scale, tw1 * scale, tw2 * scale, tf * scale); }
    }
    // Channel: web h by tw on the left, flanges b by tf, root radius r and toe radius er.
    public class StructChannelProperties : StructBaseProperties
    {
        internal double h, b, tw, tf, r, er;
        internal StructChannelProperties(string name, double h, double b, double tw, double tf) : this(name, h, b, tw, tf, 0, 0) { }
        internal StructChannelProperties(string name, double h, double b, double tw, double tf, double r, double er) : base(name)
        { this.h = h; this.b = b; this.tw = tw; this.tf = tf; this.r = r; this.er = er; computeAttributes(); }
        internal StructChannelProperties(StructChannelProperties s) : base(s) { h = s.h; b = s.b; tw = s.tw; tf = s.tf; r = s.r; er = s.er; }
        List<List<Point3d>> Outline(bool fillets)
        {
            double f = fillets ? r : 0, e = fillets ? er : 0;
            // Web on the left from y = 0 to tw; the toe corners (2 and 5) take er and the root
            // corners (3 and 4) take r; centring puts the origin at the centroid, nearer the web.
            return GeomXsect.Centred(GeomXsect.Loop(new[] { 0, 0, b, 0, b, tf, tw, tf, tw, h - tf, b, h - tf, b, h, 0, h }, new[] { 0, 0, e, f, f, e, 0, 0 }));
        }
        public override void genGeomXSect(bool forceSecCentroid, double tol) { mGeom = calcXSectFromCurve(GeomXsect.ToCurves(Outline(true)), GeomXsect.ToCurves(Outline(false)), forceSecCentroid, tol); }
        public override void computeAttributes()
        {
            GeomXsect.SetProperties(this, Outline(true));
            It = (2 * b * Math.Pow(tf, 3) + (h - 2 * tf) * Math.Pow(tw, 3)) / 3;
            // The full web depth carries vertical shear and both flanges carry horizontal shear.
            Asz = h * tw; Asy = 2 * b * tf;
        }
        public override StructBaseProperties scale(double scale) { return new StructChannelProperties(mName, h * scale, b * scale, tw * scale, tf * scale, r * scale, er * scale); }
    }
    public class StructChannelDoubleProperties : StructChannelProperties
    {
        /// <summary>
        /// Only a copy constructor is defined.
        /// </summary>
        internal StructChannelDoubleProperties(StructChannelDoubleProperties s) : base(s) { }
    }
    // Lipped channel of uniform thickness tw: web h, flanges b, lips of length lip (the girth), inner root radius r.
    public class StructCProperties : StructBaseProperties
    {
        internal double h, b, lip, tw, r;
        internal StructCProperties(string name, double h, double b, double girth, double t, double r) : base(name)
        { this.h = h; this.b = b; lip = girth; tw = t; this.r = r; computeAttributes(); }
        internal StructCProperties(StructCProperties s) : base(s) { h = s.h; b = s.b; lip = s.lip; tw = s.tw; r = s.r; }
        List<List<Point3d>> Outline(bool fillets)
        {
            // Outer corners take r + t so the wall keeps its thickness t round each bend; fo is 0
            // when fillets are off or r is 0.
            double t = tw, f = fillets ? r : 0, fo = fillets && r > 0 ? r + t : 0;
            // A lip no longer than the wall is drawn as a plain channel of thickness t.
            if (lip <= t)
                return GeomXsect.Centred(GeomXsect.Loop(new[] { 0, 0, b, 0, b, t, t, t, t, h - t, b, h - t, b, h, 0, h }, new[] { fo, 0, 0, f, f, 0, 0, fo }));
            // Twelve corners; the lips turn inward from the flange tips and reach lip from the
            // outer flange faces, with inner radii at the inside bends and outer radii at the
            // outside ones.
            return GeomXsect.Centred(GeomXsect.Loop(new[] { 0, 0, b, 0, b, lip, b - t, lip, b - t, t, t, t, t, h - t, b - t, h - t, b - t, h - lip, b, h - lip, b, h, 0, h },
                new[] { fo, fo, 0, 0, f, f, f, f, 0, 0, fo, fo }));
        }
        public override void genGeomXSect(bool forceSecCentroid, double tol) { mGeom = calcXSectFromCurve(GeomXsect.ToCurves(Outline(true)), GeomXsect.ToCurves(Outline(false)), forceSecCentroid, tol); }
        public override void computeAttributes()
        {
            GeomXsect.SetProperties(this, Outline(true));
            // Mid-line length of the open thin wall times t^3 / 3.
            It = ((h - tw) + 2 * (b - tw) + 2 * Math.Max(lip - tw / 2, 0)) * Math.Pow(tw, 3) / 3;
        }
        public override StructBaseProperties scale(double scale) { return new StructCProperties(mName, h * scale, b * scale, lip * scale, tw * scale, r * scale); }
    }
    // Z section of overall width b: the top flange runs to the right of the web and the bottom one to the left.
    public class StructZProperties : StructBaseProperties
    {
        internal double h, b, tw, tf, r, er;
        internal StructZProperties(string name, double h, double b, double tw, double tf, double r, double er) : base(name)
        { this.h = h; this.b = b; this.tw = tw; this.tf = tf; this.r = r; this.er = er; computeAttributes(); }
        internal StructZProperties(StructZProperties s) : base(s) { h = s.h; b = s.b; tw = s.tw; tf = s.tf; r = s.r; er = s.er; }
        List<List<Point3d>> Outline(bool fillets)
        {
            double y = b / 2, w = tw / 2, z = h / 2, zf = h / 2 - tf, f = fillets ? r : 0, e = fillets ? er : 0;
            // Bottom flange from −y to w, web from −w to w, top flange from −w to y; roots (2 and
            // 6) take r and toes (3 and 7) take er. The shape is point-symmetric, so its centroid
            // is already at the origin without Centred.
            return new List<List<Point3d>>() { GeomXsect.Loop(new[] { -y, -z, w, -z, w, zf, y, zf, y, z, -w, z, -w, -zf, -y, -zf }, new[] { 0, 0, f, e, 0, 0, f, e }) };
        }
        public override void genGeomXSect(bool forceSecCentroid, double tol) { mGeom = calcXSectFromCurve(GeomXsect.ToCurves(Outline(true)), GeomXsect.ToCurves(Outline(false)), forceSecCentroid, tol); }
        public override void computeAttributes()
        {
            GeomXsect.SetProperties(this, Outline(true));
            // Each flange reaches b/2 + tw/2 from the web's far face, so together they count b +
            // tw.
            It = ((b + tw) * Math.Pow(tf, 3) + (h - 2 * tf) * Math.Pow(tw, 3)) / 3;
        }
        public override StructBaseProperties scale(double scale) { return new StructZProperties(mName, h * scale, b * scale, tw * scale, tf * scale, r * scale, er * scale); }
    }
    // Rectangular hollow section: depth h, width b, webs tw, flanges tf, outer corner radius r and inner radius ri.
    public class StructRHSProperties : StructBaseProperties
    {
        internal double h, b, tw, tf, r, ri;
        internal StructRHSProperties(string name, double h, double b, double tw, double tf) : this(name, h, b, tw, tf, 0, 0) { }
        internal StructRHSProperties(string name, double h, double b, double tw, double tf, double r, double ri) : base(name)
        { this.h = h; this.b = b; this.tw = tw; this.tf = tf; this.r = r; this.ri = ri; computeAttributes(); }
        internal StructRHSProperties(StructRHSProperties s) : base(s) { h = s.h; b = s.b; tw = s.tw; tf = s.tf; r = s.r; ri = s.ri; }
        // Designations such as "RHS 200x100x5" (depth, width, wall) or "SHS 100x5", in millimetres.
        internal StructRHSProperties(string name) : base(name)
        {
            // Example: "RHS 200x100x5" gives h = 0.2, b = 0.1 and a wall of 0.005, and "SHS 100x5"
            // gives h = b = 0.1.
            double[] v = StructCHSProperties.Numbers(name).Select(s => double.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out double x) ? x * 1e-3 : 0).ToArray();
            if (v.Length >= 3) { h = v[0]; b = v[1]; tw = tf = v[2]; }
            else if (v.Length == 2) { h = b = v[0]; tw = tf = v[1]; }
            computeAttributes();
        }
        List<List<Point3d>> Outline(bool fillets)
        {
            double y = b / 2, z = h / 2, yi = b / 2 - tw, zi = h / 2 - tf, f = fillets ? r : 0, fi = fillets ? ri : 0;
            // Outer loop rounded with r and hole rounded with ri, the hole set in by tw at the
            // sides and tf at top and bottom.
            return new List<List<Point3d>>() { GeomXsect.Loop(new[] { -y, -z, y, -z, y, z, -y, z }, new[] { f, f, f, f }), GeomXsect.Loop(new[] { -yi, -zi, yi, -zi, yi, zi, -yi, zi }, new[] { fi, fi, fi, fi }) };
        }
        public override void genGeomXSect(bool forceSecCentroid, double tol) { mGeom = calcXSectFromCurve(GeomXsect.ToCurves(Outline(true)), GeomXsect.ToCurves(Outline(false)), forceSecCentroid, tol); }
        public override void computeAttributes()
        {
            // Without sizes the loops would be empty, so the values are left as they were.
            if (h <= 0 || b <= 0)
                return;
            GeomXsect.SetProperties(this, Outline(true));
            // Area enclosed by the wall's mid-line.
            double am = (b - tw) * (h - tf);
            // Bredt's formula 4 Am² / Σ(s/t). Example: h = 0.2, b = 0.1 and a wall of 0.005 give
            // Am = 0.095 · 0.195 = 0.018525, Σ = 38 + 78 = 116 and It ≈ 1.183e-5.
            It = 4 * am * am / (2 * (b - tw) / tf + 2 * (h - tf) / tw);
            // The area is split between the directions in proportion to depth and width.
            Asz = A * h / (b + h); Asy = A * b / (b + h);
        }
        public override StructBaseProperties scale(double scale) { return new StructRHSProperties(mName, h * scale, b * scale, tw * scale, tf * scale, r * scale, ri * scale); }
    }
    // Box of two flange plates b by tf and two webs tw thick, the webs' inner faces s apart.
    public class StructWeldedBox : StructBaseProperties
    {
        internal double h, b, s, tw, tf;
        internal StructWeldedBox(string name, double h, double b, double s, double tw, double tf) : base(name)
        { this.h = h; this.b = b; this.s = s; this.tw = tw; this.tf = tf; computeAttributes(); }
        List<List<Point3d>> Outline()
        {
            // The flanges are at least as wide as the outer faces of the webs, which lie at ±(s/2
            // + tw).
            double y = Math.Max(b, s + 2 * tw) / 2, w = s / 2 + tw, z = h / 2, zf = h / 2 - tf;
            return new List<List<Point3d>>() { GeomXsect.Loop(new[] { -y, -z, y, -z, y, -zf, w, -zf, w, zf, y, zf, y, z, -y, z, -y, zf, -w, zf, -w, -zf, -y, -zf }, null),
                GeomXsect.Loop(new[] { -s / 2, -zf, s / 2, -zf, s / 2, zf, -s / 2, zf }, null) };
        }
        public override void genGeomXSect(bool forceSecCentroid, double tol) { mGeom = calcXSectFromCurve(GeomXsect.ToCurves(Outline()), null, forceSecCentroid, tol); }
        public override void computeAttributes()
        {
            GeomXsect.SetProperties(this, Outline());
            // Area enclosed by the mid-lines of the webs and flanges.
            double am = (s + tw) * (h - tf);
            // Bredt's formula for the single cell, or 0 when the cell has no area.
            It = am > 0 ? 4 * am * am / (2 * (s + tw) / tf + 2 * (h - tf) / tw) : 0;
            // Both webs over the full depth and both flanges.
            Asz = 2 * h * tw; Asy = 2 * b * tf;
        }
        public override StructBaseProperties scale(double scale) { return new StructWeldedBox(mName, h * scale, b * scale, s * scale, tw * scale, tf * scale); }
    }
    // Section bounded by planar curves in the section plane; the first is the outline, the others holes.
    public class StructUserCurveProperties : StructBaseProperties
    {
        internal List<Curve> mCurves;
        internal StructUserCurveProperties(string name, List<Curve> curves) : base(name) { mCurves = curves; computeAttributes(); }
        /// <summary>
        /// The curves are duplicated so the copy can be changed without affecting the source.
        /// </summary>
        internal StructUserCurveProperties(StructUserCurveProperties s) : base(s) { mCurves = s.mCurves.ConvertAll(c => c.DuplicateCurve()); }
        public override void genGeomXSect(bool forceSecCentroid, double tol) { mGeom = calcXSectFromCurve(mCurves.ConvertAll(c => c.DuplicateCurve()), null, forceSecCentroid, tol); }
        public override void computeAttributes()
        {
            // A temporary section is used only to sample the curves into loops at 1e-6.
            GeomXsect g = new GeomXsect(mName, null, null, null, null);
            g.SetFromCurves(mCurves, null, false, 1e-6);
            GeomXsect.SetProperties(this, g.mLoops);
            // An unnamed profile is titled by its perimeter, as StructGeoPerim is.
            if (mName == "")
                Title = StructGeomProperties.Definition(g.mLoops);
        }
        public override StructBaseProperties scale(double scale)
        {
            // Duplicates are scaled about the origin, and the new instance recomputes its values.
            List<Curve> curves = mCurves.ConvertAll(c => c.DuplicateCurve());
            foreach (Curve c in curves)
                c.Transform(Rhino.Geometry.Transform.Scale(Point3d.Origin, scale));
            return new StructUserCurveProperties(mName, curves);
        }
    }
    // Section given by its perimeter points: "SETDIM mm y1 z1 y2 z2 ..." with each hole after a "H".
    public class StructGeomProperties : StructBaseProperties
    {
        internal List<List<Point3d>> mLoops = new List<List<Point3d>>();
        internal StructGeomProperties(string name, List<List<Point3d>> loops) : base(name) { mLoops = loops; computeAttributes(); }
        internal StructGeomProperties(StructGeomProperties s) : base(s) { mLoops = s.mLoops.ConvertAll(l => new List<Point3d>(l)); }
        internal static StructGeomProperties Parse(string input, double scale)
        {
            List<List<Point3d>> loops = new List<List<Point3d>>() { new List<Point3d>() };
            // The first two words are skipped, so the unit word is not read and only the scale
            // argument converts the numbers.
            List<string> words = input.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Skip(2).ToList();
            for (int i = 0; i < words.Count; i++)
            {
                // "H" in any case starts a new hole loop.
                if (string.Compare(words[i], "H", true) == 0)
                    loops.Add(new List<Point3d>());
                else if (i + 1 < words.Count)
                {
                    // Numbers are read in (y, z) pairs; a word that fails to parse makes the whole
                    // result null. Example: "SETDIM mm 0 0 100 0 100 50 H 10 10 20 10 20 20" with
                    // scale 1e-3 gives the outline (0, 0), (0.1, 0), (0.1, 0.05) and a triangular
                    // hole.
                    if (!double.TryParse(words[i], NumberStyles.Any, CultureInfo.InvariantCulture, out double y) || !double.TryParse(words[++i], NumberStyles.Any, CultureInfo.InvariantCulture, out double z))
                        return null;
                    loops[loops.Count - 1].Add(new Point3d(0, y * scale, z * scale));
                }
            }
            // Loops with fewer than three points are dropped, including an empty one from a
            // trailing "H"; if none are left the result is null.
            loops.RemoveAll(l => l.Count < 3);
            // The whole input text becomes the name.
            return loops.Count == 0 ? null : new StructGeomProperties(input, loops);
        }
        internal static string Definition(List<List<Point3d>> loops)
        {
            // Metres are written as millimetres with the "R" round-trip format, so parsing the
            // text back with scale 1e-3 restores the same points.
            return "SETDIM mm " + string.Join(" H ", loops.Select(l => string.Join(" ", l.Select(p => (p.Y * 1e3).ToString("R", CultureInfo.InvariantCulture) + " " + (p.Z * 1e3).ToString("R", CultureInfo.InvariantCulture)))));
        }
        public override void genGeomXSect(bool forceSecCentroid, double tol) { mGeom = calcXSectFromCurve(GeomXsect.ToCurves(mLoops), null, forceSecCentroid, tol); }
        public override void computeAttributes() { GeomXsect.SetProperties(this, mLoops); }
        public override StructBaseProperties scale(double scale)
        {
            // A new definition is built from the scaled points, and it becomes the new name.
            List<List<Point3d>> loops = mLoops.ConvertAll(l => l.ConvertAll(p => new Point3d(p.X * scale, p.Y * scale, p.Z * scale)));
            return new StructGeomProperties(Definition(loops), loops);
        }
    }
    // Perimeter section from polylines in the section plane, scaled by sf to metres; its title is the SETDIM definition.
    public class StructGeoPerim : StructGeomProperties
    {
        /// <summary>
        /// A tolerance of 0 removes a closing point only when it lies within 1e-12 of the first.
        /// </summary>
        internal StructGeoPerim(Polyline perimeter, double sf) : this(new List<Polyline>() { perimeter }, 0, sf) { }
        /// <summary>
        /// The title is set after the base constructor has stored the loops.
        /// </summary>
        internal StructGeoPerim(List<Polyline> perimeters, double tol, double sf) : base("", Points(perimeters, tol, sf)) { Title = Definition(mLoops); }
        internal StructGeoPerim(StructGeoPerim s) : base(s) { }
        static List<List<Point3d>> Points(List<Polyline> perimeters, double tol, double sf)
        {
            List<List<Point3d>> loops = new List<List<Point3d>>();
            foreach (Polyline pl in perimeters)
            {
                List<Point3d> l = new List<Point3d>();
                for (int i = 0; i < pl.Count; i++)
                    l.Add(new Point3d(0, pl[i].Y * sf, pl[i].Z * sf));
                if (l.Count > 1 && l[0].DistanceTo(l[l.Count - 1]) <= Math.Max(tol, 1e-12))
                    l.RemoveAt(l.Count - 1);
                loops.Add(l);
            }
            return loops;
        }
    }
    // Member whose section varies from mStart to mEnd; the start section stands for it.
    public class StructNonPrismaticProperties : StructBaseProperties
    {
        internal StructBaseProperties mStart, mEnd;
        /// <summary>
        /// The start section's title becomes the name and its values are copied; a null start
        /// leaves the defaults.
        /// </summary>
        internal StructNonPrismaticProperties(StructBaseProperties start, StructBaseProperties end) : base(start == null ? "" : start.Title)
        {
            mStart = start; mEnd = end;
            if (start != null)
                CopyPropertiesFrom(start);
        }
        public override void genGeomXSect(bool forceSecCentroid, double tol)
        {
            if (mStart == null)
                return;
            // The geometry is generated on the start section and shared with it, not copied.
            mStart.genGeomXSect(forceSecCentroid, tol);
            mGeom = mStart.mGeom;
        }
    }
    // Explicit section values with no shape.
    public class CustomProperties : StructBaseProperties
    {
        /// <summary>
        /// Only a copy constructor is defined, so values come from the section copied.
        /// </summary>
        internal CustomProperties(CustomProperties s) : base(s) { }
    }
    public class SectionData
    {
    }
}
