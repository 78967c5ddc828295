using System.Collections.Generic;
using System.Linq;
using Pelvira.AplicationServices;
using Xbim.Common.Metadata;

namespace Pelvira.Architecture.Ifc.Tools
{
	/// <summary>
	/// Поставщик информации для определения слоя на основании текущих настроек
	/// </summary>
	internal class IfcEntityLayerSettingsProvider : IIfcEntityLayerProvider
	{
		/// <summary>
		/// Both the map and the default layer are read from settings once, on first use; later
		/// changes to the settings are not seen by this instance.
		/// </summary>
		private Dictionary<string, string> _layerMap;
		private string _defaultLayer;

		/// <summary>
		/// Слой по умолчанию
		/// </summary>
		private string DefaultLayer
		{
			get
			{
				return _defaultLayer ??
					   (_defaultLayer = McParamManager.GetStringParam(282527));
			}
		}

		/// <summary>
		/// Карта слоев
		/// </summary>
		private Dictionary<string, string> LayerMap
		{
			get
			{
				return _layerMap ?? (_layerMap = new Dictionary<string, string>()
				{
					{"IfcWall", McParamManager.GetStringParam(282501)},
					{"IfcCurtainWall", McParamManager.GetStringParam(282502)},
					{"IfcFeatureElement", McParamManager.GetStringParam(282503)},
					{"IfcDoor", McParamManager.GetStringParam(282504)},
					{"IfcWindow", McParamManager.GetStringParam(282505)},
					{"IfcColumn", McParamManager.GetStringParam(282506)},
					{"IfcSlab", McParamManager.GetStringParam(282507)},
					{"IfcStair", McParamManager.GetStringParam(282508)},
					{"IfcStairFlight", McParamManager.GetStringParam(282509)},
					{"IfcRamp", McParamManager.GetStringParam(282510)},
					{"IfcRampFlight", McParamManager.GetStringParam(282511)},
					{"IfcSpace", McParamManager.GetStringParam(282512)},
				});
			}
		}

		/// <summary>
		/// Предоставление слоя
		/// </summary>
		/// <param name="ifcType">Тип IFC объекта</param>
		/// <returns>Строка слоя</returns>
		public string ProvideLayer(ExpressType ifcType)
		{
			// Входим вверх по иерархии типов начиная с заданного
			// пока не найдем тип, для которого установлен слой
			var entity = new IfcTypeAscender(ifcType)
				.FirstOrDefault(t => LayerMap.ContainsKey(t.Name));

			// A null type yields no entries from the ascender, so it also gets the default layer.
			return entity == null ? DefaultLayer : LayerMap[entity.Name];
		}
	}
}
