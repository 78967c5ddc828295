namespace Pelvira.Architecture.ViewModels
{
   using System;
   using System.Collections.Generic;

   using Pelvira.AplicationServices;

   /// <summary>
   /// Applies the ticked and cleared occurrence cells to the drawing when the dialog is confirmed.
   /// </summary>
   internal class OccurenceDialogDisplayer
   {
      private readonly ProductsFloorPlanOcurrenceDialogViewModel _vm;

      public OccurenceDialogDisplayer(ProductsFloorPlanOcurrenceDialogViewModel vm)
      {
         this._vm = vm;
      }

      public void UpdateState()
      {
         var nodeStorey2Erase = new List<ProductNodeBase>();
         foreach (var item in this._vm.ObjectItems)
         {
            //сначала обрабатываем главные вхождения и собираем вхождения, с которых была снята галочка
            foreach (var o in item.Items)
            {
               if (o.IsStateChanged)
               {
                  if (o.Included.HasValue && o.Included.Value)
                  {
                     if (o.IsMaster)
                     {
                        // Copies the object itself onto the ticked plan and records the new node
                        // in the object's row so later lookups see it.
                        var newNode = o.TreeNode.CopyTo(this._vm.FloorPlans[o.Index].FloorPlan);
                        if (newNode != null)
                        {
                           //достаем тот объект для которого был добавлен + в целую строку                              
                           this._vm.GetNodesRow(o.TreeNode.Id)[o.Index] = newNode;

                           // Only plans placed on the drawing get the copy placed on the
                           // drawing.
                           if (this._vm.FloorPlans[o.Index].FloorPlan.IsOnDrawing)
                           {
                              newNode.PlaceOnDrawing();
                           }
                        }
                     }
                  }
                  else
                  {
                     if (o.Included.HasValue && !o.Included.Value && o.Node != null)
                     {
                        // Removal is deferred until all rows are processed, so nodes still used as
                        // copy sources are not erased midway.
                        nodeStorey2Erase.Add(o.Node);
                     }
                  }
               }
            }

            //затем обрабатываем зависимые вхождения
            foreach (var o in item.Items)
            {
               if (!o.IsStateChanged)
               {
                  continue;
               }

               if (o.Included.HasValue && o.Included.Value && !o.IsMaster)
               {
                  // A dependent cell copies from the master plan of the same storey, whose node is
                  // read from the row, where a master ticked above has put its new copy; without
                  // one nothing is created.
                  var masterIndex = item.GetMasterNodeIndex(o.Index);
                  if (masterIndex >= 0)
                  {
                     var newNode = this._vm.GetNodesRow(o.TreeNode.Id)[masterIndex].CopyTo(this._vm.FloorPlans[o.Index].FloorPlan);
                     if (newNode != null)
                     {
                        //достаем тот объект для которого был добавлен + в целую строку                              
                        this._vm.GetNodesRow(o.TreeNode.Id)[o.Index] = newNode;

                        if (this._vm.FloorPlans[o.Index].FloorPlan.IsOnDrawing)
                        {
                           newNode.PlaceOnDrawing();
                        }
                     }
                  }
               }
            }
         }

         foreach (var storeyNode in nodeStorey2Erase)
         {
            storeyNode.Erase();
         }
      }
   }
}
