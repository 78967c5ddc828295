using System.Drawing;

namespace Pelvira.CustomObjectBase
{
    /// <summary>
    /// Предоставляет цвета ручек в зависимости от их состояния.
    /// </summary>
    public class GripColors
    {
        //Остоянные предустановленные цвета ручек
        private GripColors()
        { } //нельзя создавать экземпляры класса

        /// <summary>
        /// Цвет не выделенной ручки
        /// </summary>
        static public Color Default = Module1.ConvertUIntToColor(4227858432u);
        /// <summary>
        /// Цвет базовой точки
        /// </summary>
        static public Color Base = Module1.ConvertUIntToColor(16760576u);
        /// <summary>
        /// Цвет добавляемой ручки
        /// </summary>
        static public Color Add = Module1.ConvertUIntToColor(16760576u);
        /// <summary>
        /// Цвет удаляемой ручки
        /// </summary>
        static public Color Delete = Module1.ConvertUIntToColor(255u);
        /// <summary>
        /// Цвет клонируемой ручки
        /// </summary>
        static public Color Clone = Module1.ConvertUIntToColor(11517696u);
    }

    /// <summary>
    /// Представляет режим изменения состояния ручки по нажатию клавиши CTRL
    /// </summary>
    public class McCycleGripMode
    {
        /// <summary>
        /// Several cycling modes can share a grip; the id tells them apart.
        /// </summary>
        private uint m_id; //Идентификатор
        private GripCursor m_CursorType; //Тип курсора
        private GripAction m_ActionType; // Действие по умолчанию
        private string m_sDysplayText; // Текст режима вывода на панель контрол
        /// <summary>
        /// Режим цикического изменения. Заполнение структуры
        /// </summary>
        /// <param name="id">Идентификатор режима</param>
        /// <param name="cursorType">шаблон курсора - перекрестье или немодифицированный курсор</param>
        /// <param name="actionType">действие</param>
        /// <param name="sDysplayText">текст режима вывода на инфо/подсказку</param>
        public McCycleGripMode(uint id, GripCursor cursorType, GripAction actionType, string sDysplayText)
        {
            m_id = id;
            m_CursorType = cursorType;
            m_ActionType = actionType;
            m_sDysplayText = sDysplayText;
        }
        /// <summary>
        /// Создается по умолчанию
        /// </summary>
        public McCycleGripMode()
        {
            // The defaults give no cursor, the DragOn action and empty text.
            m_id = 0;
            m_CursorType = GripCursor.None;
            m_ActionType = GripAction.DragOn;
            m_sDysplayText = "";
        }

        /// <summary>
        /// Получает или задает идентификатор режимой
        /// </summary>
        public uint Id { get { return m_id; } set { m_id = value; } }

        /// <summary>
        /// Получает или задает шаблон курсора мыши, устанавливаемый для данного режима
        /// </summary>
        public GripCursor CursorType { get { return m_CursorType; } set { m_CursorType = value; } }

        /// <summary>
        /// Получает или задает действие по умолчанию, которое выполняет данный режим
        /// </summary>
        public GripAction ActionType { get { return m_ActionType; } set { m_ActionType = value; } }

        /// <summary>
        /// Получает или задает текст действия, который отображается в панели картографа
        /// при переключении на данный режим ручки
        /// </summary>
        public string DysplayText { get { return m_sDysplayText; } set { m_sDysplayText = value; } }

        /// <summary>
        /// Определяет действие по умолчанию на ручку
        /// </summary>
        public enum GripAction
        {
            DragOn,
            Immediate,
            Command
        } //end GripAction

        /// <summary>
        /// Определяет шаблоны курсора ручки - перекрестье или обычный фоновый курсор формы
        /// </summary>
        public enum GripCursor
        {
            None,
            CrosshairPlus,
            CrosshairMinus,
            CrosshairCurve,
            CrosshairLine
        } //end GripCursor
    }
}
