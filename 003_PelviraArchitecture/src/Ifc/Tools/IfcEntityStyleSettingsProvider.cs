/*
 * Chooses a display color for a shape instance from configurable settings keyed by IFC type name.
 * It walks up the type's supertypes until it finds a configured type. Transparency comes from a
 * small fixed table. The default color, the color map and the schema metadata are each read lazily
 * on first use and then cached for the life of the instance.
 */
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using Pelvira.AplicationServices;
using LorreVan;
using Xbim.Common.Geometry;
using Xbim.Common.Metadata;
using Xbim.Ifc2x3.Kernel;

namespace Pelvira.Architecture.Ifc.Tools
{
	internal class IfcEntityStyleSettingsProvider : IIfcEntityStyleProvider
	{
		private Dictionary<string, Color> _colorMap;
		/// <summary>
		/// Nullable, so the default color is fetched from the parameter manager only once.
		/// </summary>
		private Color? _defaultColor;
		private ExpressMetaData _metadata;

		private ExpressMetaData IfcMetaData
		{
			get
			{
				return _metadata ??
					   (_metadata =
						   ExpressMetaData.GetMetadata(typeof(IfcProject).Module));
			}
		}


		private Color DefaultColor
		{
			get
			{
				if (!_defaultColor.HasValue)
				{
					// Read on first use only; later changes to that parameter are not seen by this
					// instance.
					_defaultColor = McParamManager.GetColorParam(282426);
				}
				return _defaultColor.Value;
			}
		}

		/// <summary>
		/// Карта цвета
		/// </summary>
		private Dictionary<string, Color> ColorMap
		{
			get
			{
				// The whole map is read from the parameter manager on first access and then kept;
				// each entry holds one parameter's color.
				return _colorMap ?? (_colorMap = new Dictionary<string, Color>()
				{
					{"IfcWall", McParamManager.GetColorParam(282401)},
					{"IfcCurtainWall", McParamManager.GetColorParam(282402)},
					{"IfcFeatureElement", McParamManager.GetColorParam(282403)},
					{"IfcDoor", McParamManager.GetColorParam(282404)},
					{"IfcWindow", McParamManager.GetColorParam(282405)},
					{"IfcColumn", McParamManager.GetColorParam(282406)},
					{"IfcSlab", McParamManager.GetColorParam(282407)},
					{"IfcRoof", McParamManager.GetColorParam(282408)},
					{"IfcFooting", McParamManager.GetColorParam(282409)},
					{"IfcPlate", McParamManager.GetColorParam(282410)},
					{"IfcBeam", McParamManager.GetColorParam(282411)},
					{"IfcPile", McParamManager.GetColorParam(282412)},
					{"IfcMember", McParamManager.GetColorParam(282413)},
					{"IfcStair", McParamManager.GetColorParam(282414)},
					{"IfcStairFlight", McParamManager.GetColorParam(282415)},
					{"IfcRamp", McParamManager.GetColorParam(282416)},
					{"IfcRampFlight", McParamManager.GetColorParam(282417)},
					{"IfcRailing", McParamManager.GetColorParam(282418)},
					{"IfcCovering", McParamManager.GetColorParam(282419)},
					{"IfcSpace", McParamManager.GetColorParam(282420)},
					{"IfcSite", McParamManager.GetColorParam(282421)},
					{"IfcFurnishingElement", McParamManager.GetColorParam(282422)},
					{"IfcElectricalElement", McParamManager.GetColorParam(282423)},
					{"IfcDistributionElement", McParamManager.GetColorParam(282424)},
					{"IfcProxy", McParamManager.GetColorParam(282425)},
				});
			}
		}
		/// <summary>
		/// Предоставление цвета
		/// </summary>
		/// <param name="instance">Представим модельного объекта</param>
		/// <param name="ifcObject">Объект библиотеки</param>
		/// <returns>Цвет объекта</returns>
		public Color ProvideColor(XbimShapeInstance instance, MaterialElement ifcObject)
		{
			// Входим вверх по иерархии типов начиная с IfcType, ассоциированного с instance
			// пока не найдем тип, для которого установлен цвет
			var entity = new IfcTypeAscender(GetIfcTypeOf(instance))
				.FirstOrDefault(t => ColorMap.ContainsKey(t.Name));

			// For IfcWallStandardCase, which has no entry, the ascender yields that type first and
			// then its supertype IfcWall, which matches, so the wall color is returned. A type
			// with no configured ancestor gets DefaultColor.
			return entity == null ? DefaultColor : ColorMap[entity.Name];
		}

		/// <summary>
		/// Возвращает прозрачность модельного объекта
		/// </summary>
		/// <param name="instance">Представим модельного объекта</param>
		/// <param name="ifcObject">Объект библиотеки</param>
		/// <returns>Прозрачность объекта</returns>
		public double ProvideTransparency(XbimShapeInstance instance, MaterialElement ifcObject)
		{
			double transparency = 0;
			// Unlike ProvideColor, this matches the exact type name only, without walking up the
			// supertypes. For example, IfcWallStandardCase stays at 0 while IfcWindow gets 0.5.
			switch (GetIfcTypeOf(instance).Name)
			{
				case "IfcSpace":
					transparency = 0.9;
					break;
				case "IfcOpeningElement":
					transparency = 0.9;
					break;
				case "IfcWindow":
					transparency = 0.5;
					break;
				case "IfcFurnishingElement":
					transparency = 0.3;
					break;
			}
			return transparency;
		}

		/// <summary>
		/// Resolves the instance's IfcTypeId in the Ifc2x3 schema metadata; both the color lookup
		/// and the transparency lookup use it.
		/// </summary>
		private ExpressType GetIfcTypeOf(XbimShapeInstance instance)
		{
			return IfcMetaData.ExpressType(instance.IfcTypeId);
		}
	}
}
