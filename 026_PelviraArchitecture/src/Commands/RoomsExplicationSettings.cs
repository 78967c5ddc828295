/*
 * Holds the explication display options as a bit set of RoomsExplicationFlags and exposes each
 * option as a boolean property that sets or clears its flag. The settings travel two ways. One is
 * a Base64 string of their binary serialization, which the explication commands store on a table
 * and read back. The other is an integer stored as "Flags" in a McRegStorage named
 * "RoomsExplication". Deserialization goes through a binder that accepts only this class and the
 * flags type, and each conversion or storage method catches exceptions, returning null or an empty
 * string, or doing nothing in Save.
 */
using Renlelia.Settings;
using System;
using System.IO;

namespace Pelvira.Architecture.Commands
{
  [Serializable]
  internal sealed class RoomsExplicationSettings
  {
    /// <summary>
    /// This field is the only store for every option; each boolean property below reads or changes
    /// bits in it.
    /// </summary>
    RoomsExplicationFlags _flags;


    // Ограничивает десериализацию только типами настроек экспликации.
    // ---
    sealed class SettingsBinder : System.Runtime.Serialization.SerializationBinder
    {
      /// <summary>
      /// Resolves by type name alone and ignores the assembly name. Any other type name throws, and
      /// FromBase64String turns that into a null result.
      /// </summary>
      public override Type BindToType(string assemblyName, string typeName)
      {
        if (typeName == typeof(RoomsExplicationSettings).FullName)
        {
          return typeof(RoomsExplicationSettings);
        }

        if (typeName == typeof(RoomsExplicationFlags).FullName)
        {
          return typeof(RoomsExplicationFlags);
        }

        throw new System.Runtime.Serialization.SerializationException("Unexpected type: " + typeName);
      }
    }


    public RoomsExplicationSettings(RoomsExplicationFlags flags)
    {
      _flags = flags;
    }


    /// <summary>
    /// Reads true only when both the apartment-headings and apartment-area bits are set, though the
    /// setter changes only the area bit. For example, area set with headings cleared reads false.
    /// </summary>
    public bool DisplayApartmentArea
    {
      get
      {
        var flags = RoomsExplicationFlags.DisplayApartmentHeadings | RoomsExplicationFlags.DisplayApartmentArea;

        return (_flags & flags) == flags;
      }
      set
      {
        _flags = value ? _flags | RoomsExplicationFlags.DisplayApartmentArea : _flags & ~RoomsExplicationFlags.DisplayApartmentArea;
      }
    }

    public bool DisplayApartmentHeadings
    {
      get
      {
        return (_flags & RoomsExplicationFlags.DisplayApartmentHeadings) != 0;
      }
      set
      {
        _flags = value ? _flags | RoomsExplicationFlags.DisplayApartmentHeadings : _flags & ~RoomsExplicationFlags.DisplayApartmentHeadings;
      }
    }

    public bool DisplayCategory
    {
      get
      {
        return (_flags & RoomsExplicationFlags.DisplayCategory) != 0;
      }
      set
      {
        _flags = value ? _flags | RoomsExplicationFlags.DisplayCategory : _flags & ~RoomsExplicationFlags.DisplayCategory;
      }
    }

    public bool DisplayStoreyHeadings
    {
      get
      {
        return (_flags & RoomsExplicationFlags.DisplayStoreyHeadings) != 0;
      }
      set
      {
        _flags = value ? _flags | RoomsExplicationFlags.DisplayStoreyHeadings : _flags & ~RoomsExplicationFlags.DisplayStoreyHeadings;
      }
    }

    public bool ExcludeWallFinishing
    {
      get
      {
        return (_flags & RoomsExplicationFlags.ExcludeWallFinishing) != 0;
      }
      set
      {
        _flags = value ? _flags | RoomsExplicationFlags.ExcludeWallFinishing : _flags & ~RoomsExplicationFlags.ExcludeWallFinishing;
      }
    }


    public static RoomsExplicationSettings FromBase64String(string base64String)
    {
      try
      {
        using (var memoryStream = new MemoryStream(Convert.FromBase64String(base64String)))
        {
          var binaryFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter() { Binder = new SettingsBinder() };

          // Yields null for bad Base64, a rejected type, or a stream that holds some other object.
          return binaryFormatter.Deserialize(memoryStream) as RoomsExplicationSettings;
        }
      }
      catch { return null; }
    }
    /// <summary>
    /// Any serialization failure gives an empty string instead of an exception.
    /// </summary>
    public string ToBase64String()
    {
      try
      {
        using (var memoryStream = new MemoryStream())
        {
          var binaryFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();

          binaryFormatter.Serialize(memoryStream, this);

          return Convert.ToBase64String(memoryStream.GetBuffer());
        }
      }
      catch { return string.Empty; }
    }

    public static RoomsExplicationSettings Load()
    {
      try
      {
        var regStorage = new McRegStorage("RoomsExplication");
        object flags = null;

        // Returns settings only when a "Flags" value exists and is an int; otherwise, or on any
        // exception, it returns null.
        if (regStorage.TryGetValue("Flags", out flags) && (flags is int))
        {
          return new RoomsExplicationSettings((RoomsExplicationFlags)((int)flags));
        }
        return null;
      }
      catch { return null; }
    }
    /// <summary>
    /// Writes the flags as an int under "Flags" through the index initializer on a new
    /// "RoomsExplication" storage, and ignores any error.
    /// </summary>
    public void Save()
    {
      try
      {
        var regStorage = new McRegStorage("RoomsExplication") 
        { 
          ["Flags"] = (int)_flags
        };
      }
      catch { }
    }
  }
}
