namespace Pelvira.Architecture.ViewModels
{
    using System.Collections.Generic;

    using Pelvira.AplicationServices;

    /// <summary>
    /// ViewModel для для отображения объекта
    /// </summary>
    internal sealed class ObjectItemViewModel : CatalogItemViewModel
    {
        /// <summary>
        /// Хранит индекс вхождения объекта на план этажа.
        /// </summary>
        private readonly int _nodeIndex;

        /// <summary>
        /// Хранит наименование типа объекта.
        /// </summary>
        private readonly string _name;

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="ObjectItemViewModel"/>.
        /// </summary>
        /// <param name="node">Индекс вхождения объекта.</param>
        /// <param name="name">Наименование.</param>
        /// <param name="parent">Родитель данного объеката вьюмодели. </param>
        /// <param name="objectHighlighter">"Подсветчик" объектов, выделяемых в окне чертежа. </param>
        public ObjectItemViewModel(int node, string name, CatalogItemViewModel parent, IHighlight objectHighlighter)
            : base(objectHighlighter, parent)
        {
            // Registers itself with the dialog through the parent chain, so the parent must
            // already be attached to an owner.
            Owner.ObjectItems.Add(this);
            this._nodeIndex = node;
            _name = name;
        }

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
                return this._name;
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
                var res = new List<StoreyObjectNode> { Parent.FiltredNodes[this._nodeIndex] };
                return res;
            }
        }

        /// <summary>
        /// Инициализирует данный вьюмодель в соответствии со структурой документа и фильтрами.
        /// </summary>
        public override void Initialize()
        {
            if (_Items == null)
            {
                _Items = new List<OcurrenceItemViewModel>();
                for (int i = 0; i < this.Owner.StoreyPlans.Count; i++)
                {
                    // Leaf cells are created without an initial state, since there are no children
                    // to combine.
                    _Items.Add(new OcurrenceItemViewModel(this, i));
                }
            }
        }
    }
}
