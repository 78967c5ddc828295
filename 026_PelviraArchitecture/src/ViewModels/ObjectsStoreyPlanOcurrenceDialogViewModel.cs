/*
 * Builds the data behind a dialog that shows, for a set of storey objects, which storey plans of a
 * building hold an object for each object's position. The constructor orders all of the building's
 * storey plans by storey rank, with the main plan first within a storey, and wraps each plan in a
 * StoreyPlanItemViewModel. It then builds one row per main object, whose cells line up with that
 * plan order and hold the object on each plan or null. Catalog items grouped by storey plan are
 * built on demand from the collected main objects, and UpdateItmesRow carries a check change
 * across one row of occurrence items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Pelvira;
using Pelvira.Architecture.Tools;
using Pelvira.Wpf.ViewModels;

namespace Pelvira.Architecture.ViewModels
{
    internal class ObjectsStoreyPlanOcurrenceDialogViewModel : ViewModelBase
    {
        #region Private Fields

        /// <summary>
        /// Index in StoreyPlans of the first occurrence's plan. It stays 0 when no plan matches or
        /// the input is empty.
        /// </summary>
        private readonly int _currentStoreyPlanItemIndex;

        /// <summary>
        /// Maps a main object's Id to its row, whose length equals StoreyPlans.Count; cell i
        /// belongs to StoreyPlans[i].
        /// </summary>
        private readonly Dictionary<Guid, List<StoreyObjectNode>> _objectsByInitialObject = new Dictionary<Guid, List<StoreyObjectNode>>();

        /// <summary>
        /// Maps a storey plan's Id to its column index in StoreyPlans.
        /// </summary>
        private readonly Dictionary<Guid, int> _storeyPlanIdToIndex = new Dictionary<Guid, int>();

        /// <summary>
        /// Main objects whose rows could be fully placed, each held once.
        /// </summary>
        private readonly List<StoreyObjectNode> _originalNodes = new List<StoreyObjectNode>();
        private readonly List<ObjectItemViewModel> _objectItems = new List<ObjectItemViewModel>();
        private readonly List<StoreyPlanItemViewModel> _storeyPlans = new List<StoreyPlanItemViewModel>();

        /// <summary>
        /// Set while UpdateItmesRow is working, so nested calls triggered by its callbacks return
        /// at once.
        /// </summary>
        private bool _bUpdateItemsRow_Function_IsLocked;

        #endregion Private Fields


        #region Constructors

        internal ObjectsStoreyPlanOcurrenceDialogViewModel(BuildingNode building, IEnumerable<StoreyObjectNode> storeyObjects)
        {
            // Materializes the input once, so Any, First and the later loop do not enumerate the
            // source repeatedly; an array input is used as it is.
            StoreyObjectNode[] occurrences = storeyObjects as StoreyObjectNode[] ?? storeyObjects.ToArray();
            // Empty input leaves every list and map empty and the current index at 0.
            if (occurrences.Any() == false)
                return;



            // Ranks each storey by its position in the order GetStoreysRangedByLevel returns.
            IEnumerable<StandardStoreyNode> allStoreys = ARRoot.GetStoreysRangedByLevel(building);
            var dictStoreys = new Dictionary<Guid, int>();
            int iCounter = 0;
            foreach (StandardStoreyNode s in allStoreys)
            {
                dictStoreys[s.Id] = iCounter;
                iCounter++;
            }


            // OfType keeps only StoreyPlanNode instances from each storey's plans.
            IEnumerable<StoreyPlanNode> allStoreyPlans = building.Storeys.SelectMany(s => s.StoreyPlans).OfType<StoreyPlanNode>();
            List<StoreyPlanNode> lstStoreyPlans = allStoreyPlans.ToList();
            // Plans on the same storey put the main plan first; plans on different storeys sort by
            // storey rank. Example: storeys A (rank 0) and B (rank 1) with plans A-other, B-main
            // and A-main sort as A-main, A-other, B-main. List.Sort does not keep the input order
            // of plans that compare equal.
            lstStoreyPlans.Sort((x, y) =>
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
                                        // Every plan's storey must appear in the ranked storeys,
                                        // or the lookup throws KeyNotFoundException.
                                        int ix = dictStoreys[x.Storey.Id];
                                        int iy = dictStoreys[y.Storey.Id];
                                        if (ix > iy)
                                        {
                                            return 1;
                                        }
                                        return -1;
                                    });

            foreach (StoreyPlanNode storeyPlanNode in lstStoreyPlans)
            {
                // The parity of the storey's rank, so all plans of one storey share the flag. In
                // the example above the flags are true, true, false.
                this._storeyPlans.Add(new StoreyPlanItemViewModel(storeyPlanNode)
                                          {IsEvenStorey = (dictStoreys[storeyPlanNode.Storey.Id] % 2) == 0});
            }

            for (int i = 0; i < this._storeyPlans.Count; i++)
            {
                // Every plan item starts with a transparent background.
                this._storeyPlans[i].BackgroundBrush = Brushes.Transparent;
                if (this._storeyPlans[i].Id == occurrences.First().StoreyPlan.Id)
                {
                    this._currentStoreyPlanItemIndex = i;
                }
                this._storeyPlanIdToIndex[this._storeyPlans[i].Id] = i;
            }

            foreach (StoreyObjectNode occurrence in occurrences)
            {
                // Occurrences without a position are skipped and get no row.
                PositionNode position = occurrence.Position;
                if (position == null)
                    continue;
                IEnumerable<StoreyObjectNode> realObjects = position.GetStoreyObjects();
                StoreyObjectNode mainObject = occurrence.MainObject;
                // The row is prefilled with one null per plan, so the indexed assignments below
                // have a cell to write into.
                var objectsRow = new List<StoreyObjectNode>(this._storeyPlans.Count);
                for (int i = 0; i < this._storeyPlans.Count; i++)
                {
                    objectsRow.Add(null);
                }
                // The row is stored before it is filled, so an incomplete row can still be
                // retrieved through GetNodesRow. A later occurrence with the same main object
                // replaces the row.
                this._objectsByInitialObject[mainObject.Id] = objectsRow;

                bool bRowFullfiled = true;
                foreach (StoreyObjectNode node in realObjects)
                {
                    int iStoreyPlanIndex;
                    // An object on a plan outside this building's plans aborts the row. Cells
                    // filled before the break stay, but the main object is not added to
                    // OriginalNodes.
                    if (this._storeyPlanIdToIndex.TryGetValue(node.StoreyPlan.Id, out iStoreyPlanIndex) == false)
                    {
                        bRowFullfiled = false;
                        break;
                    }
                    // Example: with 3 plans and objects a and c on columns 0 and 2, the row
                    // becomes [a, null, c].
                    this._objectsByInitialObject[mainObject.Id][iStoreyPlanIndex] = node;
                }
                if (bRowFullfiled == false)
                    continue;
                // Occurrences that share a main object add it only once.
                if (this._originalNodes.Any(n => n.Id == mainObject.Id))
                    continue;
                this._originalNodes.Add(mainObject);
            }
        }

        #endregion Constructors


        #region Public Properties

        public List<ObjectItemViewModel> ObjectItems
        {
            get
            {
                return this._objectItems;
            }
        }

        public int CurrentStoreyPlanItemIndex
        {
            get
            {
                return this._currentStoreyPlanItemIndex;
            }
        }

        /// <summary>
        /// Returns the live list, not a copy.
        /// </summary>
        internal List<StoreyObjectNode> OriginalNodes
        {
            get
            {
                return this._originalNodes;
            }
        }

        public List<StoreyPlanItemViewModel> StoreyPlans
        {
            get
            {
                return this._storeyPlans;
            }
        }

        #endregion Public Properties


        #region Public Methods and Operators

        /// <summary>
        /// Builds a new list on every read. It groups the main objects by storey plan Id in order
        /// of first appearance, and each group gets its own new DrawingHighlight.
        /// </summary>
        public List<CatalogItemViewModel> Items
        {
            get
            {
                var list = new List<CatalogItemViewModel>();
                IEnumerable<IGrouping<Guid, StoreyObjectNode>> costumed = OriginalNodes.GroupBy(originalNode => originalNode.StoreyPlan.Id);
                foreach (IGrouping<Guid, StoreyObjectNode> storeyNode in costumed)
                {
                    list.Add(new StoreyItemViewModel(storeyNode, this, new DrawingHighlight()));
                }
                return list;
            }
        }

        /// <summary>
        /// Pushes the state of row[index] to every other cell through OnInGroupNodeCheckChanged.
        /// Example: in a row of 4 with index 1, cells 0, 2 and 3 are notified. The lock turns any
        /// nested call made during that loop into a no-op.
        /// </summary>
        public void UpdateItmesRow(int index, List<OcurrenceItemViewModel> row)
        {
            if (this._bUpdateItemsRow_Function_IsLocked)
                return;
            this._bUpdateItemsRow_Function_IsLocked = true;

            for (int i = 0; i < row.Count; i++)
            {
                if (i == index)
                    continue;
                OcurrenceItemViewModel ocurrenceItemViewModel = row[i];
                ocurrenceItemViewModel.OnInGroupNodeCheckChanged(row[index]);
            }

            this._bUpdateItemsRow_Function_IsLocked = false;
        }

        /// <summary>
        /// Returns the stored row itself, so changes to it affect this view model. An Id that never
        /// served as a main object throws KeyNotFoundException.
        /// </summary>
        public List<StoreyObjectNode> GetNodesRow(Guid selectedObjectId)
        {
            return _objectsByInitialObject[selectedObjectId];
        }

        #endregion Public Methods and Operators
    }
}
