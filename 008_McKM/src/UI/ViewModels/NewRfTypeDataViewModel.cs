namespace McKM.UI.ViewModels
{
    /// <summary>
    /// Вью-модель таблицы вхождений условного графического обозначения (для режима добавления нового типа)
    /// </summary>
    public class NewRfTypeDataViewModel : RfTypeDataViewModel
    {
        /// <summary>
        /// Конструктор класса
        /// </summary>
        /// <param name="parent">Родительская вью-модель (вью-модель, управляющая всей группой типовых элементов)</param>
        public NewRfTypeDataViewModel(RfElementTypeViewModel parent)
            : base(null, parent, null)
        {
        }

        /// <summary>
        /// Отображать ли столбец "Цвет"?
        /// </summary>
        public override bool DisplayColor => false;
    }
}
