/*
 * An abstract base for tree builders: subclasses supply the root nodes, the children of a node and
 * the image for a type. Two static helpers format display names, and an empty message class is
 * declared beside it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using Pelvira.Architecture.Models;
using Pelvira.Architecture.ViewModels;
using Pelvira.Wpf.ViewModels;

namespace Pelvira.Architecture.ViewModels
{
    public class DialogManagerMessage
    {
    }

    internal abstract class TreeBuilderBase : IProjectTreeViewModelBuilder
    {
        public abstract IEnumerable<TreeNodeViewModel> BuildProjectTreeViewModel(IObservableSolutionNode solution, SolutionTreeViewModel creatingParent);

        public abstract IEnumerable<TreeNodeViewModel> GetChildren(IItemsSourceViewModel objectVm);

        public abstract ImageSource GetImage(Type type);

        /// <summary>
        /// Examples: ("A", "B") gives "A - B", ("A", null) gives "A", both empty gives null, and
        /// ("", "B") gives " - B".
        /// </summary>
        public static string FormatDoubleName(string shortName, string longName)
        {
            if (string.IsNullOrEmpty(shortName) && string.IsNullOrEmpty(longName))
                return null;
            if (string.IsNullOrEmpty(longName))
                return shortName;

            return string.Format("{0} - {1}", shortName, longName);
        }

        /// <summary>
        /// Examples: ("Wall", 5) gives "Wall(#5)" and ("Wall", null) gives "Wall(#)".
        /// </summary>
        public static string FormatFallbackName(string typeName, int? id)
        {
            var valueText = id.HasValue ? id.Value.ToString() : string.Empty;
            return string.Format("{0}(#{1})", typeName, valueText);
        }
    }
}
