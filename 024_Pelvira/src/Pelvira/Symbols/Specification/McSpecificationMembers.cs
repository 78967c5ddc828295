using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira.DatabaseServices;
using Pelvira.Engine;

namespace Pelvira.Symbols.Specification
{
	// The members of the specification classes (McSpecification.cs) that their callers use (012's
	// position references, the overloads beside them) and that no file holds: a specification with
	// its records read, found, selected, sorted and copied; a record's fields; a style's fields and
	// partitions; the linked files; a position leader with its items; a specification object with
	// its specification. The native specification behind them is the engine's
	// (stubs/Engine/Specification.cs).

	public partial class McSpecification
	{
		internal unsafe McSpecification(ISpcBase* p)
		{
			m_pSpec = p;
		}

		private unsafe NativeSpecification Native
		{
			get { return NativeObjects.Get(m_pSpec) as NativeSpecification; }
		}

		private unsafe void Release()
		{
			NativeObjects.Release(m_pSpec);
			m_pSpec = null;
		}

		/// <summary>The specification object that holds this specification.</summary>
		public McObjectId GetSpecObjectID()
		{
			return Native.ObjectId;
		}

		/// <summary>The record with the id; null when the specification has none.</summary>
		public SpecRecord GetRecordRef(int iRecordId)
		{
			NativeSpecification.Record record = Native.Find(iRecordId);
			return record == null ? null : new SpecRecord(record);
		}

		/// <summary>Every record, in the order of the specification.</summary>
		public List<SpecRecord> GetAllRecords()
		{
			return Native.Records.Select(r => new SpecRecord(r)).ToList();
		}

		/// <summary>Asks for a record with a position; its id, or -1 when none is chosen.</summary>
		public int SelectPositionRecord()
		{
			return Native.SelectPositionRecord();
		}

		/// <summary>Copies the fields of a record (those that the style shows, when one is given) into another.</summary>
		public bool Copy(SpecRecord pRecordTo, int iRecordFrom, SpecStyle style)
		{
			NativeSpecification.Record from = Native.Find(iRecordFrom);
			if (from == null || pRecordTo == null)
				return false;
			foreach (KeyValuePair<int, object> field in from.Fields)
			{
				if (style == null || style.IsFieldVisible(field.Key))
					pRecordTo.Native.Fields[field.Key] = field.Value;
			}
			return true;
		}

		public List<int> Select(SpecSelectionType type, uint value)
		{
			return Native.Select(type, value);
		}

		public void SortPartition(int iPartition, int iField)
		{
			Native.SortPartition(iPartition, iField);
		}

		public int FindRecord(string szName, string szMark, int iPerfNum, bool bObjectLink, int iPartition)
		{
			return Native.FindRecord(szName, szMark, iPerfNum, bObjectLink, iPartition);
		}
	}

	public partial class SpecRecord
	{
		internal unsafe SpecRecord(NativeSpecification.Record record)
		{
			m_pRec = NativeObjects.New<IRecord>(record);
		}

		internal unsafe NativeSpecification.Record Native
		{
			get { return NativeObjects.Get(m_pRec) as NativeSpecification.Record; }
		}

		private unsafe void Release()
		{
			NativeObjects.Release(m_pRec);
			m_pRec = null;
		}

		/// <summary>The content of a field (see SpecStandartFields); null when the record has none.</summary>
		public object GetFieldCont(int fieldId)
		{
			object value;
			return Native.Fields.TryGetValue(fieldId, out value) ? value : null;
		}
	}

	public partial class SpecStyle
	{
		private unsafe NativeSpecStyle Native
		{
			get { return NativeObjects.Get(m_pSS) as NativeSpecStyle; }
		}

		private unsafe void Release()
		{
			NativeObjects.Release(m_pSS);
			m_pSS = null;
		}

		/// <summary>Whether the field is shown (in the specification, or in the other view).</summary>
		public bool IsFieldVisible(int fieldId, bool bAsSpc)
		{
			return Native.VisibleFields.Contains(Tuple.Create(fieldId, bAsSpc));
		}

		public bool SetFieldVisible(int fieldId, bool bShown, bool bAsSpc)
		{
			Tuple<int, bool> key = Tuple.Create(fieldId, bAsSpc);
			if (bShown)
				Native.VisibleFields.Add(key);
			else
				Native.VisibleFields.Remove(key);
			return true;
		}

		/// <summary>The width of the field's column; 0 when the style gives none.</summary>
		public int GetFieldWidth(int fieldId, bool bAsSpc)
		{
			int width;
			return Native.Widths.TryGetValue(Tuple.Create(fieldId, bAsSpc), out width) ? width : 0;
		}

		/// <summary>Inserts a partition at the index (or at the end); its index, or -1 when the style has the partition already.</summary>
		public int InsertPartition(int index, int iPartId, string szName, bool bHasPositions)
		{
			List<NativeSpecStyle.Partition> partitions = Native.Partitions;
			if (partitions.Any(p => p.Id == iPartId))
				return -1;
			if (index < 0 || index > partitions.Count)
				index = partitions.Count;
			partitions.Insert(index, new NativeSpecStyle.Partition { Id = iPartId, Name = szName, HasPositions = bHasPositions });
			return index;
		}

		public bool SetPartitionHasPositions(int iPartId, bool bHasPositions)
		{
			NativeSpecStyle.Partition partition = Native.Partitions.FirstOrDefault(p => p.Id == iPartId);
			if (partition == null)
				return false;
			partition.HasPositions = bHasPositions;
			return true;
		}
	}

	public partial class SpecLinkedFileManager
	{
		private unsafe NativeLinkedFiles Native
		{
			get { return NativeObjects.Get(m_pFM) as NativeLinkedFiles; }
		}

		private unsafe void Release()
		{
			NativeObjects.Release(m_pFM);
			m_pFM = null;
		}

		/// <summary>
		/// Opens a file for the object it belongs to (its index among the open files); a file open
		/// already keeps its index and, when asked, takes the new time.
		/// </summary>
		public int Open(string filename, DateTime dt, McObjectId idKey, bool bUpdateTime)
		{
			List<NativeLinkedFiles.File> files = Native.Files;
			int index = files.FindIndex(f => string.Equals(f.Name, filename, StringComparison.OrdinalIgnoreCase) && f.Key.Equals(idKey));
			if (index < 0)
			{
				files.Add(new NativeLinkedFiles.File { Name = filename, Time = dt, Key = idKey });
				return files.Count - 1;
			}
			if (bUpdateTime)
				files[index].Time = dt;
			return index;
		}
	}

	public partial class McSpecificationObject
	{
		/// <summary>The specification that the object holds (made empty the first time).</summary>
		internal NativeSpecification Native
		{
			get
			{
				NativeSpecification specification = NativeGet<NativeSpecification>("Specification", null);
				if (specification == null)
					NativeSet("Specification", specification = new NativeSpecification());
				specification.ObjectId = ID;
				return specification;
			}
		}

		public unsafe McSpecification getSpecification()
		{
			return new McSpecification(NativeObjects.New<ISpcBase>(Native));
		}
	}

	public partial class McSpecLeader
	{
		/// <summary>The specification object whose records the leader points at.</summary>
		internal McObjectId SpecObjectID
		{
			get { return NativeGet("SpecObject", McObjectId.Null); }
			set { NativeSet("SpecObject", value); }
		}

		/// <summary>The items of the leader, one for each record it points at (made empty the first time).</summary>
		internal List<SpecLeaderItemInfo> Items
		{
			get
			{
				List<SpecLeaderItemInfo> items = NativeGet<List<SpecLeaderItemInfo>>("Items", null);
				if (items == null)
					NativeSet("Items", items = new List<SpecLeaderItemInfo>());
				return items;
			}
		}

		public McObjectId GetSpecObjectID()
		{
			return SpecObjectID;
		}

		public int GetItemCount()
		{
			return Items.Count;
		}

		/// <summary>The item at the index; null out of range.</summary>
		public SpecLeaderItemInfo GetItem(int index)
		{
			return index >= 0 && index < Items.Count ? Items[index] : null;
		}

		public void setHeadType(SpecLeaderHeadType type)
		{
			NativeSet("HeadType", type);
		}

		public void setOriginType(SpecLeaderOriginType type)
		{
			NativeSet("OriginType", type);
		}

		/// <summary>
		/// Binds the leader to the specification: its items take the positions and names of their
		/// records (and the leader is redrawn when asked); false when a record is not in it.
		/// </summary>
		public bool UpdateSpecification(McSpecification Spec, bool bRedraw)
		{
			SpecObjectID = Spec.GetSpecObjectID();
			bool all = true;
			foreach (SpecLeaderItemInfo item in Items)
			{
				SpecRecord record = Spec.GetRecordRef(item.iRecordId);
				if (record == null)
				{
					all = false;
					continue;
				}
				object position = record.GetFieldCont((int)SpecStandartFields.iPosition);
				item.iPosition = position is int ? (int)position : -1;
				item.strName = record.GetFieldCont((int)SpecStandartFields.iName) as string;
				record.Dispose();
			}
			if (bRedraw)
				DbEntity.Update();
			return all;
		}
	}
}
