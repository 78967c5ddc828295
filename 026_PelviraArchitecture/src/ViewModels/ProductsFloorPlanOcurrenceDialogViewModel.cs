/*
 * Builds the view model for a dialog that shows, for a set of selected products, on which floor
 * plans of a building each product's instances occur. The constructor orders every floor plan of
 * the building into columns, then fills one row per main product with its instance on each column,
 * or null where it has none. Items groups the accepted main products into a tree: storey, then
 * product type, then single object. Each tree node lazily builds one OcurrenceItemViewModel per
 * floor-plan column in its Initialize. UpdateItmesRow passes a change in one cell to the other
 * cells of the same row.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Pelvira.Architecture.Tools;
using Pelvira.Wpf.ViewModels;

namespace Pelvira.Architecture.ViewModels
{
    internal class ProductsFloorPlanOcurrenceDialogViewModel : ViewModelBase
    {
        /// <summary>
        /// Column of the first input product's floor plan; it stays 0 if that plan is not found
        /// among the building's floor plans.
        /// </summary>
        private readonly int _currentFloorPlanItemIndex;
        /// <summary>
        /// Guard that stops UpdateItmesRow from re-entering itself while it notifies the cells of a
        /// row.
        /// </summary>
        private bool _bUpdateItemsRow_Function_IsLocked;

        /// <summary>
        /// Keyed by main product id; each list has one slot per floor-plan column, in the same
        /// order as _floorPlanVms.
        /// </summary>
        private readonly Dictionary<Guid, List<ProductNodeBase>> _productsByInitialProduct =
            new Dictionary<Guid, List<ProductNodeBase>>();

        private readonly Dictionary<Guid, int> _floorPlanIdToIndex = new Dictionary<Guid, int>();
        private readonly List<ProductNodeBase> _originalProducts = new List<ProductNodeBase>();
        private readonly List<ObjectItemViewModel> _objectItems = new List<ObjectItemViewModel>();
        private readonly List<FloorPlanItemViewModel> _floorPlanVms = new List<FloorPlanItemViewModel>();

        internal ProductsFloorPlanOcurrenceDialogViewModel(BuildingNode building,
            IEnumerable<ProductNodeBase> products)
        {
            // Materializes the sequence once so that Any and First do not enumerate it again; on
            // an empty input every collection stays empty.
            var enumerable = products as ProductNodeBase[] ?? products.ToArray();
            if (enumerable.Any())
            {
                var alStoreys = building.Storeys.ToList();
                var dictStoreys = new Dictionary<Guid, int>();
                for (var i = 0; i < alStoreys.Count; i++)
                {
                    dictStoreys[alStoreys[i].Id] = i;
                }

                var alFloorPlans = alStoreys.SelectMany(storey => storey.FloorPlans).ToList();
                // Orders floor plans by the storey's position in building.Storeys, and within one
                // storey puts the main floor plan first.
                alFloorPlans.Sort((x, y) =>
                {
                    if (Equals(x.Storey, y.Storey))
                    {
                        if (x.IsMain && !y.IsMain)
                        {
                            return -1;
                        }

                        if (!x.IsMain && y.IsMain)
                        {
                            return 1;
                        }

                        return 0;
                    }

                    // If two storeys differ, the lower storey index sorts first; an equal index
                    // still returns -1 here.
                    var xIndex = dictStoreys[x.Storey.Id];
                    var yIndex = dictStoreys[y.Storey.Id];
                    if (xIndex > yIndex)
                    {
                        return 1;
                    }

                    return -1;
                });
                foreach (var floorPlanNode in alFloorPlans)
                {
                    // The parity of the storey index alternates between storeys, so neighbouring
                    // storeys can be told apart, while all plans of one storey share the same
                    // value.
                    _floorPlanVms.Add(new FloorPlanItemViewModel(floorPlanNode)
                    {
                        IsEvenStorey = dictStoreys[floorPlanNode.Storey.Id] % 2 == 0
                    });
                }

                for (var i = 0; i < _floorPlanVms.Count; i++)
                {
                    _floorPlanVms[i].BackgroundBrush = System.Windows.Media.Brushes.Transparent;
                    if (_floorPlanVms[i].Id == enumerable.First().FloorPlan.Id)
                    {
                        _currentFloorPlanItemIndex = i;
                    }

                    // Maps floor plan id to column, so that any product instance can be placed by
                    // its FloorPlan.Id.
                    _floorPlanIdToIndex[_floorPlanVms[i].Id] = i;
                }

                foreach (var initialProductNode in enumerable)
                {
                    var p = initialProductNode.Position;
                    if (p != null)
                    {
                        var instances = p.GetAllProductInstances();
                        var mainProductNode = initialProductNode.MainProduct;
                        // Several selected products can share one main product; only the first of
                        // them builds the row.
                        if (_productsByInitialProduct.ContainsKey(mainProductNode.Id))
                        {
                            continue;
                        }

                        // Starts with a null in every column, so a floor plan without an instance
                        // stays null; for example, with 4 columns and instances on columns 0 and
                        // 2, the row is [p0, null, p2, null].
                        var productsRow = new List<ProductNodeBase>(_floorPlanVms.Count);

                        for (var i = 0; i < _floorPlanVms.Count; i++)
                        {
                            productsRow.Add(null);
                        }

                        // The row is stored before filling, so it stays in the dictionary even
                        // when a later instance is rejected.
                        _productsByInitialProduct[mainProductNode.Id] = productsRow;
                        var bOk = true;
                        foreach (var product in instances)
                        {
                            int index;
                            // An instance whose floor plan has no column ends the loop, and its
                            // main product is then left out of _originalProducts.
                            if (!_floorPlanIdToIndex.TryGetValue(product.FloorPlan.Id, out index))
                            {
                                bOk = false;
                                break;
                            }

                            _productsByInitialProduct[mainProductNode.Id][index] = product;
                        }

                        if (bOk)
                        {
                            _originalProducts.Add(mainProductNode);
                        }
                    }
                }
            }
        }

        public List<ObjectItemViewModel> ObjectItems
        {
            get { return _objectItems; }
        }

        public int CurrentFloorPlanItemIndex
        {
            get { return _currentFloorPlanItemIndex; }
        }


        internal List<ProductNodeBase> OriginalProducts
        {
            get { return _originalProducts; }
        }

        public List<FloorPlanItemViewModel> FloorPlans
        {
            get { return _floorPlanVms; }
        }

        public List<CatalogItemViewModel> Items
        {
            get
            {
                var result = new List<CatalogItemViewModel>();
                // Builds a new tree on every get, with one StoreyItemViewModel for each floor plan
                // that holds at least one accepted main product.
                var groupByOriginalProducts = OriginalProducts.GroupBy(product => product.FloorPlan.Id);
                foreach (var products in groupByOriginalProducts)
                {
                    result.Add(new StoreyItemViewModel(products, this, new DrawingHighlight()));
                }

                return result;
            }
        }


        /// <summary>
        /// Called with the row of cells and the index of the cell that changed; every other cell
        /// receives that cell through OnInGroupNodeCheckChanged.
        /// </summary>
        public void UpdateItmesRow(int index, List<OcurrenceItemViewModel> row)
        {
            if (_bUpdateItemsRow_Function_IsLocked)
            {
                return;
            }

            // Set before the loop, so any call made back into this method from the notified cells
            // returns at once instead of recursing.
            _bUpdateItemsRow_Function_IsLocked = true;
            for (var i = 0; i < row.Count; i++)
            {
                if (i != index)
                {
                    row[i].OnInGroupNodeCheckChanged(row[index]);
                }
            }

            _bUpdateItemsRow_Function_IsLocked = false;
        }

        /// <summary>
        /// Throws KeyNotFoundException when the id is not a main product id seen by the
        /// constructor.
        /// </summary>
        public List<ProductNodeBase> GetNodesRow(Guid selectedObjectId)
        {
            return _productsByInitialProduct[selectedObjectId];
        }
    }

    internal class FloorPlanItemViewModel : ViewModelBase
    {
        private readonly FloorPlanNode _floorPlan;

        public FloorPlanItemViewModel(FloorPlanNode floorPlan)
        {
            _floorPlan = floorPlan;
        }


        public System.Windows.Media.SolidColorBrush BackgroundBrush { get; set; }

        public Guid Id
        {
            get { return _floorPlan.Id; }
        }

        public FloorPlanNode FloorPlan
        {
            get { return _floorPlan; }
        }

        public string Name
        {
            get { return _floorPlan.Name; }
        }

        public Guid StoreyId
        {
            get { return _floorPlan.Storey.Id; }
        }

        public string ToolTip
        {
            // Two-line tooltip: the storey name on the first line, the floor plan name on the
            // second.
            get { return $"{_floorPlan.Storey.Name}\n{_floorPlan.Name}"; }
        }

        public bool IsEvenStorey { get; set; }
    }

    /// <summary>
    /// Top tree node for one floor plan; it holds the accepted main products placed on that plan
    /// and groups them by runtime type.
    /// </summary>
    internal class StoreyItemViewModel : CatalogItemViewModel
    {
        private readonly ProductsFloorPlanOcurrenceDialogViewModel _owner;
        private readonly List<ProductNodeBase> _productsOfThisItem;
        private readonly string _name;

        public StoreyItemViewModel(IEnumerable<ProductNodeBase> products,
            ProductsFloorPlanOcurrenceDialogViewModel owner, IHighlight productHighlighter) : base(productHighlighter,
            null)
        {
            _productsOfThisItem = new List<ProductNodeBase>(products);
            // Items creates this node from a GroupBy group, which always has at least one element,
            // so index 0 exists.
            _name = _productsOfThisItem[0].FloorPlan.Name;
            _owner = owner;
            // Groups by exact runtime type, so a subclass forms its own group apart from its base
            // type.
            var productsByType = _productsOfThisItem.GroupBy(product => product.GetType());
            _Children = new List<CatalogItemViewModel>();
            foreach (var productsOfType in productsByType)
            {
                var entityType = productsOfType.First().GetMcEntityType();
                var localizedTypeName = ARRoot.App.EntityTypeNameProvider.GetLocalizedTypeName(entityType);
                _Children.Add(new ProductGroupItemViewModel(productsOfType.Key, localizedTypeName, this,
                    ProductHighlighter));
            }
        }

        public override ProductsFloorPlanOcurrenceDialogViewModel Owner
        {
            get { return _owner; }
        }

        public override string Name
        {
            get { return _name; }
        }

        public override List<ProductNodeBase> FiltredNodes
        {
            get { return _productsOfThisItem; }
        }


        /// <summary>
        /// Builds the cells only once, with one cell per floor-plan column, and each cell takes its
        /// starting state from the children at that column.
        /// </summary>
        public override void Initialize()
        {
            if (_Items == null)
            {
                _Items = new List<OcurrenceItemViewModel>();

                for (var i = 0; i < Owner.FloorPlans.Count; i++)
                {
                    _Items.Add(new OcurrenceItemViewModel(this, i,
                        GetIsIncluded_IntegratedFromAllChildrenItemsOfIndex(i)));
                }
            }
        }
    }

    internal class ProductGroupItemViewModel : CatalogItemViewModel
    {
        private readonly Type _type;
        private readonly string _name;

        /// <summary>
        /// Starts collapsed; the nodes it shows are not stored here but filtered from the parent
        /// each time.
        /// </summary>
        public ProductGroupItemViewModel(Type type, string name, CatalogItemViewModel parent, IHighlight productHighlighter) : base(productHighlighter, parent)
        {
            _type = type;
            IsExpanded = false;
            _name = name;
        }

        public override string Name
        {
            // Appends the current node count, so name X with 3 matching nodes reads X(3).
            get { return $"{_name}({FiltredNodes.Count})"; }
        }

        public override List<ProductNodeBase> FiltredNodes
        {
            get
            {
                // Recomputed on every access by exact type match, so the order follows the
                // parent's list; ObjectItemViewModel relies on this order for its index.
                return Parent.FiltredNodes.FindAll(node => node.GetType() == _type);
            }
        }

        /// <summary>
        /// Object children are created before the cells, so both use the same FiltredNodes snapshot
        /// count taken at this point.
        /// </summary>
        public override void Initialize()
        {
            if (_Children == null)
            {
                _Children = new List<CatalogItemViewModel>();
                var nodes = FiltredNodes;
                for (var i = 0; i < nodes.Count; i++)
                {
                    // Each child keeps only its position i in FiltredNodes and shows the group's
                    // name without the count.
                    _Children.Add(new ObjectItemViewModel(i, _name, this, ProductHighlighter));
                }
            }

            if (_Items == null)
            {
                _Items = new List<OcurrenceItemViewModel>();
                for (var i = 0; i < Owner.FloorPlans.Count; i++)
                {
                    _Items.Add(new OcurrenceItemViewModel(this, i,
                        GetIsIncluded_IntegratedFromAllChildrenItemsOfIndex(i)));
                }
            }
        }
    }

    /// <summary>
    /// Leaf node for a single product, found by its position in the parent's filtered list.
    /// </summary>
    internal sealed class ObjectItemViewModel : CatalogItemViewModel
    {
        private readonly int _nodeIndex;
        private readonly string _name;


        public ObjectItemViewModel(int node, string name, CatalogItemViewModel parent, IHighlight productHighlighter) : base(productHighlighter, parent)
        {
            // Registers itself with the owning dialog, so ObjectItems grows each time a group node
            // runs Initialize for the first time.
            Owner.ObjectItems.Add(this);
            _nodeIndex = node;
            _name = name;
        }

        public override string Name
        {
            get { return _name; }
        }

        public override List<ProductNodeBase> FiltredNodes
        {
            get
            {
                // Reads the parent's list again on each access; if the parent's nodes change, the
                // index may point to another product or go out of range.
                var result = new List<ProductNodeBase>() {Parent.FiltredNodes[_nodeIndex]};
                return result;
            }
        }


        /// <summary>
        /// Leaf cells are created without an initial included state, unlike the group and storey
        /// cells, which take theirs from their children.
        /// </summary>
        public override void Initialize()
        {
            if (_Items == null)
            {
                _Items = new List<OcurrenceItemViewModel>();
                for (var i = 0; i < Owner.FloorPlans.Count; i++)
                {
                    _Items.Add(new OcurrenceItemViewModel(this, i));
                }
            }
        }
    }
}
