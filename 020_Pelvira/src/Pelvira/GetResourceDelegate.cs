/*
 * Declares a callback that maps a resource name to an object.
 */
namespace Pelvira
{
    public delegate object GetResourceDelegate(string resource);
}
