using System;
using System.Windows;
using System.Windows.Media;

namespace Pelvira.Wpf.Extensions
{
    /// <summary>
    /// Walks of the visual tree.
    /// </summary>
    public static class DependencyObjectExtensions
    {
        /// <summary>
        /// The nearest ancestor of type T (through the logical parent where an element has no
        /// visual one, as in a popup), or null.
        /// </summary>
        public static T FindVisualParent<T>(this DependencyObject element) where T : DependencyObject
        {
            DependencyObject parent = GetParent(element);
            while (parent != null)
            {
                if (parent is T found)
                    return found;
                parent = GetParent(parent);
            }
            return null;
        }

        /// <summary>
        /// The first descendant of type T, breadth first, or null.
        /// </summary>
        public static T FindVisualChild<T>(this DependencyObject element) where T : DependencyObject
        {
            return FindVisualChild<T>(element, child => true);
        }

        /// <summary>
        /// The first descendant of type T that matches, breadth first, or null.
        /// </summary>
        public static T FindVisualChild<T>(this DependencyObject element, Func<T, bool> match) where T : DependencyObject
        {
            var queue = new System.Collections.Generic.Queue<DependencyObject>();
            queue.Enqueue(element);
            while (queue.Count > 0)
            {
                DependencyObject current = queue.Dequeue();
                if (!(current is Visual) && !(current is System.Windows.Media.Media3D.Visual3D))
                    continue;
                int count = VisualTreeHelper.GetChildrenCount(current);
                for (int i = 0; i < count; i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(current, i);
                    if (child is T found && match(found))
                        return found;
                    queue.Enqueue(child);
                }
            }
            return null;
        }

        /// <summary>
        /// The position of the element's top left corner in the coordinates of an ancestor.
        /// </summary>
        public static Point GetLocationInVisual(this UIElement element, Visual ancestor)
        {
            return element.TransformToAncestor(ancestor).Transform(new Point(0, 0));
        }

        private static DependencyObject GetParent(DependencyObject element)
        {
            if (element is Visual || element is System.Windows.Media.Media3D.Visual3D)
            {
                DependencyObject parent = VisualTreeHelper.GetParent(element);
                if (parent != null)
                    return parent;
            }
            return LogicalTreeHelper.GetParent(element);
        }
    }
}
