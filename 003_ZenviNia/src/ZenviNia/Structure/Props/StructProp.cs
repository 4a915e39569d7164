using System;
using System.Collections.Generic;
using System.Drawing;
using Rhino.Geometry;
using ZenviNia.Ifc;

namespace ZenviNia.Structure.Props
{
    // Base of the model's property objects (sections, 2D properties, springs): the material they use and
    // the record they were read from.
    [Serializable()]
    public class StructProp : StructObj
    {
        internal const string LORVILOR_Definition = "LORVILOR_Definition";
        // Section names that are definitions to parse rather than plain names.
        public static readonly string StructuralSectionPrefix = "SECTDIM";
        public static readonly string LibrarySectionPrefix = "TABLE";
        internal int mMatIndex;
        internal string mStrMaterial = "";
        internal string mstrMemberDef = "";
        internal int mInd3DLayer = -1;
        internal bool bReleasedPreviously;

        public StructProp() { }
        internal StructProp(int id) : base(id) { }
        internal StructProp(int id, string name) : base(id, name) { }
        internal StructProp(int id, string name, string material) : base(id, name) { mStrMaterial = material ?? ""; }
        internal StructProp(StructProp p) : base(p)
        {
            mMatIndex = p.mMatIndex; mStrMaterial = p.mStrMaterial; mstrMemberDef = p.mstrMemberDef; bReleasedPreviously = p.bReleasedPreviously;
        }
        // The IFC material of the property's material, found by index or else by name.
        internal IfcMaterial getMaterial(DatabaseIfc db, StructureAnalysisModel m, StructureModel.TypeCache sm)
        {
            StructMaterial mat = null;
            if (m != null && m.AnalysisModel != null)
                mat = mMatIndex > 0 ? m.AnalysisModel.Materials[mMatIndex] : m.AnalysisModel.Materials.getByName(mStrMaterial);
            return mat == null ? null : mat.ToIfcMaterial(db, sm);
        }
    }

    public enum ACCEPT { NO, YES }
    // Analysis options a section reads from keywords in its name (StructPropSec.initSection).
    [Serializable()]
    public class AnalysisResult
    {
        internal bool Eccentric;              // ECCEN: eccentric member
        internal bool EccentricityInLocalAxes = true;       // eccentricity in local axes ('A' after ECCEN clears it)
        internal Vector3d EccentricityVector = Vector3d.Zero; // eccentricity vector
        internal double StartExtension, EndExtension;       // start and end extensions (TAPER, RELATIVE, RELABOVE)
        internal bool Continuous, Fix, InPlane, Region; // CONTINUOUS, FIX, INPLANE, REGION
        internal double ChordRatio = 1;        // CHORDRATIO: end section scale of a tapered member
        internal bool ShowAxis;              // SHOWAXIS
        internal bool NonLinearGeometry = true;       // geometric non-linearity (NoNLgeom clears it)
    }

    // Property of 2D elements: thickness, material and kind.
    [Serializable()]
    public class Struct2DProp : StructProp
    {
        public enum PROP2DTYPE { SHELL, LOAD }
        public class Parameters
        {
            internal PROP2DTYPE Type = PROP2DTYPE.SHELL;
            internal Color Color = Color.Empty;
        }
        internal double mThickness;
        internal PROP2DTYPE mType = PROP2DTYPE.SHELL;
        // Thickness used in the analysis when it differs from the drawn one (0: the same).
        internal double mAnalysisThickness;
        // Local x of the elements follows the global x projected on the element rather than its first edge.
        internal bool mLocalAxesFromGlobal;

        public Struct2DProp() { }
        internal Struct2DProp(int id, string name) : base(id, name) { }
        internal Struct2DProp(int id, string name, double thickness, StructMaterial material, Parameters prms) : base(id, name, material == null ? "" : material.Name)
        {
            mThickness = thickness;
            if (material != null)
                mMatIndex = material.Index;
            if (prms != null)
            {
                mType = prms.Type;
                mColour = prms.Color;
            }
        }
        // IFC material layer of the property's thickness and material.
        internal IfcMaterialLayer getMaterialLayer(DatabaseIfc db, StructureModel.TypeCache cm)
        {
            StructMaterial mat = Host == null || Host.AnalysisModel == null || mMatIndex <= 0 ? null : Host.AnalysisModel.Materials[mMatIndex];
            IfcMaterial mt = mat == null ? null : mat.ToIfcMaterial(db, cm);
            return mt == null ? new IfcMaterialLayer(db, mThickness, Name) : new IfcMaterialLayer(mt, mThickness, Name);
        }
        public int get3DLayer()
        {
            if (mInd3DLayer < 0)
            {
                int maxDigits = Host == null ? 0 : (int)Math.Floor(Math.Log10(Math.Max(Host.AnalysisModel.Props2D.Last, 1)));
                mInd3DLayer = SolviFen.SolviFen.findLayer(genName(maxDigits).Replace("_n_", ""), StructureModel.Exporter.ModelLayer, true, mColour).LayerIndex;
            }
            return mInd3DLayer;
        }
    }
    // 2D property of load panels: it carries loads and has no stiffness.
    [Serializable()]
    public class Struct2dPropLoad : Struct2DProp
    {
    }

    // Spring property on one axis system: a 6x6 matrix, a general spring with a stiffness (and a
    // non-linear curve number) per freedom, an axial tension or compression spring, or a lock-up spring.
    [Serializable()]
    public class StructPropSpring : StructProp
    {
        public enum TYPE { GENERAL, TENSION, COMPRESSION, LOCKUP, MATRIX }
        public enum AXIALTYPE { AXIAL, TENSION, COMPRESSION }
        internal TYPE mType = TYPE.GENERAL;
        internal int mAxis;
        internal double mDamping;
        // x, y, z, xx, yy, zz
        internal double[] mStiffness = new double[6];
        internal int[] mCurves = new int[6];
        internal double mPosLockUp, mNegLockUp;
        internal StructSpringMatrix mMatrix;

        public StructPropSpring() { }
        StructPropSpring(int id, string name, Color col, int axis, TYPE type, double damping) : base(id, name)
        {
            mColour = col; mAxis = axis; mType = type; mDamping = damping;
        }
        internal StructPropSpring(int id, string name, Color col, int axis, StructSpringMatrix matrix, double damping) : this(id, name, col, axis, TYPE.MATRIX, damping) { mMatrix = matrix; }
        internal StructPropSpring(int id, string name, Color col, int axis, TYPE type, double stiffness, double damping) : this(id, name, col, axis, type, damping) { mStiffness[0] = stiffness; }
        internal StructPropSpring(int id, string name, Color col, int axis, TYPE type, double posLockUp, double negLockUp, double stiffness, double damping) : this(id, name, col, axis, type, damping)
        {
            mPosLockUp = posLockUp; mNegLockUp = negLockUp; mStiffness[0] = stiffness;
        }
        // Translational (x, y, z) or rotational (xx, yy, zz) stiffnesses, each after its curve number.
        internal StructPropSpring(int id, string name, Color col, int axis, bool translational, int curveX, double x, int curveY, double y, int curveZ, double z, double damping)
            : this(id, name, col, axis, TYPE.GENERAL, damping)
        {
            int o = translational ? 0 : 3;
            mStiffness[o] = x; mStiffness[o + 1] = y; mStiffness[o + 2] = z;
            mCurves[o] = curveX; mCurves[o + 1] = curveY; mCurves[o + 2] = curveZ;
        }
        internal StructPropSpring(int id, string name, Color col, int axis, TYPE type, double x, int curveX, double y, int curveY, double z, int curveZ,
            double xx, int curveXX, double yy, int curveYY, double zz, int curveZZ, double damping) : this(id, name, col, axis, type, damping)
        {
            mStiffness = new[] { x, y, z, xx, yy, zz };
            mCurves = new[] { curveX, curveY, curveZ, curveXX, curveYY, curveZZ };
        }
    }
    // Symmetric 6x6 spring stiffness matrix (x, y, z, xx, yy, zz).
    public class StructSpringMatrix
    {
        internal double[,] mValues = new double[6, 6];
    }
}
