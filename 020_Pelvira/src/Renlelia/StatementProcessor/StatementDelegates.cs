using System;
using Renlelia.StatementProcessor;

namespace Renlelia.StatementProcessor
{
    #region  StatementFunction
    /// <summary>
    /// Execute an expression statement from array of arguments
    /// </summary>
    /// <param name="args">The argument of the operation</param>
    /// <returns>Result of calculate statement</returns>
    public delegate Object StatementFunction(Object[] args);
    #endregion
    #region  UnknownEntityRequestEventHandler
    /// <summary>
    /// Представляет метод для обработки событий <see cref="Parser.UnknownEntityRequest"/> и
    /// <see cref="Evaluater.UnknownEntityRequest"/>.
    /// </summary>
    public delegate void UnknownEntityRequestEventHandler(object sender, UnknownEntityRequestEventArgs e);
    #endregion
}
