using System;
using System.Runtime.ExceptionServices;
using Pelvira.Runtime;
using Pelvira.Symbols;
using Pelvira.Geometry;
using System.Drawing;

namespace Pelvira.AplicationServices
{
    #region Класс McNotifyReactor

    /// <summary>
    /// Класс McNotifyReactor описывает методы обработки событий. 
    /// </summary>
    /// <remarks>
    /// Отдельных обработчиков событий нет, т.к. PInvoke не поддерживает перегрузку методов по типу.
    /// </remarks>
    public abstract partial class McNotifyReactor : IDisposable
    {
        /// <summary>
        /// Интерфейс IMcNotifyReactor, который реализуется внутри класса McNotifyReactor для вызова методов-обработчиков.
        /// </summary>
        internal unsafe IMcNotifyReactor* adapter;

        /// <summary>
        /// Обработчик события "Изменение состояния подсветки записи".
        /// </summary>
        /// <param name="idMessage">ID записи, состояние подсветки которой изменилось.</param>
        /// <param name="bCanDelete">Разрешение/запрет на удаление записи.</param>
        /// <returns>true, если реакция на событие обработана, в противном случае false.</returns>
        public abstract bool OnErasing(UIntPtr idMessage, out bool bCanDelete);

        /// <summary>
        /// Обработчик события "Нажатие кнопки мыши на записи".
        /// </summary>
        /// <param name="idMessage">ID, записи по которой был нажат курсор мыши. Undefined если нет записей.</param>
        /// <returns>true, если реакция на событие обработана, в противном случае false.</returns>
        public abstract bool OnActivate(UIntPtr idMessage);

        /// <summary>
        /// Обработчик события "Вызов контекстного меню".
        /// </summary>
        /// <param name="idMessage">ID, записи, на которой вызвано контекстное меню.</param>
        /// <param name="ptMouse">Координаты курсора.</param>
        /// <param name="hMsgWindow">Окно, в котором находится запись.</param>
        /// <returns>true, если реакция на событие обработана, в противном случае false.</returns>
        public abstract bool OnMenu(UIntPtr idMessage, Point ptMouse, IntPtr hMsgWindow);

        /// <summary>
        /// Обработчик события "В напольном чертеже загружен дочерний чертеж".
        /// </summary>
        /// <param name="idParent">ID родительского чертежа. Undefined для отношений между файлами.</param>
        /// <param name="idChild">ID загруженного дочернего чертежа.</param>
        /// <returns>true, если реакция на событие обработана, в противном случае false.</returns>
        public abstract bool OnChildCreated(UIntPtr idParent, UIntPtr idChild);

        /// <summary>
        /// Обработчик события "В напольном чертеже выгружен дочерний чертеж".
        /// </summary>
        /// <param name="idParent">ID родительского чертежа. Undefined для отношений между файлами.</param>
        /// <param name="idChild">ID выгружаемого дочернего чертежа.</param>
        /// <param name="bCanDelete">Разрешение/запрет на выгрузку дочернего чертежа.</param>
        /// <returns>true, если реакция на событие обработана, в противном случае false.</returns>
        public abstract bool OnChildErasing(UIntPtr idParent, UIntPtr idChild, out bool bCanDelete);

        /// <summary>
        /// Обработчик события "Создана запись определенного класса. Например, Многоуровневый курсор в окне, Отмена вставки объекта".
        /// </summary>
        /// <param name="idMessage">ID записи сообщения.</param>
        /// <param name="idCreated">ID созданной записи</param>
        /// <returns>true, если реакция на событие обработана, в противном случае false.</returns>
        public abstract bool OnCreated(UIntPtr idMessage, UIntPtr idCreated);


        /// <summary>
        /// Обработчик события "Выбор/отмена выбора записи мышью".
        /// </summary>
        /// <param name="idMessage">ID записи сообщения.</param>
        /// <param name="fSelection">true - выбрана, false - отмена выбора.</param>
        /// <returns>true, если реакция на событие обработана, в противном случае false.</returns>
        public abstract bool OnSelected(UIntPtr idMessage, bool fSelection);

        /// <summary>
        /// Обработчик события "Нажатие кнопки мыши на подчиненном окне", результат ее возврата не используется.
        /// </summary>
        /// <param name="idMessage">ID записи сообщения. Указатель на запись, которой принадлежит подчинённое окно.</param>
        /// <param name="iCode">Код подчинённого окна.</param>
        /// <returns>true, если реакция на событие обработана, в противном случае false.</returns>
        public abstract bool OnClickSubwindow(UIntPtr idMessage, int iCode);

        /// <summary>
        /// Конструктор для создания экземпляра класса на основе существующего компонента.
        /// </summary>
        /// <remarks>
        /// <para>Для создания экземпляра через конструктор по умолчанию необходимо использовать конструкцию:</para>
        /// public class MyClass : McNotifyReactor{
        ///     public MyClass():base(true) 
        ///     {}
        /// }
        /// <para>После чего переопределить все необходимые методы-обработчики.</para>
        /// </remarks>
        internal unsafe McNotifyReactor(IMcNotifyReactor* extRct)
        {
            // A null adapter is rejected at once, because every handler call goes through it.
            if (extRct == null)
            {
                throw new NullReferenceException("?arg");
            }
            // The adapter pointer is stored as is and is not copied.
            adapter = extRct;
        }

        #region Dispose

        private void Destroy()
        {
            Release();
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool bUmDispose)
        {
            // Both branches end in Release. The flag only decides whether the call goes through
            // Destroy.
            if (bUmDispose)
            {
                Destroy();
            }
            else
            {
                Release();
            }
        }
        /// <summary>
        /// Деструктор.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // This prevents a second Release from the finalizer after an explicit Dispose.
            GC.SuppressFinalize(this);
        }
        #endregion
    }
    #endregion

    #region Класс IMcNotificatorSysLinkWindow

    /// <summary>
    /// Класс IMcNotificatorSysLinkWindow описывает методы обработки событий для окон к которым привязан @-макрос по умолчанию.
    /// </summary>
    public abstract class IMcNotificatorSysLinkWindow : McNotifyReactor, Pelvira.DataServices.IMgdBaseDialog
    {
        /// <summary>
        /// Конструктор по умолчанию.
        /// </summary>
        public IMcNotificatorSysLinkWindow()
            : base(true)
        {

        }
        /// <summary>
        /// Метод возвращающий хэндл к окну. Используется в мультикаде для листания окон через кнопки ">" и "<".
        /// </summary>
        /// <returns></returns>
		public virtual IntPtr GetHandle() { return new IntPtr(0); }
        /// <summary>
        /// Метод принимающий события которые возникают при работе с мультикадом. Например, при нажатии кнопки ок вызывается метод с event = 1
        /// </summary>
        /// <param name="Event"> Код события.</param>
        /// <param name="param1">Первый параметр of'а, который вызвал событие</param>
        /// <param name="param2">Второй параметр of'а, который вызвал событие</param>
        /// <returns>true, если реакция на событие обработана, в противном случае false.</returns>
        public virtual bool OnEvent(int Event, System.Object param1, System.Object param2) { return false; }
    }

    /// <summary>
    /// Класс McNotificatorCtrlWindow описывает методы обработки событий для управляющих объектов (см. класс McCtrlWindow).
    /// </summary>
    internal unsafe partial class McNotificatorCtrlWindow : IMcNotificatorSysLinkWindow
    {
        internal bool m_bOwned;
        internal IMcWindow* m_pNativeWnd;
        internal System.Action m_pMgdAction;

        private void Destroy()
        {
            Release();
        }

        /// <summary>
        /// This always returns false, so no events are reported as handled through this path.
        /// </summary>
        public override bool OnEvent(Int32 Event, System.Object param1, System.Object param2)
        {
            return false;
        }

        /// <summary>
        /// Обработчик события "Нажатие кнопки мыши на подчиненном окне", результат ее возврата не используется.
        /// </summary>
        /// <param name="idMessage">ID записи сообщения. Указатель на запись, которой принадлежит подчинённое окно.</param>
        /// <param name="iCode">Код подчинённого окна.</param>
        /// <returns>true, если реакция на событие обработана, в противном случае false.</returns>
        public override bool OnClickSubwindow(UIntPtr idMessage, int iCode)
        {
            // The managed action is optional. The click is reported as handled even when no action
            // is set, and its return value is not used anyway.
            if (m_pMgdAction != null)
            {
                m_pMgdAction();
            }
            return true;
        }

        /// <summary>
        /// Обработчик события "Изменение состояния подсветки записи" (подсветка записи изменяется на тёмно-красную).
        /// </summary>
        /// <param name="idMessage">ID записи, состояние подсветки которой изменилось.</param>
        /// <param name="bCanDelete">Разрешение/запрет на удаление записи.</param>
        /// <returns>true, если реакция на событие обработана, в противном случае false.</returns>
        public override bool OnErasing(UIntPtr idMessage, out bool bCanDelete)
        {
            // The out flag must be assigned, and false refuses the delete by default.
            bCanDelete = false;
            return false;
        }

        /// <summary>
        /// Обработчик события "Нажатие кнопки мыши на записи".
        /// </summary>
        /// <param name="idMessage">ID, записи по которой был нажат курсор мыши. Undefined если нет записей.</param>
        /// <returns>true, если реакция на событие обработана, в противном случае false.</returns>
        public override bool OnActivate(UIntPtr idMessage)
        {
            return false;
        }

        /// <summary>
        /// Обработчик события "Вызов контекстного меню".
        /// </summary>
        /// <param name="idMessage">ID, записи, на которой вызвано контекстное меню.</param>
        /// <param name="ptMouse">Координаты курсора.</param>
        /// <param name="hMsgWindow">Окно, в котором находится запись.</param>
        /// <returns>true, если реакция на событие обработана, в противном случае false.</returns>
        public override bool OnMenu(UIntPtr idMessage, Point ptMouse, IntPtr hMsgWindow)
        {
            return false;
        }

        /// <summary>
        /// Обработчик события "В напольном чертеже загружен дочерний чертеж".
        /// </summary>
        /// <param name="idParent">ID родительского чертежа. Undefined для отношений между файлами.</param>
        /// <param name="idChild">ID загруженного дочернего чертежа.</param>
        /// <returns>true, если реакция на событие обработана, в противном случае false.</returns>
        public override bool OnChildCreated(UIntPtr idParent, UIntPtr idChild)
        {
            return false;
        }

        /// <summary>
        /// Обработчик события "В напольном чертеже выгружен дочерний чертеж".
        /// </summary>
        /// <param name="idParent">ID родительского чертежа. Undefined для отношений между файлами.</param>
        /// <param name="idChild">ID выгружаемого дочернего чертежа.</param>
        /// <param name="bCanDelete">Разрешение/запрет на выгрузку дочернего чертежа.</param>
        /// <returns>true, если реакция на событие обработана, в противном случае false.</returns>
        public override bool OnChildErasing(UIntPtr idParent, UIntPtr idChild, out bool bCanDelete)
        {
            // False refuses unloading the child drawing by default.
            bCanDelete = false;
            return false;
        }

        /// <summary>
        /// Обработчик события "Создана запись определенного класса. Например, Многоуровневый курсор в окне".
        /// </summary>
        /// <param name="idMessage">ID записи сообщения.</param>
        /// <param name="idCreated">ID созданной записи</param>
        /// <returns>true, если реакция на событие обработана, в противном случае false.</returns>
        public override bool OnCreated(UIntPtr idMessage, UIntPtr idCreated)
        {
            return false;
        }

        /// <summary>
        /// Обработчик события "Выбор/отмена выбора записи мышью".
        /// </summary>
        /// <param name="idMessage">ID записи сообщения.</param>
        /// <param name="fSelection">true - выбрана, false - отмена выбора.</param>
        /// <returns>true, если реакция на событие обработана, в противном случае false.</returns>
        public override bool OnSelected(UIntPtr idMessage, bool fSelection)
        {
            return false;
        }

        #region Dispose

        /// <summary>
        /// Деструктор.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool bUmDispose)
        {
            // Release for this level runs before the base dispose. The finally block makes sure
            // the base cleanup still runs when the local release throws.
            if (bUmDispose)
            {
                try
                {
                    Destroy();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                // The finalizer path uses the same order, with Release followed by the base
                // dispose with false.
                try
                {
                    Release();
                }
                finally
                {
                    base.Dispose(false);
                }
            }
        }
        #endregion
    }
    #endregion
}
