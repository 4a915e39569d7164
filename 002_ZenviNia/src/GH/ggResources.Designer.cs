namespace ZenviNia.GH
{
    internal class ggResources
    {
        internal static string Category = "BakeModel";
        internal static string DefaultName = ggGlobalSettings.DefaultModelName;
        internal static System.Drawing.Bitmap Icon01 = Properties.Resources.qao;
        internal static System.Drawing.Bitmap Icon02 = Properties.Resources.qaf;
        internal static System.Drawing.Bitmap Icon03 = Properties.Resources.qaj;
        internal static System.Drawing.Bitmap Icon04 = Properties.Resources.qai;
        internal static System.Drawing.Bitmap Icon05 = Properties.Resources.qan;
        internal static System.Drawing.Bitmap Icon06 = Properties.Resources.qap;
        internal static System.Drawing.Bitmap Icon07 = Properties.Resources.qaq;
        internal static System.Drawing.Bitmap Icon08 = Properties.Resources.qal;
        internal static System.Drawing.Bitmap Icon09 = Properties.Resources.qae;
        internal static System.Drawing.Bitmap Icon10 = Properties.Resources.qag;
        internal static System.Drawing.Bitmap Icon11 = Properties.Resources.qah;
        internal static System.Drawing.Bitmap Icon12 = Properties.Resources.BakeModel;
        internal static System.Drawing.Bitmap Icon13 = Properties.Resources.qax;
        internal static string SubCategoryName = "Model";
        internal static string ProductName = "Analysis Model";
        internal static string SubCategory = "Model";
        internal static string Text1 = "";
        internal static string Text2 = "";
        internal static string Text3 = "";
        internal static string Text4 = "";
    }
}
