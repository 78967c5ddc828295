/*
 * Refreshes a joint component's display from the parametric object behind its ObjectId. The name
 * is picked from the object's type, subtype and attachment, and one property item is made for each
 * object property. Both are set through the inherited Name and PropertyItemsSource members when
 * UpdateStateOverride runs.
 */
using System.Collections.Generic;
using Pelvira;
using Pelvira.DatabaseServices;

namespace McKM.UI.Joint3DEditor
{
    /// <summary>
    /// Names a parametric joint component after how its angle profile is attached to another object
    /// and lists the parametric object's properties.
    /// </summary>
    internal class ParametricComponentViewModel : ObjectComponentViewModel
    {
        public ParametricComponentViewModel(IKmJoint3dComponent parametricComponent)
          : base(parametricComponent)
        {
        }

        protected override void UpdateStateOverride()
        {
            var elementInstance = ObjectId.GetObjectOfType<KmParametricObject>();
            // Without a parametric object, the previous name and properties stay as they were.
            if (elementInstance == null)
                return;

            var attachment = elementInstance.HasKmObjectAttachment ? elementInstance.KmObjectAttachment : null;
            var name = Resources.ComponentName_Unknown;
            // Only an attached angle profile gets a specific name; anything else, and attachment
            // types not listed, keep the Unknown name.
            if (attachment != null && elementInstance.ObjectType == "Profile" && elementInstance.ObjectSubtype == "Angle")
            {
                switch (attachment.AttachmentType)
                {
                    case KmObjectAttachmentType.ObjectEnd:
                        name = Resources.ComponentName_EndAngle;
                        break;
                    case KmObjectAttachmentType.ObjectSide:
                        name = Resources.ComponentName_SideAngle;
                        break;
                      // Axes-intersection attachments share the side-angle name.
                      case KmObjectAttachmentType.AxesIntersection:
                        name = Resources.ComponentName_SideAngle;
                        break;
                }
            }
            Name = name;

            var propsViewModels = new List<Joint3DPropertyItemViewModel>();
            // The out value of GetProperties is discarded, and the whole item list is rebuilt and
            // replaces the source on each update.
            foreach (var p in elementInstance.GetProperties(out _))
            {
                var propViewModel = new Joint3DPropertyItemViewModel();
                propViewModel.InitFrom(p);
                propsViewModels.Add(propViewModel);
            }
            PropertyItemsSource.Source = propsViewModels;
        }
    }
}
