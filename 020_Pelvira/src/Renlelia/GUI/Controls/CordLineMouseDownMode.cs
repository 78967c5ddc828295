/*
 * Names the two modes for a mouse press on a cord line.
 */
namespace Renlelia.GUI.Controls
{
    using System.Drawing.Design;
    
    using Renlelia.GUI.Controls.McsPropertyGrid.Base;

    public enum CordLineMouseDownMode
    {
        Regular = 0,
        Resize = 1
    }
}
