/*
 * Exposes the fixed typed members of door and window lining and panel property objects as a
 * property set, reading and writing them through reflection. GetValuePropertyNames gives a
 * whitelist of member names for each native kind. HasProperty checks a name against that list and
 * then resolves the member on the native object. CreateAbstractPropertyFrom reads one member and
 * wraps its value, and lookup, enumeration and the read-back after SetSingleValueProperty all go
 * through it. The set's name is the native CLR class name and cannot be changed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xbim.Ifc4.Interfaces;
using LorreVan.Units;
using Xbim.Ifc4.MeasureResource;
using Xbim.Common;

namespace LorreVan.IfcAccess
{
    public abstract class PredefinedPropertySet : AbstractPropertySet
    {
        internal PredefinedPropertySet(Model model) : base(model) { }
        internal PredefinedPropertySet(BaseObjectDefinition parentObject, string propertySetName)
            : base(parentObject, propertySetName)
        {
        }

        /// <summary>
        /// valid starts true and becomes false only for a window owner (type, style or occurrence)
        /// given window lining or panel properties, or for a door owner given door lining or panel
        /// properties; the door check runs only while valid is still true. The constructor throws
        /// ArgumentException whenever valid is still true at the end. Example: a door with
        /// IIfcDoorLiningProperties sets valid to false and constructs, while a door given
        /// IIfcWindowLiningProperties leaves it true and throws.
        /// </summary>
        internal PredefinedPropertySet(
            BaseObjectDefinition parentObject,
            IIfcPropertySetDefinition ifc) : base(parentObject, ifc)
        {
            bool valid = true;
            if (parentObject.Native is IIfcWindowType || parentObject.Native is IIfcWindowStyle || parentObject.Native is IIfcWindow)
            {
                if (ifc is IIfcWindowLiningProperties || ifc is IIfcWindowPanelProperties)
                    valid = false;
            }
            if (valid)
            {
                if (parentObject.Native is IIfcDoorType || parentObject.Native is IIfcDoorStyle || parentObject.Native is IIfcDoor)
                {
                    if (ifc is IIfcDoorLiningProperties || ifc is IIfcDoorPanelProperties)
                        valid = false;
                }
            }
            if (valid)
                throw new ArgumentException(string.Format(@"Недопустимая комбинация типа хозяина набора свойств {0} и типа набора свойств {1}",
                    parentObject.GetType().Name, ifc.GetType().Name), "parentObject");
        }
        /// <summary>
        /// Returns the runtime CLR class name of the native object rather than a stored IFC name;
        /// the setter always throws NotSupportedException.
        /// </summary>
        public override string Name
        {
            get
            {
                return Native.GetType().Name;
            }
            internal set
            {
                throw new NotSupportedException("Установка имени для предопределенных наборов свойств не поддерживается.");
            }
        }

        /// <summary>
        /// Names outside the whitelist return false without throwing. A whitelisted but unset
        /// member also returns false, because CreateAbstractPropertyFrom yields null for it, and so
        /// does a wrapper that is not a T, because the as-cast gives null. An unsupported value
        /// type still throws from CreateAbstractPropertyFrom.
        /// </summary>
        internal override bool TryGetProperty<T>(string propertyName, out T property)
        {
            PropertyInfo prop;
            if (!HasProperty(propertyName, out prop))
            {
                property = default(T);
                return false;
            }
            property = CreateAbstractPropertyFrom(this, propertyName) as T;
            return property != null;
        }

        /// <summary>
        /// A whitelisted member is cleared by writing null, but only when the condition below
        /// holds; any other member is left unchanged and no error is raised. A name outside the
        /// whitelist throws ArgumentOutOfRangeException.
        /// </summary>
        internal override void RemoveProperty(AbstractProperty property)
        {
            PropertyInfo prop;
            if (HasProperty(property.Name, out prop))
            {
                var type = prop.PropertyType;
                // && binds tighter than ||, so this reads as (IfcValue and by-ref) or Nullable<>.
                if (type == typeof(IfcValue) && type.IsByRef || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
                {
                    prop.SetValue(Native, null, null);
                    return;
                }
            }
            else
                throw new ArgumentOutOfRangeException(string.Format(@"У предопределенного набора свойств типа {0} нет свойства с именем {1}",
                    Native.GetType().Name, property.Name));
        }

        /// <summary>
        /// A null member value returns null, meaning the member is absent. Enum values become
        /// StandardEnumSingleValueProperty, IFC4 values become RawValueProperty, and IFC2x3 values
        /// are converted first. Any other value type throws, and unlike TryGetProperty an unknown
        /// name throws too.
        /// </summary>
        internal static AbstractProperty CreateAbstractPropertyFrom(PredefinedPropertySet owner, string propertyName)
        {
            PropertyInfo prop;
            if (owner.HasProperty(propertyName, out prop))
            {
                var obj = prop.GetValue(owner.Native, null);
                if (obj == null) return null;
                if (obj is Enum)
                {
                    return new StandardEnumSingleValueProperty(
                        owner,
                        obj as Enum,
                        propertyName);
                }
                else if (obj is IIfcValue)
                {
                    return new RawValueProperty(
                        owner,
                        obj as IIfcValue,
                        propertyName);
                }
                else if (obj is Xbim.Ifc2x3.MeasureResource.IfcValue)
                {
                    // The conversion lets callers see IFC4 values whichever schema the native
                    // object comes from.
                    var obj4 = IfcValueHelper.ToIfc4(obj as Xbim.Ifc2x3.MeasureResource.IfcValue);
                    return new RawValueProperty(
                    owner,
                    obj4,
                    propertyName);
                }
                throw new ArgumentOutOfRangeException(string.Format(@"Зачение свойства {0} предопределенного набора свойств типа {1} недопустимого типа {2}", 
                    propertyName, owner.GetType().Name, obj.GetType().Name));
            }
            throw new ArgumentOutOfRangeException(string.Format(@"У предопределенного набора свойств типа {0} нет свойства с именем {1}",
                owner.GetType().Name, propertyName));
        }

        /// <summary>
        /// A null value clears a Nullable&lt;&gt; member and throws for any other member. An
        /// IIfcValue-typed member is written only when the value's runtime type equals the member
        /// type (the underlying type for Nullable&lt;&gt;). For an enum member the value must be an
        /// IfcLabel, and its text is parsed case-insensitively, so "abc" matches a member named
        /// ABC, while Enum.Parse throws for text that names no member.
        /// </summary>
        internal override AbstractProperty SetSingleValueProperty(string propertyName, IIfcValue value, UnitOfMeasure unit = null)
        {
            PropertyInfo prop;
            if (HasProperty(propertyName, out prop))
            {
                if (value == null)
                {
                    if (prop.PropertyType.IsGenericType && prop.PropertyType.GetGenericTypeDefinition() == typeof(Nullable<>))
                    {
                        prop.SetValue(Native, null, null);
                        // A cleared member has no property left to read back.
                        return null;
                    }
                    else
                    {
                        throw new ArgumentOutOfRangeException(string.Format(
                            @"Невозможно присвосить значение null свойству {0} предопределенного набора свойств типа {1}.",
                            propertyName, Native.GetType().Name));
                    }
                }
                else if (typeof(IIfcValue).IsAssignableFrom(Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType))
                {
                    if(value.GetType() == (Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType))
                    {
                        prop.SetValue(Native, value, null);
                    }
                }
                else if (prop.PropertyType.IsEnum)
                {
                    if(!(value is IfcLabel))
                    {
                        throw new ArgumentOutOfRangeException("value", @"Для записи значений типа Enum в предопределенных наборах свойств необходимо передать параметр value типа IfcLabel.");
                    }
                    var str = (value.Value as string);
                    var obj = Enum.Parse(prop.PropertyType, str, true);

                    prop.SetValue(Native, obj, null);
                }
                else
                    throw new ArgumentOutOfRangeException(string.Format(
                        @"Невозможно присвосить свойству {0} типа {1} предопределенного набора свойств типа {2} значение типа {3}.",
                        propertyName, prop.PropertyType.Name, Native.GetType().Name, value.GetType()));
            }
            // An unknown name skips the write block above and reaches this read-back, which fails
            // and throws.
            AbstractProperty result;
            // The result is read back through reflection, so it shows the stored value.
            if(TryGetProperty(propertyName, out result))
            {
                return result;
            }
            else
                throw new ArgumentOutOfRangeException(string.Format(@"У предопределенного набора свойств типа {0} нет свойства с именем {1}",
                Native.GetType().Name, propertyName));
        }


        /// <summary>
        /// Builds a complete list before returning, so later changes to the native object do not
        /// show in an enumeration already under way; unset members are left out.
        /// </summary>
        public override IEnumerator<AbstractProperty> GetEnumerator()
        {
            var list = new List<AbstractProperty>();
            foreach(var valueName in GetValuePropertyNames(Native))
            {
                var prop = CreateAbstractPropertyFrom(this, valueName);
                if(prop != null)
                {
                    list.Add(prop);
                }
            }
            return list.GetEnumerator();
        }

        /// <summary>
        /// The whitelist is checked first, so other public members of the native type are never
        /// exposed. GetProperty then matches the exact, case-sensitive name and returns false if
        /// the type lacks that member.
        /// </summary>
        protected bool HasProperty(string propertyName, out PropertyInfo property)
        {
            if(!GetValuePropertyNames(Native).Contains(propertyName))
            {
                property = null;
                return false;
            }
            var type = Native.GetType();
            property = type.GetProperty(propertyName); //strictly by name, no aliases
            return property != null;
        }

        /// <summary>
        /// Возвращает строковые имена тех свойств в предопределенных наборах свойств,
        /// которые соответствуют значениям одного из элементарных типов данных,
        /// а не начитанным объектам.
        /// </summary>
        /// <param name="native"></param>
        /// <returns></returns>
        private static List<string> GetValuePropertyNames(object native)
        {
            List<string> result = null;
            if (native is IIfcDoorPanelProperties)
            {
                result = new List<string>() { 
                    "PanelOperation" , 
                    "PanelPosition" ,
                    "PanelDepth",
                    "PanelWidth" };
            }
            else if (native is IIfcDoorLiningProperties)
            {
                result = new List<string>() { 
                    "LiningDepth" , 
                    "LiningThickness" , 
                    "ThresholdDepth" , 
                    "ThresholdThickness" , 
                    "TransomThickness" , 
                    "TransomOffset" , 
                    "LiningOffset" , 
                    "ThresholdOffset" , 
                    "CasingThickness" , 
                    "CasingDepth"};
            }
            else if (native is IIfcWindowLiningProperties)
            {
                result = new List<string>() { 
                    "LiningDepth" , 
                    "LiningThickness" , 
                    "TransomThickness" , 
                    "MullionThickness" ,
                    "FirstTransomOffset" , 
                    "SecondTransomOffset" , 
                    "FirstMullionOffset" , 
                    "SecondMullionOffset"};
            }
            else if (native is IIfcWindowPanelProperties)
            {
                result = new List<string>() { 
                    "OperationType" , 
                    "PanelPosition" ,
                    "FrameDepth" , 
                    "FrameThickness"};
            }

            // Any native kind other than the four above gets an empty list, so every lookup fails
            // and enumeration yields nothing.
            if (result == null) return new List<string>();
            return result;
        }
    }
}
