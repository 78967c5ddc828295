using System;
using Pelvira;
using Pelvira.Geometry;
using System.Runtime.CompilerServices;
using Pelvira.DatabaseServices;

namespace Pelvira.Mc3D
{
	public partial class SketchProfileSelector : IDisposable
	{
		#region Методы
		/// <summary>
		/// Конструктор выборщика профиля
		/// </summary>
		unsafe public SketchProfileSelector()
		{ 
			// Инициализация указателей на объект-селектор и монитор геометрии 
			m_pNativeProfileSelector = null;
			// The entity monitor and the managed profile start empty and are filled only during
			// selection.
			m_pEM = null;
			m_pNetProfile = null;
			// Changing the sketch is allowed by default. Clearing this flag keeps a profile set by
			// hand fixed while it is rechecked against database changes.
			m_bAllowChangeSketch = true;
		}

        /// <summary>
        /// Деструктор выборщика профиля - очистка памяти
        /// </summary>
        void ReleaseResources( )
		{
            // Reset is the single cleanup path, used by both Dispose and finalization.
            Reset( );
		}

        private void DisposeManaged()
        {
            ReleaseResources();
        }

        #region IDisposable Members

        /// <summary>
        /// Both branches run the same ReleaseResources, so cleanup does not depend on how disposal
        /// happens.
        /// </summary>
        protected virtual void Dispose( bool bDisposing )
        {
            if( bDisposing )
            {
                DisposeManaged();
            }
            else
            {
                ReleaseResources();
            }
        }

        /// <summary>
        /// Очищает память
        /// </summary>
        public void Dispose( )
		{
            Dispose( true );
            // Prevents a second Reset from the finalizer after an explicit Dispose.
            System.GC.SuppressFinalize( this );
		}

        #endregion

        /// <summary>Начинает процесс выбора профиля или контура
        /// <br></br>
        /// Prompt содержит текст запроса пользователя, Commands - дополнительные команды. Commands может быть задает как список
        /// ключевых слов через пробел, или как сокращения вариантов запросов в следующем виде:
        /// <br></br><br></br>
        /// /Хорда/I /<Угловой выступ>/JA
        /// <br></br><br></br>
        /// После сокращения вариантов ответов (например, "I" - для Хорда, "JA" - для Угловой выступ) указывается 
        /// требуемое ключевое слово (например "Хорда" или "Угловой выступ"). В общем случае, для этого параметра действуют 
        /// те же правила, что и для соответствующих функций GetKeyWordInput().
        /// <br></br><br></br>
        /// После выбора необходимого объекта или группы объектов его можно обработать, используя свойства SelectedObject,
        /// SelectResult или режим обновления (см. ниже).    
        /// <br></br>
        /// <br></br>
        /// <br></br>
        /// <b>Обновление производится в следующих случаях:</b>
        /// <br></br>
        /// <i>1). Удалены объекты, использующиеся в объекте-сечении.</i>
        /// <br></br>
        /// В этом случае, если был выбран профиль, он будет удален. Если контур - то из контура будут удалены удаленные объекты.
        /// <br></br>
        /// <i>2). В ВБД были внесены изменения геометрии, относящиеся к плоскости выбранного профиля.</i>
        /// <br></br>
        /// В этом случае будет выполняться поиск замкнутого контура в точке, через которую проходил выбранный ранее профиль.
        /// <br></br>
        /// <br></br>
        /// </summary>
        /// <param name="Prompt">Приглашение к вводу</param>
        /// <param name="Commands">Строка ключевых слов</param>
        /// <returns>Код результата</returns>
        unsafe public InputResult.ResultCode Select(string Prompt, string Commands)
        {
            // Defaults to every kernel geometry type, ALL_KERNEL.
            return Select(Prompt, Commands, EntityGeomType.ALL_KERNEL);
        }

        /// <summary>
        /// Вызов события о подсветке объекта под курсором (общее падение производительности).
        /// </summary>
        /// <param name="eminfo">Параметры объекта под курсором</param>
        internal unsafe void FireMouseMove(EM_Entity* eminfo, bool* fHighlight)
        {
            // When there are no subscribers, no event argument is built and the highlight flag
            // passed in is left unchanged.
            if (MouseMove != null)
            {
                // вызывается с общим проседанием производительности - создается новый аргумент события и вызывается событие
                InputEventArgs arg = new InputEventArgs(eminfo, null);
                // The handler receives the current highlight decision and may veto or grant it.
                // Its choice is written back to the native flag.
                arg.Accept = *fHighlight;
                MouseMove(this, arg);
                *fHighlight = arg.Accept;
            }
        }
        #endregion

        #region Закрытые поля
        /// <summary>
        /// Native selection sink. It is null until selection starts and is cleared by Reset.
        /// </summary>
        internal unsafe m3dProfileSelectionSinkEx* m_pNativeProfileSelector; 
        // Таким образом становится возможным вручную установить профиль: выбираем профиль ручками и так,
        // установленный, профиль периодически проверяется на своих местах с учетом сделанных в ВБД изменений.
        internal bool m_bAllowChangeSketch;
        /// <summary>
        /// Geometry monitor used to re-validate the selected profile after database changes.
        /// </summary>
        internal unsafe IEntityMonitor* m_pEM;
        /// <summary>
        /// Managed wrapper for the profile currently selected. It is null when nothing is selected.
        /// </summary>
        internal SketchProfile m_pNetProfile;
        #endregion

        #region Событие - MouseMove
        /// <summary>
        /// Событие вызывается при наведении мыши на объект в графическом поле
        /// </summary>
        public event EventHandler<InputEventArgs> MouseMove;
        #endregion
	}
}
