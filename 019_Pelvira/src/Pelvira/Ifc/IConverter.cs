namespace Pelvira.Ifc
{
    /// <summary>
    /// Преобразование объекта одного типа в объект другого типа.
    /// </summary>
    internal interface IConverter<TSource, TResult>
    {
        /// <summary>
        /// Builds the result object from a source value.
        /// </summary>
        TResult Convert(TSource value);

        /// <summary>
        /// Fills an already created result from the source in a later step.
        /// </summary>
        void DeferredConvert(TSource source, TResult result);
    }
}
