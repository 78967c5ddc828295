using Xbim.IO;

namespace LorreVan.Collections
{
    /// <summary>
    /// Участки строительства
    /// </summary>
    public class SiteCollection : LorreVanCollection<Site, Project>
    {
        #region construction
        internal SiteCollection(Project owner) : base(owner)
        {
        }
        #endregion construction

        #region public methods
        /// <summary>
        /// Добавить участок строительства
        /// </summary>
        /// <param name="name">Имя</param>
        /// <param name="description">Описание</param>
        /// <returns>Участок строительства</returns>
        public Site Add(string name = null, string description = null)
        {
            // The site registers itself with the project, so it appears on the next enumeration.
            return new Site(Owner.Model, Owner, name, description);
        }
        #endregion public methods
    }
}
