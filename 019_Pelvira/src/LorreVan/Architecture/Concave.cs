using Xbim.Ifc2x3.GeometricModelResource;
using Xbim.Ifc2x3.ProductExtension;
using Xbim.Ifc4.Interfaces;

// ReSharper disable once CheckNamespace
namespace LorreVan.Architecture
{
    using Xbim.Ifc4.ProductExtension;

    /// <inheritdoc cref="Opening" />
    /// <summary>
    /// Ниша (или впадина):  пространство, которое отражается (вырезается, углубляется) в сложном конструктивном элементе, таком как стена.
    /// </summary>
    public class Concave : Opening
    {
        /// <inheritdoc />
        internal Concave(Model model, IIfcOpeningElement ifc) : base(model, ifc)
        {
        }

        /// <summary>
        /// Признак корректности объекта: проем должен иметь тип объекта RECESS.
        /// </summary>
        public override bool IsLorreVanValid
        {
            get
            {
                if (!base.IsLorreVanValid)
                    return false;
                //Тип Ниша, https://standards.buildingsmart.org/IFC/DEV/IFC4_1/FINAL/HTML/link/ifcopeningelement-predefinedtype.htm
                //Значение RECESS показывает, что вырез недоведен до угла блока стены. 
                if ("RECESS" != Native.ObjectType.ToString().ToUpper(System.Globalization.CultureInfo.InvariantCulture))
                    return false;
                return true;
            }
        }

        /// <inheritdoc />
        internal new IIfcOpeningElement Native => base.Native;


    }
}
