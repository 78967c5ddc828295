using Xbim.Common;
using Xbim.Ifc4.Interfaces;

// ReSharper disable once CheckNamespace
namespace LorreVan.Architecture
{
    using Xbim.Ifc4.ProductExtension;

    /// <inheritdoc cref="ArchitectureElement" />
    /// <summary>
    /// Навесная стена.
    /// </summary>
    internal class CurtainWall : ArchitectureElement
    {
        /// <inheritdoc />
        internal CurtainWall(Model model, IIfcCurtainWall ifc) : base(model, ifc)
        {
        }

        /// <summary>
        /// Собственно объект IFC.
        /// </summary>
        internal IIfcCurtainWall Native => _NativeIfcObject as IIfcCurtainWall;

        /// <summary>
        /// Объект и его шаблон (тип).
        /// </summary>
        protected IIfcCurtainWallType Template => base.Template as IIfcCurtainWallType;

        /// <inheritdoc />
        protected override IPersistEntity CreateIfcEntity(Create factory)
        {
            // Creates an empty curtain wall; geometry and relations are not set here.
            return factory.CurtainWall(_ => { });
        }
    }
}
