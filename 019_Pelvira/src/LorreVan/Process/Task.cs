using System;

using Xbim.Common;
using ifc4 = Xbim.Ifc4;
using System.Collections.Generic;
using LorreVan.Internal;
using System.Linq;

namespace LorreVan.Process
{
    /// <summary>
    /// Задача для отдельного объекта, группы объектов или совокупности объектов многопрофильного пакета.
    /// </summary>
    public class Task : BaseObject
    {
		internal Task(Model model, ifc4.Interfaces.IIfcTask ifcTask) : base(model, ifcTask)
		{
		}

		/// <summary>
		/// Создание нового процесса
		/// </summary>
		public Task(Model model, string name) : base(model)
		{
			try
			{
				this.Name = name;
			}
			catch (Exception)
			{
				CancelObjectChange();
				throw;
			}
			finally
			{
				FinishObjectChange();
			}
		}

		/// <summary>
		/// Throws InvalidCastException if the wrapped entity is not a task.
		/// </summary>
		public new ifc4.Interfaces.IIfcTask Native { get { return (ifc4.Interfaces.IIfcTask)base.Native; } }
	
		/// <summary>
		/// Статус
		/// </summary>
		public string Status
		{
			get
			{
				var status = Native.Status;
				if (!status.HasValue)
					return null;
				return status.Value;
			}
			set
			{
				try
				{
					StartObjectChange();
					Native.Status = value;
				}
				catch (Exception)
				{
					CancelObjectChange();
					throw;
				}
				finally
				{
					FinishObjectChange();
				}
			}
		}

		/// <summary>
		/// Возвращает коллекцию дочерних задач для текущей.
		/// </summary>
		public IEnumerable<Task> GetChildTasks()
		{
			List<Task> result = new List<Task>();

			foreach (var nestedRel in Native.IsNestedBy)
			{
				// Child tasks are collected from every nesting relation, not only the first one.
				IEnumerable<Task> relatedTasks = Model.Objects<Task>(nestedRel.RelatedObjects.OfType<ifc4.Interfaces.IIfcTask>(), true);
				result.AddRange(relatedTasks);
			}

			return result;
		}

		/// <summary>
		/// Проверка, является ли текущий процесс одним из родителей указанного процесса
		/// </summary>
		/// <param name="childTask"> Дочерний процесс </param>
		/// <returns> true если childTask - дочерний элемент текущего процесса </returns>
		public bool IsNestedBy(Task childTask)
		{
			if (childTask == null)
				return false;

			bool result = false;

			foreach (var rel in Native.IsNestedBy)
			{
				// Only direct children are checked, by matching entity labels; deeper descendants
				// are not found.
				if (rel.RelatedObjects.Any(relatedTask => relatedTask.EntityLabel == childTask.IfcId))
				{
					result = true;
					break;
				}
			}

			return result;
		}

		/// <summary>
		/// Встраивание текущей задачи в переданную.
		/// </summary>
		/// <param name="task"> Задача, к которой нужно встроить текущую. </param>
		public void NestIn(Task task)
		{
			if (task == null)
				return;

			// Only the first existing nesting relation is reused and re-pointed at the new parent.
			var existingRelNests = this.Native.Nests.FirstOrDefault();

			try
			{
				StartObjectChange();

				if (existingRelNests == null)
				{
					IfcCreator.RelNests(this.Model,
										task.Native,
										Native
									   );
				}
				else
					existingRelNests.RelatingObject = task.Native;
			}
			catch (Exception)
			{
				CancelObjectChange();
				throw;
			}
			finally
			{
				FinishObjectChange();
			}
		}

		/// <summary>
		/// Назначает задачу измеряемому объекту.
		/// </summary>
		/// <param name="ifcProduct">Измеряемый объект, которому назначается задача.</param>
		public void Assign(MeasurableObject ifcProduct)
		{
			if (ifcProduct == null)
				return;

			try
			{
				StartObjectChange();

				// Looks up the product's assignment relation across all instances in the model.
				var existingRelAssignsToProducts = ifcProduct.Model.XBimModel.Instances
					.OfType<ifc4.Interfaces.IIfcRelAssignsToProduct>()
					.FirstOrDefault(rel => rel.RelatingProduct != null && rel.RelatingProduct.EntityLabel == ifcProduct.IfcId);

				if (existingRelAssignsToProducts == null)
				{
					existingRelAssignsToProducts = IfcCreator.RelAssignsToProduct(this.Model,
																				  ifcProduct.Native,
																				  this.Native
																				 );
				}

				// Очистка перед добавлением:
				existingRelAssignsToProducts.RelatedObjects.Clear();

				existingRelAssignsToProducts.RelatedObjects.Add(this.Native);
			}
			catch (Exception)
			{
				CancelObjectChange();
				throw;
			}
			finally
			{
				FinishObjectChange();
			}
		}

		/// <summary>
		/// Возвращает коллекцию всех назначенных задаче продуктов.
		/// </summary>
		public IEnumerable<MeasurableObject> GetAssignedProducts()
		{
			// Each product comes from the relating product of the task's product assignments.
			return Model.Objects<MeasurableObject>(
				Native.HasAssignments.OfType<ifc4.Interfaces.IIfcRelAssignsToProduct>().Select(ifcRel => ifcRel.RelatingProduct),
				true);
		}
	
		protected override IPersistEntity CreateIfcEntity(ifc4.Interfaces.Create factory)
		{
			return factory.Task(ifc =>
			{
			});
		}
	}
}
