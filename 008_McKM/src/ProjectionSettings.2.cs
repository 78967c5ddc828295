/*
 * Holds the display settings for one projection view (view direction, presentation mode, naming,
 * hidden lines, welds and header text), plus a dictionary of per-spec-type settings, and saves and
 * restores them in two formats. The binary path, write(McStream, Boolean) and read(McStream), must
 * keep one field order exactly: a version header, the scalar fields, an entry count with the
 * entries, the welds presentation type, then a block end marker. The XML path writes one
 * Projection element with each setting as a named attribute and each spec-type entry as a child
 * element. Both readers refuse data whose major version differs from m_Major. The binary reader
 * stores values straight into the backing fields, while the XML reader goes through the property
 * setters and their value checks.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml;

using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.Geometry;
using Pelvira.Mc3D;

namespace McKM
{
    /// <summary>
    /// Содержит параметры проекции для получения многовидов и изометрий.
    /// </summary>
    public class ProjectionSettings : IMcStreamSerializable
    {

        /// <summary>
        /// XML attribute names used by write(XmlDocument, ...) and read(XmlElement, ...); read
        /// looks each one up by exact name, so renaming one makes previously written XML lose that
        /// setting on load.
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

        /// <summary>
        /// Element name of the projection node; the major and minor attributes carry the same
        /// version numbers as the binary stream header.
        /// </summary>
        private const string m_ProjectionXmlTag = "Projection";
        private const string m_MajorXmlAttr = "major";
        private const string m_MinorXmlAttr = "minor";

        /// <summary>
        /// Cast to hresult and returned by both read methods when the stored major version differs
        /// from m_Major.
        /// </summary>
        private const Int32 m_VersionMismatchError = -2147173872;

        /// <summary>
        /// Copies every scalar field from the source and builds a fresh spec-type dictionary
        /// through GetSpecTypeSettingsCopy, so adding or removing entries on one instance does not
        /// affect the other; a null argument throws NullReferenceException on the first field
        /// access.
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
            m_bShowHeaderText = projectionSettings.m_bShowHeaderText;
            m_strTextStyle = projectionSettings.m_strTextStyle;
            m_rTextHeight = projectionSettings.m_rTextHeight;
            m_bShowScaleInHeaderText = projectionSettings.m_bShowScaleInHeaderText;
            // The dictionary is the one mutable member, so it is rebuilt rather than shared;
            // strings are immutable, so sharing them above is harmless.
            m_SpecTypeSettingsDict = projectionSettings.GetSpecTypeSettingsCopy();
        }

        /// <summary>
        /// Keeps the field defaults: PresentType and WeldsPresentType kExact, NameFormat eDigit,
        /// strings empty, the other enums at their zero value, flags false, text height 0 and an
        /// empty spec-type dictionary.
        /// </summary>
        public ProjectionSettings()
        {
        }

        /// <summary>
        /// Sets only the view direction; every other setting keeps the defaults of the
        /// parameterless constructor.
        /// </summary>
        public ProjectionSettings(ViewDirection viewDirection)
        {
            ViewDirection = viewDirection;
        }


#pragma warning disable CA1822 // Возможно, член static
        /// <summary>
        /// Always returns true; the class implements both write(McStream) and read(McStream) below.
        /// </summary>
        public Boolean SupportMcStreamSerialization()
#pragma warning restore CA1822 // Возможно, член static
        {
            return true;
        }

        /// <summary>
        /// Version written by both writers. read(McStream) needs the same major and accepts any
        /// minor, reading WeldsPresentType only when minor is at least 1, so a new field appended
        /// at the end of the binary layout needs a higher minor and a matching check in read.
        /// </summary>
        private const Int32 m_Major = 1;
        private const Int32 m_Minor = 1;

        private ViewDirection m_ViewDirection;

        /// <summary>
        /// Направление взгляда.
        /// </summary>
        public ViewDirection ViewDirection
        {
            get
            { return m_ViewDirection; }
            // Stores any value without checking it, including a value with no named member.
            set
            { m_ViewDirection = value; }
        }
        /// <summary>
        /// Способ отображения проекции: точный, схематичный или упрощённый.
        /// Поддерживаются значения KmObject.KmPresentType: KmPresentType.kSchematic,  KmPresentType.kSimple, KmPresentType.kExact.
        /// </summary>
        public KmObject.KmPresentType PresentType
        {
            get { return m_PresentType; }
            // Only kSchematic, kSimple and kExact are stored; for any other value the previous
            // type stays in place.
            set
            {
                if (KmObject.KmPresentType.kSchematic == value || KmObject.KmPresentType.kSimple == value || KmObject.KmPresentType.kExact == value)
                {
                    m_PresentType = value;
                }
                else
                {
                    // The rejection is reported only as a debug message; the caller gets no
                    // exception or return value and cannot tell the value was dropped.
                    McContext.DebugOutputMessage("ProjectionSettings: unsupported KmObject.KmPresentType");
                }
            }
        }

        /// <summary>
        /// Default used by both constructors that do not copy; read(McStream) overwrites it without
        /// going through the setter's check.
        /// </summary>
        private KmObject.KmPresentType m_PresentType = KmObject.KmPresentType.kExact;

        /// <summary>
        /// Варианты именования видов.
        /// </summary>
        public enum eNameType
        {
            /// <summary>
            /// Автоматическое именование.
            /// </summary>
            eAuto = 0,
            /// <summary>
            /// Кубик.
            /// </summary>
            eViewCube = 1,
            /// <summary>
            /// Имя пользователя.
            /// </summary>
            eUserName = 2,
        }

        public eNameType NameType
        {
            get
            {
                return m_NameType;
            }
            set
            {
                // The equality check only avoids a redundant store; no event or other side effect
                // is tied to a change here or in the similar setters below.
                if (value != m_NameType)
                {
                    m_NameType = value;
                }
            }
        }

        private eNameType m_NameType;

        /// <summary>
        /// Форматирование имени вида.
        /// </summary>
        public enum eNameFormat
        {
            /// <summary>
            /// Не заменяется имя базового вида.
            /// </summary>
            eNoFormat = 0,
            /// <summary>
            /// Цифровой формат.
            /// </summary>
            eDigit = 1,
            /// <summary>
            /// Буквенный формат.
            /// </summary>
            eLetter = 2,
        }

        public eNameFormat NameFormat
        {
            get
            {
                return m_NameFormat;
            }
            set
            {
                if (value != m_NameFormat)
                {
                    m_NameFormat = value;
                }
            }
        }

        /// <summary>
        /// eDigit is the default naming format for a new instance.
        /// </summary>
        private eNameFormat m_NameFormat = eNameFormat.eDigit;

        /// <summary>
        /// Обозначение.
        /// </summary>
        public enum eDesignation
        {
            /// <summary>
            /// Текст без обозначения.
            /// </summary>
            eTextWithoutNote = 0,
            /// <summary>
            /// Обозначение номера узла.
            /// </summary>
            eNodeNote = 1,
        }

        public eDesignation Designation
        {
            get
            {
                return m_Designation;
            }
            set
            {
                if (value != m_Designation)
                {
                    m_Designation = value;
                }
            }
        }

        /// <summary>
        /// Имя пользователя.
        /// </summary>
        public String UserName
        {
            get
            {
                return m_strUserName;
            }
            set
            {
                // Accepts null as well as empty; the class keeps whatever string it is given.
                if (value != m_strUserName)
                {
                    m_strUserName = value;
                }
            }
        }

        public bool AutoUpdate
        {
            get
            {
                return m_bAutoUpdate;
            }
            set
            {
                // Only stored and serialized; nothing in this class acts on the flag.
                if (value != m_bAutoUpdate)
                {
                    m_bAutoUpdate = value;
                }
            }
        }

        public bool ShowHiddenLines
        {
            get
            {
                return m_bShowHiddenLines;
            }
            set
            {
                if (value != m_bShowHiddenLines)
                {
                    m_bShowHiddenLines = value;
                }
            }
        }

        /// <summary>
        /// In XML this enum, like the others, is stored by member name through ToString and
        /// restored with Enum.Parse, so renaming a member makes loading XML that still holds the
        /// old name throw.
        /// </summary>
        public enum eHiddenLinesScaleSource
        {
            eModel = 0,
            eSheet = 1,
            eObject = 2,
            eUser = 3
        }

        public eHiddenLinesScaleSource HiddenLinesScaleSource
        {
            get
            {
                return m_bHiddenLinesScaleSource;
            }
            set
            {
                if (value != m_bHiddenLinesScaleSource)
                {
                    m_bHiddenLinesScaleSource = value;
                }
            }
        }

        /// <summary>
        /// Kept as free text; the class neither parses nor validates the scale, it only passes it
        /// through both formats.
        /// </summary>
        public String HiddenLinesScale
        {
            get
            {
                return m_HiddenLinesScale;
            }

            set
            {
                if (value != m_HiddenLinesScale)
                {
                    m_HiddenLinesScale = value;
                }
            }
        }

        public bool ShowAxisGrid
        {
            get
            {
                return m_bShowAxisGrid;
            }
            set
            {
                if (value != m_bShowAxisGrid)
                {
                    m_bShowAxisGrid = value;
                }
            }
        }

        public bool ShowWelds
        {
            get
            {
                return m_bShowWelds;
            }
            set
            {
                if (value != m_bShowWelds)
                {
                    m_bShowWelds = value;
                }
            }
        }

        /// <summary>
        /// Способ отображения сварных швов: схематичный или точный.
        /// Поддерживаются значения KmObject.KmPresentType: KmPresentType.kSchematic,  KmPresentType.kExact.
        /// </summary>
        public KmObject.KmPresentType WeldsPresentType
        {
            get { return m_WeldsPresentType; }
            // Narrower than PresentType: only kSchematic and kExact are stored, so kSimple is
            // rejected here, logged and ignored like any other unsupported value.
            set
            {
                if (KmObject.KmPresentType.kSchematic == value || KmObject.KmPresentType.kExact == value)
                {
                    m_WeldsPresentType = value;
                }
                else
                {
                    McContext.DebugOutputMessage("ProjectionSettings: unsupported KmObject.KmPresentType for WeldsPresentType");
                }
            }

        }

        public bool ShowHeaderText
        {
            get
            {
                return m_bShowHeaderText;
            }
            set
            {
                if (value != m_bShowHeaderText)
                {
                    m_bShowHeaderText = value;
                }
            }
        }

        public String TextStyle
        {
            get
            {
                return m_strTextStyle;
            }
            set
            {
                if (value != m_strTextStyle)
                {
                    m_strTextStyle = value;
                }
            }
        }

        public Double TextHeight
        {
            get
            { return m_rTextHeight; }
            set
            {
                // The height is stored only when Util.FGE accepts it against 0.0 and Util.FNE
                // reports it differs from the current height; otherwise it is dropped without a
                // message, and the XML reader, which goes through this setter, is subject to the
                // same filter.
                if (Util.FGE(value, 0.0) && Util.FNE(value, m_rTextHeight))
                {
                    m_rTextHeight = value;
                }
            }
        }

        public bool ShowScaleInHeaderText
        {
            get
            {
                return m_bShowScaleInHeaderText;
            }
            set
            {
                if (value != m_bShowScaleInHeaderText)
                {
                    m_bShowScaleInHeaderText = value;
                }
            }
        }

        /// <summary>
        /// String settings start as empty strings; read(McStream) replaces them with whatever
        /// GetString yields.
        /// </summary>
        private String m_strUserName = String.Empty;
        private eDesignation m_Designation;
        private bool m_bAutoUpdate;

        private bool m_bShowHiddenLines;
        private eHiddenLinesScaleSource m_bHiddenLinesScaleSource;
        private String m_HiddenLinesScale = String.Empty;
        private bool m_bShowAxisGrid;
        private bool m_bShowWelds;
        private KmObject.KmPresentType m_WeldsPresentType = KmObject.KmPresentType.kExact;

        private bool m_bShowHeaderText;
        private String m_strTextStyle = string.Empty;
        private double m_rTextHeight;
        private bool m_bShowScaleInHeaderText;

        /// <summary>
        /// Per-spec-type settings keyed by SpecTypeID. The binary stream stores only the values,
        /// and both readers take each key from the entry's ID.
        /// </summary>
        private Dictionary<SpecTypeID, SpecTypeSettings> m_SpecTypeSettingsDict = new Dictionary<SpecTypeID, SpecTypeSettings>();
        /// <summary>
        /// A read-only view of the live dictionary; the entries are the same mutable objects, so
        /// changes made to them through this view show up in what write saves.
        /// </summary>
        public IReadOnlyDictionary<SpecTypeID, SpecTypeSettings> SpecTypeSettingsDict
        {
            get { return m_SpecTypeSettingsDict; }
        }

        /// <summary>
        /// Устанавливает всем типам спецификации суммарный флаг вкл/выкл.
        /// </summary>
        public void SetIsIncluded(bool value)
        {
            // Reads each entry's current flag through GetIsIncluded, ignoring its second out
            // value, and calls SetIsIncluded only on entries whose flag differs from value; an
            // empty dictionary leaves nothing to do.
            foreach (SpecTypeSettings specTypeSettings in m_SpecTypeSettingsDict.Values)
            {
                specTypeSettings.GetIsIncluded(out bool isIncluded, out _);
                if (isIncluded != value)
                {
                    specTypeSettings.SetIsIncluded(value);
                }
            }
        }


        /// <summary>
        /// Keeps the caller's dictionary itself rather than a copy, so later changes the caller
        /// makes to it show up here; null becomes a new empty dictionary so the other methods can
        /// enumerate without a null check.
        /// </summary>
        public void SetSpecTypeSettings(Dictionary<SpecTypeID, SpecTypeSettings> specTypeSettingsDict)
        {
            m_SpecTypeSettingsDict = specTypeSettingsDict;
            if (m_SpecTypeSettingsDict == null)
            {
                m_SpecTypeSettingsDict = new Dictionary<SpecTypeID, SpecTypeSettings>();
            }
        }

        /// <summary>
        /// Returns a new dictionary with the same keys, each value a new SpecTypeSettings
        /// constructed from the stored one; the copy constructor relies on this so two instances do
        /// not share entry objects.
        /// </summary>
        public Dictionary<SpecTypeID, SpecTypeSettings> GetSpecTypeSettingsCopy()
        {
            Dictionary<SpecTypeID, SpecTypeSettings> specTypeSettingsDict = new Dictionary<SpecTypeID, SpecTypeSettings> { };
            foreach (KeyValuePair<SpecTypeID, SpecTypeSettings> keyValuePair in m_SpecTypeSettingsDict)
            {
                specTypeSettingsDict[keyValuePair.Key] = new SpecTypeSettings(keyValuePair.Value);
            }
            return specTypeSettingsDict;
        }

        public hresult write(McStream stream)
        {
            // Shorthand that passes writeObjectsData as false to every spec-type entry.
            return write(stream, false);
        }
        /// <summary>
        /// Writes the version header, the scalar fields, the entry count and entries, the welds
        /// type and the block end, in an order that read(McStream) consumes one value at a time, so
        /// any change here must be mirrored there.
        /// </summary>
        public hresult write(McStream stream, Boolean writeObjectsData)
        {
            // версия  
            stream.PutVersion(m_Major, m_Minor);

            // Reordering any Put call from here on without the same change in read(McStream)
            // shifts every later value onto the wrong field.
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
            // The flag is fixed to true and written in this position; read(McStream) consumes it
            // to keep later values aligned, while the welds type itself goes after the spec-type
            // entries.
            bool writeWeldsPresentType = true;
            stream.PutBool(writeWeldsPresentType);

            stream.PutBool(m_bShowHeaderText);
            stream.PutString(m_strTextStyle);
            stream.PutDouble(m_rTextHeight);
            stream.PutBool(m_bShowScaleInHeaderText);

            // Only the count and the values are written; read(McStream) restores each key from the
            // entry's ID.
            stream.PutInt(m_SpecTypeSettingsDict.Count);
            foreach (KeyValuePair<SpecTypeID, SpecTypeSettings> keyValuePair in m_SpecTypeSettingsDict)
            {
                // writeObjectsData is forwarded unchanged to each entry. The first failing entry's
                // result is returned at once, so the welds type and the block end are then not
                // written.
                hresult specTypeSettingsWriteRes = keyValuePair.Value.write(stream, writeObjectsData);
                if (specTypeSettingsWriteRes.IsFailure())
                {
                    return specTypeSettingsWriteRes;
                }
            }

            // Always true, so the welds type is always appended after the entries, where
            // read(McStream) expects it for minor 1 or higher.
            if (writeWeldsPresentType)
            {
                stream.PutEnumerable(m_WeldsPresentType);
            }

            // Closes the block opened by PutVersion; read(McStream) checks for this marker with
            // ReadVersionBlockEnd.
            stream.WriteVersionBlockEnd();

            return hresult.s_Ok;
        }

        /// <summary>
        /// Restores state written by write(McStream, Boolean) straight into the backing fields, so
        /// the setters' checks on present types and text height are not applied. Each failing step
        /// returns at once, leaving fields read before it overwritten and those after it unchanged.
        /// </summary>
        public hresult read(McStream stream)
        {
            // считывание заголовка объекта. Проверка версий
            if (!stream.GetVersion(out Int16 major, out Int16 minor))
                return hresult.e_Fail;
            // Only major must match; any minor is accepted and only decides whether the welds type
            // is read at the end. For example, data with minor 0 skips that read and keeps the
            // instance's current WeldsPresentType.
            if (major != m_Major)
                return (hresult)m_VersionMismatchError; // major не совпадает с текущей версией
            // считывание данных объекта

            if (!stream.GetEnumerable(out m_Designation))
            {
                return hresult.e_Fail;
            }
            if (!stream.GetEnumerable(out m_ViewDirection))
            {
                return hresult.e_Fail;
            }
            if (!stream.GetEnumerable(out m_PresentType))
            {
                return hresult.e_Fail;
            }
            if (!stream.GetEnumerable(out m_NameType))
            {
                return hresult.e_Fail;
            }
            if (!stream.GetEnumerable(out m_NameFormat))
            {
                return hresult.e_Fail;
            }
            if (!stream.GetString(out m_strUserName))
            {
                return hresult.e_Fail;
            }
            if (!stream.GetBool(out m_bAutoUpdate))
            {
                return hresult.e_Fail;
            }
            if (!stream.GetBool(out m_bShowHiddenLines))
            {
                return hresult.e_Fail;
            }
            if (!stream.GetEnumerable(out m_bHiddenLinesScaleSource))
            {
                return hresult.e_Fail;
            }
            if (!stream.GetString(out m_HiddenLinesScale))
            {
                return hresult.e_Fail;
            }
            if (!stream.GetBool(out m_bShowAxisGrid))
            {
                return hresult.e_Fail;
            }
            if (!stream.GetBool(out m_bShowWelds))
            {
                return hresult.e_Fail;
            }
            // Consumes the bool that write always stores here so the values after it line up;
            // whether the welds type is read below depends on minor.
            if (!stream.GetBool(out bool writeWeldsPresentType))
            {
                return hresult.e_Fail;
            }
            if (!stream.GetBool(out m_bShowHeaderText))
            {
                return hresult.e_Fail;
            }
            if (!stream.GetString(out m_strTextStyle))
            {
                return hresult.e_Fail;
            }
            if (!stream.GetDouble(out m_rTextHeight))
            {
                return hresult.e_Fail;
            }
            if (!stream.GetBool(out m_bShowScaleInHeaderText))
            {
                return hresult.e_Fail;
            }

            // Existing entries are dropped before the count is read, so a failure from here on
            // leaves the dictionary empty or only partly filled.
            m_SpecTypeSettingsDict.Clear();
            if (!stream.GetInt(out Int32 specTypeSettingsCount))
            {
                return hresult.e_Fail;
            }
            // A count of zero or less reads no entries. Entries are added with Add, so two entries
            // with the same ID make Dictionary throw ArgumentException instead of returning an
            // hresult.
            for (Int32 i = 0; i < specTypeSettingsCount; i++)
            {
                hresult readSpecTypeSettingsRes = SpecTypeSettings.ReadFromStream(out SpecTypeSettings specTypeSettings, stream);
                if (readSpecTypeSettingsRes.IsFailure())
                {
                    return readSpecTypeSettingsRes;
                }
                m_SpecTypeSettingsDict.Add(specTypeSettings.ID, specTypeSettings);
            }

            if (minor >= 1)
            {
                if (!stream.GetEnumerable(out m_WeldsPresentType))
                {
                    return hresult.e_Fail;
                }
            }

            // проверка достижения версией метки конца версии
            if (!stream.ReadVersionBlockEnd())
            {
                // A missing block end fails the read even though every field has already been
                // stored.
                return hresult.e_Fail;
            }

            return hresult.s_Ok;
        }

        /// <summary>
        /// Appends one Projection element to parentNode, carrying the version and every setting as
        /// attributes and each spec-type entry as a child element. bIsIncluded comes from the
        /// caller and is stored as its own attribute, not derived from the entries. The method
        /// returns s_Ok without checking the entries' write results.
        /// </summary>
        public hresult write(XmlDocument xDoc, XmlElement parentNode, Boolean bIsIncluded)
        {
            // проекция
            XmlElement projectionNode = xDoc.CreateElement(m_ProjectionXmlTag);

            // версия
            XmlAttribute major = xDoc.CreateAttribute(m_MajorXmlAttr);
            // Written with ToString; read parses them back with Int32.TryParse.
            XmlText xmlMajor = xDoc.CreateTextNode(m_Major.ToString());
            major.AppendChild(xmlMajor);

            XmlAttribute minor = xDoc.CreateAttribute(m_MinorXmlAttr);
            XmlText xmlMinor = xDoc.CreateTextNode(m_Minor.ToString());
            minor.AppendChild(xmlMinor);

            // ориентация проекции
            XmlAttribute viewDirection = xDoc.CreateAttribute(m_ViewDirectionXmlAttr);
            XmlText xmlViewDirection = xDoc.CreateTextNode(ViewDirection.ToString());
            viewDirection.AppendChild(xmlViewDirection);

            XmlAttribute isIncluded = xDoc.CreateAttribute(m_IsIncludedXmlAttr);
            // Boolean.ToString gives "True" or "False", which Boolean.Parse in read accepts.
            XmlText xmlIsIncluded = xDoc.CreateTextNode(bIsIncluded.ToString());
            isIncluded.AppendChild(xmlIsIncluded);

            XmlAttribute showHeaderText = xDoc.CreateAttribute(m_ShowHeaderTextXmlAttr);
            XmlText xmlShowHeaderText = xDoc.CreateTextNode(ShowHeaderText.ToString());
            showHeaderText.AppendChild(xmlShowHeaderText);

            XmlAttribute designation = xDoc.CreateAttribute(m_DesignationXmlAttr);
            // Enum values are written by member name, which read turns back into values with
            // Enum.Parse.
            XmlText xmlDesignation = xDoc.CreateTextNode(Designation.ToString());
            designation.AppendChild(xmlDesignation);

            XmlAttribute nameType = xDoc.CreateAttribute(m_NameTypeXmlAttr);
            XmlText xmlNameType = xDoc.CreateTextNode(NameType.ToString());
            nameType.AppendChild(xmlNameType);

            XmlAttribute nameFormat = xDoc.CreateAttribute(m_NameFormatXmlAttr);
            XmlText xmlNameFormat = xDoc.CreateTextNode(NameFormat.ToString());
            nameFormat.AppendChild(xmlNameFormat);

            XmlAttribute userName = xDoc.CreateAttribute(m_UserNameXmlAttr);
            XmlText xmlUserName = xDoc.CreateTextNode(UserName);
            userName.AppendChild(xmlUserName);

            XmlAttribute showScaleInHeaderText = xDoc.CreateAttribute(m_ShowScaleInHeaderTextXmlAttr);
            XmlText xmlShowScaleInHeaderText = xDoc.CreateTextNode(ShowScaleInHeaderText.ToString());
            showScaleInHeaderText.AppendChild(xmlShowScaleInHeaderText);

            XmlAttribute textheight = xDoc.CreateAttribute(m_TextHeightXmlAttr);
            // Formatted with the current culture, so on a machine whose decimal separator is a
            // comma a height of 2.5 is written as "2,5"; read accepts both forms.
            XmlText xmlTextheight = xDoc.CreateTextNode(TextHeight.ToString());
            textheight.AppendChild(xmlTextheight);

            XmlAttribute textStyle = xDoc.CreateAttribute(m_TextStyleXmlAttr);
            XmlText xmlTextStyle = xDoc.CreateTextNode(TextStyle);
            textStyle.AppendChild(xmlTextStyle);

            XmlAttribute showHiddenLines = xDoc.CreateAttribute(m_ShowHiddenLinesXmlAttr);
            XmlText xmlShowHiddenLines = xDoc.CreateTextNode(ShowHiddenLines.ToString());
            showHiddenLines.AppendChild(xmlShowHiddenLines);

            XmlAttribute hiddenLinesScaleSource = xDoc.CreateAttribute(m_HiddenLinesScaleSourceXmlAttr);
            XmlText xmlHiddenLinesScaleSource = xDoc.CreateTextNode(HiddenLinesScaleSource.ToString());
            hiddenLinesScaleSource.AppendChild(xmlHiddenLinesScaleSource);

            XmlAttribute hiddenLinesScale = xDoc.CreateAttribute(m_HiddenLinesScaleXmlAttr);
            XmlText xmlHiddenLinesScale = xDoc.CreateTextNode(HiddenLinesScale);
            hiddenLinesScale.AppendChild(xmlHiddenLinesScale);

            XmlAttribute presentType = xDoc.CreateAttribute(m_PresentTypeXmlAttr);
            XmlText xmlPresentType = xDoc.CreateTextNode(PresentType.ToString());
            presentType.AppendChild(xmlPresentType);

            XmlAttribute autoUpdate = xDoc.CreateAttribute(m_AutoUpdateXmlAttr);
            XmlText xmlAutoUpdate = xDoc.CreateTextNode(AutoUpdate.ToString());
            autoUpdate.AppendChild(xmlAutoUpdate);

            XmlAttribute showAxisGrid = xDoc.CreateAttribute(m_ShowAxisGridXmlAttr);
            XmlText xmlShowAxisGrid = xDoc.CreateTextNode(ShowAxisGrid.ToString());
            showAxisGrid.AppendChild(xmlShowAxisGrid);

            XmlAttribute showWelds = xDoc.CreateAttribute(m_ShowWeldsXmlAttr);
            XmlText xmlShowWelds = xDoc.CreateTextNode(ShowWelds.ToString());
            showWelds.AppendChild(xmlShowWelds);

            XmlAttribute weldsPresentType = xDoc.CreateAttribute(m_WeldsPresentTypeXmlAttr);
            XmlText xmlWeldsPresentType = xDoc.CreateTextNode(WeldsPresentType.ToString());
            weldsPresentType.AppendChild(xmlWeldsPresentType);

            // The attributes are attached only after all are built; read looks them up by name, so
            // their order affects only the text of the file.
            projectionNode.Attributes.Append(major);
            projectionNode.Attributes.Append(minor);
            projectionNode.Attributes.Append(viewDirection);
            projectionNode.Attributes.Append(isIncluded);
            projectionNode.Attributes.Append(showHeaderText);
            projectionNode.Attributes.Append(designation);
            projectionNode.Attributes.Append(nameType);
            projectionNode.Attributes.Append(nameFormat);
            projectionNode.Attributes.Append(userName);
            projectionNode.Attributes.Append(showScaleInHeaderText);
            projectionNode.Attributes.Append(textheight);
            projectionNode.Attributes.Append(textStyle);
            projectionNode.Attributes.Append(showHiddenLines);
            projectionNode.Attributes.Append(hiddenLinesScaleSource);
            projectionNode.Attributes.Append(hiddenLinesScale);
            projectionNode.Attributes.Append(presentType);
            projectionNode.Attributes.Append(autoUpdate);
            projectionNode.Attributes.Append(showAxisGrid);
            projectionNode.Attributes.Append(showWelds);
            projectionNode.Attributes.Append(weldsPresentType);

            foreach (KeyValuePair<SpecTypeID, SpecTypeSettings> keyValuePair in m_SpecTypeSettingsDict)
            {
                // Each entry appends its own child element under projectionNode, in the
                // dictionary's enumeration order.
                keyValuePair.Value.write(xDoc, projectionNode);
            }

            // The element joins parentNode only at the end, so an exception while building it adds
            // nothing to parentNode.
            parentNode.AppendChild(projectionNode);

            return hresult.s_Ok;
        }

        /// <summary>
        /// Reads an element produced by write(XmlDocument, ...). Every attribute is optional and a
        /// missing one keeps the current value. Values go through the public setters, so their
        /// checks apply, and text that Enum.Parse or Boolean.Parse cannot handle throws an
        /// exception rather than producing a failing hresult.
        /// </summary>
        public hresult read(XmlElement node, out Boolean isIncluded)
        {
            // Stays false unless the IsIncluded attribute is present.
            isIncluded = false;
            // -1 marks an absent version: if the major attribute is missing, or TryParse fails and
            // sets it to 0, the check below returns the mismatch error.
            Int32 major = -1, minor = -1;
            XmlAttributeCollection attributeCollection = node.Attributes;
            XmlNode majorNode = attributeCollection.GetNamedItem(m_MajorXmlAttr);
            if (majorNode != null)
            {
                Int32.TryParse(majorNode.Value, out major);
            }
            XmlNode minorNode = attributeCollection.GetNamedItem(m_MinorXmlAttr);
            if (minorNode != null)
            {
                Int32.TryParse(minorNode.Value, out minor);
            }

            // Only major is compared; any minor value is accepted.
            if (major != m_Major)
            {
                return (hresult)m_VersionMismatchError;
            }

            XmlNode viewDirectionNode = attributeCollection.GetNamedItem(m_ViewDirectionXmlAttr);
            if (viewDirectionNode != null)
            {
                // Enum.Parse also accepts a numeric string, and a number with no named member is
                // still stored.
                ViewDirection = (ViewDirection)Enum.Parse(typeof(ViewDirection), viewDirectionNode.Value);
            }

            XmlNode isIncludedNode = attributeCollection.GetNamedItem(m_IsIncludedXmlAttr);
            if (isIncludedNode != null)
            {
                isIncluded = Boolean.Parse(isIncludedNode.Value);
            }

            XmlNode showHeaderTextNode = attributeCollection.GetNamedItem(m_ShowHeaderTextXmlAttr);
            if (showHeaderTextNode != null)
            {
                ShowHeaderText = Boolean.Parse(showHeaderTextNode.Value);
            }

            XmlNode designationNode = attributeCollection.GetNamedItem(m_DesignationXmlAttr);
            if (designationNode != null)
            {
                Designation = (eDesignation)Enum.Parse(typeof(eDesignation), designationNode.Value);
            }

            XmlNode nameTypeNode = attributeCollection.GetNamedItem(m_NameTypeXmlAttr);
            if (nameTypeNode != null)
            {
                NameType = (eNameType)Enum.Parse(typeof(eNameType), nameTypeNode.Value);
            }

            XmlNode nameFormatNode = attributeCollection.GetNamedItem(m_NameFormatXmlAttr);
            if (nameFormatNode != null)
            {
                NameFormat = (eNameFormat)Enum.Parse(typeof(eNameFormat), nameFormatNode.Value);
            }

            XmlNode userNameNode = attributeCollection.GetNamedItem(m_UserNameXmlAttr);
            if (userNameNode != null)
            {
                UserName = userNameNode.Value;
            }

            XmlNode showScaleInHeaderTextNode = attributeCollection.GetNamedItem(m_ShowScaleInHeaderTextXmlAttr);
            if (showScaleInHeaderTextNode != null)
            {
                ShowScaleInHeaderText = Boolean.Parse(showScaleInHeaderTextNode.Value);
            }

            XmlNode textHeightNode = attributeCollection.GetNamedItem(m_TextHeightXmlAttr);
            if (textHeightNode != null)
            {
                // write uses ToString with the current culture, so the decimal separator may be a
                // comma or a dot; both are read as the decimal point, whatever the culture here.
                TextHeight = Double.Parse(textHeightNode.Value.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture);
            }

            XmlNode textStyleNode = attributeCollection.GetNamedItem(m_TextStyleXmlAttr);
            if (textStyleNode != null)
            {
                TextStyle = textStyleNode.Value;
            }

            XmlNode showHiddenLinesNode = attributeCollection.GetNamedItem(m_ShowHiddenLinesXmlAttr);
            if (showHiddenLinesNode != null)
            {
                ShowHiddenLines = Boolean.Parse(showHiddenLinesNode.Value);
            }

            XmlNode hiddenLinesScaleSourceNode = attributeCollection.GetNamedItem(m_HiddenLinesScaleSourceXmlAttr);
            if (hiddenLinesScaleSourceNode != null)
            {
                HiddenLinesScaleSource = (eHiddenLinesScaleSource)Enum.Parse(typeof(eHiddenLinesScaleSource), hiddenLinesScaleSourceNode.Value);
            }

            XmlNode hiddenLinesScaleNode = attributeCollection.GetNamedItem(m_HiddenLinesScaleXmlAttr);
            if (hiddenLinesScaleNode != null)
            {
                HiddenLinesScale = hiddenLinesScaleNode.Value;
            }

            XmlNode presentTypeNode = attributeCollection.GetNamedItem(m_PresentTypeXmlAttr);
            if (presentTypeNode != null)
            {
                // Goes through the PresentType setter, so a parsed value other than kSchematic,
                // kSimple or kExact is logged and ignored.
                PresentType = (KmObject.KmPresentType)Enum.Parse(typeof(KmObject.KmPresentType), presentTypeNode.Value);
            }

            XmlNode autoUpdateNode = attributeCollection.GetNamedItem(m_AutoUpdateXmlAttr);
            if (autoUpdateNode != null)
            {
                AutoUpdate = Boolean.Parse(autoUpdateNode.Value);
            }

            XmlNode showAxisGridNode = attributeCollection.GetNamedItem(m_ShowAxisGridXmlAttr);
            if (showAxisGridNode != null)
            {
                ShowAxisGrid = Boolean.Parse(showAxisGridNode.Value);
            }

            XmlNode showWeldsNode = attributeCollection.GetNamedItem(m_ShowWeldsXmlAttr);
            if (showWeldsNode != null)
            {
                ShowWelds = Boolean.Parse(showWeldsNode.Value);
            }

            XmlNode weldsPresentTypeNode = attributeCollection.GetNamedItem(m_WeldsPresentTypeXmlAttr);
            if (weldsPresentTypeNode != null)
            {
                // Through the WeldsPresentType setter, kSimple or any other unsupported value is
                // logged and ignored.
                WeldsPresentType = (KmObject.KmPresentType)Enum.Parse(typeof(KmObject.KmPresentType), weldsPresentTypeNode.Value);
            }

            // Unlike read(McStream), the dictionary is not cleared first: existing entries stay
            // unless a child with the same ID replaces them through the indexer, and when two
            // children share one ID the later one wins.
            foreach (XmlElement xmlElement in node.ChildNodes)
            {
                // A child that ReadFromXml rejects is skipped and does not change the returned
                // result.
                hresult readRes = SpecTypeSettings.ReadFromXml(out SpecTypeSettings specTypeSettings, xmlElement);
                if (!readRes.IsFailure())
                {
                    m_SpecTypeSettingsDict[specTypeSettings.ID] = specTypeSettings;
                }
            }

            // Reached whenever the major version matched and no parse threw, whatever happened to
            // individual children.
            return hresult.s_Ok;
        }
    }
}
