using System.ComponentModel;
using Pelvira.Architecture.Tools;
using Pelvira.Architecture.Properties;

namespace Pelvira.Architecture
{
	/// <summary>
	/// Representation of the body numbers of the sectional model of the slab under which it is known in the BIM - the model.
	/// </summary>
	[TypeConverter(typeof(SlabCrossSectionRepresentationConverter))]
	public
	enum
	SlabCrossSectionRepresentation
	{
		/// <summary>
		/// The slab will be showed as the convex hull model.
		/// </summary>
		Full,

		/// <summary>
		/// The slab will be showed without its material layers.
		/// </summary>
		WithoutMaterialLayers,
	}
}
