/*
 * Supplies document unit settings by reading live system variables through McNativeGate. Each
 * property falls back to the base DocumentDefaults value when the variable comes back null.
 * Enum-typed values are unboxed to int and then cast. The base angle is converted from radians to
 * degrees. Precision is chosen by measure category.
 */
using System;

using System.Runtime.InteropServices;

using Pelvira.Runtime;
using Pelvira.AplicationServices;

namespace Pelvira.Units
{
    /// <summary>
    /// Этот класс хранит параметры формата в активном документе
    /// </summary>
    public class DocumentDefaultsImpl : DocumentDefaults, IDisposable
    {
        #region Хранилища
        /// <summary>
        /// Holds no state of its own, so every read asks McNativeGate again and reflects the
        /// current document.
        /// </summary>
        public DocumentDefaultsImpl(): base() { }
        #endregion

        #region Свойства
        // Свойство получения текущих данных о единицах измерения
        public override DisplayFormat DisplayFormat
        {
            get
            {
                // A null result, meaning no value was returned, falls back to the base default
                // rather than throwing.
                object value = McNativeGate.GetSystemVariable(SystemVariable.UNITMODE);
                // (int)value unboxes and requires a boxed int; a boxed value of any other type
                // throws InvalidCastException before the enum cast runs.
                return value != null ? (DisplayFormat)(int)value : base.DisplayFormat;
            }
        }

        // Свойство получения текущих данных о единицах измерения
        public override int AngleDirection
        {
            get
            {
                object value = McNativeGate.GetSystemVariable(SystemVariable.ANGDIR);
                return value != null ? (int)value : base.AngleDirection;
            }
        }

        // Свойство получения текущих данных о единицах измерения
        public override double BaseAngle
        {
            get
            {
                object value = McNativeGate.GetSystemVariable(SystemVariable.ANGBASE);
                // Converts radians to degrees; for example, a stored value of π/2 gives 1.5708 ×
                // 180 / 3.1416 = 90. The value must be a boxed double.
                return value != null ? ((double)value * 180 / Math.PI) : base.BaseAngle;
            }
        }

        // Свойство получения текущих данных о единицах измерения
        public override AngularMode AngularMode
        {
            get
            {
                object value = McNativeGate.GetSystemVariable(SystemVariable.AUNITS);
                return value != null ? (AngularMode)(int)value : base.AngularMode;
            }
        }

        // Свойство получения текущих данных о единицах измерения
        public override AngularSuppressZero AngularSuppressZero
        {
            get
            {
                object value = McNativeGate.GetSystemVariable(SystemVariable.DIMAZIN);
                return value != null ? (AngularSuppressZero)(int)value : base.AngularSuppressZero;
            }
        }

        // Свойство получения текущих данных о единицах измерения
        public override LinearMode LinearMode
        {
            get
            {
                object value = McNativeGate.GetSystemVariable(SystemVariable.LUNITS);
                return value != null ? (LinearMode)(int)value : base.LinearMode;
            }
        }

        // Свойство получения текущих данных о единицах измерения
        public override LinearSuppressZero LinearSuppressZero
        {
            get
            {
                object value = McNativeGate.GetSystemVariable(SystemVariable.DIMZIN);
                return value != null ? (LinearSuppressZero)(int)value : base.LinearSuppressZero;
            }
        }

        // Свойство получения текущих данных о единицах измерения
        public override int getPrecision(MeasureCategory category)
        {
            // Angular and AngularDif share AUPREC; every other category, Undefined included, uses
            // LUPREC.
            switch (category)
            {
                case MeasureCategory.Angular:
                case MeasureCategory.AngularDif:
                    object value = McNativeGate.GetSystemVariable(SystemVariable.AUPREC);
                    return value != null ? (int)value : base.getPrecision(category);
                default:
                    // value was declared under the first case label, but its scope is the whole
                    // switch block, so it is only assigned here.
                    value = McNativeGate.GetSystemVariable(SystemVariable.LUPREC);
                    return value != null ? (int)value : base.getPrecision(category);
            }
        }
        #endregion

        #region Дополнение иерархии
        /// <summary>
        /// Does nothing, because this class owns no resources; subclasses may override it.
        /// </summary>
        protected virtual void Dispose(
            [MarshalAs(UnmanagedType.U1)] bool disposing)
        {
        }
        /// <summary>
        /// Sealed so that subclasses extend Dispose(bool) instead; SuppressFinalize runs after
        /// cleanup.
        /// </summary>
        public sealed override void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
        #endregion
    }
}
