/*
 * Property descriptor for a meta object's type property, which reloads its standard values each
 * time KmPMHelper reports that spec types have changed.
 */
using System;

using McKM.ProjectManager.ViewModels;
using Pelvira;
using Pelvira.DatabaseServices;

namespace McKM.UI
{
	public class KmMetaObject_ObjectType_PropertyDescriptor : KmMetaObjectPropertyDescriptor
	{
		public KmMetaObject_ObjectType_PropertyDescriptor(KmMetaObjectViewModel Owner, McDynamicProperty property)
			: base(Owner, property)
		{
			KmPMHelper.OnSpecTypesChanged += OnSpecTypesChanged;
		}

		private void OnSpecTypesChanged(Object sender, EventArgs e)
		{
			UpdateStandardValues();
		}
	}
}
