/*
 * A property-grid category node: it holds a name, which defaults to "Misc", and an observable list
 * of child property entries, and it disposes those children when it is disposed itself.
 */
#region Using directives

using System;
using System.Collections.ObjectModel;

#endregion

namespace Renlelia.GUI.WPF.McPropertyGrid.Data
{
    /// <summary>
    /// Describes property category in PropertyGrid.
    /// </summary>
    public class wpfPropertyCategory : wpfPropertyBase
    {
        #region Private members

        private readonly String _categoryName;
        /// <summary>
        /// ObservableCollection raises change notifications, so a bound view sees entries being
        /// added or removed; the reference is readonly, but the contents can still change.
        /// </summary>
        private readonly ObservableCollection<wpfPropertyBase> _items = new ObservableCollection<wpfPropertyBase>();

        #endregion

        #region Public methods

        public wpfPropertyCategory()
        {
            _categoryName = "Misc";
        }

        public wpfPropertyCategory(string categoryName)
        {
            _categoryName = categoryName;
        }

        #endregion

        #region Public properties

        public string Category
        {
            get { return _categoryName; }
        }
        public ObservableCollection<wpfPropertyBase> Items
        {
            get { return _items; }
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            // Repeated Dispose calls return here, so the children are never disposed twice.
            if (Disposed)
                return;

            // Children are released only on an explicit Dispose, not on the finalizer path
            // (disposing false), where they may already be gone.
            if (disposing)
            {
                foreach (wpfPropertyBase item in _items)
                    item.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
