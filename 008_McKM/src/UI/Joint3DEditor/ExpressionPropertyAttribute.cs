/*
 * Tags a property descriptor with the expression container of an expression property.
 * UpdateProperty in JointStructureItemViewModel attaches it, and the parameterless form leaves the
 * container null, so IsExpressionProperty reads false.
 */
using System;

namespace McKM.UI.Joint3DEditor
{
    internal class ExpressionPropertyAttribute : Attribute
    {
        private KmExpressionPropertyContainer _expressionContainer = null;

        public ExpressionPropertyAttribute() : base()
        {
        }

        public ExpressionPropertyAttribute(KmExpressionPropertyContainer expressionContainer) : base()
        {
            _expressionContainer = expressionContainer;
        }

        public KmExpressionPropertyContainer ExpressionContainer { get { return _expressionContainer; } }

        public bool IsExpressionProperty { get { return _expressionContainer != null; } }
    }
}
