/*
 * A combo box entry for a KmMetaObject position. Its display text combines the part position with
 * the section symbol, designation, standard and material of the section type named in the object's
 * prtdtid property, and it also records the object type ID. Both values are cached in fields,
 * raise change notifications only when the text differs, and report whether they changed. The
 * object type is read once, in the constructor.
 */
using System.Linq.Expressions;
using System.Text;
using Renlelia.Types.Generics;
using Pelvira.Objects;

namespace McKM.UI.ViewModels
{
    public class KmObjInstPositionComboboxItemViewModel : PositionComboboxItemViewModel
    {
        private string m_DisplayName = string.Empty;
        private string m_ObjectType = string.Empty;

        public KmObjInstPositionComboboxItemViewModel(IKmGenericMetaObj metaObject)
            : base(metaObject)
        {
            Update_ObjectType();
        }

        public override string DisplayName { get { return m_DisplayName; } }

        public string ObjectType { get { return m_ObjectType; } }

        /// <summary>
        /// Builds the text in a fixed order, starting with the position. Only when prtdtid holds a
        /// non-empty string that parses to a section type does it add ": ", the section symbol, and
        /// each of designation, standard and material that is non-empty, each after a space.
        /// Example: position 5, designation D, no standard and material M give "5: ", then the
        /// symbol, " D" and " M".
        /// </summary>
        protected override bool Update_DisplayName()
        {
            KmMetaObject metaObj = this.GenericMetaObject as KmMetaObject;
            if (metaObj == null)
                return false;

            StringBuilder name = new StringBuilder();

            name.Append(metaObj.PartPosition);

            Pelvira.McDynamicProperty prop = metaObj.GetProperty("prtdtid");
            if (prop != null)
            {
                string spec = prop.GetValue() as string;
                if (!string.IsNullOrEmpty(spec))
                {
                    McParametricObject dimType = null;
                    if (KmProject.DimTypeID_Parse(spec, out dimType, 0, false))
                    {
                        if (dimType != null)
                        {
                            name.Append(": ");

                            KmObject.KmCompositeSectionType spType = KmObjectInstance.GetSchematicProfileTypeFromStd(dimType);
                            char spSymbol = KmObjectWithSectionType_EditDialogViewModel.GetSymbolByCompositeSectionType(spType);
                            name.Append(spSymbol);

                            string des = McParametricObjectHelper.GetDesignation(dimType);
                            if (!string.IsNullOrEmpty(des))
                            {
                                name.Append(" ");
                                name.Append(des);
                            }

                            string std = McParametricObjectHelper.GetStandard(dimType);
                            if (!string.IsNullOrEmpty(std))
                            {
                                name.Append(" ");
                                name.Append(std);
                            }

                            // Material is taken from the meta object, yet it appears only when a
                            // section type was found.
                            string material = metaObj.PartMaterial;
                            if (!string.IsNullOrEmpty(material))
                            {
                                name.Append(" ");
                                name.Append(material);
                            }
                        }
                    }
                }
            }

            string new_displayName = name.ToString();
            // m_DisplayName starts empty, so any first non-empty text counts as a change.
            if (string.Compare(new_displayName, m_DisplayName) != 0)
            {
                m_DisplayName = new_displayName;
                NotifyPropertyChanged<string>(() => DisplayName);
                return true;
            }
            return false;
        }

        /// <summary>
        /// This is called only from the constructor here, so a later change of the object type is
        /// not picked up.
        /// </summary>
        private bool Update_ObjectType()
        {
            KmMetaObject metaObj = this.GenericMetaObject as KmMetaObject;
            if (metaObj == null)
                return false;

            string val = metaObj.ObjectTypeID;

            if (string.Compare(val, m_ObjectType) != 0)
            {
                m_ObjectType = val;
                NotifyPropertyChanged<string>(() => ObjectType);
                return true;
            }

            return false;
        }
    }
}
