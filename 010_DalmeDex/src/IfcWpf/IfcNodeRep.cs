/*
 * Wraps one IFC node for display in a tree. It keeps the node, its index, parent index, child
 * lists, visibility and check state, and a map from property index to value index. The owning
 * IfcDocRep supplies the readable text: its GroupingValues table turns each property/value index
 * pair into a string. The constructor uses that lookup to build the display name and to mark
 * unnamed nodes grey italic. Together with GroupingValuesIfcCommonTypes, it also picks the type
 * image. Most setters replace the stored value only when it differs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Pelvira.BimAccess;
using Pelvira.AplicationServices;

namespace DalmeDex.IfcWpf
{
    public class IfcNodeRep
    {
        #region Свойства

        McNetIfcNode m_node;
        /// <summary>
        /// Ссылка на IFC объект
        /// </summary>
        public McNetIfcNode Node { get { return m_node; } }

        int m_nodeIndex;
        /// <summary>
        /// Индекс IFC узла
        /// </summary>
        public int NodeIndex { get { return m_nodeIndex; } }

        bool m_isProjectNode;
        /// <summary>
        /// Является ли IFC объект проектом
        /// </summary>
        public bool IsProjectNode { get { return m_isProjectNode; } }

        /// <summary>
        /// Keys are property indexes, and values are indexes into the representative's
        /// GroupingValues for that property. The constructor reads index 5 as the IFC type, index
        /// 10 as the name attribute, and index 11 as the number shown after # for unnamed nodes.
        /// </summary>
        Dictionary<int, int> m_propertiesValues = new Dictionary<int, int>();
        /// <summary>
        /// Словарь пары индекс свойства - индекс значения свойство
        /// </summary>
        public Dictionary<int, int> PropertiesValues
        {
            get { return m_propertiesValues; }
            set
            {
                // SequenceEqual compares dictionary pairs in enumeration order, so equal content
                // enumerated in another order still counts as a change and replaces the reference.
                if (m_propertiesValues == null || !m_propertiesValues.SequenceEqual(value))
                {
                    m_propertiesValues = value;
                }
            }
        }

        CustomTypeDescriptor m_customTypeDescriptor;
        /// <summary>
        /// адаптер для отображения на тривью
        /// </summary>
        public CustomTypeDescriptor CustomTypeDescriptor { get { return m_customTypeDescriptor; } }

        IfcDocRep m_docRep;
        public IfcDocRep DocRep { get { return m_docRep; } }

        int m_ifcFileRepKey;
        public int IfcFileRepKey { get { return m_ifcFileRepKey; } }

        TviRepCommon m_tviRep;
        public TviRepCommon TviRep
        {
            get { return m_tviRep; }
            set
            {
                if (m_tviRep == null || !m_tviRep.Equals(value))
                {
                    m_tviRep = value;
                }
            }
        }



        string m_name;
        public string Name
        {
            get { return m_name; }
            set
            {
                if (m_name == null || m_name != value)
                {
                    m_name = value;
                }
            }
        }

        /// <summary>
        /// серый курсив - объект без имени
        /// </summary>
        bool m_isGreyItalic;
        public bool IsGreyItalic { get { return m_isGreyItalic; } }

        /// <summary>
        /// Изображение типа IFC объекта
        /// </summary>
        ImageSource m_imageSource;
        public ImageSource ImageSource { get { return m_imageSource; } }



        int m_parentIndex = -1;
        /// <summary>
        /// Индекс родительского IFC объекта
        /// </summary>
        public int ParentIndex
        {
            get { return m_parentIndex; }
            set
            {
                // -1, the initial value, is the lowest accepted index; values below it and the
                // current value are ignored without error.
                if (value >= -1 && m_parentIndex != value)
                {
                    m_parentIndex = value;
                }
            }
        }

        List<IfcNodeRep> m_childs = new List<IfcNodeRep>();
        /// <summary>
        /// Все дочерние IFC объекты
        /// </summary>
        public List<IfcNodeRep> Childs
        {
            get
            {
                return m_childs;
            }
            set
            {
                // Elements are compared by IfcNodeRep's default reference equality. A new list
                // holding the same node objects in the same order therefore leaves the old list
                // instance in place, and later edits to the passed list are not seen.
                if (!m_childs.SequenceEqual(value))
                {
                    m_childs = value;
                }
            }
        }

        List<IfcNodeRep> m_allChilds = new List<IfcNodeRep>();
        /// <summary>
        /// Все дочерние IFC объекты
        /// </summary>
        public List<IfcNodeRep> AllChilds
        {
            get
            {
                return m_allChilds;
            }
            set
            {
                if (!m_allChilds.SequenceEqual(value))
                {
                    m_allChilds = value;
                }
            }
        }

        /// <summary>
        /// видимость
        /// </summary>
        bool m_visibility;
        /// <summary>
        /// Unlike the other setters, this one assigns without comparing, and it does not touch
        /// CheckBoxState.
        /// </summary>
        public bool Visibility { get { return m_visibility; } set { m_visibility = value; } }

        bool? m_checkBoxState;
        public bool? CheckBoxState
        {
            get { return m_checkBoxState; }
            set
            {
                if (m_checkBoxState != value)
                {
                    m_checkBoxState = value;
                }
            }
        }

        /// <summary>
        /// признак удаленного узла
        /// </summary>
        bool m_erased;
        public bool Erased
        {
            get { return m_erased; }
            set
            {
                if (m_erased != value) m_erased = value;
            }
        }


        #endregion Свойства



        /// <summary>
        /// Конструктор узла-представителя IfcNode
        /// </summary>
        /// <param name="docRep">Ссылка на представителя документа</param>
        /// <param name="node">Узел IfcNode</param>
        /// <param name="customTypeDescriptor">Адаптер для отображения на тривью</param>
        /// <param name="propertiesValues">Пары Индекс свойства - индекс значения свойства</param>
        /// <param name="ifcFileRepKey">Ключ файла ифс.</param>
        /// <param name="visibility">Видимость</param>
        public IfcNodeRep(IfcDocRep docRep, McNetIfcNode node, int nodeIndex,
            Dictionary<int, int> propertiesValues, int ifcFileRepKey, bool visibility,
            CustomTypeDescriptor customTypeDescriptor)
        {
            m_docRep = docRep;
            m_node = node;
            m_nodeIndex = nodeIndex;
            m_propertiesValues = propertiesValues;
            m_ifcFileRepKey = ifcFileRepKey;
            m_visibility = visibility;
            // The check box starts equal to visibility but is nullable, so it can later hold a
            // third state independently of Visibility.
            m_checkBoxState = visibility;
            m_customTypeDescriptor = customTypeDescriptor;

            int projectIndex;
            // The project flag and type image are set only when property 5 exists; otherwise
            // IsProjectNode stays false and ImageSource stays null.
            if (m_propertiesValues.TryGetValue(5, out projectIndex))
            {
                // Value index 1 of property 5 marks the project node.
                m_isProjectNode = projectIndex == 1;
                if (m_docRep != null)
                {
                    int valueIndex = m_propertiesValues[5];
                    // The value index is mapped to an IfcCommonType to choose the image; an
                    // unmapped index falls back to the IfcDefault image below.
                    if (m_docRep.GroupingValuesIfcCommonTypes.ContainsKey(valueIndex))
                    {
                        IfcCommonType ifcCommonType = m_docRep.GroupingValuesIfcCommonTypes[valueIndex];
                        m_imageSource = Globals.IfcNodeImages[ifcCommonType];
                    }
                }
                if (m_imageSource == null)
                {
                    m_imageSource = Globals.IfcNodeImages[IfcCommonType.IfcDefault];
                }
            }

            // Проставляем имя
            string ifcNodeRepName = string.Empty;
            string ifcName = m_node.Name;
            string ifcNameAttr = GetIfcNodeRepPropertyValue(10);			    // "Арматура:190/200/8 - 4/100"
            string ifcType = GetIfcNodeRepPropertyValue(5);                 // "IfcReinforcingBar"
            string ifcNameAttrIfcPresentation = GetIfcNodeRepPropertyValue(11); // "24384"
            // Both the node name and the name attribute present gives "name - attribute"; if only
            // one is present, that one is used alone.
            if (!string.IsNullOrEmpty(ifcName) && !string.IsNullOrEmpty(ifcNameAttr))
            {
                ifcNodeRepName = string.Format("{0} - {1}", ifcName, ifcNameAttr);                  // Обозначение - Имя: Арматура:190/200/8 - 4/100
            }
            else if (!string.IsNullOrEmpty(ifcName) && string.IsNullOrEmpty(ifcNameAttr))
            {
                ifcNodeRepName = ifcName;                                                           // Обозначение: Арматура:190/200/8 - 4/100
            }
            else if (string.IsNullOrEmpty(ifcName) && !string.IsNullOrEmpty(ifcNameAttr))
            {
                ifcNodeRepName = ifcNameAttr;                                                       // Имя: Арматура:190/200/8 - 4/100
            }
            else if (string.IsNullOrEmpty(ifcName) && string.IsNullOrEmpty(ifcNameAttr))
            {
                // With neither name available, the type and the number from property 11 are used
                // instead. For example, IfcReinforcingBar with 24384 gives "IfcReinforcingBar
                // (#24384)", and only the number gives "#24384".
                if (!string.IsNullOrEmpty(ifcType) && !string.IsNullOrEmpty(ifcNameAttrIfcPresentation))
                {
                    ifcNodeRepName = string.Format("{0} (#{1})", ifcType, ifcNameAttrIfcPresentation);	// IfcReinforcingBar (#24384)
                }
                else if (!string.IsNullOrEmpty(ifcType) && string.IsNullOrEmpty(ifcNameAttrIfcPresentation))
                {
                    ifcNodeRepName = ifcType;                                                       // IfcReinforcingBar
                }
                else if (string.IsNullOrEmpty(ifcType) && !string.IsNullOrEmpty(ifcNameAttrIfcPresentation))
                {
                    ifcNodeRepName = string.Format("#{0}", ifcNameAttrIfcPresentation);            // #24384
                }
                // Grey italic marks every node whose text did not come from a name. This includes
                // the case where all four strings are empty and the name stays empty.
                m_isGreyItalic = true;
            }
            m_name = ifcNodeRepName;
        }

        /// <summary>
        /// Рекомендуемое ТЗ для BCF значение для конкретного свойства
        /// </summary>
        /// <param name="propertyIndex">Индекс свойства</param>
        /// <returns>Рекомендуемое ТЗ значение</returns>
        public string GetIfcNodeRepPropertyValue(int propertyIndex)
        {
            // This is a two-step lookup: the node's map gives the value index for the property,
            // then GroupingValues[propertyIndex][valueIndex] gives the text. For example, property
            // 5 with value index 3 returns GroupingValues[5][3]. An empty string comes back when
            // there is no representative or either level is missing, and the constructor treats
            // that as absent.
            string propertyIndexString = string.Empty;
            if (m_docRep != null && PropertiesValues.ContainsKey(propertyIndex))
            {
                int valueIndex = PropertiesValues[propertyIndex];
                if (m_docRep.GroupingValues.ContainsKey(propertyIndex) && m_docRep.GroupingValues[propertyIndex].ContainsKey(valueIndex))
                {
                    propertyIndexString = m_docRep.GroupingValues[propertyIndex][valueIndex];
                }
            }
            return propertyIndexString;
        }
    }
}
