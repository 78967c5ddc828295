/*
 * Wraps an existing property descriptor so that it reads as read-only and carries one
 * style-property attribute marked optional, not active and not inherited.
 */
using System;
using System.ComponentModel;
using Pelvira.Architecture.ComponentModel;

namespace Pelvira.Architecture
{
    internal class OptionalStyleProperty : PropertyDescriptorDecoratorBase
    {
        public OptionalStyleProperty(PropertyDescriptor property) : base(property) { }

        public override bool IsReadOnly { get { return true; } }
        public override AttributeCollection Attributes
        {
            get
            {
                // A new collection holding only this attribute is built on every read, so none of
                // the wrapped descriptor's own attributes appear.
                var attributesCollection = new AttributeCollection(
                    new Attribute[] { new StylePropertyAttribute(true, false, false) });

                return attributesCollection;
            }
        }
    }
}
