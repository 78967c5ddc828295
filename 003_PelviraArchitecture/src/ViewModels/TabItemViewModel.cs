/*
 * Base for one tab of a tabbed dialog; subclasses supply its caption.
 */
using Pelvira.Wpf.ViewModels;

namespace Pelvira.Architecture.ViewModels
{
    internal abstract class TabItemViewModel : ViewModelBase
    {
        public abstract string Caption { get; }
    }
}
