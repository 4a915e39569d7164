/*
 * Holds the shared state of a structural model and removes model items together with the Rhino
 * document objects that show them. Each instance takes a sequential id from a static counter and
 * builds its own AnalysisData. The section catalogue, display options and info-text settings are
 * static, so every model shares them. Clear collects element ids, including ids named in the
 * "ifcParent" user string, and then clears lines and nodes that depend on the removed nodes.
 */
using ZenviNia.Ifc;
using ZenviNia.Structure.Elements;
using ZenviNia.Utilities;
using Rhino;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.Geometry;
using Rhino.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace ZenviNia.Structure
{
   public class StructureModel
   {
      /// <summary>
      /// The cosine of one degree, about 0.99985, so it can be compared directly with a dot product
      /// of unit vectors.
      /// </summary>
      internal double tolAngle = Math.Cos(1.0 * (Math.PI / 180));
      internal double tolerance = 0.001;

      public static void resetCatalogue( ) => catalogue = new ZenviNia.SectionCatalogue.StructCatalogueCollection();
      /// <summary>
      /// Lazily creates the shared catalogue on first read; resetCatalogue swaps in a new, empty
      /// collection for every model.
      /// </summary>
      public static ZenviNia.SectionCatalogue.StructCatalogueCollection mCatalogue { get { if (catalogue == null) catalogue = new ZenviNia.SectionCatalogue.StructCatalogueCollection(); return catalogue; } }
      /// <summary>
      /// Five degrees in radians, about 0.0873.
      /// </summary>
      internal double coSkewAngle = 5 * (Math.PI / 180);
      internal ulong guid;
      private static ulong uguid = 0;
      internal ScaleFactors mScaleFactors = new ScaleFactors();
      internal AnalysisData model;
      internal bool showAxis = true;
      internal double axisScale = 1.0;
      internal StructureAnalysisModel.AnalysisSettings primarySettings = new StructureAnalysisModel.AnalysisSettings();
      internal StructureAnalysisModel.AnalysisSettings secondarySettings = new StructureAnalysisModel.AnalysisSettings();

      /// <summary>
      /// The first instance gets id 0, the next 1, and so on. The "as" cast passes null to
      /// AnalysisData when the instance is not a StructureAnalysisModel.
      /// </summary>
      protected StructureModel(double collapseTol)
      {
         guid = uguid++;
         model = new AnalysisData(this as StructureAnalysisModel); model.setCorotational(false); model.CollapseTol = collapseTol;
      }
      internal static StructDocOptions options = new StructDocOptions();
      internal static InfoTextSettings infoTextParameters = new InfoTextSettings();
      private static SectionCatalogue.StructCatalogueCollection catalogue = null;

      /// <summary>
      /// Grows the caller's excludeIds list in place and always returns true. removeObjs is the
      /// same list object as JIDS, not a copy.
      /// </summary>
      internal bool Clear(RhinoDoc doc, List<StructNode> nodesRemove, List<int> excludeIds, List<int> EIDS, List<int> AIDS, List<int> RIDS, List<int> NIDS, List<int> JIDS)
      {
         List<int> removeObjs = new List<int>();
         if (JIDS != null)
         {
            removeObjs = JIDS;
         }

         List<int> nids = new List<int>(nodesRemove.Count);
         string value = "";
         int count = nodesRemove.Count;
         for (int i = 0; i < count; i++)
         {
            nids.Add(nodesRemove[i].guid);
         }

         // Adds the ids of the lines and loads attached to each removed node, skipping duplicates,
         // so they are cleared with the node.
         for (int j = 0; j < count; j++)
         {
            StructNode structNode = model.nodes[nodesRemove[j].guid];
            if (structNode != null)
            {
               int count2 = structNode.lines.Count;
               for (int k = 0; k < count2; k++)
               {
                  if (!excludeIds.Contains(structNode.lines[k]))
                  {
                     excludeIds.Add(structNode.lines[k]);
                  }
               }

               count2 = structNode.loads.Count;
               for (int l = 0; l < count2; l++)
               {
                  if (!excludeIds.Contains(structNode.loads[l]))
                  {
                     excludeIds.Add(structNode.loads[l]);
                  }
               }
            }
         }

         int count3 = model.elements.Last;
         // Element indices run from 0 to Last inclusive, and empty slots are null.
         for (int m = 0; m <= count3; m++)
         {
            StructElem structElem = model.elements[m];
            if (structElem == null)
            {
               continue;
            }

            // Explicit elements whose structCode is in JIDS are also marked for removal.
            if (structElem.isExplicit() && removeObjs.Contains(structElem.structCode))
            {
               if (!excludeIds.Contains(structElem.guid))
               {
                  excludeIds.Add(structElem.guid);
               }
            }
         }

         // The count is fixed here, so ids appended later in this loop through ifcParent ranges
         // are recorded but not visited by this loop.
         count3 = excludeIds.Count;
         if (count3 > 0)
         {
            // The info-text settings are rebuilt from the model unless attributes are in use, so
            // the text layer index read next is current.
            if (!infoTextParameters.usingAttribs)
            {
               infoTextParameters.reset(this, force: true, defaultValues: false);
            }

            int layerIndex = infoTextParameters._text.LayerIndex;
            for (int n = 0; n < count3; n++)
            {
               StructElem structElem2 = model.elements[excludeIds[n]];
               if (structElem2 == null)
               {
                  continue;
               }

               // The Rhino object is deleted only when clear reports success on the text layer.
               // Its Guid is read before clear runs.
               if (options.mergeGeom)
               {
                  Guid oguid = structElem2.Guid;
                  if (structElem2.clear(layerIndex))
                  {
                     doc.Objects.Delete(oguid, quiet: true);
                  }
               }

               RhinoObject rhinoObject = doc.Objects.Find(structElem2.identifierTag);
               if (rhinoObject == null)
               {
                  continue;
               }

               value = rhinoObject.Attributes.GetUserString("ifcParent");
               if (value == null)
               {
                  continue;
               }

               // The second and third comma fields form an inclusive id range: "a,4,6" adds 4, 5
               // and 6. int.Parse throws if either field is not an integer.
               string[] array = value.Split(',');
               if (array.Length >= 3)
               {
                  int num = int.Parse(array[1]);
                  int num2 = int.Parse(array[2]);
                  for (int num3 = num; num3 <= num2; num3++)
                  {
                     if (!excludeIds.Contains(num3))
                     {
                        excludeIds.Add(num3);
                     }
                  }
               }
            }
         }

         if (options.showLines)
         {
            int count4 = model.lines.Last;
            if (count4 > 0)
            {
               if (!infoTextParameters.usingAttribs)
               {
                  infoTextParameters.reset(this, force: true, defaultValues: false);
               }

               _ = infoTextParameters._line.LayerIndex;
               // Line indices start at 1 here, and the loop is skipped when Last is 0 or less.
               for (int num4 = 1; num4 <= count4; num4++)
               {
                  StructLine structLine = model.lines[num4];
                  if (structLine == null)
                  {
                     continue;
                  }

                  if (AIDS.Contains(num4))
                  {
                     structLine.clear();
                     AIDS.Add(num4);
                     continue;
                  }

                  // A line is cleared as soon as any of its node ids belongs to a removed node.
                  if (structLine._nodes != null)
                  {
                     int num5 = structLine._nodes.Length;
                     for (int num6 = 0; num6 < num5; num6++)
                     {
                        if (nids.Contains(structLine._nodes[num6]))
                        {
                           structLine.clear();
                           AIDS.Add(num4);
                        }
                     }
                  }
               }
            }
         }

         if (options.showNodes)
         {
            int count5 = model.elements.Last;
            for (int num7 = 0; num7 <= count5; num7++)
            {
               StructElem structElem3 = model.elements[num7];
               if (structElem3 != null && excludeIds.Contains(num7))
               {
                  // The value returned by clearNodes becomes the loop index, so the scan resumes
                  // just after it.
                  num7 = structElem3.clearNodes(doc);
               }
            }
         }

         return true;
      }

      /// <summary>
      /// Groups IFC materials, profile sets and element types by key while catalogue sections are
      /// exported.
      /// </summary>
      internal class SectionCatalogueInfo
      {
         internal Dictionary<string, IfcMaterial> dictMaterials = new Dictionary<string, IfcMaterial>();

         internal Dictionary<int, IfcMaterialProfileSet> dictProfileSets = new Dictionary<int, IfcMaterialProfileSet>();

         internal Dictionary<int, IfcSlabType> dictSlabs = new Dictionary<int, IfcSlabType>();

         internal Dictionary<int, IfcWallType> dictWalls = new Dictionary<int, IfcWallType>();

         internal Dictionary<int, IfcColumnType> dictColumns = new Dictionary<int, IfcColumnType>();

         internal Dictionary<int, IfcBeamType> dictBeams = new Dictionary<int, IfcBeamType>();

         internal Dictionary<int, IfcMemberType> dictMembers = new Dictionary<int, IfcMemberType>();
      }
      /// <summary>
      /// Unit conversion factors for force, moment, length, time and temperature, each starting at
      /// 1.0, meaning no scaling.
      /// </summary>
      public class ScaleFactors
      {
         private double m_force = 1.0;

         private double m_moment = 1.0;

         private double m_length = 1.0;

         private double m_time = 1.0;

         private double m_temperature = 1.0;

         internal double force { get => m_force; set => m_force = value; }

         internal double moment { get => m_moment; set => m_moment = value; }

         internal double length { get => m_length; set => m_length = value; }

         internal double time { get => m_time; set => m_time = value; }

         internal double temperature { get => m_temperature; set => m_temperature = value; }
      }
   }
}

/// <summary>
/// The ifcParent key matches the literal read in Clear.
/// </summary>
internal class UserStringKeys
{
   internal static string ifcRelated = "";
   internal static string ifcParent = "ifcParent";
}

namespace ZenviNia.Structure
{
   /// <summary>
   /// Carries no settings yet.
   /// </summary>
   public class SolveOptions
   {
   }
}
