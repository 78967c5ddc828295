namespace Pelvira.Architecture.ViewModels
{
   using System;
   using System.Collections.Generic;
   using System.Linq;

   using Pelvira.AplicationServices;

   /// <summary>
   /// ViewModel для отображения группы объекта.
   /// </summary>
   internal class ObjectGroupItemViewModel : CatalogItemViewModel
    {
      /// <summary>
      /// Хранит тип объекта.
      /// </summary>
      private readonly Type _type;

      /// <summary>
      /// Хранит наименование типа объекта.
      /// </summary>
      private readonly string _name;

      /// <summary>
      /// Инициализирует новый экземпляр класса <see cref="ObjectGroupItemViewModel"/>.
      /// </summary>
      /// <param name="type"> Тип объекта. </param>
      /// <param name="name">Наименование типа объекта.</param>
      /// <param name="parent"> Родитель данного объекта вьюмодели. </param>
      /// <param name="objectHighlighter">"Подсветчик" объектов, выделяемых в окне чертежа. </param>
      public ObjectGroupItemViewModel(
         Type type, string name, CatalogItemViewModel parent, IHighlight objectHighlighter)
         : base(objectHighlighter, parent)
        {
            _type = type;
         // Groups start collapsed, unlike the base default which expands every node.
         this.IsExpanded = false;
         this._name = name;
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
            // Count is recomputed on each read from the parent's current objects.
            return string.Format("{0}({1})", this._name, FiltredNodes.Count);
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
                // Exact type match: objects of derived types do not fall into a base type's group.
                return Parent.FiltredNodes.FindAll(node => node.GetType() == _type);
            }
        }

      #region Methods

      /// <summary>
      /// Инициализирует данный вьюмодель в соответствии со структурой документа и фильтрами.
      /// </summary>
      /// <remarks>
      /// Каждая строка вхождений создается для конкретного объекта типа <see cref="StoreyObjectNode"/>, выделенного
      /// командой вхождений, но в то же время удовлетворяющего фильтрам этого диалога.
      /// </remarks>
      public override void Initialize()
        {
         // Children must be built before Items, because the combined cell state reads the
         // children's cells.
         if (this._Children == null)
         {
            _Children = new List<CatalogItemViewModel>();

            var filtredNodes = FiltredNodes;
            for (var i = 0; i < filtredNodes.Count; i++)
            {
               //// Передача номера вхождения, Name, по которым будет создаваться строка вхождений.
               _Children.Add(new ObjectItemViewModel(i, this._name, this, this._ObjectHighlighter));
            }
         }

         if (this._Items == null)
         {
            _Items = new List<OcurrenceItemViewModel>();
            for (int i = 0; i < Owner.StoreyPlans.Count; i++)
            {
               //// Передача номера вхождения, PlanNode, по которым будет создаваться строка вхождений.
               _Items.Add(new OcurrenceItemViewModel(this, i, GetIntegratedChildValue(i)));
            }
         }
      }

        #endregion
    }
}
