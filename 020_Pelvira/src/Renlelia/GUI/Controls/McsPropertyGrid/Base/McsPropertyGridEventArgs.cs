using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;

namespace Renlelia.GUI.Controls.McsPropertyGrid.Base
{
    /// <summary>
    /// Аргументы события запроса индекса изображения для свойства
    /// </summary>
    public class ImageIndexEventArgs : EventArgs
    {
        /// <summary>
        /// Конструктор для аргументов события
        /// </summary>
        /// <param name="owner">Объекты</param>
        /// <param name="descriptor">Дескриптор для свойства</param>
        public ImageIndexEventArgs(object owner, PropertyDescriptor descriptor)
        {
            PropertyOwner = owner;
            Descriptor = descriptor;
        }
        /// <summary>
        /// Свойство - индекса изображения
        /// </summary>
        public int Index { get; set; }
        /// <summary>
        /// Свойство - объекты
        /// </summary>
        public object PropertyOwner { get; private set; }
        /// <summary>
        /// Свойство - дескриптор
        /// </summary>
        public PropertyDescriptor Descriptor { get; private set; }
    }

    /// <summary>
    /// Класс аргументов сообщения о событии, когда мышь нажата на контроле в PropertyGrid
    /// </summary>
    public sealed class PropertyMouseClickEventArgs : MouseEventArgs
    {
        /// <summary>
        /// Конструктор для аргументов события
        /// </summary>
        /// <param name="propertyOwner"></param>
        /// <param name="descriptor"></param>
        /// <param name="proto"></param>
        public PropertyMouseClickEventArgs(object propertyOwner, PropertyDescriptor descriptor, MouseEventArgs proto) :
            base(proto.Button, proto.Clicks, proto.X, proto.Y, proto.Delta)
        {
            PropertyOwner = propertyOwner;
            Descriptor = descriptor;
        }
        /// <summary>
        /// Свойство - объект
        /// </summary>
        public object PropertyOwner { get; private set; }

        /// <summary>
        /// Свойство - дескриптор
        /// </summary>
        public PropertyDescriptor Descriptor { get; private set; }
    }

    /// <summary>
    /// Класс аргументов сообщения о событии, когда мышь отжалась по контролу в PropertyGrid
    /// </summary>
    public sealed class PropertyMouseUpEventArgs : MouseEventArgs
    {
        /// <summary>
        /// Конструктор для класса аргументов
        /// </summary>
        /// <param name="propertyOwner">Объект</param>
        /// <param name="descriptor">Дескриптор</param>
        /// <param name="proto">Прототип</param>
        public PropertyMouseUpEventArgs(object propertyOwner, PropertyDescriptor descriptor, MouseEventArgs proto) :
            base(proto.Button, proto.Clicks, proto.X, proto.Y, proto.Delta)
        {
            PropertyOwner = propertyOwner;
            Descriptor = descriptor;
        }
        /// <summary>
        /// Свойство - объект
        /// </summary>
        public object PropertyOwner { get; private set; }

        /// <summary>
        /// Свойство - дескриптор
        /// </summary>
        public PropertyDescriptor Descriptor { get; private set; }
    }

    /// <summary>
    /// Класс аргументов сообщения о том, что глобальное значение одного из свойств изменилось
    /// </summary>
    public sealed class PropertiesValueChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Конструктор для класса аргументов
        /// </summary>
        /// <param name="owners">Объект</param>
        /// <param name="changedItem">Изменённый элемент</param>
        /// <param name="oldValues">Старые значения</param>
        public PropertiesValueChangedEventArgs(object[] owners, GridItem changedItem, object[] oldValues)
        {
            ChangedItem = changedItem;
            OldValues = oldValues;
            Owners = owners;
        }
        /// <summary>
        /// Свойство - объекты
        /// </summary>
        public object[] Owners { get; private set; }
        /// <summary>
        /// Свойство - элемента изменения
        /// </summary>
        public GridItem ChangedItem { get; private set; }
        /// <summary>
        /// Свойство - старые значения
        /// </summary>
        public object[] OldValues { get; private set; }
    }
}
