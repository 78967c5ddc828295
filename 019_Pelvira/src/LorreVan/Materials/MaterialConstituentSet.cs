/*
 * Wraps an IFC material constituent set. Its name reads as null when the underlying name is unset,
 * and assigning a name has no effect.
 */
using Xbim.Ifc4.Interfaces;

namespace LorreVan.Materials
{
	class MaterialConstituentSet : MaterialCollection
	{
		internal MaterialConstituentSet(Model model, IIfcMaterialConstituentSet ifc)
			: base(model, ifc)
		{ }

		internal IIfcMaterialConstituentSet Native { get { return _NativeIfcObject as IIfcMaterialConstituentSet; } }

		public override string Name
		{
			get
			{
				var name = Native.Name;
				if (!name.HasValue)
					return null;
				return name.Value;
			}
			set
			{ }
		}
	}
}
