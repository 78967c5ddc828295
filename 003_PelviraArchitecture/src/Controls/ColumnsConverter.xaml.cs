/*
 * Builds the GridView columns for the storey plan table from a list of storey plan view models.
 * The result has one fixed first column plus one column per storey plan. Each column gets its own
 * clone of the cell selector, which carries that column's index. Each column's header is bound
 * through the enclosing OcurrenceTableWindow.
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;
using System.Globalization;
using Pelvira.Architecture.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Pelvira.Architecture.Controls
{
    internal class ColumnsConverter : IValueConverter
    {
        public System.Windows.Controls.DataTemplateSelector CellTemplateSelector
        {
            get;
            set;
        }
        public DataTemplate FirstColumnTemplate
        {
            get;
            set;
        }
        public DataTemplate FirstColumnHeaderTemplate
        {
            get;
            set;
        }
        public DataTemplate ColumnHeaderTemplate
        {
            get;
            set;
        }

        /// <summary>
        /// Only the list's count matters here: three items give four columns, the 150-wide first
        /// column plus 50-wide columns for indexes 0, 1 and 2.
        /// </summary>
        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            List<StoreyPlanItemViewModel> items = value as List<StoreyPlanItemViewModel>;
            // Yields no columns at all when the value is not a storey plan list or no cell
            // selector has been set.
            if (items == null || this.CellTemplateSelector == null)
                return null;

            GridViewColumnCollection result = new GridViewColumnCollection();
            GridViewColumn firstColumn = new GridViewColumn() { Width = 150.0, CellTemplate = this.FirstColumnTemplate };

            result.Add(firstColumn);

            for (Int32 index = 0; index < items.Count; index++)
            {
                // The cast throws unless the cell selector is an OcurrenceItemTemplateSelector;
                // for index 1 the header binds to DataContext.StoreyPlans[1].
                GridViewColumn nextColumn = new GridViewColumn()
                {
                    CellTemplateSelector = ((OcurrenceItemTemplateSelector)this.CellTemplateSelector).Clone(index),
                    HeaderTemplate = GeneratePropertyBoundTemplate2("DataContext.StoreyPlans[" + index + "]", this.ColumnHeaderTemplate),
                    Width = 50.0
                };
                result.Add(nextColumn);
            }

            return result;
        }
        private DataTemplate GeneratePropertyBoundTemplate2(string property, DataTemplate template)
        {   
            FrameworkElementFactory cp =
              new FrameworkElementFactory(typeof(ContentPresenter));
            cp.SetValue(ContentPresenter.ContentTemplateProperty, template);

            // FindAncestor at level 1 finds the nearest OcurrenceTableWindow above the header, so
            // the path reads that window's DataContext instead of the header's own.
            Binding b = new Binding(property)
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(Pelvira.Architecture.OcurrenceTableWindow), 1)
            };
            cp.SetBinding(ContentPresenter.ContentProperty, b);

            // Create the DataTemplate using the VisualTree
            return new DataTemplate { VisualTree = cp };
        }
        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            throw new InvalidOperationException("IsNullConverter can only be used OneWay.");
        }
    }
}
