/*
 * Replaces the current selection with a single object. When IsBringingToView is set, the active
 * document's view is also asked to make that object visible.
 */
using System.Collections.Generic;
using Pelvira.DatabaseServices;

namespace Pelvira.Architecture.Tools
{
    class CurrentDrawingObjectSelector : IObjectSelector
    {
        public bool IsBringingToView { get; set; }

        public void SelectObject(McObjectId someEntityId)
        {
            McObjectManager.SelectionSet.SetSelection(new List<McObjectId> { someEntityId });
            if (IsBringingToView)
            {
                McDocument.ActiveDocument.ActiveView.MakeObjectVisible(someEntityId);
            }
        }
    }
}
