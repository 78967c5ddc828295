/*
 * Represents one group in a catalog tree: those of the parent's filtered nodes whose runtime type
 * equals a given Type. The group shows its node count in its name, and on Initialize it builds one
 * child item per node and one occurrence item per storey plan of the owner.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira.Architecture.Tools;

namespace Pelvira.Architecture.ViewModels
{
    internal class ObjectGroupItemViewModel : CatalogItemViewModel
    {
        private readonly Type _type;
        private readonly string _name;

        public ObjectGroupItemViewModel(Type type, string name, CatalogItemViewModel parent, IHighlight objectHighlighter)
            : base(objectHighlighter, parent)
        {
            this._type = type;
            IsExpanded = false;
            _name = name;
        }

        public override string Name
        {
            get
            {
                // Example: with _name "X" and 3 matching nodes, the name is "X(3)". The count is
                // recomputed on every read.
                return _name + string.Format("({0})", FiltredNodes.Count);
            }
        }

        public override List<StoreyObjectNode> FiltredNodes
        {
            get
            {
                // Matches the exact runtime type, so instances of derived types are excluded. The
                // filter reruns against the parent on every access.
                return Parent.FiltredNodes.FindAll(node => node.GetType() == this._type);
            }
        }

        public override void Initialize()
        {
            // The null checks make Initialize build each list only once; later calls keep the
            // existing items.
            if (this._Children == null)
            {
                _Children = new List<CatalogItemViewModel>();
                var items = FiltredNodes;
                for (int j = 0; j < items.Count; j++)
                {
                    // Each child gets its position j within FiltredNodes at the time of building.
                    this._Children.Add(new ObjectItemViewModel(j, _name, this, _ObjectHighlighter));
                }
            }
            if (this._Items == null)
            {
                this._Items = new List<OcurrenceItemViewModel>();
                // One occurrence item per column of Owner.StoreyPlans; its included state comes
                // from the base class's aggregation over the children for that column.
                for (int i = 0; i < Owner.StoreyPlans.Count; i++)
                {
                    this._Items.Add(new OcurrenceItemViewModel(this, i,
                                                               GetIsIncluded_IntegratedFromAllChildrenItemsOfIndex
                                                                   (i)));
                }
            }
        }
    }
}
