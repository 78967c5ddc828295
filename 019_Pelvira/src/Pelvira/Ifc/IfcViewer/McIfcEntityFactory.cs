/*
 * Returns a new McIfcEntity on every Create call.
 */
namespace Pelvira.Ifc.IfcViewer
{
    internal class McIfcEntityFactory : IFactory<IMcIfcEntity>
    {
        public IMcIfcEntity Create()
        {
            return new McIfcEntity();
        }
    }
}
