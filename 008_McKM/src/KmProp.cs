/*
 * Wraps one named value as a dynamic property for the property grid, either holding the value
 * itself or delegating to a referenced McProperty. Constructors set the owner, names, value and an
 * optional sub-object index. Setters then adjust type, category, visibility, read-only state,
 * standard values and converter before the property is shown. Reads come from the held value or
 * the external property. SetValue routes writes through the owner's SetPropertyValue with the
 * prefixed name, passing the held value by reference so the owner can update it. GetNameWithPrefix
 * and CheckPropNamePrefix encode and decode the ObjNN_ prefix that ties a property to a
 * sub-object.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Runtime;
using Pelvira.Geometry;
using Pelvira.Symbols;
using ModelObjects = Pelvira.Objects;

namespace McKM
{
    //////////////////////////////////////////////////////////////////
    // Kitchen-sink class, that informs 
    // ModelData (with property address) 
    // about referenced object
    public class KmProp : Pelvira.McDynamicProperty
    {
        /// <summary>
        /// The object that receives writes in SetValue. When it is non-null it also decides the
        /// category and the default visibility.
        /// </summary>
        private object m_owner;

        private string m_DispName;   // Displayed name, if it is different from property name
        private string m_SysName;    // Actual property name    
        /// <summary>
        /// Equal to the plain name when there is no sub-object. Otherwise it is e.g. "Obj12_Length"
        /// for sub-object 12. This is the name reported to the grid and passed to the owner.
        /// </summary>
        private string m_SysNameWPrefix; //имя свойства (может содержать префиксь ObjXX_ )
        private object m_Val;        // Reference Value to the variable

        private McProperty m_ExtProp; // Referenced external property
        private Type m_propType; //Property type if m_ExtProp=null
        private int m_iBrowsable; // 0 = default, -1 = false, +1 = true
        private int m_iRO;        // 0 = default, -1 = false, +1 = true
        private TypeConverter m_converter;
        private Pelvira.ExAttributesProperties m_exAttr;
        private ICollection m_standardValues;
        /// <summary>
        /// -1 means the property belongs to the owner itself. A value of 0 or more names a
        /// sub-object and hides the property by default.
        /// </summary>
        private int m_IdSubObj = -1;

        private string m_CategoryName = string.Empty;   // Category name

        private Pelvira.McDynamicProperty.StandardValueTypeEnum m_ValType = Pelvira.McDynamicProperty.StandardValueTypeEnum.None;      //тип выпадающего списка

        // Constructors ---------------------------------------------------

        // Creator for Model Object
        public KmProp(object owner, string systemName, string displayName, object value)
        {
            m_owner = owner;
            m_SysName = systemName;
            m_SysNameWPrefix = systemName;
            // An empty or null display name falls back to the system name, so the grid never shows
            // a blank label.
            m_DispName = !String.IsNullOrEmpty(displayName) ? displayName : systemName;
            m_Val = value;
        }

        public KmProp(KmObjectInstance refObj, int idSubItem, string sysName, string dispName, object val)
            : this(refObj, sysName, dispName, val)
        {
            m_IdSubObj = idSubItem;
            m_SysNameWPrefix = GetNameWithPrefix(sysName, idSubItem);
        }

        /// <summary>
        /// Private form used for sub-object properties backed by an external property. Its value is
        /// read live from ep rather than held here.
        /// </summary>
        KmProp(KmObjectInstance refObj, int idSubItem, string sysName, string dispName, McProperty ep)
            : this(refObj, sysName, dispName, null)
        {
            m_IdSubObj = idSubItem;
            m_SysNameWPrefix = GetNameWithPrefix(sysName, idSubItem);
            m_ExtProp = ep;
        }
        //создаем свойство для субэлемента плиты
        public KmProp(KmMetaObject refObj, int idSubItem, string sysName, string dispName, object val)
            : this(refObj, sysName, dispName, val)
        {
            m_IdSubObj = idSubItem;
            m_SysNameWPrefix = GetNameWithPrefix(sysName, idSubItem);
        }
        // Creator for definition property of McPlate
        public KmProp(KmMetaPlate plate, McProperty extProp)
        {
            m_owner = plate;
            m_ExtProp = extProp;
            m_SysName = m_SysNameWPrefix = extProp.Name;
            m_DispName = extProp.DisplayName;
            m_CategoryName = extProp.Category;
            m_iBrowsable = extProp.IsBrowsable ? 1 : -1;
            m_iRO = extProp.IsReadOnly ? 1 : -1;
            m_Val = extProp.GetValue();
        }

        // Explicit accessors -------------------------------------

        // Explicit accessor for Name property
        public override string Name
        {
            get
            {
                // Every constructor sets the prefixed name, so the external property name is
                // reached only if it was set to null elsewhere.
                if (m_SysNameWPrefix != null)
                    return m_SysNameWPrefix;
                if (m_ExtProp != null)
                    return m_ExtProp.Name;
                return "";
            }
        }

        public override string DisplayName
        {
            get
            {
                if (m_DispName != null) return m_DispName;
                if (m_ExtProp != null) return m_ExtProp.DisplayName;
                return "";
            }
        }

        public void SetDisplayName(string newDispName)
        {
            m_DispName = newDispName;
        }

        public override string Category
        {
            get
            {
                // With an owner, only the category given by the constructor or SetCategory is
                // used, even when an external property is also present.
                if (Object != null)
                    return m_CategoryName;
                if (m_ExtProp != null) return m_ExtProp.Category;
                return "";
            }
        }
        internal void SetPropertyType(Type propType)
        {
            m_propType = propType;
        }
        internal void SetCategory(String sCategoryName)
        {
            m_CategoryName = sCategoryName;
        }

        //Data type of variable
        public override System.Type PropertyType
        {
            get
            {
                // Without an external property, an explicit type set by SetPropertyType wins over
                // the runtime type of the held value. If neither exists, the type is null.
                if (m_ExtProp == null)
                {
                    if ((m_propType != null))
                        return m_propType;
                    else if (m_Val == null) return null; else return m_Val.GetType();
                }
                else
                    return m_ExtProp.PropertyType;
            }
        }


        // Show property always (if True) or never (if False)
        public override bool IsBrowsable
        {
            get
            {
                // Explicit setting first. In default mode, an owned property is visible only when
                // it is not tied to a sub-object.
                if (m_iBrowsable < 0)
                    return false;
                else if (m_iBrowsable > 0)
                    return true;
                else
                {
                    if (Object != null)
                        return m_IdSubObj < 0;
                    else if (m_ExtProp != null)
                        return m_ExtProp.IsBrowsable;
                    else
                        return false;
                }
            }
        }
        // запрет на редактирование значения выбранного свойства
        public override bool IsReadOnly
        {
            get
            {
                // read-only for non-licensed mode
                if (!KmMain.IsKmLicensed(false))
                    return true;

                // In default mode, a property with no external property is read-only, so self-held
                // values must be unlocked explicitly with SetReadOnly(-1).
                if (m_iRO > 0)
                    return true;
                else if (m_iRO < 0)
                    return false;
                else if (m_ExtProp == null)
                    return true;
                else
                    return m_ExtProp.IsReadOnly;
            }
        }

        public void SetReadOnly(int iRO)
        {
            m_iRO = iRO;
        }
        // Intrinsic accessors ---------------------------------------------      

        private object Object => m_owner;

        public void SetBrowsable(int iBrowsable)
        {   // 0 = default, -1 = false, +1 = true
            m_iBrowsable = iBrowsable;
        }

        public override object GetValue()
        {
            if (m_ExtProp == null)
                return m_Val;
            else
                return m_ExtProp.GetValue();
        }

        /// <summary>
        /// Dispatches on the owner's runtime type, and the first matching branch wins. Owners get
        /// the prefixed name and the held value by reference, so they can store the accepted value
        /// back into m_Val.
        /// </summary>
        public override bool SetValue(object val)
        {
            if (m_owner is KmViewInstance)
            {
                return ((KmViewInstance)m_owner).SetPropertyValue(this.m_SysNameWPrefix, val, ref m_Val);
            }
            else if (m_owner is KmObjectInstance)
            {
                // For an object instance, an external property takes the write directly and
                // bypasses the owner's SetPropertyValue.
                if (m_ExtProp != null)
                {
                    m_ExtProp.SetValue(val);
                    return true;
                }
                else
                    return ((KmObjectInstance)m_owner).SetPropertyValue(m_SysNameWPrefix, val, ref m_Val);
            }
            else if (m_owner is KmMetaObject)
            {
                return ((KmMetaObject)m_owner).SetPropertyValue(this.m_SysNameWPrefix, val, ref m_Val);
            }
            else if (m_owner is KmJointInstance)
            {
                return ((KmJointInstance)m_owner).SetPropertyValue(this.m_SysNameWPrefix, val, ref m_Val);
            }
            else if (m_owner is KmPlateInstance)
            {
                return ((KmPlateInstance)m_owner).SetPropertyValue(this.m_SysNameWPrefix, val, ref m_Val);
            }
            else if (m_owner is KmMetaPlate)
            {
                // If the plate accepts the value, it is pushed on to the external property as left
                // in m_Val by the plate. If the plate rejects it, control falls to the shared
                // fallback at the end.
                if (((KmMetaPlate)m_owner).SetPropertyValue(this.m_SysNameWPrefix, val, ref m_Val))
                {       //applies changes
                    if (m_ExtProp != null)
                    {       //может случиться только для свойства KmMetaObject
                        m_ExtProp.SetValue(m_Val);
                    }
                    return true;
                }
            }
            else if (m_owner is KmElementInstance)
            {
                return ((KmElementInstance)m_owner).SetPropertyValue(this.m_SysNameWPrefix, val, ref m_Val);
            }
            else if (m_owner is KmJointMark)
            {
                return ((KmJointMark)m_owner).SetPropertyValue(this.m_SysNameWPrefix, val, ref m_Val);
            }
            else if (m_owner is Km3dViewCube)
            {
                return ((Km3dViewCube)m_owner).SetPropertyValue(this.m_SysNameWPrefix, val, ref m_Val);
            }
            else if (m_owner is KmOnlyTextNote)
            {
                return ((KmOnlyTextNote)m_owner).SetPropertyValue(this.m_SysNameWPrefix, val, ref m_Val);
            }

            // Reached for owners not handled above and for a rejected plate write. The value goes
            // straight to the external property, or the write is refused.
            if (m_ExtProp != null)
            {
                m_ExtProp.SetValue(val);
                return true;
            }
            return false;
        }

        public override ICollection GetStandardValues()
        {   // Get list of enumerated values, allowed for value selection
            // An explicit list from SetValues takes priority over the external property's standard
            // values.
            if (m_standardValues != null)
                return m_standardValues;

            if (m_ExtProp != null)
                return m_ExtProp.GetStandardValues();

            return null;
        }

        public void SetValues(List<string> vals)
        {   // Set list of possible values
            m_standardValues = vals;
        }
        public void SetValues(List<double> vals)
        {   // Set list of possible values
            m_standardValues = vals;
        }
        public void SetValues(List<int> vals)
        {   // Set list of possible values
            m_standardValues = vals;
        }
        public void SetStdValType(Pelvira.McDynamicProperty.StandardValueTypeEnum stdValType)
        {// тип выпадающего списка
            m_ValType = stdValType;
        }
        public override Pelvira.McDynamicProperty.StandardValueTypeEnum GetStandardValueType()
        {   // Get value type: set, list or numeric list
            // An explicit list type wins. Otherwise any stored value list makes the list
            // exclusive, so the grid offers only those choices.
            if (m_ValType != Pelvira.McDynamicProperty.StandardValueTypeEnum.None)
                return m_ValType;

            if (m_standardValues != null)
                return Pelvira.McDynamicProperty.StandardValueTypeEnum.Exclusive;

            return Pelvira.McDynamicProperty.StandardValueTypeEnum.None;
        }

        public void SetExAttributes(Pelvira.ExAttributesProperties exAttr)
        {   // Only for not normal Properties (MetaKit)
            m_exAttr = exAttr;
        }
        public override Pelvira.ExAttributesProperties ExtendedAtributes
        {   // flags combination
            get
            {
                if (IsBrowsable)
                {
                    return m_exAttr | ExAttributesProperties.None;
                }
                else
                {
                    return m_exAttr;
                }
            }
        }
        public void SetConverter(TypeConverter conv)
        {
            m_converter = conv;
        }
        public override TypeConverter Converter
        {
            get { return m_converter; }
        }

        /// <summary>
        /// Example: ("Length", 12) gives "Obj12_Length". Any negative id returns the name
        /// unchanged.
        /// </summary>
        public static string GetNameWithPrefix(string simpleName, int SubObjId)
        {
            if (SubObjId < 0)
                return simpleName;
            return "Obj" + SubObjId.ToString() + "_" + simpleName;
        }

        /// <summary>
        /// Inverse of GetNameWithPrefix. "Obj12_Length" yields 12 and "Length". "ObjectType" has no
        /// underscore and stays as it is with -1. "Objective_X" fails to parse and also stays whole
        /// with -1.
        /// </summary>
        public static void CheckPropNamePrefix(string name_arg, out string simpleName, out int subObjId)
        {
            subObjId = -1;
            simpleName = name_arg;

            if (simpleName.StartsWith("Obj"))
            {
                int pos = simpleName.IndexOf('_');
                // pos must be past the prefix; "Obj_X" gives an empty middle, which
                // int.TryParse rejects.
                if (pos > 0)
                {
                    // The digits sit between the three-letter "Obj" and the first underscore;
                    // "Obj12_Length" yields 12 and "Length". A non-numeric middle gives -1.
                    string prefix = simpleName.Substring(3, pos - 3);
                    // A negative number such as "Obj-1_X" is treated like a failed parse, so the
                    // name is kept unchanged.
                    if (!int.TryParse(prefix, out subObjId) || subObjId < 0)
                    {
                        subObjId = -1;
                    }
                    else
                    {
                        // The prefix is stripped only after a valid id is found, so a rejected
                        // name is never shortened.
                        simpleName = simpleName.Substring(pos + 1);
                    }
                }
            }
        }
    }
}
