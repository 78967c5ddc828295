using Pelvira.AplicationServices;
using System.Runtime.CompilerServices;


namespace Pelvira.Architecture.Controls
{
    /// <summary>
    /// Статический класс для переменных формы экспликации, используемых между несколькими запусками формы(сохранять выбор пользователя)
    /// </summary>
    public static class MemoryForRegistrTable
    {
        

        /// <summary>
        /// Переменная для хранения варианта экспликации поэтажно(Под.кол. 1), групповые(подр.кол 2). Значение по умолчанию для Под.кол.1 - 1(поэтажно), Под.кол.2 - 0(пусто)
        /// </summary>
        public static RoomsFinishingTableForm.ChoiceByFloor byFloor = RoomsFinishingTableForm.ChoiceByFloor.None;
        /// <summary>
        /// Переменная для хранения признака экспликации Квартир / нет. Значение по умолчанию - false
        /// </summary>
        public static bool byApartment = false; //по квартирам или нет
        /// <summary>
        /// Переменная для хранения поля экспликации в котором должно хранится имя помещения(подр.кол 1). Значение по умолчанию - RoomName(Имя помещения)
        /// </summary>
        public static RoomsFinishingTableForm.ChoiceByNumbers byNumbers= RoomsFinishingTableForm.ChoiceByNumbers.RoomName;//по какой колонке будет выбираться имя(используется только для опции Записи в строках)
        /// <summary>
        /// Переменная для хранения признака вывода помещений по группам(подр.кол 2). Значение по умолчанию - None(не выводить)
        /// </summary>
        public static RoomsFinishingTableForm.ChoiceByGroup byGroup = RoomsFinishingTableForm.ChoiceByGroup.None;//по какому признаку будет разделяться по группам, по НомеруГруппы или по Имя группы(не используется!)
        /// <summary>
        /// Переменная для хранения признака вывода дополнительных элементов отделки(плинтусы,порожки)(Сквозная нумерация). Значение по умолчанию - Столбцы таблицы("Плинтуса, м" и "Порожки,м" соответсвенно)
        /// </summary>
        public static RoomsFinishingTableForm.AdditionalFinishingElements additionalFinishingElements = RoomsFinishingTableForm.AdditionalFinishingElements.InColumns;
        /// <summary>
        /// The static constructor runs once, before the first access to any field of this class, so
        /// the parameter is set before the remembered options are read or written. The field
        /// initializers above run first and only give defaults for the first dialog run in a
        /// session.
        /// </summary>
        static MemoryForRegistrTable()
        {
            //Значение 19630 - это идентификатор параметров формы экспликации. Его поменять нельзя!
            McParamManager.SetParam(1, 19630);
        }
    }
}
