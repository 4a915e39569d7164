/*
 * Holds the per-document options as public fields, with their defaults set by field initializers.
 * getXMLString writes them with XmlSerializer, and the string constructor reads them back.
 * Scrambled names must stay as they are, because each name is an XML element name and a saved
 * string refers to its fields by these names.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;

namespace ZenviNia
{
    /// <summary>
    /// Options kept with the Rhino document: tolerances, what is drawn, and the import settings.
    /// They travel as an XML string (WriteDocument / ReadDocument). Scrambled names are kept as the
    /// callers use them.
    /// </summary>
    [Serializable()]
    public class StructDocOptions
    {
        // tolerances, in model units
        public double mTolerance = 0.001;
        public double PointTolerance = 0.001;
        public double agj = 0.001;
        public double agk = 0.001;
        public double ahf = 0.001;
        // defaults of the curve and mesh import
        public int ahk = 1;
        public int ahl = 1;
        public bool ahg;
        // what is drawn
        public bool afy = true;
        public bool afz = true;
        public bool aga;
        public bool agb;
        public bool agc;
        public bool agd;
        public bool age = true;
        public bool agf = true;
        public bool agg;
        public bool agh;
        public bool ahi;
        public bool ahj;
        public bool ahm;
        public bool ahn;
        public bool aho;
        public bool ahp;
        public bool ahq;
        public bool ahr;
        public bool mUIUpdate = true;
        public bool mbBakeSectionProfiles;
        public bool mbBakeSectionGeometry;
        // layers
        public bool AppendModelName;
        public bool ShowNodes = true;
        public bool ShowElements = true;
        public bool ShowElementsAsMembers;
        public bool ShowMembers = true;
        public bool ShowLoads = true;
        public bool ShowGroups = true;
        public bool ShowDetails = true;
        // document updates
        public bool DeleteElementObjects = true;
        public bool UpdateLines = true;
        public bool UpdateElements = true;
        // import options (InterpretOptions dialog)
        public bool InterpretOptionsGroupByType = true;
        public bool InterpretOptionsAssemblies;
        public bool InterpretOptionsCurveContour;
        public bool InterpretOptionsGroupByFamily;
        public bool InterpretOptionsProjectBeams;
        public bool InterpretOptionsCoordinateSystems;
        public bool InterpretOptionsGroupRCReinforcementByStandard;
        public bool InterpretOptionsColourBySectionStandard;
        public bool InterpretOptionsRCSection;
        public bool InterpretOptionsRCReinforcement;
        public bool InterpretOptionsMaterials = true;
        public bool InterpretOptionsUPlusSections;
        public bool InterpretOptionsSteelConnect;
        public bool InterpretOptionsMasses;
        public bool InterpretOptionsPlateSlabs = true;
        public bool InterpretOptionsSteelSections = true;
        public bool InterpretOptionsSteelBeamsColumns = true;
        public bool InterpretOptionsDisplayAsWire;
        public bool InterpretOptionsIgnoreSteelTrusses;
        public bool InterpretOptionsScaleFlag;
        public bool InterpretOptionsNegativeZ;
        public double InterpretOptionsScale = 1;
        /// <summary>
        /// XmlSerializer writes no element for a null string, so a null PlanarizeAxis comes back as
        /// "Y".
        /// </summary>
        public string PlanarizeAxis = "Y";

        /// <summary>
        /// XmlSerializer builds each instance through this constructor, so after a read any element
        /// missing from the XML keeps the initializer default.
        /// </summary>
        public StructDocOptions() { }

        /// <summary>
        /// Options read from the XML string of getXMLString; an empty string gives the defaults.
        /// Malformed XML throws.
        /// </summary>
        public StructDocOptions(string xml)
        {
            // A null or empty string leaves every field at its default.
            if (string.IsNullOrEmpty(xml))
                return;
            StructDocOptions read;
            using (StringReader reader = new StringReader(xml))
                read = (StructDocOptions)new XmlSerializer(typeof(StructDocOptions)).Deserialize(reader);
            // A constructor cannot replace this, so every public instance field is copied from the
            // deserialized copy. Properties or non-public fields would not be copied.
            foreach (FieldInfo field in typeof(StructDocOptions).GetFields(BindingFlags.Public | BindingFlags.Instance))
                field.SetValue(this, field.GetValue(read));
        }

        public string getXMLString()
        {
            using (StringWriter writer = new StringWriter())
            {
                // The XML declaration names utf-16, because that is the encoding of StringWriter.
                new XmlSerializer(typeof(StructDocOptions)).Serialize(writer, this);
                return writer.ToString();
            }
        }
    }
}
