/*
 * Runs an action and turns any exception into a logged error plus an optional error callback,
 * returning an hresult.
 */
using Pelvira;
using System;

namespace McKM.Utilities
{
    internal class ExceptionHandler
    {
        private readonly Logger _logger;

        public ExceptionHandler(Logger logger)
        {
            _logger = logger;
        }

        public hresult Handle(Func<hresult> action, Action error)
        {
            try
            {
                // A null action runs nothing and yields s_Ok.
                if (action != null)
                {
                    return action.Invoke();
                }
            }
            catch(Exception e)
            {
                // After the error is logged and the callback runs, the method still returns s_Ok.
                // Only an exception from the logger or the callback gives e_Fail, and that
                // exception is logged wrapped.
                try
                {
                    _logger.LogError(e);
                    if (error != null)
                    {
                        error.Invoke();
                    }
                }
                catch (Exception ex)
                {
                    _logger.LogError(new Exception("Исключение в обработчике ошибок", ex));
                    return hresult.e_Fail;
                }
            }

            return hresult.s_Ok;
        }

        public hresult Handle(Action action, Action error)
        {
            // The wrapper reports s_Ok when the action completes. A null action throws inside the
            // wrapper and is handled like any other exception.
            return Handle(() => { action.Invoke(); return hresult.s_Ok; }, error);
        }

        public hresult Handle(Func<hresult> action)
        {
            return Handle(action, null);
        }

        public hresult Handle(Action action)
        {
            return Handle(action, null);
        }
    }
}
