/*
 * Generic contract for a parameterless factory that returns instances of T.
 */
namespace Pelvira.Architecture.Ifc
{
    internal interface IFactory<T>
    {
        T Create();
    }
}
