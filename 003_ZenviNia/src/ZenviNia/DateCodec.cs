using System;

namespace ZenviNia
{
    /// <summary>
    /// Hides the last-run date kept in the settings. The codec is not part of this build: both
    /// members throw NotSupportedException.
    /// </summary>
    internal static class DateCodec
    {
        internal static string DenoisedString(string text) { throw new NotSupportedException("DateCodec: the hidden date codec is not available."); }
        internal static string NoisedString(string text) { throw new NotSupportedException("DateCodec: the hidden date codec is not available."); }
    }
}
