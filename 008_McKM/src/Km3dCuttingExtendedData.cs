/*
 * Bundles one cutting tool with two lists of display geometry: the cut-off fragment and the tool's
 * service shapes. A null list passed in is replaced by an empty one the first time it is read.
 * AllGraphics builds a new list, fragment first and service second, so adding to that result
 * leaves the stored lists unchanged.
 */
using Pelvira.Geometry;
using System.Collections.Generic;

namespace McKM
{
	public sealed class Km3dCuttingExtendedData
	{
		Km3dCuttingTool _cuttingTool = null;

		List<EntityGeometry> _cuttedFragmentGraphics = null;
		List<EntityGeometry> _serviceGeometryGraphics = null;

		public Km3dCuttingExtendedData(Km3dCuttingTool cuttingTool, List<EntityGeometry> cuttedFragmentGraphics,
			List<EntityGeometry> serviceGeometryGraphics)
		{
			_cuttingTool = cuttingTool;
			_cuttedFragmentGraphics = cuttedFragmentGraphics;
			_serviceGeometryGraphics = serviceGeometryGraphics;
		}

		public Km3dCuttingTool CuttingTool => _cuttingTool;

		public List<EntityGeometry> CuttedFragmentGraphics => _cuttedFragmentGraphics ?? (_cuttedFragmentGraphics = new List<EntityGeometry>());

		public List<EntityGeometry> ServiceGeometryGraphics => _serviceGeometryGraphics ?? (_serviceGeometryGraphics = new List<EntityGeometry>());

		public List<EntityGeometry> AllGraphics
		{
			get
			{
				List<EntityGeometry> result = new List<EntityGeometry>();
				result.AddRange(CuttedFragmentGraphics);
				result.AddRange(ServiceGeometryGraphics);
				return result;
			}
		}
	}
}
