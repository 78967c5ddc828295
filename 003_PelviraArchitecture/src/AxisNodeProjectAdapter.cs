/*
 * Maps axis node properties to and from McAxisEntity fields. "Axis type" is handled first. Other
 * names are dispatched on the entity's current axis kind (arc, circular, linear), converting
 * points and angles with GetTfm when writing and with its inverse when reading, so a value read
 * back returns to node coordinates. Geometry names that belong to another axis kind are reported
 * as handled with no effect, which keeps them away from the base adapter. All remaining names go
 * to the base class.
 */
using Pelvira.Architecture.Tools;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Symbols;

namespace Pelvira.Architecture
{
	internal class AxisNodeProjectAdapter : StoreyObjectNodeProjectAdapter
	{
		public AxisNodeProjectAdapter(AxisNode node)
			: base(node)
		{
		}

		#region IObjectBuilder Members
		public override System.Collections.Generic.List<string> GetPropertiesArrangedForSynchronization(ArchNodeBase propertySourceNode)
		{
			var propertyNames = base.GetPropertiesArrangedForSynchronization(propertySourceNode);
			// Each call moves a name to the front, so calling them in reverse gives the order
			// "Axis type", "Axis name", "Has name 2", "Has name 3". Putting the type first matters
			// because later geometry names dispatch on TypeAxis.
			propertyNames.MoveToFirstPosition("Has name 3");
			propertyNames.MoveToFirstPosition("Has name 2");
			propertyNames.MoveToFirstPosition("Axis name");
			propertyNames.MoveToFirstPosition("Axis type");
			return propertyNames;
		}

		protected sealed override bool SetObjectProperty(McEntity entity, string propertyName, object nodeValue)
		{
			var axisEntity = entity as McAxisEntity;
			if (axisEntity != null)
			{
				if (propertyName == "Axis type")
				{
					Axis_type type;
					// Returns true even when the cast fails, so a value that cannot be converted
					// is ignored rather than passed to the base class.
					if (TryCastValue(nodeValue, out type))
						axisEntity.Axis.TypeAxis = type;
					return true;
				}

				if (SetObjectProperty(axisEntity.Axis, propertyName, nodeValue))
					return true;

				// Names valid only for other axis kinds are claimed here without any change.
				switch (propertyName)
				{
					case "Axis marker angle":
					case "Axis center":
					case "Axis start":
					case "Axis end":
					case "Axis start angle":
					case "Axis end angle":
						return true;
				}
			}
			return base.SetObjectProperty(entity, propertyName, nodeValue);
		}

		protected sealed override bool GetObjectProperty(McEntity entity, string propertyName, out object objectValue)
		{
			objectValue = null;
			var axisEnity = entity as McAxisEntity;
			if (axisEnity != null)
			{
				if (propertyName == "Axis type")
				{
					objectValue = axisEnity.Axis.TypeAxis;
					return true;
				}

				if (GetObjectProperty(axisEnity.Axis, propertyName, out objectValue))
					return true;

				switch (propertyName)
				{
					case "Axis marker angle":
					case "Axis center":
					case "Axis start":
					case "Axis end":
					case "Axis start angle":
					case "Axis end angle":
						return true;
				}
			}
			return base.GetObjectProperty(entity, propertyName, out objectValue);
		}

		#endregion IObjectBuilder Members
		#region Axis
		private bool SetObjectProperty(McBasicAxis basicAxis, string propertyName, object nodeValue)
		{
			// Axis types outside the three cases report every name as handled.
			switch (basicAxis.TypeAxis)
			{
				case Axis_type.Axis_type_Arc:
					return SetObjectProperty((McBasicAxis.McAxisSpecificArc)basicAxis, propertyName, nodeValue);
				case Axis_type.Axis_type_Circular:
					return SetObjectProperty((McBasicAxis.McAxisSpecificСirc)basicAxis, propertyName, nodeValue);
				case Axis_type.Axis_type_Linear:
					return SetObjectProperty((McBasicAxis.McAxisSpecificLinear)basicAxis, propertyName, nodeValue);
			}
			return true;
		}

		private bool GetObjectProperty(McBasicAxis basicAxis, string propertyName, out object objectValue)
		{
			objectValue = null;
			switch (basicAxis.TypeAxis)
			{
				case Axis_type.Axis_type_Arc:
					return GetObjectProperty((McBasicAxis.McAxisSpecificArc)basicAxis, propertyName, out objectValue);
				case Axis_type.Axis_type_Circular:
					return GetObjectProperty((McBasicAxis.McAxisSpecificСirc)basicAxis, propertyName, out objectValue);
				case Axis_type.Axis_type_Linear:
					return GetObjectProperty((McBasicAxis.McAxisSpecificLinear)basicAxis, propertyName, out objectValue);
			}
			return true;
		}

		private bool SetObjectProperty(McBasicAxis.McAxisSpecificСirc circAxis, string propertyName, object nodeValue)
		{
			switch (propertyName)
			{
				case "Axis marker angle":
					// A value that is not a double is ignored, yet the name still counts as
					// handled.
					if (nodeValue is double)
					{
						var markerAngle = (double)nodeValue;
						circAxis.Markers.MarkerAngle = ArchitectAdapter.TransformRadianAngle(markerAngle, GetTfm());
					}
					return true;
				case "Axis center":
					if (nodeValue is Point3d)
					{
						var nodeCenter = (Point3d)nodeValue;
						circAxis.Center = nodeCenter.TransformBy(GetTfm());
					}
					return true;
			}
			return false;
		}
		private bool GetObjectProperty(McBasicAxis.McAxisSpecificСirc circAxis, string propertyName, out object objectValue)
		{
			objectValue = null;
			switch (propertyName)
			{
				case "Axis marker angle":
					// The inverse transform undoes the transform used on write, so setting and
					// then reading an angle gives back the node value.
					objectValue = ArchitectAdapter.TransformRadianAngle(circAxis.Markers.MarkerAngle, GetTfm().Inverse());
					return true;
				case "Axis center":
					{
						Point3d center = circAxis.Center;
						objectValue = center.TransformBy(GetTfm().Inverse());
						return true;
					}
			}
			return false;
		}

		private bool SetObjectProperty(McBasicAxis.McAxisSpecificArc arcAxis, string propertyName, object nodeValue)
		{
			switch (propertyName)
			{
				case "Axis center":
					if (nodeValue is Point3d)
					{
						var nodeCenter = (Point3d)nodeValue;
						arcAxis.Center = nodeCenter.TransformBy(GetTfm());
					}
					return true;
				case "Axis start angle":
					if (nodeValue is double)
						arcAxis.StartAngle = ArchitectAdapter.TransformRadianAngle((double)nodeValue, GetTfm());
					return true;
				case "Axis end angle":
					if (nodeValue is double)
						arcAxis.EndAngle = ArchitectAdapter.TransformRadianAngle((double)nodeValue, GetTfm());
					return true;
			}
			return false;
		}
		private bool GetObjectProperty(McBasicAxis.McAxisSpecificArc arcAxis, string propertyName, out object objectValue)
		{
			objectValue = null;
			switch (propertyName)
			{
				case "Axis center":
					Point3d center = arcAxis.Center;
					objectValue = center.TransformBy(GetTfm().Inverse());
					return true;
				case "Axis start angle":
					objectValue = ArchitectAdapter.TransformRadianAngle(arcAxis.StartAngle, GetTfm().Inverse());
					return true;
				case "Axis end angle":
					objectValue = ArchitectAdapter.TransformRadianAngle(arcAxis.EndAngle, GetTfm().Inverse());
					return true;
			}
			return false;
		}

		private bool SetObjectProperty(McBasicAxis.McAxisSpecificLinear linearAxis, string propertyName, object nodeValue)
		{
			switch (propertyName)
			{
				// "Axis radius" is accepted on linear axes with no effect; the getter returns true
				// with a null value.
				case "Axis radius":
					return true;
				case "Axis start":
					if (nodeValue is Point3d)
					{
						var nodeStart = (Point3d)nodeValue;
						linearAxis.StartPoint = nodeStart.TransformBy(GetTfm());
					}
					return true;
				case "Axis end":
					if (nodeValue is Point3d)
					{
						var nodeEnd = (Point3d)nodeValue;
						linearAxis.EndPoint = nodeEnd.TransformBy(GetTfm());
					}
					return true;
			}
			return false;
		}
		private bool GetObjectProperty(McBasicAxis.McAxisSpecificLinear linearAxis, string propertyName, out object objectValue)
		{
			objectValue = null;
			switch (propertyName)
			{
				case "Axis radius":
					return true;
				case "Axis start":
					Point3d start = linearAxis.StartPoint;
					objectValue = start.TransformBy(GetTfm().Inverse());
					return true;
				case "Axis end":
					Point3d end = linearAxis.EndPoint;
					objectValue = end.TransformBy(GetTfm().Inverse());
					return true;
			}
			return false;
		}

		#endregion Axis
	}
}
