namespace Pelvira.Architecture.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Media;

    using Pelvira.AplicationServices;
    using Pelvira.Wpf.ViewModels;

    /// <summary>
    /// Базовый класс для отображения вхождений объектов на планы этажей.
    /// </summary>
    internal abstract class CatalogItemViewModel : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// Родительский вьюмодель.
        /// </summary>
        private readonly CatalogItemViewModel _parent;

        /// <summary>
        /// "Подсветчик" объектов, выделяемых в окне чертежа.
        /// </summary>
        protected readonly IHighlight ProductHighlighter;

        /// <summary>
        /// Хранит список объетов для создания ячеек со свойствами.
        /// </summary>
        protected List<OcurrenceItemViewModel> _Items;

        /// <summary>
        /// Хранит список(массив) вхождений для включения в ячейках.
        /// </summary>
        protected List<CatalogItemViewModel> _Children;

        /// <summary>
        /// Хранит флаг "выбранности".
        /// </summary>
        private bool _isSelected;

        #endregion

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="CatalogItemViewModel"/>.
        /// </summary>
        /// <param name="objectHighlighter">Хранит "подсветчик" объектов выделенных в окне чертежа.</param>
        protected CatalogItemViewModel(IHighlight objectHighlighter)
        {
            IsExpanded = true;
            ProductHighlighter = objectHighlighter;
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="CatalogItemViewModel"/>.
        /// </summary>
        /// <param name="parent">Родительский <see cref="CatalogItemViewModel"/></param>
        /// <param name="objectHighlighter">"Подсветчик" объектов, выделяемых в окне чертежа. </param>
        protected CatalogItemViewModel(IHighlight objectHighlighter, CatalogItemViewModel parent) : this(objectHighlighter)
        {
            _parent = parent;
        }

        /// <summary>
        /// Гетер, что определяет список объектов по заданным PlanNode'ам.
        /// </summary>
        public abstract List<ProductNodeBase> FiltredNodes { get; }

        /// <summary>
        /// Свойство, что возвращает или устанавливает флаг раскрытия узла дерева элементов
        /// для создания строк вхождений.
        /// </summary>
        public bool IsExpanded { get; set; }

        /// <summary>
        /// Возвращает или устанавливает свойство, отвечающее за выделение элемента.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return this._isSelected;
            }

            set
            {
                this._isSelected = value;

                if (this._isSelected)
                {
                    //// Если выделение включено, выделяем соответствующий узксел на чертеже
                    this.ProductHighlighter.Highlight(this.FiltredNodes);
                }
            }
        }

        /// <summary>
        /// Возвращает или устанавливает изображение элемента.
        /// </summary>
        public ImageSource Image{ get; set; }

        /// <summary>
        /// Возвращает владельца.
        /// </summary>
        /// <value>
        /// Владелец.
        /// </value>
        public virtual ProductsFloorPlanOcurrenceDialogViewModel Owner
        {
            get
            {
                if (Parent != null)
                {
                    return Parent.Owner;
                }

                return null;
            }
        }

        /// <summary>
        /// Возвращает наименование.
        /// </summary>
        public virtual string Name { get { return string.Empty; } }

        /// <summary>
        /// Возвращает родителя.
        /// </summary>
        /// <value>
        /// Родителя.
        /// </value>
        public CatalogItemViewModel Parent
        {
            get
            {
                return _parent;
            }
        }

        /// <summary>
        /// Возвращает идентификатор плана этажа к которому относится этот объект.
        /// </summary>
        /// <value>
        /// Идентификатор плана этажа к которому относится этот объект.
        /// </value>
        public virtual Guid StoreyPlanId
        {
            get
            {
                if (Parent != null)
                {
                    return Parent.StoreyPlanId;
                }

                return Guid.Empty;
            }
        }

        /// <summary>
        /// Возвращает подчиненные объекты.
        /// </summary>
        public virtual List<CatalogItemViewModel> Children
        {
            get
            {
                // Lazy: the tree is built the first time the UI reads Children or Items.
                Initialize();

                return _Children;
            }
        }

        /// <summary>
        /// Возвращает список вхождений для нажатия.
        /// </summary>
        public List<OcurrenceItemViewModel> Items
        {
            get
            {
                Initialize();

                return _Items;
            }
        }

        #region Methods
      /// <summary>
      /// Метод рекурсивной инициализации.
      /// </summary>
      public virtual void Initialize()
      {
      }

        /// <summary>
        /// Получает объединенное состояние.
        /// </summary>
        /// <param name="index">Хранит отвечающий за планов этажей</param>
        /// <returns>
        /// Состояние ячейки.
        /// </returns>
        public bool? GetIsIncluded_IntegratedFromAllChildrenItemsOfIndex(int index)
        {
            // Cells of a leaf have no combined value and stay indeterminate.
            if (Children == null || Children.Count == 0)
            {
                return null;
            }

            bool? result = Children[0].Items[index].Included;

            for (int i = 1; i < Children.Count; i++)
            {
                // Any disagreement among children makes the column indeterminate, e.g. true, true,
                // false gives null.
                if (result != Children[i].Items[index].Included)
                {
                    result = null;
                    break;
                }
            }

            return result;
        }
        
        /// <summary>
        /// Отправляет уведомления при изменении ячейки вхождения.
        /// </summary>
        /// <param name="fromChildren">
        /// Хранит флаг показывающий откуда пришло событие: <c> true </c> - из дочернего объекта,
        ///  <c>false</c> текущего объекта.
        /// </param>
        /// <param name="index"> Хранит отвечающий за планов этажей </param>
        public void OnCheckChanged(bool fromChildren, int index)
        {
            if (fromChildren)
            {
                // Skip refresh in the column this node itself is pushing down, otherwise each
                // child's change would recompute a mixed state mid-update.
                if (_lockRefresh == index)
                {
                    return;
                }

                RefreshCheck(index);

                return;
            }

            //если состояние ячейки изменено - меняем также состояния ячеек дочерних объектов
            if (Items[index].Included.HasValue && Children != null && Children.Count > 0)
            {
                var bCheck = Items[index].Included;

                // Previous lock is restored, so nested pushes on other columns keep their own
                // lock.
                var tmpLock = _lockRefresh;
                _lockRefresh = index;

                foreach (var item in Children)
                {
                    item.Items[index].Included = bCheck;
                }

                _lockRefresh = tmpLock;
            }

            //выждый должен добавить/удалить в таблицу данного этажа вхождение аналогчиное уровню 1 с главнм вхождением
            //обновление View необходимо, так как мы не знаем на одном уровне смотрим или на втором
            if (Items[index].Included.HasValue && !Items[index].IsIntegralSwitch)
            {
               Owner.UpdateItmesRow(index, this.Items);
            }

            if (Parent != null)
            {
                // Propagates upward so parents recompute their combined state for this column.
                Parent.OnCheckChanged(true, index);
            }
        }
       

        /// <summary>
        /// Получает главный індекс.
        /// </summary>
        /// <param name="curentItemIndex">Хранит текущий индекс.</param>
        /// <returns>
        /// Возвращает индекс главного узла.
        /// </returns>
        /// <remarks>
        /// Хранит отвечающий за планов этажей </remarks>
        public int GetMasterNodeIndex(int curentItemIndex)
        {
            var curItem = Items[curentItemIndex];
            var currItems = Items;

            for (int i = 0; i < currItems.Count; i++)
            {
                // The master is the cell of another plan on the same storey; the first one found
                // is used, and -1 means the storey has none.
                if (i != curentItemIndex && curItem.StoreyId == currItems[i].StoreyId && currItems[i].IsMaster)
                {
                    return i;
                }
            }

            return -1;
        }
        #endregion


        #region Helpers

        /// <summary>
        /// Хранит переменную блокировки.
        /// </summary>
        private int _lockRefresh = -1;

        /// <summary>
        /// Приватный метод, обновляющий ячейку состояния нажатия вхождение относительно дочерних объектов.
        /// </summary>
        /// <param name="index"> Хранит отвечающий за планов этажей </param>
        private void RefreshCheck(int index)
        {
            Items[index].Included = GetIsIncluded_IntegratedFromAllChildrenItemsOfIndex(index);
        }
        #endregion
    }
}
