/*
 * Checks how each load kind reads its record line and writes its analysis-program text or IFC
 * actions. Keywords and the fixed parts of written text come from StringTable through K, so
 * expected strings are built from the same keys the code writes with, with the values placed
 * between them. Most read tests run as a theory with and without an optional name field, which
 * sits before the element list.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Rhino.Geometry;
using Xunit;
using ZenviNia.Ifc;
using ZenviNia.Structure;
using ZenviNia.Structure.StructLoads;

namespace ZenviNia.Tests
{
  public class LoadTests
  {
    /// <summary>
    /// Default scale factors, used for every parse.
    /// </summary>
    static readonly StructureModel.ScaleFactors Scale = new StructureModel.ScaleFactors();
    static string K(int key) { return StringTable.Get(key); }
    /// <summary>
    /// Runs a writer into a StringWriter, hands back the label it returns, and drops carriage
    /// returns so expected text with "\n" holds on any platform.
    /// </summary>
    static string Lines(System.Func<TextWriter, string> write, out string label)
    {
      var tw = new StringWriter();
      label = write(tw);
      return tw.ToString().Replace("\r", "");
    }

    [Theory]
    [InlineData("\t3 4\t2\t0\t1\t2\t-10.5\t0\t0\t4", "")]
    [InlineData("\tRoof\t3 4\t2\t0\t1\t2\t-10.5\t0\t0\t4", "Roof")]
    public void NodeLoadReadsItsRecordAndWritesItsForceLine(string rest, string name)
    {
      // The ":7" after the keyword becomes the tag; the six numbers after case and axis are the
      // force (1, 2, -10.5) and the moment (0, 0, 4).
      StructLoadNode load = StructLoadNode.Parse(K(28205) + ":7" + rest, Scale);
      Assert.Equal(("3 4", 2, 0, "7", name), (load.ElementList, load.CaseId, load.axis, load.Tag, load.Name));
      Assert.Equal(new Vector3d(1, 2, -10.5), load.Force);
      Assert.Equal(new Vector3d(0, 0, 4), load.Moment);
      // A record with another keyword gives null.
      Assert.Null(StructLoadNode.Parse("NODE\t1\t0\t0\t0", Scale));
      string text = Lines(tw => load.WriteToFile(tw, null), out string label);
      // The label is a table prefix plus the element list, and the force line then repeats that
      // label.
      Assert.Equal(K(28382) + "3 4", label);
      Assert.Equal(K(28608) + label + K(26661) + "3 4" + K(26725) + "1" + K(26703) + "2" + K(26704) + "-10.5" + K(26703) + "0" + K(26703) + "0" + K(26703) + "4" + K(26712) + "\n", text);
    }

    [Fact]
    public void NodeLoadAddsAPointActionAtEachListedNodeToTheIfcLoadCase()
    {
      var model = new StructureAnalysisModel(0.001);
      var db = new DatabaseIfc(false, ModelView.Ifc4NotAssigned);
      var sam = new IfcStructuralAnalysisModel(new IfcProject(db, "P", IfcUnitAssignment.Length.Metre), "A", IfcAnalysisModelTypeEnum.LOADING_3D);
      foreach (int i in new[] { 3, 4, 5 })
      {
        model.AnalysisModel.Nodes[i] = new StructNode(i, new Point3d(i, 0, 0));
        model.AnalysisModel.Nodes[i].ToIfc(sam, new StructureAnalysisModel.ConvertToIfcOptions(), new List<int>());
      }
      var loadCase = new IfcStructuralLoadCase(sam, "Dead");
      // Only nodes 3 and 5 are in the list, so two point actions are added, in list order,
      // assigned to those nodes' IFC connections; node 4 is left out.
      new StructLoadNode("3 5", 1, 0, new Vector3d(0, 0, -7), Vector3d.Zero) { Host = model }.AddToIfcLoadCase(sam, loadCase);
      List<IfcStructuralPointAction> actions = loadCase.Members.OfType<IfcStructuralPointAction>().ToList();
      Assert.Equal(new[] { model.AnalysisModel.Nodes[3].ifcConnection, model.AnalysisModel.Nodes[5].ifcConnection }, actions.ConvertAll(a => a.mAssignedToStructuralItem));
      Assert.Equal(new Vector3d(0, 0, -7), ((IfcStructuralLoadSingleForce)actions[0].AppliedLoad).Force);
    }

    [Fact]
    public void NodeDisplacementWritesEachComponentOverTheToleranceWithItsValue()
    {
      // Y at 1e-7 is dropped as under the tolerance; Z -0.02 and RX 0.001 are written one line
      // each with N before the label, and zero components write nothing.
      var load = new StructLoadNodeDisp(new Vector3d(0, 1e-7, -0.02), new Vector3d(0.001, 0, 0)) { ElementList = "5" };
      string text = Lines(tw => load.WriteToFile(tw, null), out string label);
      Assert.Equal(K(28235) + "5", label);
      Assert.Equal(K(28535) + label + K(28538) + "5" + K(28587) + "\nDISP NODE N" + label + " Z -0.02\nDISP NODE N" + label + " RX 0.001\n", text);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void BeamUdlWritesLocalOrGlobalForm(bool local)
    {
      // The first flag picks the axis reference; the global form also writes the second vector (0,
      // 1, 0) after the load, the local form only the load.
      var load = new StructLoadBeamUDL(local, new Vector3d(0, 0, -5), new Vector3d(0, 1, 0), true) { ElementList = "4 5" };
      Assert.Equal(local ? AxisReference.LOCAL : AxisReference.GLOBAL, load.mAxisRef);
      string text = Lines(tw => load.WriteToFile(tw, null), out string label);
      string sep = K(28377);
      if (local)
        Assert.Equal(K(28288) + K(28257) + "4 5" + K(28300) + "4 5" + K(28408) + "0" + sep + "0" + sep + "-5" + K(27204) + "\n", text);
      else
        Assert.Equal(K(28288) + K(25822) + "4 5" + K(25910) + "4 5" + K(25957) + K(26083) + K(26093) + "0" + sep + "0" + sep + "-5" + sep + "0" + sep + "1" + sep + "0" + K(26097) + "\n", text);
      Assert.Equal((local ? K(28257) : K(25822)) + "4 5", label);
    }

    [Theory]
    [InlineData("Global", AxisReference.GLOBAL, 0)]
    [InlineData("basic", AxisReference.LOCAL, 0)]
    [InlineData("Element", AxisReference.ELEMENT, 0)]
    [InlineData("3", AxisReference.AXIS, 3)]
    [InlineData("other", AxisReference.GLOBAL, 0)]
    public void AxisReferenceOfADistributedLoad(string text, AxisReference expected, int axis)
    {
      // "basic" matches LOCAL in lower case, a number selects AXIS and returns itself through id,
      // and any unknown word falls back to GLOBAL with id 0.
      int id = 0;
      Assert.Equal(expected, StructLoadDist.ParseAxisReference(text, ref id));
      Assert.Equal(axis, id);
    }

    [Fact]
    public void BeamPointLoadReadsElementCaseAxisPositionAndForce()
    {
      // Fields in order: name P1, element 12, case 3, axis "Basic" read as LOCAL, position 0.25,
      // then the vector.
      StructLoadBeamPoint load = StructLoadBeamPoint.ParseFields(StructObj.getFields(K(27921) + "\tP1\t12\t3\tBasic\t0.25\t0\t0\t-8"), Scale);
      Assert.Equal(("12", 3, AxisReference.LOCAL, 0.25, "P1"), (load.ElementList, load.CaseId, load.mAxisRef, load.Position, load.Name));
      Assert.Equal(new Vector3d(0, 0, -8), load.LoadVector);
    }

    [Theory]
    [InlineData(27855, "\t1 2\t3\t150", "")]
    [InlineData(27855, "\tPS\t1 2\t3\t150", "PS")]
    [InlineData(28028, "\t1 2\t3\t150", "")]
    [InlineData(28028, "\tPS\t1 2\t3\t150", "PS")]
    public void PrestressAndStrainReadListCaseValueAndOptionalName(int keyword, string rest, string name)
    {
      // Prestress and strain share one layout: keyword and tag, optional name, list, case and
      // value; the tag "t" is kept as text.
      string record = K(keyword) + ":t" + rest;
      StructLoad load = keyword == 27855 ? (StructLoad)StructLoadBeamPrestress.Parse(record, Scale) : StructLoadBeamStrain.Parse(record, Scale);
      Assert.Equal(("1 2", 3, 150.0, "t", name), (load.ElementList, load.CaseId, load.Magnitude, load.Tag, load.Name));
    }

    [Theory]
    [InlineData("\tall\t1\t0\t0\t-9.81", "")]
    [InlineData("\tG\tall\t1\t0\t0\t-9.81", "G")]
    public void GravityReadsListCaseAndVector(string rest, string name)
    {
      // Gravity carries no tag; "all" is kept as the list text.
      StructLoadGravity load = StructLoadGravity.Parse(K(28164) + rest, Scale);
      Assert.Equal(("all", 1, name), (load.ElementList, load.CaseId, load.Name));
      Assert.Equal(new Vector3d(0, 0, -9.81), load.Gravity);
    }

    [Theory]
    [InlineData("APPLIED-VECTOR\t2\t3\tX\t1.5", "")]
    [InlineData("APPLIED-VECTOR\tL\t2\t3\tX\t1.5", "L")]
    public void TwoDimensionalLineLoadReadsDirectionAndFactor(string record, string name)
    {
      // Optional name, element, case, a direction letter and a factor, all after the
      // APPLIED-VECTOR keyword.
      StructLoad2DLine load = StructLoad2DLine.Parse(record);
      Assert.Equal(("2", 3, DIRECTION2d.X, 1.5, name), (load.ElementList, load.CaseId, load.Direction, load.Magnitude, load.Name));
    }

    [Fact]
    public void TwoDimensionalPointLoadReadsOptionalEccentricity()
    {
      StructLoad2DPoint named = StructLoad2DPoint.Parse("APPLIED-TEMPER\tP\t2\t3\tY\t1.5\t0.1", Scale);
      Assert.Equal(("2", 3, DIRECTION2d.Y, 1.5, 0.1, "P"), (named.ElementList, named.CaseId, named.Direction, named.Magnitude, named.Eccentricity, named.Name));
      // Without a seventh field the eccentricity is NaN rather than 0, so a missing value stays
      // distinguishable from zero.
      StructLoad2DPoint plain = StructLoad2DPoint.Parse("APPLIED-TEMPER\t2\t3\tY\t1.5", Scale);
      Assert.True(double.IsNaN(plain.Eccentricity));
    }

    [Fact]
    public void FaceLoadScriptNamesTheLoadAndClosesWithMembers()
    {
      // The label is "L" plus the name with the semicolon dropped, while LOAD_CASE keeps the name
      // as given; the script is three lines: new load, direction with values, then MEMBERS.
      var load = new StructLoad2DFace("", 0, true, false, new Vector3d(0, 0, -2)) { Name = "Roof;1" };
      string text = Lines(tw => load.WriteScript(tw, null), out string label);
      Assert.Equal("LRoof1", label);
      Assert.Equal("ADD/LOAD/APPLIED-DISTRIBUTED-FACE NEW_ LRoof1 LOAD_CASE Roof;1/\nADD/LOAD/APPLIED-DISTRIBUTED-FACE LRoof1 DIR PX VAL 0 PY 0 PZ -2/\nADD/LOAD/APPLIED-DISTRIBUTED-FACE LRoof1 MEMBERS/\n", text);
    }

    [Fact]
    public void CombinationReadsItsDefinition()
    {
      // Index, name, then the definition kept as text; a CASE record gives null.
      StructLoadCaseCombination c = StructLoadCaseCombination.Parse("COMBI\t2\tULS\t1.35A1+1.5A2");
      Assert.Equal((2, "ULS", "1.35A1+1.5A2"), (c.Index, c.Name, c.mDef));
      Assert.Null(StructLoadCaseCombination.Parse("CASE\t2\tULS\tA1"));
    }
  }
}
