/*
 * A face load that adds a private four-element array of values.
 */
using ZenviNia.Structure.StructLoads;

internal class StructLoad2DFaceValues : StructLoad2DFace
{
	private double[] mValues = new double[4];
	internal StructLoad2DFaceValues() : base() { }
}
