/*
 * Lists the lamps plugged into a light fixture by following IFC port connections instead of the
 * owner's plain child list. Add builds a Lamp from a socket port and a lamp type. Update rescans
 * the owner's ports on every read and rebuilds the item list from the lamps it reaches.
 */
using System.Collections.Generic;
using System.Linq;
using Xbim.Ifc4.Interfaces;
using LorreVan.Technological;

namespace LorreVan.Collections
{
    /// <summary>
    /// Коллекция ламп
    /// </summary>
    public class LampCollection : LorreVanCollection<Lamp, LightFixture>
    {
        #region construction
        internal LampCollection(LightFixture owner) : base(owner)
        {
        }
        #endregion construction

        #region public methods
        /// <summary>
        /// Добавить лампу
        /// </summary>
        /// <param name="socket">Порт подключения</param>
        /// <param name="template">Тип лампы</param>
        /// <returns>Лампа</returns>
        public Lamp Add(DistributionPort socket, LampType template)
        {
            // The new lamp is not put into _Items here; it shows up only once Update reaches it
            // through a port connection to one of the owner's ports.
            return new Lamp(socket, template);
        }
        #endregion public methods

        #region internal methods
        /// <summary>
        /// Replaces the base refresh, so wrappers are not matched to earlier ones by IfcId.
        /// </summary>
        internal override void Update()
        {
            var lamps = new List<IIfcFlowTerminal>();

            // Only the first connection found for each port is followed, because of FirstOrDefault
            // below.
            foreach (var fixturePort in Owner.Ports)
            {
                // Matches the fixture port on either side of a connection and takes the opposite
                // port as the lamp side.
                var lampPort = Owner.Model.RelationHelper.GetRelationsByType<IIfcRelConnectsPorts>()
                    .Where(a => a.RelatedPort == fixturePort.Native || a.RelatingPort == fixturePort.Native)
                    .Select(a => a.RelatingPort == fixturePort.Native ? a.RelatedPort : a.RelatingPort).FirstOrDefault();
                if (lampPort != null)
                {
                    var lamp = Owner.Model.RelationHelper.GetRelationsByType<IIfcRelConnectsPortToElement>()
                        .Where(a => a.RelatingPort == lampPort).Select(a => a.RelatedElement).FirstOrDefault() as IIfcFlowTerminal;
                    // Keeps only flow terminals whose defining type is a lamp type; a terminal
                    // with another type, or none, is skipped.
                    if ((lamp != null) && (Owner.Model.RelationHelper.GetDefiningType(lamp) is IIfcLampType))
                    {
                        lamps.Add(lamp);
                    }
                }
            }
            // Items come out in the owner's port order.
            _Items = Owner.Model.Objects<Lamp>(lamps).ToList();
        }
        #endregion internal methods
    }
}
