/*
 * Contract for any object whose visibility can be read and changed.
 */
namespace Pelvira.Architecture.Ifc
{
    internal interface IVisible
    {
        bool Visible { get; set; }
    }
}
