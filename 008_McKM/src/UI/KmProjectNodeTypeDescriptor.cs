using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira;
using Pelvira.AplicationServices;
using McKM.ProjectManager.ViewModels;

namespace McKM.UI {
	/// <summary>
	/// Type descriptor for a project tree node: holds property descriptors keyed by their system
	/// name, so a name can appear only once.
	/// </summary>
	public class KmProjectNodeTypeDescriptor : System.ComponentModel.CustomTypeDescriptor {
		// Members
		private bool m_bUse_iSortOrder_Comparer;
		private static iSortOrder_Comparer s_iSortOrder_Comparer = new iSortOrder_Comparer();

		private Dictionary<string, KmProjectNodePropertyDescriptor> m_items
			= new Dictionary<string, KmProjectNodePropertyDescriptor>();

		// Constructor
		public KmProjectNodeTypeDescriptor(bool bUse_iSortOrder_Comparer) {
			m_bUse_iSortOrder_Comparer = bUse_iSortOrder_Comparer;
		}

		/// <summary>
		/// Управляет использованием сравнения по iSortOrder
		/// </summary>
		public bool bUse_iSortOrder_Comparer {
			get => m_bUse_iSortOrder_Comparer;
			set => m_bUse_iSortOrder_Comparer = value;
		}
		#region Overrides
		public override System.ComponentModel.PropertyDescriptorCollection GetProperties() {
			return GetProperties(null);
		}
		/// <summary>
		/// Attributes are ignored; every stored descriptor is returned, sorted by iSortOrder when
		/// enabled, otherwise in dictionary order.
		/// </summary>
		public override System.ComponentModel.PropertyDescriptorCollection GetProperties(Attribute[] attributes) {
			var propertyDescriptors = m_items.Values.ToArray();
			if(null != propertyDescriptors && propertyDescriptors.Count() > 0) {
				if(m_bUse_iSortOrder_Comparer
					&& s_iSortOrder_Comparer != null) {
					// Sorts a fresh array from ToArray, so the dictionary itself keeps its order.
					Array.Sort(propertyDescriptors, s_iSortOrder_Comparer);
				}
			}
			return new System.ComponentModel.PropertyDescriptorCollection(propertyDescriptors);
		}
		#endregion //Overrides

		/// <summary>
		/// Возвращает список свойств
		/// </summary>
		public List<KmProjectNodePropertyDescriptor> GetPropertiesList()
		{
			// Returns a new list in dictionary order, never sorted by iSortOrder.
			return m_items.Values.ToList();
		}

		/// <summary>
		/// Возвращает св-во с указанным системным именем. Если не найдено, возвращает null
		/// </summary>
		public KmProjectNodePropertyDescriptor GetProperty(string sysName)
		{
			KmProjectNodePropertyDescriptor prop;
			if(!m_items.TryGetValue(sysName, out prop))
			{
				return null;
			}
			return prop;
		}
		/// <summary>
		/// Добавить свойство. Если такое свойство уже существует, возвращает false.
		/// </summary>
		/// <returns>true в случае успеха</returns>
		public bool AddProperty(KmProjectNodePropertyDescriptor propToAdd)
		{
			// A duplicate name is rejected rather than replacing the existing descriptor, so the
			// first added one stays.
			if(m_items.ContainsKey(propToAdd.Name))
			{ return false; }
			m_items.Add(propToAdd.Name, propToAdd);
			return true;
		}
		/// <summary>
		/// Удалить свойство с указанным системным именем. Если такое свойство не найдено, возвращает false
		/// В случае успеха возвращает true
		/// </summary>
		public bool RemoveProperty(string propToRemoveName)
		{
			if(!m_items.ContainsKey(propToRemoveName))
			{ return false; }
			return m_items.Remove(propToRemoveName);
		}
		// =========================================================================
		private class iSortOrder_Comparer : IComparer<KmProjectNodePropertyDescriptor>
		{
			// NULL значения в начало списка,
			// для одинаковых iSortOrder сравнение по алфавиту
			public int Compare(KmProjectNodePropertyDescriptor x, KmProjectNodePropertyDescriptor y)
			{
				// Null descriptors sort before all others; two nulls are equal.
				if(x == null && y == null) return 0;
				if(x == null) return -1;
				if(y == null) return 1;

				// Subtraction is safe for the small orders set in the descriptors; the default -1
				// places unordered properties before ordered ones.
				var diff = x.iSortOrder - y.iSortOrder;
				if(diff != 0) return diff;
				// Equal orders fall back to an alphanumeric compare of display names, so two
				// properties sharing an order number still sort the same way every time.
				return McKM.UI.ViewModels.AlphanumComparatorFast.Compare(x.DisplayName, y.DisplayName);
			}
		}
	}
} // end of namespace McKM.UI
