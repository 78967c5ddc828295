/*
 * Base for console controls that share an input jig, a list of extra menu items with unique ids,
 * an InputEnd command and a CurrentValue getter. Subclasses implement Display, which prompts
 * through the jig and then runs either a chosen menu item's command or InputEnd.
 */
using Pelvira.DatabaseServices;
using System;
using System.Collections.Generic;
using System.Linq;

namespace McKM.ConsoleUI
{
    public abstract class Control
    {
        private readonly List<MenuItem> _menuItems = new List<MenuItem>();
        private ICommand _inputEnd;
        private Func<object> _currentValue;

        protected Control(InputJig inputJig)
        {
            // InputEnd starts as a no-op, so Display can call it without a null check.
            _inputEnd = new Command(_ => { });
            InputJig = inputJig;
        }

        public ICollection<MenuItem> MenuItems
        {
            get
            {
                return _menuItems;
            }
        }

        public ICommand InputEnd
        {
            get
            {
                return _inputEnd;
            }
            set
            {
                // Null is ignored, so InputEnd never becomes null once constructed.
                if (value != null && value != _inputEnd)
                {
                    _inputEnd = value;
                }
            }
        }

        public Func<object> CurrentValue
        {
            get
            {
                return _currentValue;
            }
            set
            {
                // Null is ignored here as well, but with no default CurrentValue stays null until
                // set; TextInput and Switch call it in Display.
                if (value != null && value != _currentValue)
                {
                    _currentValue = value;
                }
            }
        }

        protected InputJig InputJig { get; private set; }

        public void AddMenuItem(MenuItem item)
        {
            // Display maps the id returned by the jig back to a single item, so a repeated id
            // throws InvalidOperationException.
            if (_menuItems.Any(x => x.CommandId == item.CommandId))
            {
                throw new InvalidOperationException($"Невозможно добавить пункт меню с одним и тем же id {item.CommandId}");
            }

            _menuItems.Add(item);
        }

        public abstract void Display();
    }
}
