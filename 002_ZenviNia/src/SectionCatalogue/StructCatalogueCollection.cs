/*
 * Keeps a sorted map of region collections that is filled on first use, and walks it to build an
 * indented outline of region, profile and section titles.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

using System.Xml.Serialization;

namespace ZenviNia.SectionCatalogue
{ 
    public partial class StructCatalogueCollection
    {
        /// <summary>
        /// Stays null until fillCatalogueCollection runs; both members below check for null before
        /// using it.
        /// </summary>
        private SortedDictionary<string, StructRegCollection> regionList;
        internal void initializeCollection()
        {
        }
        internal SortedDictionary<string, StructRegCollection> mRegionList
        {
            // The first read calls fillCatalogueCollection, and later reads skip the fill while
            // the field is non-null.
            get { if (regionList == null) fillCatalogueCollection(); return regionList; }
        }
        public void getTitles()
        {
            string Str = "";
            if (regionList == null)
                fillCatalogueCollection();
            // Regions come out in the SortedDictionary's key order.
            foreach (StructRegCollection item in regionList.Values)
            {
                Str += item.mStrTitle + System.Environment.NewLine;
                foreach (StructPropCollection item2 in item.profileList.Values)
                {
                    // Indentation shows the nesting: regions start at the margin, profiles two
                    // spaces in, and section entries five spaces in with a dash.
                    Str += "  " + item2.mStrTitle + System.Environment.NewLine;
                    foreach (ZenviNia.Structure.Props.StructBaseProperties item3 in item2.mSectLib.Values)
                        Str += "     - " + item3.Title + System.Environment.NewLine;
                }
            }                
        }
    }
}
