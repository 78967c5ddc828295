/*
 * Two static helpers for a grid that edits one or more objects at once. McsPropertyManager finds
 * the property with the same name and type on each selected owner, then takes the first non-empty
 * category, description, editor or converter from the matching descriptors.
 * McsTypeConverterManager reads and writes values across owners, where the descriptor at index i
 * belongs to owner i. It converts between values and display strings through each descriptor's
 * TypeConverter, using Pelvira.Util.GetCulture(). A value shared by all owners is returned as it
 * is, while differing values yield a marker string.
 */
using System;
using System.Collections.Generic;

using System.ComponentModel;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.Collections;
using System.Drawing.Design;
using System.Windows.Forms.Design.Behavior;
using System.Reflection;

using Renlelia.GUI.Controls.McsPropertyGrid.Base;

namespace Renlelia.GUI.Controls.McsPropertyGrid.Secondary
{
    internal static class McsPropertyManager
    {
        /// <summary>
        /// Checks whether a property does exist for multiply owners
        /// </summary>
        /// <param name="multiselect">True if several owners are selected</param>
        /// <param name="property">Property to look for</param>
        /// <param name="owners">Parent objects</param>
        /// <param name="resultAnalogs">Receives the matching property of each owner</param>
        /// <returns>True or false</returns>
        public static bool IsPropertyCommon(bool multiselect, PropertyDescriptor property, object ownerProperty, Object[] owners,
            List<PropertyDescriptor> resultAnalogs, int nestedLevel)
        {
            // With a single selection, the given descriptor is used as it is and the owners are
            // not inspected.
            if (!multiselect)
            {
                resultAnalogs.Add(property);
                return true;
            }

            int foundentries = 0;
            // Only the first descriptor per owner with a matching name and property type is taken,
            // so the list stays index-aligned with the owners whenever every owner matches.
            for (int i = 0; i < owners.Length; i++)
            {
                PropertyDescriptorCollection cprops = TypeDescriptor.GetProperties(owners[i]);

                for (int j = 0; j < cprops.Count; j++)
                {
                    PropertyDescriptor cpname = cprops[j];
                    if (cpname.PropertyType == property.PropertyType && cprops[j].Name == property.Name)
                    {
                        resultAnalogs.Add(cpname);
                        foundentries++;
                        break;
                    }
                }
            }

            // For example, three owners with the property on only two give foundentries = 2, not
            // 3, so the result is false; the caller's list still holds the two descriptors found.
            if (foundentries == owners.Length)
            {
                return true;
            }

            resultAnalogs = null;
            return false;
        }

        /// <summary>
        /// Get Property categories
        /// </summary>
        /// <param name="properties">List properties</param>
        /// <returns>Category string</returns>
        public static string GetCategory(List<PropertyDescriptor> properties)
        {
            for (int i = 0; i < properties.Count; i++)
            {
                // Descriptors are read in order. The first non-empty category wins, and null is
                // returned if there is none.
                string retstring = properties[i].Category.ToString();
                if (retstring != null && retstring != "")
                    return retstring;
            }
            return null;
        }

        /// <summary>
        /// Get editor for property
        /// </summary>
        /// <param name="properties">List properties</param>
        /// <param name="editorBaseType">Base type of the requested editor</param>
        /// <returns>editor object</returns>
        public static Object GetEditor(List<PropertyDescriptor> properties, Type editorBaseType)
        {
            for (int i = 0; i < properties.Count; i++)
            {
                // The first descriptor in list order that supplies an editor of the requested base
                // type wins.
                Object ed = properties[i].GetEditor(editorBaseType);
                if (ed != null)
                    return ed;
            }
            return null;
        }

        public static int GetEditorIndex(List<PropertyDescriptor> properties, Type editorBaseType)
        {
            for (int i = 0; i < properties.Count; i++)
            {
                Object ed = properties[i].GetEditor(editorBaseType);
                if (ed != null)
                    return i;
            }
            // 0 is also returned when no descriptor has an editor, so the index alone does not
            // show whether one was found.
            return 0;
        }

        /// <summary>
        /// Check read only or not read only properties
        /// </summary>
        /// <param name="properties">Array properties</param>
        /// <returns>true if read only else false</returns>
        public static bool IsReadOnly(PropertyDescriptor[] properties)
        {
            // A single read-only descriptor makes the shared property read-only.
            for (int i = 0; i < properties.Length; i++)
                if (properties[i].IsReadOnly)
                    return true;

            return false;
        }

        /// <summary>
        /// Get property descriptions
        /// </summary>
        /// <param name="properties">Array properties</param>
        /// <returns>Description string</returns>
        public static string Description(ref PropertyDescriptor[] properties)
        {
            for (int i = 0; i < properties.Length; i++)
            {
                PropertyDescriptor prop = properties[i];
                if (prop.Description != null && prop.Description != "")
                    return prop.Description;
            }
            // Returns an empty string, not null, when no descriptor has a description.
            return "";
        }

        public static EntityProperties GetPropertyEntityAttibute(PropertyDescriptor property)
        {
            if (property == null)
            { return EntityProperties.None; }
            // The first EntityPropertyAttribute found decides the result. A null descriptor, or no
            // such attribute, gives EntityProperties.None.
            foreach (Attribute atr in property.Attributes)
            {
                EntityPropertyAttribute eProp = atr as EntityPropertyAttribute;
                if (eProp != null)
                {
                    return eProp.GetEntityPropertyType();
                }
            }
            return EntityProperties.None;
        }

        /// <summary>
        /// Get Type converter
        /// </summary>
        /// <param name="properties">List properties</param>
        /// <returns>Converter object</returns>
        public static TypeConverter GetConverter(List<PropertyDescriptor> properties)
        {
            // The first non-null converter in list order wins.
            for (int i = 0; i < properties.Count; i++)
            {
                TypeConverter retstring = properties[i].Converter;
                if (retstring != null)
                    return retstring;
            }
            return null;
        }
    }
    internal static class McsTypeConverterManager
    {
        private static object GetValue(PropertyDescriptor property, object propertyOwner, bool useConvertion)
        {
            // With conversion on, the value comes back in its display form, usually a string,
            // rather than as the raw object.
            if (useConvertion)
            {
                return ConvertToInUIEditor(property, property.GetValue(propertyOwner));
            }
            else
            {
                return property.GetValue(propertyOwner);
            }
        }

        private static bool SetVavue(PropertyDescriptor property, object propertyOwner, object val)
        {
            try
            {
                // Any exception the setter throws is turned into false.
                property.SetValue(propertyOwner, val);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static object GetValue(IList<PropertyDescriptor> properties, Object[] propertyOwners, bool useConvertion)
        {
            // The first owner's value is the reference. properties needs at least as many entries
            // as owners, and neither array may be empty.
            object val = GetValue(properties[0], propertyOwners[0], useConvertion);

            // A null first value returns null without checking the other owners.
            if (val == null)
            {
                return null;
            }
            // The loop starts at 0, so the first owner is compared with itself. For example,
            // values 5, 5, 7 return the "Different" marker at the third owner, while 5, 5, 5
            // return 5.
            for (int i = 0; i < propertyOwners.Length; i++)
            {
                object ownerValue = GetValue(properties[i], propertyOwners[i], useConvertion);

                // With conversion on, this mostly compares display strings, so two values with the
                // same text count as equal.
                if (!val.Equals(ownerValue))
                {
                    return "*" + Brilelio.Properties.Resources.Different + "*";
                }
            }
            return val;
        }

        public static object[] GetValues(PropertyDescriptor[] properties, Object[] propertyOwners, bool useConvertion)
        {
            // One entry per owner, in owner order, with no comparison between them.
            object[] vals = new object[propertyOwners.Length];

            for (int i = 0; i < propertyOwners.Length; i++)
            {
                vals[i] = GetValue(properties[i], propertyOwners[i], useConvertion);
            }
            return vals;
        }

        public static bool[] SetVavues(PropertyDescriptor[] properties, Object[] propertyOwners, object val)
        {
            // The same value is written to every owner. A failure on one owner does not stop the
            // rest and shows as false at that owner's index.
            bool[] succ = new bool[propertyOwners.Length];

            for (int i = 0; i < propertyOwners.Length; i++)
            {
                if (!SetVavue(properties[i], propertyOwners[i], val))
                {
                    succ[i] = false;
                }
                else
                {
                    succ[i] = true;
                }
            }
            return succ;
        }

        public static object ConvertToInUIEditor(PropertyDescriptor property, object propObjVal)
        {
            // A null descriptor or null value gives null. A missing converter, or one that cannot
            // produce a string, leaves the value unchanged.
            if (property == null || propObjVal == null)
            {
                return null;
            }
            if (property.Converter == null)
            {
                return propObjVal;
            }
            object val;

            if (property.Converter.CanConvertTo(null, typeof(string)))
            {
                try
                {
                    // Uses a null context and the culture from Pelvira.Util.GetCulture(); a
                    // converter that throws leaves the raw value.
                    val = property.Converter.ConvertTo(null, Pelvira.Util.GetCulture(), propObjVal, typeof(string));
                }
                catch(Exception)
                {
                    val = propObjVal;
                }
            }
            else
            {
                return propObjVal;
            }
            return val;
        }

        public static object ConvertFromInUIEditor(PropertyDescriptor property, object propObjVal)
        {
            if (property == null || propObjVal == null)
            {
                return null;
            }
            if (property.Converter == null)
            {
                return propObjVal;
            }

            object val;
            // Only strings are parsed; any other object is returned as it is.
            if (propObjVal is string && property.Converter.CanConvertFrom(null, typeof(string)))
            {
                try
                {
                    val = property.Converter.ConvertFrom(null, Pelvira.Util.GetCulture(), propObjVal);
                }
                catch (Exception)
                {
                    // A string the converter rejects comes back unchanged, so callers still get
                    // text rather than null. For example, "abc" for an Int32 property stays "abc".
                    val = propObjVal;
                }
            }
            else
            {
                return propObjVal;
            }
            return val;
        }
    }
}
