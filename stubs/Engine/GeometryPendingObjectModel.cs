// TEMPORARY, until the object model (issue 4, branch objmodel) is merged: the McObjectId, mcsWorkID
// and McObject types that the geometry's serialization (McSerializationInfo, McStream, ObjGeomRef)
// names. The object model's own McObjectId (024 McObjectId.cs), mcsWorkID (024 mcsWorkID.cs) and
// McObject (001 McObject.cs) replace this file: delete it when merging that branch.
using System;

namespace Pelvira
{
	public partial struct McObjectId
	{
		internal Guid m_id;

		public McObjectId(Guid id)
		{
			m_id = id;
		}

		internal unsafe McObjectId(mcsWorkID* id)
		{
			m_id = id == null ? Guid.Empty : *(Guid*)id;
		}

		public static implicit operator Guid(McObjectId v)
		{
			return v.m_id;
		}

		public static bool operator ==(McObjectId a, McObjectId b)
		{
			return a.m_id == b.m_id;
		}

		public static bool operator !=(McObjectId a, McObjectId b)
		{
			return a.m_id != b.m_id;
		}

		public override bool Equals(object obj)
		{
			return obj is McObjectId && ((McObjectId)obj).m_id == m_id;
		}

		public override int GetHashCode()
		{
			return m_id.GetHashCode();
		}
	}

	public class McObject : MarshalByRefObject
	{
	}
}

internal struct mcsWorkID
{
	private int data;
}
