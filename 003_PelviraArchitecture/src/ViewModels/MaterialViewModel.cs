/*
 * Presents a Material to a WPF view: Name, Priority and Hatch write through to the wrapped
 * material and raise change notifications, while the hatch pattern name is cached and refreshed
 * only by the Hatch setter. IsNameUnique compares this item's name with those of its siblings.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using Pelvira.Geometry;
using Pelvira.Wpf.ViewModels;

namespace Pelvira.Architecture.ViewModels
{
	class MaterialViewModel : ViewModelBase
	{
		/// <summary>
		/// Siblings read only by IsNameUnique; when this is null, every name counts as unique.
		/// </summary>
		readonly IEnumerable<MaterialViewModel> m_parentCollection;
		string m_hatchName; 

		public MaterialViewModel(Material material, IEnumerable<MaterialViewModel> parentCollection)
		{
			m_material = material;
			m_parentCollection = parentCollection;
			m_hatchName = GetHatchName(material != null ? material.Hatch : null);
		}

		internal Material Material
		{
			get { return m_material; }
		}

		public string Name
		{
			get { return m_material == null ? string.Empty : m_material.Name; }
			set
			{
				if (string.Compare(m_material.Name, value) != 0)
				{
					 m_material.Name = value;
					// Uniqueness depends on the name, so it is re-raised together with Name.
					NotifyPropertyChanged(() => Name);
					NotifyPropertyChanged(() => IsNameUnique);
				}
			}
		}

		public int Priority
		{
			get { return m_material.Priority; }
			set
			{
				if (m_material.Priority != value)
				{
					m_material.Priority = value;
					NotifyPropertyChanged(() => Priority);
				}
			}
		}

		public EntityGeometry Hatch
		{
			get { return m_material.Hatch; }
			set
			{
				m_material.Hatch = value;
				// Going through the HatchName setter raises a notification only when the pattern
				// name actually differs.
				HatchName = GetHatchName(value);
			}
		}

		public string HatchName
		{
			get { return m_hatchName; }
			private set
			{
				if (m_hatchName != value)
				{
					m_hatchName = value;
					NotifyPropertyChanged(() => HatchName);
				}
			}
		}

		public static string GetHatchName(EntityGeometry hatchEntity)
		{
			if (hatchEntity == null)
				return string.Empty;

			var hatch = hatchEntity.HatchGeom;

			if (hatch == null)
				return string.Empty;

			return hatch.PatternName;
		}

		readonly Material m_material;

		public bool IsNameUnique
		{
			get
			{
				if (m_parentCollection != null)
				{
					int found = 0;

					// The list normally holds this item too, so one match is its own name. For the
					// names Brick, Brick and Wood, Brick is counted 2 times and so is not unique.
					// The comparison is case-sensitive.
					foreach (var item in m_parentCollection)
					{
						if (string.Compare(item.Name, Name) == 0)
						{
							found++;
						}
					}

					if (found > 1)
						return false;
				}

				return true;
			}
		}
	}
}
