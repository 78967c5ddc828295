/*
 * Holds the shared state for one serialization pass over document objects: the target document,
 * the object currently being processed, a list of object ids, a mode, a prefix, and a map from
 * Guid to object id. OnWriteID fills that map while writing, and OnReadID looks ids up from it
 * while reading, so both must use the same context instance.
 */
namespace Pelvira.CustomObjectBase.Serialization
{
	using global::System;
	using global::System.Collections.Generic;
	using global::System.Runtime.Serialization;
	using global::System.Runtime.InteropServices;
	using global::Pelvira.AplicationServices;
	using global::Pelvira.DatabaseServices;

	public class McSerializationContext
	{
		public enum SerializationType
		{
			System = 1,
			Outer = 2
		}

		/// <summary>
		/// One entry per Guid, filled by OnWriteID and looked up by OnReadID.
		/// </summary>
		internal Dictionary<Guid, McObjectId> m_ids;

		internal IMcSerializable m_curentObject;

		internal bool m_CreateObjects;

		internal McDocument m_doc;

		internal List<McObjectId> m_serialized;

		internal McSerializationContext.SerializationType m_type;

		internal SerializationMode m_mode;

		internal unsafe IMcsStream* m_pRealStream;

		internal String m_serialPrefix;

		public McDocument Document
		{
			get
			{
				return this.m_doc;
			}
			set
			{
				this.m_doc = value;
			}
		}

		public IMcSerializable CurrentObject
		{
			get
			{
				return this.m_curentObject;
			}
			set
			{
				this.m_curentObject = value;
			}
		}

		/// <summary>
		/// Returns the internal list itself, so callers that add to it change the context's state.
		/// </summary>
		public List<McObjectId> Deserialized
		{
			get
			{
				return this.m_serialized;
			}
		}

		public bool AddAbsentToDocument
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return this.m_CreateObjects;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				this.m_CreateObjects = value;
			}
		}

		public McSerializationContext.SerializationType Type
		{
			get
			{
				return this.m_type;
			}
			set
			{
				this.m_type = value;
			}
		}

		public SerializationMode Mode
		{
			get
			{
				return this.m_mode;
			}
			set
			{
				this.m_mode = value;
			}
		}

		public string SerializePrefix
		{
			get
			{
				return this.m_serialPrefix;
			}
			set
			{
				this.m_serialPrefix = value;
			}
		}

		/// <summary>
		/// A Guid is stored once, and a later write replaces it only to gain flags. For example, if
		/// an id is written first with flags 0 and then with flags 4, the second one is kept. If it
		/// is written first with flags 4 and then with flags 0, the first one stays.
		/// </summary>
		internal void OnWriteID(McObjectId id)
		{
			McObjectId existing = new McObjectId();
			if (this.m_ids.TryGetValue(id.m_id, out existing))
			{
				if (0 == existing.m_flags && 0 != id.m_flags)
				{
					this.m_ids[id.m_id] = id;
				}
			}
			else
			{
				this.m_ids.Add(id.m_id, id);
			}
		}

		/// <summary>
		/// Because the id is passed as an out argument, a Guid that is not in the map resets id to
		/// the default McObjectId.
		/// </summary>
		internal void OnReadID(ref McObjectId id)
		{
			this.m_ids.TryGetValue(id.m_id, out id);
		}

		public McSerializationContext(McDocument doc)
		{
			this.m_doc = doc;
			this.m_serialized = new List<McObjectId>();
			this.m_CreateObjects = true;
			this.m_ids = new Dictionary<Guid, McObjectId>();
			this.m_type = McSerializationContext.SerializationType.Outer;
			this.m_mode = SerializationMode.Default;
			this.m_serialPrefix = String.Empty;
		}

		public McSerializationContext(McDocument doc, [MarshalAs(UnmanagedType.U1)] bool addAbsentToDocument)
		{
			this.m_doc = doc;
			this.m_serialized = new List<McObjectId>();
			this.m_CreateObjects = addAbsentToDocument;
			this.m_ids = new Dictionary<Guid, McObjectId>();
			this.m_type = McSerializationContext.SerializationType.Outer;
			this.m_mode = SerializationMode.Default;
			this.m_serialPrefix = String.Empty;
		}

		/// <summary>
		/// Unlike the other constructors, this one leaves the document null and AddAbsentToDocument
		/// false.
		/// </summary>
		public unsafe McSerializationContext()
		{
			this.m_ids = new Dictionary<Guid, McObjectId>();
			this.m_curentObject = null;
			this.m_serialized = new List<McObjectId>();
			this.m_type = McSerializationContext.SerializationType.Outer;
			this.m_mode = SerializationMode.Default;
			this.m_pRealStream = (IMcsStream*)((void*)0);
			this.m_serialPrefix = String.Empty;
		}

		/// <summary>
		/// Returns true only when the streaming context yields a context whose Type is System. A
		/// missing context or the Outer type gives false.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool IsDwgSerialize(StreamingContext context)
		{
			bool isDwgSerialize;
			McSerializationContext mcContext = McSurrogateSelector.GetMcContext(context);
			if (null != mcContext && McSerializationContext.SerializationType.System == mcContext.Type)
			{
				isDwgSerialize = true;
			}
			else
			{
				isDwgSerialize = false;
			}
			return isDwgSerialize;
		}
	}
}
