/*
 * Base wrapper that the placement joints move and test. It holds a database entity, exposes its
 * bounds and moves it unless Fixed. The static wrap factory picks the most specific wrapper
 * subclass for an object, and subclasses override BoundBlock, Move and update to cache bounds or
 * move text points instead of the whole entity.
 */
using System.Linq;

using Pelvira;
using Pelvira.Geometry;
using Pelvira.DatabaseServices;
using Pelvira.Symbols;


namespace Renlelia.PlacingService.Wrappers
{
    /// <summary>
    /// интерфейс получения объектов для размещения
    /// </summary>
    public class PObject
    {
        /// <summary>
        /// аватар.
        /// </summary>
        protected McDbEntity avatar;
        /// <summary>
        /// аватар.
        /// </summary>
        public McDbEntity Avatar
        {
            get
            {
                return avatar;
            }
            private set
            {
                if (avatar == value)
                    return;



                avatar = value;
            }


        }
        public virtual BoundBlock BoundBlock
        {
            get
            {
                // Nothing is cached here; each read asks the entity again, unlike the shown
                // subclasses.
                return this.avatar.BoundingBox;
            }
        }
        public virtual EntityRole Role
        {
            get
            {
                return EntityRole.Unknown;
            }
        }
        public virtual bool Fixed { get; set; }
        /// <summary>
        /// A null argument leaves avatar null. Otherwise the object is fetched again by its ID and
        /// used if it casts to McDbEntity, and the given entity is used if it does not.
        /// </summary>
        public PObject(McDbEntity argAvatar)
        {
            if (argAvatar == null)
                return;

            McObject mo = argAvatar.ID.GetObject();
            if (mo != null)
                avatar = mo.Cast<McDbEntity>();
            if (avatar == null)
                avatar = argAvatar;
        }
        /// <summary>
        /// Перемещает метку на дельту
        /// </summary>
        /// <param name="v">смещение</param>
        internal virtual void Move(Vector3d v)
        {
            if (!Fixed)
                avatar.Transform(Matrix3d.Displacement(v));
        }
        internal virtual void update()
        {
            avatar.Update();
        }



        /// <summary>
        /// The checks run in order, so a linear mark is wrapped as one even if it is also a path,
        /// and a note position is tested before the general annotation case. A null object yields a
        /// PObject with no avatar.
        /// </summary>
        internal static PObject wrap(McObject argObject)
        {
            if (argObject == null)
                return new PObject(null);
            if (argObject.IsKindOf(typeof(McNoteLinearMark)))
                return new LinearMarkWrapper(argObject.Cast<McNoteLinearMark>());
            if (argObject.IsKindOf(typeof(Pelvira.DataServices.IPathEntity)))
                return new LinearObjectWrapper(argObject.Cast<McDbEntity>());

            if (argObject.IsKindOf(typeof(McNotePosition).GUID))
                return new NotePositionWrapper(argObject.Cast<McNotePosition>());

            if (argObject.IsKindOf(typeof(McAnnotation).GUID))
                return new AnnotationWrapper(argObject.Cast<McAnnotation>());

            return new PObject(argObject.Cast<McDbEntity>());
        }

    }


}
