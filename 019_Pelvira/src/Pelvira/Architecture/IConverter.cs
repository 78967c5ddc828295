/*
 * Contract that converts a source value into a result, contravariant in the source and covariant
 * in the result.
 */
namespace Pelvira.Architecture
{
	interface IConverter<in TSource, out TResult>
	{
		TResult Convert(TSource value);
	}
}
