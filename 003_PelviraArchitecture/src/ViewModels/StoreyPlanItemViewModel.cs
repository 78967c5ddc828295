namespace Pelvira.Architecture.ViewModels
{
   using System;
   using System.Windows.Media;
   using Pelvira.AplicationServices;
   using Pelvira.Wpf.ViewModels;

   /// <summary>
   /// ViewModel для представления плана этажа. 
   /// </summary>
   /// <seealso cref="Multicad.Wpf.ViewModels.ViewModelBase" />
   internal class StoreyPlanItemViewModel : ViewModelBase
   {
      /// <summary>
      /// Хранит план этажа.
      /// </summary>
      private readonly StoreyPlanNode _storeyPlan;
            
      /// <summary>
      /// Инициализирует новый экземпляр класса <see cref="StoreyPlanItemViewModel"/>.
      /// </summary>
      /// <param name="storeyPlan">План этажа.</param>
      public StoreyPlanItemViewModel(StoreyPlanNode storeyPlan)
      {
         // Not null-checked; Id, Name and ToolTip all dereference the plan.
         this._storeyPlan = storeyPlan;
      }

      /// <summary>
      /// Возвращает подсветку значка.
      /// </summary>
      public SolidColorBrush BackgroundBrush { get; set; }

      /// <summary>
      /// Возвращает идентификатор плана этажа.
      /// </summary>
      public Guid Id
      {
         get
         {
            return this._storeyPlan.Id;
         }
      }

      /// <summary>
      /// Возвращает план этажа.
      /// </summary>
      public StoreyPlanNode StoreyPlan
      {
         get
         {
            return this._storeyPlan;
         }
      }

      /// <summary>
      /// Возвращает имя плана этажа, к которому относится этот эдемент.
      /// </summary>
      public string Name
      {
         get
         {
            return this._storeyPlan.Name;
         }
      }

      /// <summary>
      /// Возвращает идентификатор этажа.
      /// </summary>
      public Guid StoreyId
      {
         get
         {
            return this._storeyPlan.Storey.Id;
         }
      }

      /// <summary>
      /// Возвращает строку всплывающей подсказки. 
      /// </summary>
      public string ToolTip
      {
         get
         {
            // The newline puts storey and plan names on separate tooltip lines.
            return string.Format("{0}\n{1}", this._storeyPlan.Storey.Name, this._storeyPlan.Name);
         }
      }

      /// <summary>
      /// Возвращает флаг четности этажа.
      /// </summary>
      public bool IsEvenStorey { get; set; }
   }
}
