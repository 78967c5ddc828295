using Pelvira;
using McKM.ConsoleUI;
using System;
using System.Reflection;

#nullable enable
namespace McKM
{
    using Debug = System.Diagnostics.Debug;

    /// <summary> Динамическое свойство. </summary>
    public abstract class DynamicProperty : McDynamicProperty, IMenuItemInfo
    {
        /// <summary> Конструктор динамического свойства. </summary>
        /// <param name="itemInfo"> Информация о пункте(элементе меню). </param>
        /// <param name="owner"> Владелец динамического свойства. </param>
        /// <param name="propertyName"> Имя свойства влядельца. </param>
        /// <exception cref="ArgumentNullException">
        /// itemInfo не может быть пустым.
        /// owner не может быть пустым.
        /// propertyName не может быть пустым.
        /// </exception>
        public DynamicProperty(IMenuItemInfo itemInfo, object owner, string propertyName)
        {
            // All three arguments are checked up front so that later member access never meets a
            // null owner, item info or property name.
            if (itemInfo == null)
            {
                throw new ArgumentNullException(Util.GetNameOf(() => itemInfo));
            }

            if (owner == null)
            {
                throw new ArgumentNullException(Util.GetNameOf(() => owner));
            }

            if (string.IsNullOrEmpty(propertyName))
            {
                throw new ArgumentNullException(Util.GetNameOf(() => propertyName));
            }

            // The property name is stored as a string and resolved lazily; a name that does not
            // exist on the owner type only fails when PropertyInfo is first used.
            _itemInfo = itemInfo;
            _owner = owner;
            _propertyName = propertyName;
        }

        /// <inheritdoc/>
        public int CommandId => _itemInfo.CommandId;

        /// <inheritdoc/>
        public override string Name => _itemInfo.Name;

        /// <inheritdoc/>
        public override string DisplayName => _itemInfo.DisplayName;

        /// <inheritdoc/>
        public override Type PropertyType => PropertyInfo.PropertyType; 

        /// <summary>
        /// Resolved once on first access and cached; GetProperty returns null for an unknown name,
        /// and that null is not cached, so each later access looks it up again.
        /// </summary>
        protected PropertyInfo PropertyInfo
        {
            get => _propertyInfo ?? (_propertyInfo = _owner.GetType().GetProperty(_propertyName));
        }

        /// <summary>
        /// Writes straight to the owner with no conversion or checks; derived classes add
        /// validation before calling this.
        /// </summary>
        public override bool SetValue(object val)
        {
            // Установка значения через PropertyInfo владельца
            PropertyInfo.SetValue(_owner, val);

            return true;
        }

        /// <inheritdoc/>
        public override object GetValue()
        {
            // Получение значения через PropertyInfo владельца
            return PropertyInfo.GetValue(_owner);
        }

        private readonly IMenuItemInfo _itemInfo;
        private readonly object _owner;
        private readonly string _propertyName;
        private PropertyInfo? _propertyInfo;
    }
}
