/*
 * Wraps an IFC flow terminal as a light fixture built from a LightFixtureType template in a
 * spatial zone. It exposes its template as an IfcLightFixtureType and its lamps through a
 * collection.
 */
using LorreVan.Collections;
using LorreVan.Internal;
using Xbim.Ifc4;
using Xbim.Ifc4.Interfaces;
using Xbim.Common;

namespace LorreVan.Technological
{
    public class LightFixture : ElectricalFlowElement
    {
        #region Construction
        internal LightFixture(Model model, IIfcFlowTerminal ifc)
            : base(model, ifc)
        { }


        public LightFixture(Model model, SpatialZoneObject parentZone, LightFixtureType template, Location location)
            : base(model, location, parentZone, template)
        {
            try
            {
            }
            finally
            {
                // The try holds no steps, so this only finishes the object change.
                FinishObjectChange();
            }
        }

        #endregion

        #region IFC wrappers

        internal IIfcFlowTerminal Native
        {
            get { return _NativeIfcObject as IIfcFlowTerminal; }
        }

        public IIfcLightFixtureType Template
        {
            get { return base.Template as IIfcLightFixtureType; }
        }

        public LampCollection Lamps
        {
            // Each read builds a new LampCollection bound to this fixture.
            get { return new LampCollection(this); }
        }
        #endregion IFC wrappers

        protected override IPersistEntity CreateIfcEntity(Create factory)
        {
            return factory.FlowTerminal((ifc) => { });
        }
    }
}
