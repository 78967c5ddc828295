/*
 * Wraps an IFC entity as a tree node. It takes its id and initial visibility from the entity when
 * constructed, raises its own Selected event whenever the entity raises one, and writes visibility
 * changes back to the entity. It builds its display name and property descriptor from the entity's
 * attributes on first use and caches them. Dispose detaches the event handler from the entity.
 */
using System.ComponentModel;
using System;
using Pelvira.Ifc.IfcViewer.Tools;

using Pelvira.Wpf.Controls.TreeDataGrid;

using Pelvira.Architecture;
using Pelvira.Architecture.ComponentModel;

using Pelvira.Architecture.ViewModels;

namespace Pelvira.Ifc.IfcViewer
{
	/// <summary>
	/// Уровень Ешки или Ифки
	/// </summary>
	class IfcArchNode : IfcArchNodeBase, IModelObjectWithProperties, IDisposable
	{
		private IMcIfcEntity _ifcObject = null;
		private string _name;
		private LorreVanProjectAdapter _adapter;
	
		public IfcArchNode(IMcIfcEntity ifcObject, IfcArchNodeBase parent, LorreVanProjectAdapter adapter)
			: base(ifcObject.Id, parent, ifcObject.IsVisible)
		{
			_ifcObject = ifcObject;
			// The entity now holds a reference to this node through the handler until Dispose
			// removes it.
			_ifcObject.Selected += Entity_Selected;

			_adapter = adapter;
		}

		protected LorreVanProjectAdapter Adapter
		{
			get { return _adapter; }
		}

		public IMcIfcEntity IfcObject
		{
			get { return _ifcObject; }
		}

		protected override AdvancedObservableCollection<IfcArchNodeBase> InitChildren()
		{
			return new AdvancedObservableCollection<IfcArchNodeBase>();
		}

		public sealed override string Name
		{
			get
			{
				// Built on first read and kept, so later attribute changes do not update the name.
				return _name ?? (_name = GenerateName());
			}
			set
			{
				throw new NotSupportedException();
			}
		}

		CustomTypeDescriptor _properties = null;
		public override ICustomTypeDescriptor Properties
		{
			get 
			{ 
				// Built once and cached, but a missing entity returns null without caching, so the
				// build is tried again on the next read.
				if (_properties == null)
				{
					if (IfcObject == null) 
						return null;

					EditableTypeDescriptor t = new EditableTypeDescriptor();

					var ifcProperties = IfcObject.GetIfcProperties();
					var dynamicProperties = McIfcEntity.ConvertToMcDynamicProperties(IfcObject as McIfcEntity, ifcProperties, false);
					foreach (var p in dynamicProperties)
					{
						// Each value is read once here, so the descriptor shows the values as they
						// were when it was built.
						var desc = new SimplePropertyDescriptor(p.Name, p.Category, p.DisplayName, true, p.GetValue());
						desc.SetIsBrowsable(p.IsBrowsable);
						t.AddProperty(desc);
					}
					_properties = t;
				}
				return _properties;
			}
		}

		#region Button Visible

		protected sealed override void SetOwnVisibilityCore(bool value)
		{
			// Writes to the entity only when the value changes.
			if (_ifcObject != null && _ifcObject.IsVisible != value)
			{
				_ifcObject.IsVisible = value;
			}
		}

		#endregion

		#region Events

		public event EventHandler Selected;

		protected virtual void OnIsSelected()
		{
			var handler = Selected;
			if (handler != null)
			{
				handler.Invoke(this, EventArgs.Empty);
			}
		}

		void Entity_Selected(object sender, EventArgs e)
		{
			OnIsSelected();
		}

		#endregion

		protected virtual string GenerateName()
		{
			string generatedName;
			if (!TryGetNonEmptyAttributeValueString("Name", out generatedName))
			{
				generatedName = string.Empty;
			}
			string longName;
			if (!TryGetNonEmptyAttributeValueString("LongName", out longName))
			{
				longName = string.Empty;
			}
			generatedName = TreeBuilderBase.FormatDoubleName(generatedName, longName);
			// A null result falls back to a name from the IFC type and id, and IsUsingFallbackName
			// is set.
			if (generatedName == null)
			{
				generatedName = TreeBuilderBase.FormatFallbackName(_ifcObject.IfcType, _ifcObject.IfcId);
				IsUsingFallbackName = true;
			}
			return generatedName;
		}

		protected bool TryGetNonEmptyAttributeValueString(string attributeName, out string value)
		{
			var val = IfcObject.GetPropertyValueOrNull(attributeName, IfcViewerResources.McIfcEntity_Attributes_PropertyCategoryName);
			value = null;
			// A null or empty value counts as missing and returns false; for an empty value, the
			// out parameter still holds the empty string.
			if (val != null)
			{
				value = val.ToString();
				if (value != string.Empty)
				{
					return true;
				}
			}
			return false;
		}

		public void Dispose()
		{
			if (_ifcObject != null)
			{
				_ifcObject.Selected -= Entity_Selected;
			}
		}
	}
}
