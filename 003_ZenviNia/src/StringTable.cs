/// <summary>
/// The program's hidden strings. They are not decoded here: each call returns a marker naming its
/// key, e.g. "[19583]".
/// </summary>
internal static class StringTable
{
    internal static string Get(int key) { return "[" + key.ToString() + "]"; }
    internal static string ppk(int key) { return "[" + key.ToString() + "]"; }
}
