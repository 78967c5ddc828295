using System;
using System.Collections.Generic;
using NetC3D;
using Pelvira.Bim;

namespace McBimChecking.C3DNetWrapper
{
    /// <summary>
    /// Объект проверяемой модели: элемент Ifc, его тело и общая полигональная сетка, его
    /// числовые и строковые атрибуты
    /// </summary>
    public class ModelItem
    {
        /// <summary>
        /// Each property becomes an attribute named "Category.Name" ("BaseQuantities.GrossArea, м²"),
        /// or its name alone where it has no category; numbers are numeric attributes, any other
        /// value a string one.
        /// </summary>
        public ModelItem(IfcItem ifcItem, MbSolid solid)
        {
            IfcItem = ifcItem;
            Solid = solid;
            Mesh = Methods.CreateMergedMbMeshByIfcMeshes(ifcItem.Meshes);
            foreach (IfcProperty property in ifcItem.Properties)
            {
                if (property.Value == null)
                {
                    continue;
                }
                if (property.Name == IfcItem.IfcPropId)
                {
                    IfcId = Convert.ToInt32(property.Value);
                }
                else if (property.Name == IfcItem.IfcGlobalId)
                {
                    IfcGlobalId = property.Value.ToString();
                }
                else if (property.Name == IfcItem.IfcPropType)
                {
                    IfcType = property.Value.ToString();
                }
                string name = string.IsNullOrEmpty(property.Category) ? property.Name : property.Category + "." + property.Name;
                TypeCode code = Convert.GetTypeCode(property.Value);
                if (code >= TypeCode.SByte && code <= TypeCode.Decimal)
                {
                    AttributesNumeric[name] = Convert.ToDouble(property.Value);
                }
                else
                {
                    AttributesString[name] = Convert.ToString(property.Value, System.Globalization.CultureInfo.InvariantCulture);
                }
            }
        }

        public IfcItem IfcItem { get; }

        public MbSolid Solid { get; }

        public MbMesh Mesh { get; }

        /// <summary>
        /// Номер объекта в файле IFC (IfcId), по которому его называют правила
        /// </summary>
        public int IfcId { get; }

        public string IfcGlobalId { get; }

        public string IfcType { get; }

        public Dictionary<string, double> AttributesNumeric { get; } = new Dictionary<string, double>();

        public Dictionary<string, string> AttributesString { get; } = new Dictionary<string, string>();
    }
}
