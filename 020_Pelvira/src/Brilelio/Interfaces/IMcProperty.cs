using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;

using Pelvira;
using Pelvira.Units;

namespace Brilelio.Interfaces
{
    /// <summary>
    /// Contract for a property shown and edited in a property grid. The component-taking members
    /// match those the grid calls on a PropertyDescriptor.
    /// </summary>
    public interface IMcProperty
    {
        /// <summary>
        /// Gets attribute to work with extended attributes.
        /// </summary>
        /// <returns>Object wiyh extended attributes.</returns>
        ExAttributesProperties ExtendedAtributes { get; }
        
        /// <summary>
        /// Get value last value of property or required value.
        /// </summary>
        /// <returns>Value of property.</returns>
        object GetValue();
        /// <summary>
        /// Gets value of property with required editor.
        /// </summary>
        /// <returns>Object value.</returns>
        object GetValue(object component);

        /// <summary>
        /// Set value of property. 
        /// </summary>
        /// <param name="val">Value to set.</param>
        void SetValue(object val);
        /// <summary>
        /// Set value of property in the component.
        /// </summary>
        /// <param name="component">Component in what the poperty needed to set.</param>
        /// <param name="val">Value to set.</param>
        void SetValue(object component, object val);

        /// <summary>
        /// Indicates, should data be serializated by browser.
        /// </summary>
        /// <param name="component">Entity that is displayed in browser.</param>
        /// <returns>Bool value.</returns>
        bool ShouldSerializeValue(object component);
        /// <summary>
        /// Make property value default.
        /// </summary>
        /// <param name="component">Object that owns property.</param>
        void ResetValue(object component);

        /// <summary>
        /// Indicates, is property have standard editing form.
        /// </summary>
        /// <param name="component">Object that contains property..</param>
        /// <returns>Bool value.</returns>
        bool CanResetValue(object component);

        /// <summary>
        /// Outputs list of standard string values for camboboxes.
        /// </summary>
        /// <returns>IListCollection - value supportable by PropertyGrid.</returns>
        System.Collections.ICollection GetStandardValues();

        /// <summary>
        /// Outputs list of standartd values for camboboxes.
        /// </summary>
        /// <returns>List of string with values.</returns>
        List<string> GetStandardStringValues();

        /// <summary>
        /// Object with an existing editor type will be returned to the browser.
        /// </summary>
        /// <param name="editorBaseType">Object witch will be given as browser editor value.</param>
        /// <returns>Result will be any type have to derive from System.Type or null.</returns>
        object GetEditor(Type editorBaseType);

        /// <summary>
        /// Adds required attribute.
        /// </summary>
        /// <param name="attr">Attribute to add.</param>
        void AddAttribute(Attribute attr);

        /// <summary>
        /// Attribute that indicates to PropertyBrowser that data have to be edided or not.
        /// </summary>
        bool IsReadOnly { get;}
        /// <summary>
        /// Attribute that returns type system.Type for property browser
        /// </summary>
        Type PropertyType { get;}
        /// <summary>
        /// Converter will tranform property value to special type.
        /// </summary>
        TypeConverter Converter { get;}
        /// <summary>
        /// Unit category will used by Tconverter to transform values to type McPropoerty.
        /// </summary>
        MeasureCategory UnitCategory {get;}
        /// <summary>
        /// Unit name will used by Tconverter to transform values to type McPropoerty.
        /// </summary>
        Name UnitName {get;}
        /// <summary>
        /// Type of the entity data.
        /// </summary>
        Type ComponentType {get;}
        /// <summary>
        /// Data source.
        /// </summary>
        object Source { get;}
    }
}
