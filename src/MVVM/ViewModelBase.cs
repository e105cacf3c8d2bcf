using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace MVVM
{
    /// <summary>
    /// Base of the view models: raises PropertyChanged for a property named by a lambda, as in
    /// RaisePropertyChanged(() => Prop).
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            RaisePropertyChanged(((MemberExpression)property.Body).Member.Name);
        }
    }
}
