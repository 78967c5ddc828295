/*
 * Describes a project property whose name has the dotted form prefix.Category.Property, taking the
 * descriptor's category and display name from the second and third segments. Static helpers build
 * such names and test whether a name fits the form, so names from
 * CreateProjectNameForAnIfcProperty pass IsIfcPropertyName.
 */
using System;
using Pelvira.Architecture.Persistance;
using Pelvira.Architecture.Tools;

namespace Pelvira.Architecture.ComponentModel
{
    internal class ArchNodeIfcPropertyDescriptor : ArchNodePropertyDescriptor
    {
        public ArchNodeIfcPropertyDescriptor(INodeStorage ownerNodeStorage, string propertyName, Type propertyType) : base(ownerNodeStorage, propertyName, propertyType)
        {
            // A name that fails the check is reported through ErrorManager, and construction still
            // goes on.
            if (!IsIfcPropertyName(propertyName))
            {
                ErrorManager.OutputMessage(String.Format("ArchProject IfcProperty name is in wrong format. Expected: '{0}'. Actual: '{1}'", "IFC.CategoryName.PropertyName", propertyName));
            }

            // Example: "Ifc.Walls.Height" splits into "Ifc", "Walls" and "Height", giving category
            // "Walls" and display name "Height"; any further segments are ignored.
            var splitNames = propertyName.Split('.');

            SetCategory(splitNames[1]);
            SetDisplayName(splitNames[2]);

            _ifcName = propertyName;
        }

        private readonly string _ifcName;

        public override string Name => _ifcName;

        protected override dynamic GetValueCore(object component)
        {
            return OwnerNodeStorage.GetPrjProperty(base.Name);
        }

        protected override void SetValueCore(object component, dynamic value)
        {
            OwnerNodeStorage.SetPrjProperty(base.Name, value);
        }

        internal const string IfcPropertyNamePrefix = "Ifc";
        /// <summary>
        /// True only for a non-null name with at least three dot-separated segments whose first one
        /// matches the prefix ignoring case, so "IFC.A.B" passes and "Ifc.A" does not.
        /// </summary>
        public static bool IsIfcPropertyName(string propertyName)
        {
            if (propertyName != null)
            {
                var splitPropertyName = propertyName.Split('.');
                if (splitPropertyName.Length >= 3 && String.Equals(splitPropertyName[0],
                    IfcPropertyNamePrefix, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        public static string CreateProjectNameForAnIfcProperty(string ifcPropertySetName, string ifcPropertyName)
        {
            return string.Format("{0}.{1}.{2}", IfcPropertyNamePrefix, ifcPropertySetName, ifcPropertyName);
        }

        /// <summary>
        /// An index of -1 means no suffix; otherwise the one-based index is appended, so ("Set", 0)
        /// gives "Set1" and ("Set", -1) gives "Set".
        /// </summary>
        public static string CreateIfcPropertySetName(string ifcPropertySetName, int ifcPropertySetIndex)
        {
            if (ifcPropertySetIndex != -1)
            {
                ifcPropertySetName += (ifcPropertySetIndex + 1);
            }
            return ifcPropertySetName;
        }
    }
}
