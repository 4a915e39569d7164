/*
 * Stores the entities of an IFC model in DatabaseIfc by STEP id and converts them to and from STEP
 * text, ifcJSON and ifcXML. Each entity class names its attributes once, in STEP order, through
 * Attributes(AttributeVisitor), and the private visitor classes turn that single list into
 * writing, reading, copying, searching and replacing. ReadSTEP first constructs and registers
 * every entity by class name and only then parses each argument list, so references to later lines
 * resolve, after which every entity's Relate runs. FactoryIfc copies entities across databases and
 * records each copy in DuplicateOptions.Duplicated, so a source referenced many times is copied
 * once.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using Newtonsoft.Json.Linq;
using ZenviNia.STEP;
using ZenviNia.Structure.Elements;

namespace ZenviNia.Ifc
{
	// Schema releases in order, so a comparison "release < IFC4" means an earlier schema.
	public enum ReleaseVersion { IFC2x3, IFC4, IFC4X1, IFC4X2, IFC4X3, IFC5 }
	/// <summary>
	/// In the DatabaseIfc constructor Ifc2x3NotAssigned selects IFC2x3 and Ifc4X3NotAssigned
	/// selects IFC4X3; the remaining view gives IFC4.
	/// </summary>
	public enum ModelView { Ifc4NotAssigned, Ifc2x3NotAssigned, Ifc4X3NotAssigned }

	// A value written inline in an attribute, such as a measure or a select of a value.
	public interface IStepValue
	{
		/// <summary>
		/// Returns the text written in place of the attribute; ToStep calls it for any value
		/// implementing this interface.
		/// </summary>
		string ToSTEP();
		/// <summary>
		/// FromStep calls this on the instance StepValues.Create has just made; entities resolves
		/// any #id the value's text holds.
		/// </summary>
		void ParseSTEP(string field, IDictionary<int, BaseClassIfc> entities);
	}

	// Visits the attributes of an entity in their STEP order; the same list serves writing,
	// reading, copying and JSON.
	public abstract class AttributeVisitor
	{
		/// <summary>
		/// Called once per attribute with the field by reference, so reading visitors assign it and
		/// writing ones only read it; StepReader and Copier consume values by position, so every
		/// visitor relies on the same call order.
		/// </summary>
		public abstract void F<T>(string name, ref T value);
	}

	[Serializable]
	public abstract partial class BaseClassIfc
	{
		/// <summary>
		/// Set by DatabaseIfc.Add and excluded from binary serialization.
		/// </summary>
		[NonSerialized] internal DatabaseIfc mDatabase;
		/// <summary>
		/// Index of the entity in the database's list and the number written after '#'; Add gives a
		/// new one when it is 0 or less or already taken.
		/// </summary>
		internal int mStepId;
		public DatabaseIfc Database { get { return mDatabase; } }
		public int StepId { get { return mStepId; } }
		/// <summary>
		/// The runtime type name upper-cased, so a class IfcWall writes "IFCWALL"; Construct
		/// upper-cases names the same way to map back.
		/// </summary>
		public virtual string StepClassName { get { return GetType().Name.ToUpperInvariant(); } }

		protected BaseClassIfc() { }
		/// <summary>
		/// Registering with the database is what assigns the step id.
		/// </summary>
		protected BaseClassIfc(DatabaseIfc db) { if (db != null) db.Add(this); }
		/// <summary>
		/// Runs Add through this(db) first, then Copier fills the attributes from e;
		/// DuplicateEntity looks for exactly this signature by reflection.
		/// </summary>
		protected BaseClassIfc(DatabaseIfc db, BaseClassIfc e, DuplicateOptions options) : this(db)
		{
			if (e != null) Attributes(new Copier(db, options, e));
		}

		// Each class lists the attributes it adds, after its base's.
		protected virtual void Attributes(AttributeVisitor f) { }
		// Sets inverse references after the entity is created or read.
		internal virtual void Relate() { }

		/// <summary>
		/// Runs StepWriter over the attributes and joins the fields with commas, giving the text
		/// between the parentheses.
		/// </summary>
		protected virtual string BuildStringSTEP(ReleaseVersion release)
		{
			StepWriter w = new StepWriter();
			Attributes(w);
			return string.Join(",", w.Fields);
		}
		/// <summary>
		/// For example step id 12 with fields "$" and ".T." gives "#12=IFCWALL($,.T.);" for an
		/// IfcWall.
		/// </summary>
		internal string StringSTEP(ReleaseVersion release) { return "#" + mStepId + "=" + StepClassName + "(" + BuildStringSTEP(release) + ");"; }
		/// <summary>
		/// StepReader starts at pos and stops at len; pos returns past the last field consumed, so
		/// a subclass can read further fields after the base ones.
		/// </summary>
		internal virtual void Parse(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			StepReader r = new StepReader(str, pos, len, dictionary);
			Attributes(r);
			pos = r.Pos;
		}

		/// <summary>
		/// Step ids already written during one export; sharing one instance over the whole call
		/// tree turns repeats into references.
		/// </summary>
		public class SetJsonOptions { internal HashSet<int> Written = new HashSet<int>(); }
		/// <summary>
		/// The first time an entity is met it is written in full with "id"; a later meeting writes
		/// only "type" and "ref".
		/// </summary>
		public JObject getJson(BaseClassIfc host, SetJsonOptions options)
		{
			JObject obj = new JObject();
			obj["type"] = GetType().Name;
			// Written.Add runs first, so the id is recorded either way; an entity with id 0 or
			// less is never turned into a reference and is written in full each time.
			if (!options.Written.Add(mStepId) && mStepId > 0)
			{
				obj["ref"] = mStepId;
				return obj;
			}
			obj["id"] = mStepId;
			setJSON(obj, host, options);
			return obj;
		}
		/// <summary>
		/// JsonWriter passes the same options on, so nested entities follow the same reference
		/// rule.
		/// </summary>
		protected virtual void setJSON(JObject obj, BaseClassIfc host, SetJsonOptions options) { Attributes(new JsonWriter(obj, this, options)); }
		/// <summary>
		/// Nested entity objects are parsed into this entity's database.
		/// </summary>
		internal virtual void ReadJson(JObject obj) { Attributes(new JsonReader(obj, mDatabase)); }
		/// <summary>
		/// Each item goes through getJson, so items already written appear as references.
		/// </summary>
		protected void createArray<T>(JObject obj, string name, IEnumerable<T> items, BaseClassIfc host, SetJsonOptions options) where T : BaseClassIfc
		{
			obj[name] = new JArray(items.Select(x => x.getJson(host, options)));
		}

		/// <summary>
		/// Each XML attribute, apart from id and href, gets its own visitor pass, and only the
		/// attribute with the same name is assigned.
		/// </summary>
		internal virtual void ParseXml(XmlElement xml)
		{
			foreach (XmlAttribute a in xml.Attributes)
				if (a.Name != "id" && a.Name != "href")
					Attributes(new XmlReaderVisitor(a.Name, a.Value));
		}
		internal virtual void WriteXml(XmlElement xml, BaseClassIfc host, Dictionary<string, XmlElement> processed) { Attributes(new XmlWriterVisitor(xml)); }
		/// <summary>
		/// Keys are "i" plus the step id; an entity already in processed comes back as an empty
		/// element whose href names the first one.
		/// </summary>
		internal XmlElement GetXml(XmlDocument doc, string name, BaseClassIfc host, Dictionary<string, XmlElement> processed)
		{
			string key = "i" + mStepId;
			XmlElement element = doc.CreateElement(string.IsNullOrEmpty(name) ? GetType().Name : name, mDatabase == null ? "" : mDatabase.mXmlNamespace);
			if (processed.ContainsKey(key))
			{
				element.SetAttribute("href", key);
				return element;
			}
			processed[key] = element;
			element.SetAttribute("id", key);
			// The XML Schema instance "type" attribute is only added when the caller names the
			// element, so the reader can still find the class through ParseXml.
			if (!string.IsNullOrEmpty(name)) element.SetAttribute("type", "http://www.w3.org/2001/XMLSchema-instance", GetType().Name);
			WriteXml(element, host, processed);
			return element;
		}
		/// <summary>
		/// Null or empty values leave the element without the attribute.
		/// </summary>
		protected void setAttribute(XmlElement element, string name, string value) { if (!string.IsNullOrEmpty(value)) element.SetAttribute(name, value); }

		/// <summary>
		/// The base check compares only the exact runtime type.
		/// </summary>
		internal virtual bool IsEquivalent(BaseClassIfc e, double tol) { return e != null && e.GetType() == GetType(); }
		/// <summary>
		/// Null makes FactoryIfc.Duplicate fall back to the generic DuplicateEntity.
		/// </summary>
		internal virtual BaseClassIfc DuplicateInto(DatabaseIfc db, DuplicateOptions options) { return null; }
		internal virtual int GetTerminalId() { return mStepId; }
		internal virtual int ResolveStepId() { return mStepId; }
		internal virtual void roundDimensions(int dp) { }
		protected T validPredefinedType<T>(T value, ReleaseVersion release) { return value; }

		public bool Dispose(bool children) { return DisposeWorker(children); }
		/// <summary>
		/// Empties the entity's slot in the database; the slot keeps its index, so other step ids
		/// do not move, and Entities skips it.
		/// </summary>
		protected virtual bool DisposeWorker(bool children)
		{
			if (mDatabase != null && mStepId > 0) mDatabase[mStepId] = null;
			return true;
		}
		// Points every attribute of the database that refers to this entity at the replacement.
		internal void ReplaceDatabase(BaseClassIfc replacement)
		{
			// Walks a snapshot of the entities so attributes can be reassigned while iterating.
			if (mDatabase == null) return;
			foreach (BaseClassIfc e in mDatabase.Entities.ToList())
				e.Attributes(new Replacer(this, replacement));
		}
		// The first entity of type T whose attributes refer to this one.
		internal T Parent<T>() where T : BaseClassIfc
		{
			// A new Finder per candidate, since Found is never reset once set.
			if (mDatabase == null) return null;
			foreach (T e in mDatabase.OfType<T>())
			{
				Finder f = new Finder(this);
				e.Attributes(f);
				if (f.Found) return e;
			}
			return null;
		}
		/// <summary>
		/// An entity outside any database is printed without its id and as IFC4.
		/// </summary>
		public override string ToString() { return mDatabase == null ? StepClassName + "(" + BuildStringSTEP(ReleaseVersion.IFC4) + ")" : StringSTEP(mDatabase.Release); }

		#region visitors
		/// <summary>
		/// Flattens nested lists, keeping strings whole; for example [[a,b],c] yields a, b, c, and
		/// a single value yields itself.
		/// </summary>
		internal static IEnumerable<object> Items(object v)
		{
			if (v is IEnumerable e && !(v is string))
				foreach (object o in e)
				{
					if (o is IEnumerable && !(o is string)) foreach (object x in Items(o)) yield return x;
					else yield return o;
				}
			else yield return v;
		}
		/// <summary>
		/// Case order matters: string comes before IEnumerable because a string is enumerable; for
		/// example null gives "$", an enum member X gives ".X." and a list of 1 and 2 gives
		/// "(1,2)".
		/// </summary>
		internal static string ToStep(object v)
		{
			switch (v)
			{
				case null: return "$";
				case string s: return ParserSTEP.Encode(s);
				case double d: return ParserSTEP.DoubleOptionalToString(d);
				case int i: return i.ToString(CultureInfo.InvariantCulture);
				case bool b: return ParserSTEP.BoolToString(b);
				case Enum en: return "." + en.ToString() + ".";
				case Guid g: return ParserSTEP.Encode(IfcGloballyUniqueId.Format(g));
				case BaseClassIfc e: return ParserSTEP.LinkToString(e.mStepId);
				case IStepValue sv: return sv.ToSTEP();
				case IEnumerable list: return "(" + string.Join(",", list.Cast<object>().Select(ToStep)) + ")";
			}
			return v.ToString();
		}
		/// <summary>
		/// "$", "*" and empty text are unset; double is tested before that, so an unset double
		/// becomes NaN rather than 0, other value types their default and references null.
		/// </summary>
		internal static object FromStep(Type t, string field, IDictionary<int, BaseClassIfc> entities)
		{
			field = field.Trim();
			bool unset = field == "$" || field == "*" || field.Length == 0;
			if (t == typeof(double)) return unset ? double.NaN : ParserSTEP.ParseDouble(field);
			if (unset) return t.IsValueType ? Activator.CreateInstance(t) : null;
			if (t == typeof(string)) return ParserSTEP.Decode(field);
			if (t == typeof(int)) return int.Parse(field, CultureInfo.InvariantCulture);
			if (t == typeof(bool)) return ParserSTEP.ParseBool(field);
			if (t == typeof(Guid)) return IfcGloballyUniqueId.Parse(ParserSTEP.Decode(field));
			if (t.IsEnum)
			{
				string name = field.Trim('.');
				// A name that is not a member of the enum gives the enum value 0.
				return Enum.GetNames(t).Contains(name, StringComparer.OrdinalIgnoreCase) ? Enum.Parse(t, name, true) : Activator.CreateInstance(t);
			}
			if (field.StartsWith("#"))
			{
				// A reference to an id that was not read, or to an entity of another type, becomes
				// null.
				entities.TryGetValue(ParserSTEP.ParseLink(field), out BaseClassIfc e);
				return t.IsInstanceOfType(e) ? e : null;
			}
			// For an interface or abstract type StepValues picks the concrete class from the name
			// before '('.
			if (typeof(IStepValue).IsAssignableFrom(t) || t.IsInterface)
			{
				IStepValue sv = StepValues.Create(t, field);
				sv?.ParseSTEP(field, entities);
				return sv;
			}
			if (typeof(IList).IsAssignableFrom(t))
			{
				IList list = (IList)Activator.CreateInstance(t);
				// The element type comes from the array, the list's own generic argument, or, for
				// a class deriving from a generic list, its base class's argument.
				Type et = t.IsArray ? t.GetElementType() : (t.IsGenericType ? t.GetGenericArguments()[0] : t.BaseType.GetGenericArguments()[0]);
				foreach (string f in ParserSTEP.SplitList(field))
					list.Add(FromStep(et, f, entities));
				return list;
			}
			return null;
		}
		class StepWriter : AttributeVisitor
		{
			internal List<string> Fields = new List<string>();
			public override void F<T>(string name, ref T value) { Fields.Add(ToStep(value)); }
		}
		/// <summary>
		/// Pos is shared across calls and advanced by StripField, so each F call takes the next
		/// comma-separated field.
		/// </summary>
		class StepReader : AttributeVisitor
		{
			string mStr; int mLen; IDictionary<int, BaseClassIfc> mEntities;
			internal int Pos;
			internal StepReader(string s, int pos, int len, IDictionary<int, BaseClassIfc> entities) { mStr = s; Pos = pos; mLen = len; mEntities = entities; }
			public override void F<T>(string name, ref T value) { value = (T)FromStep(typeof(T), ParserSTEP.StripField(mStr, ref Pos, mLen), mEntities); }
		}
		/// <summary>
		/// Gathers every source value up front with Collector and hands them out by index, which
		/// works because the target is the same type and visits its attributes in the same order.
		/// </summary>
		class Copier : AttributeVisitor
		{
			DatabaseIfc mDb; DuplicateOptions mOptions; List<object> mValues = new List<object>(); int mIndex;
			internal Copier(DatabaseIfc db, DuplicateOptions options, BaseClassIfc source)
			{
				mDb = db; mOptions = options;
				Collector c = new Collector();
				source.Attributes(c);
				mValues = c.Values;
			}
			public override void F<T>(string name, ref T value)
			{
				object v = mValues[mIndex++];
				// Referenced entities go through DuplicateEntity, which returns the earlier copy
				// for a repeated source; lists are rebuilt with the same list type; other values,
				// strings, numbers and select objects, are assigned as the same object.
				if (v is BaseClassIfc e) v = mDb.Factory.DuplicateEntity(e, mOptions);
				else if (v is IList l && !(v is string))
				{
					IList copy = (IList)Activator.CreateInstance(v.GetType());
					foreach (object o in l) copy.Add(o is BaseClassIfc oe ? mDb.Factory.DuplicateEntity(oe, mOptions) : o);
					v = copy;
				}
				value = (T)v;
			}
		}
		class Collector : AttributeVisitor
		{
			internal List<object> Values = new List<object>();
			public override void F<T>(string name, ref T value) { Values.Add(value); }
		}
		/// <summary>
		/// Sets Found when the target appears anywhere in an attribute, nested lists included.
		/// </summary>
		class Finder : AttributeVisitor
		{
			BaseClassIfc mTarget; internal bool Found;
			internal Finder(BaseClassIfc target) { mTarget = target; }
			public override void F<T>(string name, ref T value) { if (BaseClassIfc.Items(value).Contains(mTarget)) Found = true; }
		}
		/// <summary>
		/// A direct reference is replaced only when the replacement fits the field's type; items of
		/// a list are replaced in place without that check, and only at the top level of the list.
		/// </summary>
		class Replacer : AttributeVisitor
		{
			BaseClassIfc mFrom, mTo;
			internal Replacer(BaseClassIfc from, BaseClassIfc to) { mFrom = from; mTo = to; }
			public override void F<T>(string name, ref T value)
			{
				if (ReferenceEquals(value, mFrom) && mTo is T t) value = t;
				else if (value is IList l && !(value is string))
					for (int i = 0; i < l.Count; i++)
						if (ReferenceEquals(l[i], mFrom)) l[i] = mTo;
			}
		}
		/// <summary>
		/// NaN doubles and null values give no token, so F leaves those names out of the object
		/// entirely.
		/// </summary>
		class JsonWriter : AttributeVisitor
		{
			JObject mObj; BaseClassIfc mHost; SetJsonOptions mOptions;
			internal JsonWriter(JObject obj, BaseClassIfc host, SetJsonOptions options) { mObj = obj; mHost = host; mOptions = options; }
			JToken Token(object v)
			{
				switch (v)
				{
					case null: return null;
					case double d: return double.IsNaN(d) ? null : new JValue(d);
					// GUIDs are written in the 22-character form of IfcGloballyUniqueId.
					case Guid g: return IfcGloballyUniqueId.Format(g);
					case Enum en: return en.ToString();
					case BaseClassIfc e: return e.getJson(mHost, mOptions);
					case IStepValue sv: return sv.ToSTEP();
					case IEnumerable l when !(v is string): return new JArray(l.Cast<object>().Select(Token));
				}
				return new JValue(v);
			}
			public override void F<T>(string name, ref T value) { JToken t = Token(value); if (t != null) mObj[name] = t; }
		}
		/// <summary>
		/// Names are matched case-insensitively; a name absent from the object leaves the field as
		/// it was.
		/// </summary>
		class JsonReader : AttributeVisitor
		{
			JObject mObj; DatabaseIfc mDb;
			internal JsonReader(JObject obj, DatabaseIfc db) { mObj = obj; mDb = db; }
			object Value(Type t, JToken token)
			{
				if (token == null || token.Type == JTokenType.Null) return t == typeof(double) ? double.NaN : (t.IsValueType ? Activator.CreateInstance(t) : null);
				// A nested object is read as a new entity, or looked up when it only holds "ref";
				// one of the wrong type becomes null.
				if (token is JObject o) { BaseClassIfc e = mDb.ParseJsonObject<BaseClassIfc>(o); return t.IsInstanceOfType(e) ? e : null; }
				if (token is JArray a)
				{
					IList list = (IList)Activator.CreateInstance(t);
					Type et = t.IsGenericType ? t.GetGenericArguments()[0] : t.BaseType.GetGenericArguments()[0];
					foreach (JToken x in a) list.Add(Value(et, x));
					return list;
				}
				if (t == typeof(Guid)) return IfcGloballyUniqueId.Parse(token.ToString());
				// Enums and select values are parsed as STEP text with an empty dictionary, so any
				// #id inside them stays unresolved.
				if (t.IsEnum || typeof(IStepValue).IsAssignableFrom(t) || t.IsInterface) return FromStep(t, token.ToString(), new Dictionary<int, BaseClassIfc>());
				return token.ToObject(t);
			}
			public override void F<T>(string name, ref T value)
			{
				JToken token = mObj.GetValue(name, StringComparison.OrdinalIgnoreCase);
				if (token != null) value = (T)Value(typeof(T), token);
			}
		}
		/// <summary>
		/// Writes only scalar attributes; entity references and lists are skipped, and unset values
		/// ("$") are not written.
		/// </summary>
		class XmlWriterVisitor : AttributeVisitor
		{
			XmlElement mXml;
			internal XmlWriterVisitor(XmlElement xml) { mXml = xml; }
			public override void F<T>(string name, ref T value)
			{
				if (value == null || value is BaseClassIfc || (value is IEnumerable && !(value is string))) return;
				string s = ToStep(value);
				// Strings are written raw rather than STEP-quoted, and enum text ".X." is trimmed
				// to "X".
				if (s != "$") mXml.SetAttribute(name, value is string str ? str : s.Trim('.'));
			}
		}
		/// <summary>
		/// Holds a single XML attribute; only the entity attribute with that name, ignoring case,
		/// is assigned.
		/// </summary>
		class XmlReaderVisitor : AttributeVisitor
		{
			string mName, mValue;
			internal XmlReaderVisitor(string name, string value) { mName = name; mValue = value; }
			public override void F<T>(string name, ref T value)
			{
				if (string.Compare(name, mName, true) != 0) return;
				Type t = typeof(T);
				value = (T)(t == typeof(string) ? mValue : FromStep(t, mValue, new Dictionary<int, BaseClassIfc>()));
			}
		}
		#endregion
	}

	// Creates the typed values of selects (measures, booleans) from "IFCNAME(value)" text.
	internal static class StepValues
	{
		/// <summary>
		/// Built on first use: upper-cased class name to each concrete IStepValue type in this
		/// assembly.
		/// </summary>
		static Dictionary<string, Type> mTypes;
		/// <summary>
		/// A concrete requested type is made directly; otherwise a field "NAME(...)" looks up NAME,
		/// and null comes back when it is unknown or does not fit t.
		/// </summary>
		internal static IStepValue Create(Type t, string field)
		{
			if (!t.IsInterface && !t.IsAbstract)
				return (IStepValue)Activator.CreateInstance(t, true);
			if (mTypes == null)
				mTypes = typeof(StepValues).Assembly.GetTypes().Where(x => typeof(IStepValue).IsAssignableFrom(x) && !x.IsAbstract && !x.IsInterface).ToDictionary(x => x.Name.ToUpperInvariant());
			int p = field.IndexOf('(');
			if (p > 0 && mTypes.TryGetValue(field.Substring(0, p).Trim(), out Type vt) && t.IsAssignableFrom(vt))
				return (IStepValue)Activator.CreateInstance(vt, true);
			return null;
		}
	}

	// The 22-character base-64 form of a GUID used as an IFC GlobalId.
	internal static class IfcGloballyUniqueId
	{
		/// <summary>
		/// Sixty-four symbols; a 6-bit value is the index of its character.
		/// </summary>
		const string Chars = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz_$";
		/// <summary>
		/// Reorders the first eight bytes of ToByteArray; Parse applies the same reordering on the
		/// way back.
		/// </summary>
		static byte[] Bytes(Guid g)
		{
			byte[] b = g.ToByteArray();
			return new byte[] { b[3], b[2], b[1], b[0], b[5], b[4], b[7], b[6], b[8], b[9], b[10], b[11], b[12], b[13], b[14], b[15] };
		}
		/// <summary>
		/// The first byte gives two characters, its top 2 bits and then its low 6 bits, and the
		/// remaining fifteen bytes give four characters per group of three: 2 + 5 × 4 = 22.
		/// </summary>
		internal static string Format(Guid g)
		{
			byte[] b = Bytes(g);
			StringBuilder sb = new StringBuilder();
			sb.Append(Chars[b[0] >> 6]).Append(Chars[b[0] & 63]);
			for (int i = 1; i < 16; i += 3)
			{
				int n = (b[i] << 16) | (b[i + 1] << 8) | b[i + 2];
				for (int k = 3; k >= 0; k--) sb.Append(Chars[(n >> (6 * k)) & 63]);
			}
			return sb.ToString();
		}
		/// <summary>
		/// Null gives Guid.Empty; text of any length other than 22 is tried as ordinary GUID text,
		/// else Guid.Empty.
		/// </summary>
		internal static Guid Parse(string s)
		{
			if (s == null) return Guid.Empty;
			if (s.Length != 22) return Guid.TryParse(s, out Guid gg) ? gg : Guid.Empty;
			byte[] b = new byte[16];
			b[0] = (byte)((Chars.IndexOf(s[0]) << 6) | Chars.IndexOf(s[1]));
			// Reverses Format: each four characters make 24 bits, stored as three bytes.
			for (int i = 1, c = 2; i < 16; i += 3, c += 4)
			{
				int n = 0;
				for (int k = 0; k < 4; k++) n = (n << 6) | Chars.IndexOf(s[c + k]);
				b[i] = (byte)(n >> 16); b[i + 1] = (byte)(n >> 8); b[i + 2] = (byte)n;
			}
			return new Guid(new byte[] { b[3], b[2], b[1], b[0], b[5], b[4], b[7], b[6], b[8], b[9], b[10], b[11], b[12], b[13], b[14], b[15] });
		}
	}

	/// <summary>
	/// Settings and records shared through one duplication run.
	/// </summary>
	public class DuplicateOptions
	{
		public double DeviationTolerance;
		public bool DuplicateHost;
		public bool CommonGeometry = true;
		/// <summary>
		/// Copies made so far, keyed by the source entity's step id.
		/// </summary>
		internal Dictionary<int, BaseClassIfc> Duplicated = new Dictionary<int, BaseClassIfc>();
		internal Dictionary<string, IfcTrimmedCurve> hmGd = new Dictionary<string, IfcTrimmedCurve>();
		internal Cache DuplicateCache = new Cache();
		internal class Cache { internal Dictionary<string, IfcCompositeCurve> CompositeCurves = new Dictionary<string, IfcCompositeCurve>(); }
		public DuplicateOptions(double deviationTolerance) { DeviationTolerance = deviationTolerance; }
		/// <summary>
		/// Shares the dictionaries rather than copying them, so both option objects keep one record
		/// of what was duplicated.
		/// </summary>
		public DuplicateOptions(DuplicateOptions o)
		{
			DeviationTolerance = o.DeviationTolerance; DuplicateHost = o.DuplicateHost; CommonGeometry = o.CommonGeometry;
			Duplicated = o.Duplicated; hmGd = o.hmGd; DuplicateCache = o.DuplicateCache;
		}
	}

	public partial class FactoryIfc
	{
		DatabaseIfc mDatabase;
		internal FactoryIfc(DatabaseIfc db) { mDatabase = db; }
		/// <summary>
		/// Uses the database's tolerance as the deviation tolerance.
		/// </summary>
		public T Duplicate<T>(T entity) where T : BaseClassIfc { return Duplicate(entity, new DuplicateOptions(mDatabase.Tolerance)); }
		public T Duplicate<T>(T entity, DuplicateOptions options) where T : BaseClassIfc
		{
			if (entity == null) return null;
			// The type's own DuplicateInto is tried first; the generic copy runs only when it
			// returns null.
			return (entity.DuplicateInto(mDatabase, options) ?? DuplicateEntity(entity, options)) as T;
		}
		// Copies an entity into this database once: later calls with the same source return the copy.
		internal BaseClassIfc DuplicateEntity(BaseClassIfc entity, DuplicateOptions options)
		{
			if (entity == null) return null;
			// An entity already in this database is returned as it is.
			if (entity.mDatabase == mDatabase) return entity;
			if (options.Duplicated.TryGetValue(entity.mStepId, out BaseClassIfc done)) return done;
			Type t = entity.GetType();
			// Looks for a constructor (DatabaseIfc, own type, DuplicateOptions), public or not.
			ConstructorInfo ci = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new Type[] { typeof(DatabaseIfc), t, typeof(DuplicateOptions) }, null);
			BaseClassIfc result;
			if (ci != null)
				result = (BaseClassIfc)ci.Invoke(new object[] { mDatabase, entity, options });
			else
			{
				// Without that constructor a blank instance is added and recorded before its
				// attributes are copied, so a chain of references that leads back to this entity
				// gets this copy instead of starting another.
				result = (BaseClassIfc)Activator.CreateInstance(t, true);
				mDatabase.Add(result);
				options.Duplicated[entity.mStepId] = result;
				result.CopyFrom(entity, options);
			}
			options.Duplicated[entity.mStepId] = result;
			result.Relate();
			return result;
		}
		// The geometric representation subcontext of the given kind, made once per database.
		public IfcGeometricRepresentationSubContext SubContext(IfcGeometricRepresentationSubContext.SubContextIdentifier id)
		{
			// Matches ContextIdentifier against the enum member's name.
			IfcGeometricRepresentationSubContext sub = mDatabase.OfType<IfcGeometricRepresentationSubContext>().FirstOrDefault(x => x.ContextIdentifier == id.ToString());
			if (sub != null) return sub;
			// Attaches the new subcontext to the first context that is not itself a subcontext, or
			// to a new three-dimensional one using the database tolerance.
			IfcGeometricRepresentationContext ctx = mDatabase.OfType<IfcGeometricRepresentationContext>().FirstOrDefault(x => !(x is IfcGeometricRepresentationSubContext))
				?? new IfcGeometricRepresentationContext(mDatabase, 3, mDatabase.Tolerance);
			return new IfcGeometricRepresentationSubContext(ctx, id);
		}
		// The end condition of a member from its releases: a released direction is free, or a spring
		// when a stiffness is given; a direction not released is fixed.
		internal IfcBoundaryNodeCondition BoundaryNodeCondition(StructElementRelease r, DatabaseIfc db)
		{
			// For each direction: flag true and a NaN stiffness give a select of false, flag true
			// and a stiffness such as 5000 give a measure of 5000, and flag false gives a select
			// of true.
			if (r == null) return null;
			IfcBoundaryNodeCondition bnc = new IfcBoundaryNodeCondition(db);
			bnc.TranslationalStiffnessX = r.x ? (double.IsNaN(r.Sx) ? new IfcTranslationalStiffnessSelect(false) : new IfcTranslationalStiffnessSelect(new IfcLinearStiffnessMeasure(r.Sx))) : new IfcTranslationalStiffnessSelect(true);
			bnc.TranslationalStiffnessY = r.y ? (double.IsNaN(r.Sy) ? new IfcTranslationalStiffnessSelect(false) : new IfcTranslationalStiffnessSelect(new IfcLinearStiffnessMeasure(r.Sy))) : new IfcTranslationalStiffnessSelect(true);
			bnc.TranslationalStiffnessZ = r.z ? (double.IsNaN(r.Sz) ? new IfcTranslationalStiffnessSelect(false) : new IfcTranslationalStiffnessSelect(new IfcLinearStiffnessMeasure(r.Sz))) : new IfcTranslationalStiffnessSelect(true);
			bnc.RotationalStiffnessX = r.xx ? (double.IsNaN(r.Sxx) ? new IfcRotationalStiffnessSelect(false) : new IfcRotationalStiffnessSelect(new IfcRotationalStiffnessMeasure(r.Sxx))) : new IfcRotationalStiffnessSelect(true);
			bnc.RotationalStiffnessY = r.yy ? (double.IsNaN(r.Syy) ? new IfcRotationalStiffnessSelect(false) : new IfcRotationalStiffnessSelect(new IfcRotationalStiffnessMeasure(r.Syy))) : new IfcRotationalStiffnessSelect(true);
			bnc.RotationalStiffnessZ = r.zz ? (double.IsNaN(r.Szz) ? new IfcRotationalStiffnessSelect(false) : new IfcRotationalStiffnessSelect(new IfcRotationalStiffnessMeasure(r.Szz))) : new IfcRotationalStiffnessSelect(true);
			return bnc;
		}
	}

	public abstract partial class BaseClassIfc
	{
		/// <summary>
		/// Used by DuplicateEntity when the type has no copy constructor; attributes are copied
		/// into this entity's own database.
		/// </summary>
		internal void CopyFrom(BaseClassIfc source, DuplicateOptions options) { Attributes(new Copier(mDatabase, options, source)); }
	}

	// Holds the entities of one model by their STEP ids and writes and reads them as an
	// ISO 10303-21 file (or ifcJSON / ifcXML by the file extension).
	public partial class DatabaseIfc
	{
		/// <summary>
		/// Slot 0 holds null so step ids start at 1 and equal list indexes.
		/// </summary>
		internal List<BaseClassIfc> mEntities = new List<BaseClassIfc>() { null };
		internal ReleaseVersion mRelease = ReleaseVersion.IFC4;
		internal ModelView mModelView = ModelView.Ifc4NotAssigned;
		internal string mXmlNamespace = "http://www.buildingsmart-tech.org/ifcXML/IFC4/final";
		public double Tolerance = 0.0001;
		public FactoryIfc Factory { get; }
		public IfcContext Context { get; internal set; }
		public ReleaseVersion Release { get { return mRelease; } }
		/// <summary>
		/// 1 when no units are assigned.
		/// </summary>
		public double ScaleSI { get { return Context?.UnitsInContext == null ? 1 : Context.UnitsInContext.ScaleSI(IfcUnitEnum.LENGTHUNIT); } }
		public double ScaleAngle() { return Context?.UnitsInContext == null ? 1 : Context.UnitsInContext.ScaleSI(IfcUnitEnum.PLANEANGLEUNIT); }

		public DatabaseIfc(bool generate, ModelView view)
		{
			Factory = new FactoryIfc(this);
			mModelView = view;
			mRelease = view == ModelView.Ifc2x3NotAssigned ? ReleaseVersion.IFC2x3 : (view == ModelView.Ifc4X3NotAssigned ? ReleaseVersion.IFC4X3 : ReleaseVersion.IFC4);
			// Creates a project with metre units when generate is set.
			if (generate) new IfcProject(this, "", IfcUnitAssignment.Length.Metre);
		}
		public DatabaseIfc(string path) : this(false, ModelView.Ifc4NotAssigned)
		{
			// The extension, ignoring case, picks the format; anything other than the JSON and XML
			// ones is read as STEP.
			string ext = Path.GetExtension(path).ToLowerInvariant();
			string text = File.ReadAllText(path);
			if (ext == ".ifcjson" || ext == ".json")
			{
				JObject root = JObject.Parse(text);
				foreach (JObject o in (root["data"] as JArray ?? new JArray()).OfType<JObject>())
					ParseJsonObject<BaseClassIfc>(o);
			}
			else if (ext == ".ifcxml" || ext == ".xml")
			{
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(text);
				foreach (XmlElement x in doc.DocumentElement.ChildNodes.OfType<XmlElement>())
					ParseXml<BaseClassIfc>(x);
			}
			else
				ReadSTEP(text);
			// Runs Relate on every entity only after all are read, so inverse links see the whole
			// model.
			foreach (BaseClassIfc e in Entities.ToList()) e.Relate();
			if (Context == null) Context = OfType<IfcContext>().FirstOrDefault();
		}

		public BaseClassIfc this[int id]
		{
			// Ids out of range give null on get and are ignored on set.
			get { return id > 0 && id < mEntities.Count ? mEntities[id] : null; }
			set { if (id > 0 && id < mEntities.Count) mEntities[id] = value; }
		}
		internal IEnumerable<BaseClassIfc> Entities { get { return mEntities.Where(x => x != null); } }
		public IEnumerable<T> OfType<T>() { return mEntities.OfType<T>(); }
		/// <summary>
		/// With five slots (ids 1 to 4) an entity with id 9 pads the list with nulls and takes slot
		/// 9; one asking for taken id 3, or for id 0, is given id 5 and appended.
		/// </summary>
		internal void Add(BaseClassIfc e)
		{
			e.mDatabase = this;
			if (e.mStepId > 0 && e.mStepId < mEntities.Count && mEntities[e.mStepId] == null)
			{
				mEntities[e.mStepId] = e;
				return;
			}
			while (e.mStepId >= mEntities.Count) mEntities.Add(null);
			if (e.mStepId <= 0 || mEntities[e.mStepId] != null)
			{
				e.mStepId = mEntities.Count;
				mEntities.Add(e);
			}
			else
				mEntities[e.mStepId] = e;
		}

		static Dictionary<string, Type> mConstructors;
		/// <summary>
		/// Built on first use from every non-abstract BaseClassIfc type in the assembly, keyed by
		/// upper-cased name; unknown names give null.
		/// </summary>
		internal static BaseClassIfc Construct(string className)
		{
			if (mConstructors == null)
				mConstructors = typeof(DatabaseIfc).Assembly.GetTypes().Where(x => typeof(BaseClassIfc).IsAssignableFrom(x) && !x.IsAbstract)
					.ToDictionary(x => x.Name.ToUpperInvariant());
			return mConstructors.TryGetValue(className.ToUpperInvariant(), out Type t) ? (BaseClassIfc)Activator.CreateInstance(t, true) : null;
		}

		public string ToSTEP(string fileName)
		{
			StringBuilder sb = new StringBuilder();
			// IFC2x3 writes "IFC2X3", IFC4X3 and later write "IFC4X3", and every other release
			// writes "IFC4".
			string schema = mRelease == ReleaseVersion.IFC2x3 ? "IFC2X3" : (mRelease >= ReleaseVersion.IFC4X3 ? "IFC4X3" : "IFC4");
			sb.AppendLine("ISO-10303-21;").AppendLine("HEADER;");
			sb.AppendLine("FILE_DESCRIPTION(('ViewDefinition [" + mModelView.ToString() + "]'),'2;1');");
			// The time stamp is the current local time.
			sb.AppendLine("FILE_NAME(" + ParserSTEP.Encode(Path.GetFileName(fileName)) + ",'" + IfcDateTime.FormatSTEP(DateTime.Now) + "',(''),(''),'ZenviNia','ZenviNia','');");
			sb.AppendLine("FILE_SCHEMA(('" + schema + "'));").AppendLine("ENDSEC;").AppendLine().AppendLine("DATA;");
			// Entities are written in step id order, skipping empty slots.
			foreach (BaseClassIfc e in Entities)
				sb.AppendLine(e.StringSTEP(mRelease));
			sb.AppendLine("ENDSEC;").AppendLine().AppendLine("END-ISO-10303-21;");
			return sb.ToString();
		}
		public bool WriteFile(string path)
		{
			string ext = Path.GetExtension(path).ToLowerInvariant();
			string text;
			// Only IfcRoot and IfcProfileDef entities are written at the top level; others appear
			// only nested inside them, and one options object turns repeats into references.
			if (ext == ".ifcjson" || ext == ".json")
			{
				BaseClassIfc.SetJsonOptions options = new BaseClassIfc.SetJsonOptions();
				text = new JObject { ["type"] = "ifcJSON", ["version"] = mRelease.ToString(), ["data"] = new JArray(Entities.Where(x => x is IfcRoot || x is IfcProfileDef).Select(x => x.getJson(null, options))) }.ToString();
			}
			else if (ext == ".ifcxml" || ext == ".xml")
			{
				XmlDocument doc = new XmlDocument();
				XmlElement root = doc.CreateElement("ifcXML", mXmlNamespace);
				doc.AppendChild(root);
				Dictionary<string, XmlElement> processed = new Dictionary<string, XmlElement>();
				foreach (BaseClassIfc e in Entities.Where(x => x is IfcRoot || x is IfcProfileDef).ToList())
					if (!processed.ContainsKey("i" + e.StepId)) root.AppendChild(e.GetXml(doc, "", null, processed));
				text = doc.OuterXml;
			}
			else
				text = ToSTEP(path);
			// Returns true whenever the write itself does not throw.
			File.WriteAllText(path, text);
			return true;
		}

		// Reads the DATA section: every entity is created first, so that references to entities
		// later in the file resolve, then each reads its attributes.
		internal void ReadSTEP(string text)
		{
			// Looks only at the 60 characters from FILE_SCHEMA; for example
			// "FILE_SCHEMA(('IFC2X3'))" gives IFC2x3, and neither name found gives IFC4.
			int schema = text.IndexOf("FILE_SCHEMA", StringComparison.OrdinalIgnoreCase);
			if (schema >= 0)
			{
				string s = text.Substring(schema, Math.Min(60, text.Length - schema)).ToUpperInvariant();
				mRelease = s.Contains("IFC2X3") ? ReleaseVersion.IFC2x3 : (s.Contains("IFC4X3") ? ReleaseVersion.IFC4X3 : ReleaseVersion.IFC4);
			}
			int data = text.IndexOf("DATA;", StringComparison.OrdinalIgnoreCase);
			List<Tuple<BaseClassIfc, string>> parsed = new List<Tuple<BaseClassIfc, string>>();
			ConcurrentDictionary<int, BaseClassIfc> dictionary = new ConcurrentDictionary<int, BaseClassIfc>();
			// Adding 5 skips "DATA;" itself; without it, reading starts at the beginning.
			foreach (string statement in Statements(text, data < 0 ? 0 : data + 5))
			{
				int eq = statement.IndexOf('='), open = statement.IndexOf('(');
				// Statements that are not "#id=NAME(" lines are skipped.
				if (!statement.StartsWith("#") || eq < 0 || open < eq) continue;
				int id = int.Parse(statement.Substring(1, eq - 1).Trim(), CultureInfo.InvariantCulture);
				BaseClassIfc e = Construct(statement.Substring(eq + 1, open - eq - 1).Trim());
				// Classes this assembly lacks are skipped, so references to them read as null.
				if (e == null) continue;
				e.mStepId = id;
				Add(e);
				dictionary[id] = e;
				// Keeps the text between the first '(' and the last ')'; for example
				// "#5=IFCX(#3,'a')" gives id 5, class "IFCX" and "#3,'a'".
				parsed.Add(Tuple.Create(e, statement.Substring(open + 1, statement.LastIndexOf(')') - open - 1)));
			}
			foreach (var p in parsed)
			{
				int pos = 0;
				p.Item1.Parse(p.Item2, ref pos, mRelease, p.Item2.Length, dictionary);
			}
		}
		// Splits the text after start into statements ending with ';' outside quoted strings.
		internal static IEnumerable<string> Statements(string text, int start)
		{
			StringBuilder sb = new StringBuilder();
			bool quoted = false;
			for (int i = start; i < text.Length; i++)
			{
				char c = text[i];
				if (c == '\'') quoted = !quoted;
				if (!quoted && (c == '\r' || c == '\n')) continue;
				if (c == ';' && !quoted)
				{
					string s = sb.ToString().Trim();
					if (s == "ENDSEC") yield break;
					yield return s;
					sb.Clear();
				}
				else sb.Append(c);
			}
		}

		/// <summary>
		/// A "ref" only resolves when its entity has already been read, which holds when the object
		/// came from getJson, as the full form is written before any reference to it.
		/// </summary>
		public T ParseJsonObject<T>(JObject obj) where T : BaseClassIfc
		{
			if (obj == null) return null;
			JToken r = obj["ref"];
			if (r != null) return this[r.Value<int>()] as T;
			BaseClassIfc e = Construct(obj["type"]?.ToString() ?? "");
			if (e == null) return null;
			JToken id = obj["id"];
			if (id != null) e.mStepId = id.Value<int>();
			Add(e);
			e.ReadJson(obj);
			// Relate runs as each object is read.
			e.Relate();
			return e as T;
		}
		/// <summary>
		/// An element with href is looked up; otherwise the class comes from the XML Schema
		/// instance type attribute, else from the element name.
		/// </summary>
		public T ParseXml<T>(XmlElement xml) where T : BaseClassIfc
		{
			if (xml == null) return null;
			string href = xml.GetAttribute("href");
			if (!string.IsNullOrEmpty(href)) return FindFromXmlId<T>(xml);
			string type = xml.GetAttribute("type", "http://www.w3.org/2001/XMLSchema-instance");
			BaseClassIfc e = Construct(string.IsNullOrEmpty(type) ? xml.LocalName : type);
			if (e == null) return null;
			string id = xml.GetAttribute("id");
			// An id such as "i12" gives step id 12; other ids leave Add to choose one.
			if (id.StartsWith("i") && int.TryParse(id.Substring(1), out int n)) e.mStepId = n;
			Add(e);
			e.ParseXml(xml);
			return e as T;
		}
		/// <summary>
		/// Resolves "i"+number against the database, otherwise parses the first child element.
		/// </summary>
		public T FindFromXmlId<T>(XmlElement xml) where T : BaseClassIfc
		{
			string href = xml.HasAttribute("href") ? xml.GetAttribute("href") : xml.GetAttribute("id");
			if (href.StartsWith("i") && int.TryParse(href.Substring(1), out int n)) return this[n] as T;
			return ParseXml<T>(xml.ChildNodes.OfType<XmlElement>().FirstOrDefault());
		}
	}

	public static class ParserIfc
	{
		public static string LogicalToString(IfcLogicalEnum l) { return l == IfcLogicalEnum.TRUE ? ".T." : (l == IfcLogicalEnum.FALSE ? ".F." : ".U."); }
		/// <summary>
		/// Fields containing neither ".T." nor ".F." give UNKNOWN.
		/// </summary>
		public static IfcLogicalEnum StripLogical(string s, ref int pos, int len)
		{
			string f = ParserSTEP.StripField(s, ref pos, len);
			return f.Contains(".T.") ? IfcLogicalEnum.TRUE : (f.Contains(".F.") ? IfcLogicalEnum.FALSE : IfcLogicalEnum.UNKNOWN);
		}
		// Reads one "#id=IFCNAME(...)" line on its own; references it holds to other lines stay unset
		// unless dictionary has them.
		public static BaseClassIfc ParseLine(string line, ReleaseVersion release, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			// A throwaway database gives the entity a home for Add.
			DatabaseIfc db = new DatabaseIfc(false, release == ReleaseVersion.IFC2x3 ? ModelView.Ifc2x3NotAssigned : ModelView.Ifc4NotAssigned);
			// The appended ';' lets Statements return the line as one statement.
			string statement = DatabaseIfc.Statements(line + ";", 0).FirstOrDefault() ?? "";
			int eq = statement.IndexOf('='), open = statement.IndexOf('(');
			if (eq < 0 || open < eq) return null;
			BaseClassIfc e = DatabaseIfc.Construct(statement.Substring(eq + 1, open - eq - 1).Trim());
			if (e == null) return null;
			// A line whose id does not parse keeps the entity's default id and lets Add assign
			// one.
			if (int.TryParse(statement.Substring(1, eq - 1).Trim(), out int id)) e.mStepId = id;
			db.Add(e);
			string args = statement.Substring(open + 1, statement.LastIndexOf(')') - open - 1);
			int pos = 0;
			e.Parse(args, ref pos, release, args.Length, dictionary ?? new ConcurrentDictionary<int, BaseClassIfc>());
			return e;
		}
	}

	public static class IfcDateTime
	{
		/// <summary>
		/// Gives, for example, "2020-01-31T09:05:00" from that time, without time zone.
		/// </summary>
		public static string FormatSTEP(DateTime dt) { return dt.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture); }
	}

	internal static class JTokenExtensions
	{
		internal static T GetValue<T>(this JToken token) { return token.ToObject<T>(); }
	}

	internal static class IfcKeyWordsExt
	{
		/// <summary>
		/// Attribute names used as text when addressing these attributes by name.
		/// </summary>
		internal const string PredefinedType_IfcStructuralSurfaceMember = "PredefinedType";
		internal const string Thickness_IfcStructuralSurfaceMember = "Thickness";
	}
}
