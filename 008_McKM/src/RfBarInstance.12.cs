using Pelvira.CustomObjectBase;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Runtime;


namespace McKM
{
    /// <summary>
    /// Арматурный стержень.
    /// </summary>
    [CustomEntity("{002F954E-2040-4161-A272-C04F02FF9D51}", "RfBarInstance", "McKM.Resources.Strings.resources/RfBarClsName")]
    public partial class RfBarInstance : McOverlappedBase, IMcDynamicProperties, IRfGenericObjInst, IRfDependedObjectsUpdater
    {
    }
}
