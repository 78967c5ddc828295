using Pelvira.Architecture.Properties;
using Pelvira.DatabaseServices;

namespace Pelvira.Architecture.Tools
{
    /// <summary>
    /// Class DbEntityFromDrawingProvider.
    /// Implements the <see cref="Multicad.Architecture.Tools.IDbEntityProvider" />
    /// </summary>
    /// <seealso cref="Multicad.Architecture.Tools.IDbEntityProvider" />
    internal class DbEntityFromDrawingProvider : IDbEntityProvider
    {
        /// <summary>
        /// Gets the db entity.
        /// </summary>
        /// <returns>McDbEntity.</returns>
        public McDbEntity GetDbEntity()
        {
            // A cancelled or empty selection gives McObjectId.Null and returns null with no
            // message.
            McObjectId id = McObjectManager.SelectObject(Resources.EntityFromDrawingProvider_UserPrompt);
            if (id == McObjectId.Null) return null;

            var mcObject = id.GetObject();
            // Returns null when the object cannot be opened; the cast result is returned
            // unchecked.
            var dbEntity = mcObject != null ? mcObject.Cast<McDbEntity>() : null;

            return dbEntity;
        }
    }
}
