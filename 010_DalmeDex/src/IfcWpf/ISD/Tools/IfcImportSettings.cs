/*
 * Reads per-IFC-class import settings (layer, colour and visibility) from two XML files in the
 * application data folder: a defaults file and a current file. MergeXmlSettings lays one document
 * over the other and fills in missing attributes; both the settings view model and instances of
 * this class rely on it. An instance loads the merged result once, on its first query, into a
 * dictionary keyed by class name. Its getters fall back to DefaultColor, DefaultLayerName and
 * DefaultVisibility for classes it does not know. ParseColor turns text of the form RGB(r, g, b)
 * into an opaque colour.
 */
namespace DalmeDex.IfcWpf.ISD.Tools
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text.RegularExpressions;
    using System.Windows.Media;

    using Pelvira.AplicationServices;
    using Pelvira.Wpf.Media;
    using System.Xml;

    /// <summary>
    /// Класс настроек импорта ИФС
    /// </summary>
    internal class IfcImportSettings
    {
        #region static

        /// <summary>
        /// Matches RGB(r,g,b) in any letter case, with optional spaces and up to three digits per
        /// channel. Ranges and empty channels are checked later by Byte.Parse.
        /// </summary>
        private static readonly Regex ColorRegularExpression;
        /// <summary>
        /// Статический конструктор класса
        /// </summary>
        static IfcImportSettings()
        {
            ColorRegularExpression =
                new Regex(
                    @"RGB\s*\(\s*([0-9]{0,3})\s*,\s*([0-9]{0,3})\s*,\s*([0-9]{0,3})\s*\)",
                    RegexOptions.IgnoreCase | RegexOptions.Compiled);

            // A missing defaults file is only logged here. Reading it later returns null, and the
            // merge then works from the current file alone.
            string readOnlySettingsPath = McContext.GetDataPath(McContext.DataPathType.DATA_FILE_IfcImportDefaultSettings_xml);
            if (!File.Exists(readOnlySettingsPath))
            {
                McContext.DebugOutputMessage(
               "File \"" + readOnlySettingsPath + "\" not found!",
               McContext.DebugMessageTypeEnum.Error);
            }
        }

        /// <summary>
        /// Цвет, используемый по умолчанию
        /// </summary>
        public static Color DefaultColor
        {
            get { return SpecialColors.ByObject; }
        }

        /// <summary>
        /// Слой, используемый по умолчанию
        /// </summary>
        public static string DefaultLayerName
        {
            get { return IfcImportSettingsResources.DefaultLayerName; }
        }

        /// <summary>
        /// Видимость, используемая по умолчанию
        /// </summary>
        public static bool DefaultVisibility
        {
            get { return true; }
        }

        /// <summary>
        /// Returns null for a missing file and for any error while reading or parsing, so callers
        /// must accept null.
        /// </summary>
        private static XmlDocument GetSettings(string filePath)
        {
            try
            {
                XmlDocument xmlSettings = new XmlDocument();
               
                if (!File.Exists(filePath))
                {
                    return null;
                }

                xmlSettings.Load(filePath);

                return xmlSettings;
            }
            catch 
            {
                return null;
            }
            
        }

        public static XmlDocument GetCurrentXmlSettings()
        {
            return GetSettings(McContext.GetDataPath(McContext.DataPathType.DATA_FILE_IfcImportSettings_xml));
        }


        public static XmlDocument GetDefaultXmlSettings()
        {
            return GetSettings(McContext.GetDataPath(McContext.DataPathType.DATA_FILE_IfcImportDefaultSettings_xml));   
        }

        public static XmlDocument MergeXmlSettings(XmlDocument settingsDocument1, XmlDocument settingsDocument2)
        {
            // settingsDocument1 is the base and is cloned, so neither input changes. Each named
            // IfcClass in settingsDocument2 overwrites layer, color and visible on every IfcClass
            // of the same name anywhere in the result. Attributes it lacks come through as empty
            // strings and are refilled below. Classes found only in settingsDocument2 are not
            // added.
            XmlDocument resultDocument = null;

            if (settingsDocument1 != null)
            {
                resultDocument = settingsDocument1.Clone() as XmlDocument;
                if (settingsDocument2 != null)
                {
                    XmlNodeList ifcClassList = settingsDocument2.SelectNodes("root/IfcClass");
                    if (ifcClassList != null && ifcClassList.Count > 0)
                    {
                        foreach (XmlNode node in ifcClassList)
                        {
                            XmlElement element = (XmlElement)node;

                            string ifcClassName = element.GetAttribute("name");
                            if (!String.IsNullOrEmpty(ifcClassName))
                            {
                                XmlNodeList resultIfcClassNodes = resultDocument.SelectNodes(
                                    "descendant::IfcClass[@name='" + ifcClassName + "']");
                                if (resultIfcClassNodes != null && resultIfcClassNodes.Count > 0)
                                {
                                    foreach (XmlElement resultIfcClassElement in resultIfcClassNodes)
                                    {
                                        string layerName = element.GetAttribute("layer");
                                        string color = element.GetAttribute("color");
                                        string visibility = element.GetAttribute("visible");

                                        resultIfcClassElement.SetAttribute("layer", layerName);
                                        resultIfcClassElement.SetAttribute("color", color);
                                        resultIfcClassElement.SetAttribute("visible", visibility);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else if (settingsDocument2 != null)
            {
                // Without a base, the second document is used as it is, apart from the defaults
                // pass below.
                resultDocument = settingsDocument2.Clone() as XmlDocument;
            }
            else
            {
                // With neither document the result has no root, so the pass below finds nothing
                // and readers get no class settings.
                resultDocument = new XmlDocument();
            }

            // Fills gaps so that each root/IfcClass element carries all three attributes.
            // "ByObject" does not match the RGB pattern, so ParseColor maps it to DefaultColor.
            foreach (XmlElement element in resultDocument.SelectNodes("root/IfcClass"))
            {
                string layer = element.GetAttribute("layer");
                if (String.IsNullOrEmpty(layer))
                {
                    element.SetAttribute("layer", DefaultLayerName);
                }

                string color = element.GetAttribute("color");
                if (String.IsNullOrEmpty(color))
                {
                    element.SetAttribute("color", "ByObject");
                }

                string visible = element.GetAttribute("visible");

                if (String.IsNullOrEmpty(visible))
                {
                    element.SetAttribute("visible", "true");
                }
            }

            return resultDocument;
        }

        public static Color ParseColor(string colorText)
        {
            // Example: "rgb( 10, 20 ,255)" gives opaque (10, 20, 255). "RGB(300,0,0)" matches, but
            // Byte.Parse overflows on 300. "RGB(,1,2)" has an empty group. Both are logged and
            // give DefaultColor, as does text without the pattern. The match is unanchored, so the
            // pattern may appear anywhere in the text.
            Color color = DefaultColor;

            if (!String.IsNullOrEmpty(colorText))
            {
                Match match = ColorRegularExpression.Match(colorText);
                if (match.Success)
                {
                    try
                    {
                        GroupCollection groups = match.Groups;
                        byte red = Byte.Parse(groups[1].Value);
                        byte green = Byte.Parse(groups[2].Value);
                        byte blue = Byte.Parse(groups[3].Value);
                        return Color.FromArgb(0xFF, red, green, blue);
                    }
                    catch (Exception ex)
                    {
                        McContext.DebugOutputMessage(ex);
                    }
                }
            }

            return color;
        }

        #endregion static

        /// <summary>
        /// Filled once by LoadSettings. Keys are IFC class names compared case-sensitively, and a
        /// repeated name keeps its last entry.
        /// </summary>
        private readonly Dictionary<string, IfcClassSettings> _settings = new Dictionary<string, IfcClassSettings>();

        /// <summary>
        /// Метод конструктора
        /// </summary>
        public IfcImportSettings()
        {}

        /// <summary>
        /// Проверяет, есть ли сохраненные настройки для указанного класса
        /// </summary>
        /// <param name="ifcClassName">Имя класса ИФС</param>
        /// <returns>bool</returns>
        public bool ContainsSettingsForIfcClass(string ifcClassName)
        {
            EnsureSettingsLoaded();
            // A null class name makes this dictionary lookup, like those in the getters below,
            // throw ArgumentNullException.
            return _settings.ContainsKey(ifcClassName);
        }

        /// <summary>
        /// Узнает цвет для элементов указанного класса
        /// </summary>
        /// <param name="ifcClassName">Имя класса ИФС</param>
        /// <returns>Color</returns>
        public Color GetColor(string ifcClassName)
        {
            EnsureSettingsLoaded();

            IfcClassSettings settings = null;
            // A class without settings gets the default value rather than an error.
            if (!_settings.TryGetValue(ifcClassName, out settings))
            {
                return DefaultColor;
            }

            return settings.Color;
        }

        /// <summary>
        /// Узнает имя слоя для элементов указанного класса
        /// </summary>
        /// <param name="ifcClassName">Имя класса ИФС</param>
        /// <returns>string</returns>
        public string GetLayerName(string ifcClassName)
        {
            EnsureSettingsLoaded();

            IfcClassSettings settings = null;
            if (!_settings.TryGetValue(ifcClassName, out settings))
            {
                return DefaultLayerName;
            }

            return settings.LayerName;
        }

        /// <summary>
        /// Узнает видимость элементов указанного класса
        /// </summary>
        /// <param name="ifcClassName">Имя класса ИФС</param>
        /// <returns>bool</returns>
        public bool GetIsVisible(string ifcClassName)
        {
            EnsureSettingsLoaded();

            IfcClassSettings settings = null;
            if (!_settings.TryGetValue(ifcClassName, out settings))
            {
                return DefaultVisibility;
            }

            return settings.IsVisible;
        }
        
        private void EnsureSettingsLoaded()
        {
            if (_isLoaded)
            {
                return;
            }

            // _isLoaded is set even when loading failed, because LoadSettings catches its own
            // errors. A failed load is not retried, and the getters return defaults for whatever
            // was not loaded.
            LoadSettings();
            _isLoaded = true;
        }

        private void LoadSettings()
        {
            try
            {
                // Uses the same merge as the settings window, so an instance sees what Apply last
                // saved as of its first query.
                XmlDocument configDocument = MergeXmlSettings(GetDefaultXmlSettings(), GetCurrentXmlSettings());

                XmlNodeList list = configDocument.SelectNodes("root/IfcClass");
                if (list != null)
                {
                    foreach (XmlElement element in list)
                    {
                        string ifcClassName = element.GetAttribute("name");

                        if (!String.IsNullOrEmpty(ifcClassName))
                        {
                            // Layer is taken as it is, since the merge has already filled it. Only
                            // a case-insensitive "true" makes a class visible, so values such as
                            // "1" or "yes" mean hidden.
                            var settings = new IfcClassSettings
                            {
                                LayerName = element.GetAttribute("layer"),
                                Color = ParseColor(element.GetAttribute("color")),
                                IsVisible = String.Compare(element.GetAttribute("visible"), "true", ignoreCase: true) == 0
                            };

                            _settings[ifcClassName] = settings;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                McContext.DebugOutputMessage(ex);
            }
        }

        private bool _isLoaded;

        /// <summary>
        /// Holds the parsed values for one IFC class.
        /// </summary>
        private class IfcClassSettings
        {
            public string LayerName;
            public Color Color;
            public bool IsVisible;
        }
    }
}
