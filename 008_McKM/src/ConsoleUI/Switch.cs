/*
 * Prompts for one value from a fixed set, listing the elements as keywords, followed by the
 * control's menu items, and passes the chosen element's value to InputEnd.
 */
using McKM.Extensions;
using Pelvira.DatabaseServices;
using System.Collections.Generic;
using System.Linq;


namespace McKM.ConsoleUI
{
    public class Switch : Control
    {
        private readonly List<SwitchElement> _switchElements;

        public Switch(InputJig inputJig, IEnumerable<SwitchElement> switchElements) : base(inputJig)
        {
            _switchElements = switchElements.ToList();
        }

        public override void Display()
        {
            // CurrentValue must equal exactly one element's Value; Single throws if none or
            // several match. Equals compares boxed enum values by value, so a fresh boxing of the
            // same member still matches.
            var switchelement = _switchElements.Single(x => Equals(x.Value, CurrentValue()));
            // The matching element's id is passed to BuildCommand together with -1.
            InputJig.BuildCommand(-1, switchelement.CommandId)
                    .AddMenuItems(_switchElements.Select(x => x))
                    .AddMenuItems(MenuItems.Select(x => x))
                    .Complete();

            var res = InputJig.GetPoint();

            if (res.Result == InputResult.ResultCode.Command)
            {
                var commandId = InputJig.GetCommand().CommandID;

                // Menu items are checked first, so a menu item wins over an element that has the
                // same id.
                var menuItem = MenuItems.SingleOrDefault(x => x.CommandId == commandId);
                if (menuItem != null)
                {
                    menuItem.Command.Execute(null);
                    return;
                }

                var switchElement = _switchElements.SingleOrDefault(x => x.CommandId == commandId);
                if (switchElement != null)
                {
                    // The element's Value goes to InputEnd, not its name. A non-keyword reply, or
                    // an id matching nothing, ends Display without any call.
                    InputEnd.Execute(switchElement.Value);
                }
            }
        }
    }
}
