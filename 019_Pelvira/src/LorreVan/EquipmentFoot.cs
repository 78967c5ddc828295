namespace LorreVan
{
    using Pelvira.Geometry;
    using System;
    using LorreVan.Internal;
    using Xbim.Ifc4.Interfaces;
    using Xbim.Common;
    using LorreVan.Units;

    /// <summary>
    /// A support foot of equipment, stored as an IFC discrete accessory and attached to its parent
    /// element.
    /// </summary>
    public class EquipmentFoot : MaterialElement
    {
        /// <summary>
        /// The value written to ObjectType on creation and required by the validity check.
        /// </summary>
        private static string PredefinedType = "EquipmentFoot";

        /// <summary>
        /// <see cref="ModelItem(Model, IModelItemIfc)"/>
        /// </summary>
        internal EquipmentFoot(Model model, IIfcDiscreteAccessory ifc) : base(model, ifc)
        {
        }

        /// <summary>
        /// Создает копию <paramref name="foot"/> для указанного <paramref name="parentElement"/>.
        /// Внимание: свойства объектов не копируются.
        /// </summary>
        /// <param name="parentElement"></param>
        /// <param name="foot"></param>
        internal EquipmentFoot(IEquipmentFootParent parentElement, EquipmentFoot foot)
            : this(parentElement, foot.Coordinates.GetLocalPosition().Origin, foot.FootDirectionVector, foot.Name, foot.Description)
        {
            // Gives the copy a cylinder 20 mm across and 20 mm high, converted to the project
            // length unit; with metres as that unit both become 0.02.
            try
            {
                double diameter = 20;
                double height = 20;
                UnitOfMeasure millimeters = new UnitOfMeasure(this.Model, UnitName.Millimeters);
                UnitOfMeasure lengthUnit = Model.Project.DefaultUnits.DefaultLengthUnit;
                double diameterProjectUnits = UnitConverter.ConvertValue(diameter, millimeters, lengthUnit);
                IIfcProfileDef profile = IfcCreator.CircleProfileDef(Model, diameterProjectUnits);
                double heightProjectUnits = UnitConverter.ConvertValue(height, millimeters, lengthUnit);
                var foundation = IfcCreator.ExtrudedAreaSolid(Model, heightProjectUnits, profile, IfcCreator.Axis2Placement3D(Model), null);
                // Replaces any representation with a new shape whose only item is the cylinder
                // body.
                this.Native.Representation = IfcCreator.ProductDefinitionShape(Model);
                this.Native.Representation.Representations.Add(IfcCreator.CreateBodyRepresentation(Model, foundation));
            }
            catch (Exception)
            {
                // Cancels the pending change before rethrowing; the finally block still calls
                // FinishObjectChange on both paths.
                CancelObjectChange();
                throw;
            }
            finally
            {
                FinishObjectChange();
            }
        }

        /// <summary>
        /// Создает ножку оборудования.
        /// </summary>
        /// <param name="parentElement">
        /// Элемент, встраивающий ножку, для которого подгружается семейство и, если это "физический" элемент, 
        /// который используется для конвертации координат.
        /// </param>
        /// <param name="buildingInfluencePoint">Опорная точка ножки.</param>
        /// <param name="lengthDir">направляющий вектор ножки.</param>
        internal EquipmentFoot(IEquipmentFootParent parentElement, Point3d buildingInfluencePoint, Vector3d lengthDir, 
            string name = null, string description = null)
            : base(parentElement.Model, 
                  new Location(buildingInfluencePoint, lengthDir.GetPerpendicularVector(), lengthDir), 
                  parentElement as MeasurableObject)
        {
            // Writes the tag that IsLorreVanValid checks before the foot is handed to its parent.
            this.Native.ObjectType = PredefinedType;
            parentElement.InsertFoot(this);
            try
            {
            }
            finally
            {
                FinishObjectChange();
            }
        }

        /// <summary>
        /// Валидны только те ножки оборудования, для которых тип объекта (ObjectType) равен 'EquipmentFoot'.
        /// </summary>
        public override bool IsLorreVanValid
        {
            get
            {
                if (!base.IsLorreVanValid)
                {
                    return false;
                }
                // Uses an ordinal, case-sensitive comparison, so a null or differently cased
                // ObjectType makes the foot invalid.
                if (Native.ObjectType != PredefinedType)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Is null when the underlying IFC object is not an IIfcDiscreteAccessory.
        /// </summary>
        internal new IIfcDiscreteAccessory Native => _NativeIfcObject as IIfcDiscreteAccessory;

        protected new IIfcDiscreteAccessoryType Template => base.Template as IIfcDiscreteAccessoryType;

        /// <summary>
        /// Возвращает единичный вектор, направленный вертикально вниз из точки опоры ножки.
        /// </summary>
        public Vector3d FootDirectionVector => Coordinates.GetLocalPosition().Axes.Z;

        protected override IPersistEntity CreateIfcEntity(Create factory) =>
            factory.DiscreteAccessory(ifc =>
            {
            });

    }
}
