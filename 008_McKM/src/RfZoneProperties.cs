/*
 * Builds the dynamic properties for a zone: one string property for the denomination and one for
 * the mark. Their getters and setters call the owning RfZoneInstance through lambdas that capture
 * the owner passed to the constructor, so edits go through SetDenomination and SetMark and their
 * TryModify checks. The properties are stored by name in insertion order.
 */
using System.Collections.Generic;
using Pelvira;

namespace McKM
{
    /// <summary>
    /// Динамические св-тва области
    /// </summary>
    public class RfZoneProperties
    {
        public readonly RfZoneInstance m_owner;
        public readonly RfStringProperty m_denominationProperty;
        public readonly RfStringProperty m_markProperty;

        private readonly OrderedDictionary<string, McDynamicProperty> m_dicDynamicProperties = new OrderedDictionary<string, McDynamicProperty>();

        public RfZoneProperties(RfZoneInstance owner)
        {
            string propCat = Resources.Strings.Requisites;
            m_denominationProperty = new RfStringProperty("DenominationProp", Resources.Strings.Denomination, propCat,
                                                      () => { return owner.Denomination; },
                                                      (value) => { return owner.SetDenomination(value); });

            m_markProperty = new RfStringProperty("MarkProp", Resources.Strings.Mark, propCat,
                                                () => { return owner.Mark; },
                                                (value) => { return owner.SetMark(value); });

            // Keyed by each property's Name, so GetProperties lists the denomination before the
            // mark.
            m_dicDynamicProperties[m_denominationProperty.Name] = m_denominationProperty;
            m_dicDynamicProperties[m_markProperty.Name] = m_markProperty;
        }

        public ICollection<McDynamicProperty> GetProperties()
        {
            return m_dicDynamicProperties.Values;
        }
        public McDynamicProperty GetProperty(string name)
        {
            McDynamicProperty dynProp;
            // An unknown name gives null rather than throwing.
            if (!m_dicDynamicProperties.TryGetValue(name, out dynProp)) return null;
            return dynProp;
        }
    }
}
