using System;
using System.Collections.Generic;
using Pelvira.Geometry;
using Xbim.Ifc4.Interfaces;

namespace LorreVan
{
	/// <summary>
	/// Compares materials by name, and layer set usages by offset, direction, sense and layer set
	/// label.
	/// </summary>
	public class MaterialComparer : IEqualityComparer<Material>, IEqualityComparer<MaterialLayerSetUsage>
	{
		public bool Equals(Material x, Material y)
		{
			if (x == y)
				return true;
			if (x == null || y == null)
				return false;
			// Names are compared by ordinal equality, so names that differ only in case count as
			// different materials.
			return x.Name == y.Name;
		}

		public int GetHashCode(Material obj)
		{
			if (obj == null)
				return 0;
			return obj.Name?.GetHashCode() ?? 0;
		}

		public bool Equals(MaterialLayerSetUsage x, MaterialLayerSetUsage y)
		{
			if (x == y)
				return true;
			if (x == null || y == null)
				return false;

			// Смещение слоёв в наборе зависит от сечения набора, которое можно узнать только на уровне конструктива. 
			// Следовательно, мы считаем два набора одинаковыми, если для них совпадает смещение и количество слоёв в наборе. 
			if (x.OffsetFromBaseline != y.OffsetFromBaseline)
				return false;

			// Совпадать должны крайние слои. 
			if (x.DirectionSense != y.DirectionSense)
				return false;
			if (x.LayerSetDirection != y.LayerSetDirection)
				return false;

			// Сечения могут быть зеркальные, поэтому рассматриваем знак.
			if (Math.Abs(x.Native.ForLayerSet.EntityLabel) != Math.Abs(y.Native.ForLayerSet.EntityLabel))
				return false;

			return true;
		}

		public int GetHashCode(MaterialLayerSetUsage obj)
		{
			if (obj == null)
				return 0;

			// The hash depends only on offset, axis and sense, which Equals also requires to
			// match, so equal usages hash alike.
			Vector3d vec = new Vector3d();
			switch (obj.LayerSetDirection)
			{
				case IfcLayerSetDirectionEnum.AXIS1:
					vec = new Vector3d(obj.OffsetFromBaseline, 0, 0);
					break;
				case IfcLayerSetDirectionEnum.AXIS2:
					vec = new Vector3d(0, obj.OffsetFromBaseline, 0);
					break;
				case IfcLayerSetDirectionEnum.AXIS3:
					vec = new Vector3d(0, 0, obj.OffsetFromBaseline);
					break;
			}

			// Sense flips the vector's sign, so the same offset with opposite sense usually hashes
			// differently.
			if (obj.DirectionSense == IfcDirectionSenseEnum.NEGATIVE)
				vec = vec.Negate();

			return vec.GetHashCode();
		}
	}
}
