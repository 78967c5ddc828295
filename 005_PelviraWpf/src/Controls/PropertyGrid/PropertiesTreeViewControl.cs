/*
 * Displays property-grid rows in a tree and tells outer code, through two bubbling routed events,
 * when a row container is set up or torn down. Items that are already PropertyItemBase act as
 * their own containers. For a CollectionViewGroup, the events are also raised for each
 * PropertyItemBase inside the group, with the group passed as the item. Prepare events fire after
 * the base preparation and clear events fire before the base cleanup, so handlers see a container
 * still tied to its item.
 */
namespace Pelvira.Wpf.Controls.PropertyGrid
{
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Controls;

    public class PropertiesTreeViewControl : TreeView
    {
        /// <summary>
        /// Bubbles from the tree up through its ancestors, so any enclosing element can listen for
        /// it with AddHandler.
        /// </summary>
        internal static readonly RoutedEvent PreparePropertyItemEvent = EventManager.RegisterRoutedEvent(
            "PreparePropertyItem", RoutingStrategy.Bubble, typeof(PropertyItemEventHandler), typeof(PropertiesTreeViewControl));

        /// <summary>
        /// Wraps AddHandler and RemoveHandler so that C# += and -= subscribe to the routed event on
        /// this control instance.
        /// </summary>
        internal event PropertyItemEventHandler PreparePropertyItem
        {
            add
            {
                this.AddHandler(PropertiesTreeViewControl.PreparePropertyItemEvent, value);
            }
            remove
            {
                this.RemoveHandler(PropertiesTreeViewControl.PreparePropertyItemEvent, value);
            }
        }

        private void RaisePreparePropertyItemEvent(PropertyItemBase propertyItem, object item)
        {
            this.RaiseEvent(new PropertyItemEventArgs(PropertiesTreeViewControl.PreparePropertyItemEvent, this, propertyItem, item));
        }

        internal static readonly RoutedEvent ClearPropertyItemEvent = EventManager.RegisterRoutedEvent(
            "ClearPropertyItem", RoutingStrategy.Bubble, typeof(PropertyItemEventHandler), typeof(PropertiesTreeViewControl));

        internal event PropertyItemEventHandler ClearPropertyItem
        {
            add
            {
                this.AddHandler(PropertiesTreeViewControl.ClearPropertyItemEvent, value);
            }
            remove
            {
                this.RemoveHandler(PropertiesTreeViewControl.ClearPropertyItemEvent, value);
            }
        }

        private void RaiseClearPropertyItemEvent(PropertyItemBase propertyItem, object item)
        {
            this.RaiseEvent(new PropertyItemEventArgs(PropertiesTreeViewControl.ClearPropertyItemEvent, this, propertyItem, item));
        }

        /// <summary>
        /// Items of type PropertyItemBase are shown as they are; any other item, such as a group,
        /// gets a generated container.
        /// </summary>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is PropertyItemBase;
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            // The base preparation runs first, so the tree has finished setting up the container
            // before any handler runs.
            base.PrepareContainerForItemOverride(element, item);

            var propertyItem = element as PropertyItemBase ?? element as PropertyItemBase;
            if (propertyItem != null)
            {
                this.RaisePreparePropertyItemEvent(propertyItem, item);
            }

            // For a group row, each inner PropertyItemBase is announced as well, with the group
            // itself as the item; other entries in the group are skipped.
            var collectionViewGroup = item as CollectionViewGroup;
            if (collectionViewGroup != null)
            {
                foreach (object inner in collectionViewGroup.Items)
                {
                    var innerPropertyItem = inner as PropertyItemBase;
                    if (innerPropertyItem != null)
                    {
                        this.RaisePreparePropertyItemEvent(innerPropertyItem, item);
                    }
                }
            }
        }

        /// <summary>
        /// This mirrors preparation, but the notifications go out before the base cleanup, so
        /// handlers can still read the container and the item together.
        /// </summary>
        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            var propertyItem = element as PropertyItemBase;
            if (propertyItem != null)
            {
                this.RaiseClearPropertyItemEvent(propertyItem, item);
            }

            var collectionViewGroup = item as CollectionViewGroup;
            if (collectionViewGroup != null)
            {
                foreach (object inner in collectionViewGroup.Items)
                {
                    var innerPropertyItem = inner as PropertyItemBase;
                    if (innerPropertyItem != null)
                    {
                        this.RaiseClearPropertyItemEvent(innerPropertyItem, item);
                    }
                }
            }

            base.ClearContainerForItemOverride(element, item);
        }
    }
}
