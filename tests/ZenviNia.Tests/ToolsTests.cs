/*
 * Tests the model tools, the clipboard export and the section catalogue by calling them directly
 * rather than through commands. DrawnFrame makes a new active document, builds the exporter's
 * layers and writes three nodes and two beams into it. The first two facts read that scene back or
 * copy it to the clipboard. The catalogue fact writes an IFC project library of two I-shaped
 * profiles into a temporary folder and loads the folder as a catalogue.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Rhino;
using Rhino.Geometry;
using Xunit;
using ZenviNia.Ifc;
using ZenviNia.SectionCatalogue;
using ZenviNia.Structure;
using ZenviNia.Structure.Elements;
using ZenviNia.Structure.Props;

namespace ZenviNia.Tests
{
    public class ToolsTests
    {
        // Three nodes and two beams drawn into a fresh document.
        static StructureAnalysisModel DrawnFrame()
        {
            // The active document is replaced so objects from earlier facts are not read back.
            RhinoDoc.ActiveDoc = RhinoDoc.Create(null);
            StructureAnalysisModel model = new StructureAnalysisModel();
            // The layers must exist first, because beams are added on the exporter's element
            // layer.
            StructureModel.Exporter.BuildLayers(model, true, false);
            Point3d[] points = { new Point3d(0, 0, 0), new Point3d(4, 0, 0), new Point3d(4, 0, 3.5) };
            for (int i = 0; i < points.Length; i++)
            {
                // Nodes are numbered from 1, so node i+1 sits at points[i].
                StructNode node = new StructNode(i + 1, points[i]);
                model.AnalysisModel.AddNode(node);
                Assert.True(node.WriteToRhinoDoc(RhinoDoc.ActiveDoc));
            }
            for (int i = 1; i <= 2; i++)
            {
                // Beam i joins nodes i and i+1, so beam 1 runs from node 1 to 2 and beam 2 from
                // node 2 to 3.
                StructElem beam = new StructElem(i, 1, i, i + 1);
                model.AnalysisModel.AddElement(beam);
                Assert.True(beam.AddToDocument(StructureModel.Exporter.ElementLayer.LayerIndex));
            }
            return model;
        }

        [Fact]
        public void ModelDrawnIntoTheDocumentReadsBackWithTheSameNodesAndElements()
        {
            StructureAnalysisModel model = DrawnFrame();
            // The objects in the document are read back into a new model, and each node's ToString
            // gives its record.
            StructureAnalysisModel read = StructModelTools.ReadModelFromScene(model, "", false);
            Assert.Equal(new[] { "NODE 1 0 0 0", "NODE 2 4 0 0", "NODE 3 4 0 3.5" }, read.AnalysisModel.Nodes.Select(x => x.ToString()));
            Assert.Equal(model.AnalysisModel.Elements.Select(x => x.ToString()), read.AnalysisModel.Elements.Select(x => x.ToString()));
            // nodeIds of element 2 lists its end nodes, 2 and 3, as drawn.
            Assert.Equal(new[] { 2, 3 }, read.AnalysisModel.Elements[2].nodeIds);
        }

        [Fact]
        public void ExportedNodesAreTheirRecordsOnTheClipboardText()
        {
            StructureAnalysisModel model = DrawnFrame();
            TextReader stdin = Console.In;
            // Enter at the prompt takes the nodes of the current model.
            Console.SetIn(new StringReader("\n"));
            // CopyModelToClipboard must return 0. The console input is restored in finally even if
            // the call throws.
            try { Assert.Equal(0, StructModelTools.CopyModelToClipboard(model)); }
            finally { Console.SetIn(stdin); }
            // The clipboard holds the description, then each node record followed by a newline,
            // then the display name.
            Assert.Equal(model.GetDescription() + "\nNODE 1 0 0 0\nNODE 2 4 0 0\nNODE 3 4 0 3.5\n" + model.GetDisplayName(), Clipboard.GetText());
        }

        [Fact]
        public void CatalogueFolderWithAnIfcLibraryLoadsItsSections()
        {
            // A unique temporary folder is used for each run and deleted in finally.
            string dir = Path.Combine(Path.GetTempPath(), "zenvinia-catalogue-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                DatabaseIfc db = new DatabaseIfc(false, ModelView.Ifc4NotAssigned);
                // The library name Euro is looked up below as both the region and the profile
                // family.
                IfcProjectLibrary library = new IfcProjectLibrary(db, "Euro", IfcUnitAssignment.Length.Millimetre);
                IfcMaterial steel = new IfcMaterial(db, "S355");
                // Profile sizes are given in millimetres, following the library's unit assignment.
                foreach (IfcIShapeProfileDef profile in new[] { new IfcIShapeProfileDef(db, "HEA 200", 190, 200, 6.5, 10, 18), new IfcIShapeProfileDef(db, "HEA 300", 290, 300, 8.5, 14, 27) })
                    library.AddDeclared(new IfcBeamType(db, profile.Name, IfcBeamTypeEnum.BEAM) { MaterialSelect = new IfcMaterialProfile(db) { Name = profile.Name, Material = steel, Profile = profile } });
                // The library file mask is a hidden string, so the file takes the name that stands for it.
                Assert.True(db.WriteFile(Path.Combine(dir, StringTable.ppk(179703))));

                StructCatalogueCollection catalogue = new StructCatalogueCollection();
                catalogue.fillCatalogueCollection();
                Assert.True(catalogue.LoadCatalogueFolder(dir));
                StructPropCollection family = catalogue.FindRegion("Euro").FindProfile("Euro");
                // Keys must be exactly the two profile names, in this order.
                Assert.Equal(new[] { "HEA 200", "HEA 300" }, family.mSectLib.Keys);
                StructIProperties hea300 = (StructIProperties)family.mSectLib["HEA 300"];
                Assert.True(hea300.mIsCatalogue);
                // Millimetres are read back as metres: a depth of 290 becomes 0.29 and a width of
                // 300 becomes 0.3, compared to nine decimal places.
                Assert.Equal(0.29, hea300.h, 9);
                Assert.Equal(0.3, hea300.b, 9);
                // A folder that does not exist makes LoadCatalogueFolder return false.
                Assert.False(catalogue.LoadCatalogueFolder(Path.Combine(dir, "missing")));
            }
            finally { Directory.Delete(dir, true); }
        }
    }
}
