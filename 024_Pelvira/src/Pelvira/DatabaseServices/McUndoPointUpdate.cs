namespace Pelvira.DatabaseServices
{
    public unsafe partial class McUndoPoint
    {
        /// <summary>
        /// Brings the views up to date with the objects changed in the group: the console host
        /// has no views, and the group keeps what it remembered when it started.
        /// </summary>
        public void UpdateModifiedObjects()
        {
        }
    }
}
