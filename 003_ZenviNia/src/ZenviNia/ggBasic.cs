using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;

namespace ZenviNia
{
    /// <summary>
    /// Shared number formats, constants and small helpers.
    /// </summary>
    public static class ggBasic
    {
        public static readonly double TWOPI = 2 * Math.PI;
        public static readonly double DEGREES_TO_RADIANS = Math.PI / 180.0;
        /// <summary>Culture-independent format for reading and writing numbers.</summary>
        public static readonly CultureInfo ci = CultureInfo.InvariantCulture;
        public static readonly NumberFormatInfo niDOT = new NumberFormatInfo() { NumberDecimalSeparator = ".", NumberGroupSeparator = "" };
        public static readonly NumberFormatInfo niCOMMA = new NumberFormatInfo() { NumberDecimalSeparator = ",", NumberGroupSeparator = "" };
        /// <summary>The number format in use; callers switch it and set it back.</summary>
        public static NumberFormatInfo ni = niDOT;

        /// <summary>Writes a line to the Rhino command line.</summary>
        public static void printMessage(string message)
        {
            Rhino.RhinoApp.WriteLine(message);
        }

        /// <summary>
        /// Reduces text to ASCII: accents are dropped ("é" gives "e") and other characters
        /// outside ASCII are left out.
        /// </summary>
        public static string ASCII(string text)
        {
            StringBuilder sb = new StringBuilder(text.Length);
            foreach (char c in text.Normalize(NormalizationForm.FormD))
                if (c < 128)
                    sb.Append(c);
            return sb.ToString();
        }

        /// <summary>
        /// Reads the number at the start of text, e.g. "12.5mm" gives 12.5; length receives the
        /// count of characters read. No number gives 0.
        /// </summary>
        public static double extractInitialNumber(string text, ref int length)
        {
            text = text.TrimStart();
            int i = 0;
            if (i < text.Length && (text[i] == '-' || text[i] == '+'))
                i++;
            while (i < text.Length && (char.IsDigit(text[i]) || text[i] == '.'))
                i++;
            double value;
            if (!double.TryParse(text.Substring(0, i), NumberStyles.Float, ci, out value))
            {
                length = 0;
                return 0;
            }
            length = i;
            return value;
        }

        /// <summary>
        /// Colour of a contour value from 0 to 1: blue at 0 through green to red at 1.
        /// </summary>
        public static Color contourColour(double t)
        {
            if (double.IsNaN(t))
                t = 0;
            t = Math.Max(0, Math.Min(1, t));
            if (t < 0.5)
                return Color.FromArgb(0, (int)(510 * t), (int)(255 * (1 - 2 * t)));
            return Color.FromArgb((int)(510 * (t - 0.5)), (int)(255 * (2 - 2 * t)), 0);
        }

        /// <summary>
        /// A relative path is taken from baseDirectory; a rooted path is returned unchanged.
        /// </summary>
        public static string resolveDirectoryPath(string path, string baseDirectory)
        {
            if (Path.IsPathRooted(path) || string.IsNullOrEmpty(baseDirectory))
                return path;
            return Path.GetFullPath(Path.Combine(baseDirectory, path));
        }
    }
}
