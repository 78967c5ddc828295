/*
 * Two thin element wrappers, for a stair and for a stair flight. Each adopts an existing IFC
 * entity through its internal constructor and overrides CreateIfcEntity to ask the factory for an
 * entity of the matching kind, with no attributes filled in by the callback.
 */
using Xbim.Ifc4.Interfaces;
using Xbim.Common;

namespace LorreVan.Architecture
{
    public class Stair : ArchitectureElement
    {
        #region Constructors

        internal Stair(Model model, IIfcStair ifc)
            : base(model, ifc)
        {
        }

        #endregion Constructors
        #region Methods

        protected override IPersistEntity CreateIfcEntity(Create factory)
        {
            return factory.Stair(ifc =>
            {
            });
        }

        #endregion Methods
    }

    /// <summary>
    /// Only the adopting constructor is declared, so a flight object is always built around an
    /// IIfcStairFlight supplied by the caller.
    /// </summary>
    public class StairFlight : ArchitectureElement
    {
        #region Constructors

        internal StairFlight(Model model, IIfcStairFlight ifc)
            : base(model, ifc)
        {
        }

        #endregion Constructors

        #region Properties

        public int RiserCount { get; private set; }
        public int TreadCount { get; private set; }

        #endregion Properties

        #region Methods

        protected override IPersistEntity CreateIfcEntity(Create factory)
        {
            return factory.StairFlight(ifc =>
            {
            });
        }

        #endregion Methods
    }
}
