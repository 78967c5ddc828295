/*
 * Provides a live view of a style's properties without copying them. Values stay in the style's
 * NodeStorage, and each access wraps them in StyleProperty descriptors built on demand. Own
 * properties come first. After them come the parent style's properties that this style does not
 * redefine, as read-only inherited copies. The parent's list already includes its own ancestors,
 * so inheritance reaches up the whole chain. Nothing is cached, so every enumeration or lookup
 * rereads storage and walks the parents again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Pelvira.Architecture
{
    internal sealed class StylePropertyCollection : IStylePropertyCollection
    {
        private enum PropertyInitAction
        {
            Add,
            Remove
        }

        /// <summary>
        /// The owning style, whose NodeStorage holds every value this collection exposes.
        /// </summary>
        private readonly StyleNode _style;

        public StylePropertyCollection(StyleNode style)
        {
            _style = style;
        }

        public void Add(string propertyName, object value)
        {
            // value не может быть null, нет способа определить тип такого свойства
            // также, если свойство yже объявлено в владельце - не переопределяем
            if (value == null || _style.NodeStorage.GetPrjPropertyNames().Contains(propertyName))
            {
                return;
            }

            // Add never overwrites an existing name. For a new name, the runtime type of the value
            // picks the descriptor type, and enum types become int.
            StyleProperty actualProperty = WrapStyleProperty(propertyName, value.GetType());
            if (actualProperty == null)
            {
                return;
            }
            // The value is written through the descriptor, which applies its Converter before
            // storing.
            actualProperty.SetValue(value);
        }

        public void Remove(string propertyName)
        {
            // Only this style's storage is touched. A property of the same name in a parent style
            // still appears through Items and GetProperty afterwards.
            _style.NodeStorage.RemovePrjProperty(propertyName);
        }

        public bool Has(string propertyName)
        {
            // Has also counts inherited properties. HasOwn checks only this style's storage and
            // excludes the names in PrjNodeProperties.
            return Items.Any(prop => prop.Name == propertyName);
        }

        public bool HasOwn(string propertyName)
        {
            return GetOwnProperty(propertyName) != null;
        }

        public StyleProperty GetProperty(string propertyName)
        {
            StyleProperty styleProperty = GetOwnProperty(propertyName);
            if (styleProperty != null)
            {
                return styleProperty;
            }

            // The parent's properties are searched through its whole parent chain, as Items lists
            // them, and a match is returned as a read-only inherited copy.
            StyleNode parentStyle = _style.ParentStyle;
            StylePropertyCollection parentStyleProperties = parentStyle?.StyleProperties;
            if (parentStyleProperties != null)
            {
                styleProperty = parentStyleProperties.GetProperty(propertyName);
                if (styleProperty != null)
                {
                    return styleProperty.CloneAsInhereted();
                }
            }
            return null;
        }

        public IEnumerator<StyleProperty> GetEnumerator()
        {
            // Items already yields StyleProperty, so the Cast changes nothing.
            return Items.Cast<StyleProperty>().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private IEnumerable<StyleProperty> Items
        {
            get
            {
                // A new list is built on every call.
                var items = new List<StyleProperty>();

                foreach (string propertyName in _style.NodeStorage.GetPrjPropertyNames())
                {
                    // If a name repeats, the first occurrence wins.
                    if (items.Any(prop => prop.Name == propertyName))
                    {
                        continue;
                    }

                    // Names in PrjNodeProperties and stored nulls give null here, so they are left
                    // out.
                    StyleProperty property = GetOwnProperty(propertyName);
                    if (property != null)
                    {
                        AddToItemsCache(items, property);
                    }
                }

                // добавляем явяно объявленные в родительском стиле
                StyleNode parentStyle = _style.ParentStyle;
                if (parentStyle != null)
                {
                    // Same-named parent entries are skipped, so own properties shadow inherited
                    // ones. Entries the parent already marks as inherited are reused as they are.
                    // All others are cloned as inherited, which makes them read-only.
                    foreach (StyleProperty property in parentStyle.StyleProperties)
                    {
                        if (items.Any(prop => prop.Name == property.Name))
                        {
                            continue;
                        }

                        if (property.IsInhereted)
                        {
                            AddToItemsCache(items, property);
                        }
                        else
                        {
                            AddToItemsCache(items, property.CloneAsInhereted());
                        }
                    }
                }

                return items;
            }
        }

        private void AddToItemsCache(List<StyleProperty> items, StyleProperty property)
        {
            // в такой реализации нет кэша, так что эта функция не делает практически ничего

            items.Add(property);
        }

        private StyleProperty GetOwnProperty(string propertyName)
        {
            if (StyleNode.PrjNodeProperties.Contains(propertyName))
            {
                return null;
            }

            // The stored value is read only to learn its runtime type. A null value counts as an
            // absent property.
            var propValue = _style.NodeStorage.GetPrjProperty(propertyName);
            if (propValue != null)
            {
                return WrapStyleProperty(propertyName, propValue.GetType());
            }
            else
            {
                return null;
            }
        }

        private StyleProperty WrapStyleProperty(string propertyName, Type propertyType)
        {
            if (string.IsNullOrEmpty(propertyName))
            {
                // такого свойства нет, не создаем его дубликат
                return null;
            }

            // These names get fixed descriptors whatever the stored type. material_layers_id
            // resolves through the category's material group, Template is read-only and mandatory,
            // and template_id is hidden from browsing.
            switch (propertyName)
            {
                // задаем тип свойства через производный от StyleProperty класс. Это позволяет 
                // создавать стиле-специфичные свойства на уровне PropertyDescriptor
                case "material_layers_id":
                    return new MaterialLayerCollectionStyleProperty(propertyName, _style, _style.Project.MaterialsRoot.GetMaterialGroup(_style.Category));
                case "Template":
                    StyleProperty propertyTemplate = new StyleProperty(_style, propertyName, propertyType);
                    propertyTemplate.SetDisplayName("Template");
                    propertyTemplate.SetIsReadOnly(true);
                    propertyTemplate.IsOptional = false;
                    return propertyTemplate;
                case "template_id":
                    StyleProperty propertyId = new StyleProperty(_style, propertyName, propertyType);
                    propertyId.SetIsBrowsable(false);
                    return propertyId;
            }

            // Enum types are mapped to int, matching the int values that FitsStyle compares
            // against.
            if (typeof(Enum).IsAssignableFrom(propertyType))
            {
                propertyType = typeof(int);
            }

            TypeConverter typeConverter = null;

            // With a null converter, StyleProperty.Converter falls back to the base descriptor's
            // converter.
            StyleProperty productProperty = new StyleProperty(_style, propertyName, propertyType, typeConverter);
            // применяем данные локализации.
            InitStylePropertyDisplayName(productProperty);
            return productProperty;
        }

        private void InitStylePropertyDisplayName(StyleProperty styleProperty)
        {
            // Localization is optional. A missing solution, localizer or translation leaves the
            // default display name in place.
            SolutionNode solution = _style.Solution;
            if (solution == null)
            {
                return;
            }

            PropertyNameLocalizerNode localizerNode = solution.PropertyNamesLocalizer;
            if (localizerNode == null)
            {
                return;
            }

            string localizedPropName = localizerNode.GetPropertyDisplayName(styleProperty.Name);
            if (localizedPropName != null)
            {
                styleProperty.SetDisplayName(localizedPropName);
            }
        }
    }
}
