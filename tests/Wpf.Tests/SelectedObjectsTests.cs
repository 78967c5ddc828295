/*
 * Checks SelectedObjectsTypeDescriptor, which merges the properties of several objects into one
 * set of descriptors. A property is offered only when every object has it with the same type, and
 * differing values read as null. A value that is set is written to each object.
 */
using System.ComponentModel;
using System.Linq;
using Pelvira.Wpf.Controls.PropertyGrid;
using Xunit;

namespace Wpf.Tests
{
    /// <summary>
    /// Editing several selected objects at once through SelectedObjectsTypeDescriptor.
    /// </summary>
    public class SelectedObjectsTests
    {
        /// <summary>
        /// Layers is int here but double in Slab, so it is not shared.
        /// </summary>
        public class Wall
        {
            public string Name { get; set; }
            public double Width { get; set; }
            public int Layers { get; set; }
        }

        public class Slab
        {
            public double Width { get; set; }
            public string Name { get; set; }
            public double Layers { get; set; }
            /// <summary>
            /// Material exists only in Slab and is read-only there.
            /// </summary>
            [ReadOnly(true)] public string Material { get; set; }
        }

        [Fact]
        public void OnlyPropertiesOfTheSameNameAndTypeInEveryObjectAreOffered()
        {
            var descriptor = new SelectedObjectsTypeDescriptor(new object[] { new Wall(), new Slab() });

            // Layers differs in type and Material exists in one object only; the first object
            // gives the order.
            Assert.Equal(new[] { "Name", "Width" }, descriptor.GetProperties().Cast<PropertyDescriptor>().Select(p => p.Name));
            // A single object gives null instead of a property collection.
            Assert.Null(new SelectedObjectsTypeDescriptor(new object[] { new Wall() }).GetProperties());
        }

        [Fact]
        public void DifferentValuesReadAsNullAndASetValueReachesEveryObject()
        {
            var walls = new[] { new Wall { Width = 200 }, new Wall { Width = 300 }, new Wall { Width = 200 } };
            var width = new SelectedObjectsTypeDescriptor(walls).GetProperties()["Width"];

            Assert.True(((IDifferentValuesPropertyDescriptor)width).IsValuesDifferent());
            // Widths 200, 300 and 200 differ, so the value reads as null; the component passed is
            // null, and the value comes from the selected objects.
            Assert.Null(width.GetValue(null));

            width.SetValue(null, 250.0);

            Assert.All(walls, w => Assert.Equal(250.0, w.Width));
            // After the write all widths are 250, so the values no longer differ.
            Assert.False(((IDifferentValuesPropertyDescriptor)width).IsValuesDifferent());
            Assert.Equal(250.0, width.GetValue(null));
        }

        [Fact]
        public void APropertyReadOnlyInOneObjectIsReadOnlyForAll()
        {
            var material = new SelectedObjectsTypeDescriptor(new object[] { new Slab(), new Slab() }).GetProperties()["Material"];
            var name = new SelectedObjectsTypeDescriptor(new object[] { new Slab(), new Wall() }).GetProperties()["Name"];

            Assert.True(material.IsReadOnly);
            Assert.False(name.IsReadOnly);
        }
    }
}
