namespace Pelvira.Architecture.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Pelvira.AplicationServices;

    /// <summary>
    /// ViewModel для отображения вхождений для каждого плана этажа объектов.
    /// </summary>
    internal class StoreyItemViewModel : CatalogItemViewModel
    {
        /// <summary>
        /// Хранит владельца этого вьюмодела
        /// </summary>
        private readonly ObjectsStoreyPlanOcurrenceDialogViewModel _owner;

        /// <summary>
        /// Хранит списко объектов из одного плана этажа, для которого отображаются вхождения.
        /// </summary>
        private readonly List<StoreyObjectNode> _objectOfThisItem;

        #region Constructors

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="StoreyItemViewModel"/>.
        /// </summary>
        /// <param name="objects4Plan">Объекты для плана этажа. </param>
        /// <param name="owner">Владелец этого вьюмодела. </param>
        /// <param name="objectHighlighter">"Подсветчик" объектов, выделяемых в окне чертежа. </param>
        public StoreyItemViewModel(
           IEnumerable<StoreyObjectNode> objects4Plan, ObjectsStoreyPlanOcurrenceDialogViewModel owner, IHighlight objectHighlighter)
            : base(objectHighlighter)
        {
            //// Получение списка объектов определенного PlanNode
            this._objectOfThisItem = new List<StoreyObjectNode>(objects4Plan);

            //// Сохраняется PlanNode первого объекта в списке.
            this.Node = this._objectOfThisItem[0].StoreyPlan;

            this._owner = owner;

            //// Группируем объекты по типам.
            var typedGroups = from objNode in this._objectOfThisItem
                              group objNode by objNode.GetType();

            this._Children = new List<CatalogItemViewModel>();
            foreach (var typedGroup in typedGroups)
            {
                //объекты в группе все одинаковые - достаточно созадть узел для одного
                var type = typedGroup.First().GetMcEntityType();
                var typeName = ARRoot.App.EntityTypeNameProvider.GetLocalizedTypeName(type);
                this._Children.Add(
                    new ObjectGroupItemViewModel(typedGroup.Key, typeName, this, this._ObjectHighlighter));                
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Возвращает идентификатор плана этажа к которому относится этот объект.
        /// </summary>
        /// <value>
        /// Идентификатор плана этажа к которому относится этот объект.
        /// </value>
        public override Guid StoreyPlanId
        {
            get
            {
                return this.Node.Id;
            }
        }

        /// <summary>
        /// Возвращает хозяина этого вьюмодела.
        /// </summary>
        public override ObjectsStoreyPlanOcurrenceDialogViewModel Owner
        {
            get
            {
                return _owner;
            }
        }

        /// <summary>
        /// Возвращает или задает план этажа
        /// </summary>
        public FloorPlanNodeBase Node { get; set; }

        /// <summary>
        /// Возвращает наименование.
        /// </summary>
        /// <value>
        /// Наименование.
        /// </value>
        public override string Name
        {
            get
            {
                return Node.Name;
            }
        }

        /// <summary>
        /// Возвращает объекты для планов этажей.
        /// </summary>
        /// <value>
        /// Объекты для планов этажей.
        /// </value>
        public override List<StoreyObjectNode> FiltredNodes
        {
            get
            {
                return _objectOfThisItem;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Инициализирует данный вьюмодель в соответствии со структурой документа и фильтрами.
        /// </summary>
        public override void Initialize()
        {
            if (_Items == null)
            {
                _Items = new List<OcurrenceItemViewModel>();
                // One occurrence cell per plan column; each starts from the combined state of the
                // children in that column.
                for (int i = 0; i < this.Owner.StoreyPlans.Count; i++)
                {
                    //// Передача номера вхождения, PlanNode, по которым будет создаваться строка вхождений.
                    _Items.Add(new OcurrenceItemViewModel(this, i, GetIntegratedChildValue(i)));
                }
            }
        }

        #endregion
    }
}
