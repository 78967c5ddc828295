/*
 * Event data that carries a grid row in a public field.
 */
using System;

namespace Renlelia.GUI.Controls.McsPropertyGrid.Base
{
    public class RowCheckedEventArgs : EventArgs
    {
        public McsVirtualControlsGridRow _row;
    }
}
