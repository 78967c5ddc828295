/*
 * Wraps an IFC material, or a material layer that it reads through to its material, as a model
 * object; created without a model, it holds only a plain name. Names pass through the model's
 * current property map collection in both directions: reading maps an IFC name to a base name, and
 * writing maps a base name back to the stored material name. Renames and style changes run between
 * StartObjectChange and FinishObjectChange. A colour is attached as a shaded surface style inside
 * a styled representation, and GetSurfaceStyle reads it back along the same chain.
 */
using System.Collections.Generic;
using System.Linq;
using Xbim.Common;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.MeasureResource;
using System.Drawing;
using LorreVan.Internal;

namespace LorreVan
{
	public class Material : MaterialCollection
	{

		string _name;

		protected Material(Model model, bool bCreateDbRecord) : base(model, bCreateDbRecord)
		{
		}

		protected Material(Model model, IIfcMaterialLayer ifc) : base(model, ifc)
		{
		}

		internal Material(Model model, IIfcMaterial ifc) : base(model, ifc)
		{
		}

		/// <summary>
		/// With no model, the Name getter returns _name and the setter writes it, with no map
		/// lookup.
		/// </summary>
		public Material(string name)
			:base(null, false)
		{
			_name = name;
		}

		public Material(Model model, string name)
			: this(model, true)
		{
			try
			{
				// A null name skips the setter, so no map lookup or rename happens.
				if (name != null)
					Name = name;
			}
			finally
			{
				FinishObjectChange();
			}
		}

		public IIfcMaterial Native
		{
			get { return _NativeIfcObject as IIfcMaterial; }
		}

		public override string Name
		{
			get
			{
				string name = string.Empty;
				if (_NativeIfcObject is IIfcMaterial)
				{
					name = (_NativeIfcObject as IIfcMaterial).Name;
				}
				else if (_NativeIfcObject is IIfcMaterialLayer)
				{
					var material = (_NativeIfcObject as IIfcMaterialLayer).Material;
					name = material != null ? material.Name : (IfcLabel)null;
				}
				else
					name = _name;

				// Если IFC лип задан, то проверяем по базовым IFC-именам, есть ли такое имя в таблице преображений свойств
				if (null != Model && Model.CurrentPropertyMapCollection != null)
				{
					// Several map entries can match one IFC name; the key of the first one is
					// returned.
					var infos = Model.CurrentPropertyMapCollection.GetMaterialMapsByIfcName(name);
					if (null != infos && infos.Any())
					{
						return infos.First().Key;
					}
				}
				return name;

			}
			set
			{
				if (Model != null)
				{
					StartObjectChange("MaterialName");
					try
					{
						IEnumerable<MaterialMapInfo> infos = null;
						if (Model.CurrentPropertyMapCollection != null)
							infos = Model.CurrentPropertyMapCollection.GetMaterialMapsByBaseName(value);

						// Maps the other way, from base name to MaterialName, and falls back to
						// the value itself when no entry matches.
						string realName = (infos != null && infos.Any()) ? infos.First().MaterialName : value;

						// Only a native IfcMaterial is renamed; for a layer-backed instance the
						// change bracket still runs but nothing is stored, and _name is not
						// touched either.
						if (_NativeIfcObject is IIfcMaterial)
						{
							(_NativeIfcObject as IIfcMaterial).Name = realName;
						}
					}
					finally
					{
						FinishObjectChange();
					}
				}
				else
					_name = value;
			}
		}

		/// <summary>
		/// Creates a bare IFC material entity; its name is set afterwards through Name.
		/// </summary>
		protected override IPersistEntity CreateIfcEntity(Xbim.Ifc4.Interfaces.Create factory)
		{
			return factory.Material(ifc => { });
		}

		/// <summary>
		/// Задает представление материала.
		/// </summary>
		/// <param name="color">Цвет.</param>
		/// <param name="transparency">Прозрачность.</param>
		public void AddRepresentation(Color color, double? transparency = null)
		{
			StartObjectChange("MaterialName");
			try
			{
				// Without a native IfcMaterial (model-less or layer-backed), nothing is added,
				// though the change bracket still runs.
				if (null != Native)
				{
					// Reuses the material's existing definition representation or creates one;
					// each call appends another styled representation, and GetSurfaceStyle reads
					// only the last one.
					var representation = Model.RelationHelper.GetMaterialRepresentation(this)
						?? IfcCreator.MaterialDefinitionRepresentation(this);

					// Transparency is converted to a normalised ratio only when given; otherwise
					// the shading overload without it is used.
					var surfaceStyleShading = transparency.HasValue
						? IfcCreator.SurfaceStyleShading(Model, color, (IfcNormalisedRatioMeasure)transparency.Value)
						: IfcCreator.SurfaceStyleShading(Model, color);

					var surfaceStyle = IfcCreator.SurfaceStyle(Model, null, IfcSurfaceSide.BOTH, surfaceStyleShading);
					var styledItem = IfcCreator.StyledItem(Model, IfcCreator.PresentationStyleAssignment(Model, surfaceStyle));

					representation.Representations.Add(IfcCreator.CreateStyledRepresentation(Model, styledItem));
				}
			}
			finally
			{
				FinishObjectChange();
			}
		}

		/// <summary>
		/// Получить стиль поверхности для материала.
		/// </summary>
		/// <returns>Стиль поверхности для материала.</returns>
		public IIfcSurfaceStyle GetSurfaceStyle()
		{
			// Follows the most recently added representation, then only the first entry at each
			// level below it; if anything on the chain is missing, the result is null.
			if (null == Model)
				return null;
			var representation = Model.RelationHelper.GetMaterialRepresentation(this);
			if (null != representation)
			{
				var itemRepresentation = representation.Representations.LastOrDefault();
				if (null != itemRepresentation)
				{
					var styledItem = itemRepresentation.Items.OfType<IIfcStyledItem>().FirstOrDefault();
					if (null != styledItem)
					{
						var presentationStyleAssignment = styledItem.Styles.FirstOrDefault();
						if (null != presentationStyleAssignment)
						{
							return presentationStyleAssignment.SurfaceStyles.FirstOrDefault();
						}
					}
				}
			}

			return null;
		}
	}
}
