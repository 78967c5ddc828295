/*
 * Wraps an IFC site placed under either a project or another site, with a new default Location in
 * both cases. Both public constructors mark the site as an ELEMENT composition and set name and
 * description only when given. On failure the change is cancelled and the exception rethrown, and
 * FinishObjectChange runs afterwards in both outcomes. Sites and buildings are exposed as fresh
 * collection wrappers over this site and can be created from it.
 */
using Pelvira.Geometry;
using LorreVan.Collections;
using LorreVan.Internal;
using System;
using System.Collections.Generic;
using Xbim.Common;
using Xbim.Ifc;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.ProductExtension;

namespace LorreVan
{
    public class Site : SpatialZoneObject, ISiteOwner, IBuildingOwner
    {
        internal Site(Model model, IIfcSite ifc)
            : base(model, ifc)
        { }

        public Site(Model model, Project parentProject, string name = null, string description = null)
            : base(model, new Location(), parentProject)
        {
            try
            {
                Native.CompositionType = IfcElementCompositionEnum.ELEMENT;
                if (name is not null)
                {
                    Name = name;
                }
                if (description is not null)
                {
                    Description = description;
                }
            }
            catch (Exception)
            {
                // CancelObjectChange runs first; the finally block then still calls
                // FinishObjectChange before the exception propagates.
                CancelObjectChange();
                throw;
            }
            finally
            {
                FinishObjectChange();
            }
        }

        /// <summary>
        /// Takes the model from the parent site. A null parent passes a null model to the base
        /// constructor.
        /// </summary>
        public Site(Site parentSite, string name = null, string description = null)
            : base(parentSite?.Model, new Location(), parentSite)
        {
            try
            {
                Native.CompositionType = IfcElementCompositionEnum.ELEMENT;
                if (name is not null)
                {
                    Name = name;
                }
                if (description is not null)
                {
                    Description = description;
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

        internal IIfcSite Native => _NativeIfcObject as IIfcSite;

        public override CoordinateAccessor Coordinates => new SiteCoordinateAccessor(this);

        public BuildingCollection Buildings => new(this);

        IEnumerable<Building> IBuildingOwner.Buildings => Buildings;

        /// <summary>
        /// Buildings are created through BuildingCollection.Add, while CreateSite builds the child
        /// site directly with this site as parent.
        /// </summary>
        public Building CreateBuilding() => Buildings.Add(null, null);

        public IEnumerable<Site> Sites => new LorreVanCollection<Site, Site>(this);

        public Site CreateSite() => new Site(this);

        protected override IPersistEntity CreateIfcEntity(Create factory)
        {
            return factory.Site(ifc => { });
        }
    }
}
