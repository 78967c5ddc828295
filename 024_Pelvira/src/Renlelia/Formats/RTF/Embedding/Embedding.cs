using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Text.RTF;

namespace Pelvira.Text.Embedding
{
    /// <summary>
    /// Events arguments for Update event.
    /// </summary>
    public class UpdateEventArgs : EventArgs 
    {
        /// <summary>
        /// The only value for Update event
        /// </summary>
        private string value;

        /// <summary>
        /// Returns the value.
        /// </summary>
        public string Value { get { return value; } }

        /// <summary>
        /// Creates a new instance of UpdateEventArgs with the specified value.
        /// </summary>
        /// <param name="value">The event value.</param>
        public UpdateEventArgs(string value)
        {
            // Null is accepted and passed through unchanged.
            this.value = value;
        }
    }

    /// <summary>
    /// Represents an embedded object.
    /// </summary>
    public abstract class EmbeddedObject
    {
        /// <summary>
        /// Text node containing this object as a child.
        /// </summary>
        private Node fragment = null;

        /// <summary>
        /// User defined data.
        /// </summary>
        private object userData;

        /// <summary>
        /// Exploded represention of the embed. State dependend.
        /// </summary>
        private EntityGeometry[] explodedData;

        /// <summary>
        /// Bounding block for this object. State dependend.
        /// </summary>
        private BoundBlock boundBlock;

        /// <summary>
        /// User property bag.
        /// </summary>
        private Dictionary<string, object> properties = new Dictionary<string,object>();

        /// <summary>
        /// Raised when object was changed
        /// </summary>
        public event Action<EmbeddedObject> StateChanged;
        /// <summary>
        /// The sender is passed in rather than assumed to be this, so listeners receive whatever
        /// object the caller names.
        /// </summary>
        protected void OnStateChanged(EmbeddedObject sender)
        {
            // The null check covers an event with no subscribers; invoking a null delegate would
            // throw.
            if (StateChanged != null)
                StateChanged(sender);
        }
        /// <summary>
        /// Raised wher object requests an UI update
        /// </summary>
        public event EventHandler<UpdateEventArgs> Update;
        protected virtual void OnUpdate(string value)
        {
            // A new UpdateEventArgs is built per call and only when someone is subscribed, so an
            // unobserved update allocates nothing.
            if (Update != null)
                Update(this, new UpdateEventArgs(value));
        }
        /// <summary>
        /// Public entry point so outside code can push a text value to Update listeners; it goes
        /// through the virtual OnUpdate, so a subclass override sees it first.
        /// </summary>
        public void UpdateValue(string value)
        {
            this.OnUpdate(value);
        }
        /// <summary>
        /// Parent node of this object.
        /// Note setter belongs to library.
        /// </summary>
        public Node Fragment { get { return fragment; } private set { fragment = value; } }

        /// <summary>
        /// User defined data. 
        /// </summary>
        public object UserData { get { return this.userData; } set { this.userData = value; } }

        /// <summary>
        /// This object in exploded form.
        /// Returns <see cref="EntityGeometry[]"/> already containing rtf node transformation.
        /// </summary>
        public virtual EntityGeometry[] ExplodedData
        {
            // Returns the stored array itself, so callers share it with this object; it is null
            // until a subclass sets it.
            get { return explodedData; }
            protected set { explodedData = value; }
        }

        /// <summary>
        /// Bounding block of this object.
        /// Returns <see cref="BoundBlock"/> already containing rtf node transformation.
        /// </summary>
        public virtual BoundBlock BoundBlock
        {
            get { return boundBlock; }
            protected set
            {
                // Only this setter rejects null, so subclasses can never clear the bounding block
                // once set; the field itself stays null until a subclass assigns it.
                if (value == null)
                    throw new NullReferenceException();
                boundBlock = value;
            }
        }

        /// <summary>
        /// User property bag.
        /// </summary>
        public Dictionary<string, object> Properties { get { return this.properties; } }

        /// <summary>
        /// Object type.
        /// </summary>
        private int type = -1;
        /// <summary>
        /// Stays -1 unless something with access to the private field sets it; no shown code
        /// assigns it.
        /// </summary>
        internal int Type { get { return type; } }
    }
}
