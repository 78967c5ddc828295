using System;
using Pelvira.DatabaseServices;
using Pelvira.Engine;
using Pelvira.Geometry;

namespace Pelvira.Symbols
{
    // The annotation interface of an entity (a note, a mark): its text point and bounds, and its
    // placing on the object it marks.
    public partial class McAnnotation
    {
        /// <summary>The id of the annotation interface: the objects of this kind are annotations.</summary>
        public static readonly Guid TypeID = typeof(McAnnotation).GUID;

        internal unsafe McAnnotation(IntPtr native)
        {
            m_pPtr = (IMcObject*)native;
        }

        /// <summary>The annotation interface of an entity; null when the entity is no annotation.</summary>
        internal static unsafe McObject CastFrom(IntPtr native)
        {
            return native != IntPtr.Zero && Module1.IsAnnotation((void*)native) ? new McAnnotation(native) : null;
        }

        private unsafe McEntity Entity
        {
            get
            {
                DrawingObject obj = EngineObject.FromNative(GetIntPtr()) as DrawingObject;
                return obj == null ? null : obj.Managed as McEntity;
            }
        }

        /// <summary>The point the annotation's text stands at.</summary>
        public Point3d TextPosition
        {
            get { return Entity.NativeGet(Module1.AnnotationTextPoint(Entity), Point3d.Origin); }
            set { Entity.NativeSet(Module1.AnnotationTextPoint(Entity), value); }
        }

        /// <summary>The box of the annotation's text.</summary>
        public BoundBlock TextBounds
        {
            get { return Module1.AnnotationTextBounds(Entity, TextPosition); }
        }

        /// <summary>
        /// Places the annotation on an object: its text at textPosition, its leader from the point
        /// it marks (connectTo) to the text; an annotation in no document is added to the active
        /// one. False when there is no object to mark.
        /// </summary>
        public unsafe bool Place(Point3d connectTo, McObjectId objectId, Point3d textPosition)
        {
            McEntity entity = Entity;
            if (entity == null || objectId.IsNull || objectId.GetObject() == null)
                return false;
            TextPosition = textPosition;
            NativeLeader leader = Module1.LeaderOf(Module1.GetLeader(entity));
            if (leader.Branches.Count == 0)
                leader.Branches.Add(new NativeLeader.Branch());
            leader.Branches[0].Start = connectTo;
            leader.Branches[0].End = textPosition;
            entity.CheckObjectReference(objectId);
            if (entity.ID.IsNull)
                McObjectManager.Add2Document(entity.DbEntity);
            return true;
        }
    }
}
