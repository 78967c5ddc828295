/*
 * Builds a console editor for an object's dynamic properties. Create makes a main menu with one
 * item per numeric, enum or command property; choosing an item shows a text input, a switch or an
 * action control. Finishing an edit writes the value back and reshows the main menu, so navigation
 * proceeds through nested Display calls. The undo and finish items only set the shared result
 * flag, so choosing one lets every pending Display return and ends the run. The returned
 * ConsoleMenu hands back that flag.
 */
using Pelvira;
using Pelvira.DatabaseServices;
using System.Collections.Generic;
using System.Linq;

namespace McKM.ConsoleUI
{
    public class ConsoleMenuFactory
    {
        private readonly InputJig _inputJig;
        private readonly IMcDynamicProperties _propertyOwner;


        public ConsoleMenuFactory(InputJig inputJig, IMcDynamicProperties propertyOwner)
        {
            _inputJig = inputJig;
            _propertyOwner = propertyOwner;
        }

        public ConsoleMenu<IResult> Create()
        {
            // Value starts false and only finish sets it to true, so a run that ends any other way
            // reports false.
            var resultObject = new Result();
            var mainMenu = new ControlContainer(_inputJig);

            // These three items are shared by every control. Because they go through AddMenuItem,
            // their ids must not equal any property item's id. Back reshows the main menu from
            // inside the current control's Display, nesting one level deeper.
            var backMenuItem = new MenuItem(111000, "back", "back", new Command(_ => { mainMenu.Display(); }));
            var undoMenuItem = new MenuItem(111001, "undo", "undo", new Command(_ => { resultObject.Value = false; }));
            var finishMenuItem = new MenuItem(111002, "finish", "finish", new Command(_ => { resultObject.Value = true; }));

            foreach (var prop in GetPropertyFrom(_propertyOwner))
            {
                Control control;
                // Each iteration's lambda captures its own prop, because a foreach variable is
                // fresh per iteration. The chosen value is written to the property, then the main
                // menu is shown again.
                var action = new Command(value =>
                {
                    prop.SetValue(value);
                    mainMenu.Display();
                });
                if (prop.PropertyType == typeof(double) ||
                    prop.PropertyType == typeof(int))
                {
                    control = new TextInput(_inputJig)
                    {
                        InputEnd = action,
                        CurrentValue = prop.GetValue
                    };
                }
                else if (prop.PropertyType.IsEnum)
                {
                    // The counter restarts for each enum property. A three-value enum gets ids
                    // 220000, 220001 and 220002, assigned as Switch copies the lazy sequence with
                    // ToList.
                    var switchElementCommandId = 220000;
                    var switchElements = prop.GetStandardValues().Cast<object>().Select(x => new SwitchElement(switchElementCommandId++, x.ToString(), x.ToString(), x));

                    control = new Switch(_inputJig, switchElements)
                    {
                        InputEnd = action,
                        CurrentValue = prop.GetValue
                    };
                }
                else if (prop.PropertyType == typeof(ICommand))
                {
                    // The command is read once, when the menu is built, and runs each time the
                    // control is shown.
                    var value = prop.GetValue() as ICommand;
                    control = new ActionControl(_inputJig, value)
                    {
                        InputEnd = new Command(_ =>
                        {
                            mainMenu.Display();
                        })
                    };
                }
                else
                {
                    // Properties of any other type get no menu item.
                    continue;
                }
                
                // The item takes its id and names from the property itself.
                var menuItem = new MenuItem(prop, new Command(_ => control.Display()));
                control.AddMenuItem(backMenuItem);
                control.AddMenuItem(undoMenuItem);
                control.AddMenuItem(finishMenuItem);

                mainMenu.AddMenuItem(menuItem);
            }
            // The main menu gets undo and finish after the property items, but no back item.
            mainMenu.AddMenuItem(undoMenuItem);
            mainMenu.AddMenuItem(finishMenuItem);
            return new ConsoleMenu<IResult>(mainMenu, resultObject);
        }

        private static IEnumerable<DynamicProperty> GetPropertyFrom(IMcDynamicProperties propertyOwner)
        {
            bool _;
            // Keeps only entries that are DynamicProperty; the out flag from GetProperties is
            // ignored.
            return propertyOwner.GetProperties(out _)
                                .Select(x => x as DynamicProperty)
                                .Where(x => x != null);
        }


        /// <summary>
        /// Writable here but exposed to callers only through the read-only IResult.
        /// </summary>
        private class Result : IResult
        {
            public bool Value { get; set; }
        }

        public interface IResult
        {
            bool Value { get; }
        }
    }
}
