/*
 * Extends the storey-object adapter for IFC entities by handling the "tfm" property itself. On
 * write, the node's matrix is combined with the owner's transform from GetTfm. On read, the
 * inverse of that transform is applied, so a value written and then read comes back as the same
 * matrix. All other properties, and entities that are not IMcIfcEntity, go to the base class.
 */
using System.Collections.Generic;

using Pelvira.Architecture.Ifc;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;

namespace Pelvira.Architecture
{
	class IfcEntityNodeProjectAdapter : StoreyObjectNodeProjectAdapter
	{
		public IfcEntityNodeProjectAdapter(IfcEntityNode node)
			: base(node)
		{
		}

		protected override bool SetObjectProperty(McEntity entity, string propertyName, object nodeValue)
		{
			var ifcEntity = entity as IMcIfcEntity;
			if (ifcEntity != null)
			{
				switch (propertyName)
				{
					case "tfm":
						// Returning true even when the value is not a List<double> stops the base
						// class from handling "tfm", so the entity's matrix is left unchanged.
						if (nodeValue is List<double>)
						{
							var tfm = new Matrix3d(((List<double>)nodeValue).ToArray());
							ifcEntity.TransformationMatrix = tfm.PreMultiplyBy(GetTfm());
						}
						return true;
				}
			}

			return base.SetObjectProperty(entity, propertyName, nodeValue);
		}

		protected override bool GetObjectProperty(McEntity entity, string propertyName, out object objectValue)
		{
			objectValue = null;

			var ifcEntity = entity as IMcIfcEntity;
			if (ifcEntity != null)
			{
				switch (propertyName)
				{
					case "tfm":
						var tfm = ifcEntity.TransformationMatrix.PreMultiplyBy(GetTfm().Inverse());
						objectValue = tfm.ToArray();
						return true;
				}
			}

			return base.GetObjectProperty(entity, propertyName, out objectValue);
		}
	}
}
