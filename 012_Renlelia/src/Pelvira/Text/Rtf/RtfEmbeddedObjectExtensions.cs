using System;
using System.Linq;
using Pelvira.DatabaseServices;
using Pelvira.Objects;
using Pelvira.Symbols;
using Pelvira.Text;
using System.Runtime.InteropServices;

namespace Pelvira.Text.Rtf
{
    /// <summary>
    /// Класс, содержащий методы расширения для класса <see cref="RtfEmbeddedObject"/>
    /// </summary>
    public static class RtfEmbeddedObjectExtensions
    {
        /// <summary>
        /// Проверка на соответствие объекта объекту материала.
        /// </summary>
        /// <returns>
        /// <code>TRUE</code> - если имеется возможность изменения объекта путем вызова диалогового окна
        /// для редактирования материала.
        /// </returns>
        public static bool IsMaterial(this RtfEmbeddedObject embeddedObject)
        {
            // A stream that cannot be deserialized is treated as "not a material" rather than as
            // an error.
            var _obj = GeometrySerializator.DeserializeObject(embeddedObject.ClassId, embeddedObject.EncodedStream);

            if (_obj == null)
                return false;

            // Other entity kinds come back null from Cast and fall through to false.
            var _mcMaterial = _obj.Cast<McParametricObject>();

            return (_mcMaterial != null 
                && (_mcMaterial.ClassType == "Material"));
        }

        /// <summary>
        /// Редактирование встроенного объекта материала (вызов модального диалога для редактирования материала).
        /// </summary>
        /// <returns>
        /// <code>TRUE</code> - если была выбрана кнопка <code>OK</code> диалога, указанное значение встроенного объекта
        /// обновлено.
        /// </returns>
        public static bool EditMaterial(this RtfEmbeddedObject embeddedObject, IntPtr hWndOwner)
        {
            if (embeddedObject == null)
                return false;

            var _obj = GeometrySerializator.DeserializeObject(embeddedObject.ClassId, embeddedObject.EncodedStream);

            if (_obj == null)
                return false;

            var _mcMaterial = _obj.Cast<McParametricObject>();

            if (_mcMaterial == null || _mcMaterial.ClassType != "Material")
                return false;

            // The dialog gets the current entity by ref and may replace it, so the result is cast
            // and checked again afterwards.
            if (NativeMethods.McCreateMaterial(ref _obj, hWndOwner) == hresult.S_OK)
            {
                _mcMaterial = _obj.Cast<McParametricObject>();

                if (_mcMaterial != null && _mcMaterial.ClassType == "Material")
                {
                    // The displayed text is updated even if the serialization below fails; in that
                    // case the stream keeps the old data and the method still returns true.
                    embeddedObject.Value = _mcMaterial.Name;

                    string encodedStream = String.Empty;
                    Guid classId = Guid.Empty;
                    string objectType;

                    if (GeometrySerializator.SerializeObject(_obj, null, out encodedStream, out classId, out objectType))
                        embeddedObject.EncodedStream = encodedStream;

                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Создание встроенного объекта материала (вызов модального диалога для редактирования материала).
        /// </summary>
        /// <returns>
        /// Созданный объект или если была нажата кнопка <code>Cancel</code> диалога - <code>NULL</code>.
        /// </returns>
        public static RtfEmbeddedObject CreateMaterial(IntPtr hWndOwner)
        {
            // Starting from null makes the shared dialog create a new material instead of editing
            // an existing one.
            McEntity mcMaterialEntity = null;

            if (NativeMethods.McCreateMaterial(ref mcMaterialEntity, hWndOwner) != hresult.S_OK)
                return null;

            // Only the name is taken from the parametric view; the whole entity is what gets
            // serialized.
            var _mcMaterial = mcMaterialEntity.Cast<McParametricObject>();

            if (_mcMaterial == null)
                return null;

            string encodedStream = string.Empty;
            Guid classId = Guid.Empty;
            string objectType;

            if (!GeometrySerializator.SerializeObject(mcMaterialEntity, null, out encodedStream, out classId, out objectType))
                return null;

            // Bottom alignment puts the object on the text baseline, the same as in
            // PickObjectFromDrawing.
            var _embeddedObjectResult = new RtfEmbeddedObject()
            {
                ClassId = classId,
                EncodedStream = encodedStream,
                Value = _mcMaterial.Name,
                VerticalAlignment = VerticalAlignment.Bottom
            };

            return _embeddedObjectResult;
        }

        /// <summary>
        /// Задание встроенного объекта путем выбора объекта на экране.
        /// </summary>
        /// <returns>
        /// Созданный объект или если была нажата кнопка <code>Отмена</code> диалога - <code>NULL</code>.
        /// </returns>
        public static RtfEmbeddedObject PickObjectFromDrawing()
        {
            // Returns a null id when the user cancels the selection.
            var _id = McObjectManager.SelectObject(Renlelia.Properties.Resources.SelectObject_Prompt);

            if (_id.IsNull)
                return null;

            var _empty = _id.GetObjectOfType<McEntity>();

            if (_empty == null)
                return null;

            string encodedStream = string.Empty;
            Guid classId = Guid.Empty;
            string objectType;

            if (!GeometrySerializator.SerializeObject(_empty, null, out encodedStream, out classId, out objectType))
                return null;

            // The shown text is the serializer's object type name, not a property of the picked
            // entity.
            var _obj = new RtfEmbeddedObject()
            {
                ClassId = classId,
                EncodedStream = encodedStream,
                Value = objectType,
                VerticalAlignment = VerticalAlignment.Bottom
            };

            return _obj;
        }

        /// <summary>
        /// Возможность редактирования встроенного объекта.
        /// </summary>
        /// <returns>
        /// <code>TRUE</code> - если имеется возможность изменения объекта путем вызова пассивного метода.
        /// </returns>
        public static bool CanEdit(this RtfEmbeddedObject embeddedObject)
        {
            // An object without a class id or a stream cannot be deserialized, so Edit refuses it.
            return (embeddedObject != null
                && embeddedObject.ClassId != Guid.Empty
                && !String.IsNullOrEmpty(embeddedObject.EncodedStream));
        }

        /// <summary>
        /// Редактирование встроенного объекта.
        /// </summary>
        /// <returns>
        /// <code>TRUE</code> - если была применена пассивная команда к объекту, указанное значение
        /// встроенного объекта обновлено.
        /// </returns>
        public static bool Edit(this RtfEmbeddedObject embeddedObject, Action actionBeforeEdit, Action actionAfterEdit)
        {
            if (embeddedObject == null || !embeddedObject.CanEdit())
                return false;

            // The edit is done on a deserialized copy; the drawing object the stream came from is
            // not touched.
            var _ent = GeometrySerializator.DeserializeObject(embeddedObject.ClassId, embeddedObject.EncodedStream);

            if (_ent == null)
                return false;

            //
            // Пространство где выполняется пассивный метод
            //
            if (!McObjectManager.Add2Container(_ent))
                return false;
                
            try
            {
                if (actionBeforeEdit != null)
                    actionBeforeEdit();

                // Any result other than S_OK keeps the old stream, but the method still returns
                // true.
                if (_ent.OnEdit() == hresult.S_OK)
                {
                    string encodedStream = string.Empty;
                    Guid classId = Guid.Empty;
                    string objectType;

                    if (GeometrySerializator.SerializeObject(_ent, null, out encodedStream, out classId, out objectType))
                        embeddedObject.EncodedStream = encodedStream;
                }
            }
            catch
            {
                // The finally block still runs: the after-callback fires and the copy is taken out
                // of the container.
                return false;
            }
            finally
            {
                // Runs on success, on failure and on exceptions, so the callbacks must be safe to
                // pair even if OnEdit never ran.
                if (actionAfterEdit != null)
                    actionAfterEdit();

                //
                // Пространство где выполняется пассивный метод
                //
                McObjectManager.RemoveFromContainer(_ent.ID);
            }

            return true;
        }
    }
}
