/*
 * Exposes one named value of an assembly occurrence as a dynamic property. The value is cached
 * locally and written through the owning occurrence. That occurrence updates the cache by
 * reference when a write is accepted. Visibility and read-only state come from integer overrides
 * that callers set. Each override forces the result when it is positive or negative. At zero the
 * property falls back to the owner, the optional external property or fixed defaults. A list of
 * standard values and extended attribute flags can also be attached by the caller.
 */
using Pelvira;
using Pelvira.Units;
using System;
using System.Collections;
using System.ComponentModel;

namespace McKM
{
    public class AsmOccPropertyImpl : McDynamicProperty
    {
        protected string m_SystemName;
        protected string m_DisplayName;
        protected string m_CategoryName;
        protected object m_Value;

        protected KmAsmOccInst m_AsmInst = null;

        ICollection m_SValuesList = null;
        ExAttributesProperties m_exAttr;
        StandardValueTypeEnum m_ValType = StandardValueTypeEnum.Exclusive;

        /// <summary>
        /// Tri-state overrides: a positive value forces true, a negative value forces false, and
        /// zero means the getter decides.
        /// </summary>
        int m_iBrowsable = 0;
        int m_iRO = 0;

        int m_IdSubObj = -1; // если объект или под.объект = -1, то свойство общекурсовое, с отличием видности по RO
        McProperty? m_ExtProp = null;

        public AsmOccPropertyImpl(KmAsmOccInst owner, string CategoryName, string SystemName, string DisplayName, object Value)
        {
            m_SystemName = SystemName;
            m_DisplayName = DisplayName;
            m_Value = Value;
            m_CategoryName = CategoryName;
            m_AsmInst = owner;
        }

        /// <summary>
        /// Returns the cached value, which changes only when the owner accepts a write in SetValue.
        /// </summary>
        public override object GetValue()
        {
            return m_Value;
        }

        public override ICollection? GetStandardValues()
        {
            if (m_SValuesList != null)
            {
                return m_SValuesList;
            }
            return null;
        }

        public void SetValues(ICollection? vals)
        {
            m_SValuesList = vals;
        }

        /// <summary>
        /// Returns false when there is no owner. Otherwise the owner decides whether to accept the
        /// value and may update m_Value through the ref argument.
        /// </summary>
        public override bool SetValue(object val)
        {
            if (m_AsmInst == null)
            {
                return false;
            }
            return m_AsmInst.SetPropertyValue(m_SystemName, val, ref m_Value);
        }

        object? Object
        {
            get
            {
                if (m_AsmInst != null)
                {
                    return m_AsmInst;
                }
                return null;
            }
        }

        public void SetStdValType(StandardValueTypeEnum stdValType)
        {
            m_ValType = stdValType;
        }

        /// <summary>
        /// Any type set through SetStdValType other than Exclusive is returned as it is; in every
        /// other case the result is Exclusive, whether a standard values list is attached or not.
        /// </summary>
        public override StandardValueTypeEnum GetStandardValueType()
        {
            if (m_ValType != StandardValueTypeEnum.Exclusive)
                return m_ValType;

            if (m_SValuesList != null)
            {
                return StandardValueTypeEnum.Exclusive;
            }

            return StandardValueTypeEnum.Exclusive;
        }

        /// <summary>
        /// With no override and an owner present, the property is visible only while m_IdSubObj is
        /// negative; in this class that field is set only at its declaration, to -1.
        /// </summary>
        public override bool IsBrowsable
        {
            get
            {
                if (m_iBrowsable < 0)
                    return false;
                if (m_iBrowsable > 0)
                    return true;

                if (Object != null)
                {
                    return m_IdSubObj < 0;
                }
                else if (m_ExtProp != null)
                {
                    return m_ExtProp.IsBrowsable;
                }
                return false;
            }
        }

        /// <summary>
        /// Without a licence the property is always read-only, whatever the override says. With no
        /// override and no external property, both branches give read-only.
        /// </summary>
        public override bool IsReadOnly
        {
            get
            {
                if (!KmMain.IsKmLicensed())
                    return true;

                if (m_iRO > 0)
                    return true;
                if (m_iRO < 0)
                    return false;

                if (m_ExtProp == null)
                {
                    if (m_IdSubObj < 0)
                    {    // объект
                        return true; // если m_ExtProp не назначено
                    }
                    else
                    {   // подчиненный объект
                        return true; // если m_ExtProp не назначено
                    }
                }
                else
                {
                    return m_ExtProp.IsReadOnly;
                }
            }
        }

        public void SetBrowsable(int iBrowsable)
        {
            m_iBrowsable = iBrowsable;
        }

        public void SetReadOnly(int iRO)
        {
            m_iRO = iRO;
        }

        public void SetExAttributes(ExAttributesProperties exAttr)
        {
            m_exAttr = exAttr;
        }

        /// <summary>
        /// Combines the two getters above, so a forced-browsable property with no licence also gets
        /// the ReadOnly flag.
        /// </summary>
        public override ExAttributesProperties ExtendedAtributes
        {
            get
            {
                // Visible read-only properties get DisableEditing added to their attributes.
                if (IsBrowsable && IsReadOnly)
                    return m_exAttr | ExAttributesProperties.ReadOnly;
                else
                    return m_exAttr;
            }
        }

        public override string Name { get { return m_SystemName; } }
        public override MeasureCategory UnitCategory { get { return MeasureCategory.Undefined; } } // строка 
        public override Pelvira.Units.Name UnitName { get { return 0; } }
        public override string Description { get { return string.Empty; } }
        public override string DisplayName { get { return m_DisplayName; } }
        public override string Category { get { return m_CategoryName; } }
        public override TypeConverter? Converter { get { return null; } }
        public override IMcDynamicPropertyEditor? GetEditor() { return null; }
        /// <summary>
        /// The type comes from the cached value at run time, so it needs m_Value to be non-null.
        /// </summary>
        public override Type PropertyType { get { return m_Value.GetType(); } }

    }
}
