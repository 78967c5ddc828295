using System;
using Xbim.Common.Geometry;
using LorreVan;
using System.Drawing;
using LorreVan.IfcAccess;

namespace Pelvira.Architecture.Ifc.Tools
{
    /// <summary>
    /// The style attached to the shape instance in the model's geometry comes first; everything
    /// else is left to the fallback.
    /// </summary>
    internal class IfcEntityBodyStyleProvider : IIfcEntityStyleProvider
    {
        private readonly Model _model;
        private readonly IIfcEntityStyleProvider _fallbackStyleProvider;

        /// <summary>
        /// Инициализирует новый экземпляр класса
        /// </summary>
        /// <param name="model">Модель</param>
        /// <param name="fallbackStyleProvider">Поставщик стилей по умолчанию</param>
        public IfcEntityBodyStyleProvider(Model model, IIfcEntityStyleProvider fallbackStyleProvider)
        {
            // The model itself is not checked; only the fallback is required.
            if (fallbackStyleProvider == null)
            {
                throw new ArgumentNullException("fallbackStyleProvider");
            }

            _model = model;
            _fallbackStyleProvider = fallbackStyleProvider;
        }

        #region Implementation of IIfcEntityStyleProvider

        /// <summary>
        /// Возвращает стиль окрашивания модельного объекта
        /// </summary>
        /// <param name="instance">Геометрический представитель объекта</param>
        /// <param name="ifcObject">Объект библиотеки</param>
        /// <returns>Цвет, которым необходимо окрасить указанный объект</returns>
        /// <remarks>Смысл объекта вида 'instance' состоит в том, чтобы он ссылался
        /// на непустое объемное тело (присутствующее во всяком случае в случае наличия
        /// подготовленной для модели трехмерной сцены).
        /// <paramref name="ifcObject"/> может быть пусто - необходимо понимать, что
        /// объект библиотек часто связывается (а возвращает первичные трехмерные представления)
        /// с вехненаходящимися уровнями объектов (что зависит от реализации); так
        /// сцена сильно поддерживает иерархию объектов SceneNode, которые по идее
        /// могут представлять не только объект библиотеки, но и всю сборку (связка)
        /// объектов с, возможно, имеющими собственные представления трехмерных
        /// тел
        /// </remarks>
        public Color ProvideColor(XbimShapeInstance instance, MaterialElement ifcObject)
        {
            // Shapes without a style label go straight to the fallback, with no style lookup.
            if (instance != null && instance.HasStyle)
            {
                var accessor = new IfcStyleAccessor(_model, instance.StyleLabel);
                var color = accessor.GetPlainColor();
                // A style with no plain colour is treated the same as no style.
                if (color != null)
                {
                    return color.Value;
                }
            }

            return _fallbackStyleProvider.ProvideColor(instance, ifcObject);
        }

        /// <summary>
        /// Возвращает свойство прозрачности модельного объекта
        /// </summary>
        /// <param name="instance">Геометрический представитель объекта</param>
        /// <param name="ifcObject">Объект библиотеки</param>
        /// <returns>Коэффициент прозрачности цвета указанного объекта
        /// по шкале от 0 до 1</returns>
        /// <remarks>Смысл объекта вида 'instance' состоит в том, чтобы он ссылался
        /// на непустое объемное тело (присутствующее во всяком случае в случае наличия
        /// подготовленной для модели трехмерной сцены).
        /// <paramref name="ifcObject"/> может быть пусто - необходимо понимать, что
        /// объект библиотек часто связывается (а возвращает первичные трехмерные представления)
        /// с вехненаходящимися уровнями объектов (что зависит от реализации); так
        /// сцена сильно поддерживает иерархию объектов SceneNode, которые по идее
        /// могут представлять не только объект библиотеки, но и всю сборку (связка)
        /// объектов с, возможно, имеющими собственные представления трехмерных
        /// тел
        /// </remarks>
        public double ProvideTransparency(XbimShapeInstance instance, MaterialElement ifcObject)
        {
            if (instance != null && instance.HasStyle)
            {
                // Transparency is resolved separately from colour, so the two can come from
                // different providers.
                var accessor = new IfcStyleAccessor(_model, instance.StyleLabel);
                var transparency = accessor.GetTransparency();
                if (transparency != null)
                {
                    return transparency.Value;
                }
            }

            return _fallbackStyleProvider.ProvideTransparency(instance, ifcObject);
        }

        #endregion
    }
}
