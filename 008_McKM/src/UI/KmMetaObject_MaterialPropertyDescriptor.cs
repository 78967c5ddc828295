/*
 * Supplies the drop-down materials for a meta object's material property. A bent profile section
 * gets the bent-section list, any other section gets the list for the current material standard,
 * and there is no list without a meta object. The choices are reloaded whenever the material
 * standard changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using McKM.ProjectManager.ViewModels;
using Pelvira;
using Pelvira.DatabaseServices;

namespace McKM.UI
{
	public class KmMetaObject_MaterialPropertyDescriptor : KmMetaObjectPropertyDescriptor
	{
		public KmMetaObject_MaterialPropertyDescriptor(KmMetaObjectViewModel Owner, McDynamicProperty property)
			: base(Owner, property)
		{
			MaterialStore.OnMaterialStandardChanged += OnMaterialStandardChanged;
		}

		protected override System.Collections.ICollection GetStandardValues()
		{
			KmMetaObject metaObj = _GetMetaObject();
			if (metaObj != null)
			{
				if (KmObject.KmCompositeSectionType.k1BentProfile == metaObj.SectionType)
				{
					return MaterialStore.BentSectionMaterialsList;
				}
				return MaterialStore.MaterialListForCurrentStandard;
			}

			return null;
		}

		private void OnMaterialStandardChanged(Object sender, EventArgs e)
		{
			UpdateStandardValues();
		}
	}
}
