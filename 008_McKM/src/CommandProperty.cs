using McKM.ConsoleUI;


namespace McKM
{
    /// <summary> Свойство - команда </summary>
    public class CommandProperty : DynamicProperty
    {
        /// <summary> Конструктор команды </summary>
        public CommandProperty(IMenuItemInfo itemInfo, object owner, string propertyName) :
            base(itemInfo, owner, propertyName)
        { }

        /// <summary> Установка значения свойства</summary>
        public override bool SetValue(object val)
        {
            // Свойство-команда не устанавливает значения
            return false;
        }
    }
}
