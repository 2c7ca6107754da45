/*
 * Supplies change notification for screen logic: SetField assigns a backing field and raises
 * PropertyChanged only when the value actually changes, or when a refresh is forced.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using TalraNix.Infrastructure.Interfaces;
using System;

namespace TalraNix.Infrastructure.Classes
{
    public class NotifyPropertyChangedViewModel : INotifyPropertyChangedViewModel
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Returns whether the event was raised. With forceRefresh true, it raises even for an
        /// equal value. propertyName defaults to the calling member's name, for example Title when
        /// called from that setter without a name.
        /// </summary>
        public bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = "", bool forceRefresh = false)
        {
            if (!forceRefresh && EqualityComparer<T>.Default.Equals(field, value)) return false;

            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }
    }
}
