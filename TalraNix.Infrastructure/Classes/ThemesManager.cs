/*
 * Holder of the application's visual themes. TalraNixApplication registers it as a singleton and
 * the shell view models receive it; the app sets no theme through it.
 */
namespace TalraNix.Infrastructure.Classes
{
    public class ThemesManager
    {
    }
}
