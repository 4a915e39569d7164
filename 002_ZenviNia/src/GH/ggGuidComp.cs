/*
 * Base component that hands out stable GUIDs across solutions. getGuid returns stored GUIDs in
 * order and makes new ones only when the stored list runs out, while ClearData rewinds the index
 * before each solution. The list is saved with this component's InstanceGuid as a prefix, so a
 * copy with a different InstanceGuid starts with an empty list. LastCount marks the highest count
 * used and SavedCount the count last serialized. listuids reports ids left unused in the current
 * run. Static helpers trim ids in an open document or strip storage chunks from a file.
 */
using System;
using System.Collections.Generic;

using Rhino.Geometry;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Grasshopper.GUI.Canvas;

using ZenviNia.Ifc;
using ZenviNia.Structure;

namespace ZenviNia.GH
{
	public abstract class ggGuidComp : ggGHComp
	{
		protected Guid getGuid()
		{
			// The first request on an empty list records the owning instance, so ClearData keeps
			// the list as long as InstanceGuid is unchanged.
			if (uniqueIds.Guids.Count == 0)
				m_iid = InstanceGuid;
			// Example: with two stored ids and Index 2, a new GUID is appended and returned, and
			// Index becomes 3. With Index 1, the stored second id is reused.
			if (uniqueIds.Index == uniqueIds.Guids.Count)
				uniqueIds.Guids.Add(Guid.NewGuid());
			return uniqueIds.Guids[uniqueIds.Index++];
		}
		internal List<Guid> listuids()
		{
			List<Guid> ret = new List<Guid>();
			// Returns the ids handed out in an earlier run but not in this one; e.g. LastCount 5
			// and Index 3 give Guids[3] and Guids[4].
			int cnt = Math.Min(uniqueIds.LastCount, uniqueIds.Guids.Count);
			for (int i = uniqueIds.Index; i < cnt; i++)
				ret.Add(uniqueIds.Guids[i]);
			// A new high-water mark raises LastCount and marks the document modified, so the extra
			// ids are saved. This needs OnPingDocument to return a document.
			if (uniqueIds.Index > uniqueIds.LastCount)
			{
				uniqueIds.LastCount = uniqueIds.Index;
				OnPingDocument().Modified();
			}
			return ret;
		}
		public override void ClearData()
		{
			// m_iid starts as Guid.Empty and is overwritten from stored data, so the list is wiped
			// whenever it was not produced by this InstanceGuid, such as on a pasted copy.
			bool first = (m_iid != InstanceGuid);
			if (first)
				uniqueIds.Clear();
			uniqueIds.Index = 0;
			base.ClearData();
		}

		private Guid m_iid = Guid.Empty;
		internal ggGuidPair uniqueIds = new ggGuidPair();

		public ggGuidComp(string sName, string sAbbreviation, string sDescription, string sCategory, string sSubCategory) : base(sName, sAbbreviation, sDescription, sCategory, sSubCategory) { }
		#region I/O
		public override bool Read(GH_IO.Serialization.GH_IReader reader)
		{
			try
			{
				if (!base.Read(reader))
					return false;
				if (reader.ChunkExists(ggStorageKeys.Chunk))
				{
					GH_IO.Serialization.GH_IReader chunk = reader.FindChunk(ggStorageKeys.Chunk);
					if (chunk.ItemExists("uniqueIds"))
					{
						// The stored text is "instance;id1;id2;…". If the first field does not
						// parse, m_iid ends up as Guid.Empty.
						string[] strs = chunk.GetString("uniqueIds").Split(';');
						int cnt = strs.Length;
						Guid.TryParse(strs[0], out m_iid);
						// The ids are loaded only when the stored instance matches this component;
						// otherwise the list stays empty, but m_iid holds the foreign id, so the
						// next ClearData clears it.
						if (InstanceGuid == m_iid)
						{
							for (int i = 1; i < cnt; i++)
								uniqueIds.Guids.Add(new Guid(strs[i]));
							uniqueIds.Serialized = string.Join(";", strs, 1, cnt - 1);
						}
						// Equal counts let Write reuse the loaded Serialized text without
						// rebuilding it.
						uniqueIds.SavedCount = uniqueIds.LastCount = uniqueIds.Guids.Count;
					}
				}
			}
			catch (System.Exception ex)
			{
				// Any error is only reported, and Read still returns true, so the document keeps
				// loading.
				ggBasic.printMessage(ex.Message);
			}
			return true;
		}
		public override bool Write(GH_IO.Serialization.GH_IWriter writer)
		{
			// The text is rebuilt only when LastCount has moved since the last save. The loop
			// bound is min(LastCount + 1, Count), so LastCount 3 with ten ids writes Guids[0]
			// through Guids[3].
			if (uniqueIds.SavedCount != uniqueIds.LastCount)
			{
				uniqueIds.Serialized = "";
				uniqueIds.SavedCount = uniqueIds.LastCount;
				if (uniqueIds.LastCount > 0)
				{
					uniqueIds.Serialized = uniqueIds.Guids[0].ToString();
					int cnt = Math.Min(uniqueIds.LastCount + 1, uniqueIds.Guids.Count);
					for (int j = 1; j < cnt; j++)
						uniqueIds.Serialized += ";" + uniqueIds.Guids[j].ToString();
				}
			}
			// When no ids are recorded, no chunk is written, and on reload the list stays empty.
			if (!string.IsNullOrEmpty(uniqueIds.Serialized))
			{
				GH_IO.Serialization.GH_IWriter chunk = writer.CreateChunk(ggStorageKeys.Chunk);
				chunk.SetString("uniqueIds", InstanceGuid.ToString() + ";" + uniqueIds.Serialized);
			}
			return base.Write(writer);
		}
		#endregion
		protected override void RegisterInputParams(GH_InputParamManager pManager)
		{
			// MaxUID is a single integer defaulting to 1, and UID outputs a list of text.
			pManager.AddIntegerParameter("MaxUID", "MaxUID", "MaxUID", GH_ParamAccess.item, 1);
		}
		protected override void RegisterOutputParams(GH_OutputParamManager pManager)
		{
			pManager.AddTextParameter("UID", "UID", "UID", GH_ParamAccess.list);
		}

		public static void MinimizeUniqueIds(Grasshopper.Kernel.GH_Document doc)
		{
			// Only components that are ggGuidCompIFC are trimmed, through minIds. The active
			// canvas, when there is one, is then redrawn.
			foreach (IGH_DocumentObject d in doc.Objects)
			{
				GH_Component component = d as GH_Component;
				if (component == null)
					continue;
				ggGuidCompIFC guidComp = component as ggGuidCompIFC;
				if (guidComp != null)
					guidComp.uniqueIds.minIds();
			}
			GH_Canvas canv = Grasshopper.Instances.ActiveCanvas;
			if (canv != null)
				canv.Refresh();
		}
		public static void MinimizeUniqueIdsExternal()
		{
			// Works on a file chosen by the user rather than the open document. Cancelling either
			// dialog, a failed read, or a missing Definition or DefinitionObjects chunk ends the
			// method without writing anything.
			GH_IO.Serialization.GH_Archive archive = new GH_IO.Serialization.GH_Archive();
			string strFilter = "GH File|*.gh";
			System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();
			dialog.CheckFileExists = true;
			dialog.Filter = strFilter;
			if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
				return;
			if (!archive.ReadFromFile(dialog.FileName))
				return;
			GH_IO.Serialization.GH_Chunk root = archive.GetRootNode;
			if (root == null)
				return;
			GH_IO.Serialization.GH_Chunk definition = root.FindChunk("Definition") as GH_IO.Serialization.GH_Chunk;
			if (definition == null)
				return;
			GH_IO.Serialization.GH_Chunk objects = definition.FindChunk("DefinitionObjects") as GH_IO.Serialization.GH_Chunk;
			if (objects == null)
				return;
			int cnt = objects.GetInt32("ObjectCount");
			// Loops over ObjectCount and skips any object that lacks a Container or Storage chunk.
			for (int i = 0; i < cnt; i++)
			{
				GH_IO.Serialization.GH_Chunk obj = objects.FindChunk("Object", i) as GH_IO.Serialization.GH_Chunk;
				if (obj == null)
					continue;
				GH_IO.Serialization.GH_Chunk attrib = obj.FindChunk("Container") as GH_IO.Serialization.GH_Chunk;
				if (attrib == null)
					continue;
				GH_IO.Serialization.GH_Chunk storage = attrib.FindChunk("Storage") as GH_IO.Serialization.GH_Chunk;
				if (storage == null)
					continue;
				// Dropping the Storage chunk discards whatever the object kept there before the
				// archive is written to the chosen file.
				attrib.RemoveChunk(storage);
			}
			System.Windows.Forms.SaveFileDialog save = new System.Windows.Forms.SaveFileDialog();
			save.Filter = strFilter;
			if (save.ShowDialog() != System.Windows.Forms.DialogResult.OK)
				return;
			archive.WriteToFile(save.FileName, true, false);
		}
	}
}
