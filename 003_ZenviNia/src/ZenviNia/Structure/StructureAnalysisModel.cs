/*
 * Holds a structural analysis model and moves it between model files, the clipboard and the open
 * Rhino document. On import, ReadModel feeds each text line through ReadRecords and ReadRecord
 * into the AnalysisModel collections, then UpdateAnalysisGeometry draws them with the Bake
 * methods, steered by flags on the static StructureModel.DocOptions that every instance shares and
 * that each constructor replaces. On export, BakeToFile checks the licence and picks a path, then
 * WriteReportFile writes nodes, members, surfaces, volumes, restraints, cases, named groups and
 * trailing options in a fixed order. The AnalysisModel collections are walked from index 1 to
 * Last, and null slots are skipped throughout. The length part of the ModelUnits name sets both
 * the export scale and the document unit check.
 */
using LorvilorM21_0;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace ZenviNia.Structure
{
	/// <summary>
	/// Extends StructureModel with reading, writing and drawing of the analysis model held in the
	/// inherited AnalysisModel builder. Most methods also read or write the static
	/// StructureModel.DocOptions and StructureModel.Exporter, so their results depend on state
	/// shared by all instances.
	/// </summary>
	public class StructureAnalysisModel : StructureModel
	{
		/// <summary>
		/// Plain holder for header text about the model, with an empty string as the default for
		/// each value.
		/// </summary>
		public class ModelInformation
		{
			private string _title = "";

			private string _subTitle = "";

			private string _jobNumber = "";

			public string Title
			{
				get
				{
					return _title;
				}
				set
				{
					_title = value;
				}
			}

			public string SubTitle
			{
				get
				{
					return _subTitle;
				}
				set
				{
					_subTitle = value;
				}
			}

			public string JobNumber
			{
				get
				{
					return _jobNumber;
				}
				set
				{
					_jobNumber = value;
				}
			}
		}

		/// <summary>
		/// Looks up text by a key that ignores case, surrounding spaces and accents: each key
		/// passes through ToLower, Trim and ggBasic.ASCII before it is stored or searched.
		/// </summary>
		internal class NormalizedTextMap
		{
			private Dictionary<string, string> entries = new Dictionary<string, string>();

			internal void Add(string key, string value)
			{
				// A key that normalises the same as an earlier one replaces that entry, so the
				// last Add wins. Values are stored trimmed.
				entries[ggBasic.ASCII(key.ToLower().Trim())] = value.Trim();
			}

			/// <summary>
			/// Returns the stored value for a matching key. Text with no match comes back unchanged
			/// and untrimmed, so callers can pass any text through it.
			/// </summary>
			internal string Translate(string text)
			{
				string key = ggBasic.ASCII(text.ToLower().Trim());
				if (entries.TryGetValue(key, out string value))
				{
					return value;
				}
				return text;
			}

			// The first spelling seen of a name stands for every later one that differs only in
			// case, surrounding spaces or accents, so those share one name.
			internal string getUniqueName(string name)
			{
				string key = ggBasic.ASCII(name.ToLower().Trim());
				if (!entries.TryGetValue(key, out string value))
				{
					entries[key] = value = name.Trim();
				}
				return value;
			}
		}

		public class ConvertToIfcOptions
		{
			public bool IgnoreDummyElements = true;

			public bool VerticalElementsAsColumns = true;

			public bool GenerateStructureAnalysis = true;

			public bool MergeAdjacentCurveElements = true;

			internal bool IsConversionPending;

			internal string ReportTitle = "";

			internal string ReportNote = "";
		}

		/// <summary>
		/// Settings for one bake or export run. The two builders collect log and report text while
		/// the run is in progress.
		/// </summary>
		public class BakeOptions
		{
			private bool comBake;

			public bool PlaceInClipboard;

			public bool BakeAll = true;

			public bool NewFile = true;

			public string DocumentPath = "";

			public string TemplatePath = "";

			/// <summary>
			/// Stays null unless a log was asked for. Code that appends to it has to check for null
			/// first.
			/// </summary>
			internal StringBuilder bakeLog;

			internal StringBuilder reportBuilder = new StringBuilder();

			public bool ComBake
			{
				get
				{
					return comBake;
				}
				set
				{
					comBake = value;
				}
			}

			public BakeOptions()
			{
			}

			/// <summary>
			/// keepLog decides whether bakeLog exists at all. The report builder always starts
			/// empty.
			/// </summary>
			internal BakeOptions(bool comBakeValue, bool newFile, bool keepLog, bool bakeAll)
				: this()
			{
				ComBake = comBakeValue;
				NewFile = newFile;
				BakeAll = bakeAll;
				if (keepLog)
				{
					bakeLog = new StringBuilder();
				}
				reportBuilder = new StringBuilder();
			}

			/// <summary>
			/// Copies the settings but not the text already gathered. The copy gets a fresh, empty
			/// bakeLog only when the source had one, and always a fresh report builder, so two runs
			/// never write into the same builder.
			/// </summary>
			public BakeOptions(BakeOptions options)
			{
				ComBake = options.ComBake;
				PlaceInClipboard = options.PlaceInClipboard;
				NewFile = options.NewFile;
				BakeAll = options.BakeAll;
				if (options.bakeLog != null)
				{
					bakeLog = new StringBuilder();
				}
				reportBuilder = new StringBuilder();
				DocumentPath = options.DocumentPath;
				TemplatePath = options.TemplatePath;
			}
		}

		/// <summary>
		/// Each name joins force, length, mass, time and temperature units with underscores.
		/// GetLengthScaleFactor, ApplyModelUnits and the export header all read these names as
		/// text, so renaming a member changes their results.
		/// </summary>
		public enum ModelUnits
		{
			N_m_kg_s_C,
			kN_m_t_s_C,
			MN_m_kt_s_C,
			N_mm_t_s_C,
			kN_mm_kt_s_C,
			Dyne_cm_g_s_C,
			pdl_ft_lb_s_C,
			tf_m_tg_s_C,
			lbf_ft_slug_s_C,
			kip_ft_kslug_s_C,
			lbf_in_slinch_s_C,
			kip_in_kslinch_s_C,
			N_m_kg_s_K,
			kN_m_t_s_K,
			MN_m_kt_s_K,
			N_mm_t_s_K,
			kN_mm_kt_s_K,
			Dyne_cm_g_s_K,
			pdl_ft_lb_s_K,
			tf_m_tg_s_K,
			lbf_ft_slug_s_K,
			kip_ft_kslug_s_K,
			lbf_ft_slug_s_F,
			kip_ft_kslug_s_F,
			pdl_ft_lb_s_F,
			kpdl_ft_klb_s_F,
			lbf_in_slinch_s_F,
			kip_in_kslinch_s_F
		}

		/// <summary>
		/// Written into the export header under its member name.
		/// </summary>
		public enum TimeUnits
		{
			Seconds,
			Minutes,
			Hours,
			Days,
			Increments
		}

		/// <summary>
		/// The default is kilonewtons and metres, which GetLengthScaleFactor turns into a length
		/// factor of 1.0.
		/// </summary>
		private ModelUnits units = ModelUnits.kN_m_t_s_C;

		private TimeUnits timeScale;

		private ModelAnalysisCase modelNotesProxy;

		private ModelInformation information = new ModelInformation();

		/// <summary>
		/// Written as the text of the TITLE1 line in the exported file.
		/// </summary>
		internal double ModelTolerance = 1E-06;

		/// <summary>
		/// Each entry writes its own block into the export file, in list order, after the
		/// restraints section.
		/// </summary>
		internal List<ExportableAnalysisCase> exportables = new List<ExportableAnalysisCase>();

		internal string Description = "";

		internal string Remarks = "";

		internal ModelInformation backupInformation = new ModelInformation();

		internal bool IsAutoBakeEnabled = true;

		internal bool IsBakeInProgress;

		internal int RevisionNumber = 1;

		internal static string ApplicationTitleKey;

		internal static string ApplicationSubtitleKey;

		internal static string ProjectNameKey;

		internal static string ProjectNumberKey;

		internal static string ElementUserStringKey;

		internal static string AnalysisLayerNameKey;

		public ModelUnits Units
		{
			get
			{
				return units;
			}
			set
			{
				units = value;
			}
		}

		/// <summary>
		/// Picks the length unit out of the enum name by substring. The order of the tests matters:
		/// "mm_" and "cm_" both contain "m_", so they are tested before the metre case. For
		/// example, kN_mm_kt_s_C matches "mm_" first and gets the millimetre factor, Dyne_cm_g_s_C
		/// gets the centimetre factor, and tf_m_tg_s_C reaches the "m_" test and returns 1.0. A
		/// name that matches none of the tests also returns 1.0.
		/// </summary>
		internal static double GetLengthScaleFactor(ModelUnits modelUnits)
		{
			string text = modelUnits.ToString();
			if (Regex.IsMatch(text, "mm_"))
			{
				return ZenviNia.Units.getLengthUnitFactor(ZenviNia.Units.Length.mm);
			}
			if (Regex.IsMatch(text, "cm_"))
			{
				return ZenviNia.Units.getLengthUnitFactor(ZenviNia.Units.Length.cm);
			}
			if (Regex.IsMatch(text, "m_"))
			{
				return 1.0;
			}
			if (Regex.IsMatch(text, "ft_"))
			{
				return ZenviNia.Units.getLengthUnitFactor(ZenviNia.Units.Length.ft);
			}
			if (Regex.IsMatch(text, "in_"))
			{
				return ZenviNia.Units.getLengthUnitFactor(ZenviNia.Units.Length.inch);
			}
			return 1.0;
		}

		public TimeUnits TimeScale
		{
			get
			{
				return timeScale;
			}
			set
			{
				timeScale = value;
			}
		}

		public ModelInformation Information
		{
			get
			{
				return information;
			}
			set
			{
				information = value;
			}
		}

		internal ModelAnalysisCase ModelNotesProxy
		{
			get
			{
				return modelNotesProxy;
			}
			set
			{
				modelNotesProxy = value;
			}
		}

		/// <summary>
		/// Loads the key strings from the string table once, before any instance exists. Every
		/// dialog filter and user string lookup in this class reads them.
		/// </summary>
		static StructureAnalysisModel()
		{
			ApplicationTitleKey = StringTable.ppk(658);
			ApplicationSubtitleKey = StringTable.ppk(814);
			ProjectNameKey = StringTable.ppk(15545);
			ProjectNumberKey = StringTable.ppk(15513);
			ElementUserStringKey = StringTable.ppk(15516);
			AnalysisLayerNameKey = StringTable.ppk(15516);
		}

		/// <summary>
		/// Falls back to a tolerance of 0.001 when no Rhino document is open.
		/// </summary>
		internal StructureAnalysisModel()
			: this((RhinoDoc.ActiveDoc == null) ? 0.001 : RhinoDoc.ActiveDoc.ModelAbsoluteTolerance)
		{
		}

		/// <summary>
		/// Any DocOptions already present supply the length tolerance before a fresh
		/// StructDocOptions replaces them. Because of this order, each new model keeps the previous
		/// tolerance, but every other option returns to its default.
		/// </summary>
		internal StructureAnalysisModel(double tolerance)
			: base(tolerance)
		{
			if (StructureModel.DocOptions != null)
			{
				LengthTolerance = StructureModel.DocOptions.ahf;
			}
			StructureModel.DocOptions = new StructDocOptions();
		}

		/// <summary>
		/// Builds from the other model's tolerance, then replaces the builder with one made from
		/// the other model's AnalysisModel, so the two models do not share a builder.
		/// </summary>
		internal StructureAnalysisModel(StructureAnalysisModel other)
			: this(other.AnalysisModel.ModelTolerance)
		{
			AnalysisModel = new StructureModelBuilder(this, other.AnalysisModel);
		}

		/// <summary>
		/// Returns the path written, or an empty string when the save dialog is cancelled. A
		/// licence that is not valid throws before any file is touched, and an expired licence
		/// throws with the licence message alone. A chosen .txt path is first written as an .xml
		/// file beside it. The application object from ggGHUtil then opens that file and saves it
		/// under the .txt name.
		/// </summary>
		internal string BakeToFile(BakeOptions options, List<string> linesBeforeNodeDefinition, List<string> linesAfterEquivalence)
		{
			string text = "";
			LicenseManager.LicenseStatus status = LicenseManager.ValidateWithoutRefresh(ref text);
			if (status != LicenseManager.LicenseStatus.Valid)
			{
				if (status == LicenseManager.LicenseStatus.Expired)
				{
					throw new Exception(text);
				}
				throw new Exception(text + StringTable.ppk(19583) + AppInfo.ajw + StringTable.ppk(19627));
			}
			string text2 = options.DocumentPath;
			if (string.IsNullOrEmpty(text2))
			{
				SaveFileDialog saveFileDialog = new SaveFileDialog();
				saveFileDialog.Filter = "COM Text File(*.txt) | *.txt|COM File(*.xml) | *.xml|COM File(*.lsa) | *.lsa";
				if (saveFileDialog.ShowDialog() != DialogResult.OK)
				{
					return "";
				}
				text2 = saveFileDialog.FileName;
			}
			// Removes the old file first so a failed save cannot leave stale content behind. A
			// failed delete is ignored, and the save still goes ahead.
			if (File.Exists(text2))
			{
				try
				{
					File.Delete(text2);
				}
				catch
				{
				}
			}
			string text3 = text2;
			string extension = Path.GetExtension(text2);
			bool flag = false;
			// Only a .txt target needs the conversion step. Any other extension is written
			// directly by WriteReportFile.
			if (string.Compare(extension, ".txt", ignoreCase: true) == 0)
			{
				flag = true;
				text3 = Path.ChangeExtension(text2, ".xml");
			}
			WriteReportFile(text3, linesBeforeNodeDefinition, linesAfterEquivalence);
			if (flag)
			{
				LorvilorWinApp lorvilorWinApp = ggGHUtil.GetLorvilorApp();
				IFDatabase iFDatabase = lorvilorWinApp.newDatabase(StringTable.ppk(19674), text2);
				lorvilorWinApp.fileOpen(text3);
				iFDatabase.saveAs(text2);
				ggBasic.printMessage("Saved : " + text2);
			}
			return text2;
		}

		/// <summary>
		/// Writes the whole model as text in Windows-1252. The sections are nodes, member
		/// geometries, surfaces, volume definitions, restraints, exportable cases, named groups,
		/// and then the caller's trailing lines. Node labels are overwritten to "Node_" plus their
		/// index while writing, so later code that reads mLabel sees these names. The caller's
		/// leading and trailing line lists are each preceded by CANCEL ALL, and they are written
		/// only when they are non-empty.
		/// </summary>
		internal void WriteReportFile(string filePath, List<string> linesBeforeNodeDefinition, List<string> linesAfterEquivalence)
		{
			if (File.Exists(filePath))
			{
				File.Delete(filePath);
			}
			ModelWriter modelWriter = new ModelWriter(Units);
			StreamWriter streamWriter = new StreamWriter(filePath, append: false, Encoding.GetEncoding("Windows-1252"));
			streamWriter.WriteLine("<TEXT>");
			streamWriter.WriteLine("MODEL .MYCOMFILE.");
			streamWriter.WriteLine("# IFC4REV2/" + AppConfig.mAppName + ".4.0.0" + AppConfig.mHeaderLineEnd);
			streamWriter.WriteLine("# Created : " + ZenviNia.Ifc.IfcDateTime.FormatSTEP(DateTime.Now));
			streamWriter.WriteLine("# Lorvilor COM File");
			streamWriter.WriteLine("# Created from Grasshopper Componant https://www.food4rhino.com/en/app/zentato");
			streamWriter.WriteLine("# www.plugin-vendor.example");
			// Turns the enum name into a comma list. For example, N_m_kg_s_C becomes "N,m,kg,s,C".
			streamWriter.WriteLine("# Units Force=" + Units.ToString().Replace('_', ',') + " #");
			TimeUnits timeUnits = TimeScale;
			streamWriter.WriteLine(" Time=" + timeUnits.ToString() + " #");
			streamWriter.WriteLine("#");
			streamWriter.WriteLine("# ");
			streamWriter.WriteLine("# Lorvilor model");
			streamWriter.WriteLine("#");
			streamWriter.WriteLine("#");
			streamWriter.WriteLine("# Model Options");
			streamWriter.WriteLine("#Model Length " + Description + " #");
			streamWriter.WriteLine("#");
			streamWriter.WriteLine("#");
			streamWriter.WriteLine(StringTable.ppk(31909));
			streamWriter.WriteLine("TITLE1 \"" + ModelTolerance.ToString() + "\"");
			streamWriter.WriteLine("");
			// The writer's unit scale multiplies every node point and is passed to member and face
			// writers, so all exported coordinates are in the model's length unit.
			double num = modelWriter.UnitScale;
			if (linesBeforeNodeDefinition != null && linesBeforeNodeDefinition.Count > 0)
			{
				streamWriter.WriteLine("CANCEL ALL");
				streamWriter.WriteLine("");
				foreach (string line in linesBeforeNodeDefinition)
				{
					streamWriter.WriteLine(line);
				}
				streamWriter.WriteLine("");
				streamWriter.WriteLine("#");
				streamWriter.WriteLine("");
			}
			streamWriter.WriteLine("");
			streamWriter.WriteLine("# Define nodes");
			streamWriter.WriteLine("");
			foreach (StructNode node in AnalysisModel.Nodes)
			{
				if (node != null)
				{
					node.mLabel = "Node_" + node.Index;
					Point3d point3d = node.RawPoint * num;
					streamWriter.WriteLine("#NODAL_CLOUD ATTRIBUTES");
					streamWriter.WriteLine("#$USER DEFAULTS=YES");
					streamWriter.WriteLine("#$USER PROPERTIES=\"Node_" + node.Index + "\"");
					streamWriter.WriteLine("#$COORDINATES X=\"" + point3d.X.ToString(ggBasic.niDOT) + "\" Y=\"" + point3d.Y.ToString(ggBasic.niDOT) + "\" Z=\"" + point3d.Z.ToString(ggBasic.niDOT) + "\"");
					streamWriter.WriteLine(StringTable.ppk(31680));
					streamWriter.WriteLine("NCLD GEOMETRIC " + node.mLabel + ",XYZ(1,2)=" + node.Index + "#");
					streamWriter.WriteLine(" #|YOUNGS=1.00E11 #|POISSON=0.0 #|#");
				}
			}
			streamWriter.WriteLine("");
			streamWriter.WriteLine("# E.O.F");
			streamWriter.WriteLine("");
			streamWriter.WriteLine("# Element Geometries");
			streamWriter.WriteLine("");
			foreach (EdgeLine edgeLine in AnalysisModel.Lines)
			{
				if (edgeLine != null)
				{
					// A member that throws is reported and skipped so one bad line does not stop
					// the file. Faces and volumes below have no such guard, so an exception there
					// ends the export.
					try
					{
						edgeLine.WriteMember(streamWriter, num, modelWriter);
					}
					catch (Exception ex)
					{
						ggBasic.printMessage("Exception !!! writing StructLine for Lorvilor COM Export : " + ex.Message);
					}
				}
			}
			streamWriter.WriteLine("");
			streamWriter.WriteLine("# Surfaces & Contours");
			streamWriter.WriteLine("");
			streamWriter.WriteLine("# Surface Attributes");
			streamWriter.WriteLine("");
			foreach (AnalysisFace face in AnalysisModel.Areas)
			{
				if (face != null)
				{
					face.WriteFaceData(streamWriter, num, modelWriter);
				}
			}
			streamWriter.WriteLine("");
			streamWriter.WriteLine("# E.O.F");
			streamWriter.WriteLine("");
			streamWriter.WriteLine("# Line Attributes");
			streamWriter.WriteLine("");
			foreach (StructVolume volume in AnalysisModel.Misc)
			{
				if (volume != null)
				{
					volume.WriteDefinition(streamWriter, modelWriter);
				}
			}
			streamWriter.WriteLine("");
			streamWriter.WriteLine("# Point Attributes");
			streamWriter.WriteLine("");
			streamWriter.WriteLine("# Local Restraints");
			streamWriter.WriteLine("#");
			streamWriter.WriteLine("#$USER DEFAULTSDIRECTION=OFF #$USER ACTIVEDIRECTIONS=\"\" #$USER RESTRAINTMODE=LOCAL");
			if (ModelNotesProxy != null)
			{
				ModelNotesProxy.WriteTo(streamWriter, modelWriter);
			}
			streamWriter.WriteLine("");
			streamWriter.WriteLine("# E.O.F");
			streamWriter.WriteLine("");
			foreach (ExportableAnalysisCase exportable in exportables)
			{
				exportable.WriteTo(streamWriter, modelWriter);
			}
			streamWriter.WriteLine("");
			streamWriter.WriteLine("# E.O.F");
			streamWriter.WriteLine("");
			streamWriter.WriteLine("# Named Geometry");
			streamWriter.WriteLine("");
			// Each named group lists its nodes as POINT, members as LINE and faces as SURFACE by
			// index inside one quoted ASSIGN block. A group with none of these gets a comment line
			// instead of an empty block.
			foreach (ZenviNia.Structure.StructLists.StructList structList in AnalysisModel.Lists)
			{
				if (structList != null)
				{
					if (structList.Nodes.Count + structList.Members.Count + structList.Loads.Count == 0)
					{
						streamWriter.WriteLine("# Named Geometry \"" + structList.Name + "\" has no members.");
						continue;
					}
					streamWriter.WriteLine("ASSIGN NAM_GRP \"");
					foreach (StructNode node in structList.Nodes)
					{
						streamWriter.WriteLine("POINT " + node.Index + ",#");
					}
					foreach (EdgeLine edgeLine in structList.Members)
					{
						streamWriter.WriteLine("LINE " + edgeLine.Index + ",#");
					}
					foreach (AnalysisFace face in structList.Loads)
					{
						streamWriter.WriteLine("SURFACE " + face.Index + ",#");
					}
					streamWriter.WriteLine("\" \"" + structList.Name + "\"#$USER RESOLVE=YES");
				}
			}
			streamWriter.WriteLine("");
			streamWriter.WriteLine("# Options");
			streamWriter.WriteLine("");
			if (linesAfterEquivalence != null && linesAfterEquivalence.Count > 0)
			{
				streamWriter.WriteLine("CANCEL ALL");
				streamWriter.WriteLine("");
				foreach (string line in linesAfterEquivalence)
				{
					streamWriter.WriteLine(line);
				}
				streamWriter.WriteLine("");
				streamWriter.WriteLine("#");
				streamWriter.WriteLine("");
			}
			streamWriter.WriteLine("# E.O.F");
			streamWriter.WriteLine("#");
			streamWriter.WriteLine("# MODEL .MYCOMFILE.\"");
			streamWriter.WriteLine("# DTD Version 22.1");
			streamWriter.WriteLine("# Site 'LORVILOR_1' Version 22.1.0.705 Acis Version 211.0.2 Licence Distribution has been created at 22/07/2021 09:15:56");
			streamWriter.WriteLine("# Porting information: 3D =  trusted_library --1504705841  Export_for_V10.1.0.309.dm");
			streamWriter.WriteLine(StringTable.ppk(27179));
			streamWriter.WriteLine(StringTable.ppk(25091));
			streamWriter.WriteLine("# Exported Date/Time: " + ZenviNia.Ifc.IfcDateTime.FormatSTEP(DateTime.Now));
			ggBasic.printMessage("Exported COM Trusted Library, not tested for density of TOC" + filePath);
			// The writer is closed only here. An exception in the sections above skips this line
			// and leaves the stream open.
			streamWriter.Close();
		}

		// Reads a model file (or, without fromFile, the clipboard text) into this model and draws it
		// into doc. Interactive runs show the import options first and pick the file in a dialog; a
		// run that is not interactive asks the path on the command line. True when at least one
		// record was read.
		internal bool ReadModel(RhinoDoc doc, bool fromFile, bool interactive, string path)
		{
			if (interactive && !ShowBakeOptionsDialog(true, fromFile))
			{
				return false;
			}
			string text;
			if (fromFile)
			{
				if (string.IsNullOrEmpty(path))
				{
					if (!interactive)
					{
						GetString getPath = new GetString();
						getPath.SetCommandPrompt("File to read");
						if (getPath.Get() != GetResult.String)
						{
							return false;
						}
						path = getPath.StringResult().Trim().Trim('"');
					}
					else
					{
						OpenFileDialog openFileDialog = new OpenFileDialog();
						openFileDialog.Filter = ApplicationTitleKey + " (*." + ProjectNumberKey + ")|*." + ProjectNumberKey + "|All files (*.*)|*.*";
						if (openFileDialog.ShowDialog() != DialogResult.OK)
						{
							return false;
						}
						path = openFileDialog.FileName;
					}
				}
				text = File.ReadAllText(path);
			}
			else
			{
				text = Clipboard.GetText();
			}
			int read = ReadRecords(text.Split('\n'));
			ggBasic.printMessage("Read " + read + " records from " + (fromFile ? path : "the clipboard"));
			if (read > 0 && doc != null)
			{
				UpdateAnalysisGeometry(doc);
			}
			return read > 0;
		}

		// Hands each record to the parser of its keyword: nodes, elements, materials and sections,
		// then the loads, case combinations and tasks, whose parsers give null for records not
		// theirs. Blank lines and comments are skipped; a record no parser takes or that fails is
		// reported and skipped. Returns the number of records read.
		private int ReadRecords(IEnumerable<string> records)
		{
			int read = 0;
			int lineNumber = 0;
			foreach (string record in records)
			{
				lineNumber++;
				// Only the line end is cut, since a tab separated record may end in an empty field.
				string line = record.TrimEnd('\r', '\n');
				if (string.IsNullOrWhiteSpace(line) || line.TrimStart().StartsWith("#"))
				{
					continue;
				}
				try
				{
					if (ReadRecord(line))
					{
						read++;
					}
					else
					{
						ggBasic.printMessage("Line " + lineNumber + " not read: " + line);
					}
				}
				catch (Exception ex)
				{
					ggBasic.printMessage("Line " + lineNumber + " not read (" + ex.Message + "): " + line);
				}
			}
			return read;
		}

		/// <summary>
		/// Tries the parsers in a fixed order, and the first one to accept the line decides what it
		/// becomes. Lines keyed NODE or ELEMENT are settled by keyword alone. After that come
		/// materials, sections, the load parsers in array order, and finally case combinations. A
		/// false result means either that nothing accepted the line or that the collection refused
		/// the item.
		/// </summary>
		private bool ReadRecord(string line)
		{
			List<string> fields = StructObj.getFields(line);
			string keyword = FieldParser.GetKeyword(fields[0]);
			if (string.Compare(keyword, "NODE", ignoreCase: true) == 0)
			{
				// Node coordinates are scaled by the model's length scale as they are read.
				StructNode structNode = StructNode.FromFieldsScaled(this, fields, Scales.Length, 1.0);
				return structNode != null && AnalysisModel.AddNode(structNode);
			}
			if (string.Compare(keyword, "ELEMENT", ignoreCase: true) == 0)
			{
				ZenviNia.Structure.Elements.StructElem structElem = ZenviNia.Structure.Elements.StructElem.Parse(line, this);
				return structElem != null && AnalysisModel.AddElement(structElem);
			}
			StructMaterialElasticIso material = StructMaterialElasticIso.FromFields(fields);
			if (material != null)
			{
				return AnalysisModel.Materials.Add(material);
			}
			ZenviNia.Structure.Props.StructPropSec structPropSec = ZenviNia.Structure.Props.StructPropSec.Parse(line);
			if (structPropSec != null)
			{
				// Unlike the other collections, the section Add result is not checked, so a parsed
				// section always counts as read.
				AnalysisModel.PropSections.Add(structPropSec);
				return true;
			}
			foreach (Func<List<string>, ScaleFactors, ZenviNia.Structure.StructLoads.StructLoad> parse in loadParsers)
			{
				ZenviNia.Structure.StructLoads.StructLoad load = parse(fields, Scales);
				if (load != null)
				{
					return AnalysisModel.Loads.Add(load);
				}
			}
			ZenviNia.Structure.StructLoads.StructLoadCaseCombination combination = ZenviNia.Structure.StructLoads.StructLoadCaseCombination.FromFields(fields);
			return combination != null && AnalysisModel.LoadCaseCombinations.Add(combination);
		}

		/// <summary>
		/// The array order is the order in which load records are offered to the parsers. Each
		/// parser returns null for a record it does not recognise, so a record reaches a later
		/// parser only if every earlier one declined it.
		/// </summary>
		private static readonly Func<List<string>, ScaleFactors, ZenviNia.Structure.StructLoads.StructLoad>[] loadParsers = new Func<List<string>, ScaleFactors, ZenviNia.Structure.StructLoads.StructLoad>[]
		{
			ZenviNia.Structure.StructLoads.StructLoadNode.ParseFields, ZenviNia.Structure.StructLoads.StructLoadGravity.ParseFields, ZenviNia.Structure.StructLoads.StructLoadBeamPoint.ParseFields,
			ZenviNia.Structure.StructLoads.StructLoadBeamPrestress.ParseFields, ZenviNia.Structure.StructLoads.StructLoadBeamStrain.ParseFields, ZenviNia.Structure.StructLoads.StructLoadBeamTemp.ParseFields,
			ZenviNia.Structure.StructLoads.StructLoadSettlement.ParseFields, ZenviNia.Structure.StructLoads.StructLoad2DTemp.FromFields, ZenviNia.Structure.StructLoads.StructLoad2DFace.FromFields
		};

		internal bool ValidateBakeInput(List<string> selWords, StructObj.STATUS applyStatus, bool internalStat, ref List<string> restraints)
		{
			return false;
		}

		internal string GetDescription()
		{
			return "";
		}

		internal string GetDisplayName()
		{
			return "<TEXT>";
		}

		/// <summary>
		/// Stores the unit choice, then takes the second underscore part of its name as the length
		/// unit. For example, kip_ft_kslug_s_C gives "ft", so the expected system is feet. Anything
		/// other than mm, cm, ft or in counts as metres. It returns false without changing scales
		/// when an open document uses a different model unit system, so the document units must
		/// match before scales are set.
		/// </summary>
		internal bool ApplyModelUnits(ModelUnits unit)
		{
			Rhino.UnitSystem unitSystem = Rhino.UnitSystem.Meters;
			Units = unit;
			string[] array = unit.ToString().Split('_');
			if (array.Length >= 2)
			{
				string text = array[1];
				if (string.Compare(text, "mm", ignoreCase: true) == 0)
				{
					unitSystem = Rhino.UnitSystem.Millimeters;
				}
				else if (string.Compare(text, "cm", ignoreCase: true) == 0)
				{
					unitSystem = Rhino.UnitSystem.Centimeters;
				}
				else if (string.Compare(text, "ft", ignoreCase: true) == 0)
				{
					unitSystem = Rhino.UnitSystem.Feet;
				}
				else if (string.Compare(text, "in", ignoreCase: true) == 0)
				{
					unitSystem = Rhino.UnitSystem.Inches;
				}
			}
			RhinoDoc activeDoc = RhinoDoc.ActiveDoc;
			if (activeDoc != null && unitSystem != activeDoc.ModelUnitSystem)
			{
				return false;
			}
			return ZenviNia.SolviFen.SolviFen.setScales(unitSystem);
		}

		/// <summary>
		/// Resolves the root analysis layer and resets all model objects to the given state. It
		/// then clears LayersInitialised so the next BuildLayers call rebuilds the layers. The
		/// return value is always 0.
		/// </summary>
		internal int SetAnalysisLayerVisibility(bool isSet)
		{
			StructureModel.Exporter.ResolveRootLayer(AnalysisLayerNameKey, false);
			StructureModelBuilder builder = AnalysisModel;
			if (builder != null)
			{
				AnalysisModel.ResetAll(isSet);
			}
			StructureModel.Exporter.LayersInitialised = false;
			return 0;
		}

		/// <summary>
		/// Draws every model part selected by DocOptions into doc. The shared number format is
		/// switched to the dot format during the bake and restored at the end. The document event
		/// watcher is paused so objects added here do not fire model events, and it is restarted
		/// only if it was running before.
		/// </summary>
		internal Result UpdateAnalysisGeometry(RhinoDoc doc)
		{
			NumberFormatInfo nfOld = ggBasic.ni;
			ggBasic.ni = ggBasic.niDOT;
			bool flag = false;
			if (BranoRia.Instance.eventWatcher.IsWatching())
			{
				flag = true;
				BranoRia.Instance.eventWatcher.StopWatching();
			}
			StructureModel.Exporter.BuildLayers(this, true, false);
			// Nodes are drawn only when the GeometricAxes toggle flag (afy) is set and at least
			// one primary or secondary node exists.
			if (StructureModel.DocOptions.afy && AnalysisModel.Nodes.Last + AnalysisModel.SecondaryNodes.Last > 0)
			{
				BakeNodes(doc);
				if (doc != null)
				{
					doc.Views.Redraw();
				}
			}
			if (AnalysisModel.Elements.Last > 0)
			{
				// Element drawing depends on afz. When aga is also set, it switches on section
				// layers and brackets the bake with the contour calls. A separate agb pass adds 3D
				// representations.
				if (StructureModel.DocOptions.afz)
				{
					if (StructureModel.DocOptions.aga)
					{
						ShouldBakeContours();
					}
					BakeStructElements(StructureModel.DocOptions.agh, StructureModel.DocOptions.aga);
					if (StructureModel.DocOptions.aga)
					{
						IsBakeEnabled();
					}
					if (doc != null)
					{
						doc.Views.Redraw();
					}
				}
				if (StructureModel.DocOptions.agb)
				{
					ShouldBakeContours();
					BakeElements(doc);
					IsBakeEnabled();
					if (doc != null)
					{
						doc.Views.Redraw();
					}
				}
			}
			// BakeLines, BakeAreas, BakePolyLines and BakeGridLinePlanes all call doc.Views.Redraw
			// directly, so doc must not be null when any of these collections has entries.
			if (AnalysisModel.Lines.Last > 0 && StructureModel.DocOptions.agf)
			{
				BakeLines(doc);
			}
			if (AnalysisModel.Areas.Last > 0 && StructureModel.DocOptions.age)
			{
				BakeAreas(doc);
			}
			if (AnalysisModel.PolyLines.Last > 0)
			{
				BakePolyLines(doc);
			}
			if (AnalysisModel.GridLines.Last > 0)
			{
				BakeGridLinePlanes(doc);
			}
			if (flag)
			{
				BranoRia.Instance.eventWatcher.SetWatching(true);
			}
			ggBasic.ni = nfOld;
			return Result.Success;
		}

		/// <summary>
		/// Chooses which nodes to draw. Without a valid licence, nodes are written in index order
		/// until the count passes 150, so 151 nodes appear before the message. When both ahn and
		/// ahp are set, every node is drawn. Otherwise a node is drawn when an element or
		/// attachment uses it, when it belongs to a flagged element and ahn is set, or when it is
		/// unflagged and ahp is set.
		/// </summary>
		internal bool BakeNodes(RhinoDoc doc)
		{
			int last = AnalysisModel.Nodes.Last;
			string message = "";
			if (LicenseManager.ValidateWithoutRefresh(ref message) != LicenseManager.LicenseStatus.Valid)
			{
				int count = 0;
				int limit = 150;
				for (int i = 1; i <= last; i++)
				{
					StructNode structNode = AnalysisModel.Nodes[i];
					if (structNode != null)
					{
						structNode.WriteToRhinoDoc(doc);
						count++;
						if (count > limit)
						{
							ggBasic.printMessage(StringTable.ppk(6674) + limit.ToString() + StringTable.ppk(6835));
							return true;
						}
					}
				}
				return true;
			}
			if (StructureModel.DocOptions.ahn && StructureModel.DocOptions.ahp)
			{
				for (int i = 1; i <= last; i++)
				{
					StructNode structNode = AnalysisModel.Nodes[i];
					if (structNode != null)
					{
						structNode.WriteToRhinoDoc(doc);
					}
				}
				return true;
			}
			int elementCount = AnalysisModel.Elements.Last;
			// Both arrays have room for index Last because node indices run from 1 to Last.
			// Indices outside 0 to Last are skipped when marking.
			bool[] usedNodes = new bool[last + 1];
			bool[] flaggedNodes = new bool[last + 1];
			for (int i = 1; i <= elementCount; i++)
			{
				ZenviNia.Structure.Elements.StructElem structElem = AnalysisModel.Elements[i];
				if (structElem == null)
				{
					continue;
				}
				// Nodes of elements with the mDummy flag are recorded separately unless flagged nodes
				// are drawn anyway. In that case they count as used.
				bool[] marks = (structElem.mDummy && !StructureModel.DocOptions.ahn) ? flaggedNodes : usedNodes;
				foreach (int nodeId in structElem.nodeIds)
				{
					if (nodeId <= last && nodeId >= 0)
					{
						marks[nodeId] = true;
					}
				}
			}
			// Attachment Rotation and LocalId values are used as node indices here. A node that
			// only an attachment refers to is still drawn.
			int attachmentCount = AnalysisModel.Attachments.Count;
			for (int i = 0; i < attachmentCount; i++)
			{
				MemberRelease release = AnalysisModel.Attachments[i];
				if (release != null)
				{
					int index = release.Rotation;
					if (index >= 0 && index <= last)
					{
						usedNodes[index] = true;
					}
					index = release.LocalId;
					if (index >= 0 && index <= last)
					{
						usedNodes[index] = true;
					}
				}
			}
			bool bakeUnused = StructureModel.DocOptions.ahp;
			bool bakeFlagged = StructureModel.DocOptions.ahn;
			for (int i = 1; i <= last; i++)
			{
				StructNode structNode = AnalysisModel.Nodes[i];
				// For example, with ahp on and ahn off, a node used only by a dummy element is
				// flagged and unused, so it is left out. A node no element touches is unflagged,
				// so it is drawn.
				if (structNode != null && (usedNodes[i] || (bakeFlagged && flaggedNodes[i]) || (!flaggedNodes[i] && bakeUnused)))
				{
					structNode.WriteToRhinoDoc(doc);
				}
			}
			return true;
		}

		/// <summary>
		/// Adds each element on a layer chosen per element. With section layers on, the layer is
		/// the section's 3D layer, or 0 when the element's section is missing. Otherwise every
		/// element goes on the shared element layer. Without a valid licence, it stops and returns
		/// false once 151 elements have been added, and it skips the redraw.
		/// </summary>
		internal bool BakeStructElements(bool pointLoads, bool useSectionLayers)
		{
			int last = AnalysisModel.Elements.Last;
			int limit = 150;
			bool licensed = LicenseManager.CheckLicense() == LicenseManager.LicenseStatus.Valid;
			int count = 0;
			for (int i = 1; i <= last; i++)
			{
				ZenviNia.Structure.Elements.StructElem structElem = AnalysisModel.Elements[i];
				if (structElem == null)
				{
					continue;
				}
				int layerIndex;
				if (useSectionLayers)
				{
					ZenviNia.Structure.Props.StructPropSec structPropSec = AnalysisModel.PropSections[structElem.propId];
					layerIndex = 0;
					if (structPropSec != null)
					{
						layerIndex = structPropSec.get3DLayer();
					}
				}
				else
				{
					layerIndex = StructureModel.Exporter.ElementLayer.LayerIndex;
				}
				structElem.AddToDocument(layerIndex);
				if (!licensed)
				{
					count++;
					if (count > limit)
					{
						return false;
					}
				}
			}
			if (RhinoDoc.ActiveDoc != null)
			{
				RhinoDoc.ActiveDoc.Views.Redraw();
			}
			return true;
		}

		internal bool BakeLines(RhinoDoc doc)
		{
			int last = AnalysisModel.Lines.Last;
			for (int i = 1; i <= last; i++)
			{
				AnalysisModel.Lines[i]?.AddCentreLineToDocument();
			}
			doc.Views.Redraw();
			return true;
		}

		internal bool BakePolyLines(RhinoDoc doc)
		{
			int last = AnalysisModel.PolyLines.Last;
			for (int i = 1; i <= last; i++)
			{
				AnalysisModel.PolyLines[i]?.AddToDocument(StructureModel.Exporter.ReleaseLayer.LayerIndex);
			}
			doc.Views.Redraw();
			return true;
		}

		/// <summary>
		/// Stores a named construction plane for each grid line that has a curve. The plane starts
		/// at the curve's start point, its X axis runs along the start tangent and its Y axis
		/// points toward world Z. For example, a grid line running along +X from the origin gives
		/// the vertical XZ plane. A plane that already has the same name is deleted and added
		/// again, so repeated runs replace planes rather than duplicate them.
		/// </summary>
		internal bool BakeGridLinePlanes(RhinoDoc doc)
		{
			int last = AnalysisModel.GridLines.Last;
			for (int i = 1; i <= last; i++)
			{
				StructGridLine structGridLine = AnalysisModel.GridLines[i];
				if (structGridLine != null)
				{
					structGridLine.buildCurve();
					Curve curve = structGridLine.getCurve(true);
					if (curve != null)
					{
						Point3d point3d = curve.PointAtStart;
						Plane plane = new Plane(point3d, point3d + curve.TangentAt(curve.Domain.Min), point3d + new Vector3d(0.0, 0.0, 1.0));
						string name = "Grid" + structGridLine.Name;
						if (doc.NamedConstructionPlanes.Find(name) < 0)
						{
							doc.NamedConstructionPlanes.Add("Grid" + structGridLine.Name, plane);
						}
						else
						{
							doc.NamedConstructionPlanes.Delete(doc.NamedConstructionPlanes.Find(name));
							doc.NamedConstructionPlanes.Add(name, plane);
						}
					}
				}
			}
			doc.Views.Redraw();
			return true;
		}

		/// <summary>
		/// A thickened solid is added only when both agb and agd are set, on top of the plain area
		/// object.
		/// </summary>
		internal bool BakeAreas(RhinoDoc doc)
		{
			int last = AnalysisModel.Areas.Last;
			for (int i = 1; i <= last; i++)
			{
				StructArea structArea = AnalysisModel.Areas[i];
				if (structArea != null)
				{
					structArea.AddToDocument();
					if (StructureModel.DocOptions.agb && StructureModel.DocOptions.agd)
					{
						structArea.AddThickenedBrep(doc);
					}
				}
			}
			doc.Views.Redraw();
			return true;
		}

		/// <summary>
		/// 3D representations are built only under a valid licence. Area elements get one only when
		/// agc is set. For any other element, the loop index is set to the value that
		/// Add3DRepresentation returns, so the walk carries on after that index. Contour sublayers
		/// on the member layer are set up when ahq is on, whether or not the licence is valid.
		/// </summary>
		internal bool BakeElements(RhinoDoc doc)
		{
			if (LicenseManager.CheckLicense() == LicenseManager.LicenseStatus.Valid)
			{
				int last = AnalysisModel.Elements.Last;
				for (int i = 1; i <= last; i++)
				{
					ZenviNia.Structure.Elements.StructElem structElem = AnalysisModel.Elements[i];
					if (structElem != null)
					{
						if (structElem.IsArea())
						{
							if (StructureModel.DocOptions.agc)
							{
								structElem.Add3DRepresentation(doc);
							}
						}
						else
						{
							i = structElem.Add3DRepresentation(doc);
						}
					}
				}
			}
			if (StructureModel.DocOptions.ahq)
			{
				ZenviNia.SolviFen.SolviFen.contourSubLayers(StructureModel.Exporter.MemberLayer, true, 0.0, 1.0);
			}
			doc.Views.Redraw();
			return true;
		}

		internal bool ShouldBakeContours()
		{
			return false;
		}

		private string StripMarker(string text)
		{
			int num = text.IndexOf("$//", StringComparison.InvariantCultureIgnoreCase);
			if (0 <= num)
			{
				return text.Substring(0, num) + text.Substring(num + 5, text.Length - num - 5);
			}
			return "";
		}

		internal bool IsBakeEnabled()
		{
			return true;
		}

		/// <summary>
		/// Finds the curve element that best continues a direction into node intoNodeIndex at point
		/// pt. Candidates must end within the agj distance of pt once moved into CAD space. For
		/// elements that start at the node, the end tangent is compared with the normal. For
		/// elements that end at the node, the start-to-end chord is compared, and the result is
		/// marked as flipped. The smallest angle under 45 degrees wins, and the element whose Index
		/// equals nodeIndex is excluded. The chosen element is reversed in place when flipped, and
		/// flipped is changed only when a candidate is accepted.
		/// </summary>
		internal ZenviNia.Structure.Elements.StructElem FindAlignedElement(Vector3d normal, Point3d pt, int nodeIndex, int intoNodeIndex, bool addIfConnection, ref bool flipped)
		{
			ZenviNia.Structure.Elements.StructElem structElem = null;
			// The limit is strict. A normal of (1,0,0) against a unit tangent of (0.7071,0.7071,0)
			// gives acos(0.7071), which is exactly 45 degrees, so that element is rejected.
			double num = 45.0 * ggBasic.DEGREES_TO_RADIANS;
			normal.Unitize();
			int last = AnalysisModel.Elements.Last;
			for (int i = 1; i <= last; i++)
			{
				ZenviNia.Structure.Elements.StructElem structElem2 = AnalysisModel.Elements[i];
				if (structElem2 == null || !structElem2.IsCurve() || structElem2.Index == nodeIndex)
				{
					continue;
				}
				if (structElem2.nodeIds[0] == intoNodeIndex)
				{
					Curve curve = structElem2.ElementCurve;
					curve.Transform(ZenviNia.SolviFen.SolviFen.mXformToCAD);
					if (curve.PointAtEnd.DistanceTo(pt) < StructureModel.DocOptions.agj)
					{
						Vector3d tangentAtEnd = curve.TangentAtEnd;
						tangentAtEnd.Unitize();
						Vector3d vector3d = tangentAtEnd - normal;
						// A direction equal to the normal within the document tolerance is taken
						// as a perfect match with angle 0, and the acos step is skipped.
						if (vector3d.IsTiny(RhinoDoc.ActiveDoc.ModelAbsoluteTolerance))
						{
							num = 0.0;
							flipped = false;
							structElem = structElem2;
							continue;
						}
						double num2 = Math.Acos(normal * tangentAtEnd);
						if (num2 < num)
						{
							num = num2;
							flipped = false;
							structElem = structElem2;
						}
					}
				}
				if (structElem2.nodeIds[1] != intoNodeIndex)
				{
					continue;
				}
				Curve curve2 = structElem2.ElementCurve;
				curve2.Transform(ZenviNia.SolviFen.SolviFen.mXformToCAD);
				if (!(curve2.PointAtEnd.DistanceTo(pt) < StructureModel.DocOptions.agj))
				{
					continue;
				}
				Vector3d vector3d2 = curve2.PointAtEnd - curve2.PointAtStart;
				vector3d2.Unitize();
				if ((vector3d2 - normal).IsTiny(RhinoDoc.ActiveDoc.ModelAbsoluteTolerance))
				{
					num = 0.0;
					flipped = true;
					structElem = structElem2;
					continue;
				}
				double num3 = Math.Acos(Vector3d.Multiply(normal, vector3d2) / normal.Length / vector3d2.Length);
				if (num3 < num)
				{
					num = num3;
					flipped = true;
					structElem = structElem2;
				}
			}
			if (structElem != null && flipped)
			{
				structElem.flipElem();
			}
			return structElem;
		}

		/// <summary>
		/// Shows every hidden document object whose element user string starts with text that
		/// parses as an element or a node. Only the part before the first comma is parsed. For an
		/// element, the model's own element with the same Index is also shown by its Guid. Objects
		/// without the user string are left alone.
		/// </summary>
		internal bool ShowBakedElements()
		{
			ObjectEnumeratorSettings objectEnumeratorSettings = new ObjectEnumeratorSettings();
			objectEnumeratorSettings.IncludeLights = false;
			objectEnumeratorSettings.IncludeGrips = false;
			string userString = "";
			RhinoObject[] objectList = RhinoDoc.ActiveDoc.Objects.GetObjectList(objectEnumeratorSettings);
			foreach (RhinoObject rhinoObject in objectList)
			{
				userString = rhinoObject.Attributes.GetUserString(ElementUserStringKey);
				if (userString != null)
				{
					string value = userString.Split(",".ToCharArray())[0];
					ZenviNia.Structure.Elements.StructElem structElem = ZenviNia.Structure.Elements.StructElem.Parse(value, this);
					if (structElem != null)
					{
						RhinoDoc.ActiveDoc.Objects.Show(rhinoObject, true);
						ZenviNia.Structure.Elements.StructElem structElem2 = AnalysisModel.Elements[structElem.Index];
						if (structElem2 != null)
						{
							RhinoDoc.ActiveDoc.Objects.Show(structElem2.Guid, true);
						}
						continue;
					}
					StructNode structNode = StructNode.Parse(this, value);
					if (structNode != null)
					{
						RhinoDoc.ActiveDoc.Objects.Show(rhinoObject, true);
					}
				}
			}
			return true;
		}

		/// <summary>
		/// With useForm set, it shows the options form and reports whether it closed with OK.
		/// Otherwise it runs a command-line loop in which each toggle press writes its DocOptions
		/// flag straight away and the prompt repeats. Enter returns true. Cancel or any other
		/// result returns false, but the flags already changed stay changed.
		/// </summary>
		internal bool ShowBakeOptionsDialog(bool useForm, bool formOption)
		{
			if (useForm)
			{
				InterpretOptions interpretOptions = new InterpretOptions(formOption);
				interpretOptions.ShowDialog();
				return interpretOptions.DialogResult == DialogResult.OK;
			}
			GetOption getOption = new GetOption();
			getOption.SetCommandPrompt(StringTable.ppk(4192));
			getOption.AcceptNothing(true);
			OptionToggle option0 = new OptionToggle(StructureModel.DocOptions.afy, "No", "Yes");
			OptionToggle option = new OptionToggle(StructureModel.DocOptions.afz, "No", "Yes");
			OptionToggle option2 = new OptionToggle(StructureModel.DocOptions.aga, "No", "Yes");
			OptionToggle option3 = new OptionToggle(StructureModel.DocOptions.agb, "No", "Yes");
			OptionToggle option4 = new OptionToggle(StructureModel.DocOptions.agg, "No", "Yes");
			while (true)
			{
				// The options are cleared and added again on each pass so their indices match the
				// current toggles. The index returned by Option() is compared against these fresh
				// values.
				getOption.ClearCommandOptions();
				int num = getOption.AddOptionToggle("GeometricAxes", ref option0);
				int num2 = getOption.AddOptionToggle("BooleanLoadCases", ref option);
				int num3 = getOption.AddOptionToggle("DrawLoads", ref option2);
				int num4 = getOption.AddOptionToggle("DrawRestraints", ref option3);
				int num5 = getOption.AddOptionToggle("AddElementLoadDescriptions", ref option4);
				GetResult getResult = getOption.Get();
				switch (getResult)
				{
				default:
					return false;
				case GetResult.Cancel:
					return false;
				case GetResult.Option:
				{
					int index = getOption.Option().Index;
					if (index == num)
					{
						StructureModel.DocOptions.afy = option0.CurrentValue;
					}
					if (index == num2)
					{
						StructureModel.DocOptions.afz = option.CurrentValue;
					}
					if (index == num3)
					{
						StructureModel.DocOptions.aga = option2.CurrentValue;
					}
					if (index == num4)
					{
						StructureModel.DocOptions.agb = option3.CurrentValue;
					}
					if (index != num5)
					{
						break;
					}
					StructureModel.DocOptions.agg = option4.CurrentValue;
					break;
				}
				case GetResult.Nothing:
					return true;
				}
			}
		}

		/// <summary>
		/// Copies the non-null nodes, sections, materials, 2D properties, groups and load cases
		/// into the caller's lists. It returns their ToString text as tables in this order: nodes,
		/// sections, 2D properties, groups, load cases. Material text is collected, but that list
		/// is replaced before it is added, so materials appear only in the caller's materials list.
		/// The beam, finite element and combination lists are not filled.
		/// </summary>
		internal List<List<string>> BuildExportTables(List<StructNode> nodes, List<ZenviNia.Structure.Elements.IStructBeam> beams, List<ZenviNia.Structure.Elements.IStructFiniteElement> finiteElements, List<StructMaterial> materials, List<ZenviNia.Structure.Props.StructPropSec> properties, List<ZenviNia.Structure.Props.Struct2DProp> properties2D, List<ZenviNia.Structure.StructLists.StructList> groups, List<ZenviNia.Structure.StructLoads.StructLoadCase> loadcases, List<ZenviNia.Structure.StructLoads.StructLoadCaseCombination> lcc)
		{
			int last = AnalysisModel.Nodes.Last;
			List<List<string>> list = new List<List<string>>();
			List<string> list2 = new List<string>(last + 1);
			for (int i = 1; i <= last; i++)
			{
				StructNode structNode = AnalysisModel.Nodes[i];
				if (structNode != null)
				{
					nodes.Add(structNode);
					list2.Add(structNode.ToString());
				}
			}
			list.Add(list2);
			last = AnalysisModel.PropSections.Last;
			list2 = new List<string>(last + 1);
			for (int j = 1; j <= last; j++)
			{
				ZenviNia.Structure.Props.StructPropSec structPropSec = AnalysisModel.PropSections[j];
				if (structPropSec != null)
				{
					properties.Add(structPropSec);
					list2.Add(structPropSec.ToString());
				}
			}
			list.Add(list2);
			list2 = new List<string>();
			last = AnalysisModel.Materials.Last;
			for (int k = 1; k <= last; k++)
			{
				StructMaterial structMaterial = AnalysisModel.Materials[k];
				if (structMaterial != null)
				{
					materials.Add(structMaterial);
					list2.Add(structMaterial.ToString());
				}
			}
			last = AnalysisModel.Props2D.Last;
			list2 = new List<string>(last + 1);
			for (int l = 1; l <= last; l++)
			{
				ZenviNia.Structure.Props.Struct2DProp struct2DProp = AnalysisModel.Props2D[l];
				if (struct2DProp != null)
				{
					properties2D.Add(struct2DProp);
					list2.Add(struct2DProp.ToString());
				}
			}
			list.Add(list2);
			last = AnalysisModel.Lists.Last;
			list2 = new List<string>(last + 1);
			for (int m = 1; m <= last; m++)
			{
				ZenviNia.Structure.StructLists.StructList structList = AnalysisModel.Lists[m];
				if (structList != null)
				{
					groups.Add(structList);
					list2.Add(structList.ToString());
				}
			}
			list.Add(list2);
			last = AnalysisModel.LoadCases.Last;
			list2 = new List<string>(last + 1);
			for (int n = 1; n <= last; n++)
			{
				ZenviNia.Structure.StructLoads.StructLoadCase structLoadCase = AnalysisModel.LoadCases[n];
				if (structLoadCase != null)
				{
					loadcases.Add(structLoadCase);
					list2.Add(structLoadCase.ToString());
				}
			}
			list.Add(list2);
			return list;
		}

		/// <summary>
		/// Has three modes, checked in order. With ahj set, the analysis layer is hidden, and with
		/// ahi also set, the root layer's objects are deleted. With ahi alone, the layer is shown.
		/// Otherwise every object that has a non-empty element user string is selected.
		/// </summary>
		internal bool SelectTaggedObjects()
		{
			if (StructureModel.DocOptions.ahj)
			{
				SetAnalysisLayerVisibility(isSet: false);
				if (StructureModel.DocOptions.ahi && StructureModel.Exporter.RootLayer != null)
				{
					StructModelTools.DeleteLayerObjects(this, StructureModel.Exporter.RootLayer);
				}
				return true;
			}
			if (StructureModel.DocOptions.ahi)
			{
				SetAnalysisLayerVisibility(isSet: true);
				return true;
			}
			RhinoDoc activeDoc = RhinoDoc.ActiveDoc;
			if (activeDoc != null)
			{
				RhinoObject[] objectList = activeDoc.Objects.GetObjectList(new ObjectEnumeratorSettings());
				for (int i = 0; i < objectList.Length; i++)
				{
					if (!string.IsNullOrEmpty(objectList[i].Attributes.GetUserString(ElementUserStringKey)))
					{
						activeDoc.Objects.Select(objectList[i].Id);
					}
				}
			}
			return true;
		}

		/// <summary>
		/// The watcher is stopped whether or not it was running, and it is restarted only if it had
		/// been. Selection is cleared before baking so only the new objects are affected by later
		/// selection steps.
		/// </summary>
		internal bool BakeAndReport(RhinoDoc doc)
		{
			bool anp = BranoRia.Instance.eventWatcher.IsWatching();
			BranoRia.Instance.eventWatcher.StopWatching();
			doc.Objects.UnselectAll();
			UpdateAnalysisGeometry(doc);
			if (anp)
			{
				BranoRia.Instance.eventWatcher.SetWatching(true);
			}
			if (!StructureModel.DocOptions.ahi)
			{
				ggBasic.printMessage("Structural Components and nodes are displayed in Grasshopper canvas, select and use :\nDisplay-ShowStructModel, Preview-ShowAnalysisModel and Utility-SelectRef");
			}
			ggBasic.printMessage("Or set 'Preview' to true on the relevant component(s).");
			return true;
		}

		/// <summary>
		/// A negative tolerance means 2.1 times the document tolerance, or 0.001 without a
		/// document. For example, a document tolerance of 0.01 gives 0.021 for merging nodes. The
		/// length filter uses the tolerance as passed, so with a negative value no curve is
		/// skipped. Each end is matched to an existing node within that distance or to a new one.
		/// With skipConnected set, a curve is skipped when its start node already has an element to
		/// its end node.
		/// </summary>
		internal bool CreateElementsFromCurves(List<Curve> curves, bool skipConnected, double tolerance)
		{
			double num = tolerance;
			if (num < 0.0)
			{
				RhinoDoc activeDoc = RhinoDoc.ActiveDoc;
				if (activeDoc != null)
				{
					num = activeDoc.ModelAbsoluteTolerance * 2.1;
				}
				else
				{
					num = 0.001;
				}
			}
			int count = curves.Count;
			int pnIndex = 1;
			int stIndex = 1;
			for (int j = 0; j < count; j++)
			{
				Curve curve = curves[j];
				if (curve.GetLength() < tolerance)
				{
					continue;
				}
				Point3d pointAtStart = curve.PointAtStart;
				StructNode structNode = AnalysisModel.FindOrCreateNodeWithin(pointAtStart, ref pnIndex, num, out bool _);
				pointAtStart = curve.PointAtEnd;
				StructNode structNode2 = AnalysisModel.FindOrCreateNodeWithin(pointAtStart, ref pnIndex, num, out bool _);
				if (!skipConnected || structNode.FindAttachedElement(structNode2.Index) == null)
				{
					// Placeholder numbers count up from 1 over created elements only, so skipped
					// curves leave no gaps.
					ZenviNia.Structure.Elements.StructElem structElem = ZenviNia.Structure.Elements.StructElem.CreatePlaceholder(stIndex++);
					structElem.nodeIds = new int[2] { structNode.Index, structNode2.Index };
					structElem.mAxisCurve = curve;
					AnalysisModel.AddElement(structElem);
				}
			}
			return true;
		}

		/// <summary>
		/// Shows a modal message box when the licence check does not return Valid, and does nothing
		/// otherwise.
		/// </summary>
		internal void ShowLicenseWarning()
		{
			if (LicenseManager.CheckLicense() != LicenseManager.LicenseStatus.Valid)
			{
				MessageBox.Show("Lorvilor model must use literal in GrasshopperPlayer. To ensure correct handling" + AppInfo.ajw + "Launch in Grasshopper.", "License", MessageBoxButtons.OK);
			}
		}
	}
}
