/*
 * Hands out the fixed solution given at construction, which may be null, and never marks it as
 * new.
 */
namespace Pelvira.Architecture.Tools
{
    class SpecifiedSolutionProvider : ISolutionProvider
    {
        #region Конструкторы

        public SpecifiedSolutionProvider( SolutionNode solution )
        {
            _solution = solution;
        }
        #endregion

        #region Методы

        /// <summary>
        /// Returns the same instance on every call.
        /// </summary>
        public SolutionNode Provide(out bool isNew)
        {
            isNew = false;
            return _solution;
        }

        #endregion

        #region Нереализованные или поля компилятора

        private readonly SolutionNode _solution;
        #endregion
    }
}
