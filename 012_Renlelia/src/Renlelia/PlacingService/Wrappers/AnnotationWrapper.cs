/*
 * Wraps an annotation for placement and uses its text bounds as the box that joints move and test.
 * Move shifts the cached bounds and the text position together. update refreshes the entity but
 * keeps the cached bounds.
 */
using System.Linq;

using Pelvira.Symbols;
using Pelvira.Geometry;
using Pelvira.DatabaseServices;

namespace Renlelia.PlacingService.Wrappers
{
    public class AnnotationWrapper : PObject
    {
        Pelvira.Geometry.BoundBlock bBlock;
        public override Pelvira.Geometry.BoundBlock BoundBlock
        {
            get
            {
                // Read from TextBounds on first use and then kept for the life of the wrapper,
                // since update does not clear it.
                return bBlock ?? (bBlock = avatar.Cast<McAnnotation>().TextBounds);
            }
        }

        public AnnotationWrapper(McAnnotation node)
            : base(node.Cast<McDbEntity>())
        { 
        }
        internal override void Move(Pelvira.Geometry.Vector3d v)
        {
            if (!Fixed)
            {
                BoundBlock.TranslateBy(v);

                var an = avatar.Cast<McAnnotation>();
                if (an != null)
                {
                    var it = an.TextPosition;
                    // The text position is moved by v, the same as the cached bounds.
                    an.TextPosition = new Point3d(it.X + v.X, it.Y + v.Y, it.Z + v.Z);
                }
            }
        }
        internal override void update()
        {
            avatar.Update();
        }
    }

}
