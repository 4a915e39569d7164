/*
 * Describes an analysis stage by id and name, together with a colour, a list definition, a lock
 * list, a phi factor and a time value. ToString writes it as "STAGE id name".
 */
using System;
using System.Collections.Generic;
using ZenviNia.Ifc;
using System.Drawing;

namespace ZenviNia.Structure
{
    [Serializable()]
    public class StructStage : StructObj
    {
        internal string listDefinition;
        internal string listLock = "";
        internal double phiFactor;
        internal int timeValue;


        public StructStage() { }
        public StructStage(int ID, string name) : base(ID, name) { }
        public StructStage(int ID, string name, Color color, string ListDef, double phi, int time, string listLock)
            : this(ID, name)
        {
            mColour = color;
            listDefinition = ListDef;
            phiFactor = phi;
            this.listLock = listLock;
            timeValue = time;
        }

        new internal static StructStage Parse(string str) { return FromFields(getFields(str)); }
        internal static StructStage FromFields(List<string> arrText)
        {
            if (arrText == null)
                return null;
            // The keyword comparison ignores case. A null field list or a line without the STAGE
            // keyword gives null.
            if (string.Compare(FieldParser.GetKeyword(arrText[0]), "STAGE", true) != 0)
                return null;
            
            return null;
        }

        public override string ToString() { return "STAGE" + " " + Index.ToString() + " " + Name; }
    }
}
