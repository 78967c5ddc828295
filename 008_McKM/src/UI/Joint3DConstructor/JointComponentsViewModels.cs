using Pelvira;
using Pelvira.Wpf.ViewModels;
using Pelvira.Wpf.ViewModels.Commands;
using System.Linq;

namespace McKM.UI.Joint3DConstructor
{
    /// <summary> Represents a parametric element of a 3D joint (coded profile, slot, etc.) </summary>
    public class ParametricComponentViewModel : JointComponentViewModel
    {
        private McObjectId _parametricObjectId = McObjectId.Null;

        /// <summary> The constructor. </summary>
        /// <param name="parametricObjectId"> Identifier of a parametric object. </param>
        private ParametricComponentViewModel(McObjectId parametricObjectId)
        {
            this._parametricObjectId = parametricObjectId;
        }

        /// <summary> Gets the id of the parametric component. </summary>
        public McObjectId ParametricObjectId
        {
            get
            {
                return this._parametricObjectId;
            }
        }

        /// <summary> Creates a new instance of the view model for the given parametric 3D joint component. </summary>
        /// <param name="parametricComponent"> Parametric 3D joint component. </param>
        /// <returns> The view model. </returns>
        public static ParametricComponentViewModel Create(KmJoint3dComponent parametricComponent)
        {
            // A null component yields null instead of a view model.
            if (parametricComponent == null)
                return null;

            return new ParametricComponentViewModel(parametricComponent.ObjectId);
        }

        /// <summary>
        /// Update the state of the component.
        /// </summary>
        protected override void UpdateStateOverride()
        {
            KmParametricObject parametricObject = this.ParametricObjectId.GetObjectOfType<KmParametricObject>();
            // If the object no longer resolves, the previous ComponentName is kept unchanged.
            if (parametricObject == null)
                return;

            string componentName = Resources.ComponentName_Unknown;
            // Only angle profiles get a specific name; any other parametric object keeps the
            // unknown name.
            if (parametricObject.ObjectType == "Profile" && parametricObject.ObjectSubtype == "Angle")
            {
                // Attachment types other than end or side also leave the name as unknown.
                switch (parametricObject.KmObjectAttachment.AttachmentType)
                {
                    case KmObjectAttachmentType.ObjectEnd:
                        componentName = Resources.ComponentName_EndAngle;
                        break;
                    case KmObjectAttachmentType.ObjectSide:
                        componentName = Resources.ComponentName_SideAngle;
                        break;
                }
            }

            // Name
            this.ComponentName = componentName;
        }
    }

    /// <summary>Represents a plate element of a 3D joint.</summary>
    public class PlateComponentViewModel : JointComponentViewModel
    {
        private McObjectId _plateId = McObjectId.Null;

        /// <summary>
        /// The constructor.
        /// </summary>
        /// <param name="plateId">The identifier of the plate.</param>
        private PlateComponentViewModel(McObjectId plateId)
        {
            this._plateId = plateId;
        }

        /// <summary>
        /// The identifier of the plate.
        /// </summary>
        public McObjectId PlateId
        {
            get
            {
                return this._plateId;
            }
        }

        /// <summary>
        /// Creates a new instance of the view model for the specified plate element of the 3D joint.
        /// </summary>
        /// <param name="plateComponent">The plate element of the 3D joint.</param>
        /// <returns>The created view model.</returns>
        public static PlateComponentViewModel Create(KmJoint3dComponent plateComponent)
        {
            if (plateComponent == null)
                return null;

            return new PlateComponentViewModel(plateComponent.ObjectId);
        }

        /// <summary>
        /// Update the state of the component.
        /// </summary>
        protected override void UpdateStateOverride()
        {
            KmPlateInstance plate = this.PlateId.GetObjectOfType<KmPlateInstance>();
            if (plate == null)
                return;

            // For other attachment types ComponentName is not assigned and keeps its previous
            // value.
            switch (plate.KmObjectAttachment.AttachmentType)
            {
                case KmObjectAttachmentType.ObjectEnd:
                    this.ComponentName = Resources.ComponentName_EndPlate;
                    break;
                case KmObjectAttachmentType.ObjectSide:
                    this.ComponentName = Resources.ComponentName_SidePlate;
                    break;
            }
        }
    }

    /// <summary> Represents a view model for the root element of the component tree for a 3D joint. </summary>
    public class JointComponentTreeViewModel : TreeViewModelBase
    {
        // Identifier from the constructor
        McObjectId _jointId = McObjectId.Null;

        /// <summary> The constructor. </summary>
        /// <param name="jointId"> 3D joint id. </param>
        public JointComponentTreeViewModel(McObjectId jointId)
        {
            this._jointId = jointId;

            Update();
        }

        /// <summary> Gets an identifier of the source 3D joint. </summary>
        public McObjectId JointId
        {
            get
            {
                return _jointId;
            }
        }

        /// <summary> Updates the state of the component. </summary>
        public void Update()
        {
            // Clear items
            this.Items.Clear();

            // Create items
            McObjectId jointId = JointId;
            KmJoint3dInstance joint = jointId.GetObjectOfType<KmJoint3dInstance>();
            if (joint == null)
                return;

            KmJoint3dComponentCollection components = joint.Components;
            int rootComponentCount = components.RootComponentsCount;
            for (int i = 0; i < rootComponentCount; i++)
            {
                KmJoint3dComponent nextComponent = components[i];

                var newItem = JointComponentViewModel.Create(nextComponent);
                // Components for which Create returns null are left out, so item indices do not
                // necessarily match component indices.
                if (newItem != null)
                {
                    this.Items.Add(newItem);

                    newItem.UpdateState();
                    // Children are built from the component object just read, not looked up again
                    // by id.
                    newItem.UpdateChildren(nextComponent);
                }
            }
        }
    }
}
