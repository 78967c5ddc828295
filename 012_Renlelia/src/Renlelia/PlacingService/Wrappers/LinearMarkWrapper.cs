/*
 * Wraps a linear note mark and uses its annotation text bounds as its box. Move shifts the cached
 * bounds and the mark's text point by the same vector. update drops the cache, so the next
 * BoundBlock read takes fresh bounds from the entity.
 */
using Pelvira.DatabaseServices;
using Pelvira.DataServices;
using Pelvira.Geometry;
using Pelvira.Symbols;
using System.Linq;

namespace Renlelia.PlacingService.Wrappers
{
    internal sealed class LinearMarkWrapper : PObject
    {
        Pelvira.Geometry.BoundBlock bBlock;
        public override Pelvira.Geometry.BoundBlock BoundBlock
        {
            get
            {
                if (bBlock != null)
                    return bBlock;

                var a = avatar.Cast<McAnnotation>();

                bBlock = a.TextBounds;
                return bBlock;
            }
        }

        /// <summary>
        /// Hands node.DbEntity to PObject, which may replace it with the object fetched again by
        /// its ID.
        /// </summary>
        public LinearMarkWrapper(McNoteLinearMark node)
            : base(node.DbEntity)
        {

        }

        internal override void Move(Pelvira.Geometry.Vector3d v)
        {
            if (!Fixed)
            {
                BoundBlock.TranslateBy(v);
                avatar.Cast<McNoteLinearMark>().PntText += v;
            }
        }
        internal override void update()
        {
            bBlock = null;
            avatar.Update();
        }
    }
}
