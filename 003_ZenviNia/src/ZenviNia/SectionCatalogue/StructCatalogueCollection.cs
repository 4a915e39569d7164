/*
 * Lazily loads a string-keyed catalogue of region collections and walks it to build a tab-indented
 * text outline of region, profile and section titles.
 */
using ZenviNia.Structure;
using ZenviNia.Structure.Props;
using System.Collections.Generic;
using System.IO.Compression;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace ZenviNia.SectionCatalogue
{
    public partial class StructCatalogueCollection
    {
        internal void Placeholder()
        {
        }

        /// <summary>
        /// Stays null until first needed; both StructRegs and getTitles check it before reading.
        /// </summary>
        SortedDictionary<string, StructRegCollection> regionCollections = null;

        internal SortedDictionary<string, StructRegCollection> StructRegs
        {
            get
            {
                // Loading is deferred to the first read of this property.
                if (regionCollections == null)
                    fillCatalogueCollection();
                return regionCollections;
            }
        }

        public void getTitles()
        {
            string s = "";
            if (regionCollections == null)
                fillCatalogueCollection();
            foreach (StructRegCollection ci in regionCollections.Values)
            {
                // Each nesting level adds one tab: regions at none, profiles at one, sections at
                // two, every title ending in a newline.
                s += ci.mStrTitle + "\n";
                foreach (StructPropCollection pp in ci.profileList.Values)
                {
                    s += "\t" + pp.mStrTitle + "\n";
                    foreach (StructBaseProperties sp in pp.mSectLib.Values)
                    {
                        s += "\t\t" + sp.Title + "\n";
                    }
                }
            }
        }
    }
}
