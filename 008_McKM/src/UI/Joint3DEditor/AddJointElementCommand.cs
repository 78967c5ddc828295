/*
 * Builds the joint editor's commands for adding parts to a joint, one instance per kind, through
 * static factories. Each instance carries one of two delegates into Joint3DService. One is
 * joint-level and takes only the id of the joint under the selection; the other also takes the id
 * of the selected object component. CanExecute and Execute choose the path by which delegate is
 * present, and rely on the base class to find the selected tree item and walk up to its joint.
 */
using System;
using Pelvira;

namespace McKM.UI.Joint3DEditor
{
    /// <summary>
    /// A command of the structure tree that adds an element to the current joint through the joint
    /// service: a profile, objects, a plate or an angle; or a cutting of the selected object.
    /// </summary>
    internal class AddJointElementCommand : UICommandBase
    {
        /// <summary>
        /// Set by the joint-level factories. It is called with the joint id only, and its bool
        /// result is not used.
        /// </summary>
        private readonly Func<McObjectId, bool> m_addToJoint;
        /// <summary>
        /// Set by the cutting factories in place of m_addToJoint; a non-null value is what marks a
        /// command as object-level.
        /// </summary>
        private readonly Func<McObjectId, McObjectId, bool> m_addToObject;

        /// <summary>
        /// Private, so every instance comes from a factory below, and each factory passes exactly
        /// one non-null delegate.
        /// </summary>
        private AddJointElementCommand(Joint3DStructureViewModel owner, string name, string header,
            Func<McObjectId, bool> addToJoint, Func<McObjectId, McObjectId, bool> addToObject)
            : base(name, owner)
        {
            Header = header;
            Description = header;
            m_addToJoint = addToJoint;
            m_addToObject = addToObject;
        }

        /// <summary>
        /// Object-level commands need the first selected tree item to be an
        /// ObjectComponentViewModel. Joint-level ones need the first selected item to be a joint or
        /// to lie under one. With nothing selected, both give false.
        /// </summary>
        public override bool CanExecute(object parameter)
        {
            if (m_addToObject != null)
                return GetSelectedJointComponentItem<ObjectComponentViewModel>() != null;
            return GetCurrentJointItem() != null;
        }

        public override void Execute(object parameter)
        {
            // The joint is looked up again rather than trusted from CanExecute, since the
            // selection can change between the two calls. With no joint found, nothing happens.
            Joint3DViewModel joint = GetCurrentJointItem();
            if (joint == null)
                return;
            if (m_addToObject == null)
            {
                m_addToJoint(joint.JointId);
                return;
            }
            // The first selected item is both where the joint was found and the object passed on,
            // so the joint is the one that contains this component. If that item is not an object
            // component, the call is skipped.
            ObjectComponentViewModel component = GetSelectedJointComponentItem<ObjectComponentViewModel>();
            if (component != null)
                m_addToObject(joint.JointId, component.ObjectId);
        }

        /// <summary>
        /// The first string goes to the base as the command's name, while the header comes from the
        /// localized resources. The service method is passed as a method group of the delegate's
        /// type.
        /// </summary>
        public static AddJointElementCommand CreateInsertBeam(Joint3DStructureViewModel owner) { return new AddJointElementCommand(owner, "InsertBeam", Resources.CmdName_InsertBeam, Joint3DService.InsertBeam, null); }

        public static AddJointElementCommand CreateInsertColumn(Joint3DStructureViewModel owner) { return new AddJointElementCommand(owner, "InsertColumn", Resources.CmdName_InsertColumn, Joint3DService.InsertColumn, null); }

        public static AddJointElementCommand CreateAddObjects(Joint3DStructureViewModel owner) { return new AddJointElementCommand(owner, "AddObjects", Resources.CmdName_AddObjects, Joint3DService.AddObjects, null); }

        public static AddJointElementCommand CreateAddEndPlate(Joint3DStructureViewModel owner) { return new AddJointElementCommand(owner, "AddEndPlate", Resources.CmdName_AddEndPlate, Joint3DService.AddEndPlate, null); }

        public static AddJointElementCommand CreateAddCoverPlate(Joint3DStructureViewModel owner) { return new AddJointElementCommand(owner, "AddCoverPlate", Resources.CmdName_AddCoverPlate, Joint3DService.AddCoverPlate, null); }

        public static AddJointElementCommand CreateAddRibPlate(Joint3DStructureViewModel owner) { return new AddJointElementCommand(owner, "AddRibPlate", Resources.CmdName_AddRibPlate, Joint3DService.AddRibPlate, null); }

        public static AddJointElementCommand CreateAddConnectionPlate(Joint3DStructureViewModel owner) { return new AddJointElementCommand(owner, "AddConnectionPlate", Resources.CmdName_AddConnectionPlate, Joint3DService.AddConnectionPlate, null); }

        public static AddJointElementCommand CreateAddEndAngle(Joint3DStructureViewModel owner) { return new AddJointElementCommand(owner, "AddEndAngle", Resources.CmdName_AddEndAngle, Joint3DService.AddEndAngle, null); }

        public static AddJointElementCommand CreateAddSideAngle(Joint3DStructureViewModel owner) { return new AddJointElementCommand(owner, "AddSideAngle", Resources.CmdName_AddSideAngle, Joint3DService.AddSideAngle, null); }

        /// <summary>
        /// The cutting factories pass null for the joint-level delegate and pass a service method
        /// that takes two ids instead.
        /// </summary>
        public static AddJointElementCommand CreateAddCuttingByAngle(Joint3DStructureViewModel owner) { return new AddJointElementCommand(owner, "AddCuttingByAngle", Resources.CmdName_AddCuttingByAngle, null, Joint3DService.AddCuttingByAngle); }

        public static AddJointElementCommand CreateAddCuttingByObject(Joint3DStructureViewModel owner) { return new AddJointElementCommand(owner, "AddCuttingByObject", Resources.CmdName_AddCuttingByObject, null, Joint3DService.AddCuttingByObject); }

        public static AddJointElementCommand CreateAddCuttingByPart(Joint3DStructureViewModel owner) { return new AddJointElementCommand(owner, "AddCuttingByPart", Resources.CmdName_AddCuttingByPart, null, Joint3DService.AddCuttingByPart); }

        public static AddJointElementCommand CreateAddCuttingByPlane(Joint3DStructureViewModel owner) { return new AddJointElementCommand(owner, "AddCuttingByPlane", Resources.CmdName_AddCuttingByPlane, null, Joint3DService.AddCuttingByPlane); }

        public static AddJointElementCommand CreateAddCuttingByPoints(Joint3DStructureViewModel owner) { return new AddJointElementCommand(owner, "AddCuttingByPoints", Resources.CmdName_AddCuttingByPoints, null, Joint3DService.AddCuttingByPoints); }

        public static AddJointElementCommand CreateAddCuttingBySketch(Joint3DStructureViewModel owner) { return new AddJointElementCommand(owner, "AddCuttingBySketch", Resources.CmdName_AddCuttingBySketch, null, Joint3DService.AddCuttingBySketch); }
    }
}
