/*
 * Exposes the Units.Area enumeration as a Grasshopper parameter by specializing ggEnumParam,
 * identified by a fixed component GUID.
 */
using System;

using Grasshopper.Kernel;
using Rhino.Geometry;

using ZenviNia.Structure;
namespace ZenviNia.GH
{
    #region Analysis Parameters

		public class ParameterAreaUnit : ggEnumParam<Units.Area>
		{
			public ParameterAreaUnit() : base() { }
			public override Guid ComponentGuid { get { return new Guid("FC9D81BB-451F-4176-B9DA-C418C15DAFAC"); } }
		}

    #endregion
}
