/*
 * Describes one application module. NavigateToModuleById finds it by Id and opens StartPage; the
 * other members carry its title, icon, accent color and settings.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

#pragma warning disable CS1591 // Ignorer les erreurs de documentation

namespace TalraNix.Infrastructure.Interfaces
{
    public interface IAppModule
    {
        int Id { get; set; }
        string Title { get; set; }
        Type StartPage { get; set; }
        Type SecondaryStartPage { get; set; }
        string IconSource { get; set; }
        Color AccentColor { get; set; }

        Dictionary<string, object> Settings { get; set; }
    }
}
