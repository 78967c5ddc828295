namespace Pelvira.Architecture.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Media;
    using Pelvira.AplicationServices;
    using Pelvira.Wpf.ViewModels;

    /// <summary>
    /// ViewModel для диалога отображения вхождений объектов на планах этажей. 
    /// </summary>
    internal class ObjectsStoreyPlanOcurrenceDialogViewModel : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// Хранит список объектов для создания ItemsControl по строкам. 
        /// </summary>
        private readonly List<ObjectItemViewModel> _objectItems = new List<ObjectItemViewModel>();

        /// <summary>
        /// Хранит список планов этажей для которых отображаются вхождения объектов.
        /// </summary>
        private readonly List<StoreyPlanItemViewModel> _storeyPlans = new List<StoreyPlanItemViewModel>();
        /// <summary>
        /// Хранит объекты по которым достраиваются вхождения для планов этажей
        /// </summary>
        private readonly List<StoreyObjectNode> _originalNodes = new List<StoreyObjectNode>();
        /// <summary>
        /// Хранит словарь объектов подходящих под план этажа.
        /// </summary>
        private readonly Dictionary<Guid, List<StoreyObjectNode>> _objectsByInitialObject =
            new Dictionary<Guid, List<StoreyObjectNode>>();
        /// <summary>
        /// Хранит словарь, где ключом является идентификатор плана этажа, а значением его индекс в списке
        /// <see cref="_storeyPlans"/>.
        /// </summary>
        private readonly Dictionary<Guid, int> _storeyPlanIdToIndex = new Dictionary<Guid, int>();
        /// <summary>
        /// Хранит индекс текущего плана этажа.
        /// </summary>
        private readonly int _currentStoreyPlanItemIndex;
        /// <summary>
        /// Хранит состояние в котором метод <see cref="UpdateItmesRow"/> не выполняется.
        /// </summary>
        /// <remarks>
        /// Метод <see cref="UpdateItmesRow"/> вызывается неоднократно во время установки/снятия
        /// <see cref="OcurrenceItemViewModel.Included"/>. Поэтому алгоритм работы метода выполняется только если
        /// <see cref="_inRowinformState"/> равно <c>false</c>. 
        /// </remarks>
        private bool _inRowinformState;
        #endregion

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="ObjectsStoreyPlanOcurrenceDialogViewModel"/>.
        /// </summary>
        /// <param name="building">Здание.</param>
        /// <param name="storeyObjects">Объекты для которых отображаются вхождения.</param>
        internal ObjectsStoreyPlanOcurrenceDialogViewModel(
            BuildingNode building, IEnumerable<StoreyObjectNode> storeyObjects)
        {
            // Reuses the array if the caller already passed one, so the sequence is enumerated
            // only once.
            var nodes = storeyObjects as StoreyObjectNode[] ?? storeyObjects.ToArray();
            if (!nodes.Any())
            {
                // With no objects the dialog stays empty and the current plan index stays 0.
                return;
            }
            
            var storeys = ARRoot.GetStoreysRangedByLevel(building);

            //// Сохраняем порядок этажей, чтобы можно было сортировать по ним вхождения.
            var dictStoreys = new Dictionary<Guid, int>();
            for (var i = 0; i < storeys.Count; i++)
            {
                // Position of each storey in elevation order, used both for sorting plans and for
                // the even/odd row shading.
                dictStoreys[storeys[i].Id] = i;
            }

            var storeyNodes = building.Storeys.SelectMany(s => s.StoreyPlans);
            var storeyPlans = storeyNodes.OfType<StoreyPlanNode>().ToList();

            //// Сортируем планы этажей по порядку этажей, основной план этажа ставим первым.
            storeyPlans.Sort(
                (x, y) =>
                {
                    // Plans of the same storey keep the main plan first; the comparer never
                    // returns 0 for different storeys, so storeys must be distinct in dictStoreys
                    // or the lookup throws.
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

                    var indexX = dictStoreys[x.Storey.Id];
                    var indexY = dictStoreys[y.Storey.Id];

                    return (indexX > indexY) ? 1 : -1;
                });

            foreach (var sp in storeyPlans)
            {
                this._storeyPlans.Add(new StoreyPlanItemViewModel(sp)
                                          {
                                              IsEvenStorey =
                                                  dictStoreys[sp.Storey.Id] % 2 == 0
                                          });
            }

            //// Сопоставляем номера вхождений с индексами в номерами в массиве.
            for (var i = 0; i < this._storeyPlans.Count; i++)
            {
                this._storeyPlans[i].BackgroundBrush = Brushes.Transparent;

                // The plan of the first selected object is taken as the current one; other
                // objects' plans are not considered.
                if (this._storeyPlans[i].Id == nodes.First().StoreyPlan.Id)
                {
                    this._currentStoreyPlanItemIndex = i;
                }

                this._storeyPlanIdToIndex[this._storeyPlans[i].Id] = i;
            }

            ////В словарь по идентификаторам вхождений записываем массив объектов для определенного вхождения
            foreach (var node in nodes)
            {
                var position = node.Position;
                if (position == null)
                {
                    continue;
                }

                var objectsInSP = position.GetStoreyObjects();
                var mainObject = node.MainObject;
                // One slot per plan column, null where the object has no occurrence; slots are
                // indexed like _storeyPlans.
                var entityBySPList = new List<StoreyObjectNode>(this._storeyPlans.Count);

                for (var i = 0; i < this._storeyPlans.Count; i++)
                {
                    entityBySPList.Add(null);
                }

                // Keyed by main object id, so several selected occurrences of one object share and
                // overwrite one row.
                this._objectsByInitialObject[mainObject.Id] = entityBySPList;

                var success = true;

                foreach (var node1 in objectsInSP)
                {
                    int spindex;
                    if (!this._storeyPlanIdToIndex.TryGetValue(node1.StoreyPlan.Id, out spindex))
                    {
                        // An occurrence on a plan outside this building drops the object from the
                        // list, though its partly filled row stays in the dictionary.
                        success = false;
                        break;
                    }

                    this._objectsByInitialObject[mainObject.Id][spindex] = node1;
                }

                if (success)
                {
                    this._originalNodes.Add(mainObject);
                }
            }
        }

        /// <summary>
        /// Возвращает список объектов для создания ItemControl работающего в режиме отображения в строку. 
        /// </summary>
        public List<ObjectItemViewModel> ObjectItems
        {
            get
            {
                return this._objectItems;
            }
        }

        /// <summary>
        /// Возвращает индекс текущего плана этажа. 
        /// </summary>
        public int CurrentStoreyPlanItemIndex
        {
            get
            {
                return this._currentStoreyPlanItemIndex;
            }
        }

        /// <summary>
        /// Возвращает список объектов по которым достраиваются вхождения.
        /// </summary>
        internal List<StoreyObjectNode> OriginalNodes
        {
            get
            {
                return this._originalNodes;
            }
        }

        /// <summary>
        /// Возвращает список планов этажей для отображения вхождений. 
        /// </summary>
        public List<StoreyPlanItemViewModel> StoreyPlans
        {
            get
            {
                return this._storeyPlans;
            }
        }

        /// <summary>
        /// Возвращает список корневых объектов для представления TreeView, где будут отображаться вхождения. 
        /// </summary>
        public List<CatalogItemViewModel> Items
        {
            get
            {
                var result = new List<CatalogItemViewModel>();

                // Builds new view models on every read, so each access yields a fresh tree with
                // fresh occurrence state.
                var groups = this.OriginalNodes.GroupBy(
                    originalNode => originalNode.StoreyPlan.Id);

                foreach (var group in groups)
                {
                    result.Add(new StoreyItemViewModel(group, this, new DrawingHighlight()));
                }

                return result;
            }
        }

        /// <summary>
        /// Обновляет вид строки.
        /// </summary>
        /// <param name="index"> Индекс вхождения на которое произошло нажатие. </param>
        /// <param name="row"> Вся строка в которой произошло нажатие на индекс <paramref name="index"/></param>
        /// <remarks>
        /// Метод выполняется во время снятия или установки состояний для <see cref="OcurrenceItemViewModel"/>,
        /// но при этом алгоритм выполняется только если <see cref="_inRowinformState"/> равен <c>false</c>.
        /// </remarks> 
        public void UpdateItmesRow(int index, List<OcurrenceItemViewModel> row)
        {
            if (this._inRowinformState)
            {
                return;
            }

            // Re-entrancy guard: notifying the other cells changes their state and would call back
            // here; the flag stops that recursion.
            this._inRowinformState = true;

            for (var i = 0; i < row.Count; i++)
            {
                if (i != index)
                {
                    row[i].OnInGroupNodeCheckChanged(row[index]);
                }
            }

            this._inRowinformState = false;
        }

        /// <summary>
        /// Возвращает целую стоку вариантов вхождений для объекта по указанному идентификатору. 
        /// </summary>
        /// <param name="selectedObjectId"> Идентификатор объекта. </param>
        /// <returns>
        /// Возвращает целую строку вариантов вхождений для объекта по указанному идентификатору. 
        /// </returns>
        public List<StoreyObjectNode> GetNodesRow(Guid selectedObjectId)
        {
            // Throws KeyNotFoundException for an id that was never registered in the constructor.
            return this._objectsByInitialObject[selectedObjectId];
        }
    }
}
