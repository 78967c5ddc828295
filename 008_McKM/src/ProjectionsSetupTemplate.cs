/*
 * Stores a projection setup template: a display name, a scale name, a view type, and per-direction
 * ProjectionSettings with an "included" flag for each direction. The settings dictionary and the
 * flag dictionary share ViewDirection keys. SetIsIncluded and AddProjectionSettings keep the two
 * dictionaries in step. The template can be saved and loaded either as a versioned McStream block
 * or as an XML "Template" element. Both readers reject data whose major version differs from
 * m_Major, and ReadFromXml/ReadFromStream wrap them so a fresh instance is built and filled in one
 * call.
 */
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.Mc3D;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

#nullable enable
namespace McKM
{
	public class ProjectionsSetupTemplate : IMcStreamSerializable
	{
		public string DisplayName
		{
			get => m_strDisplayName;
			set 
			{
				if (value != m_strDisplayName)
				{
					m_strDisplayName = value;
				}
			}
		}
		public string Scale 
		{
			get => m_strScale;
			set 
			{ 
				if (value != m_strScale)
				{
					// The new text is not stored directly: SetScale may ignore it or replace it
					// with the current style's name for the parsed scale.
					SetScale(value);
				}
			}
		}
		public KmView.KmViewType ViewType
		{
			get => m_ViewType;
			set 
			{
				// Only the two 2D projection kinds are accepted; any other value leaves m_ViewType
				// unchanged and only emits a debug message.
				if (KmView.KmViewType.k2dSimpleProj == value ||
					KmView.KmViewType.k2dExactProj == value)
				{
					m_ViewType = value;
				}
				else 
				{
					McContext.DebugOutputMessage("ProjectionsSetupProfile: unsupported KmView.KmViewType");
				}
			}
		}
		/// <summary>
		/// Builds a new dictionary whose values are new ProjectionSettings constructed from each
		/// stored entry, so callers and the copy constructor do not receive this instance's
		/// dictionary.
		/// </summary>
		public Dictionary<ViewDirection, ProjectionSettings> GetProjectionsSettingsCopy()
		{
			Dictionary<ViewDirection, ProjectionSettings> dictRes = new Dictionary<ViewDirection, ProjectionSettings>();
			foreach (KeyValuePair<ViewDirection, ProjectionSettings> keyPair in m_ProjectionsSettingsDict)
			{
				dictRes[keyPair.Key] = new ProjectionSettings(keyPair.Value);
			}
			return dictRes;
		}
		public void AddProjectionSettings(ProjectionSettings projectionSettings)
		{
			// Keyed by the settings' own ViewDirection, so an existing entry for that direction is
			// replaced.
			m_ProjectionsSettingsDict[projectionSettings.ViewDirection] = projectionSettings;
			// Adding or replacing settings always resets that direction's included flag to false.
			m_IsIncluded_Dict[projectionSettings.ViewDirection] = false;
		}
		public bool GetProjectionSettings(ViewDirection viewDirection, out ProjectionSettings? projectionSettings)
		{
			// When the direction is absent, TryGetValue leaves the out value null and the method
			// returns false.
			projectionSettings = null;
			if (m_ProjectionsSettingsDict.TryGetValue(viewDirection, out projectionSettings))
			{
				return true;
			}
			return false;
		}
		public void AddSpecTypeSettingsToAllProjections(List<RfElementType> elTypeColl)
		{
			foreach (ProjectionSettings projectionStructs in m_ProjectionsSettingsDict.Values)
			{
				// Each projection gets its own newly built dictionary, so later edits to one
				// projection's spec settings do not touch another's.
				Dictionary<SpecTypeID, SpecTypeSettings> specTypeSettingsDict = new Dictionary<SpecTypeID, SpecTypeSettings>();
				foreach (RfElementType elType in elTypeColl)
				{
					RfElementType.RfTypeData[] elSubtypesArr = elType.SubtypesArr;
					foreach (RfElementType.RfTypeData rfElSubtype in elSubtypesArr)
					{
						// For the "Part" type only the "MountDetail3D" subtype is kept. Example:
						// Part{A, MountDetail3D} and Beam{X} give the keys (Part, MountDetail3D)
						// and (Beam, X).
						if (elType.TypeData.ID == "Part" && rfElSubtype.ID != "MountDetail3D")
						{
							continue;
						}
						SpecTypeID specTypeID = new SpecTypeID(elType.TypeData.ID, rfElSubtype.ID);
						SpecTypeSettings specTypeSettings = new SpecTypeSettings(specTypeID);
						specTypeSettingsDict[specTypeID] = specTypeSettings;
					}
				}
				projectionStructs.SetSpecTypeSettings(specTypeSettingsDict);
			}
		}
		/// <summary> When select all objects in TransformDialog ProjectionsSetup </summary>
		public bool GetIsIncluded(ViewDirection viewDir)
		{
			bool isIncluded = false;
			// A direction with no recorded flag reads as false.
			m_IsIncluded_Dict.TryGetValue(viewDir, out isIncluded);
			return isIncluded;
		}
		/// <summary> When select all objects in TransformDialog ProjectionsSetup </summary>
		public void SetIsIncluded(ViewDirection viewDir, bool value)
		{
			// The flag is stored even when no settings exist for this direction; the settings
			// object is updated only if one is present.
			m_IsIncluded_Dict[viewDir] = value;

			if (!GetProjectionSettings(viewDir, out var projectionSettings))
				return;

			projectionSettings!.SetIsIncluded(value);
		}

		#region IMcStreamSerializable implementation
		public hresult write(McStream stream)
		{
			return write(stream, false);
		}
		public hresult write(McStream stream, bool writeObjectsData)
		{
			// Record layout: version, name, scale, view type, the settings count with each
			// settings record, then the count of (direction, flag) pairs, then the block end.
			// read(McStream) consumes fields in exactly this order.
			stream.PutVersion(m_Major, m_Minor);

			stream.PutString(m_strDisplayName);
			stream.PutString(m_strScale);
			stream.PutEnumerable(m_ViewType);

			stream.PutInt(m_ProjectionsSettingsDict.Count);
			foreach (KeyValuePair<ViewDirection, ProjectionSettings> keyPair in m_ProjectionsSettingsDict)
			{
				hresult hRes = keyPair.Value.write(stream, writeObjectsData);
				// A failing settings record stops the write before the flag section and the block
				// end are written.
				if (hRes.IsFailure()) { return hRes; }
			}

			stream.PutInt(m_IsIncluded_Dict.Count);
			foreach (KeyValuePair<ViewDirection, bool> keyPair in m_IsIncluded_Dict)
			{
				stream.PutEnumerable(keyPair.Key);
				stream.PutBool(keyPair.Value);
			}

			stream.WriteVersionBlockEnd();
			return hresult.s_Ok;
		}
		public hresult read(McStream stream)
		{
			short major, minor;
			if (!stream.GetVersion(out major, out minor))
			{
				return hresult.e_Fail;
			}
			// Only the major number is compared; any minor number is accepted.
			if (major != m_Major)
			{
				return hresult.e_Fail;
			}

			if (!stream.GetString(out m_strDisplayName))
			{
				return hresult.e_Fail;
			}
			if (!stream.GetString(out m_strScale))
			{
				return hresult.e_Fail;
			}
			if (!stream.GetEnumerable(out m_ViewType))
			{
				return hresult.e_Fail;
			}

			// Cleared before reading, so a read that fails partway leaves only the records read so
			// far.
			m_ProjectionsSettingsDict.Clear();
			int count;
			if (!stream.GetInt(out count))
			{
				return hresult.e_Fail;
			}
			for (int i = 0; i < count; ++i)
			{
				ProjectionSettings projSetting = new ProjectionSettings();
				hresult hRes = projSetting.read(stream);
				if (hRes.IsFailure()) { return hRes; }

				// Add throws if two stored records share a ViewDirection.
				m_ProjectionsSettingsDict.Add(projSetting.ViewDirection, projSetting);
			}

			m_IsIncluded_Dict.Clear();
			int isIncludeKeyPairCount;
			if (!stream.GetInt(out isIncludeKeyPairCount))
			{
				return hresult.e_Fail;
			}
			for (int i = 0; i < isIncludeKeyPairCount; ++i)
			{
				// The initial value is only a placeholder; GetEnumerable overwrites it.
				ViewDirection viewDir = ViewDirection.Current;
				if (!stream.GetEnumerable(out viewDir))
				{
					return hresult.e_Fail;
				}
				bool isIncluded;
				if (!stream.GetBool(out isIncluded))
				{
					return hresult.e_Fail;
				}
				m_IsIncluded_Dict[viewDir] = isIncluded;
			}

			if (!stream.ReadVersionBlockEnd())
			{
				return hresult.e_Fail;
			}
			return hresult.s_Ok;
		}

		private const string m_DisplayNameXmlAttr = "Name";
		private const string m_ScaleXmlAttr = "Scale";
		private const string m_ViewTypeXmlAttr = "ViewType";

		/// <summary>
		/// Produces a "Template" element with major, minor, Name, ViewType and Scale attributes.
		/// Each projection writes its own child element together with its included flag. The
		/// element is attached to parentNode only after all children are written.
		/// </summary>
		public hresult write(XmlDocument xDoc, XmlElement parentNode)
		{
			// Создаем элемент
			XmlElement templateNode = xDoc.CreateElement("Template");

			// Формат шаблона описывается версией
			XmlAttribute majorAttr = xDoc.CreateAttribute("major");
			XmlText majorText = xDoc.CreateTextNode(m_Major.ToString());
			majorAttr.AppendChild(majorText);

			XmlAttribute minorAttr = xDoc.CreateAttribute("minor");
			XmlText minorText = xDoc.CreateTextNode(m_Minor.ToString());
			minorAttr.AppendChild(minorText);

			XmlAttribute displayName = xDoc.CreateAttribute(m_DisplayNameXmlAttr);
			XmlText displayNameText = xDoc.CreateTextNode(DisplayName);
			displayName.AppendChild(displayNameText);

			XmlAttribute viewTypeAttr = xDoc.CreateAttribute(m_ViewTypeXmlAttr);
			// The view type is stored as text through KmView._cvtTypeToStr, and read(XmlElement)
			// turns it back with _cvtStrToType.
			XmlText viewTypeText = xDoc.CreateTextNode(KmView._cvtTypeToStr(ViewType));
			viewTypeAttr.AppendChild(viewTypeText);

			XmlAttribute scaleAttr = xDoc.CreateAttribute(m_ScaleXmlAttr);
			XmlText scaleText = xDoc.CreateTextNode(Scale);
			scaleAttr.AppendChild(scaleText);

			templateNode.Attributes.Append(majorAttr);
			templateNode.Attributes.Append(minorAttr);
			templateNode.Attributes.Append(displayName);
			templateNode.Attributes.Append(viewTypeAttr);
			templateNode.Attributes.Append(scaleAttr);

			// Записываем данные видовых направлений
			foreach (KeyValuePair<ViewDirection, ProjectionSettings> keyPair in m_ProjectionsSettingsDict)
			{
				keyPair.Value.write(xDoc, templateNode, GetIsIncluded(keyPair.Key));
			}

			parentNode.AppendChild(templateNode);
			return hresult.s_Ok;
		}
		public hresult read(XmlElement node)
		{
			// Получаем коллекцию атрибутов
			XmlAttributeCollection attrCollection = node.Attributes;
			// Старший номер версии
			int major = -1;
			// Младший номер версии
			int minor = -1;

			// Получаем первый атрибут - "major"
			XmlNode majorAttr = attrCollection.GetNamedItem("major");
			// A missing attribute leaves major at -1, and an unparsable one makes TryParse set it
			// to 0. Either way it differs from m_Major and the read fails.
			if (majorAttr != null) int.TryParse(majorAttr.Value, out major);

			// Получаем второй атрибут - "minor"
			XmlNode minorAttr = attrCollection.GetNamedItem("minor");
			// Minor is parsed but never checked.
			if (minorAttr != null) int.TryParse(minorAttr.Value, out minor);

			// Версии не совпали
			if (major != m_Major)
			{
				return hresult.e_Fail;
			}

			// Получаем значение атрибута Name
			XmlNode displayNameAttr = attrCollection.GetNamedItem(m_DisplayNameXmlAttr);
			if (displayNameAttr != null)
			{
				// Values go through the property setters, so Scale is normalized by SetScale and
				// an unsupported ViewType is ignored.
				DisplayName = displayNameAttr.Value;
			}

			// Получаем значение атрибута Scale
			XmlNode scaleAttr = attrCollection.GetNamedItem(m_ScaleXmlAttr);
			if (scaleAttr != null)
			{
				Scale = scaleAttr.Value;
			}

			// Получаем значение атрибута ViewType
			XmlNode viewTypeAttr = attrCollection.GetNamedItem(m_ViewTypeXmlAttr);
			if (viewTypeAttr != null)
			{
				ViewType = KmView._cvtStrToType(viewTypeAttr.Value);
			}

		// Проходим по всем элемениам-дочерним
		foreach (XmlElement childNode in node.ChildNodes)
			{
				// Создаем новую проекцию
				ProjectionSettings projSetting = new ProjectionSettings();
				// The result of the child read is not checked; the child supplies its included
				// flag through the out argument.
				projSetting.read(childNode, out var isIncluded);

				// Existing entries are not cleared first; the indexer replaces any entry for the
				// same direction. SetIsIncluded then stores the flag in both the flag map and the
				// settings.
				m_ProjectionsSettingsDict[projSetting.ViewDirection] = projSetting;
				SetIsIncluded(projSetting.ViewDirection, isIncluded);
			}
			return hresult.s_Ok;
		}
		public static ProjectionsSetupTemplate ReadFromXml(XmlElement node, out hresult hRes)
		{
			ProjectionsSetupTemplate projectionsSetupTemplate = new ProjectionsSetupTemplate();
			// The instance is returned even when hRes reports failure, so callers must check hRes.
			hRes = projectionsSetupTemplate.read(node);
			return projectionsSetupTemplate;
		}
		public static ProjectionsSetupTemplate ReadFromStream(McStream stream, out hresult hRes)
		{
			ProjectionsSetupTemplate projectionsSetupTemplate = new ProjectionsSetupTemplate();
			hRes = projectionsSetupTemplate.read(stream);
			return projectionsSetupTemplate;
		}
		public bool SupportMcStreamSerialization()
		{
			return true;
		}
		#endregion
		/// <summary> Constructors </summary>
		public ProjectionsSetupTemplate(ProjectionsSetupTemplate projectionsSetupTemplate)
		{
			m_strDisplayName = projectionsSetupTemplate.m_strDisplayName;
			m_strScale = projectionsSetupTemplate.m_strScale;
			m_ViewType = projectionsSetupTemplate.m_ViewType;
			// The settings are rebuilt through GetProjectionsSettingsCopy and the flag map is
			// copied into a new dictionary, so the copy does not share either dictionary with the
			// source.
			m_ProjectionsSettingsDict = projectionsSetupTemplate.GetProjectionsSettingsCopy();
			m_IsIncluded_Dict = new Dictionary<ViewDirection, bool>(projectionsSetupTemplate.m_IsIncluded_Dict);
		}
		public ProjectionsSetupTemplate()
		{
		}
		public ProjectionsSetupTemplate(string strDisplayName)
		{
			m_strDisplayName = strDisplayName;
		}
		/// <summary>
		/// Empty or unparsable text leaves the scale unchanged. Otherwise the number is converted
		/// back to a name by the current style, so the stored text is that style's name for the
		/// scale. Any exception is swallowed and the old value stays.
		/// </summary>
		private void SetScale(string strNewScale)
		{
			try
			{
				if (string.IsNullOrEmpty(strNewScale))
				{
					return;
				}
				double scale;
				if (!KmViewInstance.sTryGetScaleFromString(strNewScale, out scale))
				{
					return;
				}
				m_strScale = Pelvira.DatabaseServices.McObjectManager.CurrentStyle.ScaleToName(scale);
			}
			catch
			{ }
		}
		private string m_strDisplayName = string.Empty;
		private string m_strScale = string.Empty;
		private KmView.KmViewType m_ViewType = KmView.KmViewType.k2dExactProj;
		private Dictionary<ViewDirection, ProjectionSettings> m_ProjectionsSettingsDict = new Dictionary<ViewDirection, ProjectionSettings>();
		private Dictionary<ViewDirection, bool> m_IsIncluded_Dict = new Dictionary<ViewDirection, bool>();
		/// <summary>
		/// Written into both the stream and the XML forms, and required to match exactly on read.
		/// </summary>
		private const int m_Major = 1;
		private const int m_Minor = 0;
		private const bool DEFVALUE_IsIncluded = false;
	}
}
