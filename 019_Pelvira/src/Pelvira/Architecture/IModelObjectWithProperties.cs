/*
 * Adds to a model object an ICustomTypeDescriptor that exposes its properties.
 */
using System.ComponentModel;

namespace Pelvira.Architecture
{
    internal interface IModelObjectWithProperties : IModelObject
    {
        ICustomTypeDescriptor Properties { get; }
    }
}
