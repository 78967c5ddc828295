/*
 * Asks for free text through GetText, passing the current value's text, with the control's menu
 * items offered as keywords.
 */
using McKM.Extensions;
using Pelvira.DatabaseServices;
using System.Linq;


namespace McKM.ConsoleUI
{
    public class TextInput : Control
    {
        public TextInput(InputJig inputJig) : base(inputJig)
        {       
        }

        public override void Display()
        {
            InputJig.BuildCommand()
                    .AddMenuItems(MenuItems.Select(x => x))
                    .Complete();
            
            // CurrentValue must be set before Display, because its result is formatted here.
            InputJig.GetText(CurrentValue().ToString());
            var res = InputJig.GetCommand();
            // A non-negative command id means a keyword was chosen. Otherwise the typed text in
            // UserInput goes to InputEnd as a string.
            if (res.CommandID > -1)
            {
                var menuItem = MenuItems.SingleOrDefault(x => x.CommandId == res.CommandID);
                menuItem.Command.Execute(null);
                return;
            }
            
            InputEnd.Execute(res.UserInput);
        }
    }
}
