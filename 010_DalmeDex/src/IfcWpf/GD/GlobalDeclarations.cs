using Pelvira.BimAccess;

namespace DalmeDex.IfcWpf.GD
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    using Pelvira;
    using Pelvira.AplicationServices;
    using Pelvira.Wpf.Extensions;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Глобальные объявления для работы с ИФС моделью
    /// </summary>
    public static class GdGlobals
    {
        /// <summary>
        /// Свойства по которым идет разбор
        /// </summary>
        public enum RegularGroupingTypes
        {
            /// <summary>
            /// 1 Ifc проект
            /// </summary>
            IfcProject = 1,

            /// <summary>
            /// 2 Площадка
            /// </summary>
            IfcSite = 2,

            /// <summary>
            /// 3 здание
            /// </summary>
            IfcBuilding = 3,

            /// <summary>
            /// 4 этаж
            /// </summary>
            IfcBuildingStorey = 4,

            /// <summary>
            /// 5 тип элемента
            /// </summary>
            IfcType = 5,

            /// <summary>
            /// 6 имя элемента
            /// </summary>
            IfcName = 6,

            /// <summary>
            /// 7 имя слоя элемента
            /// </summary>
            IfcLayer = 7,

            /// <summary>
            /// 8 имя группы материала
            /// </summary>
            IfcMaterial = 8,

            /// <summary>
            /// 9 пусто
            /// </summary>
            Empty = 9,

            /// <summary>
            /// 10 длинное название
            /// </summary>
            LongName = 10,

            /// <summary>
            /// 11 Id
            /// </summary>
            IfcId = 11,

            /// <summary>
            /// 12 глобальный Id
            /// </summary>
            GlobalId = 12,

            /// <summary>
            /// 13 пространство
            /// </summary>
            IfcSpace = 13,

            /// <summary>
            /// 14 ограничение пространства
            /// </summary>
            IfcSpaceBoundary = 14,

            /// <summary>
            /// 15 проем
            /// </summary>
            IfcOpeningElement = 15,
        };

        public const string m_PROPERTY_TYPE = "ifctype";
        public const string m_PROPERTY_NAME = "name";
        public const string m_PROPERTY_LONG_NAME = "longname";
        public const string m_PROPERTY_LAYER = "layername";
        public const string m_PROPERTY_MATERIAL = "materialsname";
        public const string m_PROPERTY_IFC_ID = "ifcid";
        public const string m_PROPERTY_GLOBAL_ID = "globalid";

        /// <summary>
        /// Keys are lower-case IFC class names; the dictionary uses ordinal, case-sensitive lookup.
        /// </summary>
        private static Dictionary<string, IfcCommonType> m_ifcCommonTypes = new Dictionary<string, IfcCommonType>
        {
            {"ifcproject", IfcCommonType.IfcProject},
            {"ifcsite", IfcCommonType.IfcSite},
            {"ifcbuilding", IfcCommonType.IfcBuilding},
            {"ifcbuildingstorey", IfcCommonType.IfcStorey},
            {"ifcroof", IfcCommonType.IfcRoof},
            {"ifcspace", IfcCommonType.IfcSpace},
            {"ifcstair", IfcCommonType.IfcStair},
            {"ifcwall", IfcCommonType.IfcWall},
            {"ifcslab", IfcCommonType.IfcSlab},
            {"ifccolumn", IfcCommonType.IfcColumn},
            {"ifcdoor", IfcCommonType.IfcDoor},
            {"ifcwindow", IfcCommonType.IfcWindow},
        };

        public static Dictionary<string, IfcCommonType> IfcCommonTypes
        {
            get
            {
                return m_ifcCommonTypes;
            }
        }

        /// <summary>
        /// Словарь, связывающий названия IFC классов с индексами их значений в GroupingTypes.
        /// </summary>
        private static Dictionary<string, int> m_regularGroupingTypeIndices = new Dictionary<string, int>
        {
            {Pelvira.BimAccess.IfcCommonTypeName.IfcProject, (int)RegularGroupingTypes.IfcProject},
            {Pelvira.BimAccess.IfcCommonTypeName.IfcSite, (int)RegularGroupingTypes.IfcSite},
            {Pelvira.BimAccess.IfcCommonTypeName.IfcBuilding, (int)RegularGroupingTypes.IfcBuilding},
            {Pelvira.BimAccess.IfcCommonTypeName.IfcStorey, (int)RegularGroupingTypes.IfcBuildingStorey},
            {GdGlobals.m_PROPERTY_TYPE, (int)RegularGroupingTypes.IfcType},
            {GdGlobals.m_PROPERTY_NAME, (int)RegularGroupingTypes.IfcName},
            {GdGlobals.m_PROPERTY_LAYER, (int)RegularGroupingTypes.IfcLayer},
            {GdGlobals.m_PROPERTY_MATERIAL, (int)RegularGroupingTypes.IfcMaterial},
            {GdGlobals.m_PROPERTY_LONG_NAME, (int)RegularGroupingTypes.LongName},
            {GdGlobals.m_PROPERTY_IFC_ID, (int)RegularGroupingTypes.IfcId},
            {GdGlobals.m_PROPERTY_GLOBAL_ID, (int)RegularGroupingTypes.GlobalId},
            {Pelvira.BimAccess.IfcCommonTypeName.IfcSpace, (int)RegularGroupingTypes.IfcSpace},
            {Pelvira.BimAccess.IfcCommonTypeName.IfcSpaceBoundary, (int)RegularGroupingTypes.IfcSpaceBoundary},
            {Pelvira.BimAccess.IfcCommonTypeName.IfcOpeningElement, (int)RegularGroupingTypes.IfcOpeningElement}
        };

        public static Dictionary<string, int> RegularGroupingTypeIndices
        {
            get
            {
                return m_regularGroupingTypeIndices;
            }
        }

        /// <summary>
        /// These four types form the spatial hierarchy and are not offered for combining.
        /// </summary>
        private static Dictionary<int, string> m_nonGroupingTypes = new Dictionary<int, string>
        {
            {(int)RegularGroupingTypes.IfcProject, Pelvira.BimAccess.IfcCommonTypeName.IfcProject},
            {(int)RegularGroupingTypes.IfcSite, Pelvira.BimAccess.IfcCommonTypeName.IfcSite},
            {(int)RegularGroupingTypes.IfcBuilding, Pelvira.BimAccess.IfcCommonTypeName.IfcBuilding},
            {(int)RegularGroupingTypes.IfcBuildingStorey, Pelvira.BimAccess.IfcCommonTypeName.IfcStorey},
        };

        /// <summary>
        /// Словарь значений для элементов комбо-бокса не участвующих в объединении
        /// </summary>
        public static Dictionary<int, string> NonGroupingTypes
        {
            get
            {
                return m_nonGroupingTypes;
            }
        }

        /// <summary>
        /// Словарь, связывающий индекс в GroupingTypes (он же ключ словаря) 
        /// с именем значения и его свойствами.
        /// </summary>
        public static Dictionary<int, GroupingElement> RegularGroupingTypesDictionary
        {
            get
            {
                return m_regularGroupingTypesDictionary;
            }
        }

        /// <summary>
        /// Словарь, связывающий индекс в GroupingTypes (он же ключ словаря) 
        /// с именем значения и его свойствами.
        /// </summary>
        public static Dictionary<int, GroupingElement> m_regularGroupingTypesDictionary = new Dictionary<int, GroupingElement>()
        {
            { (int)RegularGroupingTypes.IfcProject, new GroupingElement("IfcProject", GdGlobals.m_PROPERTY_TYPE, IfcCommonTypeName.IfcProject) },
            { (int)RegularGroupingTypes.IfcSite, new GroupingElement("IfcSite", GdGlobals.m_PROPERTY_TYPE, IfcCommonTypeName.IfcSite) },
            { (int)RegularGroupingTypes.IfcBuilding, new GroupingElement("IfcBuilding", GdGlobals.m_PROPERTY_TYPE, IfcCommonTypeName.IfcBuilding) },
            { (int)RegularGroupingTypes.IfcBuildingStorey, new GroupingElement("IfcBuildingStorey", GdGlobals.m_PROPERTY_TYPE, IfcCommonTypeName.IfcStorey) },
            { (int)RegularGroupingTypes.IfcType, new GroupingElement("IfcType", GdGlobals.m_PROPERTY_TYPE) },
            { (int)RegularGroupingTypes.IfcName, new GroupingElement("IfcName", GdGlobals.m_PROPERTY_NAME) },
            { (int)RegularGroupingTypes.IfcLayer, new GroupingElement("IfcLayer", GdGlobals.m_PROPERTY_LAYER) },
            { (int)RegularGroupingTypes.IfcMaterial, new GroupingElement("IfcMaterial", GdGlobals.m_PROPERTY_MATERIAL) },
            { (int)RegularGroupingTypes.Empty, new GroupingElement("--") },
        };
    }

    /// <summary>
    /// Класс диалога пользовательского объединения
    /// </summary>
    public partial class GroupingDialog : Pelvira.Wpf.McWindow
    {
        // Окно ИФС дерева
        IfcWpfWindow m_ifcWindow;

        // Представление документа ИФС
        IfcDocRep m_aDocRep;

        // Комбо бокс в диалоге объединения
        ComboBox m_groupingTypeComboBox;

        /// <summary>
        /// Значения для комбо бокса
        /// </summary>
        public Dictionary<int, GroupingElement> ComboBoxItems
        {
            get
            {
                return GdGlobals.RegularGroupingTypesDictionary;
            }
        }

        /// <summary>
        /// Коллекция комбо боксов, представленных в диалоге
        /// </summary>
        public List<ComboBox> ComboBoxes
        {
            get
            {
                return m_comboBoxes;
            }
        }

        /// <summary>
        /// Коллекция комбо боксов
        /// </summary>
        private List<ComboBox> m_comboBoxes = new List<ComboBox>();

        /// <summary>
        /// Метод конструктора
        /// </summary>
        /// <param name="ifcWindow">Соответствующее окно ИФС дерева</param>
        /// <param name="aDocRep">Представление отображаемого ИФС документа</param>
        /// <param name="groupingTypeComboBox">Комбо бокс в диалоге объединения</param>
        public GroupingDialog(IfcWpfWindow ifcWindow, IfcDocRep aDocRep, System.Windows.Controls.ComboBox groupingTypeComboBox)
        {
            // With no document the dialog is left uninitialised and ApplyGrouping does nothing.
            if (aDocRep == null)
            {
                return;
            }

            this.InitializeComponent();

            this.SetWin32Owner(McContext.MainWindowHandle);
            
            m_ifcWindow = ifcWindow;

            m_aDocRep = aDocRep;
            this.checkBoxShowFolders.IsChecked = m_aDocRep.IsShowFolders;

            m_groupingTypeComboBox = groupingTypeComboBox;

            int n = m_aDocRep.GroupingPattern.Count;
            for (int i = 0; i < GdGlobals.RegularGroupingTypesDictionary.Count; i++)
            {
                ComboBox comboBox = new ComboBox();
                m_comboBoxes.Add(comboBox);

                // Items come from aDocRep.GroupingTypes while the sentinel index comes from
                // RegularGroupingTypesDictionary, so both have to keep the same order and length.
                comboBox.ItemsSource = aDocRep.GroupingTypes;

                if (i < n)
                {
                    // Levels beyond the saved pattern start on the last item, which means no
                    // level.
                    comboBox.SelectedItem = m_aDocRep.GroupingPattern[i];
                }
                else
                {
                    comboBox.SelectedIndex = GdGlobals.RegularGroupingTypesDictionary.Count - 1;
                }
            }
        }

        /// <summary>
        /// Создает пользовательский вариант объединения
        /// </summary>
        /// <returns>Пользовательский вариант объединения</returns>
        private List<KeyValuePair<int, GroupingElement>> CreateUserGroupingPattern()
        {
            var pattern = new List<KeyValuePair<int, GroupingElement>>();

            // The list view is bound to ComboBoxes, so its items are the combo boxes themselves,
            // in level order.
            foreach (Control item in this.listView.Items)
            {
                if (item is ComboBox)
                {
                    var comboBox = (ComboBox)item;

                    // Unselected boxes and the last entry are skipped, so the pattern holds only
                    // real levels and gaps between them close up.
                    if (comboBox.SelectedIndex != -1 && comboBox.SelectedIndex != ComboBoxItems.Count - 1)
                    {
                        // A cast that assumes GroupingTypes holds KeyValuePair<int,
                        // GroupingElement> items.
                        pattern.Add((KeyValuePair<int, GroupingElement>)comboBox.SelectedItem);
                    }
                }
            }

            return pattern;
        }

        /// <summary>
        /// Применение объединения
        /// </summary>
        private void ApplyGrouping()
        {
            if (m_aDocRep != null && m_ifcWindow != null && m_ifcWindow.treeView != null)
            {
                bool needToRefresh = false;

                var userPattern = CreateUserGroupingPattern();

                // Если введенный вариант объединения отличается от текущего
                if (!userPattern.SequenceEqual(m_aDocRep.GroupingPattern))
                {
                    // A change is applied when both patterns are empty, the new one is not empty,
                    // or the new one differs from the stored user pattern.
                    if (!userPattern.Any() && !m_aDocRep.UserGroupingPattern.Any() ||
                        userPattern.Any() || !userPattern.SequenceEqual(m_aDocRep.UserGroupingPattern))
                    {
                        // The stored expanded item belongs to the old tree layout and would be
                        // invalid after regrouping.
                        m_aDocRep.LastExpandedTreeViewItem = null;
                        m_aDocRep.GroupingPattern.Clear();
                        m_aDocRep.UserGroupingPattern.Clear();
                        foreach (KeyValuePair<int, GroupingElement> item in userPattern)
                        {
                            m_aDocRep.GroupingPattern.Add(item);
                            m_aDocRep.UserGroupingPattern.Add(item);
                        }
                        if (m_groupingTypeComboBox != null)
                        {
                            // Switches the main grouping combo box to entry 4, apparently the
                            // user-grouping choice; that meaning depends on the order of items in
                            // that box.
                            m_groupingTypeComboBox.SelectedIndex = 4;
                        }
                        needToRefresh = true;
                    }
                }

                if (m_aDocRep.IsShowFolders != this.checkBoxShowFolders.IsChecked.Value)
                {
                    m_aDocRep.IsShowFolders = this.checkBoxShowFolders.IsChecked.Value;
                    needToRefresh = true;
                }

                if (needToRefresh)
                {
                    // The tree is rebuilt only once, even when both the grouping and the folder
                    // setting change.
                    m_ifcWindow.treeView.Reset();
                    m_ifcWindow.ShowIfcInTreeView(null);
                }
            }
        }

        /// <summary>
        /// Обработчик события кнопки OK
        /// </summary>
        /// <param name="sender">Источник события</param>
        /// <param name="e">Аргументы</param>
        private void buttonOk_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

            ApplyGrouping();
            this.Close();

            // The wait cursor is restored only after the dialog closes; an exception in
            // ApplyGrouping leaves it set.
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
        }

        /// <summary>
        /// Обработчик события нажатия кнопки
        /// </summary>
        /// <param name="sender">Источник события</param>
        /// <param name="e">Аргументы</param>
        private void McWindow_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Enter:
                    // Enter applies the grouping like OK, but without the wait cursor.
                    this.ApplyGrouping();
                    this.Close();
                    break;

                case Key.Escape:
                    this.Close();
                    break;
            }
        }
    }

    /// <summary>
    /// Класс, представляющий свойства value для элемента объединения
    /// </summary>
    public class GroupingElement
    {
        private string m_showingName;
        private string m_propertyName;
        private string m_propertyValue;

        /// <summary>
        /// Название, показываемое в соответствующем комобо боксе объединения
        /// </summary>
        public string ShowingName
        {
            get
            {
                return m_showingName;
            }
        }

        /// <summary>
        /// Имя свойства, которое будет участвовать в объединении
        /// </summary>
        public string PropertyName
        {
            get
            {
                return m_propertyName;
            }
        }

        /// <summary>
        /// Значение свойства
        /// </summary>
        public string PropertyValue
        {
            get
            {
                return m_propertyValue;
            }
        }

        /// <summary>
        /// Метод конструктора
        /// </summary>
        public GroupingElement(string name, string propertyName = null, string propertyValue = null)
        {
            m_showingName = name;
            m_propertyName = propertyName;
            m_propertyValue = propertyValue;
        }
    }
}
