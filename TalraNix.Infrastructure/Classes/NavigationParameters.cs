/*
 * Holds named objects passed along with a navigation, starting from an empty dictionary so callers
 * can add entries directly.
 */
using System.Collections.Generic;

namespace TalraNix.Infrastructure.Classes
{
    public class NavigationParameters
    {
        public Dictionary<string, object> Parameters { get; set; }

        public NavigationParameters()
        {
            Parameters = new Dictionary<string, object>();
        }
    }
}
