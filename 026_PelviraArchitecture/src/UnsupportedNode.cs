using Pelvira.Architecture;
using Pelvira.Architecture.Ifc;

using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture
{
	/// <summary>
	/// A node type with no members of its own, built only from storage.
	/// </summary>
	internal class UnsupportedNode : ArchNodeBase
    {
        public UnsupportedNode(INodeStorage nodeStorage) : base(nodeStorage)
        {
        }
    }
}
