/*
 * Grasshopper component that turns a name and a flattened set of structure objects into named
 * groups. It sorts beams and finite elements into separate index lists, ignoring other types, and
 * outputs up to two GH_List objects with the same name: an ELEMENT list for beams and an AREA list
 * for finite elements. The index of each created list is stored in mExistData so that ClearData
 * can hand every one to ggGHUtil.releaseList before the next solve. Any exception becomes error
 * messages on the component.
 */
#nullable disable

using Grasshopper.Kernel;
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel.Types;
using ZenviNia.Structure;
using ZenviNia.Structure.StructLists;
namespace ZenviNia.GH.Structure
{
    public class drariVoCreateGroup : ggGHCompStructureElement
    {
        public drariVoCreateGroup()
          : base(Properties.Resources.ComponentPrefix + "Create Group", "CreateGroup", "Create Group")
        { }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Group list", "List", "List", GH_ParamAccess.list);
        }
        public override GH_Exposure Exposure { get { return GH_Exposure.septenary; } }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            int iGroup = pManager.AddTextParameter("name", "name", "name", GH_ParamAccess.item);
            int iMem = pManager.AddGenericParameter("Member", "M", "Member to Group as node", GH_ParamAccess.list);
            // Flattening merges every branch of the member input into one list, so a single name
            // groups all incoming objects in one solve.
            pManager[1].DataMapping = GH_DataMapping.Flatten;
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string sInput = "";
            try
            {
                GH_String ghGrpName = new GH_String("");
                List<IGH_Goo> ghIn = new List<IGH_Goo>();
                DA.GetDataList(1, ghIn);
                DA.GetData(0, ref ghGrpName);

                List<int> nodeIds = new List<int>();
                List<int> beamIds = new List<int>();
                List<int> areaIds = new List<int>();

                for (int i = 0; i < ghIn.Count; i++)
                {
                    IGH_Goo goo = ghIn[i];
                    GH_StructNode node = goo as GH_StructNode;
                    if (node != null)
                    {
                        nodeIds.Add(node.Value.Index);
                        // Node indices go only into sInput, which is reported as an error message
                        // if a later step throws.
                        sInput += node.Value.Index.ToString() + " ";
                    }
                    else
                    {
                        GH_StructBeam cb = goo as GH_StructBeam;
                        if (cb != null)
                        {
                            // Beams failing IsValid are skipped, while finite elements are added
                            // without such a check.
                            if (cb.IsValid)
                                beamIds.Add(cb.Value.Index);
                        }
                        else
                        {
                            GH_StructFiniteElement npm = goo as GH_StructFiniteElement;
                            if (npm != null)
                                areaIds.Add(npm.Value.Index);
                        }
                    }
                }
                int iV = 1;
                List<GH_List> lists = new List<GH_List>();
                string sName = ghGrpName.Value;
                // For example, beams 7 and 3 plus finite element 5 give an ELEMENT list [3, 7] and
                // an AREA list [5], both named sName; empty categories produce no list.
                if (beamIds.Count > 0)
                {
                    GH_List list = new GH_List(StructListType.ELEMENT);
                    beamIds.Sort();
                    list.setList(sName, iV, beamIds, Color.Empty);
                    // The recorded index lets ClearData release this list before the next solve.
                    mExistData.Add(list.Value.Index);
                    lists.Add(list);
                }
                if (areaIds.Count > 0)
                {
                    GH_List list = new GH_List(StructListType.AREA);
                    areaIds.Sort();
                    list.setList(sName, iV, areaIds, Color.Empty);
                    mExistData.Add(list.Value.Index);
                    lists.Add(list);
                }
                // If only nodes or unrecognised items arrive, the output is left unset.
                if (lists.Count > 0)
                    DA.SetDataList(0, lists);
            }
            catch (Exception e)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, sInput);
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, e.Message);
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, e.StackTrace);
            }
        }

        public override void ClearData()
        {
            // Releases every list made by earlier solves, then empties mExistData so no index is
            // released twice.
            for (int i = 0; i < mExistData.Count; i++)
            {
                int id = mExistData[i];
                ggGHUtil.releaseList(id);
            }
            mExistData.Clear();

            base.ClearData();
        }

        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            // Only base state is written; mExistData is not saved.
            return base.Write(writer);
        }

        public override Guid ComponentGuid { get { return new Guid("9B3B0DD1-F63D-4835-A8BC-CE7DD840C655"); } }

        protected override Bitmap Icon
        {
            get { return Properties.Resources.SGCreateCase; }
        }
    }
}
