using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Pelvira.Wpf.ViewModels
{
    /// <summary>
    /// Base of the view models: raises PropertyChanged by name or by a property expression.
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void NotifyPropertyChanged<T>(Expression<Func<T>> property)
        {
            NotifyPropertyChanged(NameOf(property));
        }

        /// <summary>
        /// The name of the property in an expression such as () => Name.
        /// </summary>
        public static string NameOf<T>(Expression<Func<T>> property)
        {
            Expression body = property.Body;
            if (body is UnaryExpression unary)
                body = unary.Operand;
            return ((MemberExpression)body).Member.Name;
        }
    }
}
