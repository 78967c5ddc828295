using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira.Runtime;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.AplicationServices;
using System.Runtime.InteropServices;

namespace Pelvira.DatabaseServices.DocumentVariables
{
    /// <summary>
    /// Класс, описывающий параметры для создания переменной чертежа
    /// </summary>
    public sealed class DocumentVariableInfo
    {
        /// <summary>
        /// Тип переменной
        /// </summary>
        private DocumentVariableType _type;
        /// <summary>
        /// Имя переменной
        /// </summary>
        private string _name;
        /// <summary>
        /// Выражение
        /// </summary>
        private string _expression;
        /// <summary>
        /// Значение
        /// </summary>
        private double _value;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="type">Тип переменной</param>
        /// <param name="name">Имя</param>
        /// <param name="expression">Выражение</param>
        /// <param name="value">Значение</param>
        public DocumentVariableInfo(DocumentVariableType type, string name, string expression, double value)
        {
            // Values are stored as given; null name or expression and any double, including NaN,
            // are accepted without checks.
            _type = type;
            _name = name;
            _expression = expression;
            _value = value;
        }

        /// <summary>
        /// Тип переменной
        /// </summary>
        public DocumentVariableType Type { get { return _type; } }
        /// <summary>
        /// Имя переменной
        /// </summary>
        public string Name { get { return _name; } }
        /// <summary>
        /// Выражение
        /// </summary>
        public string Expression { get { return _expression; } }
        /// <summary>
        /// Значение
        /// </summary>
        public double Value { get { return _value; } }

    }
    public sealed partial class DocumentVariablesManager : IDisposable
    {
        /// <summary>
        /// Указатель на класс
        /// </summary>
        private unsafe IMcsDocVariablesManager* _pNativeDVM;

        /// <summary>
        /// Reached only from Dispose(true); releases the same native manager as the finalizer
        /// branch.
        /// </summary>
        private void DisposeManaged()
        {
            ReleaseNativeObject();
        }

        /// <summary>
        /// Получение списка всех переменных документа - и формул, и независимых переменных
        /// </summary>
        public List<McObjectId> GetAllVariables()
        {
            // DocumentVariableType.All returns both formulas and independent variables. Pass a
            // narrower type to filter.
            return GetAllVariables(DocumentVariableType.All);
        }
          
        /// <summary>
        /// Изменить значение независимой переменной
        /// </summary>
        /// <param name="variableId">Переменная</param>
        /// <param name="newValue">Новое значение</param>
        /// <returns>true - значение успешно установлено, false - значение установить не удалось, например: переданный объект не является независимой переменной, переменная расположена в xref'е и т.д.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool SetVariableValue(McObjectId variableId, double newValue)
        {
            // The third argument false selects the default mode of the full SetVariableValue
            // overload.
            return SetVariableValue(variableId, newValue, false);
        }

        /// <summary>
        /// Добавить независимую переменную
        /// </summary>
        /// <param name="value">Ее значение</param>
        /// <returns>Идентификатор новой переменной</returns>
        public McObjectId AddVariable(double value)
        {
            // A null name is passed, so the name is left to the full AddVariable overload.
            return AddVariable(null, value);
        }

        /// <summary>
        /// Удалить переменную
        /// </summary>
        /// <param name="variableId">Переменная</param>
        /// <returns>true - переменная успешно удалена, false - переменную не удалось удалить, например: передан не идентификатор переменной, переменная расположена в xref'е и т.д.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool DeleteVariable(McObjectId variableId)
        {
            // EraseWithObject is the deletion method used by default. Call the two-argument
            // overload to choose another.
            return DeleteVariable(variableId, DeletionMethod.EraseWithObject);
        }

        /// <summary>
        /// Обновить значения всех формул в документе
        /// </summary>
        /// <returns>
        /// True - Все формулы обновлены без ошибок. False - Были ошибки обновления формул
        /// </returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool EvaluateAllVariables()
        {
            // Passes false to the full overload. The result is false if any formula fails to
            // update, even if the others succeed.
            return EvaluateAllVariables(false);
        }

        /// <summary>
        /// Same pattern as Constraints: both branches release the native manager, the managed one
        /// through DisposeManaged.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (disposing)
            {
                DisposeManaged();
            }
            else
            {
                ReleaseNativeObject();
            }
        }

        public void Dispose()
        {
            // Suppress finalization once the native object is released so it is not released
            // twice.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
