/// <summary>
/// Интерфейс для объектов, имеющих в составе болтовое соединение. Пример - кран, копер, полукран, КИМ, ленточный конвейер и пр.
/// </summary>
public interface IKmDbBoltedConnectionComponent
{
    /// <summary>
    /// Возвращает реальный внешний диаметр окружности выреза (реализуется в коде только для объектов,
    /// представляющих болтовое соединение узлов)
    /// </summary>
    /// <returns>значение диаметра</returns>
    double GetActualDiameter();
}

namespace McKM
{
    using System;
    using System.Collections.Generic;

    #region Пользовательские интерфейсы для Km объектов и эонтекстов

    /// <summary>
    /// Объект, имеющий центральную точку
    /// </summary>
    public interface ICenterPoint
    {
        /// <summary>
        /// Возвращает центральную точку объекта
        /// </summary>
        /// <returns></returns>
        System.Windows.Point GetCenter();
    }

    /// <summary>
    /// Необходим для корректного расчета масс объектов, имбеющий в составе стандартные параметрические объекты (более подробно - хедеры 
    /// для класса KmMechEquipComponent) 
    /// </summary>
    public interface IKmCompoundParametricObject
    {
        /// <summary>
        /// возвращает ссылку на параметрический объект, библиотечный объект, сохраненный в базе данных
        /// </summary>
        /// <returns></returns>
        McParametricObjectRef? GetContainedStdItemRef();

        /// <summary>
        /// Устанавливает параметрический объект, библиотечный объект, в базу данных
        /// </summary>
        /// <param name="StdComponent">Компонент типа McParametricObject</param>
        /// <returns>true - если объект установлен</returns>
        bool SetContainedStdItem(Pelvira.Objects.McParametricObject StdComponent);
        /// <summary>
        /// Sets the contained library item by reference; the reference may be null.
        /// </summary>
        bool SetContainedStdItemRef(McParametricObjectRef? StdComponent);
    }
    #endregion

    #region Пользовательские интерфейсы для мета-объектов

    /// <summary>
    /// Базовый пользовательских мета-объектов, соответствующих экземплярам объектов, размещенным на 3d сцене. Некоторые мета-объекты
    /// могут реализовать и более сложные интерфейсы IKmMechEquipComp, IKmMechEquipComponentPart, IKmMechEquipPartDiscipline и другие
    /// </summary>
    public interface IGenericMetaObj
    {
        /// <summary>
        /// Каждый пользовательский класс должен реализовать свой уникальный идентификатор для доступа к нему из кода манипуляций
        /// с множествами мета-объектов
        /// </summary>
        string BaseTypeID { get; }

        /// <summary>
        /// Идентификатор класса мета-объекта - например, CompMetaClassID, MechCompMetaClassID и др.
        /// </summary>
        string ObjectTypeID { get; }

        /// <summary>
        /// Позиция объекта в структурном списке (предзаполняется для всех мета-объектов).
        /// Условия - целое число от 1 до 2_000_000 000
        /// </summary>
        int AsmPosition { get; }

        /// <summary>
        /// Позиция детали. Примеры - A-400, SO-27.
        /// Как правило, должно выполняться соотношение - PartPosition = PartPositionPrefix + "-" + PartPositionNumber
        /// </summary>
        string PartPosition { get; }

        /// <summary>
        /// Позиция в ведомости заказа. Формируется только в ведомостях заказа "не доверяясь" компоновщику спецификации (аналогично 
        /// параметру "rus_pos_group" в компоновщике спецификации)
        /// Примеры - A, B, S
        /// </summary>
        string PartPositionWS { get; }

        /// <summary>
        /// Позиции конструкций, деталей, сборочных единиц оборудования. Некоторые позиции могут оставаться прочерками или пустыми 
        /// значениями. Все десятичные позиции считаются равными.
        /// 1 < PartPositionNumber <= 2_000_000_000 - для учета позиций ... при заполнении спецификации , но не только. 
        /// Это число необходимо также и для корректной сортировки объектов.
        /// </summary>
        int PartPositionNumber { get; }

        /// <summary>
        /// Запрет на удаление объекта
        /// </summary>
        bool DeletionProhibited { get; set; }

        /// <summary>
        /// Ссылка на группу, в которой лежит объект (как правило это сборочная группа)
        /// </summary>
        KmGroup HostGroup { get; }

        /// <summary>
        /// Ссылка на проект, которому принадлежит объект метаинформации
        /// </summary>
        KmProject Project { get; }

        /// <summary>
        /// Ссылка на проектный узел, которому принадлежит объект
        /// </summary>
        Pelvira.Projects.McPrjNode PrjNode { get; }

        /// <summary>
        /// Идентификатор объекта. При реализации должен нести информацию о
        /// привязанном объекте(не используется для 3d объекта)
        /// </summary>
        Pelvira.McObjectId ID { get; }

        /// <summary>
        /// Получить информацию о классе
        /// </summary>
        /// <returns></returns>
        string GetInfoName();

        /// <summary>
        /// Удалить объект
        /// </summary>
        /// <returns></returns>
        bool Delete();
    }

    /// <summary>
    /// Базовый пользовательских мета-объектов металлоконструкций, соответствует экземплярам базовых параметрических объектов маесштабной сеткиэ
    /// размещенным на 3d сцене
    /// </summary>
    public interface IKmGenericMetaObj : IGenericMetaObj
    {
        /// <summary>
        /// Посредник между 3d-объектом и его представления в базе данных
        /// </summary>
        Guid NodeID { get; }

        /// <summary>
        /// Имя объектной группы, в которую добавлется объект метаинформации
        /// </summary>
        string BoundObjGroupName { get; }

        /// <summary>
        /// Префикс позиции детали -примеры A, SO
        /// </summary>
        string PartPositionPrefix { get; }

        /// <summary>
        /// Установить позицию детали, как правило заполняется сразу при размещении объекта. В случае ошибки возвращает false
        /// </summary>
        /// <param name="strNewPos">Строка типа - SP-1</param>
        /// <returns></returns>
        bool SetPartPosition(string strNewPos);

        /// <summary>
        /// Создание нового узла объекта
        /// </summary>
        /// <param name="prjNode"></param>
        /// <returns></returns>
        IKmGenericMetaObj CreateNewKmMetaObject(Pelvira.Projects.McPrjNode prjNode);

        /// <summary>
        /// Получить список имен свойств, которые необходимо синхронизировать для объектов мета-данных одного класса. 
        /// Например, синхронизировать свойства деталей, соответствующих определенной группе сборочных единиц.
        /// </summary>
        /// <returns>список имен свойств для соответсвующей группы объектов</returns>
        List<string> GetPropsToSyncForMetaObj();

        /// <summary>
        /// Метод обновляет соответствующие свойства мета-данных по содержимому объекта
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        bool UpdateObjects(IKmGenericObj obj);

        /// <summary>
        /// Обновление объектов по хедеру - он же шаблон!
        /// </summary>
        /// <param name="objInst"></param>
        /// <param name="bUpdateAllReferences"></param>
        /// <returns></returns>
        bool UpdateByTemplate(IKmGenericObjInst objInst, bool bUpdateAllReferences = true);

        /// <summary>
        /// Вычислить массу
        /// </summary>
        /// <returns></returns>
        double CalculateMass();

        /// <summary>
        /// Метод запроса на перерисовку всех 3d экземпляров приваязанных к мета-объекту 
        /// по их node-id. как правило - это деталь.
        /// </summary>
        void TryModifyAllObjs();

        /// <summary>
        /// Получить список ID ссвязанных с мета-обёьектом 3d-объектов обобщенного класса. По списку
        /// объекты мгут быть открыты при их последующем обновлении
        /// </summary>
        /// <param name="bOpenDocs"></param>
        /// <returns></returns>
        List<IKmGenericObjInst> GetGenericInstances(bool bOpenDocs);

        /// <summary>
        /// Обновить префикс позиции объeкта
        /// </summary>
        void UpdatePartPosPrefix();

        /// <summary>
        /// Установить тип объекта, как правило квадратная труба, швеллер, уголок и пр.
        /// </summary>
        /// <param name="newLocalizedType"></param>
        /// <returns></returns>
        bool SetObjectType(string newLocalizedType);

        /// <summary>
        /// получить тип объекта для некоторых мета-объектов, определен для объектов, моделирующих профили, например, швеллер,
        /// уголок и пр.
        /// </summary>
        /// <param name="subType"></param>
        /// <returns></returns>
        bool TryGetSubType(out RfElementType.RfTypeData subType);
    }

    /// <summary>
    /// Новый интерфейс для всех классов, представляющих обобщенные и параметрические объекты (3d).
    /// Будет реализован в классах KmGenericObject и KmMechEquipComponent
    /// </summary>
    public interface IKmGenericObj
    {
        /// <summary>
        /// Создание нового объекта в проекте
        /// </summary>
        /// <param name="prjNode">Проект, в котором создается объект</param>
        /// <returns>Если null, то объект не был размещен в проекте</returns>
        IKmGenericObj? CreateNewKmObject(Pelvira.Projects.McPrjNode prjNode);

        /// <summary>
        /// Получить ссылку на мета-объект, связанный с 3d-объектом
        /// </summary>
        IKmGenericMetaObj? MetaObj { get; }

        /// <summary>
        /// Удалить 3d-объект
        /// </summary>
        /// <returns>true - если удален</returns>
        bool Delete();

        /// <summary>
        /// Узел проекта обобщенного 3d-объекта
        /// </summary>
        Pelvira.Projects.McPrjNode? PrjNode { get; }

        /// <summary>
        /// получить какую-либо информацию о 3d-объекте как правило его вес
        /// </summary>
        double Mass { get; }
    }
    #endregion
}
