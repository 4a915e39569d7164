/*
 * Grasshopper component that writes a structure analysis model to a file. SolveInstance reads the
 * model, an optional target path that may be relative to the saved canvas document, a force flag
 * and two lists of function names. It fills a BakeOptions object built from the document settings
 * and calls StructureAnalysisModel.BakeToFile only when an activation check from the base class
 * passes or the force input is true. The returned path and a success flag go to the two outputs,
 * and exceptions raised during the bake appear as an error message on the component.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;

using ZenviNia.Structure;

using System.IO;
using System.Windows.Forms;
using ZenviNia.SolviFen;

namespace ZenviNia.GH.Structure
{
    public class ggBakeModelLORVILOR : ggBakeModel
    {
        public ggBakeModelLORVILOR() { }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter(StringsGM.BakeModelName, StringsGM.BakeModelNick, StringsGM.BakeModelDescription, GH_ParamAccess.item);
            pManager.AddTextParameter(StringsGM.BakePathName, StringsGM.BakePathNick, StringsGM.BakePathDescription, GH_ParamAccess.item, "");
            pManager.AddBooleanParameter(StringsGM.BakeForceName, StringsGM.BakeForceNick, StringsGM.BakeForceDescription, GH_ParamAccess.item, false);
            pManager.AddTextParameter(StringsGM.BakeBeforeName, StringsGM.BakeBeforeNick, StringsGM.BakeBeforeDescription, GH_ParamAccess.list);
            pManager.AddTextParameter(StringsGM.BakeAfterName, StringsGM.BakeAfterNick, StringsGM.BakeAfterDescription, GH_ParamAccess.list);
            // Inputs 3 and 4 may stay unconnected; GetDataList then leaves the lists in
            // SolveInstance empty, and the bake runs with no before or after functions.
            pManager[3].Optional = pManager[4].Optional = true;
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter(StringsBakeOutput.PathName, StringsBakeOutput.PathNick, StringsBakeOutput.PathName, GH_ParamAccess.item);
            pManager.AddBooleanParameter(StringsBakeOutput.SuccessName, StringsBakeOutput.SuccessNick, StringsBakeOutput.SuccessName, GH_ParamAccess.item);
        }

        /// <summary>
        /// Grasshopper identifies the component type in saved definitions by this value, so
        /// changing it stops existing files from finding this component.
        /// </summary>
        public override Guid ComponentGuid => new Guid("4d9619b4-7e2d-46a5-9871-85c4b5bed7b9");

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string filePath = "";
            // TemplatePath and DocumentPath are set below on this new instance, not on the
            // settings object, and TemplatePath is always the empty string here.
            ZenviNia.Structure.StructureAnalysisModel.BakeOptions bakeOption = new StructureAnalysisModel.BakeOptions(ggGHSettingsDocObject.EnsureSettings(this).BakeOptions);
            bakeOption.TemplatePath = filePath;
            GH_StructureAnalysisModel m = null;
            // A missing model is thrown before the try block, so the catch below does not turn it
            // into a runtime message.
            if (!DA.GetData(0, ref m))
                throw new Exception(StringsBakeOutput.NoModelError);
            StructureAnalysisModel myM = m.Value;

            string documentPath = "";
            if (DA.GetData(1, ref documentPath))
            {
                // Paths starting with the marker in RelativePathMarker are resolved against the folder of the
                // saved canvas document; an unsaved document has no FilePath to start from.
                if (documentPath.StartsWith(StringsBakeOutput.RelativePathMarker))
                {
                    string temp = System.IO.Path.GetDirectoryName(OnPingDocument().FilePath);
                    documentPath = ggBasic.resolveDirectoryPath(documentPath, temp);
                }
                bakeOption.DocumentPath = documentPath;
            }
            bool force = false;
            // mForceBake is only set to true here and never reset in this method; the local force
            // value also opens the bake condition below.
            if (DA.GetData(2, ref force) && force)
                mForceBake = true;
            try
            {
                if (ButtonActivate() || MenuActivate() || force)
                {
                    List<string> beforeFunctions = new List<string>();
                    List<string> afterFunctions = new List<string>();
                    DA.GetDataList(3, beforeFunctions);
                    DA.GetDataList(4, afterFunctions);
                    string path = myM.BakeToFile(bakeOption, beforeFunctions, afterFunctions);
                    // A null or empty path counts as failure: output 1 becomes false and output 0
                    // gets no value.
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
