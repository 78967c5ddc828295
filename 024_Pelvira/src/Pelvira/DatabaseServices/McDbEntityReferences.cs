using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Pelvira.Engine;

namespace Pelvira.DatabaseServices
{
  // The property references of an entity (a property of the entity that takes its value from a
  // property of another object), kept with the entity's engine object, and their clipboard form.

  public partial class McDbEntity
  {
    /// <summary>The engine object's property group that holds the references, by id.</summary>
    private const int ReferencesGroup = -2;

    /// <summary>The references of the entity, by id.</summary>
    public ReferenceInfoCollection GetReferences()
    {
      ReferenceInfoCollection result = new ReferenceInfoCollection();
      DrawingObject native = Native;
      if (native != null)
        foreach (KeyValuePair<string, object> entry in native.Properties(ReferencesGroup))
          result.Add(uint.Parse(entry.Key), (ReferenceInfo)entry.Value);
      return result;
    }

    /// <summary>Adds a reference under a new id (ids start at 1); false when the entity has no engine object.</summary>
    public bool AddReference(ReferenceInfo reference, out uint id)
    {
      id = 0;
      DrawingObject native = Native;
      if (native == null)
        return false;
      Dictionary<string, object> references = native.Properties(ReferencesGroup);
      do
        id++;
      while (references.ContainsKey(id.ToString()));
      references.Add(id.ToString(), reference);
      return true;
    }

    /// <summary>Removes the reference of this id; false when there is none.</summary>
    public bool RemoveReference(uint id)
    {
      DrawingObject native = Native;
      return native != null && native.Properties(ReferencesGroup).Remove(id.ToString());
    }
  }

  public partial class ReferenceInfoCollection
  {
    /// <summary>
    /// The references into the given property, written for the clipboard (format
    /// ClipboardFormat); null when there are none.
    /// </summary>
    public Stream ToStream(string targetPropertyName)
    {
      List<KeyValuePair<uint, ReferenceInfo>> entries = new List<KeyValuePair<uint, ReferenceInfo>>();
      foreach (KeyValuePair<uint, ReferenceInfo> entry in this)
        if (entry.Value.TargetPropertyName == targetPropertyName)
          entries.Add(entry);
      if (entries.Count == 0)
        return null;
      MemoryStream stream = new MemoryStream();
      BinaryWriter writer = new BinaryWriter(stream);
      writer.Write(entries.Count);
      foreach (KeyValuePair<uint, ReferenceInfo> entry in entries)
      {
        writer.Write(entry.Key);
        writer.Write(((Guid)entry.Value.SourceObjectId).ToByteArray());
        writer.Write(entry.Value.SourcePropertyName ?? string.Empty);
        writer.Write((int)entry.Value.SourcePropertyType);
        writer.Write(entry.Value.TargetPropertyName ?? string.Empty);
        writer.Write(entry.Value.Formula ?? string.Empty);
      }
      writer.Flush();
      stream.Position = 0;
      return stream;
    }

    /// <summary>The references that ToStream put on the clipboard; empty when there are none.</summary>
    public static ReferenceInfoCollection GetFromClipboard()
    {
      ReferenceInfoCollection result = new ReferenceInfoCollection();
      Stream stream = Clipboard.GetData(ClipboardFormat) as Stream;
      if (stream == null)
        return result;
      BinaryReader reader = new BinaryReader(stream);
      for (int count = reader.ReadInt32(); count > 0; count--)
      {
        uint id = reader.ReadUInt32();
        McObjectId source = new McObjectId(new Guid(reader.ReadBytes(16)));
        string sourceProperty = reader.ReadString();
        ReferenceInfo.PropertyType type = (ReferenceInfo.PropertyType)reader.ReadInt32();
        ReferenceInfo reference = new ReferenceInfo(source, sourceProperty, type, reader.ReadString());
        reference.Formula = reader.ReadString();
        result[id] = reference;
      }
      return result;
    }
  }
}
