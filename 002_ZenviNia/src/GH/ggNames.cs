using System.Drawing;
using System.Reflection;

// Names, categories and texts the components are registered and labelled with. Icons are the shared
// blank placeholder of Properties.Resources.
namespace ZenviNia
{
    internal static class ggUtil
    {
        /// <summary>Name of the product as it is shown in Grasshopper.</summary>
        internal static string OEMName => "ZenviNia";
        /// <summary>Field text of a component made without its own name: the product name.</summary>
        internal static string _template = "{0}";
        internal static string MakeFieldString(string template) => string.Format(template, OEMName);
        internal static string GetAssemblyVersionInfo(Assembly assembly) => assembly.GetName().Version.ToString();
    }
    internal static class ggConstants
    {
        internal static string Title = "ZenviNia structural analysis models for LORVILOR";
    }
    internal static class ggGlobalSettings
    {
        /// <summary>Default name of a baked analysis model.</summary>
        internal static string DefaultModelName = "Model";
    }
    internal static class PluginInfo
    {
        internal static string Name = ggUtil.OEMName;
    }
    internal static class Triggers
    {
        /// <summary>Name and nickname of the bake trigger parameter.</summary>
        internal static string resourceGuid() => "Bake Structure";
    }
    internal static class seldaFenInfo
    {
        internal static string seldaFenACC = "seldaFen ";
        internal static string seldaFenSubCategoryLoad = "Load";
        internal static string seldaFenSubCategoryPrefix = "seldaFen ";
        internal static Bitmap ggAssignLoadIcon => Properties.Resources.Blank;
    }
}

namespace ZenviNia.GH
{
    internal static class CategoryNames
    {
        /// <summary>The Grasshopper tab of the plug-in's components, and its short name.</summary>
        internal static string sm_gh = "ZenviNia";
        internal static string sm_ghShortName = "ZN";
    }
    internal static class ggStorageKeys
    {
        /// <summary>Chunk of a component's container the ids are stored in (see MinimizeUniqueIdsExternal).</summary>
        internal const string Chunk = "Storage";
    }
    internal static class ggGH
    {
        internal static string _ggAreaCategory_ = "Structural ";
        internal static string _ggSubCategoryStructurePreprocess_ = "Structure Preprocess";
        internal static string _ggSubCategoryLoads_ = "Loads";
        internal static Bitmap _ggDefaultIcon_ => Properties.Resources.Blank;
    }
    internal static class ComponentInfo
    {
        internal static string NamePrefix => Properties.Resources.ComponentPrefix;
        internal static string Category => CategoryNames.sm_gh;
        internal static string SubCategory = "Analysis";
        internal static Bitmap ComponentIcon => Properties.Resources.Blank;
    }
    internal static class ComponentResources
    {
        internal static string prefix => Properties.Resources.ComponentPrefix;
        internal static string category => CategoryNames.sm_gh;
        internal static string subCategory = "Element ";
        internal static Bitmap closedpath => Properties.Resources.Blank;
    }
    internal static class GHResources
    {
        internal static string Prefix => Properties.Resources.sPrefixLorvilor;
        internal static Bitmap LineIcon => Properties.Resources.Blank;
    }
    internal static class ggResource
    {
        internal static Bitmap seldaFenLineMdesh => Properties.Resources.Blank;
        internal static Bitmap seldaFenLinePropsd => Properties.Resources.Blank;
        internal static Bitmap seldaFenLocalcoordsd => Properties.Resources.Blank;
        internal static Bitmap seldaFenSurfaceMeshd => Properties.Resources.Blank;
    }
    /// <summary>Labels of the LORVILOR bake, line, surface and volume components.</summary>
    internal static class StringsGM
    {
        // Bake: model, path, force, scripts before and after.
        internal const string BakeModelName = "Model", BakeModelNick = "M", BakeModelDescription = "Structural analysis model to write";
        internal const string BakePathName = "Path", BakePathNick = "P", BakePathDescription = "Folder or file the model is written to";
        internal const string BakeForceName = "Force", BakeForceNick = "F", BakeForceDescription = "Write the model on every solution when true";
        internal const string BakeBeforeName = "Before", BakeBeforeNick = "B", BakeBeforeDescription = "Scripts run before the model is written";
        internal const string BakeAfterName = "After", BakeAfterNick = "A", BakeAfterDescription = "Scripts run after the model is written";
        internal const string Bake2ModelName = "Model", Bake2PathName = "Path", Bake2PathNick = "P", Bake2PathDescription = "Folder or file the model is written to";
        internal const string Bake2ForceName = "Force", Bake2ForceNick = "F", Bake2ForceDescription = "Write the model on every solution when true";
        internal const string Bake2ScriptsName = "Scripts", Bake2ScriptsNick = "S", Bake2ScriptsDescription = "Scripts run after the model is written";
        // Line: name, model, curve, mesh, merge and end-node flags, output line.
        internal const string LineTitlePrefix = "Create ", LineTitle = "Line", LineModelName = "Model", LineModelNick = "M";
        internal const string LineCurveName = "Curve", LineCurveNick = "C", LineMeshName = "Mesh", LineMeshNick = "Msh", LineMeshDescription = "Mesh information (i.e. LorvilorMesh)";
        internal const string LineMergeName = "Merge", LineMergeStartName = "Merge P0", LineMergeStartNick = "P0", LineMergeStartDescription = "Merge the start node with a node found within the model tolerance if true";
        internal const string LineMergeEndName = "Merge P1", LineMergeEndNick = "P1", LineMergeEndDescription = "Merge the end node with a node found within the model tolerance if true";
        internal const string LineOutputName = "Line", LineOutputNick = "L", LineOutputDescription = "The structural line created";
        // Surfaces: name, model, brep, mesh, output surfaces.
        internal const string SurfacesTitlePrefix = "Model ", SurfacesTitle = "Surfaces", SurfacesModelName = "Model", SurfacesModelNick = "M", SurfacesModelDescription = "Structural analysis model the surfaces are added to";
        internal const string SurfacesBrepName = "Brep", SurfacesBrepNick = "B", SurfacesMeshNick = "M", SurfacesMeshDescription = "Surface mesh of the surfaces (optional)";
        internal const string SurfacesOutputName = "Surfaces", SurfacesOutputNick = "S";
        // Volume: name, model, solid brep, mesh, output volume, error.
        internal const string VolumeTitlePrefix = "Create ", VolumeTitle = "Volume", VolumeModelName = "Model", VolumeModelNick = "M", VolumeModelDescription = "Structural analysis model the volume is added to";
        internal const string VolumeBrepName = "Brep", VolumeBrepNick = "B", VolumeMeshNick = "M", VolumeMeshDescription = "Volume mesh of the volume (optional)";
        internal const string VolumeOutputName = "Volume", VolumeOutputNick = "V", VolumeNotSolidError = "The brep is not a closed solid";
    }
    /// <summary>Labels of the oldest LORVILOR bake component.</summary>
    internal static class StringsGMHS
    {
        internal const string ModelName = "Model", ModelNick = "M", ModelDescription = "Structural analysis model to write";
        internal const string PathName = "Path", PathNick = "P", PathDescription = "Folder or file the model is written to";
        internal const string PathOutputName = "Path", PathOutputNick = "P", SuccessName = "Success", SuccessNick = "OK";
        internal const string NoModelError = "No analysis model given";
    }
    /// <summary>Outputs and messages of the LORVILOR bake components.</summary>
    internal static class StringsBakeOutput
    {
        internal const string PathName = "Path", PathNick = "P", Bake2PathName = "Path", Bake2PathNick = "P", SuccessName = "Success", SuccessNick = "OK";
        internal const string NoModelError = "No analysis model given", Bake2NoModelError = "No analysis model given";
        /// <summary>A document path starting with this is taken relative to the folder of the saved canvas.</summary>
        internal const string RelativePathMarker = ".", Bake2RelativePathMarker = ".";
    }
}
