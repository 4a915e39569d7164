using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ZenviNia.Ifc;
using ZenviNia.Structure.Props;

namespace ZenviNia.SectionCatalogue
{
    public partial class StructCatalogueCollection
    {
        // Loads the sections of the user profile folder into a new set of regions.
        internal void fillCatalogueCollection()
        {
            regionCollections = new SortedDictionary<string, StructRegCollection>();
            LoadCatalogueFolder(null);
        }
    }

    // One family of catalogue sections (for example one shape series of a region), keyed by designation.
    public class StructPropCollection
    {
        public string mStrTitle;
        public string abrev;
        public SortedDictionary<string, StructBaseProperties> mSectLib = new SortedDictionary<string, StructBaseProperties>(StringComparer.OrdinalIgnoreCase);
        public StructPropCollection(string title, string abbreviation)
        {
            mStrTitle = title ?? ""; abrev = abbreviation ?? "";
        }
        public override string ToString() { return mStrTitle; }
        // A section with the designation of one already held replaces it.
        internal void insertProp(StructBaseProperties prop)
        {
            if (prop != null && !string.IsNullOrEmpty(prop.Title))
                mSectLib[prop.Title] = prop;
        }
        // All sections of the family when its title is the given name, else those whose designation starts with it.
        internal List<StructBaseProperties> getPropertiesFromProfile(string strProfileName)
        {
            if (string.IsNullOrEmpty(strProfileName) || string.Compare(strProfileName, mStrTitle, true) == 0 || string.Compare(strProfileName, abrev, true) == 0)
                return mSectLib.Values.ToList();
            return mSectLib.Values.Where(x => x.Title.StartsWith(strProfileName, StringComparison.OrdinalIgnoreCase)).ToList();
        }
        // Designation of the first I section whose depth and width match the shape's within tol, or "".
        internal string SearchShapeName(StructIProperties shape, double tol)
        {
            foreach (KeyValuePair<string, StructBaseProperties> kv in mSectLib)
            {
                StructIProperties ip = kv.Value as StructIProperties;
                if (ip != null && Math.Abs(ip.h - shape.h) <= tol && Math.Abs(ip.b - shape.b) <= tol)
                    return kv.Key;
            }
            return "";
        }
        // Menu of the family with one item per section; the item's tag is the section.
        internal ToolStripMenuItem buildTSMenu(EventHandler eh)
        {
            ToolStripMenuItem menu = new ToolStripMenuItem(mStrTitle);
            foreach (KeyValuePair<string, StructBaseProperties> kv in mSectLib)
                menu.DropDownItems.Add(new ToolStripMenuItem(kv.Key, null, eh) { Tag = kv.Value });
            return menu;
        }
        // Writes each section as a profile definition, dimensions multiplied by scale.
        internal void Export(DatabaseIfc db, string region, double scale)
        {
            foreach (StructBaseProperties sp in mSectLib.Values)
                sp.CreateProfileDef(db, sp.Title, scale, new List<int>());
        }
    }
}
