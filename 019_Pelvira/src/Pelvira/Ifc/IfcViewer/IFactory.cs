/*
 * Covariant factory contract that produces a T from Create.
 */
namespace Pelvira.Ifc.IfcViewer
{
	interface IFactory<out T>
	{
		T Create();
	}
}
