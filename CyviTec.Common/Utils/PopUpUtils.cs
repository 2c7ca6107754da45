/*
 * Lets a control ask the page that shows it to open its search panel for a new search.
 */
using System;
using CyviTec.Common.Enums;
using CyviTec.Common.EventArguments;

namespace CyviTec.Common.Utils
{
    public static class PopUpUtils
    {
        public static event EventHandler<SearchEventArgs> OpenSearchEvent;

        public static void OpenSearchPopUp()
        {
            OpenSearchEvent?.Invoke(null, new SearchEventArgs { State = SearchState.TypeSearch });
        }
    }
}
