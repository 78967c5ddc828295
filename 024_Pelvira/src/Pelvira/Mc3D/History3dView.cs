/*
 * Static entry points route history-view requests to one instance kept in a shared protected
 * static field. Each call does nothing while that field is null; otherwise it calls the matching
 * abstract override on the instance. The protected constructor does not set the field. A subclass
 * must therefore assign itself, or another instance, to the field before any calls take effect.
 * Until then every request is silently dropped.
 */
using Pelvira.Runtime;

namespace Pelvira.Mc3D
{
	public abstract class History3dView 
	{
		protected static History3dView _history3dView;

        protected abstract void TrackHistoryItemOverride(McObjectId itemId);

        protected abstract void UpdateOverride();

        protected abstract void UpdateTreeItemOverride(McObjectId objectId);

        protected History3dView()
        {

        }

        public static void TrackHistoryItem(McObjectId itemId)
        {
            if (History3dView._history3dView != null)
            {
                History3dView._history3dView.TrackHistoryItemOverride(itemId);
            }
        }

        public static void Update()
        {
            if (History3dView._history3dView != null)
            {
                History3dView._history3dView.UpdateOverride();
            }
        }

        public static void UpdateTreeItem(McObjectId objectId)
        {
            if (History3dView._history3dView != null)
            {
                History3dView._history3dView.UpdateTreeItemOverride(objectId);
            }
        }
    }
}
