/*
 * The ids of the app builds that share this code, as ShellViewModel.GetApplicationIdentifier()
 * returns them; 0 is the main app.
 */
namespace TalraNix.Infrastructure.Classes
{
    public static class ApplicationIdentifier
    {
        public const int Miritor = 1;
        public const int LPDPA = 2;
        public const int VALVABEX = 3;
    }
}
