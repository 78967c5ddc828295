/*
 * Declares a wrapper over a drawing entity. It exposes the entity in both its McEntity and
 * McDbEntity forms, a Guid, object properties read and written by name with their descriptors, and
 * erasure.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Pelvira.DatabaseServices;

namespace Pelvira.Architecture.Persistance
{
    internal interface IDbEntity
    {
        McEntity Entity { get; }

        McDbEntity DbEntity { get; }

        Guid Id { get; }

        IEnumerable<PropertyDescriptor> ObjectProperties { get; }

        void SetObjProperty(string propertyName, object propertyValue);

        object GetObjProperty(string propertyName);

        void Erase();
    }
}
