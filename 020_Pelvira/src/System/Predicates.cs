/*
 * Declares delegate types returning TResult with zero to four parameters, TResult always being the
 * last generic argument.
 */
namespace System
{
    // Generic delegate 'Func'
    public delegate TResult Func<TResult>();

    public delegate TResult Func<T1, TResult>(T1 prm);
    public delegate TResult Func<T1, T2, TResult>(T1 prm1, T2 prm2);
    public delegate TResult Func<T1, T2, T3, TResult>(T1 prm1, T2 prm2, T3 prm3);
    public delegate TResult Func<T1, T2, T3, T4, TResult>(T1 prm1, T2 prm2, T3 prm3, T4 prm4);
}
