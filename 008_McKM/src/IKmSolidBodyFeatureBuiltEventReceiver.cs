/*
 * Contract for a receiver notified with the arguments of a built solid body feature.
 */
using Pelvira.AplicationServices;

namespace McKM
{
    public interface IKmSolidBodyFeatureBuiltEventReceiver
    {
        void OnSolidBodyFeatureIsBuilt(SolidBodyFeatureIsBuiltArgs args);
    }
}
