using System;
using System.Collections.Generic;
using LorreVan.Internal;
using Xbim.Ifc2x3.ElectricalDomain;
using Xbim.Ifc2x3.RepresentationResource;
using Xbim.Ifc2x3.SharedBldgServiceElements;
using Xbim.Ifc2x3.SharedComponentElements;
using Xbim.Ifc2x3.SharedFacilitiesElements;

namespace LorreVan.Technological
{
    public class ElectricHeaterType : ElectricalFlowElementType
    {
        internal ElectricHeaterType(Model model, IfcElectricHeaterType ifc) : base(model, ifc)
        {
        }

        /// <summary>
        /// Конструктор элемента типа "Нагреватель на электрической тяге". Тип элемента - всегда фиксированная унифицированная форма: прямоугольный кубик.
        /// </summary>
        /// <param name="model">Модель.</param>
        /// <param name="name">Текстовое имя типового изделия.</param>
        /// <param name="length">Длина кубика в направлениях осей.</param>
        /// <param name="width">Ширина кубика в направлениях осей.</param>
        /// <param name="height">Высота кубика в направлениях осей.</param>
        /// <param name="type">Тип устанавливаемых элементов.</param>
        public ElectricHeaterType(Model model, string name, double length, double width, double height, IfcElectricHeaterTypeEnum type = IfcElectricHeaterTypeEnum.NOTDEFINED)
            : base(model, typeof (IfcElectricHeaterType))
        {
            // Any failure cancels the pending change before rethrowing; FinishObjectChange runs on
            // both paths.
            try
            {
                var representations = new List<IfcRepresentation>();

                // The extrusion depth is height, so the box profile is length by width.
                var solid = IfcCreator.ExtrudedAreaSolidRect(model, height, length, width);
                var body = IfcCreator.CreateBodyRepresentation(model, solid);
                representations.Add(body);

                // The body must be registered before the type is usable; the list holds only this
                // one box representation.
                InitCommonRepresentations(representations);

                // Native must already be an IfcElectricHeaterType here, which the base constructor
                // creates from the type argument.
                Native.PredefinedType = type;

                // A null name leaves the default name set by the base.
                if (name != null)
                {
                    Name = name;
                }
            }
            catch (Exception)
            {
                CancelObjectChange();
                throw;
            }
            finally
            {
                FinishObjectChange();
            }
        }

        internal new IfcElectricHeaterType Native
        {
            get { return m_NativeIfcObject as IfcElectricHeaterType; }
        }
    }
}
