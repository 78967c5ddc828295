/*
 * Represents a connection point on a distribution element, with a position, a flow vector and a
 * flow direction. A port is created inside an object change and attached to its parent through the
 * parent's InsertPort. It may then be connected to another port. Its parent element and connected
 * port are found later by searching the model's port relations, not stored fields. Copies made
 * from template ports also receive a small circular extruded body shape.
 */
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using LorreVan.Internal;
using LorreVan.Units;
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common;
using Xbim.Ifc4.GeometricModelResource;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.Kernel;
using Xbim.Ifc4.GeometryResource;
using Xbim.Ifc4.MeasureResource;
using Xbim.Ifc4.ProductExtension;

namespace LorreVan.Technological
{
    /// <summary>
    /// Порт элемента распределительной системы.
    /// </summary>
    public class DistributionPort : MeasurableObject
    {
        internal DistributionPort(Model model, IIfcDistributionPort ifc)
            : base(model, ifc)
        { }

        /// <summary>
        /// The base gets the parent's model and a local frame built from the point, a vector
        /// perpendicular to the flow vector, and the flow vector itself. FlowDirectionVector later
        /// reads the flow vector back as the Z axis.
        /// </summary>
        internal DistributionPort(IDistributionPortParent parentElement,
            Pelvira.Geometry.Point3d location,
            Pelvira.Geometry.Vector3d flowDirectionVector,
            DistributionPort connectedTo = null,
            IfcFlowDirectionEnum flowDirection = IfcFlowDirectionEnum.NOTDEFINED,
            string name = null, string description = null)
            : base(parentElement != null ? parentElement.Model : null,
                   new Internal.Location(location, flowDirectionVector.GetPerpendicularVector(), flowDirectionVector),
                   parentElement as MeasurableObject)
        {
            try
            {
                // A null parent throws inside the try, so the catch cancels the started change
                // before the ArgumentNullException propagates.
                if (parentElement == null)
                    throw new ArgumentNullException("parentElement");

                if (name != null)
                    Name = name;
                if (description != null)
                    Description = description;

                // Name, description and direction are written before InsertPort, and the
                // connection is made only after attaching, so the port is on its parent before it
                // is linked to another port.
                FlowDirection = flowDirection;

                parentElement.InsertPort(this);
                if (connectedTo != null)
                    Model.RelationHelper.ConnectPorts(this, connectedTo);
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

        /// <summary>
        /// Нативный объект.
        /// </summary>
        internal IIfcDistributionPort Native
        {
            get { return _NativeIfcObject as IIfcDistributionPort; }
        }

        protected override IPersistEntity CreateIfcEntity(Create factory)
        {
            return factory.DistributionPort(ifc =>
            {
            });
        }

        internal static DistributionPort Create(IDistributionPortParent parentElement,
                DistributionPort port)
        {
            // The copy takes the template port's local origin, flow vector, direction, name and
            // description, but not its connection.
            DistributionPort result = Create(parentElement, port.Coordinates.GetLocalPosition().Origin,
                port.FlowDirectionVector, null, port.FlowDirection, port.Name, port.Description);
            // тестовая реализация
            double d1 = 20, d2 = 20;
            Model m = parentElement.Model;
            if (d1 > 0)
            {
                UnitOfMeasure mm = new UnitOfMeasure(m, UnitName.Millimeters);
                UnitOfMeasure curr = m.Project.DefaultUnits.DefaultLengthUnit;
                // Both 20 mm sizes are converted to the project's length unit, for example 0.02
                // when that unit is metres. The first builds a circle profile and the second is
                // the extrusion passed with it.
                double d = UnitConverter.ConvertValue(d1, mm, curr);
                IIfcProfileDef profile = IfcCreator.CircleProfileDef(m, d);
                d = UnitConverter.ConvertValue(d2, mm, curr);
                IIfcExtrudedAreaSolid es = IfcCreator.ExtrudedAreaSolid(m, d, profile, IfcCreator.Axis2Placement3D(m));
                // A new product shape replaces any representation the port had and receives one
                // body representation holding the extrusion.
                result.Native.Representation = IfcCreator.ProductDefinitionShape(m);
                result.Native.Representation.Representations.Add(IfcCreator.CreateBodyRepresentation(m, es));
            }
            // Окончание тестовой реализации
            return result;
        }

        /// <summary>
        /// Метод для создания порта.
        /// </summary>
        /// <param name="parentElement">Элемент-родитель создаваемого порта.</param>
        /// <param name="flowDirection">Направление потока.</param>
        /// <param name="flowDirectionVector">Вектор потока.</param>
        /// <param name="location">Положение порта.</param>
        /// <param name="connectedTo">Порт, к которому создаваемый порт должен быть подключен.</param>
        /// <param name="name">Название порта.</param>
        /// <param name="description">Описание порта.</param>
        /// <returns>Созданный порт.</returns>
        internal static DistributionPort Create(IDistributionPortParent parentElement,
                                                Point3d location,
                                                Vector3d flowDirectionVector,
                                                DistributionPort connectedTo = null,
                                                IfcFlowDirectionEnum flowDirection = IfcFlowDirectionEnum.NOTDEFINED,
                                                string name = null, string description = null)
        {
            var result = new DistributionPort(parentElement, location, flowDirectionVector, connectedTo, flowDirection, name, description);
            return result;
        }

        /// <summary>
        /// Положение порта.
        /// </summary>
        public override CoordinateAccessor Coordinates
        {
            get { return new ElementCoordinateAccessor(this); }
        }

        /// <summary>
        /// Вектор потока у порта.
        /// </summary>
        public Vector3d FlowDirectionVector
        {
            // The Z axis of the local position is the flow vector supplied when the port was
            // created.
            get { return Coordinates.GetLocalPosition().Axes.Z; }
        }

        /// <summary>
        /// Тип направления потока.
        /// </summary>
        public IfcFlowDirectionEnum FlowDirection
        {
            // An unset flow direction reads as NOTDEFINED.
            get { return Native.FlowDirection.GetValueOrDefault(IfcFlowDirectionEnum.NOTDEFINED); }
            set
            {
                // The write is wrapped in an object change, and finally guarantees
                // FinishObjectChange even if the assignment throws.
                StartObjectChange();
                try
                {
                    Native.FlowDirection = value;
                }
                finally
                {
                    FinishObjectChange();
                }
            }
        }

        /// <summary>
        /// Порт в другом элементе, к которому подключен порт.
        /// </summary>
        public DistributionPort ConnectedTo
        {
            get
            {
                // The link is undirected: this port may be on either side of the first matching
                // IfcRelConnectsPorts, and the port on the other side is returned. The result is
                // null when no relation exists.
                var rel = Model.RelationHelper.GetRelationsByType<IIfcRelConnectsPorts>()
                    .FirstOrDefault(a => a.RelatedPort == Native || a.RelatingPort == Native);
                IIfcPort port = null;

                if (rel != null)
                    port = rel.RelatedPort == Native ? rel.RelatingPort : rel.RelatedPort;

                if (port != null)
                    return Model.Objects<DistributionPort>(port);
                else
                    return null;
            }
            set
            {
                // The change is named "ConnectedToPort", unlike the unnamed change in
                // FlowDirection; RelationHelper.ConnectPorts does the actual linking.
                StartObjectChange("ConnectedToPort");
                try
                {
                    Model.RelationHelper.ConnectPorts(this, value);
                }
                finally
                {
                    FinishObjectChange();
                }
            }
        }

        public DistributionFlowElement NestedIn
        {
            get
            {
                // The owning element is the RelatedElement of the first relation that names this
                // port as RelatingPort; a detached port yields null.
                var rel = Model.RelationHelper.GetRelationsByType<IIfcRelConnectsPortToElement>()
                    .FirstOrDefault(a => a.RelatingPort == Native);
                if (rel == null)
                    return null;
                return Model.Objects<DistributionFlowElement>(rel.RelatedElement);
            }
        }

        public Internal.Location StoreyCoordinates
        {
            get
            {
                Internal.Location result;
                // The boolean result of TryGetStoreyPosition is not used; the out value is
                // returned as it is.
                this.Coordinates.TryGetStoreyPosition(out result);
                return result;
            }
        }
    }
}
