/*
 * Shows a prompt listing the container's menu items as keywords and dispatches on the reply.
 */
using McKM.Extensions;
using Pelvira.DatabaseServices;
using System.Linq;

namespace McKM.ConsoleUI
{
    public class ControlContainer : Control
    {
        public ControlContainer(InputJig inputJig) : base(inputJig)
        {
        }

        public override void Display()
        {
            InputJig.BuildCommand()
                    .AddMenuItems(MenuItems.Select(x => x))
                    .Complete();

            // Any reply other than a keyword, such as a point or Enter, falls through to InputEnd.
            var res = InputJig.GetPoint();

            // A keyword choice comes back as a Command, and its id is then read through GetCommand.
            if (res.Result == InputResult.ResultCode.Command)
            {
                var commandId = InputJig.GetCommand().CommandID;

                // Ids are unique within a control, so at most one item matches.
                var menuItem = MenuItems.SingleOrDefault(x => x.CommandId == commandId);
                // The item's command runs and Display returns without running InputEnd.
                menuItem.Command.Execute(null);
                return;
            }
            
            InputEnd.Execute(null);
        }
    }
}
