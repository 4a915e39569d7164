using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using GH_IO.Serialization;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.PlugIns;
using Xunit;
using ZenviNia.GH;
using ZenviNia.GH.Structure;
using ZenviNia.Structure;

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Declared here so the compiler finds the attribute by name and runs the marked method when
    /// the module loads.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    sealed class ModuleInitializerAttribute : Attribute { }
}

namespace ZenviNia.Tests
{
    // The Rhino plug-in the Grasshopper loader asks for (PluginIds.ID). It is registered as the test assembly loads, before the
    // plug-in objects other tests make with that id, and loaded the way the host does when GrasshopperLoad first runs.
    [Guid("0A49C87E-A441-48E0-A51D-14BB635DAD93")]
    public class RhinoPlugInHost : PlugIn
    {
        /// <summary>
        /// Set once by Register and used as the target of the reflected OnLoad call.
        /// </summary>
        internal static RhinoPlugInHost Instance;
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Register() { Instance = new RhinoPlugInHost(); }
    }

    static class GrasshopperLoad
    {
        internal static readonly GH_LoadingInstruction BeforeLoad, AfterLoad;
        /// <summary>
        /// The loader is asked once before OnLoad and once after; OnLoad is not public, so it is
        /// called by reflection with an empty string argument.
        /// </summary>
        static GrasshopperLoad()
        {
            BeforeLoad = new ggGHInit().PriorityLoad();
            typeof(PlugIn).GetMethod("OnLoad", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(RhinoPlugInHost.Instance, new object[] { "" });
            AfterLoad = new ggGHInit().PriorityLoad();
        }
    }

    public class GrasshopperTests
    {
        [Fact]
        public void LoaderAbortsUntilTheRhinoPlugInIsLoaded()
        {
            // Abort before and Proceed after shows that the loader waits on the plug-in being
            // loaded.
            Assert.Equal(GH_LoadingInstruction.Abort, GrasshopperLoad.BeforeLoad);
            Assert.Equal(GH_LoadingInstruction.Proceed, GrasshopperLoad.AfterLoad);
        }

        // README example: Grasshopper loads the assembly, a document holds one component (seldaFenCreateRigidLink) with its input
        // set, and the solution gives its output.
        [Fact]
        public void ComponentSolvesInADocument()
        {
            Assert.Equal(GH_LoadingInstruction.Proceed, GrasshopperLoad.AfterLoad);
            // The component is emitted by its guid only after its assembly is loaded; its input
            // takes persistent data and NewSolution(true) computes it, so the output holds one
            // item.
            Assert.True(Grasshopper.Instances.ComponentServer.LoadAssembly(typeof(ggGHInit).Assembly));
            GH_Component link = (GH_Component)Grasshopper.Instances.ComponentServer.EmitObject(new Guid("53fe5db2-5289-4318-b0e1-95fc33c363cc"));
            GH_Document doc = new GH_Document();
            Grasshopper.Instances.DocumentServer.AddDocument(doc);
            doc.AddObject(link, false, 0);
            ((GH_PersistentParam<IGH_Goo>)link.Params.Input[0]).SetPersistentData("Link A");
            doc.NewSolution(true);
            IGH_Goo output = link.Params.Output[0].VolatileData.AllData(true).Single();
            Console.WriteLine(link.Name + ": " + output);
            Assert.Equal("Link A", ((GH_RigidLink)output).Value.Name);
        }

        [Fact]
        public void GooCastsToAndFromTheObjectItCarries()
        {
            StructConstraint link = new StructConstraint() { Index = 7 };
            GH_RigidLink goo = new GH_RigidLink();
            Assert.True(goo.CastFrom(link));
            StructConstraint back = null;
            // CastTo gives back the same instance, not a copy, and casting to GH_Integer gives its
            // Index, 7.
            Assert.True(goo.CastTo(ref back));
            Assert.Same(link, back);
            GH_Integer id = null;
            Assert.True(goo.CastTo(ref id));
            Assert.Equal(7, id.Value);
            // A node restraint is a different kind of object, so CastFrom refuses it.
            Assert.False(goo.CastFrom(new StructNodeRestraint()));
        }

        [Fact]
        public void SettingsReadWhileADefinitionOpensReachTheDocument()
        {
            Assert.Equal(GH_LoadingInstruction.Proceed, GrasshopperLoad.AfterLoad);
            GH_Archive saved = new GH_Archive();
            saved.GetRootNode.SetBoolean("BakeToClipboard", true);
            // The bake component is read before its document exists, then the document is added.
            Assert.True(new GH_GGBakeStructure().Read(saved.GetRootNode));
            GH_Document doc = new GH_Document();
            Grasshopper.Instances.DocumentServer.AddDocument(doc);
            Assert.True(doc.Objects.OfType<ggGHSettingsDocObject>().Single().BakeOptions.PlaceInClipboard);
        }

        [Fact]
        public void SettingsBakeOptionsSurviveWriteAndRead()
        {
            ggGHSettingsDocObject settings = new ggGHSettingsDocObject();
            // Both flags are flipped from their starting values so the read cannot pass on
            // defaults.
            settings.BakeOptions.PlaceInClipboard = !settings.BakeOptions.PlaceInClipboard;
            settings.BakeOptions.NewFile = !settings.BakeOptions.NewFile;
            GH_Archive archive = new GH_Archive();
            Assert.True(settings.Write(archive.GetRootNode));
            string path = Path.GetTempFileName();
            // The archive goes through a real file so the round trip covers what is written to
            // disk, not just memory.
            archive.WriteToFile(path, true, false);
            GH_Archive read = new GH_Archive();
            Assert.True(read.ReadFromFile(path));
            File.Delete(path);
            ggGHSettingsDocObject loaded = new ggGHSettingsDocObject();
            Assert.True(loaded.Read(read.GetRootNode));
            Assert.Equal(settings.BakeOptions.PlaceInClipboard, loaded.BakeOptions.PlaceInClipboard);
            Assert.Equal(settings.BakeOptions.NewFile, loaded.BakeOptions.NewFile);
        }
    }
}
