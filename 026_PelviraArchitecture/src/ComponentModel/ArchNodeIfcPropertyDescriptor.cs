/*
 * Describes a project property stored under a name of the form "Ifc.Set.Property": category and
 * display name come from the second and third dot-separated segments, while the value is read and
 * written through the node storage under that full name. Name is overridden with the form from
 * McPropertyCommandProxy.getSafeName, so the grid key can differ from the storage key, which
 * GetValueCore and SetValueCore reach through base.Name. Static helpers test and build such names.
 */
using System;
using Pelvira.Architecture.Persistance;
using Pelvira.Architecture.Tools;

namespace Pelvira.Architecture.ComponentModel
{
    class ArchNodeIfcPropertyDescriptor : ArchNodePropertyDescriptor
    {
        internal const string IfcPropertyNamePrefix = "Ifc";
        private readonly string _ifcName;

        public ArchNodeIfcPropertyDescriptor(INodeStorage ownerNodeStorage, string propertyName, Type propertyType)
            : base(ownerNodeStorage, propertyName, propertyType)
        {
            // A malformed name is only reported, and the constructor goes on to index segments 1
            // and 2 directly.
            if (!IsIfcPropertyName(propertyName))
            {
                ErrorManager.OutputMessage(string.Format("ArchProject IfcProperty name is in wrong format. Expected: '{0}'. Actual: '{1}'", "IFC.CategoryName.PropertyName", propertyName), false);
            }

            // Segments past the third are ignored: "Ifc.Pset.Fire.Rating" gives category "Pset"
            // and display name "Fire".
            var seg = propertyName.Split(new[] { '.' });
            SetCategory(seg[1]);
            SetDisplayName(seg[2]);

            _ifcName = McPropertyCommandProxy.getSafeName(propertyName);
        }

        public override string Name
        {
            get { return _ifcName; }
        }

        #region Overrides of ArchNodePropertyDescriptor

        protected override object GetValueCore(object component, NodeStorageTransaction nodeStorage)
        {
            return OwnerNodeStorage.GetPrjProperty(base.Name);
        }

        protected override void SetValueCore(object component, object value, NodeStorageTransaction transaction)
        {
            OwnerNodeStorage.SetPrjProperty(base.Name, value);
        }

        #endregion

        /// <summary>
        /// True only for at least three dot-separated segments whose first equals "Ifc" ignoring
        /// case: "IFC.Common.IsExternal" is true, while "Ifc.Common" and null are false.
        /// </summary>
        public static bool IsIfcPropertyName(string propertyName)
        {
            if (propertyName != null)
            {
                var seg = propertyName.Split(new[] { '.' });
                if (seg.Length >= 3 && string.Equals(seg[0], IfcPropertyNamePrefix, StringComparison.OrdinalIgnoreCase))
                    return true;
            }            
            return false;
        }

        public static string CreateProjectNameForAnIfcProperty(string ifcPropertySetName, string ifcPropertyName)
        {
            return string.Format("{0}.{1}.{2}", IfcPropertyNamePrefix, ifcPropertySetName, ifcPropertyName);
        }

        /// <summary>
        /// An index of -1 leaves the name as is; any other index appends a 1-based number, so
        /// ("Pset", 0) gives "Pset1".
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
