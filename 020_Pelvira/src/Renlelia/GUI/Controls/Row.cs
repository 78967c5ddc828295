/*
 * A CordLineItem subtype that passes parent, height and title unchanged to its base.
 */
namespace Renlelia.GUI.Controls
{
    public class Row : CordLineItem
    {
        public Row(CordLine parent, float height, string title) : base(parent,  height, title) { }
    }
}
