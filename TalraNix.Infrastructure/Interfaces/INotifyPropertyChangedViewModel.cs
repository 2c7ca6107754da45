/*
 * Adds to INotifyPropertyChanged a SetField helper that assigns a field by reference for a named
 * property.
 */
using System.ComponentModel;

#pragma warning disable CS1591 // Ignorer les erreurs de documentation

namespace TalraNix.Infrastructure.Interfaces
{
    public interface INotifyPropertyChangedViewModel : INotifyPropertyChanged
    {
        bool SetField<T>(ref T field, T value, string propertyName, bool forceRefresh = false);
    }
}
