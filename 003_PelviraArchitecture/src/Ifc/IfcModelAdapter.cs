/*
 * Rebuilds an IFC model's object tree, starting from model.Project, as a tree of IMcIfcEntity
 * objects using an injected converter. Each converted entity is also added to an optional
 * container. While walking the tree it reports progress in percent: one unit of work is split
 * evenly down the tree, and each leaf adds its share. Reports are throttled, and a final 100 is
 * always sent.
 */
using System;
using LorreVan;
using System.Linq;
using System.ComponentModel;
using Pelvira.Ifc.IfcViewer;

namespace Pelvira.Architecture.Ifc
{
    /// <summary>
    /// Converts <see cref="Model"/> to <see cref="IMcIfcEntity"/>.
    /// </summary>
    internal class IfcModelAdapter
    {
        private readonly Pelvira.Architecture.IConverter<BaseObject, IMcIfcEntity> _converter;
        /// <summary>
        /// Both fields hold fractions from 0 to 1. Import resets them, so a single instance can run
        /// several imports one after another.
        /// </summary>
        private float _totalProgress = 0;
        private float _lastNotifiedProgress = 0;

        public IfcModelAdapter(Pelvira.Architecture.IConverter<BaseObject, IMcIfcEntity> converter)
        {
            _converter = converter;
        }

        /// <summary>
        /// Converts depth first. An object whose conversion yields null is skipped together with
        /// its whole subtree, and none of its progress share is counted.
        /// </summary>
        private IMcIfcEntity Convert(BaseObject ifcObject, IContainer toContainer, float progressStep)
        {
            IMcIfcEntity entity = _converter.Convert(ifcObject);
            if (entity != null)
            {
                var childList = ifcObject.Children<BaseObject>(false, true).ToArray();
                // Each child gets an equal slice of the parent's share. For example, a root step
                // of 1 with 2 children gives 0.5 each, and a child with 4 children of its own
                // gives 0.125 to each of those. With no children the quotient is never used.
                var progressIncrement = progressStep / childList.Length;

                foreach (var child in childList)
                {
                    var childEntity = Convert(child, toContainer, progressIncrement);
                    if (childEntity != null)
                    {
                        childEntity.Parent = entity;
                        entity.AddChild(childEntity);
                    }
                        
                }

                // A parent is added to the container after all of its children, so the container
                // receives entities in post-order.
                if (toContainer != null)
                    toContainer.Add(entity);
                
                // Only leaves add progress. Each interior node's share is already covered by the
                // sum of its children's shares.
                if(childList.Length == 0)
                    AddToTotalProgress(progressStep);
            }
            return entity;
        }

        public IMcIfcEntity Import(Model model, IContainer toContainer)
        {
            _totalProgress = 0;
            _lastNotifiedProgress = 0;

            IMcIfcEntity entity = null;
            if (model != null)
            {
                var project = model.Project;
                if (project != null)
                {
                    entity = Convert(project, toContainer, 1);
                    entity.AddProperty(new Pelvira.Ifc.IfcViewer.Tools.IfcProperty("FileName",
                                                       Properties.Resources.McIfcEntity_Attributes_PropertyCategoryName,
                                                       model.FileName));
                }
            }

            // Sent even when the model or project is null, or when skipped subtrees kept the
            // running total below 1, so listeners always see the run finish at 100.
            OnProgressChanged(new ProgressChangedEventArgs(100, null));

            return entity;
        }

        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;

        protected virtual void OnProgressChanged(ProgressChangedEventArgs e)
        {
            EventHandler<ProgressChangedEventArgs> handler = ProgressChanged;
            if (handler != null) handler(this, e);
        }

        /// <summary>
        /// Raises ProgressChanged only when the total has risen by more than 0.1 since the last
        /// report. For example, steps of 0.125 report 12, then 25, then 37, with the value
        /// truncated to an int.
        /// </summary>
        private void AddToTotalProgress(float progressIncrement)
        {
            const double MIN_PROGRESS_INCREMENT = 0.1;
            _totalProgress += progressIncrement;
            if (_totalProgress - _lastNotifiedProgress > MIN_PROGRESS_INCREMENT)
            {
                _lastNotifiedProgress = _totalProgress;
                OnProgressChanged(new ProgressChangedEventArgs((int)(_totalProgress * 100), null));
            }
        }
    }
}
