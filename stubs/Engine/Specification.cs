// Stand-in for the native specification behind Pelvira.Symbols.Specification: a specification
// object of the drawing holds its specification (records in the order of the specification, each
// with its fields by field id: partition 0, zone 2, position 3, mark 4, name 5, performance 11 ...,
// and the drawing objects linked to it); a position leader names its specification object and
// holds its items (the records it points at); a specification style holds the fields it shows with
// their widths and its partitions; a linked files manager the files opened with their times. The
// host's dialog that picks a position record is a prompt on the command line here. The native
// pointers of a specification, a record, a style or a files manager are handles of these objects.
// Compiled into the core.
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Engine;
using Pelvira.Interacts;
using Pelvira.Symbols.Specification;

/// <summary>Native interfaces of the specification (opaque).</summary>
internal struct ISpcBase { }
internal struct IRecord { }
internal struct ISpecificationStyle { }
internal struct ILinkedFileManager { }
internal struct IMcSpecificationObject { }
internal struct IMcSpcLeader { }
internal struct IMcSpecNativeCodeUtilities { }

internal partial class SpecificationObjectHandle
{
	internal unsafe SpecificationObjectHandle(IUnknown* unknown) { Handle = (IMcSpecificationObject*)unknown; }
	private unsafe void Release() { Handle = null; }
}

internal partial class SpcLeaderHandle
{
	internal unsafe SpcLeaderHandle(IUnknown* unknown) { Handle = (IMcSpcLeader*)unknown; }
	private unsafe void Release() { Handle = null; }
}

internal partial class SpecNativeCodeUtilitiesHandle
{
	internal unsafe SpecNativeCodeUtilitiesHandle(IUnknown* unknown) { Handle = (IMcSpecNativeCodeUtilities*)unknown; }
	private unsafe void Release() { Handle = null; }
}

internal partial class Module1
{
	/// <summary>
	/// Erases the specification of a document (null: the active one): its specification objects and
	/// position leaders. 0 when done, 1 when there is no document.
	/// </summary>
	internal static unsafe int EraseDocSpec(void* document, void* specification)
	{
		Drawing drawing = Database.Active;
		if (drawing == null)
			return 1;
		foreach (DrawingObject obj in drawing.Objects.Where(o => o.Managed is McSpecificationObject || o.Managed is McSpecLeader))
			drawing.Erase(obj.Id);
		return 0;
	}

	internal static hresult IntToHresult(int result)
	{
		return (hresult)result;
	}
}

namespace Pelvira.Engine
{
	/// <summary>The specification of a specification object: its records in order.</summary>
	public sealed class NativeSpecification
	{
		/// <summary>A record of the specification: its fields by field id and the drawing objects linked to it.</summary>
		public sealed class Record
		{
			public int Id;
			public readonly Dictionary<int, object> Fields = new Dictionary<int, object>();
			public readonly List<McObjectId> Objects = new List<McObjectId>();

			public object this[SpecStandartFields field]
			{
				get { object value; return Fields.TryGetValue((int)field, out value) ? value : null; }
			}

			/// <summary>An int field, or -1 when the record has none.</summary>
			public int Number(SpecStandartFields field)
			{
				object value = this[field];
				return value is int ? (int)value : -1;
			}
		}

		private int nextId;

		public readonly List<Record> Records = new List<Record>();

		/// <summary>The specification object that holds the specification.</summary>
		public McObjectId ObjectId = McObjectId.Null;

		/// <summary>A new specification object in the active document, as the host's specification command makes it.</summary>
		public static unsafe McObjectId InsertObject()
		{
			McSpecificationObject obj = new McSpecificationObject((IMcSpecificationObject*)null);
			return obj.DbEntity.AddToCurrentDocument() ? obj.ID : McObjectId.Null;
		}

		/// <summary>A new position leader in the active document that points at records of a specification object.</summary>
		public static unsafe McObjectId InsertLeader(McObjectId specObject, params int[] records)
		{
			McSpecLeader leader = new McSpecLeader((IMcSpcLeader*)null);
			leader.SpecObjectID = specObject;
			foreach (int record in records)
				leader.Items.Add(new SpecLeaderItemInfo { iRecordId = record, idObject = specObject });
			return leader.DbEntity.AddToCurrentDocument() ? leader.ID : McObjectId.Null;
		}

		/// <summary>The specification of a specification object of the drawing (null for another object).</summary>
		public static NativeSpecification Of(McObjectId specObject)
		{
			McSpecificationObject obj = specObject.GetObjectOfType<McSpecificationObject>();
			return obj == null ? null : obj.Native;
		}

		/// <summary>Adds a record with its fields at the end of the specification; its id.</summary>
		public int AddRecord(IDictionary<int, object> fields)
		{
			Record record = new Record { Id = nextId++ };
			foreach (KeyValuePair<int, object> field in fields)
				record.Fields[field.Key] = field.Value;
			Records.Add(record);
			return record.Id;
		}

		public Record Find(int id)
		{
			return Records.FirstOrDefault(r => r.Id == id);
		}

		/// <summary>
		/// The first record with the name, mark and performance number (-1: none), linked to a
		/// drawing object when asked, in the partition (a negative one: in any); its id, or -1.
		/// </summary>
		public int FindRecord(string name, string mark, int performance, bool objectLink, int partition)
		{
			Record found = Records.FirstOrDefault(r => Equals(r[SpecStandartFields.iName] as string ?? "", name ?? "")
				&& Equals(r[SpecStandartFields.iMark] as string ?? "", mark ?? "")
				&& r.Number(SpecStandartFields.iPerformance) == performance
				&& (!objectLink || r.Objects.Count > 0)
				&& (partition < 0 || r.Number(SpecStandartFields.iPartition) == partition));
			return found == null ? -1 : found.Id;
		}

		/// <summary>
		/// The ids of the records of a selection: all, those of the partition given, those with a
		/// position, the performances of the position given, the records of the performance given.
		/// </summary>
		public List<int> Select(SpecSelectionType type, uint value)
		{
			Func<Record, bool> take;
			switch (type)
			{
				case SpecSelectionType.tSelectPartition:
					take = r => r.Number(SpecStandartFields.iPartition) == value;
					break;
				case SpecSelectionType.tSelectWithPositions:
					take = r => r.Number(SpecStandartFields.iPosition) >= 0;
					break;
				case SpecSelectionType.tSelectPositionPerformances:
					take = r => r.Number(SpecStandartFields.iPosition) == value && r.Number(SpecStandartFields.iPerformance) >= 0;
					break;
				case SpecSelectionType.tSelectRecordsUnitedInPerformace:
					take = r => r.Number(SpecStandartFields.iPerformance) == value;
					break;
				default:
					take = r => true;
					break;
			}
			return Records.Where(take).Select(r => r.Id).ToList();
		}

		/// <summary>
		/// Sorts the records of a partition by a field (-1: by their sort order), leaving the other
		/// records in their places.
		/// </summary>
		public void SortPartition(int partition, int field)
		{
			int key = field < 0 ? (int)SpecStandartFields.iSortOrder : field;
			List<int> places = Enumerable.Range(0, Records.Count).Where(i => Records[i].Number(SpecStandartFields.iPartition) == partition).ToList();
			List<Record> sorted = places.Select(i => Records[i]).OrderBy(r => { object v; return r.Fields.TryGetValue(key, out v) ? v : null; }, Comparer<object>.Create(CompareFields)).ToList();
			for (int i = 0; i < places.Count; i++)
				Records[places[i]] = sorted[i];
		}

		private static int CompareFields(object a, object b)
		{
			if (a == null || b == null)
				return (a == null ? 0 : 1) - (b == null ? 0 : 1);
			if (a.GetType() == b.GetType() && a is IComparable)
				return ((IComparable)a).CompareTo(b);
			return string.CompareOrdinal(a.ToString(), b.ToString());
		}

		/// <summary>The host's dialog of position records: the records with a position listed, one chosen by its id (-1: none).</summary>
		public int SelectPositionRecord()
		{
			List<Record> positions = Records.Where(r => r.Number(SpecStandartFields.iPosition) >= 0).ToList();
			foreach (Record record in positions)
				NativeHost.WriteMessage(record.Id + ": " + record.Number(SpecStandartFields.iPosition) + " " + record[SpecStandartFields.iName] + " " + record[SpecStandartFields.iMark]);
			int id;
			string answer = NativeHost.ReadInput("Position record: ");
			return int.TryParse(answer, out id) && positions.Any(r => r.Id == id) ? id : -1;
		}
	}

	/// <summary>A specification style: the fields shown (as a specification or not) with their widths, and the partitions.</summary>
	public sealed class NativeSpecStyle
	{
		public sealed class Partition
		{
			public int Id;
			public string Name;
			public bool HasPositions;
		}

		public readonly HashSet<Tuple<int, bool>> VisibleFields = new HashSet<Tuple<int, bool>>();
		public readonly Dictionary<Tuple<int, bool>, int> Widths = new Dictionary<Tuple<int, bool>, int>();
		public readonly List<Partition> Partitions = new List<Partition>();
	}

	/// <summary>The files linked to a specification: each opened with its time and the object it belongs to.</summary>
	public sealed class NativeLinkedFiles
	{
		public sealed class File
		{
			public string Name;
			public DateTime Time;
			public McObjectId Key;
		}

		public readonly List<File> Files = new List<File>();
	}
}
