/*
 * Chooses the cell template for one storey plan column of the occurrence table. Each instance is
 * tied to one column through ColumnIndex, which Clone sets. For a catalog row, it colours that
 * column's storey plan and returns a template that shows the row's Items entry at that index.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Controls;
using Pelvira.Architecture.ViewModels;

namespace Pelvira.Architecture.Controls
{
    internal class OcurrenceItemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate ReferenceTemplate 
        { 
            get; 
            set; 
        }
        public DataTemplate MasterTemplate 
        { 
            get; 
            set; 
        }
        public SolidColorBrush EvenColumnBrush
        {
            get;
            set;
        }
        public SolidColorBrush CurrentStoreyPlanColumnBrush
        {
            get;
            set;
        }
        public Int32 ColumnIndex
        {
            get;
            set;
        }
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var catalog = item as CatalogItemViewModel;
            if (catalog == null)
                return null;

            // Colouring changes the shared storey plan itself. The current storey takes precedence
            // over an even storey, and any other storey keeps its existing BackgroundBrush.
            if (ColumnIndex == catalog.Owner.CurrentStoreyPlanItemIndex)
                catalog.Owner.StoreyPlans[ColumnIndex].BackgroundBrush = this.CurrentStoreyPlanColumnBrush;
            else if (catalog.Owner.StoreyPlans[ColumnIndex].IsEvenStorey)
                catalog.Owner.StoreyPlans[ColumnIndex].BackgroundBrush = this.EvenColumnBrush;

            // For ColumnIndex 2 the cell shows the row's Items[2] through ReferenceTemplate.
            return GeneratePropertyBoundTemplate("Items[" + ColumnIndex + "]", this.ReferenceTemplate);
        }
        /// <summary>
        /// Templates and brushes are assigned by reference, so all clones share the same brush
        /// objects; only the column index differs.
        /// </summary>
        public OcurrenceItemTemplateSelector Clone(Int32 index)
        {
            return new OcurrenceItemTemplateSelector() 
            {
                ReferenceTemplate = this.ReferenceTemplate,
                MasterTemplate = this.MasterTemplate,
                EvenColumnBrush = this.EvenColumnBrush,
                CurrentStoreyPlanColumnBrush = this.CurrentStoreyPlanColumnBrush,
                ColumnIndex = index
            };
        }
        private DataTemplate GeneratePropertyBoundTemplate(string property, DataTemplate template)
        {
            // Create the VisualTree to be rendered for the DataTemplate
            // A <ContentPresenter> with Content bound to the "property" path
            FrameworkElementFactory cp =
              new FrameworkElementFactory(typeof(ContentPresenter));
            cp.SetValue(ContentPresenter.ContentTemplateProperty, template);
            // The binding sets no source, so the path is resolved against the cell's DataContext,
            // which is the row item.
            cp.SetBinding(ContentPresenter.ContentProperty, new Binding(property));

            // Create the DataTemplate using the VisualTree
            return new DataTemplate { VisualTree = cp };
        }
    }
}
