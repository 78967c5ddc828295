/*
 * Holds one projection view's settings: direction, present type, naming, hidden lines, axis grid,
 * welds and header text, plus a dictionary of SpecTypeSettings keyed by SpecTypeID. It moves these
 * settings to and from an McStream and an XML element. Most setters store a value only when it
 * differs from the current one. PresentType, WeldsPresentType and TextHeight also reject some
 * values, and an accepted PresentType clears the overrides in every SpecTypeSettings. The binary
 * write and read must keep the same field order, with the trailing welds fields gated by the
 * stream's minor version; the XML pair matches attributes by name, so order does not matter there.
 * The copy constructor and GetSpecTypeSettingsCopy give each copy its own SpecTypeSettings
 * instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Globalization;
using Pelvira.Mc3D;
using Pelvira;
using Multicad.ApplicationServices;
using McNet3dCmnObjects;

namespace McKM
  {
  /// <summary>
  /// Implements IMcStreamSerializable through write(McStream), read(McStream) and
  /// SupportMcStreamSerialization. The XML overloads are separate entry points with their own
  /// attribute names.
  /// </summary>
  public class ProjectionSettings : IMcStreamSerializable
    {
    /// <summary>
    /// XML stores these enums by member name, using ToString on write and Enum.Parse on read, so
    /// renaming a member makes older XML that holds the old name fail to parse. The same holds for
    /// the other enums written to XML here.
    /// </summary>
    public enum eHiddenLinesScaleSource: int
      {
      eModel,
      eSheet,
      eObject,
      eUser
      }
    public enum eNameType: int
      {
      eAuto,
      eViewCube,
      eUserName
      }
    public enum eDesignation: int
      {
      eTextWithoutNote,
      eNodeNote
      }
    public enum eNameFormat: int
      {
      eNoFormat,
      eDigit,
      eLetter
      }

    /// <summary>
    /// Copies every scalar field one by one and deep-copies the spec type dictionary through
    /// GetSpecTypeSettingsCopy, so changing a SpecTypeSettings in the copy leaves the source alone.
    /// A field added to the class must also be added here, or the copy keeps that field's default.
    /// A null argument throws NullReferenceException.
    /// </summary>
    public ProjectionSettings(ProjectionSettings projectionSettings)
      {
      m_ViewDirection = projectionSettings.m_ViewDirection;
      m_PresentType = projectionSettings.m_PresentType;
      m_NameType = projectionSettings.m_NameType;
      m_NameFormat = projectionSettings.m_NameFormat;
      m_Designation = projectionSettings.m_Designation;
      m_strUserName = projectionSettings.m_strUserName;
      m_bAutoUpdate = projectionSettings.m_bAutoUpdate;
      m_bShowHiddenLines = projectionSettings.m_bShowHiddenLines;
      m_bHiddenLinesScaleSource = projectionSettings.m_bHiddenLinesScaleSource;
      m_HiddenLinesScale = projectionSettings.m_HiddenLinesScale;
      m_bShowAxisGrid = projectionSettings.m_bShowAxisGrid;
      m_bShowWelds = projectionSettings.m_bShowWelds;
      m_WeldsPresentType = projectionSettings.m_WeldsPresentType;
      m_WeldsMarkNoteType = projectionSettings.m_WeldsMarkNoteType;
      m_WeldsMarkContentType = projectionSettings.m_WeldsMarkContentType;
      m_bShowHeaderText = projectionSettings.m_bShowHeaderText;
      m_strTextStyle = projectionSettings.m_strTextStyle;
      m_rTextHeight = projectionSettings.m_rTextHeight;
      m_bShowScaleInHeaderText = projectionSettings.m_bShowScaleInHeaderText;
      m_SpecTypeSettingsDict = projectionSettings.GetSpecTypeSettingsCopy();
      }

    /// <summary>
    /// Leaves every field at its initializer: kExact for both present types, eDigit names,
    /// ExtendedMarkNote, text height 3.5, empty strings and an empty dictionary.
    /// </summary>
    public ProjectionSettings()
      {
      }

    /// <summary>
    /// Only the view direction and the text style differ from the parameterless defaults; the text
    /// style goes straight into the field without the setter's comparison.
    /// </summary>
    public ProjectionSettings(ViewDirection viewDirection, string textStyle)
      {
      ViewDirection = viewDirection;
      m_strTextStyle = textStyle;
      }

    public ViewDirection ViewDirection
      {
      get { return m_ViewDirection; }
      set { m_ViewDirection = value; }
      }
    /// <summary>
    /// Accepts only kSchematic, kSimple and kExact; any other value is dropped with a debug message
    /// and the old type stays. An accepted value is stored even when it equals the current one, and
    /// each SpecTypeSettings then gets ClearPropertiesOverride(this), so assigning the same type
    /// again still clears the overrides.
    /// </summary>
    public KmObject.KmPresentType PresentType
      {
      get { return m_PresentType; }
      set
        {
        if(KmObject.KmPresentType.kSchematic == value || KmObject.KmPresentType.kSimple == value || KmObject.KmPresentType.kExact == value)
          {
          m_PresentType = value;
          foreach(SpecTypeSettings specTypeSettings in m_SpecTypeSettingsDict.Values)
            {
            specTypeSettings.ClearPropertiesOverride(this);
            }
          }
        else
          {
          McContext.DebugOutputMessage("ProjectionSettings: unsupported KmObject.KmPresentType");
          }
        }
      }
    /// <summary>
    /// Assigns only when the new value differs; nothing else happens on a change, so the check only
    /// skips an equal write. The same pattern repeats in the plain setters below.
    /// </summary>
    public eNameType NameType
      {
      get { return m_NameType; }
      set
        {
        if(value != m_NameType)
          {
          m_NameType = value;
          }
        }
      }
    public eNameFormat NameFormat
      {
      get { return m_NameFormat; }
      set
        {
        if(value != m_NameFormat)
          {
          m_NameFormat = value;
          }
        }
      }
    public eDesignation Designation
      {
      get { return m_Designation; }
      set
        {
        if(value != m_Designation)
          {
          m_Designation = value;
          }
        }
      }
    /// <summary>
    /// String != compares the text, so an equal string is not stored again.
    /// </summary>
    public string UserName
      {
      get { return m_strUserName; }
      set
        {
        if(value != m_strUserName)
          {
          m_strUserName = value;
          }
        }
      }
    public bool AutoUpdate
      {
      get { return m_bAutoUpdate; }
      set 
        {
        if(value != m_bAutoUpdate)
          {
          m_bAutoUpdate = value;
          }
        }
      }
    public bool ShowHiddenLines
      {
      get { return m_bShowHiddenLines; }
      set
        {
        if(value != m_bShowHiddenLines)
          {
          m_bShowHiddenLines = value;
          }
        }
      }
    /// <summary>
    /// Backed by the enum field m_bHiddenLinesScaleSource.
    /// </summary>
    public eHiddenLinesScaleSource HiddenLinesScaleSource
      {
      get { return m_bHiddenLinesScaleSource; }
      set
        {
        if(value != m_bHiddenLinesScaleSource)
          {
          m_bHiddenLinesScaleSource = value;
          }
        }
      }
    /// <summary>
    /// Kept as free text; nothing in this class parses or checks it.
    /// </summary>
    public string HiddenLinesScale
      {
      get { return m_HiddenLinesScale; }
      set
        {
        if(value != m_HiddenLinesScale)
          {
          m_HiddenLinesScale = value;
          }
        }
      }
    public bool ShowAxisGrid
      {
      get { return m_bShowAxisGrid; }
      set
        {
        if(value != m_bShowAxisGrid)
          {
          m_bShowAxisGrid = value;
          }
        }
      }
    /// <summary>
    /// Показывать сварные швы.
    /// </summary>
    public bool ShowWelds
      {
      get { return m_bShowWelds; }
      set 
        {
        if(value != m_bShowWelds)
          {
          m_bShowWelds = value;
          }
        }
      }
    /// <summary>
    /// Accepts only kSchematic and kExact, so kSimple is refused here with a debug message even
    /// though PresentType allows it. Unlike PresentType, this setter clears no overrides.
    /// </summary>
    public KmObject.KmPresentType WeldsPresentType
      {
      get { return m_WeldsPresentType; }
      set
        {
        if(KmObject.KmPresentType.kSchematic == value || KmObject.KmPresentType.kExact == value)
          {
          m_WeldsPresentType = value;
          }
        else
          {
          McContext.DebugOutputMessage("ProjectionSettings: unsupported KmObject.KmPresentType for WeldsPresentType");
          }
        }
      }    
    /// <summary>
    /// No filtering beyond the equality check, so any value of the enum type is stored, including
    /// numbers cast to it that match no member.
    /// </summary>
    public KmWeldInst.MarkNoteType WeldsMarkNoteType
      {
      get { return m_WeldsMarkNoteType; }
      set
        {
        if(value != m_WeldsMarkNoteType)
          {
          m_WeldsMarkNoteType = value;
          }
        }
      }
    public KmWeldInst.WeldNoteTypes WeldsMarkContentType 
      {
      get { return m_WeldsMarkContentType; }
      set
        {
        if(value != m_WeldsMarkContentType)
          {
          m_WeldsMarkContentType = value;
          }
        }
      }
    public bool ShowHeaderText
      {
      get { return m_bShowHeaderText; }
      set 
        {
        if(value != m_bShowHeaderText)
          {
          m_bShowHeaderText = value;
          }
        }
      }
    public string TextStyle
      {
      get { return m_strTextStyle; }
      set
        {
        if(value != m_strTextStyle)
          {
          m_strTextStyle = value;
          }
        }
      }
    /// <summary>
    /// Stores value only when Util.FGE(value, 0) and Util.FNE(value, m_rTextHeight) both hold.
    /// Otherwise the call is ignored without a message, so a refused height from the XML read
    /// leaves the previous height in place.
    /// </summary>
    public Double TextHeight
      {
      get { return m_rTextHeight; }
      set
        {
        if(Util.FGE(value, 0) && Util.FNE(value, m_rTextHeight))
          {
          m_rTextHeight = value;
          }
        }
      }
    public bool ShowScaleInHeaderText
      {
      get { return m_bShowScaleInHeaderText; }
      set 
        {
        if(value != m_bShowScaleInHeaderText)
          {
          m_bShowScaleInHeaderText = value;
          }
        }
      }
    /// <summary>
    /// Exposes the live dictionary as read-only, but the SpecTypeSettings objects in it can still
    /// be changed through it.
    /// </summary>
    public IReadOnlyDictionary<SpecTypeID, SpecTypeSettings> SpecTypeSettingsDict { get { return m_SpecTypeSettingsDict; } }

    /// <summary>
    /// Returns true when the entry for specTypeID differs from this projection's PresentType or has
    /// overrides for selected constructs. A missing entry, or an ID that needs neither a present
    /// type nor a bolted-connection present type, returns false. ArePresentTypeRequired is tested
    /// first, so the bolted branch runs only when it is false.
    /// </summary>
    public bool ArePresentTypeValuesDifferent(SpecTypeID specTypeID)
      {
      if(m_SpecTypeSettingsDict.TryGetValue(specTypeID, out SpecTypeSettings specTypeSetting))
        {
        if(SpecTypeSettings.ArePresentTypeRequired(specTypeSetting.ID))
          {
          specTypeSetting.GetPresentType(out KmObject.KmPresentType presentType, out bool bHasOverrideForSelectedConstructs);
          if(presentType != m_PresentType || bHasOverrideForSelectedConstructs)
            {
            return true;
            }
          }
        else if(SpecTypeSettings.AreBoltedConnectionPresentTypeRequired(specTypeSetting.ID))
          {
          specTypeSetting.GetBoltedConnPresentType(out KmBoltedConnectionInstance.ViewType2D viewType2D, out bool bHasOverrideForSelectedConstructs);
          // Maps the projection type to the view expected for bolted connections: kSimple or
          // kExact expect Full, and kSchematic expects PermanentBolts. For example, with
          // PresentType kSchematic, an entry that reports Full returns true.
          KmBoltedConnectionInstance.ViewType2D expectedViewType2d
            = (m_PresentType == KmObject.KmPresentType.kSimple || m_PresentType == KmObject.KmPresentType.kExact)
            ? KmBoltedConnectionInstance.ViewType2D.Full : KmBoltedConnectionInstance.ViewType2D.PermanentBolts;
          if(viewType2D != expectedViewType2d || bHasOverrideForSelectedConstructs)
            {
            return true;
            }
          }
        }
      return false;
      }
    /// <summary>
    /// Pushes one inclusion flag into every entry. SetIsIncluded is called only on entries whose
    /// current GetIsIncluded value differs, so entries that already match are left untouched.
    /// </summary>
    public void SetIsIncluded(bool value)
      {
      foreach(SpecTypeSettings specTypeSetting in m_SpecTypeSettingsDict.Values)
        {
        specTypeSetting.GetIsIncluded(out bool bIsIncluded, out bool bHasOwnValue);
        if(bIsIncluded != value)
          {
          specTypeSetting.SetIsIncluded(value);
          }
        }
      }
    /// <summary>
    /// Keeps the caller's dictionary instance rather than a copy, so later edits by the caller show
    /// up here. Null is replaced by an empty dictionary, so the loops elsewhere never meet null.
    /// </summary>
    public void SetSpecTypeSettings(Dictionary<SpecTypeID, SpecTypeSettings> specTypeSettingsDict)
      {
      m_SpecTypeSettingsDict = specTypeSettingsDict;

      if(m_SpecTypeSettingsDict == null)
        {
        m_SpecTypeSettingsDict = new Dictionary<SpecTypeID, SpecTypeSettings>();
        }
      }
    /// <summary>
    /// Builds a new dictionary with the same keys and, for each value, a new SpecTypeSettings made
    /// by its copy constructor. The copy constructor uses this to get an independent set.
    /// </summary>
    public Dictionary<SpecTypeID, SpecTypeSettings> GetSpecTypeSettingsCopy()
      {
      Dictionary<SpecTypeID, SpecTypeSettings> specTypeSettingsDict = new Dictionary<SpecTypeID, SpecTypeSettings>();
      foreach(KeyValuePair<SpecTypeID, SpecTypeSettings> keyValuePair in m_SpecTypeSettingsDict)
        {
        specTypeSettingsDict[keyValuePair.Key] = new SpecTypeSettings(keyValuePair.Value);
        }
      return specTypeSettingsDict;
      }

    /// <summary>
    /// The IMcStreamSerializable entry; passes false, so entries are written without object data.
    /// </summary>
    public hresult write(McStream stream)
      {
      return write(stream, false);
      }
    /// <summary>
    /// Writes, in this order: version 1.2, the scalar settings, a fixed true in the inclusion slot,
    /// the header text fields, the entry count and each entry, then the welds fields and the block
    /// end; read must mirror this field for field. Read gates the trailing welds fields on minor,
    /// so fields added at the end with a raised minor keep older streams readable. A failed entry
    /// write returns its result at once and skips the remaining fields and the block end.
    /// </summary>
    public hresult write(McStream stream, bool writeObjectsData)
      {
      stream.PutVersion(m_Major, m_Minor);
      stream.PutEnumerable(m_Designation);
      stream.PutEnumerable(m_ViewDirection);
      stream.PutEnumerable(m_PresentType);
      stream.PutEnumerable(m_NameType);
      stream.PutEnumerable(m_NameFormat);
      stream.PutString(m_strUserName);
      stream.PutBool(m_bAutoUpdate);
      stream.PutBool(m_bShowHiddenLines);
      stream.PutEnumerable(m_bHiddenLinesScaleSource);
      stream.PutString(m_HiddenLinesScale);
      stream.PutBool(m_bShowAxisGrid);
      stream.PutBool(m_bShowWelds);
      // Inclusion is not stored in this class, so a constant true fills the slot that read
      // consumes and discards.
      bool bIsIncluded = true;
      stream.PutBool(bIsIncluded);
      stream.PutBool(m_bShowHeaderText);
      stream.PutString(m_strTextStyle);
      stream.PutDouble(m_rTextHeight);
      stream.PutBool(m_bShowScaleInHeaderText);

      // The count goes before the entries so that read knows how many SpecTypeSettings to pull.
      stream.PutInt(m_SpecTypeSettingsDict.Count);
      foreach(KeyValuePair<SpecTypeID, SpecTypeSettings> specTypeSettingKeyValuePair in m_SpecTypeSettingsDict)
        {
        hresult result = specTypeSettingKeyValuePair.Value.write(stream, writeObjectsData);
        if(result.IsFailure())
          {
          return result;
          }
        }

      // С версии 1 и 2 инфо о типе представления для сварных швов
      stream.PutEnumerable(m_WeldsPresentType);
      // С версии 2
      stream.PutEnumerable(m_WeldsMarkNoteType);
      stream.PutEnumerable(m_WeldsMarkContentType);

      // Closes the block opened by PutVersion; read expects it through ReadVersionBlockEnd after
      // the last field it reads.
      stream.WriteVersionBlockEnd();

      return hresult.s_Ok;
      }
    /// <summary>
    /// Reads straight into the fields, so the setter filters and PresentType's override clearing do
    /// not run. A stream whose major exceeds 1 is refused with e_InvalidArg before any field is
    /// read; a lower or equal major is read with the current layout. A failed get returns e_Fail at
    /// once: fields read so far are overwritten and the rest keep their values.
    /// </summary>
    public hresult read(McStream stream)
      {      
      if(!stream.GetVersion(out short major, out short minor))
        {
        return hresult.e_Fail;
        }
      if(major > m_Major)
        {
        return hresult.e_InvalidArg;
        }

      if(!stream.GetEnumerable(ref m_Designation))
        {
        return hresult.e_Fail;
        }
      if(!stream.GetEnumerable(ref m_ViewDirection))
        {
        return hresult.e_Fail;
        }
      if(!stream.GetEnumerable(ref m_PresentType))
        {
        return hresult.e_Fail;
        }
      if(!stream.GetEnumerable(ref m_NameType))
        {
        return hresult.e_Fail;
        }
      if(!stream.GetEnumerable(ref m_NameFormat))
        {
        return hresult.e_Fail;
        }
      if(!stream.GetString(out m_strUserName))
        {
        return hresult.e_Fail;
        }
      if(!stream.GetBool(out m_bAutoUpdate))
        {
        return hresult.e_Fail;
        }
      if(!stream.GetBool(out m_bShowHiddenLines))
        {
        return hresult.e_Fail;
        }
      if(!stream.GetEnumerable(ref m_bHiddenLinesScaleSource))
        {
        return hresult.e_Fail;
        }
      if(!stream.GetString(out m_HiddenLinesScale))
        {
        return hresult.e_Fail;
        }
      if(!stream.GetBool(out m_bShowAxisGrid))
        {
        return hresult.e_Fail;
        }
      if(!stream.GetBool(out m_bShowWelds))
        {
        return hresult.e_Fail;
        }
      // Consumes the inclusion slot that write fills; the value is dropped here.
      bool bIsIncluded;
      if(!stream.GetBool(out bIsIncluded))
        {
        return hresult.e_Fail;
        }
      if(!stream.GetBool(out m_bShowHeaderText))
        {
        return hresult.e_Fail;
        }
      if(!stream.GetString(out m_strTextStyle))
        {
        return hresult.e_Fail;
        }
      if(!stream.GetDouble(out m_rTextHeight))
        {
        return hresult.e_Fail;
        }
      if(!stream.GetBool(out m_bShowScaleInHeaderText))
        {
        return hresult.e_Fail;
        }

      // The dictionary is cleared before the count is read, so a failure from here on leaves it
      // empty or partly filled. Dictionary.Add throws ArgumentException if two entries in the
      // stream carry the same ID.
      m_SpecTypeSettingsDict.Clear();
      if(!stream.GetInt(out int num))
        {
        return hresult.e_Fail;
        }
      for(int i = 0; i < num; i++)
        {
        hresult result = SpecTypeSettings.ReadFromStream(out SpecTypeSettings settings, stream);
        if(result.IsFailure())
          {
          return result;
          }
        m_SpecTypeSettingsDict.Add(settings.ID, settings);
        }

      // С версии 1 и 2 инфо о типе представления для сварных швов
      if(minor >= 1 && !stream.GetEnumerable(ref m_WeldsPresentType))
        {
        return hresult.e_Fail;
        }
      // С версии 2
      if(minor >= 2)
        {
        if(!stream.GetEnumerable(ref m_WeldsMarkNoteType))
          {
          return hresult.e_Fail;
          }
        if(!stream.GetEnumerable(ref m_WeldsMarkContentType))
          {
          return hresult.e_Fail;
          }
        }

      // A false result here is returned as e_Fail even though every field was already read into
      // the object.
      if(!stream.ReadVersionBlockEnd())
        {
        return hresult.e_Fail;
        }
      return hresult.s_Ok;
      }

    /// <summary>
    /// Creates one Projection element with major and minor attributes and one attribute per
    /// setting, adds one child per spec type entry through SpecTypeSettings.write, then attaches
    /// the element to parentNode. Inclusion comes from the bIsIncluded argument, not from a field.
    /// Booleans and enums are written with ToString, so they appear as True/False and as member
    /// names, which the XML read parses back.
    /// </summary>
    public hresult write(System.Xml.XmlDocument xDoc, System.Xml.XmlElement parentNode, bool bIsIncluded)
      {
      System.Xml.XmlElement Parent = xDoc.CreateElement("Projection");
      System.Xml.XmlAttribute AttrMajor = xDoc.CreateAttribute("major");
      System.Xml.XmlText TextMajor = xDoc.CreateTextNode(m_Major.ToString());
      AttrMajor.AppendChild(TextMajor);
      System.Xml.XmlAttribute AttrMinor = xDoc.CreateAttribute("minor");
      System.Xml.XmlText TextMinor = xDoc.CreateTextNode(m_Minor.ToString());
      AttrMinor.AppendChild(TextMinor);
      System.Xml.XmlAttribute Attr = xDoc.CreateAttribute(m_ViewDirectionXmlAttr);
      System.Xml.XmlText Text = xDoc.CreateTextNode(ViewDirection.ToString());
      Attr.AppendChild(Text);
      System.Xml.XmlAttribute AttrIsIncluded = xDoc.CreateAttribute(m_IsIncludedXmlAttr);
      System.Xml.XmlText TextIsIncluded = xDoc.CreateTextNode(bIsIncluded.ToString());
      AttrIsIncluded.AppendChild(TextIsIncluded);
      System.Xml.XmlAttribute AttrShowHeaderText = xDoc.CreateAttribute(m_ShowHeaderTextXmlAttr);
      System.Xml.XmlText TextShowHeaderText = xDoc.CreateTextNode(ShowHeaderText.ToString());
      AttrShowHeaderText.AppendChild(TextShowHeaderText);
      System.Xml.XmlAttribute AttrDesignation = xDoc.CreateAttribute(m_DesignationXmlAttr);
      System.Xml.XmlText TextDesignation = xDoc.CreateTextNode(Designation.ToString());
      AttrDesignation.AppendChild(TextDesignation);
      System.Xml.XmlAttribute AttrNameType = xDoc.CreateAttribute(m_NameTypeXmlAttr);
      System.Xml.XmlText TextNameType = xDoc.CreateTextNode(NameType.ToString());
      AttrNameType.AppendChild(TextNameType);
      System.Xml.XmlAttribute AttrNameFormat = xDoc.CreateAttribute(m_NameFormatXmlAttr);
      System.Xml.XmlText TextNameFormat = xDoc.CreateTextNode(NameFormat.ToString());
      AttrNameFormat.AppendChild(TextNameFormat);
      System.Xml.XmlAttribute AttrUserName = xDoc.CreateAttribute(m_UserNameXmlAttr);
      System.Xml.XmlText TextUserName = xDoc.CreateTextNode(UserName);
      AttrUserName.AppendChild(TextUserName);
      System.Xml.XmlAttribute AttrShowScaleInHeaderText = xDoc.CreateAttribute(m_ShowScaleInHeaderTextXmlAttr);
      System.Xml.XmlText TextShowScaleInHeaderText = xDoc.CreateTextNode(ShowScaleInHeaderText.ToString());
      AttrShowScaleInHeaderText.AppendChild(TextShowScaleInHeaderText);
      System.Xml.XmlAttribute AttrTextHeight = xDoc.CreateAttribute(m_TextHeightXmlAttr);
      // Double.ToString uses the current culture, so a height may come out as 3,5; the XML read
      // turns the comma back into a point before parsing.
      System.Xml.XmlText TextTextHeight = xDoc.CreateTextNode(TextHeight.ToString());
      AttrTextHeight.AppendChild(TextTextHeight);
      System.Xml.XmlAttribute AttrTextStyle = xDoc.CreateAttribute(m_TextStyleXmlAttr);
      System.Xml.XmlText TextTextStyle = xDoc.CreateTextNode(TextStyle);
      AttrTextStyle.AppendChild(TextTextStyle);
      System.Xml.XmlAttribute AttrShowHiddenLines = xDoc.CreateAttribute(m_ShowHiddenLinesXmlAttr);
      System.Xml.XmlText TextShowHiddenLines = xDoc.CreateTextNode(ShowHiddenLines.ToString());
      AttrShowHiddenLines.AppendChild(TextShowHiddenLines);
      System.Xml.XmlAttribute AttrHiddenLinesScaleSource = xDoc.CreateAttribute(m_HiddenLinesScaleSourceXmlAttr);
      System.Xml.XmlText TextHiddenLinesScaleSource = xDoc.CreateTextNode(HiddenLinesScaleSource.ToString());
      AttrHiddenLinesScaleSource.AppendChild(TextHiddenLinesScaleSource);
      System.Xml.XmlAttribute AttrHiddenLinesScale = xDoc.CreateAttribute(m_HiddenLinesScaleXmlAttr);
      System.Xml.XmlText TextHiddenLinesScale = xDoc.CreateTextNode(HiddenLinesScale);
      AttrHiddenLinesScale.AppendChild(TextHiddenLinesScale);
      System.Xml.XmlAttribute AttrPresentType = xDoc.CreateAttribute(m_PresentTypeXmlAttr);
      System.Xml.XmlText TextPresentType = xDoc.CreateTextNode(PresentType.ToString());
      AttrPresentType.AppendChild(TextPresentType);
      System.Xml.XmlAttribute AttrAutoUpdate = xDoc.CreateAttribute(m_AutoUpdateXmlAttr);
      System.Xml.XmlText TextAutoUpdate = xDoc.CreateTextNode(AutoUpdate.ToString());
      AttrAutoUpdate.AppendChild(TextAutoUpdate);
      System.Xml.XmlAttribute AttrShowAxisGrid = xDoc.CreateAttribute(m_ShowAxisGridXmlAttr);
      System.Xml.XmlText TextShowAxisGrid = xDoc.CreateTextNode(ShowAxisGrid.ToString());
      AttrShowAxisGrid.AppendChild(TextShowAxisGrid);

      System.Xml.XmlAttribute AttrShowWelds = xDoc.CreateAttribute(m_ShowWeldsXmlAttr);
      System.Xml.XmlText TextShowWelds = xDoc.CreateTextNode(ShowWelds.ToString());
      AttrShowWelds.AppendChild(TextShowWelds);
      // С версии 1
      System.Xml.XmlAttribute AttrWeldsPresentType = xDoc.CreateAttribute(m_WeldsPresentTypeXmlAttr);
      System.Xml.XmlText TextWeldsPresentType = xDoc.CreateTextNode(WeldsPresentType.ToString());
      AttrWeldsPresentType.AppendChild(TextWeldsPresentType);
      // С версии 2
      System.Xml.XmlAttribute AttrWeldsMarkNoteType = xDoc.CreateAttribute(m_WeldsMarkNoteTypeXmlAttr);
      System.Xml.XmlText TextWeldsMarkNoteType = xDoc.CreateTextNode(WeldsMarkNoteType.ToString());
      AttrWeldsMarkNoteType.AppendChild(TextWeldsMarkNoteType);
      System.Xml.XmlAttribute AttrWeldsMarkContentType = xDoc.CreateAttribute(m_WeldsMarkContentTypeXmlAttr);
      System.Xml.XmlText TextWeldsMarkContentType = xDoc.CreateTextNode(WeldsMarkContentType.ToString());
      AttrWeldsMarkContentType.AppendChild(TextWeldsMarkContentType);

      // Attributes are appended in this order, but the XML read looks each one up by name, so the
      // order has no effect on reading.
      Parent.Attributes.Append(AttrMajor);
      Parent.Attributes.Append(AttrMinor);
      Parent.Attributes.Append(Attr);
      Parent.Attributes.Append(AttrIsIncluded);
      Parent.Attributes.Append(AttrShowHeaderText);
      Parent.Attributes.Append(AttrDesignation);
      Parent.Attributes.Append(AttrNameType);
      Parent.Attributes.Append(AttrNameFormat);
      Parent.Attributes.Append(AttrUserName);
      Parent.Attributes.Append(AttrShowScaleInHeaderText);
      Parent.Attributes.Append(AttrTextHeight);
      Parent.Attributes.Append(AttrTextStyle);
      Parent.Attributes.Append(AttrShowHiddenLines);
      Parent.Attributes.Append(AttrHiddenLinesScaleSource);
      Parent.Attributes.Append(AttrHiddenLinesScale);
      Parent.Attributes.Append(AttrPresentType);
      Parent.Attributes.Append(AttrAutoUpdate);
      Parent.Attributes.Append(AttrShowAxisGrid);
      Parent.Attributes.Append(AttrShowWelds);
      Parent.Attributes.Append(AttrWeldsPresentType);
      Parent.Attributes.Append(AttrWeldsMarkNoteType);
      Parent.Attributes.Append(AttrWeldsMarkContentType);

      foreach(KeyValuePair<SpecTypeID, SpecTypeSettings> specTypeSettingKeyValuePair in m_SpecTypeSettingsDict)
        {
        specTypeSettingKeyValuePair.Value.write(xDoc, Parent);
        }

      parentNode.AppendChild(Parent);

      return hresult.s_Ok;
      }
    /// <summary>
    /// A missing attribute leaves the current value, so reading into an existing object merges into
    /// it rather than resetting it. The version attributes stay -1 when absent and become 0 when
    /// not numeric, and both pass the major check; only a major above 1 is refused. Values go
    /// through the property setters, so the PresentType, WeldsPresentType and TextHeight filters
    /// apply, and bool.Parse or Enum.Parse throws on text it does not recognize. isIncluded stays
    /// false unless the attribute says otherwise.
    /// </summary>
    public hresult read(System.Xml.XmlElement node, out bool isIncluded)
      {
      isIncluded = false;
      System.Xml.XmlAttributeCollection Attributes = node.Attributes;
      int major = -1;
      int minor = -1;
      System.Xml.XmlNode AttrMajor = Attributes.GetNamedItem("major");
      if(AttrMajor != null)
        {
        int.TryParse(AttrMajor.Value, out major);
        }
      System.Xml.XmlNode AttrMinor = Attributes.GetNamedItem("minor");
      if(AttrMinor != null)
        {
        int.TryParse(AttrMinor.Value, out minor);
        }
      if(major > m_Major)
        {
        return hresult.e_InvalidArg;
        }      

      System.Xml.XmlNode Attr = Attributes.GetNamedItem(m_ViewDirectionXmlAttr);
      if(Attr != null)
        {
        ViewDirection = (ViewDirection) Enum.Parse(typeof(ViewDirection), Attr.Value);
        }
      System.Xml.XmlNode AttrIsIncluded = Attributes.GetNamedItem(m_IsIncludedXmlAttr);
      if(AttrIsIncluded != null)
        {
        isIncluded = bool.Parse(AttrIsIncluded.Value);
        }
      System.Xml.XmlNode AttrShowHeaderText = Attributes.GetNamedItem(m_ShowHeaderTextXmlAttr);
      if(AttrShowHeaderText != null)
        {
        ShowHeaderText = bool.Parse(AttrShowHeaderText.Value);
        }
      System.Xml.XmlNode AttrShowScaleInHeaderText = Attributes.GetNamedItem(m_ShowScaleInHeaderTextXmlAttr);
      if(AttrShowScaleInHeaderText != null)
        {
        ShowScaleInHeaderText = bool.Parse(AttrShowScaleInHeaderText.Value);
        }
      System.Xml.XmlNode AttrDesignation = Attributes.GetNamedItem(m_DesignationXmlAttr);
      if(AttrDesignation != null)
        {
        Designation = (eDesignation) Enum.Parse(typeof(eDesignation), AttrDesignation.Value);
        }
      System.Xml.XmlNode AttrNameType = Attributes.GetNamedItem(m_NameTypeXmlAttr);
      if(AttrNameType != null)
        {
        NameType = (eNameType) Enum.Parse(typeof(eNameType), AttrNameType.Value);
        }
      System.Xml.XmlNode AttrNameFormat = Attributes.GetNamedItem(m_NameFormatXmlAttr);
      if(AttrNameFormat != null)
        {
        NameFormat = (eNameFormat) Enum.Parse(typeof(eNameFormat), AttrNameFormat.Value);
        }
      System.Xml.XmlNode AttrUserName = Attributes.GetNamedItem(m_UserNameXmlAttr);
      if(AttrUserName != null)
        {
        UserName = AttrUserName.Value;
        }
      System.Xml.XmlNode AttrTextHeight = Attributes.GetNamedItem(m_TextHeightXmlAttr);
      if(AttrTextHeight != null)
        {
        // The comma becomes a point and the invariant culture parses the text, so "3,5" and "3.5"
        // both give 3.5, whichever culture wrote the file.
        TextHeight = Double.Parse(AttrTextHeight.Value.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture);
        }
      System.Xml.XmlNode AttrTextStyle = Attributes.GetNamedItem(m_TextStyleXmlAttr);
      if(AttrTextStyle != null)
        {
        TextStyle = AttrTextStyle.Value;
        }
      System.Xml.XmlNode AttrShowHiddenLines = Attributes.GetNamedItem(m_ShowHiddenLinesXmlAttr);
      if(AttrShowHiddenLines != null)
        {
        ShowHiddenLines = bool.Parse(AttrShowHiddenLines.Value);
        }
      System.Xml.XmlNode AttrHiddenLinesScaleSource = Attributes.GetNamedItem(m_HiddenLinesScaleSourceXmlAttr);
      if(AttrHiddenLinesScaleSource != null)
        {
        HiddenLinesScaleSource = (eHiddenLinesScaleSource) Enum.Parse(typeof(eHiddenLinesScaleSource), AttrHiddenLinesScaleSource.Value);
        }
      System.Xml.XmlNode AttrHiddenLinesScale = Attributes.GetNamedItem(m_HiddenLinesScaleXmlAttr);
      if(AttrHiddenLinesScale != null)
        {
        HiddenLinesScale = AttrHiddenLinesScale.Value;
        }
      System.Xml.XmlNode AttrPresentType = Attributes.GetNamedItem(m_PresentTypeXmlAttr);
      if(AttrPresentType != null)
        {
        // This assignment clears the overrides of entries already in the dictionary. Entries
        // loaded by the child loop below arrive later and keep their overrides.
        PresentType = (KmObject.KmPresentType) Enum.Parse(typeof(KmObject.KmPresentType), AttrPresentType.Value);
        }
      System.Xml.XmlNode AttrAutoUpdate = Attributes.GetNamedItem(m_AutoUpdateXmlAttr);
      if(AttrAutoUpdate != null)
        {
        AutoUpdate = bool.Parse(AttrAutoUpdate.Value);
        }
      System.Xml.XmlNode AttrShowAxisGrid = Attributes.GetNamedItem(m_ShowAxisGridXmlAttr);
      if(AttrShowAxisGrid != null)
        {
        ShowAxisGrid = bool.Parse(AttrShowAxisGrid.Value);
        }
      System.Xml.XmlNode AttrShowWelds = Attributes.GetNamedItem(m_ShowWeldsXmlAttr);
      if(AttrShowWelds != null)
        {
        ShowWelds = bool.Parse(AttrShowWelds.Value);
        }

      // Инфо о типе представления для сварных швов (c версии 1)
      System.Xml.XmlNode AttrWeldsPresentType = Attributes.GetNamedItem(m_WeldsPresentTypeXmlAttr);
      if(AttrWeldsPresentType != null)
        {
        WeldsPresentType = (KmObject.KmPresentType) Enum.Parse(typeof(KmObject.KmPresentType), AttrWeldsPresentType.Value);
        }

      // С версии 2
      System.Xml.XmlNode AttrMarkNoteType = Attributes.GetNamedItem(m_WeldsMarkNoteTypeXmlAttr);
      if(AttrMarkNoteType != null)
        {
        WeldsMarkNoteType = (KmWeldInst.MarkNoteType) Enum.Parse(typeof(KmWeldInst.MarkNoteType), AttrMarkNoteType.Value);
        }
      System.Xml.XmlNode AttrMarkContentType = Attributes.GetNamedItem(m_WeldsMarkContentTypeXmlAttr);
      if(AttrMarkContentType != null)
        {
        WeldsMarkContentType = (KmWeldInst.WeldNoteTypes) Enum.Parse(typeof(KmWeldInst.WeldNoteTypes), AttrMarkContentType.Value);
        }

      // Each child element is read as a SpecTypeSettings. A failed read is skipped, and a
      // successful one replaces any entry with the same ID. The dictionary is not cleared first,
      // so entries absent from the XML remain.
      foreach(System.Xml.XmlElement subNode in node.ChildNodes)
        {
        hresult result = SpecTypeSettings.ReadFromXml(out SpecTypeSettings settings, subNode);
        if(!result.IsFailure())
          {
          m_SpecTypeSettingsDict[settings.ID] = settings;
          }
        }

      return hresult.s_Ok;
      }

    /// <summary>
    /// Returns true, telling callers that the McStream read/write pair is usable.
    /// </summary>
    public bool SupportMcStreamSerialization()
      {
      return true;
      }

    /// <summary>
    /// Attribute names shared by the XML write and read; renaming one means existing XML silently
    /// loses that setting on read.
    /// </summary>
    private const string m_ViewDirectionXmlAttr = "ViewDirection";         
    private const string m_IsIncludedXmlAttr = "IsIncluded";
    private const string m_ShowHeaderTextXmlAttr = "ShowHeaderText";
    private const string m_DesignationXmlAttr = "Designation";
    private const string m_NameTypeXmlAttr = "NameType";
    private const string m_NameFormatXmlAttr = "NameFormat";
    private const string m_UserNameXmlAttr = "UserName";
    private const string m_ShowScaleInHeaderTextXmlAttr = "ShowScaleInHeaderText";
    private const string m_TextHeightXmlAttr = "TextHeight";
    private const string m_TextStyleXmlAttr = "TextStyle";
    private const string m_ShowHiddenLinesXmlAttr = "ShowHiddenLines";
    private const string m_HiddenLinesScaleSourceXmlAttr = "HiddenLinesScaleSource";
    private const string m_HiddenLinesScaleXmlAttr = "HiddenLinesScale";
    private const string m_PresentTypeXmlAttr = "PresentType";
    private const string m_AutoUpdateXmlAttr = "AutoUpdate";
    private const string m_ShowAxisGridXmlAttr = "ShowAxisGrid";
    private const string m_ShowWeldsXmlAttr = "ShowWelds";
    private const string m_WeldsPresentTypeXmlAttr = "WeldsPresentType";
    private const string m_WeldsMarkNoteTypeXmlAttr = "WeldsMarkNoteType";
    private const string m_WeldsMarkContentTypeXmlAttr = "WeldsMarkContentType";

    /// <summary>
    /// Written as the stream version and as XML attributes. Both reads refuse a higher major, and
    /// the stream read uses the minor to decide which trailing welds fields are present.
    /// </summary>
    private const int m_Major = 1;
    private const int m_Minor = 2;

    private ViewDirection m_ViewDirection;
    private KmObject.KmPresentType m_PresentType = KmObject.KmPresentType.kExact;
    private eNameType m_NameType;
    private eDesignation m_Designation;
    private eNameFormat m_NameFormat = eNameFormat.eDigit;
    private string m_strUserName = string.Empty;
    private bool m_bAutoUpdate;
    private bool m_bShowHiddenLines;
    private eHiddenLinesScaleSource m_bHiddenLinesScaleSource;
    private string m_HiddenLinesScale = string.Empty;
    private bool m_bShowAxisGrid;
    private bool m_bShowWelds;
    private KmObject.KmPresentType m_WeldsPresentType = KmObject.KmPresentType.kExact;
    private KmWeldInst.MarkNoteType m_WeldsMarkNoteType
      =  KmWeldInst.MarkNoteType.ExtendedMarkNote;
    private KmWeldInst.WeldNoteTypes m_WeldsMarkContentType;
    private bool m_bShowHeaderText;
    private string m_strTextStyle = string.Empty;
    /// <summary>
    /// Starts at 3.5; the XML read keeps the current height when a parsed value fails the
    /// TextHeight setter's check.
    /// </summary>
    private Double m_rTextHeight = 3.5;
    private bool m_bShowScaleInHeaderText;
    /// <summary>
    /// Never null: it is initialized here, SetSpecTypeSettings replaces null with an empty
    /// dictionary, and the copy constructor fills it with a fresh copy.
    /// </summary>
    private Dictionary<SpecTypeID, SpecTypeSettings> m_SpecTypeSettingsDict = new Dictionary<SpecTypeID, SpecTypeSettings>();
    }
  }
