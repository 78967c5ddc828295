/*
 * Wraps a note position and caches its text bounds in its own field, apart from the base class
 * cache. Move shifts those bounds and the note's Origin rather than its text position. update
 * clears the cache and refreshes the note's database entity.
 */
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Symbols;
using System.Linq;

namespace Renlelia.PlacingService.Wrappers
{
    public sealed class NotePositionWrapper : AnnotationWrapper
    {
        McNotePosition note;
        McAnnotation noteAnnotation;
        BoundBlock textBlock;
        /// <summary>
        /// The note is kept so that Move can reach its Origin.
        /// </summary>
        public NotePositionWrapper(McNotePosition note) : base(note.Cast<McAnnotation>())
        {
            this.note = note;
            noteAnnotation = note.Cast<McAnnotation>();

        }

        public override BoundBlock BoundBlock
        {
            get
            {
                return textBlock ?? (textBlock = noteAnnotation.TextBounds);
            }
        }

        internal override void Move(Pelvira.Geometry.Vector3d v)
        {
            if (!Fixed)
            {
                BoundBlock.TranslateBy(v);
                Point3d o = note.Origin;
                note.Origin = new Point3d(o.X + v.X, o.Y + v.Y, o.Z + v.Z);
            }
        }
        internal override void update()
        {
            textBlock = null;
            note.DbEntity.Update();
        }
    }
}
