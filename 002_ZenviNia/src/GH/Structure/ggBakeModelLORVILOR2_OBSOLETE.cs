/*
 * Hidden Grasshopper component that bakes a structure analysis model to a file through
 * StructureAnalysisModel.BakeToFile. It reads the model, an optional path that may be relative to
 * the saved document, a force flag and one optional list of function names. The bake runs only
 * when a base-class activation check passes or the force input is true. The result path and a
 * success flag go to the outputs, and exceptions thrown during the bake become an error message on
 * the component.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;

using System.IO;
using System.Windows.Forms;
using ZenviNia.SolviFen;

namespace ZenviNia.GH.Structure
{
    public class ggBakeModelLORVILOR2_OBSOLETE : ggBakeModel
    {
        public ggBakeModelLORVILOR2_OBSOLETE() { }
        /// <summary>
        /// Hidden exposure keeps the component off the toolbar, while definitions that already
        /// contain it still load and run.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter(StringsGM.Bake2ModelName, StringsGM.BakePathDescription, StringsGM.SurfacesTitlePrefix, GH_ParamAccess.item);
            pManager.AddTextParameter(StringsGM.Bake2PathName, StringsGM.Bake2PathNick, StringsGM.Bake2PathDescription, GH_ParamAccess.item, "");
            pManager.AddBooleanParameter(StringsGM.Bake2ForceName, StringsGM.Bake2ForceNick, StringsGM.Bake2ForceDescription, GH_ParamAccess.item, false);
            pManager.AddTextParameter(StringsGM.Bake2ScriptsName, StringsGM.Bake2ScriptsNick, StringsGM.Bake2ScriptsDescription, GH_ParamAccess.list);
            // Only the script list is optional: the path and force inputs have default values, and
            // the model input has none, so it must be connected.
            pManager[3].Optional = true;
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter(StringsBakeOutput.Bake2PathName, StringsBakeOutput.Bake2PathNick, StringsBakeOutput.Bake2PathName, GH_ParamAccess.item);
            pManager.AddBooleanParameter(StringsBakeOutput.SuccessName, StringsBakeOutput.SuccessNick, StringsBakeOutput.SuccessName, GH_ParamAccess.item);
        }

        public override Guid ComponentGuid => new Guid("c516f608-421b-4d09-98d9-d70ebd242cab");

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string filePath = "";
            // TemplatePath is always the empty string, and both paths are set on this new instance
            // rather than on the settings object.
            ZenviNia.Structure.StructureAnalysisModel.BakeOptions bakeOption = new ZenviNia.Structure.StructureAnalysisModel.BakeOptions(ggGHSettingsDocObject.EnsureSettings(this).BakeOptions);
            bakeOption.TemplatePath = filePath;
            GH_StructureAnalysisModel m = null;
            // Thrown before the try block, so a missing model is not caught and reported by the
            // handler below.
            if (!DA.GetData(0, ref m))
                throw new Exception(StringsBakeOutput.Bake2NoModelError);
            ZenviNia.Structure.StructureAnalysisModel myM = m.Value;

            string documentPath = "";
            if (DA.GetData(1, ref documentPath))
            {
                // Paths starting with the marker in Bake2RelativePathMarker are resolved against the folder of the
                // saved document.
                if (documentPath.StartsWith(StringsBakeOutput.Bake2RelativePathMarker))
                {
                    string temp = System.IO.Path.GetDirectoryName(OnPingDocument().FilePath);
                    documentPath = ggBasic.resolveDirectoryPath(documentPath, temp);
                }
                bakeOption.DocumentPath = documentPath;
            }
            bool force = false;
            if (DA.GetData(2, ref force) && force)
                mForceBake = true;
            try
            {
                if (ButtonActivate() || MenuActivate() || force)
                {
                    List<string> beforeFunctions = new List<string>();
                    List<string> afterFunctions = new List<string>();
                    // The single script list from input 3 is passed as the after-functions, and
                    // the before-functions list stays empty.
                    DA.GetDataList(3, afterFunctions);
                    string path = myM.BakeToFile(bakeOption, beforeFunctions, afterFunctions);
                    // A null or empty path sets only the success output to false and leaves the
                    // path output without a value.
                    if (string.IsNullOrEmpty(path))
                        DA.SetData(1, false);
                    else
                    {
                        DA.SetData(0, path);
                        DA.SetData(1, true);
                    }
                }
            }
            catch (Exception ex)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, GHResources.Prefix + ex.Message + ex.StackTrace);
            }
        }
    }
}
