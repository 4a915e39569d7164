using System;

namespace ZenviNia
{
    internal static class PluginIds
    {
        /// <summary>The Rhino plug-in that must be loaded before the components load: this plug-in.</summary>
        internal static Guid ID => ggPluginAssembly.mPlugInID;
    }
}
