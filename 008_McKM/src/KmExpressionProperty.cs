/*
 * Presents an expression container as a dynamic property whose editor is that same container.
 * Without an explicit value, the initial value is the container's DisplayValue, or the string "0"
 * when no container is passed.
 */
using McKM;
namespace McKM
{

    class KmExpressionProperty : KmProp
    {

        private KmExpressionPropertyContainer _expressionPropertyContainer;

        /// <summary>
        /// With a null container the base value becomes "0", and both ExpressionContainer and
        /// GetEditor then return null.
        /// </summary>
        public KmExpressionProperty(object owner, string systemName, string displayName,
            KmExpressionPropertyContainer expressionPropertyContainer)
            : base(owner, systemName, displayName, expressionPropertyContainer != null ?
                expressionPropertyContainer.DisplayValue : "0")
        {
            _expressionPropertyContainer = expressionPropertyContainer;
        }

        public KmExpressionProperty(object owner, string systemName, string displayName,
            KmExpressionPropertyContainer expressionPropertyContainer, object value)
            : base(owner, systemName, displayName, value)
        {
            _expressionPropertyContainer = expressionPropertyContainer;
        }

        public KmExpressionPropertyContainer ExpressionContainer { get { return _expressionPropertyContainer; } }

        /// <summary>
        /// The editor is the stored container itself, so edits go through the object held in the
        /// field.
        /// </summary>
        public override Pelvira.IMcDynamicPropertyEditor GetEditor()
        {
            return _expressionPropertyContainer;
        }

    }

}
