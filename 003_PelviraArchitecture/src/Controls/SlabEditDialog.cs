/*
 * Code-behind for the slab edit window, which persists its position, size and focus. Grid edits go
 * from the property grid to the SlabBaseEditDialogViewModel data context through
 * OnSlabPropertyEdited. Refreshes come back through IManagedDialog.ReceiveEvent, which redraws
 * MainPropertyGrid when an UpdateSlabPropertyValuesMessage arrives. A combo box re-reads its items
 * each time it drops down.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using Pelvira.Architecture.ViewModels;

using Pelvira.Wpf.Controls;
using Pelvira.Wpf.Controls.PropertyGrid;
using Pelvira.Wpf;

namespace Pelvira.Architecture.Controls
{
	/// <summary>
	/// Interaction logic for SlabEditDialog.xaml
	/// </summary>
	public partial class SlabEditDialog : Pelvira.Wpf.McWindow, IManagedDialog
	{
		#region Constructors

		public SlabEditDialog()
		{
			this.InitializeComponent();

            Loaded += CommonWindow_Loaded;
		} 

		#endregion
        #region Properties

        protected override Pelvira.Wpf.Extensions.WindowPersistedParameters PersistedParameters 
        {
            get { 
                return Pelvira.Wpf.Extensions.WindowPersistedParameters.Position | 
                       Pelvira.Wpf.Extensions.WindowPersistedParameters.Size |
                       Pelvira.Wpf.Extensions.WindowPersistedParameters.Focus;
            }
        }

        #endregion

        /// <summary>
        /// An edit is forwarded only when the changed item is the grid's selected, writable item
        /// and the data context is a SlabBaseEditDialogViewModel. Any failed cast or mismatch makes
        /// the call do nothing.
        /// </summary>
        public void SlabPropertyValueChanged(object sender, PropertyValueChangedEventArgs e)
        {
            PropertyItem item = e.OriginalSource as PropertyItem;
            PropertyGrid host = sender as PropertyGrid;

            SlabBaseEditDialogViewModel model = this.DataContext as SlabBaseEditDialogViewModel;

            //Notify model about grid edit in cases when it's aware about changed properties (like PanelLines)
            if (item != null &&
                host != null &&
                model != null &&
                Object.Equals(item, host.SelectedPropertyItem) &&
                !item.IsReadOnly) //Workaround for OK/Cancel buttons highlight
            {
                model.OnSlabPropertyEdited();
            }
        }

        private void EmbeddedElementCaptionDropDown(object sender, EventArgs e)
        {
            ComboBox box = sender as ComboBox;

            if (box == null) return;

            // Re-reads the ItemsSource binding so the drop-down lists current values; if
            // ItemsSource is not bound, nothing is refreshed.
            var bindingExpression = box.GetBindingExpression(ItemsControl.ItemsSourceProperty);

            // Is the items source bound
            if (bindingExpression != null)
            {
                // Update the binding of the items source
                bindingExpression.UpdateTarget();
            }
        }

        /// <summary>
        /// Messages of any other type are ignored.
        /// </summary>
        void IManagedDialog.ReceiveEvent(DialogManagerMessage e)
        {
            if (e is UpdateSlabPropertyValuesMessage)
            {
                MainPropertyGrid.Update();
            }
        }

    }
}
