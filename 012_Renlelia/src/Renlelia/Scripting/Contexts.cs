/*
 * Gathers process-wide script contexts in one place: the expression engine's default context, the
 * NiL.JS global and currently executing contexts, and one NiL.JS Context that is created once at
 * class initialization and returned to every caller of STJSContext.
 */
using NiL.JS.Core;

namespace Renlelia.Scripting
{
    public static class Contexts
    {
        public static Expressions.Context STGlobalContext
        {
            get
            {
                return Expressions.Context.DefaultContext;
            }
        }

        public static Context JSGlobalContext
        {
            get
            {
                return Context.GlobalContext;
            }
        }

        public static Context JSCurrentExecutingContext
        {
            get
            {
                return Context.CurrentContext;
            }
        }

        static readonly Context stjsContext = new Context();

        public static Context STJSContext
        {
            get
            {
                return stjsContext;
            }
        }
    }
}
