// Stand-in for Xbim.Ifc4.Interfaces.Create (not served): makes an entity of the model's own schema
// (IFC4 or IFC2x3) through the IFC4 interface of its name.
using System;
using Xbim.Common;

namespace Xbim.Ifc4.Interfaces
{
	public class Create
	{
		readonly IModel _model;

		public Create(IModel model) { _model = model; }

		T New<T>(Action<T> init) where T : IPersistEntity
		{
			var type = _model.Metadata.ExpressType(typeof(T).Name.Substring(1))
				?? throw new Xbim.Common.Exceptions.XbimException(typeof(T).Name.Substring(1) + " is not in the schema of the model");
			var entity = (T)_model.Instances.New(type.Type);
			init?.Invoke(entity);
			return entity;
		}
		public IIfcApplication Application(Action<IIfcApplication> init = null) => New(init);
		public IIfcArbitraryClosedProfileDef ArbitraryClosedProfileDef(Action<IIfcArbitraryClosedProfileDef> init = null) => New(init);
		public IIfcArbitraryProfileDefWithVoids ArbitraryProfileDefWithVoids(Action<IIfcArbitraryProfileDefWithVoids> init = null) => New(init);
		public IIfcAxis2Placement2D Axis2Placement2D(Action<IIfcAxis2Placement2D> init = null) => New(init);
		public IIfcAxis2Placement3D Axis2Placement3D(Action<IIfcAxis2Placement3D> init = null) => New(init);
		public IIfcBuilding Building(Action<IIfcBuilding> init = null) => New(init);
		public IIfcBuildingStorey BuildingStorey(Action<IIfcBuildingStorey> init = null) => New(init);
		public IIfcCableSegmentType CableSegmentType(Action<IIfcCableSegmentType> init = null) => New(init);
		public IIfcCartesianPoint CartesianPoint(Action<IIfcCartesianPoint> init = null) => New(init);
		public IIfcCartesianTransformationOperator3D CartesianTransformationOperator3D(Action<IIfcCartesianTransformationOperator3D> init = null) => New(init);
		public IIfcCircleProfileDef CircleProfileDef(Action<IIfcCircleProfileDef> init = null) => New(init);
		public IIfcClosedShell ClosedShell(Action<IIfcClosedShell> init = null) => New(init);
		public IIfcColourRgb ColourRgb(Action<IIfcColourRgb> init = null) => New(init);
		public IIfcColumn Column(Action<IIfcColumn> init = null) => New(init);
		public IIfcColumnType ColumnType(Action<IIfcColumnType> init = null) => New(init);
		public IIfcConnectionCurveGeometry ConnectionCurveGeometry(Action<IIfcConnectionCurveGeometry> init = null) => New(init);
		public IIfcContextDependentUnit ContextDependentUnit(Action<IIfcContextDependentUnit> init = null) => New(init);
		public IIfcConversionBasedUnit ConversionBasedUnit(Action<IIfcConversionBasedUnit> init = null) => New(init);
		public IIfcCovering Covering(Action<IIfcCovering> init = null) => New(init);
		public IIfcCoveringType CoveringType(Action<IIfcCoveringType> init = null) => New(init);
		public IIfcCurtainWall CurtainWall(Action<IIfcCurtainWall> init = null) => New(init);
		public IIfcCurveBoundedPlane CurveBoundedPlane(Action<IIfcCurveBoundedPlane> init = null) => New(init);
		public IIfcDimensionalExponents DimensionalExponents(Action<IIfcDimensionalExponents> init = null) => New(init);
		public IIfcDirection Direction(Action<IIfcDirection> init = null) => New(init);
		public IIfcDiscreteAccessory DiscreteAccessory(Action<IIfcDiscreteAccessory> init = null) => New(init);
		public IIfcDistributionFlowElement DistributionFlowElement(Action<IIfcDistributionFlowElement> init = null) => New(init);
		public IIfcDistributionPort DistributionPort(Action<IIfcDistributionPort> init = null) => New(init);
		public IIfcDoor Door(Action<IIfcDoor> init = null) => New(init);
		public IIfcDoorPanelProperties DoorPanelProperties(Action<IIfcDoorPanelProperties> init = null) => New(init);
		public IIfcDoorStyle DoorStyle(Action<IIfcDoorStyle> init = null) => New(init);
		public IIfcDuctSegmentType DuctSegmentType(Action<IIfcDuctSegmentType> init = null) => New(init);
		public IIfcElectricApplianceType ElectricApplianceType(Action<IIfcElectricApplianceType> init = null) => New(init);
		public IIfcElectricMotorType ElectricMotorType(Action<IIfcElectricMotorType> init = null) => New(init);
		public IIfcElementQuantity ElementQuantity(Action<IIfcElementQuantity> init = null) => New(init);
		public IIfcEnergyConversionDevice EnergyConversionDevice(Action<IIfcEnergyConversionDevice> init = null) => New(init);
		public IIfcExtrudedAreaSolid ExtrudedAreaSolid(Action<IIfcExtrudedAreaSolid> init = null) => New(init);
		public IIfcFace Face(Action<IIfcFace> init = null) => New(init);
		public IIfcFaceOuterBound FaceOuterBound(Action<IIfcFaceOuterBound> init = null) => New(init);
		public IIfcFacetedBrep FacetedBrep(Action<IIfcFacetedBrep> init = null) => New(init);
		public IIfcFlowFitting FlowFitting(Action<IIfcFlowFitting> init = null) => New(init);
		public IIfcFlowSegment FlowSegment(Action<IIfcFlowSegment> init = null) => New(init);
		public IIfcFlowTerminal FlowTerminal(Action<IIfcFlowTerminal> init = null) => New(init);
		public IIfcGeometricRepresentationContext GeometricRepresentationContext(Action<IIfcGeometricRepresentationContext> init = null) => New(init);
		public IIfcGrid Grid(Action<IIfcGrid> init = null) => New(init);
		public IIfcGridAxis GridAxis(Action<IIfcGridAxis> init = null) => New(init);
		public IIfcLampType LampType(Action<IIfcLampType> init = null) => New(init);
		public IIfcLightFixtureType LightFixtureType(Action<IIfcLightFixtureType> init = null) => New(init);
		public IIfcLocalPlacement LocalPlacement(Action<IIfcLocalPlacement> init = null) => New(init);
		public IIfcMappedItem MappedItem(Action<IIfcMappedItem> init = null) => New(init);
		public IIfcMaterial Material(Action<IIfcMaterial> init = null) => New(init);
		public IIfcMaterialDefinitionRepresentation MaterialDefinitionRepresentation(Action<IIfcMaterialDefinitionRepresentation> init = null) => New(init);
		public IIfcMaterialLayer MaterialLayer(Action<IIfcMaterialLayer> init = null) => New(init);
		public IIfcMaterialLayerSet MaterialLayerSet(Action<IIfcMaterialLayerSet> init = null) => New(init);
		public IIfcMaterialLayerSetUsage MaterialLayerSetUsage(Action<IIfcMaterialLayerSetUsage> init = null) => New(init);
		public IIfcMaterialList MaterialList(Action<IIfcMaterialList> init = null) => New(init);
		public IIfcMeasureWithUnit MeasureWithUnit(Action<IIfcMeasureWithUnit> init = null) => New(init);
		public IIfcMonetaryUnit MonetaryUnit(Action<IIfcMonetaryUnit> init = null) => New(init);
		public IIfcOpeningElement OpeningElement(Action<IIfcOpeningElement> init = null) => New(init);
		public IIfcOrganization Organization(Action<IIfcOrganization> init = null) => New(init);
		public IIfcOutletType OutletType(Action<IIfcOutletType> init = null) => New(init);
		public IIfcOwnerHistory OwnerHistory(Action<IIfcOwnerHistory> init = null) => New(init);
		public IIfcPerson Person(Action<IIfcPerson> init = null) => New(init);
		public IIfcPersonAndOrganization PersonAndOrganization(Action<IIfcPersonAndOrganization> init = null) => New(init);
		public IIfcPipeSegmentType PipeSegmentType(Action<IIfcPipeSegmentType> init = null) => New(init);
		public IIfcPlane Plane(Action<IIfcPlane> init = null) => New(init);
		public IIfcPolyLoop PolyLoop(Action<IIfcPolyLoop> init = null) => New(init);
		public IIfcPolyline Polyline(Action<IIfcPolyline> init = null) => New(init);
		public IIfcPostalAddress PostalAddress(Action<IIfcPostalAddress> init = null) => New(init);
		public IIfcPresentationStyleAssignment PresentationStyleAssignment(Action<IIfcPresentationStyleAssignment> init = null) => New(init);
		public IIfcProductDefinitionShape ProductDefinitionShape(Action<IIfcProductDefinitionShape> init = null) => New(init);
		public IIfcProject Project(Action<IIfcProject> init = null) => New(init);
		public IIfcProjectionElement ProjectionElement(Action<IIfcProjectionElement> init = null) => New(init);
		public IIfcPropertySet PropertySet(Action<IIfcPropertySet> init = null) => New(init);
		public IIfcPropertySingleValue PropertySingleValue(Action<IIfcPropertySingleValue> init = null) => New(init);
		public IIfcPropertyTableValue PropertyTableValue(Action<IIfcPropertyTableValue> init = null) => New(init);
		public IIfcProtectiveDeviceType ProtectiveDeviceType(Action<IIfcProtectiveDeviceType> init = null) => New(init);
		public IIfcQuantityArea QuantityArea(Action<IIfcQuantityArea> init = null) => New(init);
		public IIfcQuantityCount QuantityCount(Action<IIfcQuantityCount> init = null) => New(init);
		public IIfcQuantityLength QuantityLength(Action<IIfcQuantityLength> init = null) => New(init);
		public IIfcQuantityTime QuantityTime(Action<IIfcQuantityTime> init = null) => New(init);
		public IIfcQuantityVolume QuantityVolume(Action<IIfcQuantityVolume> init = null) => New(init);
		public IIfcQuantityWeight QuantityWeight(Action<IIfcQuantityWeight> init = null) => New(init);
		public IIfcRectangleProfileDef RectangleProfileDef(Action<IIfcRectangleProfileDef> init = null) => New(init);
		public IIfcRelAggregates RelAggregates(Action<IIfcRelAggregates> init = null) => New(init);
		public IIfcRelAssignsToProduct RelAssignsToProduct(Action<IIfcRelAssignsToProduct> init = null) => New(init);
		public IIfcRelAssociatesMaterial RelAssociatesMaterial(Action<IIfcRelAssociatesMaterial> init = null) => New(init);
		public IIfcRelConnectsPortToElement RelConnectsPortToElement(Action<IIfcRelConnectsPortToElement> init = null) => New(init);
		public IIfcRelConnectsPorts RelConnectsPorts(Action<IIfcRelConnectsPorts> init = null) => New(init);
		public IIfcRelContainedInSpatialStructure RelContainedInSpatialStructure(Action<IIfcRelContainedInSpatialStructure> init = null) => New(init);
		public IIfcRelDefinesByProperties RelDefinesByProperties(Action<IIfcRelDefinesByProperties> init = null) => New(init);
		public IIfcRelDefinesByType RelDefinesByType(Action<IIfcRelDefinesByType> init = null) => New(init);
		public IIfcRelFillsElement RelFillsElement(Action<IIfcRelFillsElement> init = null) => New(init);
		public IIfcRelNests RelNests(Action<IIfcRelNests> init = null) => New(init);
		public IIfcRelProjectsElement RelProjectsElement(Action<IIfcRelProjectsElement> init = null) => New(init);
		public IIfcRelSpaceBoundary RelSpaceBoundary(Action<IIfcRelSpaceBoundary> init = null) => New(init);
		public IIfcRelVoidsElement RelVoidsElement(Action<IIfcRelVoidsElement> init = null) => New(init);
		public IIfcRepresentationMap RepresentationMap(Action<IIfcRepresentationMap> init = null) => New(init);
		public IIfcRoof Roof(Action<IIfcRoof> init = null) => New(init);
		public IIfcSIUnit SIUnit(Action<IIfcSIUnit> init = null) => New(init);
		public IIfcShapeRepresentation ShapeRepresentation(Action<IIfcShapeRepresentation> init = null) => New(init);
		public IIfcSite Site(Action<IIfcSite> init = null) => New(init);
		public IIfcSlab Slab(Action<IIfcSlab> init = null) => New(init);
		public IIfcSlabType SlabType(Action<IIfcSlabType> init = null) => New(init);
		public IIfcSpace Space(Action<IIfcSpace> init = null) => New(init);
		public IIfcStair Stair(Action<IIfcStair> init = null) => New(init);
		public IIfcStairFlight StairFlight(Action<IIfcStairFlight> init = null) => New(init);
		public IIfcStyledItem StyledItem(Action<IIfcStyledItem> init = null) => New(init);
		public IIfcStyledRepresentation StyledRepresentation(Action<IIfcStyledRepresentation> init = null) => New(init);
		public IIfcSurfaceStyle SurfaceStyle(Action<IIfcSurfaceStyle> init = null) => New(init);
		public IIfcSurfaceStyleShading SurfaceStyleShading(Action<IIfcSurfaceStyleShading> init = null) => New(init);
		public IIfcTask Task(Action<IIfcTask> init = null) => New(init);
		public IIfcTransformerType TransformerType(Action<IIfcTransformerType> init = null) => New(init);
		public IIfcUnitAssignment UnitAssignment(Action<IIfcUnitAssignment> init = null) => New(init);
		public IIfcVirtualElement VirtualElement(Action<IIfcVirtualElement> init = null) => New(init);
		public IIfcWall Wall(Action<IIfcWall> init = null) => New(init);
		public IIfcWallStandardCase WallStandardCase(Action<IIfcWallStandardCase> init = null) => New(init);
		public IIfcWallType WallType(Action<IIfcWallType> init = null) => New(init);
		public IIfcWindow Window(Action<IIfcWindow> init = null) => New(init);
		public IIfcWindowPanelProperties WindowPanelProperties(Action<IIfcWindowPanelProperties> init = null) => New(init);
		public IIfcWindowStyle WindowStyle(Action<IIfcWindowStyle> init = null) => New(init);
	}
}
