/*
 * Fabric material with separate moduli in two directions and a flag for whether it allows
 * compression.
 */
using System;
using Rhino;
using Rhino.Geometry;
using Rhino.DocObjects;

using ZenviNia.Ifc;

namespace ZenviNia.Structure
{
    [Serializable()]
    public class StructMaterialFabric : StructMaterial
    {
        internal double modulusX, modulusY;
        private bool allowsCompression = false;
        public StructMaterialFabric() : base() { }
        /// <summary>
        /// Sets Index and Name directly instead of going through the base constructor, so the
        /// inherited ElasticModulus stays 0.
        /// </summary>
        public StructMaterialFabric(int id, string Name, double Ex, double Ey, double ν, double G, bool compression)
        { Index = id; this.Name = Name;  modulusX = Ex;  modulusY = Ey; poissonRatio = ν; shearModulus = G;  allowsCompression = compression; }
    }
}
