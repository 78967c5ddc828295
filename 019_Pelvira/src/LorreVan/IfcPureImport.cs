using System;
using Pelvira.Bim;
using Pelvira.Ifc;
using Pelvira.Ifc.IfcViewer;
using Pelvira.Ifc.IfcViewer.Tools;

namespace LorreVan
{
	//	Пример описания функций импорта\экспорта БИМ-моделей. Наследник - строго по обоим интерфейсам!
	public class IfcPureImport : INetIfcPureImporter, IDisposable
	{
		public IfcPureImport()
		{
		}

		// Dispose pattern implementation
		public void Dispose()
		{
		}

		/// <summary>
		/// The container and JSON string are always assigned; on a null result the JSON stays
		/// empty.
		/// </summary>
		public IfcItem Import(string sIfcFilePath, out IIfcItemsContainter container, out string sIfcStructureJson, McNetCallBack callback, bool bArchitecture)
		{
			container = new IfcItemsContainter();
			sIfcStructureJson = "";

			var viewr = new IfcViewer();
			var provider = new FromFileIfcModelProvider(new SpecifiedFilenameProvider(sIfcFilePath));

			viewr.IfcModelProvider = provider;
			viewr.ItemsContainer = container;
			// The viewer owns the loaded model and disposes of it once viewing finishes.
			viewr.DisposeOfModel = true;
			viewr.Callback = callback;
			viewr.ImportArchNodes = bArchitecture;
			var item = viewr.View();

			// Получаем информацию о структуре модели
			if (null != item)
			{
				IfcStructureJsonWriter writer = new IfcStructureJsonWriter(item, container);
				writer.WriteStructure(out sIfcStructureJson);
			}
			return item;
		}

		// Путь до выполняемой динамической библиотеки
		private static string _sAssemplyPath = null;
		public static string AssemplyPath
		{
			get
			{
				// Resolved once and cached; when the application domain has no value, an empty
				// string is cached, so the lookup is never retried.
				if (null == _sAssemplyPath)
				{
					// Пробуем получить путь к основной сборке из данных домена приложения (независимо от места установки)
					object obj = AppDomain.CurrentDomain.GetData("MCS_MAIN_ASSEMBLY_PATH");
					if (null != obj)
						_sAssemplyPath = obj.ToString();
					else
						_sAssemplyPath = "";
				}
				return _sAssemplyPath;
			}
		}

	}
}
