using System.Collections;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;

namespace Pelvira.Wpf.Controls.McGanttChart
{
    /// <summary>
    /// Canvas of the chart's background and links: it shows the visuals of the items of
    /// ItemsSource. While DelayUpdate is set, changes of the items wait and are shown at once
    /// when it is cleared.
    /// </summary>
    public class McVirtualCanvas : Canvas
    {
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(McVirtualCanvas),
                new PropertyMetadata(null, ItemsSourceChangedCallback));

        private bool _delayUpdate;
        private bool _updatePending;

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public bool DelayUpdate
        {
            get { return _delayUpdate; }
            set
            {
                _delayUpdate = value;
                if (!_delayUpdate && _updatePending)
                    UpdateChildren();
            }
        }

        private static void ItemsSourceChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var canvas = (McVirtualCanvas)sender;
            var oldItems = e.OldValue as INotifyCollectionChanged;
            if (oldItems != null) oldItems.CollectionChanged -= canvas.ItemsOnCollectionChanged;
            var newItems = e.NewValue as INotifyCollectionChanged;
            if (newItems != null) newItems.CollectionChanged += canvas.ItemsOnCollectionChanged;
            canvas.UpdateChildren();
        }

        private void ItemsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (DelayUpdate)
                _updatePending = true;
            else
                UpdateChildren();
        }

        private void UpdateChildren()
        {
            _updatePending = false;
            Children.Clear();
            if (ItemsSource == null)
                return;
            foreach (IMcVirtualCanvasChild child in ItemsSource)
                Children.Add(child.Visual);
        }
    }
}
