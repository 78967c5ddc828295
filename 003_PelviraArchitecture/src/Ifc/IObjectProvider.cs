/*
 * Generic contract that supplies an object of type T on request.
 */
namespace Pelvira.Architecture.Ifc
{
    internal interface IObjectProvider<T>
    {
        T GetObject();
    }
}
