/*
 * Imports an IFC file by giving a viewer a file-based model provider, the caller's items
 * container, the progress callback and the architecture flag, then running it to get the root
 * item. When a root item comes back, the same container is used to write the item hierarchy as a
 * JSON string, returned through an out parameter.
 */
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

		public IfcItem Import(string sIfcFilePath, out IIfcItemsContainter container, out string sIfcStructureJson, McNetCallBack callback, bool bArchitecture)
		{
			container = new IfcItemsContainter();
			// Stays empty when the viewer returns no root item.
			sIfcStructureJson = "";

			var viewr = new IfcViewer();
			var provider = new FromFileIfcModelProvider(new SpecifiedFilenameProvider(sIfcFilePath));

			viewr.IfcModelProvider = provider;
			viewr.ItemsContainer = container;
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

	}
}
