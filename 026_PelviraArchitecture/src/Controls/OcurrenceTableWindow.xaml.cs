/*
 * Shows a dialog with a table whose rows are catalog items and whose columns after the first are
 * floor plans. ColumnsConverter turns a list of FloorPlanItemViewModel into a
 * GridViewColumnCollection with one fixed first column plus one column per floor plan. Each of
 * those columns gets its own clone of the cell template selector, holding that column's index, and
 * a header bound to the window's DataContext.FloorPlans entry. When a cell is built, the selector
 * sets that floor plan's background brush and wraps ReferenceTemplate so it shows the row's
 * matching Items element. The converter's CellTemplateSelector must be an
 * OcurrenceItemTemplateSelector.
 */
using Pelvira.Architecture.ViewModels;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows;

namespace Pelvira.Architecture.Controls
{
	/// <summary>
	/// Ventana wpf para las oscurrencias
	/// </summary>
	public partial class OcurrenceTableWindow : Pelvira.Wpf.McWindow
	{
		/// <summary>
		/// Constructor for ocurrence table window
		/// </summary>
		public OcurrenceTableWindow()
		{
			InitializeComponent();

			// The shared Loaded handler of the base window is attached once the XAML content
			// exists.
			this.Loaded += Pelvira.Wpf.McWindow.CommonWindow_Loaded;
		}

		private void OkButton_Click(object sender, RoutedEventArgs e)
		{
			// Setting DialogResult closes a window opened with ShowDialog, which then returns
			// true.
			DialogResult = true;
		}

		/// <summary>
		/// Parametros persistentes
		/// </summary>
		protected override Pelvira.Wpf.Extensions.WindowPersistedParameters PersistedParameters
		{
			get
			{
				return (Pelvira.Wpf.Extensions.WindowPersistedParameters)15;
			}
		}
	}
}

#region Selector de template para items de tabla
namespace Pelvira.Architecture.Controls
{
	internal class OcurrenceItemTemplateSelector : DataTemplateSelector
	{
		
		public DataTemplate ReferenceTemplate { get; set; }

		public DataTemplate MasterTemplate { get; set; }

		public SolidColorBrush EvenColumnBrush { get; set; }

		public SolidColorBrush CurrentFloorPlanColumnBrush { get; set; }
		/// <summary>
		/// Index of the floor plan column this selector serves, set by Clone, and used both in
		/// FloorPlans and in the row's Items.
		/// </summary>
		public int ColumnIndex { get; set; }

		public override System.Windows.DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			CatalogItemViewModel adaptedItem = item as CatalogItemViewModel;
			if (adaptedItem == null)
				return null;

			// Every time a cell is templated, the column's brush is set: the current floor plan
			// gets CurrentFloorPlanColumnBrush, even storeys get EvenColumnBrush, and other
			// columns keep their brush.
			if (ColumnIndex == adaptedItem.Owner.CurrentFloorPlanItemIndex)
				adaptedItem.Owner.FloorPlans[ColumnIndex].BackgroundBrush = CurrentFloorPlanColumnBrush;
			else if (adaptedItem.Owner.FloorPlans[ColumnIndex].IsEvenStorey)
				adaptedItem.Owner.FloorPlans[ColumnIndex].BackgroundBrush = EvenColumnBrush;

			// For column 2 the inner binding path is "Items[2]", so the cell shows only that
			// element of the row.
			return GeneratePropertyBoundTemplate(string.Format("Items[{0}]", ColumnIndex), ReferenceTemplate);
		}

		public OcurrenceItemTemplateSelector Clone(int index)
		{
			// Templates and brushes are shared, and only the index differs, so each column gets
			// its own selector.
			OcurrenceItemTemplateSelector clone = new OcurrenceItemTemplateSelector()
			{
				ReferenceTemplate = ReferenceTemplate,
				MasterTemplate = MasterTemplate,
				EvenColumnBrush = EvenColumnBrush,
				CurrentFloorPlanColumnBrush = CurrentFloorPlanColumnBrush,
				ColumnIndex = index
			};
			return clone;
		}

		private DataTemplate GeneratePropertyBoundTemplate(string property, DataTemplate template)
		{
			// Wrapping the template in a ContentPresenter gives it the indexed element as its
			// content instead of the whole row.
			FrameworkElementFactory contentControl = new FrameworkElementFactory(typeof(ContentPresenter));
			contentControl.SetValue(ContentPresenter.ContentTemplateProperty, template);
			contentControl.SetBinding(ContentPresenter.ContentProperty, new Binding(property));

			DataTemplate newTemplate = new DataTemplate() { VisualTree = contentControl };
			return newTemplate;
		}
	}
}
#endregion

namespace Pelvira.Architecture.Controls
{
	internal class ColumnsConverter : IValueConverter
	{
		public DataTemplateSelector CellTemplateSelector { get; set; }

		public DataTemplate FirstColumnTemplate { get; set; }

		public DataTemplate FirstColumnHeaderTemplate { get; set; }

		public DataTemplate ColumnHeaderTemplate { get; set; }

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			List<FloorPlanItemViewModel> columnProcessors = value as List<FloorPlanItemViewModel>;
			// A value of another type gives no columns, and an empty list gives just the first
			// column.
			if (columnProcessors == null || CellTemplateSelector == null)
				return null;

			GridViewColumnCollection columns = new GridViewColumnCollection();

			GridViewColumn column = new GridViewColumn() { Width = 150, CellTemplate = FirstColumnTemplate };
			columns.Add(column);
			for (int i = 0; i < columnProcessors.Count; i++)
			{
				column = new GridViewColumn();
				// The cast throws if the selector is any other DataTemplateSelector.
				column.CellTemplateSelector = ((OcurrenceItemTemplateSelector)CellTemplateSelector).Clone(i);
				// For i = 0 the header binds to "DataContext.FloorPlans[0]" of the window.
				column.HeaderTemplate = GeneratePropertyBoundTemplate2(string.Format("DataContext.FloorPlans[{0}]", i), ColumnHeaderTemplate);
				column.Width = 50;
				columns.Add(column);
			}

			return columns;
		}

		private DataTemplate GeneratePropertyBoundTemplate2(string property, DataTemplate template)
		{
			FrameworkElementFactory contentControl = new FrameworkElementFactory(typeof(ContentPresenter));
			contentControl.SetValue(ContentPresenter.ContentTemplateProperty, template);

			Binding binding = new Binding(property);
			// Headers do not receive row data, so the binding looks up the nearest
			// OcurrenceTableWindow ancestor and reads from its DataContext.
			binding.RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(OcurrenceTableWindow), 1);
			contentControl.SetBinding(ContentPresenter.ContentProperty, binding);

			DataTemplate newTemplate = new DataTemplate() { VisualTree = contentControl };
			return newTemplate;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Conversion only goes from the list to columns, never back.
			throw new InvalidOperationException("IsNullConverter can only be used OneWay.");
		}
	}
}
