using System.Collections.Generic;
using System.Linq;

namespace LorreVanDialogs
{
    /// <summary>
    /// A list of values, each with a check mark (checked at first).
    /// </summary>
    public class CheckListViewModel<T>
    {
        public class Item
        {
            public Item(T value)
            {
                Value = value;
                IsChecked = true;
            }

            public T Value { get; }
            public bool IsChecked { get; set; }
        }

        public CheckListViewModel(IEnumerable<T> values)
        {
            Items = values.Select(v => new Item(v)).ToList();
        }

        public List<Item> Items { get; }
    }
}
