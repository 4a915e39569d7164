using Rhino;
using Rhino.Geometry;

using ZenviNia.Structure;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using RhinoDoc = Rhino.RhinoDoc;

namespace ZenviNia {
	/// <summary>
	/// Exposes this class to COM so external applications can create it and call openModel.
	/// </summary>
	[ComVisible(true)]
	public class SSIScript  {
		public bool openModel(string filepath) {
			StructureAnalysisModel sam=new StructureAnalysisModel();

			// Returns ReadModel's result unchanged, loading into whichever document is active at call
			// time.
			return sam.ReadModel(RhinoDoc.ActiveDoc,true,false,filepath);

		}

	}
}
