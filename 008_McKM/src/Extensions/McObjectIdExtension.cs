/*
 * Reads an entity's coordinate system matrix by id. When the id does not resolve to an McEntity,
 * it returns false with a newly constructed matrix.
 */
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;

namespace McKM.Extensions
{
    public static class McObjectIdExtension
    {
        public static bool TryGetECS(this McObjectId entityId, out Matrix3d matrix)
        {
            var entity = entityId.GetObjectOfType<McEntity>();
            if(entity == null)
            {
                matrix = new Matrix3d();
                return false;
            }
            
            return entity.GetECS(out matrix);
        }
    }
}
