using System;

namespace Pelvira.Architecture.DynamicProperties
{
    /// <summary> Provides data for the <see cref="DynamicPropertyChanged"/> event.</summary>
    public class DynamicPropertyChangedEventArgs : EventArgs
    {
        /// <summary> Initializes a new instance of the <see cref="DynamicPropertyChangedEventArgs"/> class.</summary>
        /// 
        /// <param name="propertyName">Name of the changed property.</param>
        /// <param name="oldValue">The old value of the property.</param>
        /// <param name="newValue">The new value of the property.</param>
        public DynamicPropertyChangedEventArgs(string propertyName, object oldValue, object newValue)
        {
            // All three values are stored as given; any of them may be null.
            NewValue = newValue;
            OldValue = oldValue;
            PropertyName = propertyName;
        }

        /// <summary> Gets the new value of the changed property.</summary>
        public object NewValue { get; private set; }

        /// <summary> Gets the old value of the changed property.</summary>
        public object OldValue { get; private set; }

        /// <summary> Gets the name of the changed property.</summary>
        public string PropertyName { get; private set; }
    }
}
