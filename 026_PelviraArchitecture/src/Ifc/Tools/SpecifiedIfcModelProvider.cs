/*
 * Hands out the model given to the constructor, unchanged, to code that takes a model provider.
 */
using Pelvira.Architecture.Tools;
using Pelvira.Ifc.IfcViewer.Tools;
using LorreVan;
using System;
using System.ComponentModel;

namespace Pelvira.Architecture.Ifc.Tools
{
    internal class SpecifiedIfcModelProvider : IIfcModelProvider
    {
        private readonly Model _model;

        public SpecifiedIfcModelProvider(Model model)
        {
            _model = model;
        }

        public Model GetModel()
        {
            return _model;
        }

        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;
    }
}
