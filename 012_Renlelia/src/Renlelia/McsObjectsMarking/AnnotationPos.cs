using Pelvira;
using McBase = Pelvira.Geometry;
using McSymbols = Pelvira.Symbols;
using McDbServices = Pelvira.DatabaseServices;
using SellaTor = Pelvira.Architecture;

namespace Renlelia.McsObjectsMarking
{
    /// <summary>
    /// Структура для использования при возвращении расчетных позиций аннотаций
    /// </summary>
	public class AnnotationPos
	{
	    /// <summary>
	    /// Point the annotation leader connects to; _textPos is where its text goes.
	    /// </summary>
	    public McBase.Point3d _connectTo;
		public McBase.Point3d _textPos;
	}
}
