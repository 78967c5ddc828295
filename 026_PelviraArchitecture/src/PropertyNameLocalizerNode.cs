/*
 * Keeps display names as string properties keyed by property name. A name with nothing stored
 * reads back as itself: for example, "width" returns "width".
 */
using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture
{
	internal class PropertyNameLocalizerNode : ArchNodeBase, IPropertyNameLocalizer
	{
		public PropertyNameLocalizerNode(INodeStorage nodeStorage)
			: base(nodeStorage)
		{
		}

		public PropertyNameLocalizerNode(SolutionNode parent)
			: base(parent)
		{
		}

		public void SetPropertyDisplayName(string propertyName, string displayName)
		{
			// A null display name is stored as an empty string, which then reads back as empty
			// rather than as the name.
			SetProperty(propertyName, displayName);
		}

		public string GetPropertyDisplayName(string propertyName)
		{
			return GetProperty(propertyName, propertyName);
		}
	}
}
