/*
 * Adds property-change notification to a service base. SetField assigns a backing field and raises
 * PropertyChanged only when the value really changes. The event carries the calling property's
 * name, which the compiler fills in.
 */
using Serilog;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace BraraRen.Mobile.Core.Services.Order
{
    public class NotifyPropertyChangedServiceBase<TService> : ServiceBase<TService>, INotifyPropertyChanged
    {
        public NotifyPropertyChangedServiceBase(Lazy<ILogger> loggerFactory) : base(loggerFactory)
        {

        }

        public event PropertyChangedEventHandler? PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
        {
            // Equal values return false and raise no event, so repeated assignments cause no
            // redundant notifications.
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }
    }
}
