/*
 * StructList holds the nodes, members and analysis faces of a structural model, along with static
 * text helpers that turn labels and numbers into compact range notation. SplitTokens breaks a line
 * into words, parentheses and quoted strings. CompressNumberedRanges works on those tokens, using
 * ParseLabel to split each into a prefix and an integer, and collapses evenly stepped runs into
 * "first TO last BY step". FormatNumberRanges does the same kind of job for a bare list of
 * integers. The second namespace holds settings classes for meshing a region, and a new
 * RegionAttributes starts with CM2_MESHTOOLS as its mesh tools.
 */
using ZenviNia.Ifc;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using ZenviNia.Structure;

namespace ZenviNia.Structure.StructLists {
	public class StructList : StructObj {
		internal bool IsModified;
		internal List<StructNode> Nodes = new List<StructNode>();
		internal List<EdgeLine> Members = new List<EdgeLine>();
		internal List<AnalysisFace> Loads = new List<AnalysisFace>();

		/// <summary>
		/// Each non-empty list adds its label and count after Name, so a StructList with all lists
		/// empty returns Name alone.
		/// </summary>
		public override string ToString() { return Name + (Nodes.Count > 0 ? "Nodes " + Nodes.Count.ToString() + ": " : "") + (Members.Count > 0 ? "Elements " + Members.Count.ToString() + ": " : "") + (Loads.Count > 0 ? "DisplacementLegots " + Loads.Count.ToString() + ": " : ""); }

		internal void AddMemberGroup(ZenviNia.Ifc.IfcStructuralAnalysisModel a) {
			List<ZenviNia.Ifc.IfcStructuralMember> b = new List<ZenviNia.Ifc.IfcStructuralMember>();
			if (b.Count > 0)
				a.AddRelated(new ZenviNia.Ifc.IfcGroup(new List<ZenviNia.Ifc.IfcObjectDefinition>(b)) { Name = Name });
		}
		/// <summary>
		/// Parentheses become their own tokens, spaces only separate tokens, and a quoted part
		/// stays one token with its quotes, so `A (B "x y")` gives A, (, B, "x y", ).
		/// </summary>
		internal static string[] SplitTokens(string a) {
			string b = "";
			ArrayList c = new ArrayList();
			for (int i = 0; i < a.Length; i++) {
				char d = a[i];
				const int e = '(';
				if (d == e) {
					if (b != "")
						c.Add(b);
					c.Add("(");
					b = "";
				}
				else if (a[i] == ')') {
					if (b != "")
						c.Add(b);
					c.Add(")");
					b = "";
				}
				else if (a[i] == '"') {
					// Skips the opening quote and copies up to the next quote, spaces included; an
					// unterminated quote runs to the end of the text and still gets a closing
					// quote added.
					i++;
					b = "\"";
					while (i < a.Length && a[i] != '"')
						b += a[i++].ToString();
					c.Add(b + "\"");
					b = "";
				}
				else if (a[i] == ' ') {
					// Runs of spaces produce no empty tokens.
					if (b != "")
						c.Add(b);
					b = "";
				}
				else b += a[i].ToString();
			}
			if (b != "")
				c.Add(b);
			return (string[])c.ToArray(typeof(string));
		}
		/// <summary>
		/// Example: "N1 N2 N3 N4 N5 X" gives "N1 TO N5 X " and "N2 N4 N6 N8" gives "N2 TO N8 BY 2
		/// "; the result ends with a space.
		/// </summary>
		internal static string CompressNumberedRanges(string a) {
			string[] b = SplitTokens(a);
			string c = "";
			int n = b.GetUpperBound(0);
			int d = 0;
			// A run needs four labels, so the loop stops with three tokens left, and the loop at
			// the end copies those tokens unchanged.
			for (; d <= n - 3; d++) {
				NumberedLabel e = ParseLabel(b[d]);
				if (e == null)
					c += b[d] + " ";
				else {
					// Tokens d+3, d+2 and d+1 are checked in turn; a non-label or a different
					// prefix (ignoring case) writes the current label back as prefix plus number,
					// so "N007" becomes "N7".
					NumberedLabel f = ParseLabel(b[d + 3]);
					if (f == null)
						c += e.Prefix + e.Number.ToString() + " ";
					else if (string.Compare(e.Prefix, f.Prefix, true) != 0)
						c += e.Prefix + e.Number.ToString() + " ";
					else {
						NumberedLabel g = ParseLabel(b[d + 2]);
						if (g == null)
							c += e.Prefix + e.Number.ToString() + " ";
						else if (string.Compare(e.Prefix, g.Prefix, true) != 0)
							c += e.Prefix + e.Number.ToString() + " ";
						else {
							NumberedLabel h = ParseLabel(b[d + 1]);
							if (h == null)
								c += e.Prefix + e.Number.ToString() + " ";
							else if (string.Compare(e.Prefix, h.Prefix, true) != 0)
								c += e.Prefix + e.Number.ToString() + " ";
							else {
								int j = h.Number - e.Number;
								// The step must be positive and equal across all four labels.
								if (j > 0 && g.Number - h.Number == j && f.Number - g.Number == j) {
									int k = f.Number;
									// Extends the run while further tokens keep the same prefix
									// and step; k ends as the last number in the run.
									for (d += 4; d <= n; d++) {
										NumberedLabel l = ParseLabel(b[d]);
										if (l == null || string.Compare(l.Prefix, e.Prefix, true) != 0 || l.Number - k != j)
											break;
										k = l.Number;
									}
									if (k < e.Number) {
										c = c + e.Prefix + k.ToString() + " ";
										j *= -1;
										k = e.Number;
									}
									else
										c = c + e.Prefix + e.Number.ToString() + " ";
									// Steps back one because the outer loop's d++ would otherwise
									// skip the token that ended the run.
									d--;
									c = c + "TO " + e.Prefix + k.ToString() + " ";
									if (j != 1)
										c = c + "BY " + j.ToString() + " ";
								}
								else c = c + e.Prefix + e.Number.ToString() + " ";
							}
						}
					}
				}
			}
			for (; d <= n; d++)
				c += b[d] + " ";
			return c;
		}
		/// <summary>
		/// Strips leading characters until the rest parses as an int: "N12" gives ("N", 12), "12"
		/// gives ("", 12), and "X" or "AB" give null.
		/// </summary>
		internal static NumberedLabel ParseLabel(string a) {
			string c = a;
			string d = "";
			int b;
			while (!int.TryParse(c, out b)) {
				if (c.Length <= 1)
					return null;
				d += c.Substring(0, 1);
				c = c.Substring(1, c.Length - 1);
			}
			return new NumberedLabel(d, b);
		}
		internal class NumberedLabel {
			internal string Prefix;
			internal int Number;
			internal NumberedLabel(string a, int b) {
				Prefix = a;
				Number = b;
			}
		}
		/// <summary>
		/// Sorts the caller's list in place; [5, 1, 2, 3] gives "1 TO 3 5" and [1, 2, 5, 6] gives
		/// "1 TO 2 5 TO 6".
		/// </summary>
		internal string FormatNumberRanges(List<int> a) {
			a.Sort();
			string b = "";
			int c = 0;
			int d = 0;
			foreach (int e in a) {
				int f = e;
				if (c == 0) {
					b += f.ToString();
					d++;
					c = f;
				}
				else if (f - 1 == c) {
					d++;
					// The run is only closed here when it spans the whole list, because d resets
					// to 1 after any gap; the check after the loop closes a trailing run
					// otherwise.
					if (d >= a.Count)
						b = b + " TO " + f.ToString();
				}
				else {
					if (d > 1)
						b = b + " TO " + c.ToString() + " " + f.ToString();
					else
						b = b + " " + f.ToString();
					d = 1;
				}
				c = f;
			}
			if (d > 1 && d < a.Count)
				b = b + " TO " + c.ToString();
			return b;
		}
	}
}
namespace ZenviNia.Structure.GSA {
	public class MESHTOOLS {
		public MESHTOOLS() { }
	}
	public class CM2_MESHTOOLS : MESHTOOLS {
		public bool mCreateTriangles = false;
		public bool mOddElements = false;
		public bool mSplitQuads = true;
		public int mOptimumLevel = 3;
		public double mTarget = 1;
		public double mMaxGradient = 0.5;
		public double mShapeWeight = 0.6;
	}

	public class QUADBUILD : MESHTOOLS {
		public MESHGENSTEP mStep;
		public MESHGENSPEED mSpeed;
		public MESHGENDENSITY mDensity = MESHGENDENSITY.SPARSE;
	}
	public class RegionAttributes {
		public MESHGenElem mElem;
		public MESHGENCAD mCad;
		public MESHINGOPTION mOption;
		public int mGrid = 0;
		public int mLoID = 1;
		public string mName = "";
		public Color mCol = Color.Empty;
		public REGIONTYPE mType = REGIONTYPE.TWOD_MESH;
		public MESHGENBANDWIDTH mBandWidth = MESHGENBANDWIDTH.NO;
		public MESHGENOFFSET mOffset = MESHGENOFFSET.NO;
		public MESHGENMEMB mMemb = MESHGENMEMB.NO;
		public MESHGENSS mSoilSpring = MESHGENSS.NO;
		public bool mQuadMesh = true;
		public MESHTOOLS mMeshTools = new CM2_MESHTOOLS();
		public double mElementSize = 0.1;
		public RegionAttributes() { }
		/// <summary>
		/// mMeshTools is copied as a reference, so the copy and the source share one mesh-tools
		/// object.
		/// </summary>
		public RegionAttributes(RegionAttributes atts) {
			mType = atts.mType;
			mMeshTools = atts.mMeshTools;
			mName = atts.mName;
			mCol = atts.mCol;
			mElementSize = atts.mElementSize;
			mQuadMesh = atts.mQuadMesh;
			mElem = atts.mElem;
			mCad = atts.mCad;
			mBandWidth = atts.mBandWidth;
			mOffset = atts.mOffset;
			mMemb = atts.mMemb;
			mSoilSpring = atts.mSoilSpring;
			mOption = atts.mOption;
			mGrid = atts.mGrid;
		}
	}
}
