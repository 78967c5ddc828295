/*
 * Describes one editor layer: a name, a comment, a BCF file path, a list of element selections and
 * a JsApply group of settings. The public constructor makes an empty layer with no selections and
 * a JsApply whose Flags is 0. The internal constructor copies a native McJsLayer field by field:
 * first the strings, then the camera and translation settings, then the applied values and the
 * mask, and last one JsSelect for each native selection entry.
 */
using Pelvira.Geometry;
using Pelvira.Runtime;
using System;
using System.Collections.Generic;

namespace Pelvira.Bim
{
    /// <summary>
    /// Определяет слой ifc-редактора
    /// </summary>
    public class JsLayer
    {
        /// <summary>
        ///  Имя слоя
        /// </summary>
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
        private string _Name;

        /// <summary>
        /// Коментарий
        /// </summary>
        public string Comment
        {
            get { return _Comment; }
            set { _Comment = value; }
        }
        private string _Comment;

        /// <summary>
        /// Задает имя файла формата .BCF, в котором хранятся комментарии проверяющих
        /// </summary>
        public string BcfPath
        {
            get { return _BcfPath; }
            set { _BcfPath = value; }
        }
        private string _BcfPath;

        /// <summary>
        /// Задает выборку IFC-элементов
        /// </summary>
        public List<JsSelect> Selections
        {
            get { return _Selections; }
            set { _Selections = value; }
        }
        private List<JsSelect> _Selections;

        /// <summary>
        /// Параметры элемента
        /// </summary>
        public JsApply Apply
        {
            get { return _Apply; }
            set { _Apply = value; }
        }
        private JsApply _Apply;

        /// <summary>
        /// Конструктор
        /// </summary>
        public JsLayer()
        {
            _Name        = "";
            _Comment     = "";
            _BcfPath     = "";
            _Selections  = new List<JsSelect>();
            _Apply       = new JsApply();
        }

        /// <summary>
        /// Внутренний конструктор
        /// </summary>
        /// <param name="layer"></param>
        internal unsafe JsLayer(McJsLayer* layer)
        {
            _Name = BimCvt.convert(Module1.bcx(&layer->name));
            _Comment = BimCvt.convert(Module1.bcx(&layer->comment));
            _BcfPath = BimCvt.convert(Module1.bcx(&layer->bcfPath));

            // Получить установки
            _Apply = new JsApply();
            // Assigning through the JsApply property setters sets the matching mask bits as a side
            // effect. Those bits are replaced further down.
            _Apply.Camera = new JsCamera();
            _Apply.Camera.Position = BimCvt.convert(&layer->cameraPosition);
            _Apply.Camera.RotationXY = (float)layer->cameraXyAngle;
            _Apply.Camera.RotationXZ = (float)layer->cameraXzAngle;
            _Apply.Camera.RotationYZ = (float)layer->cameraYzAngle;
            _Apply.Camera.FieldOfView = (float)layer->cameraFieldOfView;
            // The camera's own mask comes from flags1 and is separate from the group mask set at
            // the end.
            _Apply.Camera.Flags = (uint)layer->flags1;

            _Apply.Translation = new JsTranslation();
            _Apply.Translation.Offset = BimCvt.convert(&layer->translation);
            _Apply.Translation.RotationXY = (float)layer->translationXyAngle;
            _Apply.Translation.RotationXZ = (float)layer->translationXzAngle;
            _Apply.Translation.RotationYZ = (float)layer->translationYzAngle;
            // In the same way, the translation's own mask comes from flags2.
            _Apply.Translation.Flags = (uint)layer->flags2;
            _Apply.Transparency = (float)layer->transparency;
            _Apply.Visibility = layer->visibility;
            _Apply.Color = BimCvt.convert(layer->colorValue);
            // This line must stay after all the setters above. By this point they have ORed 16, 1,
            // 2, 4 and 8 into the mask, giving 31. This line replaces that value with the native
            // one, so the mask matches what the native layer marked and not what was copied.
            _Apply.Flags = (uint)layer->flags;

            // JsSelect
            _Selections = new List<JsSelect>();
            JsSelect select;
            // The loop bound is evaluated again on every pass, so the native count is queried once
            // per iteration. With a count of 0 the list stays empty.
            for (int i = 0; i < Module1.bdc(&layer->selections); i++)
            {
                var sellayer = Module1.bdb(&layer->selections, i);
                select = new JsSelect();
                select.IfcFilePath = BimCvt.convert(Module1.bcx(&sellayer->path));
                select.Flags = (uint)sellayer->flags;
                select.TypeFilters = BimCvt.convert(&sellayer->types);
                select.StoreyFilter = new JsConditionFilter();
                select.StoreyFilter.Name = BimCvt.convert(Module1.bcx(&sellayer->filterName));
                select.StoreyFilter.Condition = JsConditionFilter.ConvertCondition(sellayer->condition);
                select.StoreyFilter.Value = BimCvt.convertVariantToObject(&sellayer->filterValue);
                select.OutStructureFilePath = BimCvt.convert(Module1.bcx(&sellayer->structPath));

                // Entries are added in native index order.
                _Selections.Add(select);
            }

            // Marks this object as reachable up to the end of the constructor, after the native
            // pointer has been read.
            GC.KeepAlive(this);
        }
    }
}
