/*
 * Maps a stored property name to its display name, set and read back by name.
 */
namespace Pelvira.Architecture
{
    internal interface IPropertyNameLocalizer
    {
        void SetPropertyDisplayName(string propertyName, string displayName);

        string GetPropertyDisplayName(string propertyName);
    }
}
