/*
 * Contract that returns a model and reports loading progress through a standard progress-changed
 * event.
 */
using System;
using LorreVan;
using System.ComponentModel;

namespace Pelvira.Architecture.Ifc
{
    internal interface IIfcModelProvider
    {
        Model GetModel();
        event EventHandler<ProgressChangedEventArgs> ProgressChanged;
    }
}
