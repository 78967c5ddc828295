using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.DataServices;

namespace Renlelia.McsObjectsMarking
{
    public partial class McsDbElementProvider
    {
        /// <summary>The entity that a marker or template element holds, put into the engine's container; null when it holds none.</summary>
        static public McEntity ElementToEntity(Element element)
        {
            McObject entity = ObjectContainerManager.GetObject(element);
            return entity == null ? null : entity.Cast<McEntity>();
        }
    }
}
