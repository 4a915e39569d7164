using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Rhino.Geometry;

namespace ZenviNia.Structure.Elements
{
    /// <summary>
    /// Interface for rigid link in a structural model.
    /// </summary>
    public interface IStructRigidLink : IStructObj, ISerializable, IDisposable
    {
        /// <summary>
        /// A rigid link is expressed as a list of lines rather than two end nodes, so one link can
        /// tie several points.
        /// </summary>
        List<Line> LinkLines { get; }

    }
}
