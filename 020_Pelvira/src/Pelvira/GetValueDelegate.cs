/*
 * Callback that resolves a source string, given a default, to an object.
 */
namespace Pelvira
{
    public delegate object GetValueDelegate(string src, string @default);
}
