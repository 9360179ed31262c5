// Stand-in for the MVVM framework the project names (WPF.MVVMFramework), written from its callers:
// the base class of the view models, raising PropertyChanged for a property named by a lambda.
using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace WPF.MVVMFramework.Common
{
    /// <summary>
    /// Base class of the view models: implements INotifyPropertyChanged.
    /// </summary>
    public abstract class NotifyPropertyChangedBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for the property the expression reads, e.g. OnPropertyChanged(() => Name).
        /// </summary>
        protected void OnPropertyChanged<T>(Expression<Func<T>> property)
        {
            Expression body = property.Body;
            while (body is UnaryExpression unary)
            {
                body = unary.Operand;
            }
            var member = body as MemberExpression;
            if (member == null)
            {
                throw new ArgumentException("The expression must read a property, e.g. () => Name.", nameof(property));
            }
            OnPropertyChanged(member.Member.Name);
        }

        /// <summary>
        /// Raises PropertyChanged for the named property.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
