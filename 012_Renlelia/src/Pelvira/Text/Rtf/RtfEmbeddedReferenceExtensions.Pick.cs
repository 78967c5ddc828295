using Pelvira.DatabaseServices;

namespace Pelvira.Text.Rtf
{
    public static partial class RtfEmbeddedReferenceExtensions
    {
        /// <summary>
        /// Picks an object in the drawing and names one of its properties: the value of that
        /// property. With a target object and property, the picked property also becomes a
        /// reference of the target and the result is that reference with the value.
        /// </summary>
        /// <returns>
        /// The value (or <see cref="RtfEmbeddedReference"/>); <code>NULL</code> when no object or
        /// no property of it was picked.
        /// </returns>
        public static object PickReferenceFromDrawing(McObjectId targetObjectId, string targetPropertyName)
        {
            var _id = McObjectManager.SelectObject("Select an object");

            if (_id.IsNull)
                return null;

            var _source = _id.GetObjectOfType<McDbObject>();

            if (_source == null)
                return null;

            string propertyName = new InputJig().GetText("Property");

            if (string.IsNullOrEmpty(propertyName) || _source.ObjectProperties.GetProperties()[propertyName] == null)
                return null;

            object value = _source.ObjectProperties[propertyName];

            if (targetObjectId.IsNull || string.IsNullOrEmpty(targetPropertyName))
                return value;

            var _target = targetObjectId.GetObjectOfType<McDbEntity>();

            uint newReferenceId = 0;

            if (_target == null || !_target.AddReference(new ReferenceInfo(_id, propertyName, ReferenceInfo.PropertyType.Object, targetPropertyName), out newReferenceId))
                return null;

            return new RtfEmbeddedReference()
            {
                Id = newReferenceId,
                Value = Util.ObjectToString(value)
            };
        }
    }
}
