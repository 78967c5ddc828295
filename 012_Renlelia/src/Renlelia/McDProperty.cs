/*
 * Exposes one named, categorised value of a Break2d as an editable dynamic property. Reads return
 * the stored value. Writes to "breakType" or "gapBetweenLine" are passed to the owning Break2d
 * first and are kept only when the owner accepts them. "breakType" also offers a fixed, exclusive
 * list of localized names as its only valid choices.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Pelvira;
using Pelvira.Units;

namespace Renlelia
{
    public class McDProperty : McDynamicProperty
    {


        protected string m_SystemName;
        protected string m_DisplayName;
        protected string m_CategoryName;
        protected Object m_Value;
        private Break2d m_Owner;
        /// <summary>
        /// Order matters: index 0 maps to BreakTypes.Linear and index 1 to BreakTypes.Curved in
        /// SetValue.
        /// </summary>
        private List<string> namesBreakType = new List<string>()
        {
            Properties.Resources.Linear,
            Properties.Resources.Curved
        };


        public McDProperty(Break2d owner, string CategoryName, string SystemName, string DisplayName, Object Value)
        {
            m_SystemName = SystemName;
            m_DisplayName = DisplayName;
            m_Value = Value;
            m_CategoryName = CategoryName;
            m_Owner = owner;
        }

        public override string Name
        {
            get { return m_SystemName; }
        }

        public override string DisplayName
        {
            get { return m_DisplayName; }
        }

        public override string Category
        {
            get { return m_CategoryName; }
        }



        public override Type PropertyType
        {
            // The reported type is the runtime type of the value last stored.
            get { return m_Value.GetType(); }
        }


        public override ExAttributesProperties ExtendedAtributes
        {
            get { return ExAttributesProperties.None; }
        }

        public override bool SetValue(Object value)
        {
            // Without an owner, or for a null value, nothing is stored and false is returned.
            if (m_Owner == null || value == null) return false;
            switch (m_SystemName)
            {
                case "breakType":
                    {
                        // Only the exact localized names are accepted; any other string returns
                        // false and leaves the old value.
                        if ((string)value == namesBreakType[0])
                        {
                            m_Owner.BreakType = Break2d.BreakTypes.Linear;
                        }
                        else if ((string)value == namesBreakType[1])
                        {
                            m_Owner.BreakType = Break2d.BreakTypes.Curved;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    break;
                case "gapBetweenLine":
                    {
                        // The value must be a boxed double; if the owner rejects the gap, the
                        // stored value is unchanged.
                        if (!m_Owner.setGapBetweenLines((double)value))
                        {
                            return false;
                        }
                    }
                    break;
            }
            // Names other than the two handled ones are stored without touching the owner.
            m_Value = value;
            return true;
        }

        public override StandardValueTypeEnum GetStandardValueType()
        {
            if (m_SystemName == "breakType") return StandardValueTypeEnum.Exclusive;
            return StandardValueTypeEnum.None;
        }

        public override ICollection GetStandardValues()
        {
            // This is the same list SetValue compares against, so every offered choice is
            // accepted.
            if (m_SystemName == "breakType") return namesBreakType;
            return null;
        }

        public override string Description
        {
            get { return String.Empty; }
        }



        public override Name UnitName
        {
            get { return Pelvira.Units.Name.None; }
        }

        public override bool IsReadOnly
        {
            get { return false; }
        }

        public override MeasureCategory UnitCategory
        {
            get { return MeasureCategory.Undefined; }
        }

        public override object GetValue()
        {
            return m_Value;
        }

        public override bool IsBrowsable
        {
            get
            {
                return true;
            }
        }
    }
}
