/*
 * Contract for a KM object tied to a project node, exposing its meta object and mass, deletion,
 * and a factory for another node.
 */
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Projects;

namespace McKM
{
    public interface IKmGenericObj
    {
        IKmGenericObj CreateNewKmObject(McPrjNode prjNode);
        IKmGenericMetaObj MetaObj { get; }
        bool Delete();
        McPrjNode PrjNode { get; }
        double Mass { get; }
    }
}
