/*
 * Supplies a custom property set to component-model consumers such as property grids. Descriptors
 * are stored by name in a dictionary, and both GetProperties overloads return a fresh collection
 * of all of them, regardless of any attribute filter.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.ComponentModel;
using System.Windows;


namespace McKM.UI
{
    public class KmModelTypeDescriptor : System.ComponentModel.CustomTypeDescriptor
    {
        /// <summary>
        /// Keyed by PropertyDescriptor.Name, so there is at most one descriptor per system name.
        /// </summary>
        private Dictionary<string, System.ComponentModel.PropertyDescriptor> m_items = new Dictionary<string, PropertyDescriptor>();
        public KmModelTypeDescriptor()
        {
        }

         
        public override PropertyDescriptorCollection GetProperties()
        {
            return  GetProperties(null);
        }
        public override PropertyDescriptorCollection GetProperties( Attribute[] attributes )
        {

            // Attributes are ignored, and the order follows Dictionary enumeration, which is not
            // guaranteed to match insertion order.
            return  new PropertyDescriptorCollection(m_items.Values.ToArray()) ;

        }

        public PropertyDescriptor GetProperty( string sysName )
        {
            PropertyDescriptor propFound  ;

            if( false ==  m_items.TryGetValue( sysName , out propFound ) )
                    return null ;

             return propFound ;
        }

        public bool AddProperty( PropertyDescriptor propToAdd )
        {
            // A duplicate name leaves the existing descriptor in place and returns false.
            if ( m_items.ContainsKey( propToAdd.Name ) )
                return false;
            m_items.Add(  propToAdd.Name ,  propToAdd );
            return true;
        }
        public bool RemoveProperty( string propToRemoveName )
        {
            if ( false == m_items.ContainsKey( propToRemoveName ) )
                return false;
            // Returns false for an unknown name instead of throwing.
            return m_items.Remove(propToRemoveName);
        }

    }
}
