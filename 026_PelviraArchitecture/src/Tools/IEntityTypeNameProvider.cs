/*
 * Declares a lookup of the localized type name for an McEntity type, given as a Type or as a
 * generic argument.
 */
using Pelvira.DatabaseServices;

namespace Pelvira.Architecture.Tools
{
    interface IEntityTypeNameProvider
    {
        string GetLocalizedTypeName(System.Type mcEntityType);
        string GetLocalizedTypeName<T>() where T: McEntity;
    }
}
