/*
 * Pairs a filter's input text with a predicate over objects.
 */
using System;

namespace Pelvira.Wpf.Controls.PropertyGrid
{
    #region internal struct FilterInfo

    internal struct FilterInfo
    {
        public string InputString;
        public Predicate<object> Predicate;
    }
    #endregion
}
