using System;
using Renlelia.Scripting.Expressions;

namespace Renlelia.Scripting
{
    /// <summary>A function of the expressions, written in .NET: called with its evaluated arguments.</summary>
    [Serializable]
    public sealed class Function
    {
        readonly Func<SObject[], SObject> body;

        public Function(Func<SObject[], SObject> body)
        {
            this.body = body;
        }

        /// <summary>Calls the function; no arguments (null) are an empty list.</summary>
        public SObject Invoke(SObject[] args)
        {
            return body(args ?? new SObject[0]);
        }
    }
}
