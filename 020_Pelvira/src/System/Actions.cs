/*
 * Declares void-returning delegate types in the System namespace, one taking no parameters and
 * others taking two to eight.
 */
namespace System
{
    // Generic delegate 'Action'
    public delegate void Action();

    /// <summary>
    /// Each generic argument gives the type of the parameter in the same position, so
    /// Action&lt;int, string&gt; takes an int then a string.
    /// </summary>
    public delegate void Action<T1, T2>(T1 prm1, T2 prm2);
    public delegate void Action<T1, T2, T3>(T1 prm1, T2 prm2, T3 prm3);
    public delegate void Action<T1, T2, T3, T4>(T1 prm1, T2 prm2, T3 prm3, T4 prm4);
    public delegate void Action<T1, T2, T3, T4, T5>(T1 prm1, T2 prm2, T3 prm3, T4 prm4, T5 prm5);
    public delegate void Action<T1, T2, T3, T4, T5, T6>(T1 prm1, T2 prm2, T3 prm3, T4 prm4, T5 prm5, T6 prm6);
    public delegate void Action<T1, T2, T3, T4, T5, T6, T7>(T1 prm1, T2 prm2, T3 prm3, T4 prm4, T5 prm5, T6 prm6, T7 prm7);
    public delegate void Action<T1, T2, T3, T4, T5, T6, T7, T8>(T1 prm1, T2 prm2, T3 prm3, T4 prm4, T5 prm5, T6 prm6, T7 prm7, T8 prm8);
}
