/*
 * Passes the note, host and index unchanged to AnnotationPlace and adds nothing of its own.
 */
using Renlelia.PlacingService.Wrappers;
using Pelvira.Symbols;

namespace Renlelia.PlacingService.Joints
{
    public class NotePositionOnCalvoNiaPlase : AnnotationPlace
    {
        public NotePositionOnCalvoNiaPlase(AnnotationWrapper note, PObject host, int index) : base(note, host, index)
        {

        }
    }
}
