/*
 * Exposes one named value of a pile instance or a meta pile as a dynamic property, holding the
 * current value and forwarding edits to the owner. Each constructor sets exactly one owner, and
 * SetValue passes the cached value by ref so the owner can update it. Visibility and read-only
 * state use tri-state integers set by callers, with computed defaults behind them. A list of
 * standard values can be attached to make the property a choice list.
 */
using Pelvira;
using Pelvira.Units;
using System;
using System.Collections;
using System.ComponentModel;

namespace McKM
{
    public class PilePropertyImpl : McDynamicProperty
    {
        /// <summary>
        /// None means no explicit type is set, so GetStandardValueType infers one from
        /// m_SValuesList.
        /// </summary>
        StandardValueTypeEnum m_ValType = StandardValueTypeEnum.None;
        protected string m_SystemName;
        protected string m_DisplayName;
        protected string m_CategoryName;
        protected object m_Value;

        protected KmPileInst m_PileInst;
        protected KmMetaPile m_MetaPile;
        private ICollection m_SValuesList;
        private ExAttributesProperties m_exAttr;

        /// <summary>
        /// Tri-state flags: a positive value forces true, a negative value forces false, and zero,
        /// the default, leaves the decision to the getter's fallbacks.
        /// </summary>
        private int m_iBrowsable;
        private int m_iRO;
        /// <summary>
        /// Starts at -1. When an owner is set, IsBrowsable is true only while this stays negative.
        /// </summary>
        int m_IdSubObj = -1;
        McProperty m_ExtProp;

        public PilePropertyImpl(KmPileInst owner, string CategoryName, string SystemName, string DisplayName, object Value)
        {
            m_SystemName = SystemName;
            m_DisplayName = DisplayName;
            m_Value = Value;
            m_CategoryName = CategoryName;
            m_PileInst = owner;
        }
        public PilePropertyImpl(KmMetaPile owner, string CategoryName, string SystemName, string DisplayName, object Value)
        {
            m_SystemName = SystemName;
            m_DisplayName = DisplayName;
            m_Value = Value;
            m_CategoryName = CategoryName;
            m_MetaPile = owner;
        }
        public override object GetValue()
        {
            return m_Value;
        }
        public override ICollection GetStandardValues()
        {
            if (m_SValuesList != null)
                return m_SValuesList;
            return null;
        }
        public void SetValues(ICollection vals)
        {
            m_SValuesList = vals;
        }
        /// <summary>
        /// The owner's SetPropertyValue decides the result and receives m_Value by ref, so whatever
        /// it writes there is what GetValue returns next. With neither owner set, nothing changes
        /// and false is returned.
        /// </summary>
        public override bool SetValue(object val)
        {
            if (m_PileInst != null)
                return m_PileInst.SetPropertyValue(m_SystemName, val, ref m_Value);
            if (m_MetaPile != null)
                return m_MetaPile.SetPropertyValue(m_SystemName, val, ref m_Value);
            return false;
        }
        /// <summary>
        /// The pile instance takes precedence over the meta pile. IsBrowsable uses this to tell
        /// owned properties from the rest.
        /// </summary>
        private Object Object
        {
            get
            {
                if (m_PileInst != null)
                    return m_PileInst;
                if (m_MetaPile != null)
                    return m_MetaPile;
                return null;
            }
        }
        public void SetStdValType(StandardValueTypeEnum stdValType)
        {
            m_ValType = stdValType;
        }

        /// <summary>
        /// An explicit type from SetStdValType wins. Otherwise, a list set through SetValues makes
        /// the property Exclusive, and without one it is None.
        /// </summary>
        public override StandardValueTypeEnum GetStandardValueType()
        {
            if (m_ValType != StandardValueTypeEnum.None)
                return m_ValType;
            if (m_SValuesList != null)
                return StandardValueTypeEnum.Exclusive;
            else
                return StandardValueTypeEnum.None;
        }

        public override bool IsBrowsable
        {
            get
            {
                if(m_iBrowsable < 0) return false;
                if(m_iBrowsable > 0) return true;
                //если свойство принадлежит объекту, расчитываем признак explicit browsable
                if (Object != null)
                    return m_IdSubObj < 0;
                if (m_ExtProp != null)
                    return m_ExtProp.IsBrowsable;
                return false;
            }
        }
        /// <summary>
        /// When the license check fails, the property is read-only whatever m_iRO says, so this
        /// test must stay first.
        /// </summary>
        public override bool IsReadOnly
        {
            get
            {
                if( !KmMain.IsRfLicensed(false)) return true;
                if (m_iRO > 0) return true;
                if (m_iRO < 0) return false;
                if (m_ExtProp != null)
                    return m_ExtProp.IsReadOnly;
                if (m_IdSubObj < 0)
                {
                    if (m_SystemName == "prtdtid") return true;
                    return true;
                }
                else
                    return true;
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

        public override ExAttributesProperties ExtendedAtributes
        {
            get
            {
                if (this.IsBrowsable)
                    return m_exAttr | ExAttributesProperties.None;
                return m_exAttr;
            }
        }
        public override string Name
        {
            get
            {
                return m_SystemName;
            }
        }
        /// <summary>
        /// Casting -1 gives a category outside the named ones, and together with UnitName None no
        /// unit is reported for the value.
        /// </summary>
        public override MeasureCategory UnitCategory
        {
            get
            {
                return (MeasureCategory)(-1);
            }
        }
        public override Pelvira.Units.Name UnitName
        {
            get
            {
                return Pelvira.Units.Name.None;
            }
        }
        public override string Description
        {
            get
            {
                return String.Empty;
            }
        }
        public override string DisplayName
        {
            get
            {
                return m_DisplayName;
            }
        }
        public override string Category
        {
            get
            {
                return m_CategoryName;
            }
        }
        public override TypeConverter Converter
        {
            get
            {
                return null;
            }
        }
        public override IMcDynamicPropertyEditor GetEditor()
        {
            return null;
        }
        /// <summary>
        /// Taken from the runtime type of the current value, so it follows whatever the owner
        /// writes back through SetValue.
        /// </summary>
        public override Type PropertyType
        {
            get
            {
                return m_Value.GetType();
            }
        }

    }
}
