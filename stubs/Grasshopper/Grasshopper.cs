// Plain stand-in for the Grasshopper host: application services and canvas types (the canvas is not rebuilt; no canvas is ever active).
using System.Drawing;
using System.Windows.Forms;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;

namespace Grasshopper
{
    public static class Instances
    {
        public static GH_Canvas ActiveCanvas => null;
        public static GH_ComponentServer ComponentServer { get; } = new GH_ComponentServer();
        public static GH_DocumentServer DocumentServer { get; } = new GH_DocumentServer();
    }

    public static class CentralSettings
    {
        public static int PreviewPlaneRadius { get; set; } = 5;
    }
}

namespace Grasshopper.GUI
{
    public class GH_CanvasMouseEvent
    {
        public MouseButtons Button { get; set; }
        public PointF CanvasLocation { get; set; }
    }

    public static class GH_FontServer
    {
        private static Font s_standard;
        public static Font Standard => s_standard ?? (s_standard = new Font(FontFamily.GenericSansSerif, 8f));
        public static Size MeasureString(string text, Font font) => TextRenderer.MeasureText(text, font);
    }
}

namespace Grasshopper.GUI.Canvas
{
    public enum GH_CanvasChannel { Objects }
    public enum GH_ObjectResponse { Ignore, Capture, Release, Handled }
    public enum GH_Palette { Normal, Hidden, Grey, Black }

    public sealed class GH_PickBox { }

    public class GH_Canvas
    {
        public delegate void DocumentChangedEventHandler(GH_Canvas sender, GH_CanvasDocumentChangedEventArgs e);
        public event DocumentChangedEventHandler DocumentChanged;
        public Graphics Graphics => null;
        public GH_Viewport Viewport { get; } = new GH_Viewport();
        public void Refresh() { }
    }

    public class GH_CanvasDocumentChangedEventArgs
    {
        public GH_Document NewDocument { get; set; }
    }

    public class GH_Viewport
    {
        public float Zoom { get; set; } = 1f;
        /// <summary>
        /// Always true here, whereas Grasshopper checks the region, widened by padding, against the
        /// visible part of the canvas.
        /// </summary>
        public bool IsVisible(ref RectangleF region, float padding) => true;
    }

    public class GH_Capsule : System.IDisposable
    {
        private GH_Capsule(RectangleF box) { Box = Rectangle.Round(box); }
        public Rectangle Box { get; }
        public static GH_Capsule CreateCapsule(RectangleF box, GH_Palette palette) => new GH_Capsule(box);
        public static GH_Capsule CreateTextCapsule(RectangleF box, RectangleF textBox, GH_Palette palette, string text) => new GH_Capsule(box);
        public static GH_Capsule CreateTextCapsule(RectangleF box, RectangleF textBox, GH_Palette palette, string text, int radius, int highlight) => new GH_Capsule(box);
        public void AddOutputGrip(float y) { }
        public void Render(Graphics graphics, bool selected, bool locked, bool hidden) { }
        public void Dispose() { }
    }
}
