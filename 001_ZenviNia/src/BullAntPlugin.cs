/*
 * Holds identity constants for another plug-in; ggPluginAssembly uses its Guid to look up and
 * store a shared license-acceptance setting.
 */
using System;

namespace ZenviNia {
  static class BullAntPlugin {
    internal static Guid mPlgInGuid = new Guid("0B2413D8-027C-4212-878E-6A8D9A9D375C");
    internal static string mName = "BullAnt";
    internal static string mGHSubCat = "BullAnt";
    internal static string mGHProfileCat = "MelmeBex";
    internal static string mGHProfileSubCat = " Profiles";
    internal static string mGHCat = "MelmeBex";
  }
}
