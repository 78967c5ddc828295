using System;
using Pelvira.Engine;

namespace Pelvira.Graphics
{
    // The release of the native image, which the decompiled half calls on Dispose, and the members
    // of IMcSerializable that it lacks.
    public unsafe partial class McCxImage
    {
        private void Dispose_CxImage()
        {
            if (m_pImage == null)
                return;
            Module1.DestroyImage(m_pImage);
            Module1.delete(m_pImage);
            m_pImage = null;
        }

        // The image is kept through its stream form (SupportMcStreamSerialization), not through
        // serialization info.
        public virtual hresult OnMcSerialization(McSerializationInfo info)
        {
            return hresult.e_NotImplemented;
        }

        public virtual hresult OnMcDeserialization(McSerializationInfo info)
        {
            return hresult.e_NotImplemented;
        }
    }
}
