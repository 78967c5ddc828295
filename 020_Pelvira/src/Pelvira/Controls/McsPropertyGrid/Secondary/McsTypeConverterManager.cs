/*
 * Reads and writes one property across many selected objects, passing values through each
 * property's TypeConverter when the converter says it can. The descriptor and owner arrays are
 * parallel: entry i of one pairs with entry i of the other, and the loops run over the owners'
 * length. Reads either take the first non-null value or collect all of them. Writes report success
 * for each owner instead of throwing.
 */
using System.ComponentModel;

namespace Pelvira.Controls.McsPropertyGrid.Secondary
{
    internal static class McsTypeConverterManager
    {
        #region set value etc.


        private static object GetValue(PropertyDescriptor property, object propertyOwner)
        {
            TypeConverter converter = property.Converter;

            // When the converter accepts the property's own type, the raw value is passed through
            // ConvertFrom before it is returned; a null value skips the conversion.
            if (converter != null)
            {
                bool canconvfrom = converter.CanConvertFrom(property.PropertyType);
                if (canconvfrom)
                {
                    var result = property.GetValue(propertyOwner);
                    return (result != null) ? converter.ConvertFrom(result) : null;
                }
                else
                    return property.GetValue(propertyOwner);
            }
            else
                return property.GetValue(propertyOwner);
        }


        private static bool SetVavue(PropertyDescriptor property, object propertyOwner, object val)
        {
            TypeConverter converter = property.Converter;

            if (converter == null)
            {
                try
                {
                    property.SetValue(propertyOwner, val);
                }
                catch (System.Exception)
                {
                    return false;
                }

                return true;
            }


            // Any exception from the conversion or the setter becomes false for this owner only.
            try
            {
                bool canconvto = converter.CanConvertTo(property.PropertyType);

                if (canconvto)
                    property.SetValue(propertyOwner, converter.ConvertTo(val, property.PropertyType));
                else
                    property.SetValue(propertyOwner, val);

            }
            catch (System.Exception)
            {
                return false;
            }

            return true;

        }
        #endregion

        public static System.Type GetType(PropertyDescriptor property, object propertyOwner)
        {
            TypeConverter converter = property.Converter;

            if (converter != null)
            {
                bool canconvfrom = converter.CanConvertFrom(property.PropertyType);
                if (canconvfrom)
                {
                    var result = property.GetValue(propertyOwner);
                    // Gives the runtime type of the converted current value, which can differ from
                    // the declared type; with a null value or an unusable converter, the declared
                    // PropertyType is used.
                    return (result != null) ? converter.ConvertFrom(result).GetType() : property.PropertyType;
                }
                else
                    return property.PropertyType;
            }
            else
                return property.PropertyType;
        }


        /// <summary>
        /// Example: owners whose values are null, 5 and 7 give 5.
        /// </summary>
        public static object GetValue(PropertyDescriptor[] properties, object[] propertyOwners)
        {
            for (int i = 0; i < propertyOwners.Length; ++i)
            {
                var res = GetValue(properties[i], propertyOwners[i]);
                if (res != null)
                    return res;
            }

            return null;
        }


        public static object[] GetValues(PropertyDescriptor[] properties, object[] propertyOwners)
        {
            var values = new object[propertyOwners.Length];
            for (int i = 0; i < propertyOwners.Length; ++i)
            {
                values[i] = GetValue(properties[i], propertyOwners[i]);
            }

            return values;
        }


        /// <summary>
        /// The same val goes to every owner; with two owners where the first setter throws, the
        /// result is {false, true}.
        /// </summary>
        public static bool[] SetVavues(PropertyDescriptor[] properties, object[] propertyOwners, object val)
        {
            bool[] res = new bool[propertyOwners.Length];
            for (int i = 0; i < propertyOwners.Length; ++i)
            {
                if (!SetVavue(properties[i], propertyOwners[i], val))
                    res[i] = false;
                else
                    res[i] = true;
            }

            return res;
        }



    }
}
