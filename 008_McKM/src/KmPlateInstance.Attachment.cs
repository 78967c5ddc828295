using Pelvira;

namespace McKM
{
    // The plate's members that the property grid's KmProp, the 3D joints and the attachment axes
    // call: a property edit by its system name, and the plate's attachment to another object
    // (KmObjectAttachment, as KmParametricObject keeps its own).
    public partial class KmPlateInstance
    {
        private KmObjectAttachment _kmObjectAttachment;

        /// <summary>Applies one property edit by its system name; false when it is refused or fails.</summary>
        public bool SetPropertyValue(string propName, object value, ref object extStoredVal)
        {
            try
            {
                return _SetPropertyValue(propName, value, ref extStoredVal);
            }
            catch
            {
                return false;
            }
        }

        public bool HasKmObjectAttachment => _kmObjectAttachment != null;

        /// <summary>The plate's attachment, made when it is first asked for (which marks the plate modified).</summary>
        public KmObjectAttachment KmObjectAttachment
        {
            get
            {
                if (_kmObjectAttachment == null)
                {
                    TryModify();
                    _kmObjectAttachment = new KmObjectAttachment(this);
                }
                return _kmObjectAttachment;
            }
        }
    }
}
