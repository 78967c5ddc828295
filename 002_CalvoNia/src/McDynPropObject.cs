using System;

using Pelvira.Constants.ObjectOverlays;
using Pelvira.CustomObjectBase;

namespace CalvoNia
{
    /// <summary>
    /// The dynamic-property object of the first version: the base of the obsolete ports, traces
    /// and equipment (McConnectorObj, McTraceObj, McEquipmentObj), kept to read old drawings and
    /// turned into the object of the current version (McDynPropObject2) as they are read.
    /// </summary>
    [Serializable]
    public class McDynPropObject : McOverlappedBase
    {
        public McDynPropObject(OverlayModeEnum mode)
            : base(mode)
        {
        }

        /// <summary>
        /// Gives the object of the current version what this base holds (its order among
        /// overlapping objects); false without an object.
        /// </summary>
        protected bool ConvertToDynPropObject2(McDynPropObject2 target)
        {
            if (target == null)
                return false;
            target.ZOrder = ZOrder;
            return true;
        }
    }
}
