/*
 * Links a stage number to an element type and two property numbers, read from a text line that
 * starts with the PROP keyword.
 */
using System;
using System.Collections.Generic;

namespace ZenviNia.Structure
{
    [Serializable()]
    public class StructStageProp : StructObj
    {
        internal Type stageType;
        internal int stageNumber, elementProperty, stageProperty = 0;
        public enum Type { BEAM = 0, SPRING = 1, MASS = 2, TWOD = 3, LINK = 4, CABLE = 5}
        public StructStageProp() { }

        public StructStageProp(int stage, Type type, int elemProp, int StageProp)
        {
            stageNumber = stage; stageType = type; elementProperty = elemProp; stageProperty = StageProp;
        }

        new internal static StructStageProp Parse(string str) { return FromFields(getFields(str)); }
        internal static StructStageProp FromFields(List<string> arrText)
        {
            if (arrText == null)
                return null;
            if (string.Compare(FieldParser.GetKeyword(arrText[0]), "PROP", true) != 0)
                return null;
            // Fields: 1 is the stage number, 2 the type name, 3 the element property and 4 the
            // stage property. The type name has · turned into spaces and must then match a Type
            // member exactly, since this Enum.Parse call is case-sensitive. int.Parse and
            // Enum.Parse throw on bad fields.
            Type stype = (Type)Enum.Parse(typeof(Type), (arrText[2].Replace('·', ' ')));

            return new StructStageProp(int.Parse(arrText[1]), stype, int.Parse(arrText[3]), int.Parse(arrText[4]));
        }
    }
}
