/*
 * Wraps an IFC flow terminal as a lamp. It is placed either inside a parent distribution element
 * from a LampType template or directly in a socket port. The socket constructor derives the
 * placement from the socket and then connects the lamp's first port to it. If that connection
 * fails, the change is cancelled and the exception is rethrown.
 */
using System.Linq;
using LorreVan.Collections;
using LorreVan.Internal;
using Pelvira;
using Pelvira.Geometry;
using Xbim.Ifc4;
using Xbim.Ifc4.Interfaces;
using Xbim.Common;

namespace LorreVan.Technological
{
    /// <summary>
    /// Электрическая лампа.
    /// </summary>
    public class Lamp : ElectricalFlowElement
    {
        #region Construction
        internal Lamp(Model model, IIfcFlowTerminal ifc)
            : base(model, ifc)
        { }

        /// <summary>
        /// Создает лампу в созданного патрона.
        /// В свойствах лампы можно изменить цвет и прозрачность свечения
        /// </summary>
        /// <param name="socket">Совместимый световой патрон</param>        
        public Lamp(DistributionPort socket, LampType template)
            : this(socket?.Model, socket?.NestedIn, template, socket != null 
                  ? new Location(socket.Coordinates.GetLocalPosition().Origin, 
                      socket.FlowDirectionVector.GetPerpendicularVector(), 
                      socket.FlowDirectionVector) : new Location())
        {
            // The chained location puts the lamp at the socket's local origin, oriented by the
            // socket's flow direction and a vector perpendicular to it. A null socket gives a
            // default Location with a null model and parent.
            try
            {
                // First throws when the lamp has no ports, and the catch then cancels the change
                // before rethrowing.
                Ports.First().ConnectedTo = socket;
            }
            catch (System.Exception)
            {
                CancelObjectChange();
                throw;
            }
            finally
            {
                FinishObjectChange();
            }
        }

        public Lamp(Model model, DistributionFlowElement parent, LampType template, Location location)
            : base(model, location, parent, template)
        {
            try
            {
            }
            finally
            {
                // The try is empty, so this only closes the object change.
                FinishObjectChange();
            }
        }

        #endregion

        #region IFC wrappers

        internal IIfcFlowTerminal Native
        {
            get { return _NativeIfcObject as IIfcFlowTerminal; }
        }

        public IIfcLampType Template
        {
            get { return base.Template as IIfcLampType; }
        }

        #endregion IFC wrappers
        protected override IPersistEntity CreateIfcEntity(Create factory)
        {
            return factory.FlowTerminal((ifc) => { });
        }
    }
}
