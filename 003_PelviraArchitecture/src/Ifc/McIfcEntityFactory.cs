/*
 * Factory whose Create returns a new McIfcEntity on each call, typed as IMcIfcEntity.
 */
namespace Pelvira.Architecture.Ifc
{
    internal class McIfcEntityFactory : IFactory<IMcIfcEntity>
    {
        #region IFactory<IMcIfcEntity> Members

        public IMcIfcEntity Create()
        {
            return new McIfcEntity();
        }

        #endregion
    }
}
