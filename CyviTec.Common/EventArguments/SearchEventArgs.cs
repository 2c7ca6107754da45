/*
 * Tells the page that opens its search panel in which state to open it.
 */
using System;
using CyviTec.Common.Enums;

namespace CyviTec.Common.EventArguments
{
    public class SearchEventArgs : EventArgs
    {
        public SearchState State { get; set; }
    }
}
