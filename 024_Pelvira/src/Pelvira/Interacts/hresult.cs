namespace Pelvira
{
    /// <summary>
    /// Values keep the COM HRESULT bit patterns, so negative means failure and zero or positive
    /// means success; cast native results directly.
    /// </summary>
    public enum hresult : int
    {

        /// <remarks>
        /// MC_FAILURE macro from mcerr.h file.
        /// </remarks>
        e_Fail = -2147467259,

        /// <remarks>
        /// MC_NOTIMPL macro from mcerr.h file.
        /// </remarks>
        e_NotImplemented = -2147467263,

        /// <remarks>
        /// MC_ERR_INVALIDARG macro from minerror.h file.
        /// </remarks>
        e_InvalidArg = -2147024809,

        /// <remarks>
        /// MC_E_UNEXPECTED macro from mcerr.h file.
        /// </remarks>
        e_Unexpected = -2147418113,

        /// <remarks>
        /// MC_PENDING macro from mcerr.h file.
        /// </remarks>
        e_Pending = -2147483638,

        /// <remarks>
        /// MC_ABORT macro from mcerr.h file.
        /// </remarks>
        e_Abort = -2147467260,


        /// <summary>
        /// Unlike s_Ok and s_False, this success code has no matching macro noted here.
        /// </summary>
        s_Success = 2,


        /// <remarks>
        /// MC_S_OK macro from mcerr.h file.
        /// </remarks>
        s_Ok = 0,


        /// <remarks>
        /// MC_S_FALSE macro from mcerr.h file.
        /// </remarks>
        s_False = 1,


        /// <remarks>
        /// MC_E_BADINDEX macro from mcerr.h file.
        /// </remarks>
        e_BadIndex = -2147352565
    }
}
