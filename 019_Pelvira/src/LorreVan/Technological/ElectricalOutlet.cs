/*
 * Wraps an IFC flow terminal as an electrical outlet. It is created either around an existing
 * terminal or from an ElectricalOutletType template at a location in a spatial zone, and its
 * template is exposed as an IfcOutletType.
 */
using LorreVan.Collections;
using LorreVan.Internal;
using Xbim.Ifc4;
using Xbim.Ifc4.Interfaces;
using Xbim.Common;

namespace LorreVan.Technological
{
    public class ElectricalOutlet : ElectricalFlowElement
    {
        #region Construction
        internal ElectricalOutlet(Model model, IIfcFlowTerminal ifc)
            : base(model, ifc)
        { }


        public ElectricalOutlet(Model model, SpatialZoneObject parentZone, ElectricalOutletType template, Location location)
            : base(model, location, parentZone, template)
        {
            try
            {
            }
            finally
            {
                // The try is empty, so this only finishes the object change.
                FinishObjectChange();
            }
        }
        #endregion

        #region IFC wrappers

        internal IIfcFlowTerminal Native
        {
            get { return _NativeIfcObject as IIfcFlowTerminal; }
        }

        public IIfcOutletType Template
        {
            // Null when the attached type is not an outlet type.
            get { return base.Template as IIfcOutletType; }
        }

        #endregion IFC wrappers

        protected override IPersistEntity CreateIfcEntity(Create factory)
        {
            return factory.FlowTerminal((ifc) => { });
        }
    }
}
