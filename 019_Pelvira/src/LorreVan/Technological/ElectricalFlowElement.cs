/*
 * Represents an electrical distribution element built on an IFC flow element, optionally created
 * from a type template whose equipment foots are copied onto the new instance. Foots are read back
 * as the element's EquipmentFoot children, and InsertFoot attaches a foot to the element's first
 * aggregation. Creating foots from a template needs the element's object placement to exist first.
 */
using System;
using Xbim.Ifc4.Interfaces;
using LorreVan.Internal;
using Pelvira.Geometry;
using System.Collections.Generic;

namespace LorreVan.Technological
{
    public class ElectricalFlowElement : DistributionFlowElement, IEquipmentFootParent
    {

        #region Constructors

        internal ElectricalFlowElement(Model model, IIfcDistributionFlowElement ifc) :
            base(model, ifc)
        {
        }

        internal ElectricalFlowElement(Model model, Location location, MeasurableObject parent) :
            base(model, location, parent)
        {
            try
            {

            }
            finally
            {
                FinishObjectChange();
            }
        }

        internal ElectricalFlowElement(Model model, Location location, MeasurableObject parent, ElectricalFlowElementType template) :
            base(model, location, parent, template)
        {
            try
            {
                // Each template foot yields a new EquipmentFoot bound to this element; the
                // instance is not kept here, and Foots reads the children instead.
                foreach (var templateFoot in template.Foots)
                {
                    var foot = new EquipmentFoot(this, templateFoot);
                }
            }
            catch (Exception)
            {
                // On failure the change is cancelled before rethrowing; the finally block still
                // calls FinishObjectChange afterwards.
                CancelObjectChange();
                throw;
            }
            finally
            {
                FinishObjectChange();
            }
        }

        #endregion

        protected new IIfcDistributionFlowElementType Template { get => base.Template; }

        public IEnumerable<EquipmentFoot> Foots { get => Children<EquipmentFoot>(false, false); }

        protected void AddFoot(Point3d location, Vector3d footDirectionVector, string name = null, string description = null)
        {
            var foot = new EquipmentFoot(this, location, footDirectionVector, name, description);
        }

        bool IEquipmentFootParent.InsertFoot(EquipmentFoot foot)
        {
            if (foot is null) return false;

            // A foot that already belongs to a decomposition is refused, so it cannot be attached
            // twice.
            if (Model.RelationHelper.IsDecomposition(foot)) return false;

            Model.RelationHelper.AddDecomposingObjectToFirstAggregation(this, foot.Native);
            return true;
        }


        protected static void IfcInitElectricalEquipment(ElectricalFlowElement obj, ElectricalFlowElementType type, IIfcObjectPlacement ifcLocation)
        {
            // The placement is checked before anything is assigned or created, so a null placement
            // leaves obj unchanged.
            if (ifcLocation == null)
                throw new ApplicationException($"Попытка создать дочерние элементы в объекте {obj.Name} по шаблону {type?.Name} до назначения IIfcObjectPlacement");

            obj.Native.ObjectPlacement = ifcLocation;

            // A null type only sets the placement and creates no foots.
            if (type != null)
            {
                foreach (var templateFoot in type.Foots)
                {
                    var foot = new EquipmentFoot(obj, templateFoot);
                }
            }
        }

    }
}
