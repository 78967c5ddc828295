using System;
using System.Drawing;
using System.Linq;
using LorreVan;
using LorreVan.IfcAccess;
using Xbim.Common.Geometry;

namespace Pelvira.Architecture.Ifc.Tools
{
    /// <summary>
    /// Поставщик стилей, выполняющий переопределение стиля
    /// объекта, исходя из первого материала простого объекта
    /// </summary>
    internal class IfcEntityFirstMaterialStyleProvider : IIfcEntityStyleProvider
    {
        /// <summary>
        /// Used whenever the element's first material has no colour or transparency of its own.
        /// </summary>
        private readonly IIfcEntityStyleProvider _fallbackStyleProvider;

        /// <summary>
        /// Инициализирует новый экземпляр класса
        /// </summary>
        /// <param name="fallbackStyleProvider">Поставщик стилей по умолчанию</param>
        public IfcEntityFirstMaterialStyleProvider(IIfcEntityStyleProvider fallbackStyleProvider)
        {
            // A fallback is required, so both Provide methods can always return a value.
            if (fallbackStyleProvider == null)
            {
                throw new ArgumentNullException("fallbackStyleProvider");
            }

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
            if (ifcObject != null)
            {
                // Only the first material counts; other layers or constituents do not affect the
                // style.
                var material = ifcObject.Materials.Materials.FirstOrDefault();
                if (material != null)
                {
                    var hsa = new IfcStyleAccessor(material.GetSurfaceStyle());
                    var color = hsa.GetPlainColor();
                    // A surface style with no plain colour falls through to the fallback, the same
                    // as having no material.
                    if (color != null)
                    {
                        return color.Value;
                    }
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
            if (ifcObject != null)
            {
                // Transparency is taken from the same first material, but each attribute falls
                // back separately, so the colour can come from the material and the transparency
                // from the fallback.
                var material = ifcObject.Materials.Materials.FirstOrDefault();
                if (material != null)
                {
                    var accessor = new IfcStyleAccessor(material.GetSurfaceStyle());
                    var trans = accessor.GetTransparency();
                    if (trans != null)
                    {
                        return trans.Value;
                    }
                }
            }

            return _fallbackStyleProvider.ProvideTransparency(instance, ifcObject);
        }

        #endregion
    }
}
