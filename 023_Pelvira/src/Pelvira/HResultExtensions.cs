/*
 * Extension methods sort an hresult by the sign of its value as an int: zero and positive values
 * are successes, negative values are failures.
 */
using System;

namespace Pelvira
{
    public static class HResultExtensions
    {
        /// <summary>
        /// hr >= 0
        /// </summary>
        public static Boolean IsSuccess(this hresult hr)
        {
            var answer = (int)hr >= 0;
            return answer;
        }

        /// <summary>
        /// hr &lt; 0
        /// </summary>
        public static Boolean IsFailure(this hresult hr)
        {
            // This is exactly the opposite of IsSuccess, so every value falls into one of the two.
            var answer = (int)hr < 0;
            return answer;
        }
    }
}
