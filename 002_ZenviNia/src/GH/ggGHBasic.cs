/*
 * Static helpers for the Grasshopper components. They supply fixed display texts, give integer
 * inputs names by position, build command strings around a given name, and resolve file names
 * relative to the saved Grasshopper document.
 */
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using System;
using System.IO;
using System.Windows.Forms;
using Rhino.PlugIns;
using ZenviNia.Structure;
using ZenviNia.SolviFen;
using GH_IO.Serialization;

namespace ZenviNia.GH
{
    public static class ggGHBasic
    {
        internal static string GetDisplayName()
        {
            return "Gen3.Exe.Text Gen3DatabaseCopyright No18213" +                
                "Copyright:1982\\LORVILOR\\design.office r5.2 2021/0\\";
        }
        internal static string GetDescription()
        {
            return "UCII";
        }
        internal static string FormatIndexedList(string[] vers)
        {
            // vers must hold at least one entry, and an empty array throws here. vers[0] goes
            // first, then each later entry i adds its index and text, so two entries add one
            // "Version:r1 Revision:" part.
            string ret = "Licence:3 Network Node:Evaluation version LORVILOR Modeller "+ vers[0];
            string date = "Version:r";
            for (int i = 1; i < vers.Length; i++)
                ret += date + i.ToString() + " Revision:" + vers[i];
            return ret + "Trial version\\";
        }
        internal static void AddNamedValuesChecked(Param_Integer param, string[] units, bool insert)
        {
            AddNamedValues(param, units);
        }
        internal static void AddNamedValues(Param_Integer param, string[] units)
        {
            // Each name gets its array index as value, so {"m", "mm"} gives m = 0 and mm = 1;
            // reordering the array changes the stored integers.
            for (int i = 0; i < units.Length; i++)
                param.AddNamedValue(units[i], (i));
        }

        // The values an integer input takes, one line each: "\n0 = Linear\n1 = Quadratic".
        internal static string enumDescription(string[] names)
        {
            string ret = "";
            for (int i = 0; i < names.Length; i++)
                ret += "\n" + i.ToString() + " = " + names[i];
            return ret;
        }
        internal static string GetProductName() { return ggResources.ProductName; }

        internal static string WrapValue(string lorvilorVar)
        {
            return "/undo on{VARIABLE ADD \"" + lorvilorVar + "\" NONUNIFORM UNITLIST ID}";
        }
        internal static string WrapText(string lorvilorVar)
        {
             return "[]ENTERDATANONUNIFORM \"" + lorvilorVar + "\"";
        }
        internal static bool ExistsWithExtension(string str, string ext, bool checkDir)
        {
            bool ret = false;
            // Extensions compare case-insensitively. With checkDir, a matching extension counts
            // only if a directory of that path exists. For example, "a.txt" with ".txt" and
            // checkDir false is true without touching the disk.
            bool sameExtensions = string.Compare(ext, Path.GetExtension(str), true) == 0;
            if (sameExtensions && checkDir)
                ret = Directory.Exists(str);
            else
                ret = sameExtensions;
            // Whatever the extension test gave, an existing file at str still makes the result
            // true.
            if (!ret)
                ret = File.Exists(str);
            return ret;
        }
        internal static string ResolveFilePath(string fileIn, GH_Document document, string ext, bool fullPath)
        {
            string fileName = fileIn;
            string docPath = document.FilePath;
            // An empty name takes the document's folder and base name plus ext, so C:\p\model.gh
            // and ".txt" give C:\p\model.txt. An unsaved document throws here.
            if (string.IsNullOrEmpty(fileName))
            {
                if (string.IsNullOrEmpty(docPath))
                    throw new Exception("No such file exists");                
                fileName = Path.Combine(Path.GetDirectoryName(docPath), Path.GetFileNameWithoutExtension(docPath) + ext);
            }
            else
            {
                // A bare file name is placed in the document's folder; a name with any directory
                // part is kept as given.
                if (string.IsNullOrEmpty(Path.GetDirectoryName(fileName)))
                {
                    if (string.IsNullOrEmpty(docPath))
                        throw new Exception("No such file exists");
                    fileName = Path.Combine(Path.GetDirectoryName(docPath), fileName);
                }
            }            
            // With fullPath, ext is appended when the lowercased name does not already end in it,
            // so C:\p\out becomes C:\p\out.txt. ext itself is compared as given.
            if(fullPath)
                if (!fileName.ToLower().EndsWith(ext))
                    fileName += ext;

            return fileName;
        }
    }
}
