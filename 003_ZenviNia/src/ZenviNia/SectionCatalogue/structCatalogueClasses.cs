/*
 * Loads structural section catalogues from a folder into a dictionary of regions. Each region
 * holds named profile collections. Catalogues come from IFC files, read as a project library or as
 * loose profile definitions, and from Rhino 3dm files whose layers become categories and whose
 * curves or brep borders become user-curve sections scaled to meters. FindSectionProperties turns
 * a designation into a category and profile name and passes them to LookupProperties.
 * LookupProperties searches the regions through StructRegCollection.FindProperty and, failing
 * that, builds parametric RHS, CHS or angle properties from the name. FindDesignation works the
 * other way, from a shape and area to a name, and the menu and IFC export methods walk the same
 * region structure.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ZenviNia.Ifc;
using ZenviNia.Structure;
using ZenviNia.Structure.Props;
using ZenviNia.STEP;
using ZenviNia.SolviFen;
using Rhino.FileIO;
using Rhino;
using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino.Display;
using Rhino.Render;

namespace ZenviNia.SectionCatalogue
{
    public partial class StructCatalogueCollection
    {
        /// <summary>
        /// Default catalogue folder: the roaming application data folder combined with two fixed
        /// path segments taken from the string table.
        /// </summary>
        public static string getUserProfDir()
        {
			return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), StringTable.ppk(179612), StringTable.ppk(179688));
        }

        internal bool LoadCatalogueFolder(string strDir)
        {
			// A null or empty argument falls back to the user profile folder.
			string dir = string.IsNullOrEmpty(strDir) ? StructCatalogueCollection.getUserProfDir() : strDir;
            // Returns false only when the folder is missing; otherwise the result is true even if
            // no file in it could be loaded.
            if (Directory.Exists(dir) == false)
                return false;
            DirectoryInfo dirInfo = new DirectoryInfo(dir);
            // First pass: every file matching a string-table search pattern is opened as an IFC
            // database.
            foreach (FileInfo fileInfo in dirInfo.GetFiles(StringTable.ppk(179703)))
            {
                string path = Path.Combine(dir, fileInfo.Name);
                string title = Path.GetFileNameWithoutExtension(fileInfo.Name);
                // Any exception while reading one file ends work on that file and moves on to the
                // next; regions and collections already added from it before the throw stay in
                // regionCollections.
                try
                {
                    DatabaseIfc db = new DatabaseIfc(path);
                    // The context is a project library only for library-style files; for others
                    // lib stays null, lstTypes stays empty and the file goes straight to the
                    // loose-profile scan.
                    IfcProjectLibrary lib = db.Context as IfcProjectLibrary;
                    StructRegCollection regionCollection = null;
                    string strCat = fileInfo.Name;
                    bool bFound = false;
                    List<IfcElementType> lstTypes = new List<IfcElementType>();
                    if (lib != null)
                        lstTypes.AddRange(lib.Declares.SelectMany(x => x.RelatedDefinitions).OfType<IfcElementType>());
                    if (lstTypes.Count > 0)
                    {
                        // The region is named after the library, and assigning by title replaces
                        // any region already stored under that title, including one from an
                        // earlier file.
                        regionCollection = new StructRegCollection(lib.Name);
                        regionCollections[regionCollection.mStrTitle] = regionCollection;
                        foreach (IfcRelDeclares relDecl in lib.Declares)
                        {
                            foreach (IfcElementType et in relDecl.RelatedDefinitions.OfType<IfcElementType>())
                            {
                                // A type with nested children acts as a category: each nested
                                // element type gives one section, grouped under a collection named
                                // after the parent type.
                                if (et.IsNestedBy.Count() > 0)
                                {
                                    foreach (IfcRelNests relNest in et.IsNestedBy)
                                    {
                                        // FindProfile matches titles case-insensitively, so
                                        // parents whose names differ only in case share one
                                        // collection.
                                        StructPropCollection profileCollection = regionCollection.FindProfile(et.Name);
                                        if (profileCollection == null)
                                        {
                                            profileCollection = new StructPropCollection(et.Name, "");
                                            regionCollection.AddProfile(profileCollection);
                                        }
                                        foreach (IfcElementType objDef in relNest.RelatedObjects.OfType<IfcElementType>())
                                        {
                                            IfcMaterialProfile mp = objDef.MaterialSelect as IfcMaterialProfile;
                                            if (mp != null)
                                            {
                                                // bFound is set as soon as a material profile is
                                                // seen, even when CreateFromProfile returns null, so
                                                // such a file still skips the second pass.
                                                bFound = true;
                                                StructBaseProperties prof = StructBaseProperties.CreateFromProfile(mp.Profile);
                                                if (prof != null)
                                                {
                                                    prof.mIsCatalogue = true;
                                                    profileCollection.insertProp(prof);
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // A type without nesting puts its own section into a
                                    // collection named after the library itself.
                                    IfcMaterialProfile mp = et.MaterialSelect as IfcMaterialProfile;
                                    if (mp != null)
                                    {
                                        bFound = true;
                                        StructBaseProperties prof = StructBaseProperties.CreateFromProfile(mp.Profile);
                                        if (prof != null)
                                        {
											StructPropCollection profileCollection = regionCollection.FindProfile(lib.Name);
                                            if (profileCollection == null)
                                            {
                                                profileCollection = new StructPropCollection(lib.Name, "");
                                                regionCollection.AddProfile(profileCollection);
                                            }
                                            prof.mIsCatalogue = true;
                                            profileCollection.insertProp(prof);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // A file whose library gave at least one material profile is finished; any
                    // other IFC file falls through to the scan of loose profile definitions.
                    if (bFound)
                        continue;
                    // Second route: every IfcProfileDef in the database. Each one is placed by its
                    // external references, not by any library structure.
                    foreach (IfcProfileDef prof in db.OfType<IfcProfileDef>().ToList())
                    {
                        // Defaults for the region key and the category: both are the file name
                        // without its extension.
                        strCat = title;
                        string sToBeCat = title;
                        // Only the first external reference association is used. Its name becomes
                        // the region key. The category comes from the classification Sort or, for
                        // other references, from the name of that reference's own first external
                        // reference.
                        if (prof.HasExternalReference.Count > 0)
                        {
                            IfcExternalReference extRef = prof.HasExternalReference.First().RelatingReference;
                            if (extRef != null)
                            {
								strCat = extRef.Name;
                                IfcClassificationReference classRef = extRef as IfcClassificationReference;
                                if (classRef != null)
                                    sToBeCat = classRef.Sort;
                                else if (extRef.HasExternalReference.Count > 0)
                                {
                                    IfcExternalReference sectRef = extRef.HasExternalReference.First().RelatingReference;
                                    if (sectRef != null)
                                        sToBeCat = sectRef.Name;
                                }
                            }
                        }
                        // The region is created on demand and keyed by strCat, so profiles from
                        // several files with the same reference name merge into one region.
                        if (!regionCollections.TryGetValue(strCat, out regionCollection))
                        {
                            regionCollection = new StructRegCollection(strCat);
                            regionCollections[strCat] = regionCollection;
                        }
                        StructPropCollection profCollection = regionCollection.FindProfile(sToBeCat);
                        if (profCollection == null)
                        {
                            profCollection = new StructPropCollection(sToBeCat, "");
                            // Inserted straight into profileList under sToBeCat, which here equals
                            // the new collection's title, the same key AddProfile would use.
                            regionCollection.profileList[sToBeCat] = profCollection;
                        }
                        StructBaseProperties s = StructBaseProperties.CreateFromProfile(prof);
                        if (s != null)
                        {
                            s.mIsCatalogue = true;
                            profCollection.insertProp(s);
                        }
                    }
                }
                catch (Exception)
                { }
            }

            // Third pass: files matching a second pattern are read with Rhino's File3dm, and each
            // one becomes one region.
            foreach (FileInfo fileIn in dirInfo.GetFiles(StringTable.ppk(179708)))
            {
                // The region name is the file name with its last four characters dropped; a
                // 12-character name keeps its first 8.
                string strRegion = fileIn.Name.Substring(0, fileIn.Name.Length - 4);
                File3dm file3dm = File3dm.Read(Path.Combine(dir, fileIn.Name));
                // A file that File3dm cannot read is skipped without a message.
                if (file3dm == null)
                    continue;
                // Scale factor from the model's units to meters: a millimetre model gives 0.001,
                // so a 200 mm flange becomes 0.2.
                double units = RhinoMath.UnitScale(file3dm.Settings.ModelUnitSystem, UnitSystem.Meters);
                double tol = file3dm.Settings.ModelAbsoluteTolerance;
                // Uniform scale about the world origin, applied to each duplicated curve or brep.
                Transform xForm = Transform.Scale(Plane.WorldXY, units, units, units);
                StructRegCollection regionCollection = new StructRegCollection(strRegion);
                // pln is shared by all objects and overwritten by each TryGetPlane call.
                Plane pln = Plane.Unset;
                foreach( File3dmObject obj in file3dm.Objects)
                {
                    // The object's layer name decides its category. The title swaps one
                    // string-table token for another, and a new collection takes that title as
                    // both its title and its abbreviation.
                    string strCon = file3dm.Layers[obj.Attributes.LayerIndex].Name;
                    string strTitle = strCon.Replace(StringTable.ppk(179650), StringTable.ppk(179652));
                    StructPropCollection catalogueCollection = regionCollection.FindProfile(strTitle);
                    if( catalogueCollection == null)
                    {
                        catalogueCollection = new StructPropCollection(strTitle, strTitle);
                        regionCollection.AddProfile(catalogueCollection);
                    }
                    // The object name becomes the designation, with underscores turned into spaces
                    // and percent signs into hyphens: "A_B%C" becomes "A B-C".
                    string strProf = obj.Attributes.Name.Replace('_', ' ');
                    strProf = strProf.Replace('%', '-');
                    // Unnamed objects are reported with their layer and region and skipped; the
                    // collection for their layer has already been created, so it can remain empty.
                    if (strProf == "")
                    {
                        ggBasic.printMessage(StringTable.ppk(179654) + strCon + StringTable.ppk(179756) + strRegion + StringTable.ppk(179766));
                        continue;
                    }
                    Curve p = obj.Geometry as Curve;
                    if (p != null)
                    {
                        // The curve is duplicated so the transforms below leave the file's
                        // geometry untouched.
                        p = p.DuplicateCurve();
                        if (!p.IsPlanar())
                        {
                            ggBasic.printMessage(StringTable.ppk(179736) + strProf + StringTable.ppk(179820) + fileIn.Name + StringTable.ppk(179827));
                            continue;
                        }
                        // IsParallelTo returns 1 or -1 when the normal lies along +Z or -Z and 0
                        // otherwise, so only curves lying flat in a horizontal plane go through
                        // the change of basis between the world XY and YZ planes.
                        if(p.TryGetPlane(out pln))
                        {
                            if(pln.ZAxis.IsParallelTo(Vector3d.ZAxis) != 0)
                                p.Transform(Transform.ChangeBasis(Plane.WorldYZ, Plane.WorldXY));
                        }
                        // The unit scale comes after the basis change; both act about the world
                        // origin.
                        p.Transform(xForm);
                        StructUserCurveProperties curveProp = new StructUserCurveProperties(strProf, new List<Curve>(new Curve[] { p }));
                        if (curveProp != null)
                            catalogueCollection.insertProp(curveProp);
                        // continue ensures a curve object is never also tested as a brep.
                        continue;
                    }
                    Brep brep = obj.Geometry as Brep;
                    if (brep != null)
                    {
                        brep = brep.DuplicateBrep();
                        brep.Transform(xForm);
                        // Border curves come from the SolviFen helper on the brep, which has
                        // already been scaled; a null result skips the object.
                        List<Curve> crv = SolviFen.SolviFen.duplicateBrepBorders(brep);
                        if (crv == null)
                            continue;
                        // Planarity and the plane test use the first border only, and all borders
                        // are transformed together so inner loops stay aligned with the outer one.
                        if (!crv[0].IsPlanar())
                        {
                            ggBasic.printMessage(StringTable.ppk(179795) + strProf + StringTable.ppk(179820) + fileIn.Name + StringTable.ppk(179827));
                            continue;
                        }
                        if (crv[0].TryGetPlane(out pln))
                        {
                            if (pln.ZAxis.IsParallelTo(Vector3d.ZAxis) != 0)
                            {
                                for (int ii = 0; ii < crv.Count; ii++)
                                    crv[ii].Transform(Transform.ChangeBasis(Plane.WorldYZ, Plane.WorldXY));
                            }
                        }
                        StructUserCurveProperties brepProp = new StructUserCurveProperties(strProf, crv );
                        if (brepProp != null)
                            catalogueCollection.insertProp(brepProp);
                    }
                }
                // The region is stored only when it has at least one category, even an empty one,
                // and it replaces any region already stored under the same title.
                if (regionCollection.profileList.Count > 0)
                    regionCollections[regionCollection.mStrTitle] = regionCollection;
            }
			return true;
		}
        /// <summary>
        /// Looks up a region by its dictionary key. A null or empty name returns null without
        /// filling the collection.
        /// </summary>
        internal StructRegCollection FindRegion(string strRegion)
        {
            if (!string.IsNullOrEmpty(strRegion))
            {
                // regionCollections is filled lazily through fillCatalogueCollection when it is
                // still null.
                if (this.regionCollections == null)
                    fillCatalogueCollection();
                StructRegCollection regCollection = null;
                if(regionCollections.TryGetValue(strRegion, out regCollection))
                {
					return regCollection;
				}
			}
			return null;
        }
        /// <summary>
        /// Gathers the matching properties of every region. Unlike the lookups below, it does not
        /// fill regionCollections when that is null.
        /// </summary>
        internal List<StructBaseProperties> GetAllProperties(string strProfileName)
        {
            List<StructBaseProperties> lstProp = new List<StructBaseProperties>();
            foreach(StructRegCollection region in regionCollections.Values)
                lstProp.AddRange(region.GetProperties(strProfileName));
            return lstProp;
        }
        /// <summary>
        /// Turns a user designation into a catalogue lookup. Names shorter than two characters
        /// return null.
        /// </summary>
        internal StructBaseProperties FindSectionProperties(string strProfileName)
        {
            if (!string.IsNullOrEmpty(strProfileName) && strProfileName.Length >= 2)
            {
                string sC = strProfileName;
                // Only the first matching rewrite applies. Three suffixes move to the front and
                // drop the last three characters. A "U" followed by a digit gets a new prefix.
                // Three prefixes are replaced by a wrapper, dropping the first three characters
                // and adding a matching ending.
                if (sC.EndsWith(StringTable.ppk(179885)))
                    sC = StringTable.ppk(179885) + sC.Substring(0, sC.Length - 3);
                else if (sC.EndsWith(StringTable.ppk(179889)))
                    sC = StringTable.ppk(179889) + sC.Substring(0, sC.Length - 3);
                else if (sC.EndsWith(StringTable.ppk(179893)))
                    sC = StringTable.ppk(179893) + sC.Substring(0, sC.Length - 3);
                else if (sC[0] == 'U' && Char.IsDigit(sC[1]))
                    sC = StringTable.ppk(179897) + sC.Substring(1);
                else if (sC.StartsWith(StringTable.ppk(179901)))
                    sC = StringTable.ppk(179841) + sC.Substring(3) + StringTable.ppk(179842);
                else if (sC.StartsWith(StringTable.ppk(179844)))
                    sC = StringTable.ppk(179841) + sC.Substring(3) + StringTable.ppk(179848);
                else if (sC.StartsWith(StringTable.ppk(179850)))
                    sC = StringTable.ppk(179841) + sC.Substring(3) + StringTable.ppk(179854);
                // sB is the category key. Two known prefixes are used as is; otherwise leading
                // digits are skipped and the letters up to the next digit are taken, so "12AB34"
                // gives "AB".
                string sB = "";
                if( sC.StartsWith(StringTable.ppk(179856)))
                    sB = StringTable.ppk(179856);
                else if( sC.StartsWith(StringTable.ppk(179860)))
                    sB = StringTable.ppk(179860);
                else
                {
					int iStart = 0;
					if (Char.IsDigit(sC[0]))
					{
						iStart = 1;
						while (Char.IsDigit(sC[iStart]))
						{
							++iStart;
							if (iStart == sC.Length)
								break;
						}
					}
					int i = iStart;
					for (; i < sC.Length; ++i)
					{
						if (Char.IsDigit(sC[i]))
							break;
					}
					sB = sC.Substring(iStart, i - iStart);
                }

                // Two special prefixes are tried before the general lookup, and a hit is returned
                // without resetting its Title.
                if (sC.StartsWith(StringTable.ppk(179865)))
                {
                    StructBaseProperties rP = LookupProperties(StringTable.ppk(179865), sC);
                    if (rP != null)
                        return rP;
                }
                if( sC.StartsWith(StringTable.ppk(179866)))
                {
                    // The first three characters are dropped and a string-table suffix is appended
                    // before the lookup.
                    string sI = sC.Substring(3);
                    StructBaseProperties rP = LookupProperties(StringTable.ppk(179870), sI + StringTable.ppk(179870));
                    if (rP != null)
                        return rP;
                }
                // The general lookup and the fallbacks below run inside a try, so any exception in
                // them gives null.
                try
                {
                    StructBaseProperties prop = LookupProperties(sB, sC);
                    if (prop != null)
                    {
                        // The title is set back to the caller's original spelling, not the
                        // rewritten one.
                        prop.Title = strProfileName;
                        return prop;
                    }
                    // One exact name, compared case-insensitively, is redirected by a recursive
                    // call with another fixed name.
                    if (string.Compare(sC, StringTable.ppk(179940), true) == 0)
                        return FindSectionProperties(StringTable.ppk(179950));
                    if (sC.StartsWith(StringTable.ppk(179960)) || sC.StartsWith(StringTable.ppk(179965)) || sC.StartsWith(StringTable.ppk(179966)) || sC.StartsWith(StringTable.ppk(179907)))
                    {
                        // For four prefixes, the first two characters are a country code and the
                        // rest is split on separator characters. Exactly two pieces a and b give a
                        // lookup of a + country + b in a category built from that country code.
                        string stCountry = sC.Substring(0, 2);
                        string[] ssC = sC.Substring(2).Split(StringTable.ppk(179908).ToCharArray());
                        if( ssC.Length == 2)
                        {  
                            prop = LookupProperties(StringTable.ppk(179910) + stCountry, ssC[0] + stCountry + ssC[1]);
                            if (prop != null)
                                return prop;
                        }
                    }
                    // Last attempt: the category key with a fixed prefix added.
                    prop = LookupProperties(StringTable.ppk(179910) + sB, sC);
                    if (prop != null)
                        return prop;
                }
                catch (System.Exception)
                { }
            }
            return null;
        }
        /// <summary>
        /// Finds a section by category and profile name, first in the loaded regions and then by
        /// building parametric properties. It recurses with an empty category as a final fallback.
        /// </summary>
        internal StructBaseProperties LookupProperties(string strCategory, string strProf)
        {
            // One category is redirected recursively: a name that starts with it loses its first
            // three characters, and any other name loses its last three, before a new prefix is
            // added.
            if (strCategory == StringTable.ppk(179915))
                return LookupProperties(StringTable.ppk(179919), StringTable.ppk(179919) + (strProf.ToUpper().StartsWith(StringTable.ppk(179915)) ? strProf.Substring(3) : strProf.Substring(0, strProf.Length - 3)));
            // The token swap is applied to the copies strC and strP only; the parametric
            // constructors and titles below use the untouched strProf.
            string strC = strCategory.Replace(StringTable.ppk(179920), StringTable.ppk(179922));
            if (strC == StringTable.ppk(179924))
                strC = StringTable.ppk(179930);
            string strP = strProf.Replace(StringTable.ppk(179920), StringTable.ppk(179922));
            if (this.regionCollections == null)
                fillCatalogueCollection();
            // For one category, the profile is split on separator characters, and the number of
            // pieces picks the category used: two pieces pick one and any other count picks
            // another.
            if( strC == StringTable.ppk(180000))
            {
				string[] ssP = strProf.Split(StringTable.ppk(180004).ToCharArray());
                if(ssP != null)
                {
                    if (ssP.Length == 2)
                        strC = StringTable.ppk(180006);
                    else
                        strC = StringTable.ppk(179930);
                }
            }
            // Regions are searched in dictionary enumeration order, and the first hit wins.
            foreach (StructRegCollection region in regionCollections.Values)
            {
                StructBaseProperties prof = region.FindProperty(strC, strP );
                if (prof != null)
                {
                    prof.mIsCatalogue = true;
                    return prof;
                }
            }
            // For one category, a lowercase copy has its size suffix swapped for another. The
            // second chain is a separate if, so a name can be rewritten by both chains. The search
            // then uses the upper-cased result.
            if (string.Compare(strC, StringTable.ppk(179930), true) == 0)
            {
                string strT2 = strP.ToLower();
                if (strT2.EndsWith(StringTable.ppk(180012)))
                    strT2 = strT2.Substring(0, strT2.Length - 5) + StringTable.ppk(180018);
                else if (strT2.EndsWith(StringTable.ppk(180022)))
                    strT2 = strT2.Substring(0, strT2.Length - 6) + StringTable.ppk(180031);
                else if (strT2.EndsWith(StringTable.ppk(179970)))
                    strT2 = strT2.Substring(0, strT2.Length - 4) + StringTable.ppk(179977);
                else if (strT2.EndsWith(StringTable.ppk(179981)))
                    strT2 = strT2.Substring(0, strT2.Length - 6) + StringTable.ppk(179986);
                else if (strT2.EndsWith(StringTable.ppk(179993)))
                    strT2 = strT2.Substring(0, strT2.Length - 5) + StringTable.ppk(179999);
                else if (strT2.EndsWith(StringTable.ppk(180067)))
                    strT2 = strT2.Substring(0, strT2.Length - 3) + StringTable.ppk(180071);
                else if (strT2.EndsWith(StringTable.ppk(180075)))
                    strT2 = strT2.Substring(0, strT2.Length - 5) + StringTable.ppk(180081);
                if (strT2.EndsWith(StringTable.ppk(180085)))
                    strT2 = strT2.Substring(0, strT2.Length - 4) + StringTable.ppk(180018);
                else if (strT2.EndsWith(StringTable.ppk(180091)))
                    strT2 = strT2.Substring(0, strT2.Length - 4) + StringTable.ppk(180031);
                else if (strT2.EndsWith(StringTable.ppk(180033)))
                    strT2 = strT2.Substring(0, strT2.Length - 4) + StringTable.ppk(179977);
                else if (strT2.EndsWith(StringTable.ppk(180039)))
                    strT2 = strT2.Substring(0, strT2.Length - 4) + StringTable.ppk(179986);
                else if (strT2.EndsWith(StringTable.ppk(180045)))
                    strT2 = strT2.Substring(0, strT2.Length - 4) + StringTable.ppk(179999);
                else if (strT2.EndsWith(StringTable.ppk(180051)))
                    strT2 = strT2.Substring(0, strT2.Length - 4) + StringTable.ppk(180071);
                else if (strT2.EndsWith(StringTable.ppk(180057)))
                    strT2 = strT2.Substring(0, strT2.Length - 4) + StringTable.ppk(180081);
                foreach (StructRegCollection region in regionCollections.Values)
                {
                    StructBaseProperties prof = region.FindProperty(strC, strT2.ToUpper());
                    if (prof != null)
                    {
                        prof.mIsCatalogue = true;
                        prof.Title = strProf;
                        return prof;
                    }
                }
            }
            // The categories in these two groups, compared case-insensitively, give RHS properties
            // constructed directly from the profile name, without any catalogue hit.
            if (string.Compare(strCategory, StringTable.ppk(180063), true) == 0 || string.Compare(strCategory, StringTable.ppk(180131), true) == 0 || string.Compare(strCategory, StringTable.ppk(180139), true) == 0 || 
                    string.Compare(strCategory, StringTable.ppk(180144), true) == 0 || string.Compare(strCategory, StringTable.ppk(180152), true) == 0 || string.Compare(strCategory, StringTable.ppk(180096), true) == 0 || string.Compare(strCategory, StringTable.ppk(180107), true) == 0 )
            {
                StructRHSProperties rhsBrit = new StructRHSProperties(strProf);
                rhsBrit.mIsCatalogue = true;
                rhsBrit.Title = strProf;
                return rhsBrit;
            }
            if (string.Compare(strCategory, StringTable.ppk(180114), true) == 0 || string.Compare(strCategory, StringTable.ppk(180118), true) == 0 || string.Compare(strCategory, StringTable.ppk(180127), true) == 0 || string.Compare(strCategory, StringTable.ppk(180198), true) == 0 || string.Compare(strCategory, StringTable.ppk(180206), true) == 0 || string.Compare(strCategory, StringTable.ppk(180214), true) == 0)
            {
                StructRHSProperties rhsBrit = new StructRHSProperties(strProf);
                rhsBrit.mIsCatalogue = true;
                rhsBrit.Title = strProf;
                return rhsBrit;
            }
            // CHS applies to the first category only when the profile name differs from it. A null
            // from TryParse falls through to the later checks.
            if ((string.Compare(strProf, strCategory, true) != 0 && string.Compare(strCategory, StringTable.ppk(180161), true) == 0) || string.Compare(strCategory, StringTable.ppk(180165), true) == 0 || string.Compare(strCategory, StringTable.ppk(180170), true) == 0 ||
                    string.Compare(strCategory, StringTable.ppk(180178), true) == 0)
            {
                StructCHSProperties chsProp = StructCHSProperties.TryParse(strProf);
                if (chsProp != null)
                {
                    chsProp.mIsCatalogue = true;
                    chsProp.Title = strProf;
                    return chsProp;
                }
            }
            // One category always gives an angle section built from the name.
            if (string.Compare(strCategory, StringTable.ppk(180186), true) == 0)
            {
				StructAngleProperties ang = new StructAngleProperties(strProf);
                ang.mIsCatalogue = true;
                ang.Title = strProf;
                return ang;
            }
            // For one category, the lookup repeats with an empty category on the name minus its
            // first three characters plus a fixed suffix.
            if (string.Compare(strCategory, StringTable.ppk(180191), true) == 0)
                return LookupProperties("", strProf.Substring(3) + StringTable.ppk(178211));
            // A non-empty category retries once with an empty one, which matches every collection
            // in FindProperty. An empty category returns null, which ends the recursion.
            if (!string.IsNullOrEmpty(strCategory))
                return LookupProperties("", strProf);
            return null;
        }
        /// <summary>
        /// Returns the catalogue name of a shape with the given area, or "" when the region is
        /// None, the shape is null or nothing matches.
        /// </summary>
        internal string FindDesignation(StructIProperties shape, double area, Region curRegion)
        {
            if (curRegion == Region.None)
                return "";
            if (shape == null)
                return "";
            if (regionCollections == null)
                fillCatalogueCollection();
            if(curRegion == Region.All)
            {
                // For Region.All, the first region in enumeration order that gives a non-empty
                // name wins.
                foreach (var reg in regionCollections.Values)
                {
                    string s = reg.GetDesignation(shape, area);
                    if (s != "")
                        return s;
                }
            }
            else
            {
                // Other regions are looked up under the enum member name with one token swapped
                // for another.
                string strRegion = curRegion.ToString().Replace(StringTable.ppk(178217), StringTable.ppk(178219));
                StructRegCollection regCollection = null;
                if (regionCollections.TryGetValue(strRegion, out regCollection))
                {
                    string s = regCollection.GetDesignation(shape, area);
                    if (s != "")
                        return s;
                }
            }
            return "";
        }
		/// <summary>
		/// Adds one submenu per region in StructRegs, all added in a single AddRange call.
		/// </summary>
		internal void BuildRegionMenu(ToolStripMenuItem menu, EventHandler eh)
        {
            List<ToolStripMenuItem> lst = new List<ToolStripMenuItem>();
            foreach (StructRegCollection region in StructRegs.Values.ToList())
                lst.Add(region.CreateMenuItem(eh));
            menu.DropDownItems.AddRange(lst.ToArray());
        }
        /// <summary>
        /// Writes one IFC project library file per region into sDir.
        /// </summary>
        internal void ExportLibraries(string sDir)
        {
            foreach(StructRegCollection region in StructRegs.Values)
            {
                DatabaseIfc db = new DatabaseIfc(false, ModelView.Ifc4NotAssigned);
                // A region whose title matches one string-table name case-insensitively is written
                // in inches with scale 25.4, the number of millimetres per inch; every other
                // region uses millimetres with scale 1.
                IfcUnitAssignment.Length ll = (string.Compare(StringTable.ppk(178221), region.mStrTitle, true) == 0 ? IfcUnitAssignment.Length.Inch : IfcUnitAssignment.Length.Millimetre);
                IfcProjectLibrary project = new IfcProjectLibrary(db, region.mStrTitle, ll);
                region.WriteLibrary(project, (ll == IfcUnitAssignment.Length.Inch ? 25.4 : 1));
                db.WriteFile(Path.Combine(sDir, region.mStrTitle + StringTable.ppk(178235)));
            }
        }
        /// <summary>
        /// Besides All and None, FindDesignation turns member names into region keys by swapping
        /// one token.
        /// </summary>
        public enum Region
        {All, None, ASIC_Imperial, ASIC_Metric, British, EuroProfile, Ruggan, Finland};

    }

    /// <summary>
    /// One region: profile collections keyed by title in a SortedDictionary, so every loop over
    /// them runs in key order.
    /// </summary>
    public class StructRegCollection
    {
        public string mStrTitle;
        public override string ToString()
        {
            return mStrTitle;
        }
        public SortedDictionary<string, StructPropCollection> profileList = new SortedDictionary<string, StructPropCollection>();
        public int currIndex = 0;
        public StructRegCollection(string Denom)
        {
            mStrTitle = Denom;
        }
        /// <summary>
        /// Stores the collection under its own title, replacing any collection with the same title;
        /// the result is always true.
        /// </summary>
        internal bool AddProfile(StructPropCollection item)
        {
            profileList[item.mStrTitle] = item;
            return true;
        }
        /// <summary>
        /// A linear scan that compares titles case-insensitively, unlike the dictionary's own key
        /// lookup; a null or empty name returns null.
        /// </summary>
        internal StructPropCollection FindProfile(string strCategory)
        {
            if (!string.IsNullOrEmpty(strCategory))
            {
                foreach (StructPropCollection profColl in profileList.Values)
                {
                    if (string.Compare(profColl.mStrTitle, strCategory, true) == 0)
                        return profColl;
                }
            }
            return null;
        }
		/// <summary>
		/// Concatenates, in key order, the matches from each collection.
		/// </summary>
		internal List<StructBaseProperties> GetProperties(string strProfileName)
        {
            List<StructBaseProperties> lstProp = new List<StructBaseProperties>();
			foreach (StructPropCollection profCollection in profileList.Values)
                lstProp.AddRange(profCollection.getPropertiesFromProfile(strProfileName));
            return lstProp;
        }
		/// <summary>
		/// Normalises the category and profile name, then tries up to three spellings of the
		/// profile in each collection whose abbreviation matches the category, or in every
		/// collection when the category is empty.
		/// </summary>
		internal StructBaseProperties FindProperty(string strCat, string strProf)
        {
            string strCategory = strCat, strProfile = strProf;
            // Any category that starts with one token, ignoring case, collapses to that token, and
            // for that family three substrings are stripped from the profile.
            bool bI = strCategory.StartsWith(StringTable.ppk(21612), StringComparison.InvariantCultureIgnoreCase);
            if( bI)
                strCategory = StringTable.ppk(21612);
            if (string.Compare(strCategory, StringTable.ppk(19642), true) == 0)
                strProfile = strProfile.Replace(StringTable.ppk(19587), "");
            if(string.Compare(strCategory, StringTable.ppk(21612), true) == 0)
            {
                strProfile = strProfile.Replace(StringTable.ppk(19587), "");
                strProfile = strProfile.Replace(StringTable.ppk(19925), "");
                strProfile = strProfile.Replace(StringTable.ppk(19927), "");                
            }
            foreach (StructPropCollection profCollection in profileList.Values)
            {
                if (string.Compare(profCollection.abrev, strCategory, true) == 0 || string.IsNullOrEmpty(strCategory))
                {
                    StructBaseProperties sbp = null;
                    if (profCollection.mSectLib.TryGetValue(strProfile, out sbp))
                        return sbp;
                    // The first step turns every token A into B and the second turns every B back
                    // into A, so the third try has all of them as A. These edits carry over into
                    // the next collection's tries.
                    strProfile = strProfile.Replace(StringTable.ppk(19925), StringTable.ppk(19927));
                    if (profCollection.mSectLib.TryGetValue(strProfile, out sbp))
                        return sbp;
                    strProfile = strProfile.Replace(StringTable.ppk(19927), StringTable.ppk(19925));
                    if (profCollection.mSectLib.TryGetValue(strProfile, out sbp))
                        return sbp;
                }
            }

            // A miss in one category recurses with an empty category if the profile starts with
            // that token, dropping its first three characters and adding a fixed suffix.
            if(string.Compare(StringTable.ppk(20006), strCat, true) == 0)
            { 
            if( strProf.StartsWith(StringTable.ppk(20006)))
                return FindProperty("", strProf.Substring(3) + StringTable.ppk(32156));
            }
            return null;
        }

        /// <summary>
        /// Returns the first non-empty name that SearchShapeName gives, with collections taken in
        /// key order, or "".
        /// </summary>
        internal string GetDesignation(StructIProperties shape, double area)
        {
            if (shape == null)
                return "";
                foreach (StructPropCollection profCollection in profileList.Values)
                {
                    string s = profCollection.SearchShapeName(shape, area);
                    if (s != "")
                        return s;
                }
            return "";
        }
		/// <summary>
		/// Builds a new menu item titled with the region name, with one submenu per collection.
		/// </summary>
		internal ToolStripMenuItem CreateMenuItem(EventHandler eh)
        {
            ToolStripMenuItem menuIt = new ToolStripMenuItem(mStrTitle);
            List<ToolStripMenuItem> lst = new List<ToolStripMenuItem>();
            foreach (StructPropCollection profileColl in profileList.Values)
                lst.Add(profileColl.buildTSMenu(eh));
            menuIt.DropDownItems.AddRange(lst.ToArray());
            return menuIt;
        }
        /// <summary>
        /// Reuses an existing menu item: its children are cleared before being rebuilt, so repeated
        /// calls do not add duplicates.
        /// </summary>
        internal void PopulateMenu(ToolStripMenuItem menuIt, EventHandler eh)
        {
            menuIt.Text = mStrTitle;
            menuIt.DropDownItems.Clear();
            List<ToolStripMenuItem> lst = new List<ToolStripMenuItem>();
            foreach (StructPropCollection profileColl in profileList.Values)
                lst.Add(profileColl.buildTSMenu(eh));
            menuIt.DropDownItems.AddRange(lst.ToArray());
        }
        /// <summary>
        /// Each collection exports into the project's database with the region title and the scale
        /// chosen in ExportLibraries.
        /// </summary>
        internal void WriteLibrary(IfcProjectLibrary project, double scale)
        {
            foreach (StructPropCollection coll in profileList.Values)
                coll.Export(project.Database, mStrTitle, scale);
        }
    }
}
