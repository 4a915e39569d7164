/*
 * Hidden Grasshopper component that bakes a structure analysis model to a file with only a model
 * input and a path input. The path is used as given, with no relative-path resolution, and
 * BakeToFile receives empty before and after function lists. The bake runs only when a base-class
 * activation check passes, and its path and a success flag go to the outputs.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;

using System.Windows.Forms;
using ZenviNia.SolviFen;

namespace ZenviNia.GH.Structure
{
    public class ggBakeModelLORVILOR_OBSOLETE : ggBakeModel
    {
        public ggBakeModelLORVILOR_OBSOLETE() {}
        public override GH_Exposure Exposure => GH_Exposure.hidden;
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter(StringsGMHS.ModelName, StringsGMHS.ModelNick, StringsGMHS.ModelDescription, GH_ParamAccess.item);
            pManager.AddTextParameter(StringsGMHS.PathName, StringsGMHS.PathNick, StringsGMHS.PathDescription, GH_ParamAccess.item, "");
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter(StringsGMHS.PathOutputName, StringsGMHS.PathOutputNick, StringsGMHS.PathOutputName, GH_ParamAccess.item);
            pManager.AddBooleanParameter(StringsGMHS.SuccessName, StringsGMHS.SuccessNick, StringsGMHS.SuccessName, GH_ParamAccess.item);
        }
        public override Guid ComponentGuid => new Guid("7999d11b-0c81-4ccd-a708-8c2d04db7db3");
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string filePath = "";
            ZenviNia.Structure.StructureAnalysisModel.BakeOptions bakeOption = new ZenviNia.Structure.StructureAnalysisModel.BakeOptions(ggGHSettingsDocObject.EnsureSettings(this).BakeOptions);
            bakeOption.TemplatePath = filePath;
            GH_StructureAnalysisModel m = null;
            // Thrown before the try block, so the catch below does not turn a missing model into a
            // runtime message.
            if (!DA.GetData(0, ref m))
                throw new Exception(StringsGMHS.NoModelError);
            ZenviNia.Structure.StructureAnalysisModel myM = m.Value;

            string documentPath = "";
            // The path is passed through unchanged, so a relative marker is not resolved against
            // the document folder as in the newer bake components.
            if (DA.GetData(1, ref documentPath))
                bakeOption.DocumentPath = documentPath;
            try
            {
                // No force input exists here, so only the base-class activation checks can start
                // the bake.
                if (ButtonActivate() || MenuActivate())
                {
                    string path = myM.BakeToFile(bakeOption, new List<string>(), new List<string>());
                    // A null or empty path counts as failure: output 1 becomes false and output 0
                    // stays unset.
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
