/*
 * Exposes one dynamic property of a KmObjectInstance as a PropertyDescriptor under the
 * include-in-specification category. Values are always read from the owner's dynamic property of
 * the same name, and the component argument is ignored. Writes go through a project manager
 * command rather than directly to the property. The display name is taken from the owner's
 * "prtpos" property, not from the wrapped property.
 */
using System;
using System.ComponentModel;
using Pelvira;
using Pelvira.AplicationServices;
using McKM;

namespace McKM.UI
{
    public class KmObjectInstance_IncludeInCalc_PropertyDescriptor : PropertyDescriptor
    {
        protected KmObjectInstance m_owner;
        private string m_strUniqueSysName = string.Empty;
        protected string m_sysName = string.Empty;
        protected string m_locName = string.Empty;
        protected bool m_IsReadonly;
        protected Type m_propType;

        public KmObjectInstance_IncludeInCalc_PropertyDescriptor(KmObjectInstance owner, string sysName, McDynamicProperty prop)
            : base(sysName, null)
        {
            this.m_owner = owner;
            this.m_strUniqueSysName = sysName;

            if (prop != null)
            {
                m_IsReadonly = prop.IsReadOnly;
                m_sysName = prop.Name;
                string locname = string.Empty;
                if (this.m_owner != null)
                {
                    McDynamicProperty propPos = this.m_owner.GetProperty("prtpos");
                    // The label is the owner's "prtpos" value when it is a string. Otherwise it
                    // stays empty.
                    if (propPos != null) locname = propPos.GetValue() as string;
                }
                this.m_locName = locname;
            }
        }
        public McObjectId OwnerID { get { if (m_owner != null) return this.m_owner.ID; else return McObjectId.Null; } }
        public override string DisplayName { get { return m_locName; } }
        public override string Name { get { return m_strUniqueSysName; } }
        public override Type PropertyType
        {
            get
            {
                // The type is worked out lazily from the current value's runtime type and then
                // cached. A null value is logged and leaves the type null, so the next call tries
                // again.
                if (m_propType != null) return m_propType;
                object value = GetValue(null);
                if (value != null)
                {
                    m_propType = value.GetType();
                }
                else
                {
                    McContext.DebugOutputMessage("Error: cant get PropertyType for \"" + m_sysName + "\" property. Property values is null.");
                }
                return m_propType;
            }
        }
        public override bool IsReadOnly { get { return m_IsReadonly; } }
        /// <summary>
        /// No component type is given, consistent with GetValue and SetValue ignoring the
        /// component.
        /// </summary>
        public override Type ComponentType { get { return null; } }
        public override string Category
        {
            get
            {
                return Resources.Strings.IncludeInSpecification;
            }
        }

        public override object GetValue(object component)
        {
            if (this.m_owner != null)
            {
                McDynamicProperty prop = this.m_owner.GetProperty(m_sysName);
                if (prop != null) return prop.GetValue();
            }
            return null;
        }
        public override void SetValue(object component, object value)
        {
            if (this.m_owner != null)
            {
                // The flag is set before the command is executed, which asks the helper not to
                // resynchronize the view model after this change.
                KmPMHelper.Command_DontSynchronizeViewModel = true;
                KmPMHelper.ExecuteCommand(KmProjectManagerCommand.kObjectInstance_SetProperty, this.m_owner.ID, m_sysName, value);
            }
        }
        public override bool CanResetValue(object component)
        {
            // Reset is not supported and ResetValue does nothing, so property grids will not offer
            // a default value.
            return false;
        }
        public override void ResetValue(object component)
        {
            return;
        }
        public override bool ShouldSerializeValue(object component)
        {
            return false;
        }
    }
}
