/*
 * Project-level architecture node that exposes model properties through
 * IModelObjectWithProperties. Its Erase override only delegates to the base erase and adds no
 * cleanup of its own.
 */
using Pelvira.Architecture.HostProjectStore;
using Pelvira.Architecture.Persistance;
using Pelvira.Bim;
using Pelvira.DataTypes;
using Pelvira.Runtime;

namespace Pelvira.Architecture
{
    internal class IfcProjectStoreNode : ProjectArchNodeBase, IModelObjectWithProperties
    {
        public IfcProjectStoreNode(INodeStorage nodeStorage) : base(nodeStorage)
        {
        }

        public IfcProjectStoreNode(ArchNodeBase node) : base(node)
        {
        }

        #region IErasableEntity
        public override void Erase()
        {
            base.Erase();
        }
        #endregion
    }
}
