using Pelvira;
using Pelvira.DatabaseServices;

namespace McKM.UI.Joint3DEditor
{
    /// <summary>
    /// Names a parametric joint component after how its angle profile is attached to another object
    /// and refreshes its property rows from the element instance.
    /// </summary>
    internal class ParametricComponentViewModel : ObjectComponentViewModel
    {
        public ParametricComponentViewModel(IKmJoint3dComponent parametricComponent)
          : base(parametricComponent)
        {
        }

        protected override void UpdateStateOverride()
        {
            var elementInstance = ObjectId.GetObjectOfType<KmElementInstance>();
            if (elementInstance == null)
                return;

            var attachment = elementInstance.AttachmentToObject;
            var name = Resources.ComponentName_Unknown;
            // Only an angle profile with an attachment gets a specific name; anything else,
            // including an unlisted attachment type, stays "unknown".
            if (attachment != null && elementInstance.ObjectType == "Profile" && elementInstance.ObjectSubtype == "Angle")
            {
                switch (attachment.AttachmentType)
                {
                    case KmAttachmentToObjectType.ObjectEnd:
                        name = Resources.ComponentName_EndAngle;
                        break;
                    case KmAttachmentToObjectType.ObjectSide:
                        name = Resources.ComponentName_SideAngle;
                        break;
                      // An attachment at the intersection of axes is named the same as a side
                      // attachment.
                      case KmAttachmentToObjectType.AxesIntersection:
                        name = Resources.ComponentName_SideAngle;
                        break;
                }
            }
            Name = name;

            var properties = elementInstance.GetProperties(out var isMirrored);
            // The mirrored flag is not used here; every property is refreshed with false as the
            // second argument.
            foreach(var p in properties)
                UpdateProperty(p, false);
        }
    }
}
