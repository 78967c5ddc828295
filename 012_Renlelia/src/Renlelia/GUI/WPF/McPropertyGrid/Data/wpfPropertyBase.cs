namespace Renlelia.GUI.WPF.McPropertyGrid.Data
{
    using System;
    using System.ComponentModel;

    /// <summary>
    /// Базовый класс для отображаемых свойств
    /// </summary>
    public abstract class wpfPropertyBase : INotifyPropertyChanged
    {
        /// <summary>
        /// Уведомление об изменении свойства
        /// </summary>
        /// <param name="property">Имя изменившегося свойства</param>
        protected void NotifyPropertyChanged(string property)
        {
            // PropertyChanged is null while no view has subscribed, and raising it then would
            // throw.
            if (null != PropertyChanged)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }

        /// <summary>
        /// Сработает, если значения свойств поменялись
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Заглушка
        /// </summary>
        private bool _disposed = false;

        /// <summary>
        /// Деструктор объекта
        /// </summary>
        /// <param name="disposing">Если false, происходит освобождение неуправляемых ресурсов</param>
        protected virtual void Dispose(bool disposing)
        {
            // Repeated calls do nothing here; overrides can test Disposed to avoid freeing the
            // same resources twice.
            if (!Disposed)
            {
                _disposed = true;
            }
        }
        /// <summary>
        /// Дополнительный флаг для освобождения управляемых ресурсов
        /// </summary>
        protected bool Disposed
        {
            get
            {
                return _disposed;
            }
        }

        /// <summary>
        /// Деструктор объекта
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            // Finalization is suppressed only after cleanup has run, so the finalizer never
            // repeats it for an object already disposed.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Деструктор объекта
        /// </summary>
        ~wpfPropertyBase()
        {
            // Runs only when Dispose() was never called and passes false.
            Dispose(false);
        }
    }
}
