using Pelvira.Engine;

namespace Pelvira.AplicationServices
{
    // The managed halves of the notification reactors: the native adapter that hands the host's
    // notifications to a reactor, and its release.
    public abstract partial class McNotifyReactor
    {
        /// <summary>Makes the reactor with an adapter of its own.</summary>
        protected unsafe McNotifyReactor(bool ownAdapter)
        {
            adapter = NativeObjects.New<IMcNotifyReactor>(this);
        }

        private unsafe void Release()
        {
            NativeObjects.Release(adapter);
            adapter = null;
        }
    }

    internal unsafe partial class McNotificatorCtrlWindow
    {
        /// <summary>Lets go of the control window, which is released with the reactor when the reactor owns it.</summary>
        private void Release()
        {
            if (m_bOwned)
                NativeObjects.Release(m_pNativeWnd);
            m_pNativeWnd = null;
        }
    }
}
