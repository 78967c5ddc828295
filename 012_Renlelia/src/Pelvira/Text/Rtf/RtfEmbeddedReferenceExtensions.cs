using System;
using Pelvira.DatabaseServices;
using Pelvira.Objects;
using Pelvira.Symbols;
using Pelvira.Text;

namespace Pelvira.Text.Rtf
{
    /// <summary>
    /// Класс, содержащий методы расширения для <see cref="RtfEmbeddedReference"/>
    /// </summary>
    public static partial class RtfEmbeddedReferenceExtensions
    {
        /// <summary>
        /// Создание связи <see cref="RtfEmbeddedReference"/> путем добавления пользовательского поля
        /// на комментарий или текстовый объект многострочного текста и установление внешней ссылки.
        /// </summary> 
        public static RtfEmbeddedReference AddField(McObjectId targetObjectId, string targetPropertyName, IntPtr hWndOwner)
        {
            // Является валидным идентификатор обьекта на сожержащий многострочный текст
            if (targetObjectId.IsNull || String.IsNullOrEmpty(targetPropertyName))
                return null;

            var _mtext = targetObjectId.GetObjectOfType<McDbEntity>();

            // Валидность обьекта на сожержащий многострочный текст
            if (_mtext == null)
                return null;

            // Добавить поле к объекту сожержащему многострочный текст
            string fieldName = String.Empty;

            // fieldName comes back from the field dialog; every failure after this point must
            // remove the field again.
            if (!_mtext.AddField(hWndOwner, out fieldName))
                return null;

            // Получить установленное значение пользовательского поля
            string fieldValue = string.Empty;

            // Removing the field keeps the object free of orphan fields when the operation is
            // rolled back.
            if (!_mtext.GetFieldValue(fieldName, out fieldValue))
            {
                // после неудачной операции удаляем установленное поле
                _mtext.RemoveField(fieldName);
                return null;
            }

            // Инициализировать информацию о внешней ссылке 
            var _referenceInfo = new ReferenceInfo(McObjectId.Null,
                fieldName,
                ReferenceInfo.PropertyType.UserField,
                targetPropertyName);

            // The reference's source is the field on this same object, so the source object id is
            // left null.
            uint newReferenceId = 0;

            // Установить ассоциацию
            if (!_mtext.AddReference(_referenceInfo, out newReferenceId))
            {
                // после неудачной операции удаляем установленное поле
                _mtext.RemoveField(fieldName);
                return null;
            }

            var _result = new RtfEmbeddedReference()
            {
                Id = newReferenceId,
                Value = fieldValue
            };

            return _result;
        }

        /// <summary>
        /// Редактирование пользовательского поля ассоциированного с компонентом многострочного текстового объекта.
        /// </summary>
        /// <returns>
        /// <code>TRUE</code> - если были выбраны значения свойств пользовательского поля, указанное в нем значение
        /// встроенного объекта обновлено.
        /// </returns>
        public static bool EditField(this RtfEmbeddedReference embeddedReference, McObjectId targetObjectId, IntPtr hWndOwner)
        {
            if (embeddedReference == null || targetObjectId.IsNull)
                return false;

            var _mtext = targetObjectId.GetObjectOfType<McDbEntity>();

            if (_mtext == null)
                return false;

            ReferenceInfo referenceInfo;

            // Only references that point at a user field can be edited through the field dialog.
            if (!_mtext.GetReferenceInfo(embeddedReference.Id, out referenceInfo)
                || referenceInfo.SourcePropertyType != ReferenceInfo.PropertyType.UserField)
                return false;

            if (!_mtext.EditField(referenceInfo.SourcePropertyName, hWndOwner))
                return false;

            // Refreshes the field and copies the value into the embedded text; false can also mean
            // the value did not change.
            return embeddedReference.Update(targetObjectId);
        }

        public static bool GetReferenceInfo(this RtfEmbeddedReference embeddedReference, McObjectId targetObjectId, out ReferenceInfo referenceInfo)
        {
            // A default ReferenceInfo is set first so the out value is assigned on every early
            // return.
            referenceInfo = new ReferenceInfo();

            if (embeddedReference == null)
                return false;

            var _mtext = targetObjectId.GetObjectOfType<McDbEntity>();

            if (_mtext == null)
                return false;

           return _mtext.GetReferenceInfo(embeddedReference.Id, out referenceInfo);
        }

        /// <summary>
        /// Перейти к объекту реализующему свойство встроенного ассоциативного параметра.
        /// </summary>
        public static void MakeSourceObjectVisible(this RtfEmbeddedReference embeddedReference, McObjectId targetObjectId)
        {
            if (embeddedReference == null)
                return;

            var _mtext = targetObjectId.GetObjectOfType<McDbEntity>();

            if (_mtext == null)
                return;

            ReferenceInfo referenceInfo;

            if (!_mtext.GetReferenceInfo(embeddedReference.Id, out referenceInfo)) 
                return;

            // A null source id means the reference points at a field of the text object itself, so
            // that object is shown instead.
            McObjectId sourceobjectid = referenceInfo.SourceObjectId.IsNull ? targetObjectId : referenceInfo.SourceObjectId;

            McDocument document = McDocument.ActiveDocument;

            if (document == null) 
                return;

            AplicationServices.NativeView view = document.ActiveView;

            if (view == null) 
                return;

            view.MakeObjectVisible(sourceobjectid);
        }

        /// <summary>
        /// Удаление ассоциативного параметра.
        /// </summary>
        public static void Remove(this RtfEmbeddedReference embeddedReference, McObjectId targetObjectId)
        {
            if (embeddedReference == null || targetObjectId.IsNull)
                return;

            var _mtext = targetObjectId.GetObjectOfType<McDbEntity>();

            if (_mtext != null)
                _mtext.RemoveReference(embeddedReference.Id);
        }

        /// <summary>
        /// Обновление ассоциативного параметра.
        /// </summary> 
        public static bool Update(this RtfEmbeddedReference embeddedReference, McObjectId targetObjectId)
        {
            if (embeddedReference == null || targetObjectId.IsNull)
                return false;

            var _mtext = targetObjectId.GetObjectOfType<McDbEntity>();

            if (_mtext == null)
                return false;

            ReferenceInfo referenceInfo;

            if (!_mtext.GetReferenceInfo(embeddedReference.Id, out referenceInfo))
                return false;

            // User fields are recalculated first so that GetValue reads the current value.
            if (referenceInfo.SourcePropertyType == ReferenceInfo.PropertyType.UserField)
                _mtext.UpdateField(referenceInfo.SourcePropertyName);

            string newValue = null;

            // Returns true only when the text changed, so callers can skip redrawing when nothing
            // changed.
            if (referenceInfo.GetValue(targetObjectId, out newValue) && embeddedReference.Value != newValue)
            {
                embeddedReference.Value = newValue;
                return true;
            }

            return false;
        }
    }
}
