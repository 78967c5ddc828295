// Stand-in for the native object containers of the data service: an element of a template or
// marker type holds one object (DataElement.Object, an entity in no drawing), and taking the
// object out of its element puts a copy of it into the engine's container, in no drawing
// (DatabaseObjectContainer.cs). A copy of an object of the engine's own classes (symbols, standard
// objects) carries its native properties and components; a custom object is copied through its
// serialization. Compiled into the core.
using System;
using System.Collections.Generic;
using Pelvira.DatabaseServices;

namespace Pelvira.Engine
{
	public abstract partial class EngineObject
	{
		/// <summary>Copies every property of this object to another one; a leader is copied with its branches.</summary>
		internal void CopyPropertiesTo(EngineObject other)
		{
			foreach (KeyValuePair<int, Dictionary<string, object>> group in groups)
			{
				Dictionary<string, object> target = other.Properties(group.Key);
				foreach (KeyValuePair<string, object> property in group.Value)
				{
					NativeLeader leader = property.Value as NativeLeader;
					if (leader == null)
					{
						target[property.Key] = property.Value;
						continue;
					}
					NativeLeader copy = new NativeLeader();
					foreach (NativeLeader.Branch branch in leader.Branches)
						copy.Branches.Add(new NativeLeader.Branch { Start = branch.Start, End = branch.End, Arrow = branch.Arrow, ArrowSize = branch.ArrowSize, Companion = branch.Companion });
					target[property.Key] = copy;
				}
			}
		}
	}
}

internal partial class Module1
{
	/// <summary>A copy of an entity in no drawing: null when the entity cannot be copied.</summary>
	internal static unsafe McEntity CopyEntity(McEntity template)
	{
		Type type = template.GetType();
		if (McObjectManager.gMapTypeToGuid.ContainsKey(type))
		{
			McDbEntity copy = template.DbEntity.Clone(true) as McDbEntity;
			return copy == null ? null : copy.Entity;
		}
		return CopyEngineObject(template);
	}

	/// <summary>
	/// A copy of a standard entity (one that the engine keeps as properties, not a custom
	/// object that serializes itself): a new one of its class with its properties.
	/// </summary>
	internal static unsafe McEntity CopyEngineObject(McEntity template)
	{
		McEntity entity = Activator.CreateInstance(template.GetType(), true) as McEntity;
		Pelvira.Engine.EngineObject source = Pelvira.Engine.EngineObject.FromNative(template.GetIntPtr());
		Pelvira.Engine.EngineObject target = entity == null ? null : Pelvira.Engine.EngineObject.FromNative(entity.GetIntPtr());
		if (source == null || target == null)
			return null;
		source.CopyPropertiesTo(target);
		return entity;
	}
}
