/*
 * Carries a category index for category-related events; the parameterless constructor leaves the
 * public field at its default, so it must be assigned before handlers read it.
 */
using System;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Drawing.Design;
using Pelvira.Controls.McsPropertyGrid.Secondary;

namespace Pelvira.Controls.McsPropertyGrid.Base
{
    #region CategoryEventArgs
    //Для событий связанных с категориями
    public class CategoryEventArgs : System.EventArgs
    {
        public CategoryIndex _categoryIndex;
       
        public CategoryEventArgs()
        {
           
        }
    }
    #endregion
}
