using Xbim.Common.Metadata;

namespace Pelvira.Ifc.IfcViewer.Tools
{
	/// <summary> Предоставляет информацию, куда помещать сущности ифс: на какой слой и видимые или скрытые </summary>
	internal interface IIfcEntityLayerProvider
	{
		string ProvideLayer(ExpressType ifcType);

		bool ProvideVisibility(ExpressType ifcType);

		/// <summary>
		/// Returns both layer and visibility in one call; same results as the two separate methods.
		/// </summary>
		void ProvideSettings(ExpressType ifcType, out string layerName, out bool isVisible);
	}
}
