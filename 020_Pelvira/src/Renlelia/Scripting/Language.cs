using System.CodeDom.Compiler;
using Microsoft.CSharp;
using Microsoft.VisualBasic;


namespace Renlelia.Scripting
{
    /// <summary>
    /// Идентифицирует язык сценариев.
    /// </summary>
    public enum Language
    {
        /// <summary>
        /// Оишбка выбора языка.
        /// </summary>
        Invalide,

        /// <summary>
        /// Язык программирования C#.
        /// </summary>
        CSharp,
        
        /// <summary>
        /// Язык программирования VBNet.
        /// </summary>
        VBNet,
    }
}
