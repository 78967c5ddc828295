/*
 * Shows an object's grips on an assembly occurrence by copying each original grip into assembly
 * space. CreateGripMove maps the grip's position, direction, normal and alt position through the
 * object-to-assembly matrix and adjusts its rotation. It then attaches a handler that matches the
 * grip type. Each handler reads the source entity, maps offsets back with the inverse matrix, sets
 * a camera override in object space and forwards the event to the original grip. When the
 * occurrence has no database ID yet, the handler edits a clone of the source entity and stores
 * that clone in the occurrence's edit collections.
 */
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.CustomObjectBase;
using System.Collections.Generic;
using System;
using System.Drawing;
using System.Windows.Controls;
using Pelvira;
using Pelvira.AplicationServices;

namespace McKM
{
    public class AsmOccGripAssist : McSmartGrip<KmAsmOccInst>
    {
        /// <summary>
        /// The original grip, the entity it belongs to and the matrix used to place it; the
        /// handlers need all three to forward events back.
        /// </summary>
        public McBaseGrip mBaseGrip;
        public McObjectId mBaseObjId = McObjectId.Null;
        public Matrix3d mTfmObjToAsm = Matrix3d.Identity;

        public AsmOccGripAssist(Pelvira.Geometry.Point3d pos, McBaseGrip.GripAppearance appearance, double rotation, string toolTip, McSmartGrip<KmAsmOccInst>.MoveGripDelegate moveProc) : base(pos, appearance, rotation, toolTip, moveProc)
        {
        }

        public AsmOccGripAssist(Point3d pos, McBaseGrip.GripAppearance appearance, double rotation, string toolTip, Color color) : base(pos, appearance, rotation, toolTip, color)
        {
        }

        /// <summary>
        /// asmOccTfm maps object coordinates into the occurrence. The returned grip keeps that
        /// matrix so its handlers can invert it later.
        /// </summary>
        public static McBaseGrip CreateGripMove(McBaseGrip srcGrip, McObjectId objId, Matrix3d asmOccTfm)
        {
            Matrix3d tfmObjToAsm = asmOccTfm;
            Point3d pos = srcGrip.Position.TransformBy(tfmObjToAsm);
            Vector3d dir = Vector3d.XAxis.TransformBy(tfmObjToAsm);
            double angle = 0;
            // Triangle, spin-triangle and plus grips keep their own rotation. For other grips the
            // angle that the transform gives the X axis is subtracted; for example, a 90° turn
            // about Z gives angle π/2, so a grip with rotation 0 ends up at -π/2.
            if (srcGrip.Appearance != McBaseGrip.GripAppearance.SpinTriangle && srcGrip.Appearance != McBaseGrip.GripAppearance.Triangle && srcGrip.Appearance != McBaseGrip.GripAppearance.Plus)
            {
                angle = Vector3d.XAxis.GetAngleTo(dir, Vector3d.ZAxis);
            }

            double rot = srcGrip.Rotation - angle;
            // A mirroring transform reflects the rotation about π; for example, rot 0.3 becomes π
            // - 0.3.
            if (asmOccTfm.IsMirroring())
            {
                rot = Math.PI - rot;
            }

            AsmOccGripAssist grip;
            if (srcGrip.Type == McBaseGrip.GripType.Button)
            {
                grip = new AsmOccGripAssist(pos, srcGrip.Appearance, rot, srcGrip.ToolTip, srcGrip.Color);
                grip.OnCommand = grip.ButtonGripHandler;
            }
            else if (srcGrip.Type == McBaseGrip.GripType.Interactive)
            {
                grip = new AsmOccGripAssist(pos, srcGrip.Appearance, rot, srcGrip.ToolTip, srcGrip.Color);
                grip.MouseMove = grip.MouseMoveGripHandler;
            }
            else if (srcGrip.Type == McBaseGrip.GripType.PopupMenu)
            {
                grip = new AsmOccGripAssist(pos, srcGrip.Appearance, rot, srcGrip.ToolTip, srcGrip.Color);
                grip.GetContextMenu = grip.GetContextMenuGripHandler;
                grip.OnCommand = grip.ButtonGripHandler;
            }
            else
            {
                // Any other grip type is treated as a move grip. The lambda casts the grip it
                // receives back to AsmOccGripAssist so that grip's own stored source data is used.
                grip = new AsmOccGripAssist(pos, srcGrip.Appearance, rot, srcGrip.ToolTip, (KmAsmOccInst obj, McBaseGrip bgrip, Vector3d offset) =>
                {
                    (bgrip as AsmOccGripAssist).MoveGripHandler(obj, bgrip, offset);
                });
            }

            // Normal and direction go through the same matrix as the position, so the grip is
            // oriented in assembly space.
            grip.Normal = srcGrip.Normal.TransformBy(tfmObjToAsm);
            grip.Direction = srcGrip.Direction.TransformBy(tfmObjToAsm);
            grip.mBaseObjId = objId;
            grip.mTfmObjToAsm = asmOccTfm;
            grip.mBaseGrip = srcGrip;
            grip.Type = srcGrip.Type;
            grip.Color = srcGrip.Color;
            Point3d altPos = srcGrip.AltPosition;
            // An alt position at the origin counts as unset and falls back to the already
            // transformed position; any other value is transformed like the position.
            if (altPos == Point3d.Origin)
            {
                grip.AltPosition = pos;
            }
            else
            {
                grip.AltPosition = altPos.TransformBy(tfmObjToAsm);
            }

            return grip;
        }

        /// <summary>
        /// Menu items are requested only from source entities that implement IKmGenericObjInst or
        /// IRfGenericObjInst; for any other entity the list is left unchanged.
        /// </summary>
        public void GetContextMenuGripHandler(KmAsmOccInst asmOccIns, McBaseGrip grip, List<ContextMenuItem> itemsList)
        {
            var objSrc = mBaseObjId.GetObjectOfType<McEntity>();
            if (objSrc == null || (!(objSrc is IKmGenericObjInst) && !(objSrc is IRfGenericObjInst)))
                return;
            mBaseGrip.FireGetContextMenu(objSrc, itemsList);
        }

        public void MoveGripHandler(KmAsmOccInst asmOccIns, McBaseGrip grip, Vector3d offset)
        {
            // The inverse matrix takes the drag offset from assembly space back into the source
            // object's coordinates before it is passed to the original grip.
            Matrix3d tfmAsmToObj = mTfmObjToAsm.Inverse();
            Vector3d offsetObj = offset.TransformBy(tfmAsmToObj);
            McEntity? objSrc = mBaseObjId.GetObjectOfType<McEntity>();
            if (objSrc == null || objSrc.DbEntity == null)
                return;

            // The camera override is set before the event is forwarded, using the same
            // assembly-to-object transform.
            SetOverrideCamera(tfmAsmToObj);
            // An occurrence without an ID is edited through a clone of the source entity with its
            // object id cleared. The clone is handed to the original grip and stored under the
            // source entity's ID: as the entity itself for 3D occurrences, otherwise as geometry
            // built with its ECS transform.
            if (asmOccIns.ID.IsNull)
            {
                var newObj = objSrc.DbEntity.Clone(true);
                if (newObj.SetObjectID(McObjectId.Null))
                {
                    asmOccIns.TryModify();
                    mBaseGrip.FireMoveGrip(newObj.Entity, offsetObj);
                    if (asmOccIns.Is3d)
                    {
                        asmOccIns.m_gripEditingObjects.Add(objSrc.DbEntity.ID, newObj);
                    }
                    else
                    {
                        ObjGeomRef objG = new ObjGeomRef(newObj, newObj.GetEcsTransform());
                        asmOccIns.m_geomsIDsForEditObjs.Add(objSrc.DbEntity.ID, new EntityGeometry(objG));
                    }
                }
            }
            else
            {
                // An occurrence with an ID forwards the move to the source entity directly, and no
                // clone is made.
                mBaseGrip.FireMoveGrip(objSrc, offsetObj);
            }
        }

        /// <summary>
        /// Mouse-move version of MoveGripHandler. It follows the same steps and also passes the
        /// input event arguments along.
        /// </summary>
        public void MouseMoveGripHandler(KmAsmOccInst asmOccIns, InputEventArgs ea, McBaseGrip grip, Vector3d offset)
        {
            Matrix3d tfmAsmToObj = mTfmObjToAsm.Inverse();
            Vector3d offsetObj = offset.TransformBy(tfmAsmToObj);
            McEntity objSrc = mBaseObjId.GetObjectOfType<McEntity>();
            if (objSrc == null || objSrc.DbEntity == null)
                return;

            SetOverrideCamera(tfmAsmToObj);

            if (asmOccIns.ID.IsNull)
            {
                McDbEntity newObj = objSrc.DbEntity.Clone(true);
                if (newObj.SetObjectID(McObjectId.Null))
                {
                    asmOccIns.TryModify();
                    mBaseGrip.FireMouseMove(newObj.Entity, ea, offsetObj);
                    if (asmOccIns.Is3d)
                    {
                        asmOccIns.m_gripEditingObjects.Add(objSrc.DbEntity.ID, newObj);
                    }
                    else
                    {
                        ObjGeomRef objG = new ObjGeomRef(newObj, newObj.GetEcsTransform());
                        asmOccIns.m_geomsIDsForEditObjs.Add(objSrc.DbEntity.ID, new EntityGeometry(objG));
                    }
                }
            }
            else
            {
                mBaseGrip.FireMouseMove(objSrc, ea, offsetObj);
            }
        }

        /// <summary>
        /// Button and popup-menu commands are forwarded to the source entity with the command id
        /// unchanged; no offset or camera override is involved.
        /// </summary>
        public void ButtonGripHandler(KmAsmOccInst asmOccIns, int commandId, McBaseGrip grip)
        {
            var objSrc = mBaseObjId.GetObjectOfType<McEntity>();
            if (objSrc == null || objSrc.DbEntity == null)
                return;
            mBaseGrip.FireOnCommand(objSrc, commandId);
        }

        /// <summary>
        /// Copies the active view's camera and moves target, eye and up direction by the given
        /// matrix. Scale or angle and the perspective flag are kept as they are.
        /// </summary>
        private void SetOverrideCamera(Matrix3d tfmAsmOccToObj)
        {

            CameraData cameraData = McDocument.ActiveDocument.ActiveView.Camera;
            KmUtil.ActiveCameraOverride = new CameraData
            {
                Target = cameraData.Target.TransformBy(tfmAsmOccToObj),
                ScaleOrAngle = cameraData.ScaleOrAngle,
                UpDir = cameraData.UpDir.TransformBy(tfmAsmOccToObj),
                Eye = cameraData.Eye.TransformBy(tfmAsmOccToObj),
                Perspective = cameraData.Perspective
            };
        }
    }
}
