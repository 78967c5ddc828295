using System.Collections.Generic;
using System.Windows.Input;

namespace Pelvira.Wpf.ViewModels.Commands
{
    /// <summary>Commands shown together under a group's name (a drop-down or a menu section).</summary>
    public class CommandGroup
    {
        public string GroupName { get; set; }

        public IEnumerable<ICommand> Commands { get; set; }
    }
}
