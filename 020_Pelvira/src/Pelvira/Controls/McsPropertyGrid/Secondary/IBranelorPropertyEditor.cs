/*
 * Base for the property-grid editors. Each subclass builds its own control and stores it in
 * _targetPropertyControl. On user input, a subclass writes the new value through TargetProperty,
 * whose setter raises TargetPropertyChanged so listeners learn of the edit.
 * InitializeControlVariable is the subclass hook that loads a starting value into the control.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Pelvira.Controls.McsPropertyGrid.Secondary
{
    public abstract class IMcsPropertyEditor
    {
        #region properties and variables

        protected object _propertyValue;
        protected Control _targetPropertyControl;

        public Color BackColor;

        #endregion

        #region functions

        // Abstract methods
        public abstract void InitializeControlVariable(object startPropertyValue, Type type);


        // Get functions

        public Type GetTargetPropertyType() {
            // Reports the runtime type of the current value, so TargetProperty must already hold a
            // non-null value when this is called.
            return TargetProperty.GetType();
        }

        public Control GetTargetControl() {
            return _targetPropertyControl;
        }

        // Target value property
        public object TargetProperty {
            set {
                _propertyValue = value;
                OnTargetPropertyValueChangedEvent();
            }

            get {
                return _propertyValue;
            }
        }

        /// <summary>
        /// Fills the control with the given values only when it is a ComboBox, replacing any
        /// earlier items, and returns whether it did so; for any other control the array is ignored
        /// and false is returned.
        /// </summary>
        public bool InitializeIfComboBox(Array propertyValues) {
            if (_targetPropertyControl is ComboBox) {
                ComboBox control = (ComboBox)_targetPropertyControl;
                control.Items.Clear();
                for (int k = 0; k < propertyValues.Length; k++) {
                    control.Items.Add(propertyValues.GetValue(k));
                }
                return true;
            }
            return false;
        }

        protected virtual void OnTargetPropertyValueChangedEvent() {
            if (TargetPropertyChanged != null) {
                TargetPropertyChanged(this, EventArgs.Empty);
            }
        }

        #endregion


        #region events

        // делегат, принимающий определяемые пользователем события TargetPropertyChanged
        public delegate void TargetPropertyChangedEventHandler(object sender, EventArgs e);
        public event TargetPropertyChangedEventHandler TargetPropertyChanged;

        #endregion
    }
}
