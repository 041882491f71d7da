/*
 * Base class for bindable objects that raises PropertyChanged and PropertyChanging with the
 * property name. Derived setters usually call SetProperty, which updates the field and notifies
 * only when the value differs.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace JalleTo
{
    /// <summary>
    /// 属性更改通知基类
    /// </summary>
    public abstract class NotifyPropertyClass : INotifyPropertyChanged, INotifyPropertyChanging
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            NotifyPropertyChanged(propertyName);
        }

        public event PropertyChangingEventHandler PropertyChanging;

        protected void NotifyPropertyChanging(string propertyName)
        {
            if (PropertyChanging != null)
                PropertyChanging.Invoke(this, new PropertyChangingEventArgs(propertyName));
        }



        /// <summary>
        ///     设置字段值，并通知属性值变更，这个方法可以简化在属性SET访问器里触发属性通知代码
        /// </summary>
        /// <param name="storage">对应属性的字段</param>
        /// <param name="value">属性值</param>
        /// <param name="propertyName">属性名，无需提供</param>
        /// <returns>如果属性值与现有值相等，则不进行任何操作，并返回false，否则设置属性值，并发生通知，并返回true</returns>
        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            // Values are compared with EqualityComparer<T>.Default, so reference types without
            // their own Equals compare by reference. Only PropertyChanged is raised here; a caller
            // that wants PropertyChanging must raise it itself.
            if (EqualityComparer<T>.Default.Equals(storage, value))
                return false;
            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }
    }
}
